using System;
using System.Collections.Generic;
using System.Text.Json;

namespace SqlFunctions
{
	/// <summary>
	/// The JSON reader of the driver's scripts, functions and token stores, its document part: the input (SetInput/i a text,
	/// u a file), its settings (Config/m "Name=Value"), the parse (Parse/w) into a tree, and the navigation by path (G):
	/// an XPath ("/" or "/json" the top value, "/json/name" a member, "/[n]" the n-th child counted from 1, ".." the parent)
	/// or a JSONPath ("$" the top value, ".name" a member, ".[i]" or "[i]" the i-th child counted from 0). The node reached
	/// gives its kind (s: 0 object, 1 array, 2 string, 3 number, 4 boolean, 5 null, as the callers test them), name (f),
	/// number of children (X) and value (O: the JSON text; a string's quotes are taken off with StringProcessingOptions
	/// bit 1 and its escapes decoded with bit 2). A handler given to the constructor (IJsonHandler) hears the text as it
	/// is read (Events.cs part below): the whole input at Parse, or pieces given to Parse(buffer, offset, length), each
	/// complete object or array as soon as its last bracket has come.
	/// </summary>
	internal partial class IJsonNavigator : IDisposable
	{
		/// <summary>A node of the parsed tree: its name (the member name, "json" for the top value, "" for an array item),
		/// kind, JSON text, children and XPath.</summary>
		protected internal sealed class Node
		{
			public string Name;
			public int Type;
			public string Raw;
			public string Path;
			public Node Parent;
			public readonly List<Node> Children = new List<Node>();
		}

		protected readonly object handler;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string inputText;
		private string inputFile;
		private Node root;
		protected internal Node current;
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
			string text = this.inputText ?? (this.inputFile != null ? System.IO.File.ReadAllText(this.inputFile) : "");
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text))
				{
					this.root = this.buildDom ? Build(document.RootElement, "json", "/json", null) : null;
					this.FireDocument(document.RootElement);
				}
			}
			catch (JsonException e)
			{
				throw new CngException(e);
			}
			this.current = this.root;
		}

		public void w() { this.Parse(); }

		/// <summary>Whether Parse keeps the tree to navigate (true at first); the readers that only hear the events turn it off.</summary>
		public void SetBuildDom(bool build)
		{
			this.buildDom = build;
		}

		private static Node Build(JsonElement element, string name, string path, Node parent)
		{
			Node node = new Node { Name = name, Path = path, Parent = parent, Raw = element.GetRawText(), Type = KindOf(element) };
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					foreach (JsonProperty property in element.EnumerateObject())
					{
						node.Children.Add(Build(property.Value, property.Name, path + "/" + property.Name, node));
					}
					break;
				case JsonValueKind.Array:
					int index = 0;
					foreach (JsonElement item in element.EnumerateArray())
					{
						index++;
						node.Children.Add(Build(item, "", path + "/[" + index + "]", node));
					}
					break;
			}
			return node;
		}

		protected internal string Text(Node node)
		{
			if (node.Type != 2)
			{
				return node.Raw;
			}
			string value;
			int options;
			this.settings.TryGetValue("StringProcessingOptions", out value);
			int.TryParse(value, out options);
			if ((options & 2) != 0)
			{
				return JsonSerializer.Deserialize<string>(node.Raw);
			}
			return (options & 1) != 0 ? node.Raw.Substring(1, node.Raw.Length - 2) : node.Raw;
		}

		public void Dispose()
		{
			this.root = null;
			this.current = null;
		}
	}

	/// <summary>
	/// The JSON reader as the functions, token stores and tests use it: G(text) reads a text (the path setter of
	/// IJsonNavigator, which the callers reach through a cast, is hidden), d(path) and H(path) whether a path reaches a node,
	/// H() the current node's XPath, c(i) and r(i) the name and JSON text of its i-th child (from 0), e(build) SetBuildDom
	/// (the navigation, the name stack getters, the piecewise Parse and Reset are in added/knot/JsonNavigator.tree.cs: only the
	/// knot calls them).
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
		private sealed class StackEntry
		{
			public string Name;
			public int Children;
		}

		private readonly List<StackEntry> stack = new List<StackEntry>();
		private int tokenType = -1;
		private bool firing;

		public int GetTokenType() { return this.tokenType; }

		public void e(bool build) { this.SetBuildDom(build); }

		private bool IsSet(string name)
		{
			string value;
			return this.settings.TryGetValue(name, out value) && string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		private void FireDocument(JsonElement top)
		{
			IJsonHandler events = this.handler as IJsonHandler;
			if (events == null)
			{
				return;
			}
			this.firing = true;
			try
			{
				this.stack.Clear();
				events.StartDocument();
				this.FireElement(events, top, "json", false, this.IsSet("FireEventsOnBrackets"));
				events.EndDocument();
			}
			finally
			{
				this.firing = false;
			}
		}

		private static int KindOf(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object: return 0;
				case JsonValueKind.Array: return 1;
				case JsonValueKind.String: return 2;
				case JsonValueKind.Number: return 3;
				case JsonValueKind.True:
				case JsonValueKind.False: return 4;
				default: return 5;
			}
		}

		private void Push(string name)
		{
			if (this.stack.Count > 0)
			{
				this.stack[this.stack.Count - 1].Children++;
			}
			this.stack.Add(new StackEntry { Name = name });
		}

		private void Pop()
		{
			this.stack.RemoveAt(this.stack.Count - 1);
		}

		private void Start(IJsonHandler events, string name, int kind)
		{
			this.Push(name);
			this.tokenType = kind;
			events.StartElement(name);
		}

		private void End(IJsonHandler events, string name, int kind)
		{
			this.tokenType = kind;
			if (this.IsSet("FireEndElementBeforeStackUpdate"))
			{
				events.EndElement(name);
				this.Pop();
			}
			else
			{
				this.Pop();
				events.EndElement(name);
			}
		}

		private void FireElement(IJsonHandler events, JsonElement element, string name, bool arrayItem, bool brackets)
		{
			int kind = KindOf(element);
			if (arrayItem && kind > 1)
			{
				if (this.stack.Count > 0)
				{
					this.stack[this.stack.Count - 1].Children++;
				}
				this.tokenType = kind;
				events.Characters(this.Text(new Node { Type = kind, Raw = element.GetRawText() }));
				this.tokenType = kind;
				events.EndElement("");
				return;
			}
			if (!arrayItem)
			{
				this.Start(events, name, kind);
			}
			else if (!brackets && this.stack.Count > 0)
			{
				this.stack[this.stack.Count - 1].Children++;
			}
			if (kind == 0)
			{
				if (brackets)
				{
					this.Start(events, "{", 0);
				}
				foreach (JsonProperty member in element.EnumerateObject())
				{
					this.FireElement(events, member.Value, member.Name, false, brackets);
				}
				if (brackets)
				{
					this.End(events, "}", 0);
				}
			}
			else if (kind == 1)
			{
				if (brackets)
				{
					this.Start(events, "[", 1);
				}
				foreach (JsonElement item in element.EnumerateArray())
				{
					this.FireElement(events, item, "", true, brackets);
				}
				if (brackets)
				{
					this.End(events, "]", 1);
				}
			}
			else
			{
				this.tokenType = kind;
				events.Characters(this.Text(new Node { Type = kind, Raw = element.GetRawText() }));
			}
			if (!arrayItem)
			{
				this.End(events, name, kind);
			}
		}
	}
}
