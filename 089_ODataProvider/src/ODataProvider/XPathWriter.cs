using System;

namespace ODataProvider
{
	/// <summary>
	/// This methods of this class allow users to create xml documents by providing
	/// XPaths to the nodes that are to be added into the document.  The order
	/// in which the Xpaths are added does not matter as the xml document constructed
	/// will follow the order defined in XPaths.  Null Element values do not need
	/// to be provided as nulls can be determined from the Xpath.  The escape flags
	/// in addXpath also allow you to turn off escaping for certain element's values.
	/// Equal Xpath entries are collapsed into a single node containing the last
	/// value from the repeated xpaths.
	/// </summary>
	internal class XPathWriter
	{
		/// <summary>
		/// Row mode: when set, a root whose first child is "Row" is reused and "Row" steps get
		/// special handling below.
		/// </summary>
		private bool includeXPathParentElement;

	  /// <summary>
	  /// The buffer the xml document is written into. </summary>
	  internal SqlStringBuilder output = new SqlStringBuilder();

	  /// <summary>
	  /// xml node that was previously added to the xml doc </summary>
	  private XmlElement previousValue = null;

	  /// <summary>
	  /// The root node of the XML document. </summary>
	  private ObjectList xmlRootNode;

	  /// <summary>
	  /// If the should the xml header be written out. </summary>
	  private bool includeXMLHeader = true;

	  public XPathWriter()
	  {
		xmlRootNode = new ObjectList();
	  }

	  /// <summary>
	  /// Adds an element via an Xpath to the xml document being created.
	  /// </summary>
	  /// <param name="xPath"> the xpath to the xml element. E.g. <A param="y">b</A>
	  /// would be /A/@param. </param>
	  /// <param name="value"> the value of the element. Element value must not be null/empty
	  /// unless you want to create duplicate entries. </param>
	  public void AddXPath(string xPath, string value)
	  {
		AddXPath(xPath, value, true);
	  }

	  /// <summary>
	  /// Internal use only. Adds an element via an Xpath to the xml document being created.
	  /// </summary>
	  /// <param name="xPath"> the xpath to the xml element. E.g. <A param="y">b</A>
	  /// would be /A/@param. </param>
	  /// <param name="value"> the value of the element. Element value must not be null/empty
	  /// unless you want to create duplicate entries. </param>
	  /// <param name="escapeValue"> indicates if the value should be xml escaped.  This flag allows
	  /// you to selectively turn off escaping. </param>
	  public void AddXPath(string xPath, string value, bool escapeValue)
	  {
		try
		{
		  // split out the xPath and then tokenize the values into an array of nodes
		  string[] xPathTokens = StringUtil.TP(xPath, false, '/');
		  for (int i = 0; i < xPathTokens.Length; i++)
		  {
			  string thisXpath = xPathTokens[i];
			// Empty tokens come from the leading slash or doubled slashes and are skipped.
			if (!thisXpath.Equals(""))
			{
			  string elementName = this.extractElementNameFromXpath(thisXpath);
			  int index = 0;
			  if (thisXpath.IndexOf('[') > -1)
			  {
				// A step without a bracket means index 0, the first repeat.
				index = getIndexFromXpath(thisXpath);
			  }
			  string attribName = getAttributeNameFromXpath(thisXpath);

			  // base case; see if there isn't a previous element to work from
			  if (this.previousValue == null)
			  {
				// initialize the previous node by searching for the
				// root level element with the element name
				int indexRepeat = 0;
				// indexRepeat counts same-named roots; for /A[2] it stops on the third root named
				// A.
				for (int j = 0;j < xmlRootNode.W();j++)
				{
				  XmlElement node = (XmlElement) xmlRootNode.W(j);

				  // break out of the loop if we find the first element that
				  // has a 'Row' element; coincidentally this is also the case
				  // where the root is the 'Row'
				  if (includeXPathParentElement && node.GetChildren().W() > 0 && node.GetChild(0).GetElementName().Equals("Row"))
				  {
					this.previousValue = node;
					break;
				  }
				  else if (node.GetElementName().Equals(elementName))
				  {
					// see if the index of the element is what is required
					if (index == indexRepeat)
					{
					  this.previousValue = node;
					  break;
					}

					// otherwise keep counting
					indexRepeat++;
				  }
				}

				// add empty elements with the element name up to the required index
				while (!includeXPathParentElement && indexRepeat < index)
				{
				  xmlRootNode.Add(new XmlElement(elementName, "", "", null, escapeValue));
				  indexRepeat++;
				}

				// handle the case where the root element has been found
				if (this.previousValue == null)
				{
				  // With no matching root, the new root takes the value directly; for later steps
				  // this value is overwritten or the root stays an intermediate node.
				  this.previousValue = new XmlElement(elementName, value, attribName, null, escapeValue);
				  xmlRootNode.Add(this.previousValue);
				}
				else if (!StringUtil.Nm(attribName))
				{
				  // sets the attrib value
				  previousValue.AddAttribute(attribName, value);
				}
				else if (includeXPathParentElement && index > 0 && previousValue.GetChild(0).GetElementName().Equals("Row"))
				{
					XmlElement node = new XmlElement("Row", value, attribName, null, escapeValue);
					this.previousValue.AddChild(node);
					this.previousValue = node;
				}
			  }
			  else
			  {
			  // Handles the case where the tokenized xPath element was not
			  // found in the root node or in the previous node, it will add it.

				bool found = false;
				int foundIndex = -1;
				int matchingIndex = -1;

				// The scan stops once foundIndex reaches the wanted index, so matchingIndex points
				// at that repeat of the name; foundIndex is zero-based, -1 meaning none seen.
				for (int j = 0;foundIndex < index && j < previousValue.GetChildren().W();j++)
				{
				  if (previousValue.GetChild(j).GetElementName().Equals(elementName))
				  {
					found = true;
					foundIndex++;
					matchingIndex = j;
				  }
				}

				if (!found)
				{
				  // create a node with the element name when the index required is 0,
				  // other wise create nodes with matching names until the required index is reached.
				  // this code makes sure that the the arrays of objects will contain nulls for
				  // empty values instead of containing a smaller number of objects than expected

				  if (includeXPathParentElement && index == this.xmlRootNode.W() && elementName.Equals("Row"))
				  {
					// find the first element with the element name that is contained in the following node
					for (int i2 = 0;i2 < this.xmlRootNode.W();i2++)
					{
					  XmlElement tmpRoot = (XmlElement)this.xmlRootNode.W(i2);
					  if (tmpRoot.GetElementName().Equals(previousValue.GetElementName()))
					  {
						XmlElement tmpXmlNode = new XmlElement("Row", tmpRoot.GetText());
						((XmlElement)this.xmlRootNode.W(0)).AddChild(tmpXmlNode);
						// when adding the "Row" element, increment the found index since a new
						// node has been added
						foundIndex++;
					  }
					}
					this.xmlRootNode.S(1);
				  } // end adding first row calculation technique


				  // Padding stops one short of the index so the node added next lands exactly at
				  // the wanted position, e.g. index 3 with none found adds three empties, then the
				  // real one.
				  while (foundIndex < index-1)
				  {
					// add empty node
					XmlElement tmpXmlNode = new XmlElement(elementName, "", "", null, escapeValue);
					this.previousValue.AddChild(tmpXmlNode);
					foundIndex++;
				  }
				  // With an attribute, the element text stays empty and the value becomes the
				  // attribute value; AddAttribute ignores an empty name, so a plain element gets
				  // no attribute.
				  XmlElement node = new XmlElement(elementName, StringUtil.Nm(attribName) ? value : "", null, null, escapeValue);
				  node.AddAttribute(attribName, StringUtil.Nm(attribName) ? "" : value);
				  this.previousValue.AddChild(node);
				  this.previousValue = node;
				}
				else
				{
				  if (foundIndex == index)
				  {
					// The value is only written on the last step; earlier matching steps just
					// descend.
					if (i == xPathTokens.Length - 1)
					{
					  this.previousValue = (XmlElement) this.previousValue.GetChild(matchingIndex);
					  if (!StringUtil.Nm(attribName))
					  {
						previousValue.AddAttribute(attribName, value);
					  }
					  else
					  {
						previousValue.SetText(value);
					  }
					  // Repeating an xpath overwrites the text and escape flag, which collapses
					  // duplicate xpaths into one node holding the last value.
					  previousValue.SetEscapeText(escapeValue);
					}
					else
					{
					  this.previousValue = (XmlElement) this.previousValue.GetChild(matchingIndex);
					}
				  }
				  else if (foundIndex < index)
				  {
					if (includeXPathParentElement && elementName.Equals("Row"))
					{
					  XmlElement node = new XmlElement(elementName, value, attribName, null, escapeValue);
					  previousValue.AddChild(node);
					  if (i != xPathTokens.Length - 1)
					  {
						  this.previousValue = node;
					  }
					}
					else if (includeXPathParentElement && index > 0 && (previousValue.GetChild(0).GetChildren().W() > 0 && previousValue.GetChild(0).GetChild(0).GetElementName().Equals("Row")))
					{
						this.previousValue = (XmlElement) this.previousValue.GetChild(matchingIndex);
						XmlElement node = new XmlElement("Row", value, attribName, null, escapeValue);
						previousValue.AddChild(node);
						this.previousValue = node;
					}
					else
					{
						while (foundIndex < index - 1)
						{
							// add empty node
							XmlElement tmpXmlNode = new XmlElement(elementName, "", "", null, escapeValue);
							this.previousValue.AddChild(tmpXmlNode);
							foundIndex++;
						}
						XmlElement node = new XmlElement(elementName, value, attribName, null, escapeValue);
						previousValue.AddChild(node);
						this.previousValue = node;
					}
				  }

				  // otherwise the index is bigger than the tokenized XPath
				  else
				  {
					// Reached only when more repeats exist than requested yet the scan overran;
					// the error is rewrapped below.
					throw new ConnectorException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
				  }
				}
			  }
			}
		  }
		}
		catch (ConnectorException e)
		{
		  // ConnectorException details are carried into an HttpRequestException; other exceptions
		  // pass out unchanged.
		  throw new HttpRequestException("Error adding XPath: " + e.GetDetails());
		}
		finally
		{
		  // clear out the previous value on every exit, so the next xPath starts from the root
		  this.previousValue = null;
		}
	  }


	  /// <summary>
	  /// Clears the xml nodes and start anew with a new xml document.
	  /// </summary>
	  public void Clear()
	  {
		for (int i = 0;i < this.xmlRootNode.W();i++)
		{
		  ((XmlElement)this.xmlRootNode.W(i)).ClearChildren();
		}
		this.xmlRootNode.Clear();
		this.previousValue = null;
        // Truncating the output buffer keeps a stale document from leaking into the next ToString.
        this.output.C(0);
	  }

	  /// <summary>
	  /// parse an index from an xpath by scanning between the [indexValue] brackets.
	  /// </summary>
	  /// <param name="xPath"> the xpath to be parsed. </param>
	  /// <returns> an integer containing the index from the xpath. </returns>
	  private int getIndexFromXpath(string xPath)
	  {
		// find the opening bracket and the closing bracket
		int indexOpenBracket = xPath.IndexOf('[');
		int indexCloseBracket = xPath.IndexOf(']');
		string indexNumber = "0";
		// A missing bracket leaves "0"; a text predicate such as [name] fails to parse and is
		// rejected below.
		if (indexOpenBracket >= 0 && indexCloseBracket >= 0)
		{
		  // extract the number inbetween the brackets

		  indexNumber = StringUtil2.d(xPath, indexOpenBracket + 1, indexCloseBracket);
		}
		try
		{
		  int index = StringUtil.NG(indexNumber);
		  return index;
		}
		catch (System.Exception)
		{
		  throw new ConnectorException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + xPath);
		}
	  }

	  /// <summary>
	  /// Determines the the attribute name from an xPath.  E.g. an xPath of /People/Person/@name=value would
	  /// return a string containing name.
	  /// </summary>
	  /// <param name="xPath"> the xpath being evaluated </param>
	  /// <returns> a string containing the attribute name from the xpath </returns>
	  private string getAttributeNameFromXpath(string xPath)
	  {
		// if the @ sign is not in the xpath, return an empty string
		int indexOfAtSignInXpath = xPath.IndexOf('@');
		// Everything after the @ is taken as the name, so "@id" yields "id".
		if (indexOfAtSignInXpath == -1)
		{
		  return "";
		}
		else
		{
		  return StringUtil2.d(xPath, indexOfAtSignInXpath + 1);
		}
	  }

	  /// <summary>
	  /// Strips predicate info from Xpath, returns only element name.
	  /// </summary>
	  /// <param name="xPath"> the xpath step to be parsed. </param>
	  private string extractElementNameFromXpath(string xPath)
	  {
		int indexOfBracket = xPath.IndexOf('[');
		// A bracket is checked first, so "A[1]/@x" style steps resolve to the name before the
		// bracket.
		if (indexOfBracket >= 0)
		{
		  return StringUtil2.d(xPath, 0, indexOfBracket);
		}
		else if (xPath.IndexOf('@') >= 0)
		{
		  int index = xPath.IndexOf('@');
		  return StringUtil2.d(xPath, 0, index);
		}
		else
		{
		  return xPath;
		}
	  }

	  /// <summary>
	  /// If set to true, the xml header <?xml version="1.0" encoding="utf-8"?>
	  /// will be written to the output. </summary>
	  /// <param name="newIncludeXmlHeader"> the new include xml header value. </param>
	  public void SetEmitDeclaration(bool newIncludeXmlHeader)
	  {
		this.includeXMLHeader = newIncludeXmlHeader;
	  }

	  public void SetRowMode(bool includeXPathParentElement)
	  {
		  this.includeXPathParentElement = includeXPathParentElement;
	  }

	  /// <summary>
	  /// Returns the XML string that has been built from the Xpaths added thus far.
	  /// </summary>
	  /// <returns> the xml document string. </returns>
	  public override string ToString()
	  {
          // The buffer is rebuilt on every call, so ToString can be called repeatedly and reflects
          // every xpath added so far.
          output.C(0);
		if (includeXMLHeader)
		{
		  output.OGI("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		}

		for (int i = 0; i < this.xmlRootNode.W(); i++)
		{
		  ((XmlElement)this.xmlRootNode.W(i)).WriteTo("", output);
		}
		return output.ToString();
	  }
	}
}
