// The json operations (DomGetOperation2, DomSearchOperation3, CloseOperation) name the JSON handles class of src/Dev.cs after its file.
global using Dev = OAuthClient.JsonHandles;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OAuthClient
{
	/// <summary>
	/// A JSON document read whole and walked by paths, written from its callers (OAuthJwtSettingsReader, Dev and its
	/// JsonSource, CyberArkAuthenticator, CognitoAuthenticator): "/json" is the document, each further step a member
	/// by name or an item by its position from 1 ("[2]", also ".[2]", which takes an object's second member), ".."
	/// the parent; a path without a leading "/" starts at the selected node. Reading: strict (u/SetStrict: no trailing
	/// comma, no comment), the text (E/SetInput) or a file (r), the reading (x/Parse, a malformed text raises), the
	/// root selected (P). Walking: whether a path exists (OT/HasPath), its selection (OU/SelectPath, a missing one
	/// raises), the selected node's path (dC, M), name (dX), kind (g: 0 object, 1 array, 2 string, 3 number,
	/// 4 true/false, 5 null), number of children (S), a child's path (W, from 0) and value (dp/GetValue: a string's
	/// text with its JSON escapes, which callers undo with StringUtil2.LV, null for a JSON null, else the JSON of the
	/// node). B takes the reader's settings ("StringProcessingOptions=n").
	/// </summary>
	internal partial class FormattedFileParser
	{
		private bool strict;
		private string input;
		private JsonNode root;
		private List<string> selected = new List<string>();
		private int stringProcessingOptions;

		public void u(bool value) { this.strict = value; }

		public void SetStrict(bool value) { this.u(value); }

		public void E(string text) { this.input = text; }

		public void SetInput(string text) { this.E(text); }

		/// <summary>Takes the text of a file as the input.</summary>
		public void r(string file) { this.E(File.ReadAllText(file)); }

		/// <summary>A setting of the reader: StringProcessingOptions (a query gives it back); any other name is refused.</summary>
		public string B(string text)
		{
			SettingReader setting = new SettingReader(text);
			if (setting.a("StringProcessingOptions"))
			{
				if (setting.P())
				{
					return this.stringProcessingOptions.ToString();
				}
				this.stringProcessingOptions = setting.E();
				return "";
			}
			string events = this.EventSetting(setting);
			if (events != null)
			{
				return events;
			}
			throw new TimeParseException("Unknown setting: " + text + ".");
		}

		public void x()
		{
			JsonDocumentOptions options = new JsonDocumentOptions
			{
				AllowTrailingCommas = !this.strict,
				CommentHandling = this.strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip
			};
			try
			{
				this.root = JsonNode.Parse(this.input ?? "", null, options);
			}
			catch (JsonException ex)
			{
				throw new TimeParseException(ex);
			}
			this.selected = new List<string>();
			this.FireEvents();
		}

		public void Parse() { this.x(); }

		/// <summary>Selects the document's root.</summary>
		public void P() { this.selected = new List<string>(); }

		public bool OT(string path)
		{
			JsonNode node;
			return this.Find(this.Resolve(path), out node);
		}

		public bool HasPath(string path) { return this.OT(path); }

		public void OU(string path)
		{
			List<string> steps = this.Resolve(path);
			JsonNode node;
			if (!this.Find(steps, out node))
			{
				throw new TimeParseException("The path " + path + " was not found.");
			}
			this.selected = steps;
		}

		public void SelectPath(string path) { this.OU(path); }

		/// <summary>The path of the selected node.</summary>
		public string dC()
		{
			return "/json" + (this.selected.Count == 0 ? "" : "/" + string.Join("/", this.selected));
		}

		public string M() { return this.dC(); }

		/// <summary>The name of the selected node: its member name, its position ("[n]") or "json" for the root.</summary>
		public string dX() { return this.selected.Count == 0 ? "json" : this.selected[this.selected.Count - 1]; }

		public int g()
		{
			JsonNode node = this.firing ? this.eventNode : this.Current();
			if (node is JsonObject)
			{
				return 0;
			}
			if (node is JsonArray)
			{
				return 1;
			}
			if (node == null)
			{
				return 5;
			}
			switch (node.GetValueKind())
			{
				case JsonValueKind.String:
					return 2;
				case JsonValueKind.Number:
					return 3;
				case JsonValueKind.True:
				case JsonValueKind.False:
					return 4;
				default:
					return 5;
			}
		}

		/// <summary>The number of the selected node's children (items of an array, members of an object).</summary>
		public int S()
		{
			JsonNode node = this.Current();
			return node is JsonArray ? ((JsonArray)node).Count : node is JsonObject ? ((JsonObject)node).Count : 0;
		}

		/// <summary>The path of the selected node's child at the index (from 0).</summary>
		public string W(int index)
		{
			JsonNode node = this.Current();
			string step = "[" + (index + 1) + "]";
			if (node is JsonObject)
			{
				int i = 0;
				foreach (KeyValuePair<string, JsonNode> member in (JsonObject)node)
				{
					if (i++ == index)
					{
						step = member.Key;
						break;
					}
				}
			}
			return this.dC() + "/" + step;
		}

		public string dp()
		{
			JsonNode node = this.Current();
			if (node == null)
			{
				return null;
			}
			string json = node.ToJsonString();
			if (node.GetValueKind() == JsonValueKind.String)
			{
				return json.Substring(1, json.Length - 2);
			}
			return json;
		}

		public string GetValue() { return this.dp(); }

		private JsonNode Current()
		{
			JsonNode node;
			this.Find(this.selected, out node);
			return node;
		}

		private List<string> Resolve(string path)
		{
			List<string> steps = path.StartsWith("/") ? new List<string>() : new List<string>(this.selected);
			bool first = path.StartsWith("/");
			foreach (string raw in path.Split('/'))
			{
				string step = raw.StartsWith(".[") ? raw.Substring(1) : raw;
				if (step.Length == 0 || step == ".")
				{
					continue;
				}
				if (first)
				{
					first = false;
					if (step == "json")
					{
						continue;
					}
				}
				if (step == "..")
				{
					if (steps.Count > 0)
					{
						steps.RemoveAt(steps.Count - 1);
					}
					continue;
				}
				steps.Add(step);
			}
			return steps;
		}

		private bool Find(List<string> steps, out JsonNode node)
		{
			node = this.root;
			foreach (string step in steps)
			{
				if (step.StartsWith("[") && step.EndsWith("]"))
				{
					int position;
					if (!int.TryParse(step.Substring(1, step.Length - 2), out position) || position < 1)
					{
						return false;
					}
					if (node is JsonArray && position <= ((JsonArray)node).Count)
					{
						node = ((JsonArray)node)[position - 1];
						continue;
					}
					if (node is JsonObject && position <= ((JsonObject)node).Count)
					{
						int i = 0;
						foreach (KeyValuePair<string, JsonNode> member in (JsonObject)node)
						{
							if (++i == position)
							{
								node = member.Value;
								break;
							}
						}
						continue;
					}
					return false;
				}
				JsonNode value;
				if (!(node is JsonObject) || !((JsonObject)node).TryGetPropertyValue(step, out value))
				{
					return false;
				}
				node = value;
			}
			return true;
		}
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

	/// <summary>
	/// A document that XPath-like searches read (Dev's JsonSource, and DOMSearch's XPathReader and XmlDocumentReader,
	/// which name the same two slots ResolveNamespace/LookupNamespace and MatchesFile/MatchesSource): the replacement of
	/// a path or namespace prefix, whether the document is the one of a URI, the selected node's path and a selection.
	/// </summary>
	internal partial interface IXPathSource
	{
		string GetOverride(string path);

		bool MatchesPath(string uri);

		/// <summary>The path of the node selected (a search's results are relative to it).</summary>
		string dC();

		/// <summary>Selects the node of a path.</summary>
		void OU(string path);
	}

	/// <summary>The search operations' name of the match slot (DomSearchOperation3: the source is reused when it is the document of the URI).</summary>
	internal static class IXPathSourceNames
	{
		public static bool zR(this IXPathSource source, string uri) { return source.MatchesPath(uri); }
	}

	internal abstract partial class IConnection
	{
		/// <summary>Notes in the log an operation of a kind (OperationKinds: "diskio" before a local file is read or written).</summary>
		public void D(string kind, string operation)
		{
			this.bU(kind + ": " + operation, 3);
		}
	}
}
