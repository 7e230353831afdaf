/*
 * Self-contained JSON element tree with its own type codes 0 to 5, which serializes itself into a
 * TextBuilder. WriteTo walks the tree recursively. Unnamed leaves write a bare value, named nodes
 * write a "name": prefix, and children are written comma-separated between a bracket pair. That
 * pair is chosen from the node type, the value and the special name "Row". A Row node whose first
 * child is also named Row becomes an array, so repeated rows nest as a JSON array.
 */
using System;
namespace SqlFunctions {
	class JsonNode4 {
		private String name;
		private String value;
		private int nodeType;
		private ObjectList children;
		
		public JsonNode4()
			: this(null, null, TypeDefault, null)
		{
		}

		/// <summary>
		/// Name, value and type are set before children. SetName therefore sees a null children
		/// field here and cannot throw; the name check for a non-empty child list is made below
		/// instead.
		/// </summary>
		public JsonNode4(String elementName, String elementValue, int elementType, ObjectList elementChildren)
		{
			SetName(elementName);
			SetValue(elementValue);
			SetNodeType(elementType);
			if (elementChildren == null)
			{
				this.children = new ObjectList();
			}
			else
			{
				if (StringUtil2.ge(elementName) && elementChildren.GetCount() > 0)
				{
					throw new ProviderException("JsonElement Error", "You must specify an element name.");
				}
				this.children = elementChildren;
			}
		}
		
		public String GetName()
		{
			return name;
		}

		/// <summary>
		/// After construction children is never null. From then on, any call with a name for which
		/// StringUtil2.ge holds throws. Only the constructor path stores "" for such a name.
		/// </summary>
		public void SetName(String elementName)
		{
			if (this.children != null && StringUtil2.ge(elementName))
			{
				throw new ProviderException("JsonElement Error", "You must specify an element name.");
			}
			else
			{
				if (StringUtil2.ge(elementName))
				{
					name = "";
				}
				else
				{
					name = elementName;
				}
			}
		}
		public String GetValue()
		{
			return value;
		}

		/// <summary>
		/// A TypeString value for which StringUtil2.ge does not hold goes through StringUtil2.oJ.
		/// Otherwise, a TypeString or TypeDefault value equal to "" becomes two quote characters.
		/// Every other value, including numbers and objects, is returned unchanged.
		/// </summary>
		public String GetFormattedValue()
		{
			if (nodeType == TypeString && !StringUtil2.ge(value))
			{
				return StringUtil2.oJ(value);
			}
			if ((nodeType == TypeString || nodeType == TypeDefault) && "".Equals(value))
			{
				return "\"\"";
			}
			return value;
		}

		public void SetValue(String elementValue)
		{
			value = elementValue;
		}
		public int GetNodeType()
		{
			return nodeType;
		}

		public void SetNodeType(int elementType)
		{
			// Accepts exactly the six codes TypeString (0) through TypeArray (5).
			if (elementType < 0 || elementType > 5)
			{
				throw new ProviderException("JsonElement Error", "Invalid JsonElement type.");
			}
			else
			{
				nodeType = elementType;
			}
		}
		public ObjectList GetChildren()
		{
			return this.children;
		}

		public JsonNode4 GetChild(int index)
		{
			return (JsonNode4)this.children.Fetch(index);
		}
		public void WriteTo(String indent, TextBuilder builder, bool pretty)
		{
			bool hasChildren = GetChildren().GetCount() > 0;
			String newLine = pretty ? "\r\n" : "";
			if (builder.P() > 0)
			{
				builder.oS(newLine);
			}
			// An unnamed leaf is written as its bare value, wrapped in double quotes only for
			// TypeString. It bypasses GetFormattedValue and writes no brackets.
			if (!hasChildren && StringUtil2.ge(GetName()))
			{
				builder.oS(indent);
				if (GetNodeType() == TypeString)
				{
					builder.oS("\"");
				}
				builder.oS(GetValue());
				if (GetNodeType() == TypeString)
				{
					builder.oS("\"");
				}
				return;
			}
			// A Row whose first child is also a Row opens "[", and an object Row opens "{".
			if (GetName().Equals("Row"))
			{
				if (hasChildren && GetChild(0).GetName().Equals("Row"))
				{
					builder.oS(indent).oS("[");
				}
				else
				{
					if (GetNodeType() == TypeObject)
					{
						builder.oS(indent).oS("{");
					}
					else
					{
						if (pretty)
						{
							// In pretty mode, a non-object Row that is not a list of Rows writes
							// no bracket. Instead it changes the indent through StringHelper.Y and
							// the builder through n(P() - 2).
							indent = StringHelper.Y(indent, 2);
							builder.n(builder.P() - 2);
						}
					}
				}
			}
			else
			{
				// The "name": prefix is written only when builder.P() is positive.
				if (builder.P() > 0)
				{
					builder.oS(indent).oS("\"");
					if (!GetName().Equals(JsonNode3.EmptyName))
					{
						builder.oS(GetName());
					}
					builder.oS("\":");
					if (pretty)
					{
						builder.oS(" ");
					}
				}
				if (GetNodeType() == TypeArray && StringUtil2.ge(value) || GetNodeType() != TypeObject && hasChildren && GetChild(0).GetName().Equals("Row"))
				{
					builder.oS("[");
				}
				else
				{
					// An object whose value already starts with '{' gets no brace here, because
					// the value supplies its own. For example, value {"a":1} with no children is
					// written as is, and the closing check skips "}" because the value ends with
					// '}'.
					if ((GetNodeType() == TypeObject && (StringUtil2.ge(GetValue()) || GetValue().IndexOf('{') != 0)) || hasChildren)
					{
						builder.oS("{");
					}
				}
			}
			if (!hasChildren)
			{
				if (value != null)
				{
					builder.oS(GetFormattedValue());
				}
				if (GetNodeType() == TypeArray && StringUtil2.ge(value))
				{
					builder.oS("]");
				}
				else
				{
					if (GetNodeType() == TypeObject && (StringUtil2.ge(GetValue()) || GetValue().LastIndexOf('}') != GetValue().Length - 1))
					{
						builder.oS("}");
					}
				}
			}
			else
			{
				// Children are separated by commas. In pretty mode each level is indented two
				// spaces deeper; in compact mode an empty indent is passed.
				for (int i = 0; i < GetChildren().GetCount(); i++)
				{
					if (i > 0)
					{
						builder.oS(",");
					}
					if (!pretty)
					{
						GetChild(i).WriteTo("", builder, pretty);
					}
					else
					{
						GetChild(i).WriteTo(indent + "  ", builder, pretty);
					}
				}
				// These closing brackets mirror the opening choices above, so "[" pairs with "]"
				// and "{" with "}". In pretty mode each closing bracket goes on its own line.
				if (GetName().Equals("Row"))
				{
					if (hasChildren && GetChild(0).GetName().Equals("Row"))
					{
						builder.oS(newLine).oS(indent).oS("]");
					}
					else
					{
						if (GetNodeType() == TypeObject)
						{
							builder.oS(newLine).oS(indent).oS("}");
						}
					}
				}
				else
				{
					if (GetNodeType() == TypeArray && StringUtil2.ge(value) || GetNodeType() != TypeObject && hasChildren && GetChild(0).GetName().Equals("Row"))
					{
						builder.oS(newLine).oS(indent).oS("]");
					}
					else
					{
						if (GetNodeType() == TypeObject || hasChildren)
						{
							builder.oS(newLine).oS(indent).oS("}");
						}
					}
				}
			}
		}

		public static int TypeString = 0;
		public static int TypeNumber = 1;
		public static int TypeBoolean = 2;
		public static int TypeDefault = 3;
		public static int TypeObject = 4;
		public static int TypeArray = 5;
	}
}
