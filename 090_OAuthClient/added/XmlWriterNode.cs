// It follows 088's XmlElementNode (src/XmlElementNode.cs, DataAccess) under a name of its own (090's XmlElementNode is the path
// tree of XmlStreamFlatten), the element of the XML that XmlItemWriter builds (its JSON twin is EmptyMarker, whose empty-name marker it shares).
using System;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// A simple element node with parallel name and value lists for attributes, and an ordered list
	/// of children.
	/// </summary>
	internal class XmlWriterNode
	{
		public XmlWriterNode(string name, string text) : this(name, text, null, null, true)
		{
		}

		public XmlWriterNode(string name, string text, string attributeName, List<XmlWriterNode> children, bool escapeText)
		{
			this.SetName(name);
			if (this.attributeNames == null)
			{
				this.attributeNames = new List<string>();
				this.attributeValues = new List<string>();
			}
			// When an attribute name is given, the text argument becomes that attribute's value
			// and the element text is left empty.
			if (!StringUtil2.Tk(attributeName))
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
				this.children = new List<XmlWriterNode>();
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
			if (StringUtil2.Tk(name))
			{
				throw new MelmeTro.MIRORELException("XmlNode Error", "You must specify an element name.");
			}
			this.name = name;
		}

		public string GetText()
		{
			return this.text;
		}

		public string GetEscapedText()
		{
			if (StringUtil2.Tk(this.text))
			{
				return this.text;
			}
			return StringUtil2.EE(this.text);
		}

		public void SetText(string text)
		{
			// Null or empty text is stored as "", so GetText never returns null.
			if (StringUtil2.Tk(text))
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

		public List<string> GetAttributes()
		{
			return this.attributeNames;
		}

		public List<XmlWriterNode> GetChildren()
		{
			return this.children;
		}

		public XmlWriterNode GetChild(int index)
		{
			return this.children[index];
		}

		public void AddChild(XmlWriterNode child)
		{
			this.GetChildren().Add(child);
		}

		public void ClearChildren()
		{
			this.GetChildren().Clear();
		}

		public void AddAttribute(string name, string value)
		{
			if (!StringUtil2.Tk(name))
			{
				this.attributeNames.Add(name);
				this.attributeValues.Add(value);
			}
		}

		public void Write(string indent, TextBuilder2 output)
		{
			this.WriteNode(indent, output, true);
		}

		public void WriteNode(string indent, TextBuilder2 output, bool pretty)
		{
			// In pretty mode a line break is added before each node except the first one in the
			// buffer.
			if (pretty && output.t() > 0)
			{
				output.Append("\r\n");
			}
			output.Append(indent).Append("<");
			// A node named EmptyMarker.Value is written as a bare "<>" with no tag name.
			if (!this.GetName().Equals(EmptyMarker.Value))
			{
				output.Append(this.GetName());
			}
			for (int i = 0; i < this.GetAttributes().Count; i++)
			{
				string attributeName = this.attributeNames[i];
				string attributeValue = this.attributeValues[i];
				// Attribute values are escaped only when they are non-empty. A null value appends
				// nothing, which gives attr="".
				if (!StringUtil2.Tk(attributeValue))
				{
					attributeValue = StringUtil2.EE(attributeValue);
				}
				output.Append(" ").Append(attributeName).Append("=");
				output.Append("\"").Append(attributeValue).Append("\"");
			}
			output.Append(">");
			// When a node has children its own text is not written.
			if (this.GetChildren().Count > 0)
			{
				for (int childIndex = 0; childIndex < this.GetChildren().Count; childIndex++)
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
				if (!this.GetName().Equals(EmptyMarker.Value))
				{
					output.Append(this.GetName());
				}
				output.Append(">");
				return;
			}
			if (this.escapeText)
			{
				output.Append(this.GetEscapedText());
			}
			else
			{
				output.Append(this.GetText());
			}
			output.Append("</");
			if (!this.GetName().Equals(EmptyMarker.Value))
			{
				output.Append(this.GetName());
			}
			output.Append(">");
		}
		private string name;
		private string text;
		private List<string> attributeNames;
		private List<string> attributeValues;
		private List<XmlWriterNode> children;
		private bool escapeText;
	}
}
