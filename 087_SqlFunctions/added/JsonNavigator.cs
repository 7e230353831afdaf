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
	/// bit 1 and its escapes decoded with bit 2). The events that a handler given to the constructor receives while a
	/// text is read (JsonBase, JsonStream, UserDefinedViewReader: StartElement/EndElement/characters and the name stack
	/// GetNameAt/GetIndexAt/GetStackSize) are not written yet.
	/// </summary>
	internal class IJsonNavigator : IDisposable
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
			Node node = new Node { Name = name, Path = path, Parent = parent, Raw = element.GetRawText() };
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					node.Type = 0;
					foreach (JsonProperty property in element.EnumerateObject())
					{
						node.Children.Add(Build(property.Value, property.Name, path + "/" + property.Name, node));
					}
					break;
				case JsonValueKind.Array:
					node.Type = 1;
					int index = 0;
					foreach (JsonElement item in element.EnumerateArray())
					{
						index++;
						node.Children.Add(Build(item, "", path + "/[" + index + "]", node));
					}
					break;
				case JsonValueKind.String:
					node.Type = 2;
					break;
				case JsonValueKind.Number:
					node.Type = 3;
					break;
				case JsonValueKind.True:
				case JsonValueKind.False:
					node.Type = 4;
					break;
				default:
					node.Type = 5;
					break;
			}
			return node;
		}

		/// <summary>Moves to the node of the path; a path that reaches none is refused.</summary>
		public void G(string path)
		{
			Node node = this.Resolve(path);
			if (node == null)
			{
				throw new CngException("The path " + path + " does not exist in the document.");
			}
			this.current = node;
		}

		/// <summary>Whether the path reaches a node (the current node stays).</summary>
		public bool HasPath(string path)
		{
			return this.Resolve(path) != null;
		}

		protected internal Node Resolve(string path)
		{
			if (this.root == null || path == null)
			{
				return null;
			}
			path = path.Trim();
			return path.StartsWith("$") ? ResolveJsonPath(this.root, path.Substring(1)) : ResolveXPath(this.root, path);
		}

		private static Node ResolveXPath(Node root, string path)
		{
			Node node = root;
			bool first = true;
			foreach (string part in path.Split('/'))
			{
				string step = part.Trim();
				if (step.Length == 0)
				{
					continue;
				}
				if (first && node == root && step == "json")
				{
					first = false;
					continue;
				}
				first = false;
				node = step == ".." ? node.Parent : Step(node, step, 1);
				if (node == null)
				{
					return null;
				}
			}
			return node;
		}

		private static Node ResolveJsonPath(Node root, string path)
		{
			Node node = root;
			int position = 0;
			while (node != null && position < path.Length)
			{
				char c = path[position];
				if (c == '.')
				{
					position++;
					continue;
				}
				int end;
				if (c == '[')
				{
					end = path.IndexOf(']', position);
					if (end < 0)
					{
						return null;
					}
					string inside = path.Substring(position + 1, end - position - 1).Trim();
					node = inside.StartsWith("'") || inside.StartsWith("\"") ? Member(node, inside.Trim('\'', '"')) : Step(node, "[" + inside + "]", 0);
					position = end + 1;
					continue;
				}
				end = position;
				while (end < path.Length && path[end] != '.' && path[end] != '[')
				{
					end++;
				}
				node = Member(node, path.Substring(position, end - position));
				position = end;
			}
			return node;
		}

		/// <summary>One step: "[n]" the n-th child (counted from origin), "name" the first member of that name, "name[n]" the
		/// n-th child of that name.</summary>
		private static Node Step(Node node, string step, int origin)
		{
			int bracket = step.IndexOf('[');
			if (bracket < 0)
			{
				return Member(node, step);
			}
			int index;
			if (!step.EndsWith("]") || !int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), out index))
			{
				return null;
			}
			index -= origin;
			if (bracket == 0)
			{
				return index >= 0 && index < node.Children.Count ? node.Children[index] : null;
			}
			string name = step.Substring(0, bracket);
			foreach (Node child in node.Children)
			{
				if (child.Name == name && index-- == 0)
				{
					return child;
				}
			}
			return null;
		}

		private static Node Member(Node node, string name)
		{
			foreach (Node child in node.Children)
			{
				if (child.Name == name)
				{
					return child;
				}
			}
			return null;
		}

		public int s() { return this.current.Type; }

		public string f() { return this.current.Name; }

		public int X() { return this.current.Children.Count; }

		public string O() { return this.Text(this.current); }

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
	/// H() the current node's XPath, c(i) and r(i) the name and JSON text of its i-th child (from 0), e(build) SetBuildDom.
	/// </summary>
	internal class JsonNavigator : IJsonNavigator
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

		public void e(bool build) { this.SetBuildDom(build); }

		public bool d(string path) { return this.HasPath(path); }

		public bool H(string path) { return this.HasPath(path); }

		public string H() { return this.current.Path; }

		public string c(int index) { return this.current.Children[index].Name; }

		public string r(int index) { return this.current.Children[index].Raw; }
	}
}
