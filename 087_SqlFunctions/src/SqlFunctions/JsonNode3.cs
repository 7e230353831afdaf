/*
 * Concrete JsonNodeKind node. Its constructors fill omitted arguments with NodeValue, a null name
 * and value, and ValueRaw, then chain to the full constructor, where the base deep-copies any
 * supplied child list through Clone.
 */
using System;
namespace SqlFunctions {
	partial class JsonNode3 : JsonNodeKind<JsonNode3> {
		
		public JsonNode3()
			: this(NodeValue, null, null, ValueRaw)
		{
		}

		
		public JsonNode3(int nodeType)
			: this(nodeType, null, null, ValueRaw)
		{
		}

		public JsonNode3(int nodeType, String name)
			: this(nodeType, name, null, ValueRaw)
		{
		}

		public JsonNode3(int nodeType, String name, String value)
			: this(nodeType, name, value, ValueRaw)
		{
		}

		public JsonNode3(int nodeType, String name, String value, int valueType)
			: this(nodeType, name, value, valueType, null)
		{
		}

		public JsonNode3(int nodeType, String name, String value, int valueType, TypedList<JsonNode3> children)
			: base(nodeType, name, value, valueType, children)
		{
			
		}

		/// <summary>
		/// Copies the four scalar fields, then recursively clones each child in order. The copy
		/// does not take the source's parent link or quote character.
		/// </summary>
		public override JsonNode3 Clone(JsonNode3 source)
		{
			JsonNode3 result = new JsonNode3(source.GetNodeType(), source.GetName(), source.GetValue(), source.GetValueType());
			for (int i = 0; i < source.GetChildren().GetCount(); i++)
			{
				result.AddChild(this.Clone(source.GetChild(i)));
			}
			return result;
		}

		/// <summary>
		/// When JsonNode4.WriteTo meets a node with this name, it writes an empty key "".
		/// </summary>
		public static String EmptyName = "~empty~";
	}
}
