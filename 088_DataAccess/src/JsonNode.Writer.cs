namespace DataAccess
{
	partial class JsonNode
	{
		/// <summary>
		/// Writes the node and its subtree as JSON text (JsonNodeTree.ToString: J("", buffer, indent) for each root), following
		/// 089's readable twin JsonNode.WriteJson (its kinds Empty/Object/Array are ObjectNodeType/ArrayNodeType/
		/// StringNodeType here, as JsonNodeTree.SetIndexedNode reads them, and its parent is the annotation). An empty buffer
		/// marks the root, written with no leading line break and no key.
		/// </summary>
		public void J(string indent, TextBuffer builder, bool pretty)
		{
			string newLine = pretty ? "\r\n" : "";
			if (builder.GetLength() > 0)
			{
				builder.Append(newLine);
			}
			// An unnamed scalar node is written as a bare value.
			if (GetNodeType() == JsonNodeBase<JsonNode>.ObjectNodeType && StringUtil.IsNullOrEmpty(GetNodeName()))
			{
				builder.Append(indent);
				WriteValue(builder);
				return;
			}
			if (builder.GetLength() > 0)
			{
				// Objects and arrays that are unnamed, or inside an array parent, are written without a key.
				if ((GetNodeType() == JsonNodeBase<JsonNode>.ArrayNodeType || GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType) && (GetNodeName().Length == 0 || (GetAnnotation() != null && GetAnnotation().GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType)))
				{
					builder.Append(indent);
				}
				else
				{
					builder.Append(indent).Append(quoteChar);
					if (!EmptyMarker.Equals(GetNodeName()))
					{
						builder.Append(GetNodeName());
					}
					builder.Append(quoteChar).Append(":");
					if (pretty)
					{
						builder.Append(" ");
					}
				}
			}
			if (GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType)
			{
				builder.Append("[");
			}
			else if (GetNodeType() == JsonNodeBase<JsonNode>.ArrayNodeType)
			{
				builder.Append("{");
			}
			if (!(GetChildren().Y() > 0))
			{
				if (GetNodeType() == JsonNodeBase<JsonNode>.ObjectNodeType || GetNodeValue() != null)
				{
					WriteValue(builder);
				}
				if (GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType && StringUtil.IsNullOrEmpty(GetNodeValue()))
				{
					builder.Append("]");
					return;
				}
				else if (GetNodeType() == JsonNodeBase<JsonNode>.ArrayNodeType && (StringUtil.IsNullOrEmpty(GetNodeValue()) || !GetNodeValue().EndsWith("}")))
				{
					builder.Append("}");
					return;
				}
			}
			else
			{
				string childIndent = pretty ? indent + "  " : "";
				for (int i = 0; i < GetChildren().Y(); i++)
				{
					if (i > 0)
					{
						builder.Append(",");
					}
					GetChildAt(i).J(childIndent, builder, pretty);
				}
				if (GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType)
				{
					builder.Append(newLine).Append(indent).Append("]");
					return;
				}
				builder.Append(newLine).Append(indent).Append("}");
			}
		}
	}
}
