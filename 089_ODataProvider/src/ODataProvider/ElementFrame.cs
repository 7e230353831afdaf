/*
 * Builds one XML fragment as a chain of XmlElement nodes with a cursor node. AddElement moves the
 * cursor down into a new child and Ascend moves it back up, so callers open and close elements in
 * document order. Attribute and text calls apply to the cursor node, and ToString writes the
 * subtree under the cursor.
 */
using System;

namespace ODataProvider
{
	/// <summary>
	/// Represents a collection of nodes that are contained in an xpath.
	/// </summary>
	internal sealed class ElementFrame
	{
	  private string elementName = "";
	  /// <summary>
	  /// The cursor is the most recently added node that has not yet been ascended from. It is null
	  /// before the first AddElement and after Clear.
	  /// </summary>
	  private XmlElement topLevelNode;
	  /// <summary>
	  /// Becomes false on the first AddElement, and true again when Ascend is called at the root or
	  /// when Reset runs.
	  /// </summary>
	  private bool empty = true;
	  private bool addEmptyElements = true;


	  public ElementFrame()
	  {
	  }

	  public ElementFrame(string elementName, bool addEmptyElements)
	  {
		this.elementName = elementName;
		this.addEmptyElements = addEmptyElements;
	  }

	  public string GetName()
	  {
		return elementName;
	  }

	  public bool IsEmpty()
	  {
		return empty;
	  }

	  public override string ToString()
	  {
		SqlStringBuilder ssb = new SqlStringBuilder();
		// addEmptyElements is passed as WriteTo's newline flag. At least one AddElement must come
		// first, since topLevelNode starts null.
		topLevelNode.WriteTo("", ssb, addEmptyElements);
		return ssb.ToString();
	  }

	  public void Reset()
	  {
		// Walks from the cursor up to the root, resetting each node on that path. Nodes off the
		// path are only dropped from their parents' child lists.
		for (XmlElement curNode = topLevelNode;curNode != null;curNode = curNode.GetParent())
		{
		  curNode.Reset();
		}
		this.empty = true;
	  }

	  public void Clear()
	  {
		if (topLevelNode != null)
		{
		  topLevelNode.Reset();
		}
		topLevelNode = null;
	  }

	  public void AddElement(string elementName)
	  {
		elementName = fixElementName(elementName);
		if (topLevelNode == null)
		{
		  topLevelNode = new XmlElement(elementName);
		  empty = false;
		}
		else
		{
		  XmlElement tmpXpathNode = new XmlElement(elementName);
		  tmpXpathNode.SetParent(topLevelNode);
		  topLevelNode.AddChild(tmpXpathNode);
		  topLevelNode = tmpXpathNode;
		}
	  }

	  public void Ascend()
	  {
		if (topLevelNode.GetParent() != null)
		{
		  topLevelNode = topLevelNode.GetParent();
		}
		else
		{
		  empty = true;
		}
	  }

	  public void AddAttribute(string elementName, string elementValue)
	  {
		elementName = fixElementName(elementName);
		if (topLevelNode != null)
		{
		  topLevelNode.AddAttribute(elementName, elementValue);
		}
	  }

	  public void SetText(string elementValue)
	  {
		if (topLevelNode != null)
		{
		  topLevelNode.SetText(elementValue);
		}
	  }

	  /*
	   * fixes an element name from a possible name space prefix added.
	   */
	  private string fixElementName(string origElementName)
	  {
		int index = origElementName.IndexOf(':');
		if (index == -1)
		{
		  return origElementName;
		}
		else
		{
		  return StringUtil2.d(origElementName, index + 1);
		}
	  }
	}


}
