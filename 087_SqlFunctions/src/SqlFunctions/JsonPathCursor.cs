using System;

namespace SqlFunctions
{
	/// <summary>
	/// JSONPath evaluator.
	/// </summary>
	/// <remarks>
	/// $.store.book[*].author
	/// .store.book.size()
	/// $.store.bike[0].wheel[0]
	/// </remarks>
	internal sealed class JsonPathCursor {
		private PathSegmentList segments = null;
		private int index = 0;

		/// <summary>
		/// Sets the JSONPath to be traversed.
		/// </summary>
		/// <param name="path">The JSONPath.</param>
		public void SetPath(string path) {
			segments = SplitPath(path);
			index = 0;
		}

		/// <summary>
		/// Returns the next component of the JSONPath.
		/// </summary>
		/// <returns>A JSONPath component, otherwise null.</returns>
		public string NextSegment() {
            if (segments == null || !HasNext())
                return null;
            else
                return (string) segments.s(index++);
        }

		/// <summary>
		/// Tests if this JSONPath contains more components.
		/// </summary>
		/// <returns>True if and only if this JSONPath contains unprocessed parts; false otherwise.</returns>
		public bool HasNext() {
			return (segments != null && index < segments.Y());
		}

		/// <summary>
		/// Tests if the supplied path uses JSONPath syntax.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <returns>True or false.</returns>
		public static bool IsJsonPath(string path) {
			if (ByteUtility.vp(path))
				return false;

			// A path starting with "$" is always JSONPath and one starting with "/" never is;
			// otherwise bracket quotes or a dot that is not followed by another dot or "/" mark it
			// as JSONPath.
			if (path[0] == '$')
				return true;

			if (path[0] == '/')
				return false;

			if (path.IndexOf("['", StringComparison.Ordinal) >= 0 && path.IndexOf("']", StringComparison.Ordinal) > 0)
				return true;

			int dot = path.IndexOf('.');
			if (dot > 0 && path.Length > dot + 1)
				if (path[dot + 1] != '.' && path[dot + 1] != '/')
					return true;

			return false;
		}

		/// <summary>
		/// Splits a JSONPath into its segments.
		/// </summary>
		/// <param name="path">The JSONPath.</param>
		/// <returns>A PathSegmentList.</returns>
		private static PathSegmentList SplitPath(string path) {
            PathSegmentList result = new PathSegmentList();

			int start = 0;
			int length = path.Length;
			if (length > 0) {
                char current;
                char previous = '0';
				for (int i = 0; i < length; i++) {
					current = path[i];

                    switch (current) {
                        case ((char) 0x002E /* . */):
                            // Two dots in a row add a ".." segment for recursive descent.
                            if (previous == '.')
                                result.Add("..");
                            else if (i - start > 0)
                                result.Add(ByteUtility.RR(path, start, i));

                            start = i + 1;
                            break;
                        case ((char) 0x005B /* [ */):
                            if (i - start > 0)
                                result.Add(ByteUtility.RR(path, start, i));

                            start = i;
                            break;
                        case ((char) 0x005D /* ] */):
                            // A quoted bracket such as ['a.b'] adds just a.b; any other bracket
                            // segment is kept with its brackets, such as [0].
                            if (previous == '\'')
                                result.Add(ByteUtility.RR(path, start + 2, i - 1));
                            else
                                result.Add(ByteUtility.RR(path, start, i + 1));

                            start = i + 1;
                            break;
                        case ((char) 0x0027 /* ' */):
                            // Quoted text is skipped whole, so dots and brackets inside quotes do
                            // not split the path.
                            for (int j = i + 1; j < length; j++) {
                                if (path[j] == '\'') {
                                    i = j;
                                    break;
                                }
                            }
                            break;
                    }

                    previous = current;
                }

                if (start < length)
                    result.Add(ByteUtility.Qs(path, start));
			}

			return result;
		}
	}
}
