using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The JSON reader of the driver's scripts, functions and token stores, its document part: the input (SetInput/i a text,
	/// u a file), its settings (Config/m "Name=Value"), the parse (Parse/w) into a tree, and the navigation by path (G):
	/// an XPath ("/" or "/json" the top value, "/json/name" a member, "/[n]" the n-th child counted from 1, ".." the parent)
	/// or a JSONPath ("$" the top value, ".name" a member, ".[i]" or "[i]" the i-th child counted from 0); a path that starts
	/// with neither is an XPath from the current node. The node reached
	/// gives its kind (s: 0 object, 1 array, 2 string, 3 number, 4 boolean, 5 null, as the callers test them), name (f),
	/// number of children (X) and value (O: the JSON text; a string's quotes are taken off with StringProcessingOptions
	/// bit 1 and its escapes decoded with bit 2). A handler given to the constructor (IJsonHandler) hears the text as it
	/// is read (Events.cs part below): the whole input at Parse, or pieces given to Parse(buffer, offset, length), each
	/// complete object or array as soon as its last bracket has come.
	/// </summary>
	internal partial class IJsonNavigator : IDisposable
	{
		protected object handler;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string inputText;
		private string inputFile;
		/// <summary>The document read (EvdeFen.Sql's JsonTree; the top value is the element "json").</summary>
		protected internal readonly JsonTree tree = new JsonTree { RootName = "json", MembersByPosition = true };
		private bool buildDom = true;

		public IJsonNavigator()
		{
		}

		public IJsonNavigator(object handler)
		{
			this.handler = handler;
		}

		/// <summary>"Name=Value" sets a setting and gives ""; "Name" alone gives its value ("" when unset).</summary>
		public string Config(string setting)
		{
			int equals = setting.IndexOf('=');
			if (equals < 0)
			{
				string value;
				return this.settings.TryGetValue(setting.Trim(), out value) ? value : "";
			}
			this.settings[setting.Substring(0, equals).Trim()] = setting.Substring(equals + 1).Trim();
			return "";
		}

		public string m(string setting) { return this.Config(setting); }

		public void SetInput(string text)
		{
			this.inputText = text;
			this.inputFile = null;
		}

		public void i(string text) { this.SetInput(text); }

		public void u(string path)
		{
			this.inputFile = path;
			this.inputText = null;
		}

		/// <summary>Reads the input into the tree; the top value is the current node. A text that is no JSON is refused.</summary>
		public void Parse()
		{
			try
			{
				this.tree.Read(this.inputText ?? (this.inputFile != null ? System.IO.File.ReadAllText(this.inputFile) : ""));
			}
			catch (FormatException e)
			{
				throw new CngException(e.InnerException);
			}
			this.FireDocument();
			if (!this.buildDom)
			{
				this.tree.Root = this.tree.Current = null;
			}
		}

		public void w() { this.Parse(); }

		/// <summary>Whether Parse keeps the tree to navigate (true at first); the readers that only hear the events turn it off.</summary>
		public void SetBuildDom(bool build)
		{
			this.buildDom = build;
		}

		/// <summary>A node's text, shaped by StringProcessingOptions (bit 1 a string's quotes off, bit 2 its escapes decoded too).</summary>
		protected internal string Text(JsonTree.Node node) { return JsonTree.Value(node, this.Options()); }

		private int Options()
		{
			string value;
			int options;
			this.settings.TryGetValue("StringProcessingOptions", out value);
			int.TryParse(value, out options);
			return options & 3;
		}

		public void Dispose()
		{
			this.tree.Root = this.tree.Current = null;
		}
	}

	/// <summary>
	/// The JSON reader as the functions, token stores and tests use it: G(text) reads a text (the path setter of
	/// IJsonNavigator, which the callers reach through a cast, is hidden), d(path) and H(path) whether a path reaches a node (d also moves to it),
	/// H() the current node's XPath, c(i) and r(i) the name and JSON text of its i-th child (from 0), e(build) SetBuildDom
	/// (the navigation, the name stack getters, the piecewise Parse and Reset are in src/SqlFunctions/JsonNavigator.tree.cs: only the
	/// callers of their short names call them).
	/// </summary>
	internal partial class JsonNavigator : IJsonNavigator
	{
		public JsonNavigator()
		{
		}

		public JsonNavigator(IJsonParserHandler handler) : base(handler)
		{
		}

		public new void G(string text)
		{
			this.SetInput(text);
			this.Parse();
		}
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// The reader's events (IJsonHandler of the handler given to the constructor), in document order: the document's start,
	/// the top value as the element "json", each object member as an element of its name, with FireEventsOnBrackets=True the
	/// brackets of objects and arrays as elements "{" ... "}" and "[" ... "]", a scalar's text (Characters, shaped by
	/// StringProcessingOptions as O gives it), a scalar item of an array as its text and the end of an element "" (it has no
	/// start: JsonExtractFunction2 adds it to its array there, and JsonStream reads its position from the array's entry),
	/// then the document's end. The name stack (TrackNameStackIndexes) holds the elements being read, innermost last:
	/// GetStackSize, GetNameAt(i) (a name, "{" or "["), GetIndexAt(i) (the position, from 0, of the child of entry i being
	/// read: an array's item, an object's member); an element's end is heard before its entry leaves the stack with
	/// FireEndElementBeforeStackUpdate=True, after it otherwise. GetTokenType (s) tells the kind of the token read: 0 object,
	/// 1 array, 2 string, 3 number, 4 boolean, 5 null.
	/// </summary>
	internal partial class IJsonNavigator
	{
		public int GetTokenType() { return this.tree.EventNode == null ? -1 : this.tree.EventNode.Kind; }

		public void e(bool build) { this.SetBuildDom(build); }

		private bool IsSet(string name)
		{
			string value;
			return this.settings.TryGetValue(name, out value) && string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		private void FireDocument()
		{
			IJsonHandler events = this.handler as IJsonHandler;
			if (events != null)
			{
				this.tree.Brackets = this.IsSet("FireEventsOnBrackets");
				this.tree.EndBeforePop = this.IsSet("FireEndElementBeforeStackUpdate");
				this.tree.TextOptions = this.Options();
				this.tree.Fire(events.StartDocument, events.EndDocument, events.StartElement, events.EndElement, events.Characters);
			}
		}
	}
}
