using System;
using System.Collections.Generic;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The script parser (MirorelScriptRunner.ParseScript feeds it the script in parts, U, and reads its tree, J and jug):
	/// reads a script as it is fed, builds its element tree (ParseNode, attributes as AttributeEntry) and tells its
	/// handler (IScriptWriter) of each tag, text, comment and instruction. It follows 090's ParseContext
	/// (090_OAuthClient/added/Script/ParseContext.cs), whose handler ScriptParserBase has IScriptWriter's members in the same
	/// order and shapes (nyA AppendText, nys AppendLine, LQ AddColumn the end tag, nyf RemoveItem, Gs SetValueAt, Gf SetValues,
	/// nyG ClearBuffer, nyh FlushWrites, nyX CommitChanges, GG RenameItem, Ln AddIndex the start tag, Gh SetOwner), under the
	/// runner's names: S strict (r), a tree (E), jug the current element (d), juv the path (K), juw the script's directory (a),
	/// jus the line (jph), e the offset, jut and juu where the caller's own text starts (jpi, jpj), U feed (S), J select (F).
	/// As 087's MarkupParser2 (the script runner's parser there), the handler is told of every element, and once tag
	/// prefixes are registered (Z) other markup is text.
	/// </summary>
	internal sealed class ScriptParser
	{
		private readonly object owner;
		private readonly IScriptWriter handler;
		private readonly StringBuilder source = new StringBuilder();
		private readonly List<string> knownPrefixes = new List<string>();
		private readonly List<Dictionary<string, string>> scopes = new List<Dictionary<string, string>>();
		private int position;
		private bool strict;
		private bool buildTree = true;
		private ParseNode root;

		/// <summary>The current element.</summary>
		internal ParseNode jug;
		/// <summary>The path of the source, and the directory of the script.</summary>
		internal string juv;
		internal string juw;
		/// <summary>The line being read (from 1), and the offset of the next character to read.</summary>
		internal int jus = 1;
		internal int e;
		/// <summary>The line and the offset where the caller's own text starts (set by the caller).</summary>
		internal int jut;
		internal int juu;

		public ScriptParser(object owner, IScriptWriter handler)
		{
			this.owner = owner;
			this.handler = handler;
		}

		/// <summary>Strict mode: an element prefix must be declared or registered (Z).</summary>
		public void S(bool value) { this.strict = value; }

		/// <summary>Whether the elements are linked into a tree.</summary>
		public void a(bool value) { this.buildTree = value; }

		/// <summary>
		/// Registers a tag prefix ("api:"; 087's MarkupParser2.AddRawTextTag): once one is registered, only a tag whose name
		/// starts with a registered prefix is an element, and any other markup is text of the current element (the HTML of a
		/// script prints); with none registered (a feed), every tag is an element.
		/// </summary>
		public void Z(string prefix)
		{
			if (!this.knownPrefixes.Contains(prefix))
			{
				this.knownPrefixes.Add(prefix);
			}
		}

		/// <summary>The source text between two offsets (090's ParseContext.l; CodeEmitter.g writes an element's start tag with it).</summary>
		public string l(int start, int end)
		{
			start = Math.Max(0, Math.Min(start, this.source.Length));
			end = Math.Max(start, Math.Min(end, this.source.Length));
			return this.source.ToString(start, end - start);
		}

		/// <summary>087's MarkupParser2.IsAcceptedTag: every name without registered prefixes, else a name that starts with one.</summary>
		private bool IsAcceptedTag(string name)
		{
			if (this.knownPrefixes.Count == 0)
			{
				return true;
			}
			foreach (string tag in this.knownPrefixes)
			{
				if (name.StartsWith(tag))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Selects an element: "/" is the root, each further step a child by name or by its 1-based position
		/// ("/Profile/[2]"). The current element stays as it was when no element matches.
		/// </summary>
		public void J(string path)
		{
			ParseNode node = null;
			foreach (string step in path.Split('/'))
			{
				if (step.Length == 0)
				{
					continue;
				}
				if (node == null)
				{
					node = this.root;
					if (node == null || !(step.Equals(node.Y()) || step.Equals(node.w())))
					{
						return;
					}
					continue;
				}
				node = FindChild(node, step);
				if (node == null)
				{
					return;
				}
			}
			this.jug = node ?? this.root;
		}

		private static ParseNode FindChild(ParseNode node, string step)
		{
			if (step.StartsWith("[") && step.EndsWith("]"))
			{
				int index;
				if (int.TryParse(step.Substring(1, step.Length - 2), out index) && index >= 1 && index <= node.GetChildCount())
				{
					return (ParseNode)node.l()[index - 1];
				}
				return null;
			}
			foreach (ParseNode child in node.l())
			{
				if (step.Equals(child.Y()) || step.Equals(child.w()))
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>Reads the given text after what was fed before.</summary>
		public void U(string text)
		{
			if (text == null)
			{
				return;
			}
			this.source.Append(text);
			while (this.position < this.source.Length)
			{
				int read = this.source[this.position] == '<' ? ReadMarkup() : ReadText();
				if (read == 0)
				{
					return;
				}
				Advance(read);
			}
		}

		private void Advance(int count)
		{
			for (int i = this.position; i < this.position + count; i++)
			{
				if (this.source[i] == '\n')
				{
					this.jus++;
				}
			}
			this.position += count;
			this.e = this.position;
		}

		private int IndexOf(string token, int from)
		{
			int index = this.source.ToString(from, this.source.Length - from).IndexOf(token, StringComparison.Ordinal);
			return index < 0 ? -1 : from + index;
		}

		private int ReadText()
		{
			int end = IndexOf("<", this.position);
			if (end < 0)
			{
				// The rest may go on in the next S; an entity cut in two would not decode.
				end = this.source.Length;
				int amp = this.source.ToString().LastIndexOf('&');
				if (amp >= this.position && IndexOf(";", amp) < 0)
				{
					end = amp;
				}
				if (end == this.position)
				{
					return 0;
				}
			}
			string text = Decode(this.source.ToString(this.position, end - this.position));
			if (this.jug != null)
			{
				this.jug.jvb.Append(text);
			}
			if (text.Trim().Length == 0)
			{
				this.handler.RemoveItem(text);
			}
			else
			{
				this.handler.AppendText(text);
			}
			return end - this.position;
		}

		private int ReadMarkup()
		{
			string rest = this.source.ToString(this.position, Math.Min(9, this.source.Length - this.position));
			if (rest.StartsWith("<!--") || (rest.Length < 4 && "<!--".StartsWith(rest)))
			{
				int close = IndexOf("-->", this.position + 4);
				if (close < 0)
				{
					return 0;
				}
				this.handler.FlushWrites(this.source.ToString(this.position + 2, close + 2 - this.position - 2));
				return close + 3 - this.position;
			}
			if (rest.StartsWith("<![CDATA[") || (rest.Length < 9 && "<![CDATA[".StartsWith(rest)))
			{
				int close = IndexOf("]]>", this.position + 9);
				if (close < 0)
				{
					return 0;
				}
				string text = this.source.ToString(this.position + 9, close - this.position - 9);
				if (this.jug != null)
				{
					this.jug.jvb.Append(text);
				}
				this.handler.ClearBuffer(text);
				return close + 3 - this.position;
			}
			if (rest.StartsWith("<?"))
			{
				int close = IndexOf("?>", this.position + 2);
				if (close < 0)
				{
					return 0;
				}
				string text = this.source.ToString(this.position + 2, close - this.position - 2);
				if (text.StartsWith("xml ") || text.Equals("xml"))
				{
					this.handler.AppendLine(text);
				}
				else
				{
					int space = text.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' });
					this.handler.RenameItem(space < 0 ? text : text.Substring(0, space), space < 0 ? "" : text.Substring(space + 1).Trim());
					this.handler.CommitChanges(text);
				}
				return close + 2 - this.position;
			}
			int end = FindTagEnd();
			if (end < 0)
			{
				return 0;
			}
			string tag = this.source.ToString(this.position + 1, end - this.position - 1);
			if (!tag.StartsWith("!") && !IsAcceptedTag(NameOf(tag)))
			{
				string markup = "<" + tag + ">";
				if (this.jug != null)
				{
					this.jug.jvb.Append(markup);
				}
				this.handler.AppendText(markup);
			}
			else if (tag.StartsWith("!"))
			{
				string[] words = tag.Substring(1).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				string[] arguments = new string[Math.Max(0, words.Length - 1)];
				Array.Copy(words, 1, arguments, 0, arguments.Length);
				this.handler.SetValues(words.Length > 0 ? words[0] : "", arguments);
			}
			else if (tag.StartsWith("/"))
			{
				EndTag(tag.Substring(1).Trim());
			}
			else
			{
				StartTag(tag, this.position, end + 1);
			}
			return end + 1 - this.position;
		}

		/// <summary>The name of a start or end tag's text ("/api:call" and "api:call a='1'" give "api:call").</summary>
		private static string NameOf(string tag)
		{
			string name = tag.StartsWith("/") ? tag.Substring(1) : tag;
			int end = 0;
			while (end < name.Length && !char.IsWhiteSpace(name[end]) && name[end] != '/')
			{
				end++;
			}
			return name.Substring(0, end);
		}

		/// <summary>The offset of the '>' that closes the tag at the current position, -1 when not fed yet.</summary>
		private int FindTagEnd()
		{
			char quote = '\0';
			for (int i = this.position + 1; i < this.source.Length; i++)
			{
				char c = this.source[i];
				if (quote != '\0')
				{
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '"' || c == '\'')
				{
					quote = c;
				}
				else if (c == '>')
				{
					return i;
				}
			}
			return -1;
		}

		private void StartTag(string tag, int start, int end)
		{
			bool empty = tag.EndsWith("/");
			if (empty)
			{
				tag = tag.Substring(0, tag.Length - 1);
			}
			int nameEnd = 0;
			while (nameEnd < tag.Length && !char.IsWhiteSpace(tag[nameEnd]))
			{
				nameEnd++;
			}
			string rawName = tag.Substring(0, nameEnd);
			if (rawName.Length == 0)
			{
				throw new ProviderException("mirorel:parse", "An element without a name at line " + this.jus + ".");
			}
			Dictionary<string, string> scope = new Dictionary<string, string>();
			ObjectList namespaces = new ObjectList();
			List<string[]> pairs = ReadAttributes(tag.Substring(nameEnd));
			foreach (string[] pair in pairs)
			{
				if (pair[0] == "xmlns" || pair[0].StartsWith("xmlns:"))
				{
					string declared = pair[0] == "xmlns" ? "" : pair[0].Substring(6);
					scope[declared] = pair[1];
					namespaces.Add(declared);
				}
			}
			this.scopes.Add(scope);
			ObjectList attributes = new ObjectList();
			foreach (string[] pair in pairs)
			{
				if (pair[0] == "xmlns" || pair[0].StartsWith("xmlns:"))
				{
					continue;
				}
				string attributePrefix = PrefixOf(pair[0]);
				attributes.Add(new AttributeEntry(LocalOf(pair[0]), attributePrefix.Length == 0 ? "" : Resolve(attributePrefix), attributePrefix, pair[1]));
			}
			string prefix = PrefixOf(rawName);
			ParseNode node = new ParseNode(this.jug, Resolve(prefix), rawName, prefix, LocalOf(rawName), attributes, namespaces, -1, -1, this, this.jus);
			node.TagStart = start;
			node.TagEnd = end;
			if (this.jug == null)
			{
				this.root = node;
			}
			else if (this.buildTree)
			{
				this.jug.x(node);
			}
			this.jug = node;
			this.handler.AddIndex(node.GetNamespaceUri(), node.w(), rawName, empty);
			if (empty)
			{
				CloseCurrent(true);
			}
		}

		private void EndTag(string rawName)
		{
			if (this.jug == null || !rawName.Equals(this.jug.Y()))
			{
				throw new ProviderException("mirorel:parse", "The end tag </" + rawName + "> at line " + this.jus + " does not close " + (this.jug == null ? "any element" : "<" + this.jug.Y() + ">") + ".");
			}
			CloseCurrent(false);
		}

		private void CloseCurrent(bool empty)
		{
			ParseNode node = this.jug;
			this.handler.AddColumn(node.GetNamespaceUri(), node.w(), node.Y(), empty);
			Dictionary<string, string> scope = this.scopes[this.scopes.Count - 1];
			this.scopes.RemoveAt(this.scopes.Count - 1);
			foreach (KeyValuePair<string, string> declared in scope)
			{
				this.handler.SetOwner(declared.Key, declared.Value);
			}
			if (node.x() != null)
			{
				this.jug = node.x();
			}
		}

		/// <summary>The namespace URI of a prefix, from the innermost declaration.</summary>
		private string Resolve(string prefix)
		{
			for (int i = this.scopes.Count - 1; i >= 0; i--)
			{
				string uri;
				if (this.scopes[i].TryGetValue(prefix, out uri))
				{
					return uri;
				}
			}
			if (this.strict && prefix.Length > 0 && !this.knownPrefixes.Contains(prefix + ":"))
			{
				throw new ProviderException("mirorel:parse", "The prefix '" + prefix + "' at line " + this.jus + " is not declared.");
			}
			return "";
		}

		private static string PrefixOf(string name)
		{
			int colon = name.IndexOf(':');
			return colon > 0 ? name.Substring(0, colon) : "";
		}

		private static string LocalOf(string name)
		{
			int colon = name.IndexOf(':');
			return colon > 0 ? name.Substring(colon + 1) : name;
		}

		/// <summary>The name="value" pairs of a tag, values decoded.</summary>
		private List<string[]> ReadAttributes(string text)
		{
			List<string[]> pairs = new List<string[]>();
			int i = 0;
			while (i < text.Length)
			{
				while (i < text.Length && char.IsWhiteSpace(text[i]))
				{
					i++;
				}
				if (i >= text.Length)
				{
					break;
				}
				int nameStart = i;
				while (i < text.Length && text[i] != '=' && !char.IsWhiteSpace(text[i]))
				{
					i++;
				}
				string name = text.Substring(nameStart, i - nameStart);
				while (i < text.Length && char.IsWhiteSpace(text[i]))
				{
					i++;
				}
				if (i >= text.Length || text[i] != '=')
				{
					throw new ProviderException("mirorel:parse", "The attribute " + name + " at line " + this.jus + " has no value.");
				}
				i++;
				while (i < text.Length && char.IsWhiteSpace(text[i]))
				{
					i++;
				}
				if (i >= text.Length || (text[i] != '"' && text[i] != '\''))
				{
					throw new ProviderException("mirorel:parse", "The value of the attribute " + name + " at line " + this.jus + " is not quoted.");
				}
				char quote = text[i];
				int close = text.IndexOf(quote, i + 1);
				if (close < 0)
				{
					throw new ProviderException("mirorel:parse", "The value of the attribute " + name + " at line " + this.jus + " is not closed.");
				}
				pairs.Add(new string[] { name, Decode(text.Substring(i + 1, close - i - 1)) });
				i = close + 1;
			}
			return pairs;
		}

		/// <summary>Decodes the predefined entities and the character references of a text.</summary>
		private static string Decode(string text)
		{
			if (text.IndexOf('&') < 0)
			{
				return text;
			}
			StringBuilder result = new StringBuilder(text.Length);
			int i = 0;
			while (i < text.Length)
			{
				int semicolon = text[i] == '&' ? text.IndexOf(';', i) : -1;
				if (semicolon < 0)
				{
					result.Append(text[i++]);
					continue;
				}
				string entity = text.Substring(i + 1, semicolon - i - 1);
				string value = null;
				switch (entity)
				{
					case "lt": value = "<"; break;
					case "gt": value = ">"; break;
					case "amp": value = "&"; break;
					case "quot": value = "\""; break;
					case "apos": value = "'"; break;
					default:
						int code;
						if (entity.StartsWith("#x") && int.TryParse(entity.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out code)
							|| entity.StartsWith("#") && int.TryParse(entity.Substring(1), out code))
						{
							value = char.ConvertFromUtf32(code);
						}
						break;
				}
				if (value == null)
				{
					result.Append('&');
					i++;
					continue;
				}
				result.Append(value);
				i = semicolon + 1;
			}
			return result.ToString();
		}
	}

	internal partial class ElementDefinition
	{
		/// <summary>The script prefixes registered on a parser (MirorelScriptRunner.ParseScript; 090's KeywordInfo.RegisterPrefixes).</summary>
		public static void n(ScriptParser parser)
		{
			if (parser == null)
			{
				return;
			}
			parser.Z("mirorel:");
			parser.Z("api:");
			parser.Z("arc:");
		}
	}
}
