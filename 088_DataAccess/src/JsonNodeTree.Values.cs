namespace DataAccess
{
	partial class JsonNodeTree
	{
		// SetValue: AnalyticsRequestBuilder's filter JSON sets each leaf by path and value kind, as concreteReadData and AddLeaf call l.
		public void SetValue(string path, string value, int valueKind) { l(path, value, valueKind); }

		/// <summary>
		/// Sets the leaf at an XPath-like path ("a/b[2]/c", "/Row[n]" as "[n]" in row mode) to a value of a kind, making the
		/// nodes on the way; following 089's readable twin XPathJsonBuilder.AddTypedValue (088's names: its RemovePath is
		/// ClearPath, AddJsonValue AddDocumentNodes, AddIndexedNode SetIndexedNode, GetBaseName StripIndexer; its kinds
		/// Empty/Object/Array are ObjectNodeType/ArrayNodeType/StringNodeType here, as SetIndexedNode reads them, and its
		/// ParseJsonStrings and MergeDuplicates are keepEmpty and strictPaths, declared in the same order).
		/// </summary>
		public void l(string path, string v, int dataType)
		{
			try
			{
				string trimmedValue = null;
				if (!StringUtil.IsNullOrEmpty(v))
				{
					// A number loses its "," separators; in a raw value a "," after the "." is the decimal mark.
					if (dataType == JsonNodeBase<JsonNode>.NumberValueKind && v.Contains(","))
					{
						v = v.Replace(",", "");
					}
					else if (dataType == JsonNodeBase<JsonNode>.RawValueKind && v.Contains(","))
					{
						if (v.IndexOf(",") < v.IndexOf("."))
						{
							v = v.Replace(",", "");
						}
						else
						{
							v = v.Replace(".", "");
							v = v.Replace(",", ".");
						}
					}
					trimmedValue = v.Trim();
				}
				bool isJsonShapedValue = !StringUtil.IsNullOrEmpty(trimmedValue) && (trimmedValue[0] == '{' || trimmedValue[0] == '[');
				if (keepEmpty && dataType == JsonNodeBase<JsonNode>.DefaultValueKind && isJsonShapedValue)
				{
					if (strictPaths)
					{
						ClearPath(path);
					}
					// An empty array or object stays a leaf.
					if (!trimmedValue.Equals("[]") && !trimmedValue.Equals("{}"))
					{
						JsonDocument document = new JsonDocument();
						document.V("StringProcessingOptions=1");
						document.b(true);
						document.R(v);
						document.J();
						AddDocumentNodes(document, "$", path);
						return;
					}
				}
				path = JsonPathReader.UnescapePath(path);
				if (isRowMode)
				{
					path = StringUtil.CH(path, "/Row[", "[");
					path = StringUtil.CH(path, "/Row", "[0]");
				}
				string[] parts = StringUtil.M(path, false, '/', true);
				for (int i = 0; i < parts.Length; i++)
				{
					string part = parts[i];
					if (!part.Equals(""))
					{
						if (part.IndexOf('/') >= 0)
						{
							part = part.Replace("/", "\\/");
						}
						bool isLastOne = i == parts.Length - 1;
						string name = StripIndexer(part);
						int[] indexes = new int[] { -1 };
						if (part.IndexOf('[') > 0)
						{
							indexes = ParseIndexes(part);
						}
						int type = JsonNodeBase<JsonNode>.ArrayNodeType;
						if (indexes[0] >= 0)
						{
							type = JsonNodeBase<JsonNode>.StringNodeType;
						}
						else if (isLastOne)
						{
							type = JsonNodeBase<JsonNode>.ObjectNodeType;
						}
						string value = "";
						if (isLastOne)
						{
							value = isJsonShapedValue ? trimmedValue : v;
						}
						if (currentNode == null)
						{
							foreach (object obj in rootNodes)
							{
								if (((JsonNode)obj).GetNodeName().Equals(name))
								{
									currentNode = (JsonNode)obj;
									break;
								}
							}
							if (currentNode == null)
							{
								currentNode = new JsonNode(type, name, "");
								rootNodes.Add((object)currentNode);
							}
							if (indexes[0] >= 0)
							{
								currentNode.SetNodeType(JsonNodeBase<JsonNode>.StringNodeType);
								SetIndexedNode(indexes, isLastOne, type, value, dataType);
							}
							else if (isLastOne)
							{
								// A value never overwrites a node that has children.
								if (currentNode.GetChildren().Y() == 0)
								{
									currentNode.SetNodeType(type);
									currentNode.SetNodeValue(value);
								}
							}
							else
							{
								currentNode.SetNodeType(JsonNodeBase<JsonNode>.ArrayNodeType);
							}
						}
						else
						{
							bool found = false;
							int j = -1;
							for (int k = 0; !found && k < currentNode.GetChildren().Y(); k++)
							{
								if (currentNode.GetChildAt(k).GetNodeName().Equals(name))
								{
									found = true;
									j = k;
								}
							}
							if (!found)
							{
								JsonNode child;
								if (type == JsonNodeBase<JsonNode>.StringNodeType)
								{
									child = new JsonNode(JsonNodeBase<JsonNode>.StringNodeType, name, "");
									currentNode.AddChild(child);
									currentNode = child;
									SetIndexedNode(indexes, isLastOne, type, value, dataType);
								}
								else
								{
									child = new JsonNode(type, name, isLastOne ? value : "", isLastOne ? dataType : JsonNodeBase<JsonNode>.DefaultValueKind);
									currentNode.AddChild(child);
									currentNode = child;
								}
							}
							else if (indexes[0] >= 0)
							{
								currentNode = currentNode.GetChildAt(j);
								SetIndexedNode(indexes, isLastOne, type, value, dataType);
							}
							else
							{
								currentNode = currentNode.GetChildAt(j);
								if (isLastOne)
								{
									if (currentNode.GetChildren().Y() == 0)
									{
										currentNode.SetNodeType(type);
										currentNode.SetNodeValue(value);
									}
									else if (strictPaths)
									{
										currentNode.ClearChildren();
										currentNode.SetNodeType(type);
										currentNode.SetNodeValue(value);
									}
								}
								else if (currentNode.GetNodeType() == JsonNodeBase<JsonNode>.ObjectNodeType)
								{
									currentNode.SetNodeType(JsonNodeBase<JsonNode>.ArrayNodeType);
								}
							}
						}
					}
				}
			}
			catch (ProviderException e)
			{
				throw new ProviderException("JsonWriter Error", "Error adding XPath: " + e.Message, e);
			}
			finally
			{
				// Each call starts again from the roots, on every exit.
				currentNode = null;
			}
		}
	}
}
