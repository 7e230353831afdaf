using System;

namespace SqlFunctions
{
	/// <summary>
	/// JsonStreamParser's DOM node, matching its in-build twin JsonNode2 (System.Data.EvdeFen.Connect.Json.cs, the node of 087's
	/// JsonParser; 088's QueryNode is the same) under the parser's names: bgt/I/bgu the start, value start and end positions in
	/// the buffer (startPosition, contentStart, endPosition), bgs the decoded text (valueBuilder), m/v the kind (SetKind and its
	/// getter), i/k the name (SetName, Name), Q the parent, j a finished child (AppendChild), f a slash path (SelectNode: the
	/// parser hands its case flag where JsonNode2 takes a one-based flag) and v a JSONPath (SelectByPattern). G and vB (the
	/// node's own path, its segments), which the twin lacks, give the path as its callers read it: built from the node
	/// as JsonPathStack.GetPath writes it ("/json/name", "/[n]" for an unnamed item, counted from 1), or as "$.name[n]" from 0.
	/// </summary>
	internal sealed class JsonNode
	{
		private JsonNode parent;
		private JsonNode previous;
		private JsonNode next;
		private JsonNode firstChild;
		private JsonNode lastChild;
		private int childCount;
		private int index;
		private int kind;
		private string name = "";

		// JsonNode2.startPosition, contentStart, endPosition, valueBuilder
		internal int bgt;
		internal int I;
		internal int bgu;
		internal TextBuilder bgs = new TextBuilder();

		public JsonNode(JsonNode parentNode, int position) : this(parentNode, "", position)
		{
		}

		public JsonNode(JsonNode parentNode, string nodeName, int position)
		{
			this.name = nodeName;
			this.parent = parentNode;
			this.bgt = position;
			this.I = position;
		}

		// JsonNode2.SetKind
		public void m(int value) { this.kind = value; }

		// the kind SetKind gave (JsonStreamParser.GetCurrentIndex: one of 0-5)
		public int v() { return this.kind; }

		// JsonNode2.SetName
		public void i(string value) { this.name = value; }

		// JsonNode2.Name
		public string k() { return this.name; }

		// JsonNode2.Parent
		public JsonNode Q() { return this.parent; }

		// JsonNode2.AppendChild
		public void j(JsonNode child)
		{
			child.parent = this;
			this.childCount++;
			if (this.firstChild == null || this.lastChild == null)
			{
				this.firstChild = this.lastChild = child;
				child.previous = child.next = null;
				return;
			}
			child.previous = this.lastChild;
			child.next = null;
			this.lastChild.next = child;
			this.lastChild = child;
		}

		// JsonNode2.SelectNode (one-based indexes, as JsonPathStack counts them), the name matched with or without case
		public JsonNode f(PathTokenizer tokenizer, bool fromRoot, bool caseSensitive)
		{
			JsonNode node = null;
			string segment = tokenizer.NextToken();
			if (segment.Equals("."))
			{
				node = this;
			}
			else if (segment.Equals(".."))
			{
				node = this.parent;
			}
			else
			{
				string predicate = SplitPredicate(ref segment);
				if (predicate.Length > 0 && this.firstChild != null)
				{
					if (IsNumeric(predicate) && fromRoot)
					{
						// the first step of an absolute path names this node: only "[1]" is accepted
						int count = ParseNumber(predicate);
						if (count != 1)
						{
							return null;
						}
					}
					else
					{
						node = SelectByPredicate(segment, predicate, caseSensitive, 1);
						if (node == null && !predicate.StartsWith("last()", StringComparison.Ordinal))
						{
							return null;
						}
					}
				}
				else if (!fromRoot)
				{
					node = FirstMatch(segment, caseSensitive);
				}
			}
			if (fromRoot && this.Matches(segment, caseSensitive))
			{
				node = this;
			}
			if (tokenizer.T() && node != null)
			{
				return node.f(tokenizer, false, caseSensitive);
			}
			return node;
		}

		// JsonNode2.SelectByPattern: "$" and "@" this node, zero-based indexes
		public JsonNode v(JsonPathCursor path)
		{
			JsonNode node = null;
			string segment = path.NextSegment();
			if (segment.Equals("@") || segment.Equals("$"))
			{
				node = this;
			}
			else if (segment.Equals(".."))
			{
				return null;
			}
			else
			{
				string predicate = SplitPredicate(ref segment);
				if (predicate.Length > 0 && this.firstChild != null)
				{
					node = SelectByPredicate(segment, predicate, false, 0);
					if (node == null)
					{
						return null;
					}
				}
				else
				{
					node = FirstMatch(segment, false);
				}
			}
			if (path.HasNext() && node != null)
			{
				return node.v(path);
			}
			return node;
		}

		// the node's path from the root (JsonStreamParser.SelectPath's matched path): JSONPath or slash syntax
		public string G(bool jsonPath)
		{
			PathSegmentList segments = this.vB();
			string path = jsonPath ? "$" : "";
			for (int n = jsonPath ? 1 : 0; n < segments.Y(); n++)
			{
				string segment = (string)segments.s(n);
				path += jsonPath ? (segment.StartsWith("[", StringComparison.Ordinal) ? segment : "." + segment) : "/" + segment;
			}
			return path;
		}

		// the segments of the node's path from the root ("json" first), an unnamed item as "[n]" counted from 1
		public PathSegmentList vB()
		{
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			for (JsonNode node = this; node != null; node = node.parent)
			{
				names.Insert(0, node.name.Length > 0 || node.parent == null ? node.name : "[" + node.Position() + "]");
			}
			PathSegmentList segments = new PathSegmentList();
			foreach (string segment in names)
			{
				segments.Add(segment);
			}
			return segments;
		}

		// the node's place among its parent's children, from 1
		private int Position()
		{
			int position = 1;
			for (JsonNode node = this.parent.firstChild; node != null && node != this; node = node.next)
			{
				position++;
			}
			return position;
		}

		private static string SplitPredicate(ref string segment)
		{
			int open = segment.IndexOf('[');
			if (open < 0)
			{
				return "";
			}
			int close = segment.IndexOf(']', open);
			string predicate = (close < 0 ? segment.Substring(open + 1) : segment.Substring(open + 1, close - open - 1)).Trim();
			segment = segment.Substring(0, open).Trim();
			return predicate;
		}

		// JsonNode2's "[n]" and "[last()-k]" steps; firstIndex 1 (slash paths) or 0 (JSONPath)
		private JsonNode SelectByPredicate(string segment, string predicate, bool caseSensitive, int firstIndex)
		{
			JsonNode node;
			if (IsNumeric(predicate))
			{
				int count = ParseNumber(predicate) + 1 - firstIndex;
				if (count < 1 || count > this.childCount)
				{
					return null;
				}
				for (node = this.firstChild; node != null; node = node.next)
				{
					if (node.Matches(segment, caseSensitive) && --count == 0)
					{
						break;
					}
				}
				if (node != null)
				{
					node.index = ParseNumber(predicate);
				}
				return node;
			}
			if (!predicate.StartsWith("last()", StringComparison.Ordinal))
			{
				return null;
			}
			int back = 0;
			int dash = predicate.IndexOf('-');
			if (dash > -1)
			{
				string countText = predicate.Substring(dash + 1).Trim();
				if (!IsNumeric(countText))
				{
					return null;
				}
				back = ParseNumber(countText);
			}
			int lastIndex = this.childCount - back;
			for (node = this.lastChild; node != null; node = node.previous)
			{
				if (node.Matches(segment, caseSensitive))
				{
					if (back == 0)
					{
						break;
					}
					back--;
				}
			}
			if (node != null)
			{
				node.index = lastIndex;
			}
			return node;
		}

		private JsonNode FirstMatch(string segment, bool caseSensitive)
		{
			for (JsonNode node = this.firstChild; node != null; node = node.next)
			{
				if (node.Matches(segment, caseSensitive))
				{
					return node;
				}
			}
			return null;
		}

		// JsonNode2.MatchesName: an empty step or "*" matches any name
		private bool Matches(string pattern, bool caseSensitive)
		{
			if (pattern.Length == 0 || pattern.Equals("*"))
			{
				return true;
			}
			return string.Equals(this.name, pattern, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsNumeric(string text)
		{
			if (text.Length == 0)
			{
				return false;
			}
			foreach (char c in text)
			{
				if (!char.IsDigit(c))
				{
					return false;
				}
			}
			return true;
		}

		private static int ParseNumber(string text)
		{
			int result = 0;
			foreach (char c in text)
			{
				result = result * 10 + (c - '0');
			}
			return result;
		}
	}

	/// <summary>The steps of a slash path (JsonStreamParser.FindNode: new PathTokenizer(path, "/"), T whether a step is left),
	/// as JsonNode2.SelectNode reads DelimitedTokenizer's NextToken/HasNextToken; a leading separator gives no empty step.</summary>
	internal sealed class PathTokenizer
	{
		private readonly string[] steps;
		private int position;

		public PathTokenizer(string path, string separator)
		{
			this.steps = (path ?? "").Split(new[] { separator }, StringSplitOptions.None);
			this.position = this.steps.Length > 1 && this.steps[0].Length == 0 ? 1 : 0;
		}

		public bool T() { return this.position < this.steps.Length; }

		public string NextToken() { return this.steps[this.position++]; }
	}

	/// <summary>The node text's names (JsonStreamParser: b the length, e the text, NJ append).</summary>
	internal static class JsonNodeTextNames
	{
		public static int b(this TextBuilder builder) { return builder.GetLength(); }

		public static string e(this TextBuilder builder) { return builder.ToString(); }

		public static void NJ(this TextBuilder builder, string text) { builder.Append(text); }
	}

	/// <summary>
	/// JsonStreamParser's event sink, under the names it calls: the declaration of SqlFunctions.Interfaces.cs (out) names the
	/// same seven members in the same order and shapes (SetHeading, SetSubheading, SetNumbered, SetNote, SetFooter, Open,
	/// Close): xU a name, xB a delimiter, hK an error's code and text, xg a value, xI a structure, tM a value's start, tx a
	/// record's end.
	/// </summary>
	internal interface JsonEventSink
	{
		void xU(string text);

		void xB(string text);

		void hK(int code, string text);

		void xg(string text);

		void xI(string text);

		void tM();

		void tx();
	}

	internal sealed partial class ByteBuffer
	{
		// JsonStreamParser's record delimiters, matched one character at a time: appends the character
		public void f(char value) { this.Append(value.ToString()); }
	}

	internal abstract partial class JsonReaderBase
	{
		// SettingsBase.b (SetCharset): the text encoding by name
		public void b(string name) { this.SetEncoding(name); }

		// SettingsBase.h: keeps the first error, null forgets it (Fp)
		public virtual void f(Exception error) { this.Fp(error); }
	}
}
