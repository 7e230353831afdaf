using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// JSON_EXTRACT (087's JsonExtractFunction2): the value that a JSONPath selects in a JSON text, as JSON text. The path is
	/// turned once into an XPath-like form ("$.a.b[1]" to "/a/b[1]") and cached; the JSON is read through the engine's JsonTree
	/// with the events 087's JsonNavigator gives it (FireEventsOnBrackets, raw value text) into a JsonNode tree, whose kinds
	/// are 087's by number (ObjectNodeType 100 a value, ArrayNodeType 101 an object, StringNodeType 102 an array; the parent
	/// is the annotation, as JsonNode.J reads it). Not thread-safe per instance, as its twin.
	/// </summary>
	internal class JsonExtractFunction2 : FunctionBase2, IFormatter
	{
		private static KeyValueMap<string, string> pathCache = new KeyValueMap<string, string>();

		private static object syncRoot = new object();

		private JsonNode rootNode;

		private string currentValue;

		private int currentKind = JsonNodeBase<JsonNode>.DefaultValueKind;

		private JsonNode currentNode;

		public override string Evaluate(string[] args)
		{
			if (args.Length < 2)
			{
				throw ErrorFactory.U("JSON_EXTRACT", "You must set at least two parameters.");
			}
			if (args[0] == null)
			{
				return null;
			}
			string json = args[0];
			string path = args[1];
			if (!pathCache.ContainsKey(path))
			{
				lock (syncRoot)
				{
					if (!pathCache.ContainsKey(path))
					{
						string relativePath = path;
						if (relativePath.StartsWith("$"))
						{
							relativePath = StringSlicer.T(path, 1);
						}
						else if (relativePath.StartsWith("x."))
						{
							relativePath = StringSlicer.T(path, 1);
						}
						else if (relativePath.StartsWith("/json"))
						{
							relativePath = StringSlicer.T(path, 5);
						}
						if (relativePath.StartsWith("/"))
						{
							relativePath = StringSlicer.T(relativePath, 1);
						}
						TextBuffer xpath = new TextBuffer("/");
						bool inBrackets = false;
						TextBuffer bracketContent = new TextBuffer();
						char previous = '/';
						int position = 0;
						while (position < relativePath.Length)
						{
							if (relativePath[position] == '.')
							{
								if (inBrackets)
								{
									bracketContent.Append(".");
								}
								else if (xpath.CharAt(xpath.GetLength() - 1) != '/')
								{
									xpath.Append("/");
								}
							}
							else if (relativePath[position] == '[')
							{
								inBrackets = true;
								bracketContent.SetLength(0);
							}
							else if (!inBrackets || relativePath[position] != '\'')
							{
								if (relativePath[position] != ']')
								{
									if (!inBrackets)
									{
										xpath.Append(relativePath[position]);
									}
									else
									{
										bracketContent.Append(relativePath[position]);
									}
								}
								else
								{
									inBrackets = false;
									string content = bracketContent.ToString();
									// A quoted name is a member; a number, last(), an attribute test or * stays an index.
									if (previous == '\'')
									{
										xpath.Append(content);
									}
									else if (IsInteger(content) || content.StartsWith("last()") || content.StartsWith("@") || content.Equals("*"))
									{
										xpath.Append("[").Append(content).Append("]");
									}
									else
									{
										xpath.Append(content);
									}
								}
							}
							previous = relativePath[position];
							position++;
						}
						if (xpath.ToString().Equals("/"))
						{
							xpath.SetLength(0);
							xpath.Append("/*");
						}
						pathCache.x(path, xpath.ToString());
					}
				}
			}
			rootNode = null;
			currentNode = null;
			JsonTree reader = new JsonTree { RootName = "json", MembersByPosition = true, Brackets = true };
			reader.Read(json);
			reader.Fire(() => { }, () => { }, StartValue, EndValue, SetScalarValue);
			if (rootNode == null)
			{
				return null;
			}
			string[] segments = pathCache.J(path).ToLower().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			try
			{
				return SelectPath(rootNode, segments, 0);
			}
			catch (ProviderException)
			{
				return null;
			}
		}

		/// <summary>Whether a bracket holds a whole number (087's StringUtil2.Qk).</summary>
		private static bool IsInteger(string text)
		{
			long value;
			return text != null && long.TryParse(text.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
		}

		private static int Count(JsonNode node)
		{
			return node.GetChildren() == null ? 0 : node.GetChildren().GetCount();
		}

		private string SelectPath(JsonNode node, string[] segments, int index)
		{
			if (segments == null || segments.Length == 0 || index > segments.Length)
			{
				return null;
			}
			string result = null;
			string name = segments[index];
			string indexText = "";
			if (name.IndexOf('[') >= 0)
			{
				try
				{
					indexText = StringSlicer.T(name, name.IndexOf('[') + 1, name.IndexOf(']')).ToLower().Trim();
					if (indexText.StartsWith("last()"))
					{
						indexText = indexText.Replace(" ", "");
						if (indexText.Length > 6 && indexText[6] != '-')
						{
							throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
						}
					}
					name = StringSlicer.T(name, 0, name.IndexOf('['));
				}
				catch (Exception)
				{
					throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}
			if (index == 0 && (name.Equals("*") && node.GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType || name.Length == 0 && indexText.Length > 0))
			{
				node = ApplyIndex(node, indexText);
				if (segments.Length == 1)
				{
					return NodeToString(node);
				}
				return SelectPath(node, segments, index + 1);
			}
			bool found = false;
			int position = 0;
			while (!found && position < Count(node))
			{
				// An array's object items are searched with the same segment, their results joined by commas.
				if (node.GetNodeType() != JsonNodeBase<JsonNode>.StringNodeType || node.GetChildAt(position).GetNodeType() != JsonNodeBase<JsonNode>.ArrayNodeType)
				{
					if (name.Equals(node.GetChildAt(position).GetNodeName()) || name.Equals("*"))
					{
						found = true;
						node = node.GetChildAt(position);
						node = ApplyIndex(node, indexText);
						if (index == segments.Length - 1)
						{
							return NodeToString(node);
						}
						string nested = SelectPath(node, segments, index + 1);
						if (nested != null)
						{
							result = result != null ? string.Concat(result, nested) : nested;
						}
					}
				}
				else
				{
					if (result != null && result.Length > 0)
					{
						result = string.Concat(result, ",");
					}
					string item = SelectPath(node.GetChildAt(position), segments, index);
					if (item != null)
					{
						result = result != null ? string.Concat(result, item) : item;
					}
				}
				position++;
			}
			return result;
		}

		/// <summary>The item of an index ("2", "last()", "last()-1"); none or "*" keeps the node.</summary>
		private JsonNode ApplyIndex(JsonNode node, string indexText)
		{
			int position = -1;
			if (StringUtil.IsNullOrEmpty(indexText) || indexText.Equals("*"))
			{
				return node;
			}
			if (indexText.StartsWith("last()"))
			{
				position = Count(node) - 1;
				if (indexText.Length > 6)
				{
					try
					{
						position = position - int.Parse(StringSlicer.T(indexText, 7));
					}
					catch (Exception)
					{
						throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
					}
				}
			}
			else
			{
				try
				{
					position = int.Parse(indexText);
				}
				catch (Exception)
				{
					throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}
			if (position >= Count(node))
			{
				throw new ProviderException("JSON_EXTRACT", "Invalid index value specified.");
			}
			return node.GetChildAt(position);
		}

		/// <summary>A value node's value, an object as JSON, an array of values as its values joined by commas, else as JSON.</summary>
		private string NodeToString(JsonNode node)
		{
			if (node.GetNodeType() == JsonNodeBase<JsonNode>.ObjectNodeType)
			{
				return string.Concat("", node.GetNodeValue());
			}
			if (node.GetNodeType() == JsonNodeBase<JsonNode>.ArrayNodeType)
			{
				TextBuffer builder = new TextBuffer();
				node.J("", builder, false);
				return builder.ToString();
			}
			if (node.GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType)
			{
				string result = "";
				if (Count(node) > 0)
				{
					if (node.GetChildAt(0).GetNodeType() != JsonNodeBase<JsonNode>.ObjectNodeType)
					{
						TextBuffer arrayBuilder = new TextBuffer();
						node.J("", arrayBuilder, false);
						result = string.Concat(result, arrayBuilder.ToString());
					}
					else
					{
						for (int i = 0; i < Count(node); i++)
						{
							if (result.Length > 0)
							{
								result = string.Concat(result, ",");
							}
							result = string.Concat(result, node.GetChildAt(i).GetNodeValue());
						}
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>A scalar's text: a quoted string is unquoted and its escapes decoded (string kind), any other text is raw.</summary>
		private void SetScalarValue(string value)
		{
			if (value[0] != '"' || value[value.Length - 1] != '"')
			{
				currentKind = JsonNodeBase<JsonNode>.DefaultValueKind;
			}
			else
			{
				currentKind = JsonNodeBase<JsonNode>.StringValueKind;
				value = StringSlicer.T(value, 1, value.Length - 1);
			}
			currentValue = SqlFunctions.StringUtil2.oh(value);
		}

		/// <summary>The end of an element: an array's scalar item ("") becomes a value child, a member takes the scalar read, "}" of an array's object goes back up.</summary>
		private void EndValue(string token)
		{
			try
			{
				if (StringUtil.IsNullOrEmpty(token))
				{
					currentNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeType, "", currentValue, currentKind));
				}
				else if (!token.Equals("}"))
				{
					if (!token.Equals("]"))
					{
						currentNode.SetValueType(currentKind);
						currentNode.SetNodeValue(currentValue);
						currentNode = currentNode.GetAnnotation();
					}
				}
				else if (currentNode.GetAnnotation() != null && currentNode.GetAnnotation().GetNodeType() == JsonNodeBase<JsonNode>.StringNodeType)
				{
					currentNode = currentNode.GetAnnotation();
				}
			}
			catch (ProviderException)
			{
			}
		}

		/// <summary>The start of an element: the document's top ("json") becomes the root object, "[" and "{" set the kind (an array's object item is a new child), a member name a new child.</summary>
		private void StartValue(string token)
		{
			try
			{
				if (currentNode == null)
				{
					rootNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeType, "json", "");
					currentNode = rootNode;
				}
				else if (token.Equals("["))
				{
					currentNode.SetNodeType(JsonNodeBase<JsonNode>.StringNodeType);
				}
				else if (token.Equals("{"))
				{
					if (currentNode.GetNodeType() != JsonNodeBase<JsonNode>.StringNodeType)
					{
						currentNode.SetNodeType(JsonNodeBase<JsonNode>.ArrayNodeType);
					}
					else
					{
						JsonNode objectNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeType);
						objectNode.SetAnnotation(currentNode);
						currentNode.AddChild(objectNode);
						currentNode = objectNode;
					}
				}
				else
				{
					JsonNode namedNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeType, token.ToLower());
					namedNode.SetAnnotation(currentNode);
					currentNode.AddChild(namedNode);
					currentNode = namedNode;
				}
			}
			catch (ProviderException)
			{
			}
		}
	}
}
