/*
 * Holds one element of a small XML tree: a name, text, attribute names and values kept as two
 * parallel lists, child elements and a parent link. WriteNode writes the subtree as markup and
 * recurses into the children, adding two spaces of indent per level when pretty.
 */
using System;

namespace DataAccess
{
	internal  class XmlElementNode
	{
		/// <summary>
		/// The shorter constructors turn text escaping on.
		/// </summary>
		public XmlElementNode(string name) : this(name, null, null, null, true)
		{
		}

		public XmlElementNode(string name, string text) : this(name, text, null, null, true)
		{
		}

		/// <summary>
		/// When attributeName is non-empty, text becomes that attribute's value and the element's
		/// own text is set empty. A non-null children list is kept as given.
		/// </summary>
		public XmlElementNode(string name, string text, string attributeName, ObjectList children, bool escapeText)
		{
			this.SetName(name);
			if (this.attributeNames == null)
			{
				this.attributeNames = new ObjectList();
				this.attributeValues = new ObjectList();
			}
			if (!StringUtil.IsNullOrEmpty(attributeName))
			{
				this.attributeNames.Add(attributeName);
				this.attributeValues.Add(text);
				this.SetText("");
			}
			else
			{
				this.SetText(text);
			}
			this.escapeText = escapeText;
			if (children == null)
			{
				this.children = new ObjectList();
			}
			else
			{
				this.children = children;
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string name)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				throw new ProviderException("XmlNode Error", "You must specify an element name.");
			}
			this.name = name;
		}

		public string GetText()
		{
			return this.text;
		}

		/// <summary>
		/// Null or empty text is returned unchanged; any other text is returned through
		/// StringUtil.aL.
		/// </summary>
		public string GetEscapedText()
		{
			if (StringUtil.IsNullOrEmpty(this.text))
			{
				return this.text;
			}
			return StringUtil.aL(this.text);
		}

		/// <summary>
		/// Null is stored as an empty string, so after this setter GetText returns an empty string
		/// rather than null.
		/// </summary>
		public void SetText(string text)
		{
			if (StringUtil.IsNullOrEmpty(text))
			{
				this.text = "";
				return;
			}
			this.text = text;
		}

		public void SetEscapeText(bool escapeText)
		{
			this.escapeText = escapeText;
		}

		/// <summary>
		/// Only the names list is returned. Each value stays in attributeValues at the same index
		/// as its name.
		/// </summary>
		public ObjectList GetAttributes()
		{
			return this.attributeNames;
		}

		public void SetParent(XmlElementNode parent)
		{
			this.parent = parent;
		}

		public XmlElementNode GetParent()
		{
			return this.parent;
		}

		public ObjectList GetChildren()
		{
			return this.children;
		}

		public XmlElementNode GetChild(int index)
		{
			return (XmlElementNode)this.children.f(index);
		}

		/// <summary>
		/// The child's parent link is not set here; SetParent is a separate call.
		/// </summary>
		public void AddChild(XmlElementNode child)
		{
			this.GetChildren().Add(child);
		}

		public void ClearChildren()
		{
			this.GetChildren().Clear();
		}

		/// <summary>
		/// An empty name adds nothing to either list, so the two lists stay the same length.
		/// </summary>
		public void AddAttribute(string name, string value)
		{
			if (!StringUtil.IsNullOrEmpty(name))
			{
				this.attributeNames.Add(name);
				this.attributeValues.Add(value);
			}
		}

		/// <summary>
		/// The name is set to an empty string directly, without the check in SetName.
		/// </summary>
		public void Reset()
		{
			this.name = "";
			this.text = "";
			this.attributeNames.Clear();
			this.attributeValues.Clear();
			this.parent = null;
			this.children.Clear();
			this.escapeText = false;
		}

		public void Write(string indent, TextBuffer output)
		{
			this.WriteNode(indent, output, true);
		}

		/// <summary>
		/// Example with pretty on and an empty buffer: element a with one child b that has no text
		/// writes "&lt;a&gt;", a newline, "  &lt;b&gt;&lt;/b&gt;", a newline, then "&lt;/a&gt;". No
		/// newline is written before the first element in the buffer.
		/// </summary>
		public void WriteNode(string indent, TextBuffer output, bool pretty)
		{
			if (pretty && output.GetLength() > 0)
			{
				output.Append("\r\n");
			}
			output.Append(indent).Append("<");
			// A name equal to JsonNode.EmptyMarker writes the tag with no name.
			if (!this.GetName().Equals(JsonNode.EmptyMarker))
			{
				output.Append(this.GetName());
			}
			for (int i = 0; i < this.GetAttributes().f(); i++)
			{
				string attributeName = (string)this.attributeNames.f(i);
				string attributeValue = (string)this.attributeValues.f(i);
				// Non-empty attribute values pass through StringUtil.aL. Attribute names are
				// written as they are.
				if (!StringUtil.IsNullOrEmpty(attributeValue))
				{
					attributeValue = StringUtil.aL(attributeValue);
				}
				output.Append(" ").Append(attributeName).Append("=");
				output.Append("\"").Append(attributeValue).Append("\"");
			}
			output.Append(">");
			// An element with children writes only its children, and its own text is not written.
			if (this.GetChildren().f() > 0)
			{
				for (int childIndex = 0; childIndex < this.GetChildren().f(); childIndex++)
				{
					if (!pretty)
					{
						this.GetChild(childIndex).WriteNode("", output, pretty);
					}
					else
					{
						this.GetChild(childIndex).WriteNode(indent + "  ", output, pretty);
					}
				}
				if (pretty)
				{
					output.Append("\r\n");
				}
				output.Append(indent).Append("</");
				if (!this.GetName().Equals(JsonNode.EmptyMarker))
				{
					output.Append(this.GetName());
				}
				output.Append(">");
				return;
			}
			// A childless element writes its text and its closing tag on the same line.
			if (this.escapeText)
			{
				output.Append(this.GetEscapedText());
			}
			else
			{
				output.Append(this.GetText());
			}
			output.Append("</");
			if (!this.GetName().Equals(JsonNode.EmptyMarker))
			{
				output.Append(this.GetName());
			}
			output.Append(">");
		}
		private string name;
		private string text;
		private ObjectList attributeNames;
		private ObjectList attributeValues;
		private XmlElementNode parent;
		private ObjectList children;
		private bool escapeText;
	}
}
