/*
 * Generic base for JSON nodes. It holds a node type, name, value, value type, child list and
 * parent link, and writes scalar values as JSON text. Subclasses supply Clone, which the
 * five-argument constructor uses to copy a supplied child list, so the node's children are Clone
 * results rather than that list's own entries. Type codes come from NodeKind.
 */
using System;

namespace SqlFunctions
{
	abstract partial class JsonNodeKind<TNode>
	{
		private int nodeType;
		private String name;
		private String value;
		private int valueType;
		private TypedList<TNode> children;
		/// <summary>
		/// Set only through SetParent; AddChild leaves it unchanged.
		/// </summary>
		private TNode parent;
		public abstract TNode Clone(TNode source);

		
		public JsonNodeKind()
			: this(NodeValue, null, null, ValueRaw)
		{
		}

		public JsonNodeKind(int nodeType, String name, String value, int valueType)
			: this(nodeType, name, value, valueType, null)
		{
		}

		/// <summary>
		/// WriteValue puts this quote around string values. It defaults to a double quote and is
		/// changed with SetQuoteChar.
		/// </summary>
		protected internal char quoteChar = '"';

		/// <summary>
		/// Clone is called here before the subclass constructor body has run, so an override must
		/// not rely on subclass fields.
		/// </summary>
		public JsonNodeKind(int nodeType, String name, String value, int valueType, TypedList<TNode> source)
		{
			this.SetNodeType(nodeType);
			this.SetName(name);
			this.SetValue(value);
			this.SetValueType(valueType);
			if (source != null)
			{
				children = new TypedList<TNode>(source.GetCount());
				for (int j = 0; j < source.GetCount(); j++)
				{
					TNode copy = this.Clone(source.ItemAt(j));
					children.Add(copy);
				}
			}
			else
			{
				children = new TypedList<TNode>();
			}
			
		}
		
		public TypedList<TNode> GetChildren()
		{
			return children;
		}

		public TNode GetChild(int index)
		{
			return children.ItemAt(index);
		}
		
		public void AddChild(TNode child)
		{
			GetChildren().Add(child);
		}

		public void ClearChildren()
		{
			GetChildren().Clear();
		}
		
		public void SetParent(TNode node)
		{
			this.parent = node;
		}

		public TNode GetParent()
		{
			return this.parent;
		}
		
		public int GetNodeType()
		{
			return nodeType;
		}

		public void SetNodeType(int type)
		{
			// Valid codes are 0 through ValueMax except ValueReserved (0–4 and 6), or NodeValue up
			// to but excluding NodeLimit (100–102). So 5 and 103 throw. SetValueType checks the
			// same set.
			if (!(type >= 0 && type <= ValueMax && type != ValueReserved || type >= NodeValue && type < NodeLimit))
			{
				throw new ProviderException("JsonElement Error", "Invalid JsonElement node type.");
			}
			else
			{
				nodeType = type;
			}
		}

		public String GetName()
		{
			return this.name;
		}

		public void SetName(String newName)
		{
			if (StringUtil2.ge(newName))
			{
				this.name = "";
			}
			else
			{
				this.name = newName;
			}
		}
		
		public String GetValue()
		{
			return this.value;
		}

		/// <summary>
		/// A null value type or null value prints null. A string value goes through StringUtil2.oo
		/// between quote characters. An empty value of string type, or on a value node, prints two
		/// quotes. Booleans are lowercased, so "True" becomes true. All other values are written
		/// raw.
		/// </summary>
		public void WriteValue(TextBuilder builder)
		{
			if (valueType == ValueNull || this.value == null)
			{
				builder.oS("null");
			}
			else
			{
				if (valueType == ValueString && !StringUtil2.ge(this.value))
				{
					builder.oS(quoteChar);
					StringUtil2.oo(this.value, false, builder);
					builder.oS(quoteChar);
				}
				else if ((valueType == ValueString || nodeType == NodeValue) && "".Equals(this.value))
				{
					builder.oS(quoteChar).oS(quoteChar);
				}
				else
				{
					if (valueType == ValueBoolean)
					{
						builder.oS(this.value.ToLower());
					}
					else
					{
						builder.oS(this.value);
					}
				}
			}
		}
		
		public void SetValue(String newValue)
		{
			this.value = newValue;
		}
		
		public int GetValueType()
		{
			return valueType;
		}

		public void SetValueType(int type)
		{
			if (!(type >= 0 && type <= ValueMax && type != ValueReserved || type >= NodeValue && type < NodeLimit))
			{
				throw new ProviderException("JsonElement Error", "Invalid JsonElement value type.");
			}
			else
			{
				valueType = type;
			}
		}

		public void SetQuoteChar(char quote)
		{
			quoteChar = quote;
		}
		public static int NodeValue = NodeKind.NodeValue;
		public static int NodeObject = NodeKind.NodeObject;
		public static int NodeArray = NodeKind.NodeArray;
		public static int NodeLimit = NodeKind.NodeLimit;
		public static int ValueRaw = NodeKind.ValueRaw;
		public static int ValueString = NodeKind.ValueString;
		public static int ValueNumber = NodeKind.ValueNumber;
		public static int ValueMax = NodeKind.ValueMax;
		public static int ValueBoolean = NodeKind.ValueBoolean;
		public static int ValueNull = NodeKind.ValueNull;
		public static int ValueReserved = NodeKind.ValueReserved;
	}
}
