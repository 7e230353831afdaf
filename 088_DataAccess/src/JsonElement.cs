/*
 * Turns a tree of JsonElement nodes into JSON text. Each node holds a name, a string value, one of
 * six kind codes and an ObjectList of children. WriteTo walks the tree recursively and appends
 * everything to one shared TextBuffer. It picks opening and closing brackets from the kind, the
 * stored value and whether the first child is named "Row", and it uses FormatValue for leaf
 * values. Pretty output adds \r\n breaks and two more spaces of indent per level; compact output
 * adds neither. Elements named "Row" never write a key.
 */
using System;

namespace DataAccess
{
	class JsonElement
	{
		private string elementName = null;	
		private string elementValue = null;	
		/// <summary>
		/// Kind defaults to StringKind; SetElementKind accepts only 0 to 5, the six constants
		/// below.
		/// </summary>
		private int elementKind = JsonElement.StringKind;		
		/// <summary>
		/// Null until the constructor assigns it, which lets SetElementName accept an empty name
		/// during construction; after construction it is never null.
		/// </summary>
		private ObjectList children = null;		

		public static int LiteralKind = 0;		
		public static int NumericKind = 1;		
		public static int BooleanKind = 2;		
		public static int StringKind = 3;		
		public static int ObjectKind = 4;		
		public static int ArrayKind = 5;		

		public JsonElement() : this (null, null, JsonElement.StringKind, null) {}
		public JsonElement(string name, string value, int kind, ObjectList childList) 
		{
			// Runs while children is still null, so SetElementName's empty-name check does not
			// fire here; the childList test below covers the constructor instead.
			this.SetElementName(name);
			this.SetElementValue(value);
			this.SetElementKind(kind);
			if (childList == null) 
			{
				this.children = new ObjectList();
			}
			else
			{
				// An empty name is refused only when the supplied list's f() is above zero; with
				// no list a fresh empty ObjectList is used and an empty name is allowed.
				if (StringUtil.IsNullOrEmpty(name) && childList.f() > 0) 
				{
					throw new ProviderException("JsonElement Error", "You must specify an element name.");
				}
				this.children = childList;
			}
		}

		public string GetElementName() 
		{
			return this.elementName;
		}

		public void SetElementName(string name) 
		{
			// Once constructed, children is never null, so any later call with a null or empty
			// name throws instead of storing "".
			if (this.children != null && StringUtil.IsNullOrEmpty(name)) 
			{
				throw new ProviderException("JsonElement Error", "You must specify an element name.");
			}

			if (StringUtil.IsNullOrEmpty(name)) 
			{
				// Null and empty both become "", so GetElementName never returns null and WriteTo
				// can call Equals on it safely.
				this.elementName = "";
				return;
			}
			this.elementName = name;
		}
		
		public string GetElementValue() 
		{
			return this.elementValue;
		}

		public string FormatValue() 
		{
			// Non-empty literal values go through StringUtil.aC; values of other kinds come back
			// as stored, so a StringKind value abc is written without quotes.
			if (this.elementKind == JsonElement.LiteralKind && !StringUtil.IsNullOrEmpty(this.elementValue)) 
			{
				return StringUtil.aC(this.elementValue);
			}
			
			// An empty literal or string value becomes the two characters "" so a value token is
			// still written; an empty NumericKind value stays empty.
			if (this.elementKind == JsonElement.LiteralKind || this.elementKind == JsonElement.StringKind) 
			{
				if ("".Equals(this.elementValue)) 
				{
					return "\"\"";
				}
			}
			// Can be null when no value was ever set.
			return this.elementValue;
		}

		public void SetElementValue(string value) 
		{
			this.elementValue = value;
		}

		public int GetElementKind() 
		{
			return this.elementKind;
		}

		public void SetElementKind(int kind) 
		{
			// Example: 5 (ArrayKind) is accepted, while 6 or -1 throws.
			if (kind < 0 || kind > 5) 
			{
				throw new ProviderException("JsonElement Error", "Invalid JsonElement type.");
			}
			this.elementKind = kind;
		}

		public ObjectList GetChildElements() 
		{
			return this.children;
		}

		public JsonElement GetChild(int index) 
		{
			return (JsonElement) (this.children.f(index));
		}

		public void WriteTo(string indent, TextBuffer buffer, bool pretty) 
		{
			bool hasChildren = this.GetChildElements().f() > 0;
			string newLine = pretty ? "\r\n" : "";

			// A newline goes only between elements, never before the first, so the output never
			// starts with a line break.
			if (buffer.GetLength() > 0) 
			{
				buffer.Append(newLine);
			}

			// A leaf with no name is written as a bare value with no key, as array members are.
			if (!hasChildren && StringUtil.IsNullOrEmpty(this.GetElementName())) 
			{
				buffer.Append(indent);
				if (this.GetElementKind() == JsonElement.LiteralKind && !StringUtil.IsNullOrEmpty(this.GetElementValue())) 
				{
					buffer.Append(this.FormatValue());
					return;
				}
				// An empty literal value is written as "" here; non-literal kinds are appended
				// unquoted.
				if (this.GetElementKind() == JsonElement.LiteralKind) 
				{
					buffer.Append("\"");
				}
				buffer.Append(this.GetElementValue());
				if (this.GetElementKind() == JsonElement.LiteralKind) 
				{
					buffer.Append("\"");
				}
				return;
			}

			// A "Row" element writes no key. It writes "[" when its first child is also "Row", "{"
			// when it is ObjectKind, and otherwise no bracket at all.
			if (this.GetElementName().Equals("Row")) 
			{
				if (hasChildren && this.GetChild(0).GetElementName().Equals("Row")) 
				{
					buffer.Append(indent).Append("[");
				} 
				else if (this.GetElementKind() == JsonElement.ObjectKind) 
				{
					buffer.Append(indent).Append("{");
				} 
				else if (pretty) 
				{
					// In pretty mode a bracketless Row passes its indent through
					// StringSlicer.T(indent, 2) and gives Truncate a length two less, the size of
					// the \r\n appended above.
					indent = StringSlicer.T(indent, 2);
					buffer.Truncate(buffer.GetLength() - 2);
				}
			} 
			else 
			{
				// The key is written only when the buffer already holds text, so an element
				// written to an empty buffer gets no key; EmptyMarker is written as the empty key
				// "".
				if (buffer.GetLength() > 0) 
				{
					buffer.Append(indent).Append("\"");
					if (!this.GetElementName().Equals(JsonNode.EmptyMarker)) 
					{
						buffer.Append(this.GetElementName());
					}
					buffer.Append("\":");
					if (pretty) 
					{
						buffer.Append(" ");
					}
				}

				// "[" opens an ArrayKind element with no stored value, or a non-object element
				// whose first child is named "Row".
				if ((this.GetElementKind() == JsonElement.ArrayKind && StringUtil.IsNullOrEmpty(this.elementValue)) || (this.GetElementKind() != JsonElement.ObjectKind && hasChildren && this.GetChild(0).GetElementName().Equals("Row"))) 
				{
					buffer.Append("[");
				} 
				else if ((this.GetElementKind() == JsonElement.ObjectKind && (StringUtil.IsNullOrEmpty(this.GetElementValue()) || this.GetElementValue().IndexOf('{') != 0)) || hasChildren) 
				{
					// An ObjectKind value that already starts with '{' is taken to carry its own
					// braces. "{" is therefore added only when that value is empty or does not
					// start with one, or when the element has children.
					buffer.Append("{");
				}
			}

			if (!hasChildren) 
			{
				// A leaf's value goes between the brackets opened above; a null value adds
				// nothing, so an ArrayKind with a null value is written as [].
				if (this.elementValue != null) 
				{
					buffer.Append(this.FormatValue());
				}

				if (this.GetElementKind() == JsonElement.ArrayKind && StringUtil.IsNullOrEmpty(this.elementValue)) 
				{
					buffer.Append("]");
					return;
				}

				// Mirrors the opening test: "}" is added only when the value does not already end
				// in '}'. Example: an ObjectKind leaf with value {"a":1} is written as is, with no
				// extra braces.
				if (this.GetElementKind() == JsonElement.ObjectKind && (StringUtil.IsNullOrEmpty(this.GetElementValue()) || this.GetElementValue().LastIndexOf('}') != this.GetElementValue().Length - 1)) 
				{
					buffer.Append("}");
					return;
				}
			} 
			else 
			{
				// Children are separated by commas, and each child starts with its own newline
				// because the buffer already has text. In pretty mode each child is indented two
				// spaces deeper than its parent.
				for (int index=0; index<this.GetChildElements().f(); index++) 
				{
					if (index > 0) 
					{
						buffer.Append(",");
					}
					
					if (!pretty) 
					{
						this.GetChild(index).WriteTo("", buffer, pretty);
					} 
					else 
					{
						this.GetChild(index).WriteTo(indent + "  ", buffer, pretty);
					}
				}

				// The closing tests repeat the opening ones, so each "[" or "{" written above gets
				// its partner on a new line at the parent's indent.
				if (this.GetElementName().Equals("Row")) 
				{
					if (hasChildren && this.GetChild(0).GetElementName().Equals("Row")) 
					{
						buffer.Append(newLine).Append(indent).Append("]");
						return;
					} 
					else if (this.GetElementKind() == JsonElement.ObjectKind) 
					{
						buffer.Append(newLine).Append(indent).Append("}");
						return;
					}
				} 
				else 
				{
					if ((this.GetElementKind() == JsonElement.ArrayKind && StringUtil.IsNullOrEmpty(this.elementValue)) || (this.GetElementKind() != JsonElement.ObjectKind && hasChildren && this.GetChild(0).GetElementName().Equals("Row"))) 
					{
						buffer.Append(newLine).Append(indent).Append("]");
						return;
					} 
					else if (this.GetElementKind() == JsonElement.ObjectKind || hasChildren) 
					{
						buffer.Append(newLine).Append(indent).Append("}");
					}
				}
			}
		}
	}
}
