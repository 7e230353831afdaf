namespace ODataProvider
{
  /// <summary>
  /// A node of an element path that records the element's text, attributes
  /// and chained child elements, and writes them out as XML frames when the
  /// element repeats.
  /// </summary>

	internal class ElementNode
	{
	  private string elementLabel = "";
	  private string elementNamespaceURI = "";
	  /// <summary>
	  /// attribute names and values, created on the first attribute </summary>
	  private ItemList2<string> elementAttribNamesVec;
	  private ItemList2<string> elementAttribValuesVec;
	  private ItemList<ElementFrame> elementLabelNodeTraceVec;
	  private ElementNode prev;
	  private ItemList<ElementNode> chainedElements;
	  private KeyValueMap<string, int> chainedElementsMap;
	  internal int frameCounter;


	  public ElementNode(string label, string namespace_) : this(label, namespace_, null)
	  {
	  }

	  /// <summary>
	  /// Despite its name, this list holds the element's text values; the constructor's attrib
	  /// argument is added as the first text.
	  /// </summary>
	  private ItemList2<string> elementAttribNameCollection = new ItemList2<string>();
	  private int elementLabelNodeTraceVecIndex = -1;

	  public ElementNode(string label, string namespace_, string attrib)
	  {
		elementLabel = label;
		elementNamespaceURI = namespace_;
		if (attrib != null)
		{
		  elementAttribNameCollection.Add(attrib);
		}
	  }

	  public string GetName()
	  {
		return elementLabel;
	  }

	  public string GetValue()
	  {
		// Returns the second constructor argument, which PathTree uses as the element value.
		return elementNamespaceURI;
	  }

	  public ItemList2<string> GetTextItems()
	  {
		return elementAttribNameCollection;
	  }

	  public void AddText(string value)
	  {
		// Once framed, text goes to the current frame; it is kept in the list only after exactly
		// one frame element, otherwise the list is cleared so repeats do not pile up.
		if (elementLabelNodeTraceVecIndex >= 0)
		{
		  elementLabelNodeTraceVec.C(elementLabelNodeTraceVecIndex).SetText(value);
		  if (frameCounter == 1)
		  {
			elementAttribNameCollection.Add(value);
		  }
		  else
		  {
			ClearText();
		  }
		}
		else
		{
		   elementAttribNameCollection.Add(value);
		}
	  }

	  /// <summary>
	  /// clears out the value in the last index node to account for the fact that
	  /// the index is repeated, ie: <a><b>hello</b><b>you</b></a> XPaths would be
	  /// /a[0]/b[0] and /a[0]/b[1].  When a second /a/b[1] is encountered, the
	  /// previous node /a/b[1]'s value has to be cleared.
	  /// </summary>
	  public void ClearText()
	  {
		elementAttribNameCollection.Clear();
	  }

	  /// <summary>
	  /// Returns the value that has been set into this node.
	  /// </summary>
	  /// <returns> the element's value that has been set. </returns>
	  public string GetText()
	  {
		if (elementLabelNodeTraceVecIndex >= 0)
		{
		  // A framed node reports the first frame's XML, not the plain text list.
		  return elementLabelNodeTraceVec.C(0).ToString();
		}
		else
		{
		  // VI(0) is the first text recorded.
		  return elementAttribNameCollection.VI(0);
		}
	  }

	  /// <summary>
	  /// Queries the existence of element attributes.
	  /// </summary>
	  /// <returns> true if element attributes exist. </returns>
	  public bool HasAttributes()
	  {
		// The lists are created on the first AddAttribute and set to null by ClearAttributes, so
		// null means none.
		return elementAttribNamesVec != null;
	  }

	  /// <summary>
	  /// Returns the attribute names.
	  /// </summary>
	  /// <returns> an array list of strings. </returns>
	  public ItemList2<string> GetAttributeNames()
	  {
		return elementAttribNamesVec;
	  }

	  /// <summary>
	  /// Returns the attribute values
	  /// </summary>
	  /// <returns> an array list of strings </returns>
	  public ItemList2<string> GetAttributeValues()
	  {
		return elementAttribValuesVec;
	  }

	  /// <summary>
	  /// Adds an attrib name and value to the element.
	  /// </summary>
	  /// <param name="attribName"> the attribute name. </param>
	  /// <param name="attribValue"> the attribute value. </param>
	  public void AddAttribute(string attribName, string attribValue)
	  {
		if (elementAttribNamesVec == null)
		{
		  elementAttribNamesVec = new ItemList2<string>();
		}
		if (elementAttribValuesVec == null)
		{
		  elementAttribValuesVec = new ItemList2<string>();
		}

		if (elementLabelNodeTraceVecIndex >= 0)
		{
		  elementLabelNodeTraceVec.C(elementLabelNodeTraceVecIndex).AddAttribute(attribName, attribValue);
		  // Framed attributes always go into the frame; the lists also get them only when the
		  // frame holds exactly one element.
		  if (frameCounter == 1)
		  {
			elementAttribNamesVec.Add(attribName);
			elementAttribValuesVec.Add(attribValue);
		  }
		}
		else
		{
			elementAttribNamesVec.Add(attribName);
			elementAttribValuesVec.Add(attribValue);
		}
	  }

	  public void ClearAttributes()
	  {
		if (elementAttribNamesVec != null)
		{
		  elementAttribNamesVec.Clear();
		}
		if (elementAttribValuesVec != null)
		{
		  elementAttribValuesVec.Clear();
		}
		elementAttribNamesVec = null;
		elementAttribValuesVec = null;
	  }

	  public ElementNode GetParent()
	  {
		return prev;
	  }

	  public void SetParent(ElementNode value)
	  {
		this.prev = value;
	  }


	  public bool HasChildren()
	  {
		return chainedElements != null;
	  }

	  public ItemList<ElementNode> GetChildren()
	  {
		return chainedElements;
	  }

	  public void AddChild(ElementNode next)
	  {
		if (chainedElements == null)
		{
		  chainedElements = new ItemList<ElementNode>();
		  chainedElementsMap = new KeyValueMap<string, int>();
		}
		chainedElements.Add(next);
		// The map only records names for ContainsChild; the 0 value is never read here.
		chainedElementsMap.N(next.GetName(), 0);
	  }

	  public bool ContainsChild(string label)
	  {
		if (chainedElementsMap == null)
		{
		  return false;
		}
		return chainedElementsMap.ContainsKey(label);
	  }

	  public bool IsFramed()
	  {
		return elementLabelNodeTraceVecIndex >= 0;
	  }

	  public void PushFrame(string label, bool addEmptyElements)
	  {
		if (elementLabelNodeTraceVec == null)
		{
		  elementLabelNodeTraceVec = new ItemList<ElementFrame>();
		}
		elementLabelNodeTraceVec.Add(new ElementFrame(label, addEmptyElements));
		elementLabelNodeTraceVecIndex++;
		// Each new frame restarts the counter that AddText and AddAttribute test.
		frameCounter = 0;
	  }

	  public void AddFrameText(string element)
	  {
		elementLabelNodeTraceVec.C(elementLabelNodeTraceVecIndex).AddElement(element);
		frameCounter++;
	  }

	  public void PopFrame()
	  {
		elementLabelNodeTraceVec.C(elementLabelNodeTraceVecIndex).Ascend();
	  }

	  public void Reset()
	  {
		elementLabel = "";
		elementNamespaceURI = "";

		elementAttribNameCollection.Clear(); // empty text list

		if (elementLabelNodeTraceVec != null)
		{
		  elementLabelNodeTraceVec.Clear();
		}
		elementLabelNodeTraceVec = null;
		elementLabelNodeTraceVecIndex = -1;
		prev = null;

		if (chainedElements != null)
		{
		  // The map and the children are reset, and then the chainedElements list is released.
		  chainedElementsMap.Clear();
		  chainedElementsMap = null;
		  foreach (object thisRec in chainedElements)
		  {
			((ElementNode)thisRec).Reset();
		  }
		  chainedElements = null;
		}
	  }
	}


}
