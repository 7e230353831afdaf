using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OAuthClient
{
	/// <summary>
	/// Reads a JSON document by paths of the form /json/a/b/[2]/c, as the JSON_* formatters build them:
	/// "json" names the document, each name a member of an object, [n] an item of an array (from 0 or,
	/// by default, from 1, as in XPath). Empty steps are skipped.
	/// </summary>
	internal class JsonPathEvaluator
	{
		private readonly TextReader source;
		private readonly object syncRoot;
		private JsonNode document;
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
		public void x(string json)
		{
			string text = json ?? this.source.ReadToEnd();
			this.document = JsonNode.Parse(text, null, new JsonDocumentOptions { AllowTrailingCommas = true });
		}

		/// <summary>With true, array items are counted from 0.</summary>
		public void P(bool value) { this.zeroBased = value; }

		/// <summary>The node at the path, or null when the path finds nothing (see r).</summary>
		public JsonPathResult c(string path)
		{
			lock (this.syncRoot)
			{
				JsonNode node = this.document;
				bool root = true;
				foreach (string step in path.Split('/'))
				{
					if (step.Length == 0)
					{
						continue;
					}
					if (root)
					{
						root = false;
						if (step == "json")
						{
							continue;
						}
					}
					node = Step(node, step);
					if (node == null)
					{
						if (this.missingAsNull)
						{
							return null;
						}
						throw new TimeParseException("The path " + path + " was not found.");
					}
				}
				return new JsonPathResult(node);
			}
		}

		private JsonNode Step(JsonNode node, string step)
		{
			if (step.StartsWith("[") && step.EndsWith("]"))
			{
				JsonArray array = node as JsonArray;
				int index;
				if (array == null || !int.TryParse(step.Substring(1, step.Length - 2), out index))
				{
					return null;
				}
				index = this.zeroBased ? index : index - 1;
				return index >= 0 && index < array.Count ? array[index] : null;
			}
			JsonObject obj = node as JsonObject;
			JsonNode member;
			return obj != null && obj.TryGetPropertyValue(step, out member) ? member : null;
		}
	}

	/// <summary>A node that JsonPathEvaluator found.</summary>
	internal class JsonPathResult
	{
		private readonly JsonNode node;

		internal JsonPathResult(JsonNode node)
		{
			this.node = node;
		}

		/// <summary>The number of items: those of an array, else one.</summary>
		public int t()
		{
			JsonArray array = this.node as JsonArray;
			return array != null ? array.Count : 1;
		}

		/// <summary>The text of the node: a string or number as it stands, null for a JSON null, else its JSON.</summary>
		public string B()
		{
			if (this.node == null)
			{
				return null;
			}
			System.Text.Json.Nodes.JsonValue value = this.node as System.Text.Json.Nodes.JsonValue;
			if (value != null && value.GetValueKind() == JsonValueKind.String)
			{
				return value.GetValue<string>();
			}
			return this.node.ToJsonString();
		}
	}
}
