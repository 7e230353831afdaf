/*
 * Concrete node type for the generic JsonNodeBase tree. Its constructor overloads default the node
 * type to ObjectNodeType and the value kind to DefaultValueKind, and its recursive CloneNode is
 * what the base uses to copy child lists.
 */
namespace DataAccess
{
	partial class JsonNode : JsonNodeBase<JsonNode>
	{
		/// <summary>
		/// Written as an empty key by JsonElement.WriteTo; the schema parser matches the same text
		/// "~empty~" in paths.
		/// </summary>
		public static string EmptyMarker = "~empty~";

		public JsonNode() : this (JsonNodeBase<JsonNode>.ObjectNodeType, null, null, JsonNodeBase<JsonNode>.DefaultValueKind) {}
		public JsonNode(int type) : this(type, null, null, JsonNodeBase<JsonNode>.DefaultValueKind) {}
		public JsonNode(int type, string name) : this(type, name, null, JsonNodeBase<JsonNode>.DefaultValueKind) {}
		public JsonNode(int type, string name, string value) : this(type, name, value, JsonNodeBase<JsonNode>.DefaultValueKind) {}
		public JsonNode(int type, string name, string value, int kind) : this(type, name, value, kind, null) {}
		public JsonNode(int type, string name, string value, int kind, ItemList<JsonNode> childNodes) : base(type, name, value, kind, childNodes) {}

		public override JsonNode CloneNode(JsonNode source) 
		{
			// The copy starts with an empty child list and each child is cloned recursively, so
			// the result shares no child nodes with source; the annotation and quote character are
			// not carried over.
			JsonNode copy = new JsonNode(source.GetNodeType(), source.GetNodeName(), source.GetNodeValue(), source.GetValueType());
			for (int index=0; index<source.GetChildren().Y(); index++) 
			{
				copy.AddChild(this.CloneNode(source.GetChildAt(index)));
			}
			return copy;
		}
	}
}
