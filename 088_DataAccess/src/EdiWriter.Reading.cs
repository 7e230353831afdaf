namespace DataAccess
{
	/// <summary>
	/// EdiWriter's JSON reading side under the names the DNS client reads a DNS-over-HTTPS answer by, over the
	/// drivers' shared reader EvdeFen.Sql.JsonTree, in the steps the other JSON readers of 088 take (JwtCertificateLoader's
	/// JsonDocument b(true), R, J(), a/J(path), E(); GoogleStorageConnector's JsonReader V("StringProcessingOptions=1")):
	/// n the text, l whether it is kept as a tree (the one caller asks for it; the tree is always kept), nn the string
	/// processing (JsonTree.Value's options: 1 a string without its quotes), Dx the parsing, q a path selected (an error when
	/// absent), nm a path selected when present, Du the selected value, i its kind (0 object, 1 array, as the caller tells a
	/// single question from a list) and T the selected value as a JsonNode (the tree the caller walks by Lc, n, i and Lt).
	/// </summary>
	internal sealed partial class EdiWriter
	{
		private readonly EvdeFen.Sql.JsonTree reader = new EvdeFen.Sql.JsonTree { RootName = "json", ItemName = "[" };
		private string input = "";
		private bool keepTree = true;
		private int stringOptions;

		public void n(string json) { input = json ?? ""; }

		public void l(bool tree) { keepTree = tree; }

		public void nn(int options) { stringOptions = options; }

		public void Dx() { reader.Read(input); }

		public void q(string path)
		{
			if (!nm(path))
			{
				throw new EdiException(201, "The path " + path + " does not exist in the JSON document.");
			}
		}

		public bool nm(string path)
		{
			EvdeFen.Sql.JsonTree.Node node = reader.Find(reader.Root, path);
			if (node != null)
			{
				reader.Current = node;
			}
			return node != null;
		}

		public string Du() { return reader.Current == null ? "" : EvdeFen.Sql.JsonTree.Value(reader.Current, stringOptions); }

		public int i() { return reader.Current == null ? 0 : reader.Current.Kind; }

		public JsonNode T() { return reader.Current == null ? new JsonNode() : ToNode(reader.Current, ""); }

		/// <summary>A node of the tree as a JsonNode: objects and arrays with their children, a value as a leaf of its kind.</summary>
		private static JsonNode ToNode(EvdeFen.Sql.JsonTree.Node node, string name)
		{
			if (node.Kind <= 1)
			{
				JsonNode container = new JsonNode(node.Kind == 0 ? JsonNodeBase<JsonNode>.ObjectNodeType : JsonNodeBase<JsonNode>.ArrayNodeType, name);
				foreach (EvdeFen.Sql.JsonTree.Node child in node.Children)
				{
					container.AddChild(ToNode(child, node.Kind == 0 ? child.Name : ""));
				}
				return container;
			}
			int kind = node.Kind == 2 ? JsonNodeBase<JsonNode>.StringValueKind : node.Kind == 3 ? JsonNodeBase<JsonNode>.NumberValueKind : node.Kind == 4 ? JsonNodeBase<JsonNode>.BooleanValueKind : JsonNodeBase<JsonNode>.NullValueKind;
			return new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeType, name, EvdeFen.Sql.JsonTree.Value(node, 7), kind);
		}
	}
}
