// The event mode of the JSON reader, written from its callers: JsonExtractFormatter, ExtraInfoParser (as JsonParser)
// and src/jsonstream.cs, Xor.cs (as FormattedFileParser with an IJsonHandler2) call the same reader under both names
// (Xor.cs reads a token answer with JsonParser's B/E/x/OU/dp, FormattedFileParser's names), so JsonParser is the
// reader made with a handler. The reader tells its handler of the document as elements: the start and end of the
// document, a member by its name (start, value, end), an item of an array by its value and an end without a name,
// and, with FireEventsOnBrackets, the document as an element named json (the stream readers' paths start at /json) and
// each object and array by "{" ... "}" and "[" ... "]"; a string value comes without
// its quotes, its escapes undone with StringProcessingOptions bit 2 (3: the plain text). D tells a malformed text to
// the handler (its position and the message); x raises it.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OAuthClient
{
	/// <summary>The handler that a JsonParser is made with or given (k); it hears the events of IJsonHandler2.</summary>
	internal interface IJsonHandler
	{
	}

	/// <summary>The events of a JSON document read as elements.</summary>
	internal interface IJsonHandler2
	{
		void StartDocument();

		void EndDocument();

		void StartElement(string name);

		void EndElement(string name);

		void Characters(string text);

		void Error(int position, string message);
	}

	internal class JsonParser : FormattedFileParser
	{
		public JsonParser()
		{
		}

		public JsonParser(IJsonHandler handler)
		{
			this.k(handler);
		}
	}

	internal partial class FormattedFileParser
	{
		private IJsonHandler2 handler;
		private bool fireEventsOnBrackets;
		private bool endBeforeStackUpdate;
		private bool firing;
		private JsonNode eventNode;
		private readonly List<string> openNames = new List<string>();
		private readonly List<int> itemCounts = new List<int>();
		private readonly System.Text.StringBuilder pending = new System.Text.StringBuilder();

		/// <summary>
		/// The name of the element open at a depth while the handler hears the events (0: the outermost; a member's name,
		/// "{" or "[" for an object or array when brackets fire), "" beyond the open ones.
		/// </summary>
		public string NameAt(int depth) { return depth >= 0 && depth < this.openNames.Count ? this.openNames[depth] : ""; }

		private void Start(string name)
		{
			this.CountItem();
			this.openNames.Add(name);
			this.itemCounts.Add(0);
			this.handler.StartElement(name);
		}

		/// <summary>An item starts inside the element open last: counted when that element is an array ("[").</summary>
		private void CountItem()
		{
			if (this.openNames.Count > 0 && this.openNames[this.openNames.Count - 1] == "[")
			{
				this.itemCounts[this.itemCounts.Count - 1]++;
			}
		}

		/// <summary>The end of an element: told before the element leaves the stack with FireEndElementBeforeStackUpdate, after it otherwise.</summary>
		private void End(string name)
		{
			bool open = this.openNames.Count > 0 && name.Length > 0;
			if (this.endBeforeStackUpdate || !open)
			{
				this.handler.EndElement(name);
			}
			if (open)
			{
				this.openNames.RemoveAt(this.openNames.Count - 1);
				this.itemCounts.RemoveAt(this.itemCounts.Count - 1);
				if (!this.endBeforeStackUpdate)
				{
					this.handler.EndElement(name);
				}
			}
		}

		public FormattedFileParser()
		{
		}

		public FormattedFileParser(IJsonHandler2 handler)
		{
			this.handler = handler;
		}

		/// <summary>Sets the handler of the events.</summary>
		public void k(IJsonHandler handler) { this.handler = handler as IJsonHandler2; }

		/// <summary>Forgets the document read (the settings and the handler stay).</summary>
		public void B()
		{
			this.input = null;
			this.root = null;
			this.selected = new List<string>();
		}

		/// <summary>
		/// The settings of the event mode: FireEventsOnBrackets and FireEndElementBeforeStackUpdate (flags); CacheContent,
		/// TrackNameStackIndexes, Charset and InputFormat are taken as they stand (the document is always kept, names and
		/// item counts are always tracked, the text is read as characters, as JSON).
		/// </summary>
		private string EventSetting(SettingReader setting)
		{
			if (setting.a("FireEventsOnBrackets"))
			{
				if (setting.P())
				{
					return this.fireEventsOnBrackets ? "True" : "False";
				}
				this.fireEventsOnBrackets = setting.l();
				return "";
			}
			if (setting.a("FireEndElementBeforeStackUpdate"))
			{
				if (setting.P())
				{
					return this.endBeforeStackUpdate ? "True" : "False";
				}
				this.endBeforeStackUpdate = setting.l();
				return "";
			}
			if (setting.a("CacheContent") || setting.a("TrackNameStackIndexes") || setting.a("Charset") || setting.a("InputFormat"))
			{
				return "";
			}
			return null;
		}

		/// <summary>Reads the text and tells the handler of its document; a malformed text is told to the handler, or raised without one.</summary>
		public void D(string text)
		{
			this.E(text);
			try
			{
				this.x();
			}
			catch (TimeParseException ex)
			{
				if (this.handler == null)
				{
					throw;
				}
				JsonException cause = ex.InnerException as JsonException;
				this.handler.Error(cause == null || cause.BytePositionInLine == null ? 0 : (int)cause.BytePositionInLine.Value, ex.Message);
			}
		}

		/// <summary>
		/// Feeds a part of the text (the stream readers' chunks): the parts are gathered and, once they make a whole
		/// document, it is read and its events told; the gathering then starts again.
		/// </summary>
		public void c(char[] buffer, int offset, int count)
		{
			this.pending.Append(buffer, offset, count);
			string text = this.pending.ToString();
			try
			{
				using (JsonDocument.Parse(text, new JsonDocumentOptions { AllowTrailingCommas = !this.strict, CommentHandling = this.strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip }))
				{
				}
			}
			catch (JsonException)
			{
				return;
			}
			this.pending.Clear();
			this.E(text);
			this.x();
		}

		/// <summary>The number of elements open while the handler hears the events (H; the current one is at H() - 1).</summary>
		public int H() { return this.openNames.Count; }

		/// <summary>The position (from 1) of the current item of the array open at a depth; 0 when the element there is no array or has no item yet.</summary>
		public int q(int depth) { return depth >= 0 && depth < this.itemCounts.Count ? this.itemCounts[depth] : 0; }

		/// <summary>The name of the element open at a depth (NameAt under the stream readers' other name).</summary>
		public string V(int depth) { return this.NameAt(depth); }

		// The readable names under which jsonstream.cs calls the same members.
		public string Config(string setting) { return this.B(setting); }

		public int Depth() { return this.H(); }

		public int GetValueType() { return this.g(); }

		public int IndexAt(int depth) { return this.q(depth); }

		public void ParsePart(char[] buffer, int offset, int count) { this.c(buffer, offset, count); }

		public void Reset() { this.B(); }

		/// <summary>Whether the document is also kept for paths; it always is (the events are told from it).</summary>
		public void SetBuildDom(bool build) { }

		private void FireEvents()
		{
			if (this.handler == null)
			{
				return;
			}
			this.openNames.Clear();
			this.itemCounts.Clear();
			this.firing = true;
			try
			{
				this.handler.StartDocument();
				this.Fire(this.root, this.fireEventsOnBrackets ? "json" : null);
				this.handler.EndDocument();
			}
			finally
			{
				this.firing = false;
				this.eventNode = null;
			}
		}

		private void Fire(JsonNode node, string name)
		{
			this.eventNode = node;
			if (name != null)
			{
				this.Start(name);
			}
			if (node is JsonObject || node is JsonArray)
			{
				bool isObject = node is JsonObject;
				if (this.fireEventsOnBrackets)
				{
					this.Start(isObject ? "{" : "[");
				}
				if (isObject)
				{
					foreach (KeyValuePair<string, JsonNode> member in (JsonObject)node)
					{
						this.Fire(member.Value, member.Key);
					}
				}
				else
				{
					foreach (JsonNode item in (JsonArray)node)
					{
						this.Fire(item, null);
					}
				}
				if (this.fireEventsOnBrackets)
				{
					this.eventNode = node;
					this.End(isObject ? "}" : "]");
				}
			}
			else
			{
				if (name == null)
				{
					this.CountItem();
				}
				this.eventNode = node;
				this.handler.Characters(this.Token(node));
				if (name == null)
				{
					this.End("");
				}
			}
			if (name != null)
			{
				this.eventNode = node;
				this.End(name);
			}
		}

		/// <summary>
		/// A value's text: a string without its quotes, its JSON escapes kept (as dp gives it; the stream readers undo
		/// them with StringUtil2.LV) or undone with StringProcessingOptions bit 2 (3: the plain text); null as "null";
		/// any other value as its JSON token.
		/// </summary>
		private string Token(JsonNode node)
		{
			if (node == null)
			{
				return "null";
			}
			string json = node.ToJsonString();
			if (node.GetValueKind() != JsonValueKind.String)
			{
				return json;
			}
			return (this.stringProcessingOptions & 2) != 0 ? node.GetValue<string>() : json.Substring(1, json.Length - 2);
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>
		/// A key as an XML name (the readers write their items' attributes as name="value"): a character that may not stand in
		/// a name becomes "_", and a name that does not begin with a letter or "_" gets "_" in front; an empty key stays empty.
		/// </summary>
		public static string Ed(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			System.Text.StringBuilder result = new System.Text.StringBuilder(name.Length + 1);
			foreach (char c in name)
			{
				result.Append(char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' || c == ':' ? c : '_');
			}
			if (!(char.IsLetter(result[0]) || result[0] == '_'))
			{
				result.Insert(0, '_');
			}
			return result.ToString();
		}

		/// <summary>Whether a text is a whole number (digits only, an index of a path).</summary>
		public static bool cp(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			foreach (char c in text)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>A JSON string's text with its escapes undone (json false leaves it as it is).</summary>
		public static string Unescape(string text, bool json) { return LV(text, json); }

		/// <summary>Whether a text matches a LIKE pattern: "%" any run, "_" one character.</summary>
		public static bool Like(string pattern, string text, bool ignoreCase)
		{
			if (pattern == null || text == null)
			{
				return false;
			}
			string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return System.Text.RegularExpressions.Regex.IsMatch(text, regex, ignoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None);
		}

		/// <summary>A markup or content type in the form it is compared in: trimmed, in lower case (null stays null).</summary>
		public static string Normalize(string text) { return text == null ? null : text.Trim().ToLowerInvariant(); }

		/// <summary>Appends the text JSON-escaped, in quotes when quoted (the writers of JSON members).</summary>
		public static void Eo(string text, bool quoted, TextBuilder2 builder)
		{
			string json = Ew(text);
			builder.nwd(quoted ? json : json.Substring(1, json.Length - 2));
		}
	}
}
