// The event mode of the JSON reader. Its callers: JsonExtractFormatter, ExtraInfoParser (as JsonParser)
// and src/JsonStream.cs, Xor.cs (as FormattedFileParser with an IJsonHandler2) call the same reader under both names
// (Xor.cs reads a token answer with JsonParser's B/E/x/OU/dp, FormattedFileParser's names), so JsonParser is the
// reader made with a handler. The reader tells its handler of the document as elements: the start and end of the
// document, a member by its name (start, value, end), an item of an array by its value and an end without a name,
// and, with FireEventsOnBrackets, the document as an element named json (the stream readers' paths start at /json) and
// each object and array by "{" ... "}" and "[" ... "]"; a string value comes without
// its quotes, its escapes undone with StringProcessingOptions bit 2 (3: the plain text). D tells a malformed text to
// the handler (its position and the message); x raises it.
using System.Collections.Generic;
using System.Text.Json;
using EvdeFen.Sql;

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

	internal partial class JsonParser : FormattedFileParser
	{
		public JsonParser()
		{
		}

		public JsonParser(IJsonHandler handler)
		{
			this.k(handler);
		}
	}

	/// <summary>The event mode over EvdeFen.Sql's JsonTree: its stack, its settings and its events, under the stream readers' names.</summary>
	internal partial class FormattedFileParser
	{
		private IJsonHandler2 handler;

		/// <summary>
		/// The name of the element open at a depth while the handler hears the events (0: the outermost; a member's name,
		/// "{" or "[" for an object or array when brackets fire), "" beyond the open ones.
		/// </summary>
		public string NameAt(int depth) { return this.tree.NameAt(depth); }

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
			this.tree.Reset();
			this.selected = new List<string>();
		}

		/// <summary>
		/// The settings of the event mode: FireEventsOnBrackets and FireEndElementBeforeStackUpdate (flags); CacheContent,
		/// TrackNameStackIndexes, Charset and InputFormat are taken as they stand (the document is always kept, names and
		/// item counts are always tracked, the text is read as characters, as JSON).
		/// </summary>
		private string EventSetting(SettingReader setting)
		{
			bool brackets = setting.a("FireEventsOnBrackets");
			if (brackets || setting.a("FireEndElementBeforeStackUpdate"))
			{
				if (setting.P())
				{
					return (brackets ? this.tree.Brackets : this.tree.EndBeforePop) ? "True" : "False";
				}
				if (brackets)
				{
					this.tree.Brackets = setting.l();
				}
				else
				{
					this.tree.EndBeforePop = setting.l();
				}
				return "";
			}
			return setting.a("CacheContent") || setting.a("TrackNameStackIndexes") || setting.a("Charset") || setting.a("InputFormat") ? "" : null;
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
				JsonException cause = ex.InnerException == null ? null : ex.InnerException.InnerException as JsonException;
				this.handler.Error(cause == null || cause.BytePositionInLine == null ? 0 : (int)cause.BytePositionInLine.Value, ex.Message);
			}
		}

		/// <summary>Feeds a part of the text (the stream readers' chunks): each whole document that the parts make is read and its events told.</summary>
		public void c(char[] buffer, int offset, int count) { this.tree.Feed(new string(buffer, offset, count), whole => { this.E(whole); this.x(); }); }

		/// <summary>The number of elements open while the handler hears the events (H; the current one is at H() - 1).</summary>
		public int H() { return this.tree.Depth; }

		/// <summary>The position (from 1) of the current item of the array open at a depth; 0 when the element there is no array or has no item yet.</summary>
		public int q(int depth) { return this.NameAt(depth) == "[" ? this.tree.CountAt(depth) : 0; }

		/// <summary>The name of the element open at a depth (NameAt under the stream readers' other name).</summary>
		public string V(int depth) { return this.NameAt(depth); }

		// The readable names under which JsonStream.cs calls the same members.
		public string Config(string setting) { return this.B(setting); }

		public int Depth() { return this.H(); }

		public int GetValueType() { return this.g(); }

		public int IndexAt(int depth) { return this.q(depth); }

		public void ParsePart(char[] buffer, int offset, int count) { this.c(buffer, offset, count); }

		public void Reset() { this.B(); }

		/// <summary>Whether the document is also kept for paths; it always is (the events are told from it).</summary>
		public void SetBuildDom(bool build) { }

		/// <summary>
		/// Tells the handler of the document read: with FireEventsOnBrackets the document as the element json; a string
		/// value without its quotes, its JSON escapes kept (the stream readers undo them with StringUtil2.LV) or undone with
		/// StringProcessingOptions bit 2; any other value as its JSON text.
		/// </summary>
		private void FireEvents()
		{
			if (this.handler != null)
			{
				this.tree.TextOptions = this.stringProcessingOptions | 1;
				this.tree.RootName = this.tree.Brackets ? "json" : null;
				this.tree.Fire(this.handler.StartDocument, this.handler.EndDocument, this.handler.StartElement, this.handler.EndElement, this.handler.Characters);
			}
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
		public static bool cp(string text) { return IsDigits(text); }

		/// <summary>A JSON string's text with its escapes undone (json false leaves it as it is).</summary>
		public static string Unescape(string text, bool json) { return LV(text, json); }

		/// <summary>Whether a text matches a LIKE pattern: "%" any run, "_" one character (the engine's LIKE, without case, as its one caller asks).</summary>
		public static bool Like(string pattern, string text, bool ignoreCase)
		{
			return pattern != null && text != null && EvdeFen.Sql.SqlExecutor.Like(text, pattern);
		}

		/// <summary>A markup or content type in the form it is compared in: trimmed, in lower case (null stays null).</summary>
		public static string Normalize(string text) { return NormalizeKey(text); }

		/// <summary>Appends the text JSON-escaped, in quotes when quoted (the writers of JSON members).</summary>
		public static void Eo(string text, bool quoted, TextBuilder2 builder)
		{
			string json = Ew(text);
			builder.nwd(quoted ? json : json.Substring(1, json.Length - 2));
		}
	}
}
