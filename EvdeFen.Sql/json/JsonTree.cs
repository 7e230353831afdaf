using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The drivers' JSON reader, once for 087-090 (each driver's reader maps onto it under its callers' names): the text read
	/// whole (Read; Lenient takes trailing commas and comments, in which Feed counts no bracket or quote) or fed in pieces (Feed: each top-level value is handed on once
	/// its last bracket or closing quote has come; Flush gives what is left), the document kept as a tree (Root, Current) of
	/// nodes (kind 0 object, 1 array, 2 string, 3 number, 4 true/false, 5 null; name, "[" for an array's item; JSON text;
	/// children; parent), walked by paths (Find), and told as events (Fire) with the stack of the open elements. A malformed
	/// text is a FormatException "Invalid JSON: ..." holding the JsonException.
	/// </summary>
	public sealed class JsonTree
	{
		public sealed class Node
		{
			public int Kind;
			public string Name;
			public Node Parent;
			public readonly List<Node> Children = new List<Node>();
			internal JsonElement Element;
			private string text;

			/// <summary>The node's JSON text as written (a string with its quotes), taken when first asked for.</summary>
			public string Text
			{
				get { return this.text ?? (this.text = this.Element.GetRawText()); }
			}

			/// <summary>The XPath of the node: "/json", then a member's name or an item's "[n]" (from 1).</summary>
			public string Path
			{
				get { return this.Parent == null ? "/json" : this.Parent.Path + "/" + (this.Parent.Kind == 1 ? "[" + (this.Parent.Children.IndexOf(this) + 1) + "]" : this.Name); }
			}
		}

		public Node Root;
		public Node Current;
		public bool Lenient;
		/// <summary>Paths compare names without case; "[n]" also takes an object's n-th member (else only an array's item).</summary>
		public bool AnyCase;
		public bool MembersByPosition;

		/// <summary>The events: the top value's element name (null: none), an array item's (null: none, a scalar item ends with ""), the brackets of objects and arrays as elements, an element's end told before it leaves the stack, the form of a value's text (Value).</summary>
		public string RootName;
		public string ItemName;
		public bool Brackets;
		public bool EndBeforePop;
		public int TextOptions;
		/// <summary>The node being told while the events are fired.</summary>
		public Node EventNode;
		public bool Firing;

		private readonly List<string> names = new List<string>();
		private readonly List<int> counts = new List<int>();
		private Action<string> start;
		private Action<string> end;
		private Action<string> text;
		private readonly StringBuilder pending = new StringBuilder();
		private int depth;
		private bool inString;
		private bool escape;
		/// <summary>Lenient: 1 in a line comment, 2 in a block comment, 3 there after a '*'; slash, a '/' just read outside them.</summary>
		private int comment;
		private bool slash;

		/// <summary>Reads a whole text into the tree; its top value is the current node.</summary>
		public Node Read(string json)
		{
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = this.Lenient, CommentHandling = this.Lenient ? JsonCommentHandling.Skip : JsonCommentHandling.Disallow };
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json ?? "", options))
				{
					this.Root = this.Current = Build(document.RootElement.Clone(), "json", null);
				}
			}
			catch (JsonException e)
			{
				throw new FormatException("Invalid JSON: " + e.Message, e);
			}
			return this.Root;
		}

		private static Node Build(JsonElement element, string name, Node parent)
		{
			Node node = new Node { Name = name, Parent = parent, Element = element };
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					foreach (JsonProperty member in element.EnumerateObject())
					{
						node.Children.Add(Build(member.Value, member.Name, node));
					}
					break;
				case JsonValueKind.Array:
					node.Kind = 1;
					foreach (JsonElement item in element.EnumerateArray())
					{
						node.Children.Add(Build(item, "[", node));
					}
					break;
				case JsonValueKind.String: node.Kind = 2; break;
				case JsonValueKind.Number: node.Kind = 3; break;
				case JsonValueKind.True:
				case JsonValueKind.False: node.Kind = 4; break;
				default: node.Kind = 5; break;
			}
			return node;
		}

		/// <summary>A node's text: its JSON text; a string's without its quotes with option 1, also its escapes undone with 2 (StringUtil2.oh); a JSON null as null with 4.</summary>
		public static string Value(Node node, int options)
		{
			if (node.Kind == 5 && (options & 4) != 0)
			{
				return null;
			}
			if (node.Kind != 2 || (options & 3) == 0)
			{
				return node.Text;
			}
			string json = node.Text;
			string inner = json.Substring(1, json.Length - 2);
			return (options & 2) != 0 ? SqlFunctions.StringUtil2.oh(inner) : inner;
		}

		/// <summary>
		/// Takes a piece of the text: each top-level value it completes is handed to read; the rest waits. Blanks before a
		/// value are skipped.
		/// </summary>
		public void Feed(string piece, Action<string> read)
		{
			foreach (char c in piece)
			{
				if (this.pending.Length == 0 && char.IsWhiteSpace(c))
				{
					continue;
				}
				this.pending.Append(c);
				bool afterSlash = this.slash;
				this.slash = false;
				if (this.comment != 0)
				{
					this.comment = this.comment == 1 ? (c == '\n' ? 0 : 1) : this.comment == 3 && c == '/' ? 0 : c == '*' ? 3 : 2;
				}
				else if (this.inString)
				{
					if (this.escape)
					{
						this.escape = false;
					}
					else if (c == '\\')
					{
						this.escape = true;
					}
					else if (c == '"')
					{
						this.inString = false;
						this.Complete(this.depth == 0, read);
					}
				}
				else if (this.Lenient && afterSlash && (c == '/' || c == '*'))
				{
					this.comment = c == '/' ? 1 : 2;
				}
				else if (c == '/')
				{
					this.slash = true;
				}
				else if (c == '"')
				{
					this.inString = true;
				}
				else if (c == '{' || c == '[')
				{
					this.depth++;
				}
				else if (c == '}' || c == ']')
				{
					this.Complete(--this.depth == 0, read);
				}
			}
		}

		private void Complete(bool whole, Action<string> read)
		{
			if (whole)
			{
				read(this.Flush());
			}
		}

		/// <summary>What the pieces hold that is not handed on yet (the waiting is then over).</summary>
		public string Flush()
		{
			string rest = this.pending.ToString();
			this.pending.Clear();
			this.depth = 0;
			this.inString = this.escape = this.slash = false;
			this.comment = 0;
			return rest;
		}

		/// <summary>Forgets the tree, the pieces and the stack.</summary>
		public void Reset()
		{
			this.Root = this.Current = this.EventNode = null;
			this.Flush();
			this.names.Clear();
			this.counts.Clear();
		}

		// The events.

		/// <summary>The number of the open elements (the current one at Depth - 1).</summary>
		public int Depth { get { return this.names.Count; } }

		/// <summary>The name of the element open at a depth ("" beyond them).</summary>
		public string NameAt(int index) { return index >= 0 && index < this.names.Count ? this.names[index] : ""; }

		/// <summary>The number of the children of the element open at a depth that have started (0 beyond them).</summary>
		public int CountAt(int index) { return index >= 0 && index < this.counts.Count ? this.counts[index] : 0; }

		/// <summary>Tells the tree's document: its start, each element's start and end and a value's text (Value with TextOptions), its end.</summary>
		public void Fire(Action startDocument, Action endDocument, Action<string> startElement, Action<string> endElement, Action<string> characters)
		{
			this.start = startElement;
			this.end = endElement;
			this.text = characters;
			this.names.Clear();
			this.counts.Clear();
			this.Firing = true;
			try
			{
				startDocument();
				this.Element(this.Root, this.RootName);
				endDocument();
			}
			finally
			{
				this.Firing = false;
			}
		}

		private void Element(Node node, string name)
		{
			this.EventNode = node;
			if (name != null)
			{
				this.Open(name);
			}
			if (node.Kind <= 1)
			{
				if (this.Brackets)
				{
					this.Open(node.Kind == 0 ? "{" : "[");
				}
				else if (name == null)
				{
					this.Count();
				}
				foreach (Node child in node.Children)
				{
					this.Element(child, node.Kind == 0 ? child.Name : this.ItemName);
				}
				if (this.Brackets)
				{
					this.EventNode = node;
					this.Close(node.Kind == 0 ? "}" : "]");
				}
			}
			else
			{
				if (name == null)
				{
					this.Count();
				}
				this.text(Value(node, this.TextOptions));
				if (name == null)
				{
					this.end("");
				}
			}
			if (name != null)
			{
				this.EventNode = node;
				this.Close(name);
			}
		}

		private void Count()
		{
			if (this.counts.Count > 0)
			{
				this.counts[this.counts.Count - 1]++;
			}
		}

		private void Open(string name)
		{
			this.Count();
			this.names.Add(name);
			this.counts.Add(0);
			this.start(name);
		}

		private void Close(string name)
		{
			if (this.EndBeforePop)
			{
				this.end(name);
			}
			this.names.RemoveAt(this.names.Count - 1);
			this.counts.RemoveAt(this.counts.Count - 1);
			if (!this.EndBeforePop)
			{
				this.end(name);
			}
		}

		// The paths.

		/// <summary>
		/// The node of a path, or null. "$" starts at the root and reads JSONPath steps after it, parted by "." ("name" or
		/// "['name']" a member, "[i]" the item i from 0, "name[i]" the item i of the member, or, of a name that stands more
		/// than once, its i-th from 1); "/" starts at the root and reads XPath steps parted by "/" (a first "json" is the
		/// root itself, "name", "[n]" the n-th child from 1, "name[n]" the n-th of that name from 1, "." the node, ".." the
		/// parent); any other path reads from the node given, XPath steps when it holds a "/" or is "..", else JSONPath steps.
		/// </summary>
		public Node Find(Node from, string path)
		{
			if (this.Root == null || path == null)
			{
				return null;
			}
			path = path.Trim();
			bool xpath = !path.StartsWith("$") && (path.Contains("/") || path == "..");
			Node node = path.StartsWith("/") || path.StartsWith("$") ? this.Root : from;
			string[] steps = xpath ? path.Split('/') : path.TrimStart('$').Replace("][", "].[").Split('.');
			bool first = path.StartsWith("/");
			foreach (string part in steps)
			{
				string step = part.Trim();
				if (step.Length == 0 || xpath && step == ".")
				{
					continue;
				}
				if (first && step == "json")
				{
					first = false;
					continue;
				}
				first = false;
				node = step == ".." ? node.Parent : this.Step(node, step, xpath);
				if (node == null)
				{
					return null;
				}
			}
			return node;
		}

		private Node Step(Node node, string step, bool xpath)
		{
			int bracket = step.IndexOf('[');
			if (bracket < 0)
			{
				return this.Named(node, step, 0);
			}
			string inside = step.EndsWith("]") ? step.Substring(bracket + 1, step.Length - bracket - 2).Trim() : "";
			int index;
			if (bracket == 0 && (inside.StartsWith("'") || inside.StartsWith("\"")))
			{
				return this.Named(node, inside.Trim('\'', '"'), 0);
			}
			if (!int.TryParse(inside, out index))
			{
				return null;
			}
			if (bracket == 0)
			{
				return this.Item(node, xpath ? index - 1 : index);
			}
			string name = step.Substring(0, bracket);
			if (xpath || this.Named(node, name, 1) != null)
			{
				return this.Named(node, name, index - 1);
			}
			node = this.Named(node, name, 0);
			return node == null ? null : this.Item(node, index);
		}

		private Node Item(Node node, int index)
		{
			return node.Kind == 1 || this.MembersByPosition ? Child(node.Children, index) : null;
		}

		/// <summary>The n-th member (from 0) of a name.</summary>
		private Node Named(Node node, string name, int n)
		{
			foreach (Node child in node.Children)
			{
				if (node.Kind == 0 && string.Equals(child.Name, name, this.AnyCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) && n-- == 0)
				{
					return child;
				}
			}
			return null;
		}

		private static Node Child(List<Node> children, int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}
	}
}
