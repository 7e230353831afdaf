using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The receiver of a JsonDocument's parse events: the document's start and end, an element's start and end
	/// (the root is "json", an object member is its name, an array item is "["), a value's text (strings decoded),
	/// and the prolog items, entity references and comments that JSON does not have.
	/// </summary>
	internal interface IChangeSink
	{
		void OnValue(string text);
		void OnStartToken(string token);
		void OnEndToken(string token);
		void OnPrologItem(int kind, string text);
		void OnEntityReference(string name);
		void OnComment(string text);
		void OnDocumentStart();
		void OnDocumentEnd();
	}

	/// <summary>
	/// A JSON parser, as its callers use it in two ways. As a document (b(true), R the text, J() to parse): J(path)
	/// moves to a node by "/json/a/b" or "/json/a/[n]" (n from 1) or "$.a.[n]" (n from 0), T(path) does so when
	/// the node exists, a(path) tells whether it exists; U() is the node's kind (0 object, 1 array, 2 string,
	/// 3 number, 4 true/false, 5 null), E() its JSON text (a string with its quotes), i() its name, Y() the number
	/// of its children and x(n) the name of the n-th (from 0). As a stream (constructed with its IChangeSink, the
	/// text given by SetLocation and Scan(), or in pieces by Scan/o(chars, offset, length), parsed once the text
	/// holds a whole value): the events go to the sink while GetStackSize()/x() is the depth of the open elements,
	/// GetChildLocation/S(level) the name at a level, GetSizeOfLastStarted/w(level) how many children of that level
	/// have started, and GetCurrentEvent()/U() the kind of the value being read. Settings are "Name=value" texts
	/// (SetOption/V) and are kept. Malformed input is a FormatException whose message begins "Invalid JSON".
	/// </summary>
	/// <summary>The receiver of a TextFilterBase's events: those of IChangeSink.</summary>
	internal interface TextFilterSettings : IChangeSink
	{
	}

	/// <summary>The options a JsonReader is made with: its caller gives them as the parser's TextFilterSettings (every caller passes none).</summary>
	internal interface ITextFilterOptions
	{
	}

	/// <summary>The JSON parser as the JSON readers derive from it (JsonReader) or make it for a file (UserViewReader).</summary>
	internal class TextFilterBase : JsonDocument
	{
		public TextFilterBase(TextFilterSettings settings) : base(settings)
		{
		}
	}

	internal partial class JsonDocument
	{
		private sealed class Node
		{
			public int Kind;
			public string Name;
			public string Text;
			public Node Parent;
			public readonly List<Node> Children = new List<Node>();
		}

		private readonly IChangeSink sink;
		private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly StringBuilder pending = new StringBuilder();
		private readonly List<string> names = new List<string>();
		private readonly List<int> started = new List<int>();
		private bool buildDom;
		private bool emptyElement;
		private string input = "";
		private Node root;
		private Node current;
		private int currentKind = 5;
		private string text;
		private int position;

		public JsonDocument()
		{
		}

		public JsonDocument(IChangeSink sink)
		{
			this.sink = sink;
		}

		public void b(bool dom) { buildDom = dom; }
		public void R(string json) { input = json ?? ""; }
		public void SetLocation(string json) { R(json); }
		public void SetEmptyElement(bool value) { emptyElement = value; }

		public string SetOption(string setting)
		{
			int eq = setting.IndexOf('=');
			if (eq > 0)
				options[setting.Substring(0, eq).Trim()] = setting.Substring(eq + 1).Trim();
			return "";
		}

		public string V(string setting) { return SetOption(setting); }

		public void Reset()
		{
			options.Clear();
			pending.Clear();
			names.Clear();
			started.Clear();
			input = "";
			root = current = null;
		}

		/// <summary>Parses the text given by R or SetLocation.</summary>
		public void J()
		{
			Parse(input);
		}

		public void Scan() { J(); }

		/// <summary>Takes a piece of the text; once the pieces hold a whole value it is parsed.</summary>
		public void Scan(char[] chars, int offset, int length)
		{
			pending.Append(chars, offset, length);
			if (IsComplete(pending))
			{
				string whole = pending.ToString();
				pending.Clear();
				Parse(whole);
			}
		}

		public void o(char[] chars, int offset, int length) { Scan(chars, offset, length); }

		private static bool IsComplete(StringBuilder json)
		{
			int depth = 0;
			bool inString = false, started = false;
			for (int k = 0; k < json.Length; k++)
			{
				char c = json[k];
				if (inString)
				{
					if (c == '\\') k++;
					else if (c == '"') inString = false;
				}
				else if (c == '"') { inString = true; started = true; }
				else if (c == '{' || c == '[') { depth++; started = true; }
				else if (c == '}' || c == ']') depth--;
			}
			return started && depth == 0 && !inString;
		}

		private void Parse(string json)
		{
			text = json;
			position = 0;
			names.Clear();
			started.Clear();
			SkipSpace();
			root = ReadValue("json", null);
			SkipSpace();
			if (position < text.Length)
				throw Invalid("unexpected text after the value");
			current = root;
			if (sink != null)
			{
				sink.OnDocumentStart();
				Fire(root);
				sink.OnDocumentEnd();
			}
		}

		private void Fire(Node node)
		{
			if (started.Count > 0)
				started[started.Count - 1]++;
			names.Add(node.Name);
			started.Add(0);
			currentKind = node.Kind;
			sink.OnStartToken(node.Name);
			if (node.Kind >= 2)
			{
				currentKind = node.Kind;
				sink.OnValue(node.Kind == 2 ? Unquote(node.Text) : node.Kind == 5 ? null : node.Text);
			}
			foreach (Node child in node.Children)
				Fire(child);
			currentKind = node.Kind;
			sink.OnEndToken(node.Name);
			names.RemoveAt(names.Count - 1);
			started.RemoveAt(started.Count - 1);
		}

		private Exception Invalid(string what)
		{
			return new FormatException("Invalid JSON: " + what + " at position " + position + ".");
		}

		private void SkipSpace()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;
		}

		private Node ReadValue(string name, Node parent)
		{
			if (position >= text.Length)
				throw Invalid("unexpected end");
			Node node = new Node { Name = name, Parent = parent };
			int start = position;
			char c = text[position];
			if (c == '{')
			{
				node.Kind = 0;
				position++;
				SkipSpace();
				if (position < text.Length && text[position] == '}')
					position++;
				else
				{
					while (true)
					{
						SkipSpace();
						if (position >= text.Length || text[position] != '"')
							throw Invalid("a member name was expected");
						int nameStart = position;
						SkipString();
						string member = Unquote(text.Substring(nameStart, position - nameStart));
						SkipSpace();
						if (position >= text.Length || text[position] != ':')
							throw Invalid("':' was expected");
						position++;
						SkipSpace();
						node.Children.Add(ReadValue(member, node));
						SkipSpace();
						if (position < text.Length && text[position] == ',') { position++; continue; }
						if (position < text.Length && text[position] == '}') { position++; break; }
						throw Invalid("',' or '}' was expected");
					}
				}
			}
			else if (c == '[')
			{
				node.Kind = 1;
				position++;
				SkipSpace();
				if (position < text.Length && text[position] == ']')
					position++;
				else
				{
					while (true)
					{
						SkipSpace();
						node.Children.Add(ReadValue("[", node));
						SkipSpace();
						if (position < text.Length && text[position] == ',') { position++; continue; }
						if (position < text.Length && text[position] == ']') { position++; break; }
						throw Invalid("',' or ']' was expected");
					}
				}
			}
			else if (c == '"')
			{
				node.Kind = 2;
				SkipString();
			}
			else if (c == 't' || c == 'f' || c == 'n')
			{
				string word = c == 't' ? "true" : c == 'f' ? "false" : "null";
				if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0)
					throw Invalid("unknown word");
				position += word.Length;
				node.Kind = c == 'n' ? 5 : 4;
			}
			else if (c == '-' || char.IsDigit(c))
			{
				position++;
				while (position < text.Length && ("+-.eE".IndexOf(text[position]) >= 0 || char.IsDigit(text[position])))
					position++;
				node.Kind = 3;
			}
			else
				throw Invalid("unexpected character '" + c + "'");
			node.Text = text.Substring(start, position - start);
			return node;
		}

		private void SkipString()
		{
			position++;
			while (position < text.Length && text[position] != '"')
				position += text[position] == '\\' ? 2 : 1;
			if (position >= text.Length)
				throw Invalid("unterminated string");
			position++;
		}

		/// <summary>The value of a JSON string (its quotes removed, its escapes decoded).</summary>
		internal static string Unquote(string quoted)
		{
			StringBuilder value = new StringBuilder();
			for (int k = 1; k < quoted.Length - 1; k++)
			{
				char c = quoted[k];
				if (c != '\\')
				{
					value.Append(c);
					continue;
				}
				char e = quoted[++k];
				switch (e)
				{
					case 'b': value.Append('\b'); break;
					case 'f': value.Append('\f'); break;
					case 'n': value.Append('\n'); break;
					case 'r': value.Append('\r'); break;
					case 't': value.Append('\t'); break;
					case 'u': value.Append((char)int.Parse(quoted.Substring(k + 1, 4), NumberStyles.HexNumber)); k += 4; break;
					default: value.Append(e); break;
				}
			}
			return value.ToString();
		}

		// The document side.

		private Node Find(string path)
		{
			if (root == null)
				return null;
			if (path == null || path.Length == 0 || path == "$" || path == "/json" || path == "/json/")
				return root;
			Node node = root;
			bool jsonPath = path.StartsWith("$");
			string rest = jsonPath ? path.Substring(1) : path.StartsWith("/json") ? path.Substring(5) : path;
			foreach (string step in rest.Split(jsonPath ? '.' : '/'))
			{
				if (step.Length == 0)
					continue;
				if (step.StartsWith("[") && step.EndsWith("]"))
				{
					int index;
					if (node.Kind != 1 || !int.TryParse(step.Substring(1, step.Length - 2), out index))
						return null;
					if (!jsonPath)
						index--;
					if (index < 0 || index >= node.Children.Count)
						return null;
					node = node.Children[index];
				}
				else
				{
					Node next = null;
					foreach (Node child in node.Children)
						if (child.Name == step) { next = child; break; }
					if (next == null)
						return null;
					node = next;
				}
			}
			return node;
		}

		public void J(string path)
		{
			Node node = Find(path);
			if (node == null)
				throw new FormatException("The path " + path + " does not exist in the JSON document.");
			current = node;
		}

		public bool T(string path)
		{
			Node node = Find(path);
			if (node != null)
				current = node;
			return node != null;
		}

		public bool a(string path) { return Find(path) != null; }

		public string E() { return current == null ? null : current.Text; }
		public string i() { return current == null ? null : current.Name; }
		public int Y() { return current == null ? 0 : current.Children.Count; }
		public string x(int index) { return current.Children[index].Name; }

		/// <summary>The path of the current node ("/json/a/[2]", array items from 1).</summary>
		public string V()
		{
			if (current == null)
				return "/json";
			string path = "";
			for (Node node = current; node.Parent != null; node = node.Parent)
				path = "/" + (node.Name == "[" ? "[" + (node.Parent.Children.IndexOf(node) + 1) + "]" : node.Name) + path;
			return "/json" + path;
		}

		/// <summary>Reads the text to parse from a file.</summary>
		public void i(string file) { R(System.IO.File.ReadAllText(file)); }

		public void Dispose() { Reset(); }

		// The same operations under the names of the request validator and the OAuth reader.
		public void Load(string json) { R(json); J(); }
		public void SetPath(string path) { J(path); }
		public string GetPath() { return V(); }
		public string GetName() { return i(); }
		public string GetValue() { return E(); }
		public int GetChildCount() { return Y(); }
		public string GetChildName(int index) { return x(index); }
		public string GetChildValue(int index) { return current.Children[index].Text; }

		/// <summary>The kind of the current node (document) or of the value being read (stream).</summary>
		public int U() { return sink != null ? currentKind : current == null ? 5 : current.Kind; }
		public int GetCurrentEvent() { return currentKind; }

		// The stream side.
		public int GetStackSize() { return names.Count; }
		public int x() { return GetStackSize(); }
		public string GetChildLocation(int level) { return names[level]; }
		public string S(int level) { return GetChildLocation(level); }
		public int GetSizeOfLastStarted(int level) { return started[level]; }
		public int w(int level) { return GetSizeOfLastStarted(level); }
	}
}
