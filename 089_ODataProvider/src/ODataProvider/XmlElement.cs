using System;

namespace ODataProvider
{
	/// <summary>
	/// XML node, this represents and XML document element, and is used
	/// internally to represent XML xpaths as XML element nodes.
	/// </summary>
	internal class XmlElement
	{

	  /// <summary>
	  /// Name of the element. </summary>
	  private string elementName;
	  /// <summary>
	  /// The element's value. </summary>
	  private string elementValue;
	  /// <summary>
	  /// The element's attribute name/value pairs. </summary>
	  private ObjectList elementAttribKeys;
	  private ObjectList elementAttribValues;
	  /// <summary>
	  /// The parent element. </summary>
	  private XmlElement parent = null;
	  /// <summary>
	  /// The child elements. </summary>
	  private ObjectList children;
	  /// <summary>
	  /// If the element's value should be escaped in the output XML. </summary>
	  private bool escapeText = false;

	  /// <param name="elementName"> the node name. </param>
	  public XmlElement(string elementName) : this(elementName, null, null, null, true)
	  {

	  }

	  /// <param name="elementName"> the node name. </param>
	  /// <param name="elementValue"> the text inside of the node. </param>
	  public XmlElement(string elementName, string elementValue) : this(elementName, elementValue, null, null, true)
	  {
	  }

	  /// <param name="elementName"> the node name. </param>
	  /// <param name="elementValue"> the text inside of the node. </param>
	  /// <param name="attribName"> the name of an attribute associated with the node. </param>
	  /// <param name="children"> the child nodes, or null for none. </param>
	  /// <param name="escapeText"> if the node's text is escaped in the output. </param>
	  public XmlElement(string elementName, string elementValue, string attribName, ObjectList children, bool escapeText)
	  {

		// The name is set first because it throws on null or empty, so no half-built element
		// escapes.
		this.SetElementName(elementName);

		// create the attribute lists if they are not already present
		if (this.elementAttribKeys == null)
		{
		  this.elementAttribKeys = new ObjectList();
		  this.elementAttribValues = new ObjectList();
		}

		// When an attribute name is given, the value goes to that attribute and the element's own
		// text is left empty.
		if (!StringUtil.Nm(attribName))
		{
			this.elementAttribKeys.Add(attribName);
			this.elementAttribValues.Add(elementValue);
			this.SetText("");
		}
		else
		{
		  this.SetText(elementValue);
		}

		// The field initializer sets false, but every constructor overwrites it; the one- and
		// two-argument forms pass true.
		this.escapeText = escapeText;
		if (children == null)
		{
			// A null children argument gets a fresh list, so GetChildren never returns null after
			// construction.
			this.children = new ObjectList();
		}
		else
		{
		  this.children = children;
		}
	  }

	  /*
	   * get the node name
	   */
	  public string GetElementName()
	  {
		return this.elementName;
	  }

	  /// <summary>
	  /// Set the node name. </summary>
	  /// <param name="newElementName"> the element name. </param>
	  public void SetElementName(string newElementName)
	  {
		if (string.ReferenceEquals(newElementName, null) || newElementName.Equals(""))
		{
			throw new ConnectorException("XmlNode Error", "You must specify an element name.");
		}
		else
		{
		  this.elementName = newElementName;
		}
	  }

	  public string GetText()
	  {
		return this.elementValue;
	  }

	  /// <summary>
	  /// Gets the element value.
	  /// </summary>
	  /// <returns> the element's value, escaped if it is not empty.
	  /// </returns>
	  public string GetEscapedText()
	  {
		// An empty value is returned as is; only non-empty text goes through NZ.
		if (StringUtil.Nm(elementValue))
		{
		  return elementValue;
		}
		else
		{
		  return StringUtil.NZ(elementValue);
		}
	  }


	  /// <summary>
	  /// Sets the element value.
	  /// </summary>
	  /// <param name="newElementValue"> the new element value. </param>
	  public void SetText(string newElementValue)
	  {
		// Null text is stored as an empty string, so GetText never returns null.
		if (string.ReferenceEquals(newElementValue, null))
		{
			this.elementValue = "";
		}
		else
		{
		  this.elementValue = newElementValue;
		}
	  }

	  /// <summary>
	  /// Sets the escape write out flag.
	  /// </summary>
	  /// <param name="newEscapeTextFlag"> the new escape flag. </param>
	  public void SetEscapeText(bool newEscapeTextFlag)
	  {
		this.escapeText = newEscapeTextFlag;
	  }

	  /// <summary>
	  /// Returns the attribute names.
	  /// </summary>
	  /// <returns> a list of the attribute names. </returns>
	  public ObjectList GetAttributeNames()
	  {
		return this.elementAttribKeys;
	  }

	  /// <summary>
	  /// Sets the parent of this node.
	  /// </summary>
	  /// <param name="newParent"> the new Xml node parent. </param>
	  public void SetParent(XmlElement newParent)
	  {
		this.parent = newParent;
	  }

	  /// <summary>
	  /// Returns the parent of this node.
	  /// </summary>
	  /// <returns> the node's parent. </returns>
	  public XmlElement GetParent()
	  {
		return parent;
	  }

	  /// <summary>
	  /// Gets the child list.
	  /// </summary>
	  /// <returns> the list of child nodes. </returns>
	  public ObjectList GetChildren()
	  {
		  return this.children;
	  }

	  /// <summary>
	  /// Gets the child node that is the i<sup><font size="-2">th</font></sup>
	  /// child.
	  /// </summary>
	  /// <param name="i"> the child node index. </param>
	  /// <returns> the i<sup><font size="-2">th</font></sup> child node. </returns>
	  public XmlElement GetChild(int i)
	  {
		  return (XmlElement) this.children.W(i);
	  }

	  /// <summary>
	  /// Adds a child node to this node's child node list.
	  /// </summary>
	  /// <param name="child"> the child node. </param>
	  public void AddChild(XmlElement child)
	  {
		this.GetChildren().Add(child);
	  }

	  /// <summary>
	  /// Removes all child nodes from this node's children list.
	  /// </summary>
	  public void ClearChildren()
	  {
		this.GetChildren().Clear();
	  }

	/// <summary>
	/// Adds a shared attribute to both attribute lists.
	/// </summary>
	/// <param name="name"> the attribute name. </param>
	/// <param name="value"> the attribute value. </param>
	public void AddAttribute(string name, string value)
	{
	  // Attributes with an empty or null name are dropped silently, keeping both lists the same
	  // length.
	  if (!StringUtil.Nm(name))
	  {
		 elementAttribKeys.Add(name);
		 elementAttribValues.Add(value);
	  }
	}

	public void Reset()
	{
		// Reset bypasses SetElementName, so the name becomes empty without the usual check; the
		// node must be renamed before it is used again.
		this.elementName = "";
		this.elementValue = "";
		this.elementAttribKeys.Clear();
		this.elementAttribValues.Clear();
		this.parent = null;
		this.children.Clear();
		this.escapeText = false;
	}

	  /// <summary>
	  /// places the xml node and its children into a string buffer.
	  /// </summary>
	  /// <param name="sbuf"> The buffer that the node/children will be output to. </param>
	  public void WriteTo(string sbufPrefixSpaces, SqlStringBuilder sbuf)
	  {
		WriteTo(sbufPrefixSpaces, sbuf, true);
	  }

	  /// <summary>
	  /// Output this node into the specified string buffer.
	  /// </summary>
	  /// <param name="outputNewLines">
	  /// 		Should new lines be inserted into the output between nodes? </param>
	  public void WriteTo(string sbufPrefixSpaces, SqlStringBuilder sbuf, bool outputNewLines)
	  {
		// The line break is only added once something is already in the buffer, so output never
		// starts with a blank line.
		if (outputNewLines && sbuf.W() > 0)
		{
		  sbuf.OGI("\r\n");
		}

		sbuf.OGI(sbufPrefixSpaces).OGI("<");
		// The EmptyMarker name writes a bare "<>" tag, letting a nameless wrapper appear in the
		// output.
		if (!this.GetElementName().Equals(JsonNode.EmptyMarker))
		{
		  sbuf.OGI(this.GetElementName());
		}
		for (int i = 0;i < this.GetAttributeNames().W();i++)
		{
			string keyName = (string)elementAttribKeys.W(i);
			string value = (string)elementAttribValues.W(i);
		  // Attribute values are always passed through NZ, unlike element text, which depends on
		  // escapeText.
		  if (!StringUtil.Nm(value))
		  {
			  value = StringUtil.NZ(value);
		  }
		  sbuf.OGI(" ").OGI(keyName).OGI("=");
		  sbuf.OGI("\"").OGI(value).OGI("\"");
		}
		sbuf.OGI(">");
		if (this.GetChildren().W() > 0)
		{
		  // recursively print child nodes
		  for (int i = 0;i < this.GetChildren().W();i++)
		  {
			// Without new lines the indent is dropped for children too, so compact output has no
			// spaces between tags.
			if (!outputNewLines)
			{
			  GetChild(i).WriteTo("", sbuf, outputNewLines);
			}
			else
			{
			  GetChild(i).WriteTo(sbufPrefixSpaces + "  ", sbuf, outputNewLines);
			}
		  }
		  if (outputNewLines)
		  {
			sbuf.OGI("\r\n");
		  }
		  sbuf.OGI(sbufPrefixSpaces).OGI("</");
		  if (!this.GetElementName().Equals(JsonNode.EmptyMarker))
		  {
			sbuf.OGI(this.GetElementName());
		  }
		  sbuf.OGI(">");
		}
		else
		{
		  // A node with children never writes its own text; text only appears on leaf nodes.
		  if (this.escapeText)
		  {
			sbuf.OGI(this.GetEscapedText());
		  }
		  else
		  {
			sbuf.OGI(this.GetText());
		  }
		  sbuf.OGI("</");
		  if (!this.GetElementName().Equals(JsonNode.EmptyMarker))
		  {
			sbuf.OGI(this.GetElementName());
		  }
		  sbuf.OGI(">");
		}
	  }

	}


}
