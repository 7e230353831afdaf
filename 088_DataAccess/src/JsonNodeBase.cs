/*
 * Generic base for JSON nodes. Each node holds a node type, a name, a string value, a value kind,
 * a child list and an annotation of the node type. The type and kind setters accept only a fixed
 * set of ValueKindCodes numbers, and WriteValue renders the value as JSON text chosen by kind. The
 * constructor copies a supplied child list through the abstract CloneNode while construction is
 * still under way, so an override must rely only on its argument.
 */
using System;

namespace DataAccess
{
	abstract class JsonNodeBase<TNode>
	{
		private int nodeType = JsonNodeBase<TNode>.ObjectNodeType;			
		private string nodeName = null;	
		private string nodeValue = null;	
		private int valueType = JsonNodeBase<TNode>.DefaultValueKind;		
		private ItemList<TNode> children = null;	
		private TNode annotation = default(TNode);	
		
		/// <summary>
		/// Used only by WriteValue when quoting string values; SetQuoteChar changes it for a single
		/// node.
		/// </summary>
		protected internal char quoteChar = '"';

		/// <summary>
		/// Node types use codes 100 to 103 and value kinds 0 to 6. Several names here differ from
		/// the ValueKindCodes fields they read; for example, NullValueKind is 4 and RawValueKind is
		/// 6.
		/// </summary>
		public static int ObjectNodeType = ValueKindCodes.ExtendedObjectKind;				
		public static int ArrayNodeType = ValueKindCodes.ExtendedArrayKind;			
		public static int StringNodeType = ValueKindCodes.ExtendedStringKind;		
		public static int NumberNodeType = ValueKindCodes.ExtendedNumberKind;			
		public static int DefaultValueKind = ValueKindCodes.NullKind;			
		public static int StringValueKind = ValueKindCodes.StringKind;			
		public static int NumberValueKind = ValueKindCodes.NumberKind;			
		public static int RawValueKind = ValueKindCodes.ArrayKind;			
		public static int BooleanValueKind = ValueKindCodes.BooleanKind;			
		public static int NullValueKind = ValueKindCodes.RawKind;			
		public static int EmptyValueKind = ValueKindCodes.ObjectKind;			

		public abstract TNode CloneNode(TNode source);

		public JsonNodeBase() : this (JsonNodeBase<TNode>.ObjectNodeType, null, null, JsonNodeBase<TNode>.DefaultValueKind) {}
		public JsonNodeBase(int type, string name, string value, int kind) : this (type, name, value, kind, null) {}

		public JsonNodeBase(int type, string name, string value, int kind, ItemList<TNode> childNodes) 
		{
			this.SetNodeType(type);
			this.SetNodeName(name);
			this.SetNodeValue(value);
			this.SetValueType(kind);

			// A supplied list is copied entry by entry through CloneNode into a new ItemList, so
			// this node never holds the caller's list.
			if (childNodes != null) 
			{
				this.children = new ItemList<TNode>(childNodes.Y());
				for (int index=0; index<childNodes.Y(); index++) 
				{
					TNode copy = this.CloneNode(childNodes.S(index));
					this.children.Add(copy);
				}
			} 
			else 
			{
				// Without a list the node still gets an empty one, so GetChildren never returns
				// null.
				this.children = new ItemList<TNode>();
			}
		}

		public ItemList<TNode> GetChildren() 
		{
			return this.children;
		}

		public TNode GetChildAt(int index) 
		{
			return this.children.S(index);
		}

		public void AddChild(TNode child) 
		{
			this.GetChildren().Add(child);
		}

		public void ClearChildren() 
		{
			this.GetChildren().Clear();
		}

		public void SetAnnotation(TNode value)
		{
			this.annotation = value;
		}

		public TNode GetAnnotation() 
		{
			return this.annotation;
		}

		public int GetNodeType() 
		{
			return this.nodeType;
		}

		public void SetNodeType(int type)
		{
			// Accepted codes are 0, 1, 2, 3, 4 and 6 (5, EmptyValueKind, is excluded) plus 100,
			// 101 and 102. Example: 101 passes, while 5 or 7 throws.
			if ((type >= 0 && type <= JsonNodeBase<TNode>.RawValueKind && type != JsonNodeBase<TNode>.EmptyValueKind) ||
				(type >= JsonNodeBase<TNode>.ObjectNodeType && type < JsonNodeBase<TNode>.NumberNodeType)) 
			{
				this.nodeType = type;
				return;
			}
			throw new ProviderException("JsonElement Error", "Invalid JsonElement node type.");
		}
    
		public string GetNodeName() 
		{
			return this.nodeName;
		}

		public void SetNodeName(string name) 
		{
			// Null and empty names both become "", so GetNodeName never returns null.
			if (StringUtil.IsNullOrEmpty(name)) 
			{
				this.nodeName = "";
				return;
			}
			this.nodeName = name;
		}

		public string GetNodeValue()
		{
			return this.nodeValue;
		}
    
		public void WriteValue(TextBuffer buffer) 
		{
			if (this.valueType == JsonNodeBase<TNode>.NullValueKind || this.nodeValue == null) 
			{
				// A null value prints as null whatever the kind.
				buffer.Append("null");
			} 
			else if (this.valueType == JsonNodeBase<TNode>.StringValueKind && !StringUtil.IsNullOrEmpty(this.nodeValue)) 
			{
				// A non-empty string is wrapped in quoteChar, with its text passed to
				// StringUtil.Cd together with the buffer.
				buffer.Append(this.quoteChar);
				StringUtil.Cd(this.nodeValue, false, buffer);
				buffer.Append(this.quoteChar);
			} 
			else if ((this.valueType == JsonNodeBase<TNode>.StringValueKind || this.nodeType == JsonNodeBase<TNode>.ObjectNodeType) && "".Equals(this.nodeValue)) 
			{
				// An empty string value, or an empty value on an object-type node, prints as two
				// quote characters.
				buffer.Append(this.quoteChar).Append(this.quoteChar);
			} 
			else if (this.valueType == JsonNodeBase<TNode>.BooleanValueKind)
			{
				// Boolean values are lower-cased, so True prints as true.
				buffer.Append(this.nodeValue.ToLower());
			} 
			else 
			{
				// Every other case, including DefaultValueKind 0, prints the stored text unquoted;
				// for example, 42 stays 42.
				buffer.Append(this.nodeValue);
			}
		}

		public void SetNodeValue(string value) 
		{   
			this.nodeValue = value;
		}

		public int GetValueType() 
		{
			return this.valueType;
		}

		public void SetValueType(int kind)
		{
			// Uses the same accepted set as SetNodeType.
			if ((kind >= 0 && kind <= JsonNodeBase<TNode>.RawValueKind && kind != JsonNodeBase<TNode>.EmptyValueKind) ||
				(kind >= JsonNodeBase<TNode>.ObjectNodeType && kind < JsonNodeBase<TNode>.NumberNodeType)) 
			{
				this.valueType = kind;
				return;
			}
			throw new ProviderException("JsonElement Error", "Invalid JsonElement value type.");
		}
		
		public void SetQuoteChar(char quote)
		{
			this.quoteChar = quote;
		}
	}
}
