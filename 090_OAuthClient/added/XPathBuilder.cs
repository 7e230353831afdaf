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

		public XPathBuilder(StringInterner interner)
		{
			this.interner = interner;
		}

		/// <summary>The text of the path as it is built (the readers keep it as their element keys).</summary>
		public TextBuilder2 GetBuilder() { return this.path; }

		/// <summary>Adds an element's name as the last step.</summary>
		public void AppendName(string name)
		{
			this.path.nwd('/').nwd(name);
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
