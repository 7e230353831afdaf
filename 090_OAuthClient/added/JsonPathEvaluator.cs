using System.IO;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Reads a JSON document by paths of the form /json/a/b/[2]/c, as the JSON_* formatters build them:
	/// "json" names the document, each name a member of an object, [n] an item of an array (from 0 or,
	/// by default, from 1, as in XPath). Empty steps are skipped; a JSON null is found as nothing. The document is
	/// EvdeFen.Sql's JsonTree.
	/// </summary>
	internal partial class JsonPathEvaluator
	{
		private readonly TextReader source;
		private readonly object syncRoot;
		private readonly JsonTree document = new JsonTree { Lenient = true };
		private bool missingAsNull;
		private bool zeroBased;

		/// <summary>source: the reader of the document (null: the text given to x); syncRoot: the lock that the reads take.</summary>
		public JsonPathEvaluator(TextReader source, object syncRoot)
		{
			this.source = source;
			this.syncRoot = syncRoot ?? new object();
		}

		/// <summary>With true, a path that finds nothing gives null; otherwise it throws.</summary>
		public void r(bool value) { this.missingAsNull = value; }

		/// <summary>Loads the document from its text (or, with null, from the source reader).</summary>
		public void x(string json) { this.document.Read(json ?? this.source.ReadToEnd()); }

		/// <summary>With true, array items are counted from 0.</summary>
		public void P(bool value) { this.zeroBased = value; }

		/// <summary>The node at the path, or null when the path finds nothing (see r).</summary>
		public JsonPathResult c(string path)
		{
			lock (this.syncRoot)
			{
				JsonTree.Node node = this.document.Find(null, "/" + (this.zeroBased ? Regex.Replace(path, @"\[(\d+)\]", m => "[" + (int.Parse(m.Groups[1].Value) + 1) + "]") : path));
				node = node == null || node.Kind == 5 ? null : node;
				if (node == null && !this.missingAsNull)
				{
					throw new TimeParseException("The path " + path + " was not found.");
				}
				return node == null ? null : new JsonPathResult(node);
			}
		}
	}

	/// <summary>A node that JsonPathEvaluator found.</summary>
	internal partial class JsonPathResult
	{
		private readonly JsonTree.Node node;

		internal JsonPathResult(JsonTree.Node node)
		{
			this.node = node;
		}

		/// <summary>The number of items: those of an array, else one.</summary>
		public int t() { return this.node.Kind == 1 ? this.node.Children.Count : 1; }

		/// <summary>The text of the node: a string or number as it stands, else its JSON written without blanks.</summary>
		public string B() { return this.node.Kind <= 1 ? System.Text.Json.Nodes.JsonNode.Parse(this.node.Text, null, new System.Text.Json.JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = System.Text.Json.JsonCommentHandling.Skip }).ToJsonString() : JsonTree.Value(this.node, 3); }
	}
}
