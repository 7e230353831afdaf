using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EvdeFen.Sql;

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

	/// <summary>The receiver of a TextFilterBase's events: those of IChangeSink.</summary>
	internal interface TextFilterSettings : IChangeSink
	{
	}

	/// <summary>The options a JsonReader is made with: its caller gives them as the parser's TextFilterSettings (every caller passes none).</summary>
	internal interface ITextFilterOptions
	{
	}

	/// <summary>The JSON parser as the JSON readers derive from it (JsonReader) or make it for a file (UserViewReader).</summary>
	internal partial class TextFilterBase : JsonDocument
	{
		public TextFilterBase(TextFilterSettings settings) : base(settings)
		{
		}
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
	/// (SetOption/V) and are kept. Malformed input is a FormatException whose message begins "Invalid JSON". The
	/// document is EvdeFen.Sql's JsonTree.
	/// </summary>
	internal partial class JsonDocument
	{
		private readonly JsonTree tree = new JsonTree { RootName = "json", ItemName = "[", EndBeforePop = true, TextOptions = 6 };
		private IChangeSink sink;
		private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private bool buildDom;
		private bool emptyElement;
		private string input = "";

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
			tree.Reset();
			input = "";
		}

		/// <summary>Parses the text given by R or SetLocation.</summary>
		public void J()
		{
			Parse(input);
		}

		public void Scan() { J(); }

		/// <summary>Takes a piece of the text; once the pieces hold a whole value it is parsed.</summary>
		public void Scan(char[] chars, int offset, int length) { tree.Feed(new string(chars, offset, length), Parse); }

		public void o(char[] chars, int offset, int length) { Scan(chars, offset, length); }

		private void Parse(string json)
		{
			tree.Read(json);
			if (sink != null)
				tree.Fire(sink.OnDocumentStart, sink.OnDocumentEnd, sink.OnStartToken, sink.OnEndToken, sink.OnValue);
		}

		/// <summary>The value of a JSON string (its quotes removed, its escapes decoded; a malformed \u escape is refused, where the tree's StringUtil2.oh keeps it as text).</summary>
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

		/// <summary>The kind of the current node (document) or of the value being read (stream).</summary>
		public int U() { return sink != null ? GetCurrentEvent() : tree.Current == null ? 5 : tree.Current.Kind; }
		public int GetCurrentEvent() { return tree.EventNode == null ? 5 : tree.EventNode.Kind; }

		// The stream side.
		public int GetStackSize() { return tree.Depth; }
		public int x() { return GetStackSize(); }
		public string GetChildLocation(int level) { return tree.NameAt(level); }
		public string S(int level) { return GetChildLocation(level); }
		public int GetSizeOfLastStarted(int level) { return tree.CountAt(level); }
		public int w(int level) { return GetSizeOfLastStarted(level); }
	}
}
