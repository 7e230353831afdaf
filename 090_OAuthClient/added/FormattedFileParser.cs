// The json operations (DomGetOperation2, DomSearchOperation3, CloseOperation) name the JSON handles class of src/Dev.cs after its file.
global using Dev = OAuthClient.JsonHandles;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// A JSON document read whole and walked by paths (its callers: OAuthJwtSettingsReader, Dev and its
	/// JsonSource, CyberArkAuthenticator, CognitoAuthenticator): "/json" is the document, each further step a member
	/// by name or an item by its position from 1 ("[2]", also ".[2]", which takes an object's second member), ".."
	/// the parent; a path without a leading "/" starts at the selected node. Reading: strict (u/SetStrict: no trailing
	/// comma, no comment), the text (E/SetInput) or a file (r), the reading (x/Parse, a malformed text raises), the
	/// root selected (P). Walking: whether a path exists (OT/HasPath), its selection (OU/SelectPath, a missing one
	/// raises), the selected node's path (dC, M), name (dX), kind (g: 0 object, 1 array, 2 string, 3 number,
	/// 4 true/false, 5 null), number of children (S), a child's path (W, from 0) and value (dp/GetValue: a string's
	/// text with its JSON escapes, which callers undo with StringUtil2.LV, null for a JSON null, else the JSON of the
	/// node, written anew without blanks). B takes the reader's settings ("StringProcessingOptions=n"). The document is EvdeFen.Sql's JsonTree.
	/// </summary>
	internal partial class FormattedFileParser
	{
		private readonly JsonTree tree = new JsonTree { MembersByPosition = true };
		private bool strict;
		private string input;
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
			this.tree.Lenient = !this.strict;
			try
			{
				this.tree.Read(this.input);
			}
			catch (System.FormatException ex)
			{
				throw new TimeParseException(ex);
			}
			this.selected = new List<string>();
			this.FireEvents();
		}

		public void Parse() { this.x(); }

		/// <summary>Selects the document's root.</summary>
		public void P() { this.selected = new List<string>(); }

		public bool OT(string path) { return this.Node(this.Resolve(path)) != null; }

		public bool HasPath(string path) { return this.OT(path); }

		public void OU(string path)
		{
			List<string> steps = this.Resolve(path);
			if (this.Node(steps) == null)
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
			JsonTree.Node node = this.tree.Firing ? this.tree.EventNode : this.Node(this.selected);
			return node == null ? 5 : node.Kind;
		}

		/// <summary>The number of the selected node's children (items of an array, members of an object).</summary>
		public int S()
		{
			JsonTree.Node node = this.Node(this.selected);
			return node == null ? 0 : node.Children.Count;
		}

		/// <summary>The path of the selected node's child at the index (from 0).</summary>
		public string W(int index)
		{
			JsonTree.Node node = this.Node(this.selected);
			return this.dC() + "/" + (node != null && node.Kind == 0 && index < node.Children.Count ? node.Children[index].Name : "[" + (index + 1) + "]");
		}

		public string dp()
		{
			JsonTree.Node node = this.Node(this.selected);
			string json = node == null || node.Kind == 5 ? null : System.Text.Json.Nodes.JsonNode.Parse(node.Text, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }).ToJsonString();
			return json != null && node.Kind == 2 ? json.Substring(1, json.Length - 2) : json;
		}

		public string GetValue() { return this.dp(); }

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

		/// <summary>The node of the steps from the root (a step "[n]" is the n-th child, from 1, of an array or object).</summary>
		private JsonTree.Node Node(List<string> steps) { return this.tree.Find(null, "/json/" + string.Join("/", steps)); }
	}

	public static partial class StringUtil2
	{
		/// <summary>The text of a JSON string without its escapes (\", \\, \n, \uXXXX, ...); json false leaves it as it is.</summary>
		public static string LV(string text, bool json)
		{
			return json ? SqlFunctions.StringUtil2.oh(text) : text;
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
