// The element path of the JSON stream readers, written from its callers (JsonStreamRow; jsonstream.cs,
// JsonStreamFlatten.cs and JsonStreamFlatten2.cs name more of it under readable names and wait on other types): the
// path of the element being read, from the document "/json" down ("/json/items/id"), one name added as an element
// starts and taken off as it ends, its text handed out through the reader's interner; and the comparisons of a path
// with a configured one (i: the same path in any case; g: a path against a pattern whose "%" steps take any name).
namespace OAuthClient
{
	internal class XPathBuilder
	{
		private readonly TextBuilder2 path = new TextBuilder2("/json");
		private readonly StringInterner interner;
		private bool escape;

		public XPathBuilder(StringInterner interner)
		{
			this.interner = interner;
		}

		/// <summary>The text of the path as it is built (the readers keep it as their element keys).</summary>
		public TextBuilder2 GetBuilder() { return this.path; }

		/// <summary>Adds an element's name as the last step (with SetEscape, a "/" in the name is written "\/" so the step stays one).</summary>
		public void AppendName(string name)
		{
			this.path.nwd('/').nwd(this.escape ? name.Replace("/", "\\/") : name);
		}

		public void SetEscape(bool value) { this.escape = value; }

		/// <summary>The length of the path's text.</summary>
		public int Length() { return this.path.t(); }

		/// <summary>Puts a path (a configured row path) in place of the one built.</summary>
		public void SetPath(string value)
		{
			this.path.t(0);
			this.path.nwd(value);
		}

		/// <summary>Whether the path built ends with the path given, in any case.</summary>
		public bool EndsWithPath(string value)
		{
			return value != null && this.path.ToString().EndsWith(value, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Takes off the last step (the element that ends).</summary>
		public void RollbackSeparator()
		{
			int separator = this.path.S("/");
			if (separator >= 0)
			{
				this.path.t(separator);
			}
		}

		public override string ToString()
		{
			return this.interner == null ? this.path.ToString() : this.interner.Intern(this.path);
		}

		/// <summary>Whether two paths are the same in any case (a missing one is the same as none only).</summary>
		public static bool i(string left, string right)
		{
			return left == null ? right == null : string.Equals(left, right, System.StringComparison.OrdinalIgnoreCase);
		}

		public static bool SamePath(string left, string right) { return i(left, right); }

		/// <summary>Whether a path is one of the markers, or matches one whose "%" steps take any name.</summary>
		public static bool MatchesAny(PathList markers, string path)
		{
			foreach (object marker in markers)
			{
				if (i((string)marker, path) || g(path, (string)marker, true))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Whether the last step of a path is an index ("...]"; with escape, a "]" written "\\]" is part of a name).</summary>
		public static bool EndsWithIndex(string path, bool escape)
		{
			return path != null && path.EndsWith("]") && !(escape && path.EndsWith("\\]"));
		}

		/// <summary>Whether a path matches a pattern whose "%" steps take any name, in any case.</summary>
		public static bool MatchesWildcard(string path, string pattern, bool escape)
		{
			return g(path, pattern, true);
		}

		/// <summary>Whether a path matches a pattern step by step, a "%" step taking any one name.</summary>
		public static bool g(string path, string pattern, bool ignoreCase)
		{
			string[] steps = path.Split('/');
			string[] wanted = pattern.Split('/');
			if (steps.Length != wanted.Length)
			{
				return false;
			}
			for (int index = 0; index < steps.Length; index++)
			{
				if (wanted[index] != JsonStreamCore.PercentMarker && !string.Equals(steps[index], wanted[index], ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal))
				{
					return false;
				}
			}
			return true;
		}
	}
}
