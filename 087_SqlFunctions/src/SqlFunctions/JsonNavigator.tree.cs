using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>The JSON reader's navigation of its tree, name stack getters, piecewise parse and reset (added/JsonNavigator.cs
	/// holds the rest), for the callers of their short names (JsonExtractFunction2 hears the events only).</summary>
	internal partial class IJsonNavigator
	{
		/// <summary>Moves to the node of the path; a path that reaches none is refused.</summary>
		public void G(string path)
		{
			JsonTree.Node node = this.Resolve(path);
			if (node == null)
			{
				throw new CngException("The path " + path + " does not exist in the document.");
			}
			this.tree.Current = node;
		}

		/// <summary>A "$" JSONPath or a "/" XPath from the top value, any other path an XPath from the current node (SqlOrz reads a
		/// row's fields by name, then goes back by "..").</summary>
		protected internal JsonTree.Node Resolve(string path)
		{
			return path == null ? null : this.tree.Find(this.tree.Current, path.Trim().StartsWith("$") || path.Trim().StartsWith("/") ? path : "./" + path);
		}

		/// <summary>Moves to the node of the path when it reaches one, and tells whether it does.</summary>
		public bool d(string path)
		{
			JsonTree.Node node = this.Resolve(path);
			this.tree.Current = node ?? this.tree.Current;
			return node != null;
		}

		/// <summary>A node's name: a member's, "json" for the top value, "" for an array item.</summary>
		protected internal static string Name(JsonTree.Node node) { return node.Parent != null && node.Parent.Kind == 1 ? "" : node.Name; }

		/// <summary>The kind of the current node, or while the events are heard, of the token read (GetTokenType).</summary>
		public int s() { return this.tree.Firing || this.tree.Current == null ? this.GetTokenType() : this.tree.Current.Kind; }

		public string f() { return Name(this.tree.Current); }

		public int X() { return this.tree.Current.Children.Count; }

		public string O() { return this.Text(this.tree.Current); }

		public int GetStackSize() { return this.tree.Depth; }

		public string GetNameAt(int index) { return this.tree.NameAt(index); }

		public int GetIndexAt(int index) { return this.tree.CountAt(index) - 1; }

		public int v() { return this.GetStackSize(); }

		public string L(int index) { return this.GetNameAt(index); }

		public int f(int index) { return this.GetIndexAt(index); }

		/// <summary>Reads a piece of the text: each value that it completes is read and heard at once; the rest waits for the next piece.</summary>
		public void Parse(char[] buffer, int offset, int length)
		{
			this.tree.Feed(new string(buffer, offset, length), text => { this.SetInput(text); this.Parse(); });
		}

		public void L(char[] buffer, int offset, int length) { this.Parse(buffer, offset, length); }

		/// <summary>Forgets the input, the settings, the tree and the piece read so far.</summary>
		public void Reset()
		{
			this.settings.Clear();
			this.inputText = null;
			this.inputFile = null;
			this.tree.Reset();
		}

		public void k() { this.Reset(); }
	}

	internal partial class JsonNavigator
	{
		/// <summary>The handler of the next texts' events, set on a reader that is used again (MDTable's ParseNames: set after
		/// the reset, before G), as the readable twin 090's ExtraInfoParser says at the same place ("set as handler").</summary>
		public void a(IJsonParserHandler handler) { this.handler = handler; }

		public string H() { return this.tree.Current.Path; }

		public string c(int index) { return Name(this.tree.Current.Children[index]); }
	}
}
