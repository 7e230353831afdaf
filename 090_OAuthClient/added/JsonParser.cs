// The event mode of the JSON reader, written from its callers: JsonExtractFormatter, ExtraInfoParser (as JsonParser)
// and src/jsonstream.cs, Xor.cs (as FormattedFileParser with an IJsonHandler2) call the same reader under both names
// (Xor.cs reads a token answer with JsonParser's B/E/x/OU/dp, FormattedFileParser's names), so JsonParser is the
// reader made with a handler. The reader tells its handler of the document as elements: the start and end of the
// document, a member by its name (start, value, end), an item of an array by its value and an end without a name,
// and, with FireEventsOnBrackets, each object and array by "{" ... "}" and "[" ... "]"; a value is its JSON token,
// its quotes taken off with StringProcessingOptions bit 1 and its escapes undone with bit 2 (3: the plain text). A
// malformed text is told to the handler (its position and the message) instead of raised.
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
		private readonly List<string> openNames = new List<string>();

		/// <summary>
		/// The name of the element open at a depth while the handler hears the events (0: the outermost; a member's name,
		/// "{" or "[" for an object or array when brackets fire), "" beyond the open ones.
		/// </summary>
		public string NameAt(int depth) { return depth >= 0 && depth < this.openNames.Count ? this.openNames[depth] : ""; }

		private void Start(string name)
		{
			this.openNames.Add(name);
			this.handler.StartElement(name);
		}

		private void End(string name)
		{
			this.handler.EndElement(name);
			if (this.openNames.Count > 0 && name.Length > 0)
			{
				this.openNames.RemoveAt(this.openNames.Count - 1);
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

		/// <summary>The settings of the event mode: FireEventsOnBrackets (a flag) and CacheContent (kept for the callers; the document is always kept).</summary>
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
			if (setting.a("CacheContent"))
			{
				return setting.P() ? "True" : "";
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
				return;
			}
			if (this.handler == null)
			{
				return;
			}
			this.openNames.Clear();
			this.handler.StartDocument();
			this.Fire(this.root, null);
			this.handler.EndDocument();
		}

		private void Fire(JsonNode node, string name)
		{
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
					this.End(isObject ? "}" : "]");
				}
			}
			else
			{
				this.handler.Characters(this.Token(node));
				if (name == null)
				{
					this.End("");
				}
			}
			if (name != null)
			{
				this.End(name);
			}
		}

		/// <summary>A value's JSON token, its quotes off with StringProcessingOptions bit 1, its escapes undone with bit 2.</summary>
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
			if ((this.stringProcessingOptions & 2) != 0)
			{
				string plain = node.GetValue<string>();
				return (this.stringProcessingOptions & 1) != 0 ? plain : "\"" + plain + "\"";
			}
			return (this.stringProcessingOptions & 1) != 0 ? json.Substring(1, json.Length - 2) : json;
		}
	}

	public static partial class StringUtil2
	{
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
