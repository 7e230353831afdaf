using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OAuthClient
{
	/// <summary>
	/// A JSON document read whole and walked by paths (/json/a/b/[n], JsonPathEvaluator's form), written from its
	/// callers (OAuthJwtSettingsReader, CyberArkAuthenticator, CognitoAuthenticator): strict reading (u/SetStrict:
	/// no trailing comma, no comment), the text (E/SetInput), the reading (x/Parse, a malformed text raises), whether
	/// a path exists (OT/HasPath), the selection of a path (OU/SelectPath, a missing one raises) and the value there
	/// (dp/GetValue: a string's text with its JSON escapes, which callers undo with StringUtil2.LV, else the JSON of
	/// the node).
	/// </summary>
	internal class FormattedFileParser
	{
		private bool strict;
		private string input;
		private JsonPathEvaluator document;
		private JsonPathResult selected;

		public void u(bool value) { this.strict = value; }

		public void SetStrict(bool value) { this.u(value); }

		public void E(string text) { this.input = text; }

		public void SetInput(string text) { this.E(text); }

		public void x()
		{
			JsonDocumentOptions options = new JsonDocumentOptions
			{
				AllowTrailingCommas = !this.strict,
				CommentHandling = this.strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip
			};
			try
			{
				JsonNode.Parse(this.input ?? "", null, options);
			}
			catch (JsonException ex)
			{
				throw new TimeParseException(ex);
			}
			this.document = new JsonPathEvaluator(new StringReader(this.input), null);
			this.document.r(true);
			this.document.x(null);
			this.selected = this.document.c("/json");
		}

		public void Parse() { this.x(); }

		public bool OT(string path) { return this.document.c(path) != null; }

		public bool HasPath(string path) { return this.OT(path); }

		public void OU(string path)
		{
			JsonPathResult found = this.document.c(path);
			if (found == null)
			{
				throw new TimeParseException("The path " + path + " was not found.");
			}
			this.selected = found;
		}

		public void SelectPath(string path) { this.OU(path); }

		public string dp()
		{
			string json = this.selected.Json();
			if (json.Length >= 2 && json[0] == '"')
			{
				return json.Substring(1, json.Length - 2);
			}
			return json;
		}

		public string GetValue() { return this.dp(); }
	}

	/// <summary>The JSON of the node found, as it is written (a string with its quotes and escapes).</summary>
	internal partial class JsonPathResult
	{
		public string Json() { return this.node == null ? "null" : this.node.ToJsonString(); }
	}

	public static partial class StringUtil2
	{
		/// <summary>The text of a JSON string without its escapes (\", \\, \n, \uXXXX, ...); json false leaves it as it is.</summary>
		public static string LV(string text, bool json)
		{
			if (!json || text == null || text.IndexOf('\\') < 0)
			{
				return text;
			}
			return JsonSerializer.Deserialize<string>("\"" + text + "\"");
		}

		/// <summary>The text of a file.</summary>
		public static string Z(string path) { return File.ReadAllText(path); }
	}
}
