/*
 * Splits a path string into segments once on Load and then hands them out one at a time. position
 * indexes the next segment and goes back to 0 on each Load. NextSegment returns null before any
 * Load and after the last segment.
 */
namespace SqlFunctions {

	internal sealed class PathCursor {

		private ObjectList segments;
		private int position;

		public void Load(string path) {
			segments = SplitPath(path);
			this.position = 0;
		}

		public string NextSegment() {
			if (segments == null || !HasNext()) {
				return null;
			}
			return (string)segments.Fetch(this.position++);
		}

		public bool HasNext() {
			return (segments != null && this.position < segments.GetCount());
		}

		/// <summary>
		/// A '.' ends the current segment and is dropped, and '..' becomes a segment of its own. A
		/// '[' starts a segment that keeps its brackets, but when a quote comes just before ']' the
		/// brackets and one quote on each side are stripped. Example: "a..b['c']" gives a, .., b,
		/// c.
		/// </summary>
		private static ObjectList SplitPath(string path) {
			/*
			 * String is an Xpath expression. Convert it to an ArrayList.
			 */
			ObjectList result = new ObjectList();
			int start = 0;
			int length = path.Length;
			char current;
			char previous = '0';

			if (length <= 0) {
				return result;
			}
			for (int index = 0; index < length; index++) {
				current = path[index];
				switch (current) {
				case '.':
					if (previous == '.') {
						result.Add("..");
					} else if (index - start > 0) {
						result.Add(TextUtil.SubstringRange(path, start, index));
					}
					start = (index + 1);
					break;
				case '[':
					if (index - start > 0) {
						result.Add(TextUtil.SubstringRange(path, start, index));
					}
					start = index;
					break;
				case ']':
					if (previous == '\'') {
						result.Add(TextUtil.SubstringRange(path, (start + 2), index - 1));
					} else {
						result.Add(TextUtil.SubstringRange(path, start, index + 1));
					}
					start = (index + 1);
					break;
				}
				previous = current;
			}
			if (start < length) {
				result.Add(TextUtil.SubstringFrom(path, start));
			}
			return result;
		}
	}

}
