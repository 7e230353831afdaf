/*
 * Builds, for one level of an element path, a tree of ElementNode objects from open, attribute and
 * close events, and detects when a label repeats so that the nodes involved switch to framed form.
 * Levels made by CreateChild share the parent's label-occurrence map, while
 * lastOccurrenceOfElement is kept per level. OpenElement descends and CloseElement climbs back,
 * copying text and attributes to every ancestor, so the calls must pair in document order.
 */
using System;
using System.Collections.Generic;

namespace ODataProvider
{
  /// <summary>
  /// Represents a node in an xml tree.
  /// </summary>
	internal partial class PathTree
	{
	  /// <summary>
	  /// List of element nodes since the path to the element might be
	  /// repeated.
	  /// </summary>
	  private ItemList<ElementNode> elementCollection;
	  /// <summary>
	  /// The current element at this level. </summary>
	  private ElementNode currentElement;
	  /// <summary>
	  /// Current element in the element collection
	  /// </summary>
	  private ElementNode currentElementInCollection;
	  /// <summary>
	  /// The name of the element. </summary>
	  private string elementName = "";
	  /// <summary>
	  /// A map of element names and their occurrence states, used for hashing different
	  /// repeats
	  /// </summary>
	  private KeyValueMap<string, int> elementNames_And_Occurrences = new KeyValueMap<string, int>();
	  /// <summary>
	  /// Per-level record of each label's state when it was last opened here. Comparing it with the
	  /// shared state decides whether an opening is a repeat.
	  /// </summary>
	  private KeyValueMap<string, int> lastOccurrenceOfElement = new KeyValueMap<string, int>();
	  private bool addEmptyElements = true;

	  private PathTree parent;
	  private ItemList<PathTree> children;

	  private PathTree(bool addEmptyElements, KeyValueMap<string, int> elementsHash)
	  {
		  this.addEmptyElements = addEmptyElements;

		// if an element hash is provided, the nodes are running in the same
		// parent document and should use the same label indexes,
	   if (elementsHash != null)
	   {
		  elementNames_And_Occurrences = elementsHash;
	   }
	  }

	  public PathTree GetParent()
	  {
		return parent;
	  }

	  public void SetParent(PathTree value)
	  {
		parent = value;
	  }


	  public bool HasChildren()
	  {
		return children != null;
	  }

	  public PathTree CreateChild(string label, string namespace_)
	  {
		// The child gets this level's map instance, so every level of the tree sees the same label
		// states.
		PathTree child = new PathTree(addEmptyElements, elementNames_And_Occurrences);
		child.currentElement = new ElementNode(label, namespace_);
		child.SetName(label);
		child.SetParent(this);
		if (this.children == null)
		{
		  children = new ItemList<PathTree>();
		}
		children.Add(child);
		return child;
	  }

	  public ItemList<PathTree> GetChildren()
	  {
		return children;
	  }

	  public string GetName()
	  {
		return this.elementName;
	  }

	  public void SetName(string value)
	  {
		this.elementName = value;
	  }


	  public KeyValueMap<string, int> GetDepthMap()
	  {
		return elementNames_And_Occurrences;
	  }

	  public int GetNodeCount()
	  {
		if (elementCollection != null)
		{
		  return elementCollection.y();
		}
		return 0;
	  }

	  public ElementNode GetRoot()
	  {
		return currentElement;
	  }

	  public ItemList<ElementNode> GetNodes()
	  {
		return elementCollection;
	  }

	  public ElementNode GetNode(int index)
	  {
		return ((ElementNode)elementCollection.C(index));
	  }

	  public void OpenElement(string label, string elementValue)
	  {
		int currentElementOccurrence = -1;
		if (elementNames_And_Occurrences.ContainsKey(label))
		{
		  currentElementOccurrence = elementNames_And_Occurrences.N(label);
		}
		else
		{
		  currentElementOccurrence = Unset;
		  elementNames_And_Occurrences.N(label, Unset);
		}

		// Repeat test: the label was already opened on this level and its shared state is not
		// above its last recorded state. For example, the first OpenElement("b") stores Unset (0)
		// in both maps, so a second one finds 0 <= 0 and takes this branch.
		if ((lastOccurrenceOfElement.ContainsKey(label)) && currentElementOccurrence <= lastOccurrenceOfElement.N(label))
		{
		  if (lastOccurrenceOfElement.N(label) == Unset)
		  {
			  // On the first repeat of a still-Unset label, the most recent existing node with
			  // that label, here and in the parent level's nodes, is converted to framed form. The
			  // label is marked Assigned only if that conversion succeeds.
			  if (setElementValue(elementCollection, label))
			  {
				PathTree parentNode = GetParent();
				if (parentNode != null)
				{
				  this.setElementValue(parentNode.GetNodes(), label);
				}
				currentElementOccurrence = Assigned;
				elementNames_And_Occurrences.N(label, Assigned);
				lastOccurrenceOfElement.N(label, Assigned);
			  }
		  }
		  else
		  {
			// Later repeats become Assigned when there is no open element, or when the open
			// element already has a child with this label.
			if (this.currentElementInCollection == null || this.currentElementInCollection.ContainsChild(label))
			{
			  currentElementOccurrence = Assigned;
			  elementNames_And_Occurrences.N(label, Assigned);
			  lastOccurrenceOfElement.N(label, Assigned);
			}
		  }
		}
		else
		{
		  lastOccurrenceOfElement.N(label, currentElementOccurrence);
		}

		// An open element whose label is still Unset is about to gain a child, so its label moves
		// to Shadowed in both maps.
		if (this.currentElementInCollection != null && lastOccurrenceOfElement.ContainsKey(this.currentElementInCollection.GetName()) && lastOccurrenceOfElement.N(this.currentElementInCollection.GetName()) == Unset)
		{
		  elementNames_And_Occurrences.N(this.currentElementInCollection.GetName(), Shadowed);
		  lastOccurrenceOfElement.N(this.currentElementInCollection.GetName(), Shadowed);
		}

		ElementNode newElement = new ElementNode(label, elementValue);

		// Assigned labels start framed, with elementValue as the frame's first element.
		if (currentElementOccurrence == Assigned)
		{
		  newElement.PushFrame(label, addEmptyElements);
		  newElement.AddFrameText(elementValue);
		}

		// With no open element, the new node starts a top-level entry in elementCollection and
		// becomes the open element.
		if (this.currentElementInCollection == null)
		{
		  if (elementCollection == null)
		  {
			elementCollection = new ItemList<ElementNode>();
		  }
		  elementCollection.Add(newElement);
		  currentElementInCollection = newElement;
		  return;
		}
		currentElementInCollection.AddChild(newElement);
		newElement.SetParent(currentElementInCollection);

		// A node is framed the first time it gets a child. Its own value goes into the frame, and
		// its attributes are taken as arrays, cleared and re-added, because AddAttribute while
		// frameCounter is 1 writes into both the frame and the lists.
		if (!currentElementInCollection.IsFramed())
		{
		  currentElementInCollection.PushFrame(currentElementInCollection.GetName(), addEmptyElements);
		  currentElementInCollection.AddFrameText(currentElementInCollection.GetValue());
		  if (currentElementInCollection.HasAttributes())
		  {
			string[] attributeNames = (string[])currentElementInCollection.GetAttributeNames().H().Clone();
			string[] attribValues = (string[])currentElementInCollection.GetAttributeValues().H().Clone();
			currentElementInCollection.ClearAttributes();
			for (int i = 0;i < attributeNames.Length;i++)
			{
			  currentElementInCollection.AddAttribute(attributeNames[i], attribValues[i]);
			}
		  }
		}
		currentElementInCollection.AddFrameText(elementValue);
		// Every ancestor gets the same element, so all framed ancestors' frames descend together.
		// Each ancestor was framed when it first gained a child, so AddFrameText has a frame to
		// use.
		for (ElementNode prevEle = currentElementInCollection.GetParent();prevEle != null;prevEle = prevEle.GetParent())
		{
		  prevEle.AddFrameText(elementValue);
		}
		currentElementInCollection = newElement;
	  }

	  /// <summary>
	  /// Adds an attribute to the current element and its parents.
	  /// </summary>
	  /// <param name="attribName"> the attribute name. </param>
	  /// <param name="attribValue"> the attribute value. </param>
	  public void AddAttribute(string attribName, string attribValue)
	  {
		if (currentElementInCollection == null)
		{
		  // no xml element was established yet, use the node's own element
		  if (currentElement != null)
		  {
			currentElement.AddAttribute(attribName, attribValue);
		  }
		}
		else
		{
		  currentElementInCollection.AddAttribute(attribName, attribValue);
		  for (ElementNode prevEle = currentElementInCollection.GetParent();prevEle != null;prevEle = prevEle.GetParent())
		  {
			prevEle.AddAttribute(attribName, attribValue);
		  }
		}
	  }

	  public void CloseElement(string label, string elementValue)
	  {
		if (currentElementInCollection == null)
		{
		  return;
		}
		// Text goes to the closing node and to each ancestor. Only the ancestors PopFrame, moving
		// their frame cursors back up, and the open element becomes the parent, which is null when
		// a top-level node closes.
		currentElementInCollection.AddText(elementValue);
		for (ElementNode prevEle = currentElementInCollection.GetParent();prevEle != null;prevEle = prevEle.GetParent())
		{
		  prevEle.AddText(elementValue);
		  prevEle.PopFrame();
		}
		currentElementInCollection = currentElementInCollection.GetParent();
	  }

	  /// <summary>
	  /// Clears this level and all child levels but keeps the shared occurrence map, so label
	  /// states carry into the next pass. ResetAll also clears that map, which affects every level
	  /// sharing it.
	  /// </summary>
	  public void Reset()
	  {
		parent = null;
		lastOccurrenceOfElement.Clear();
		this.currentElementInCollection = null;
		if (children != null)
		{
		  foreach (object child in children)
		  {
			((PathTree)child).Reset();
		  }
		  children.Clear();
		  children = null;
		}
		if (elementCollection != null)
		{
		  foreach (object element in elementCollection)
		  {
			((ElementNode)element).Reset();
		  }
		  elementCollection.Clear();
		  elementCollection = null;
		}
	  }

	  public void ResetAll()
	  {
		Reset();
		elementNames_And_Occurrences.Clear();
	  }

	  /// <summary>
	  /// Searches v from last to first. An exact label match is framed in place, keeping its text
	  /// and attributes, and its frame is ascended to its root. A node whose name is a prefix of
	  /// label redirects the search into its children and returns that result. The method returns
	  /// false when v is null or nothing matches.
	  /// </summary>
	  private bool setElementValue(ItemList<ElementNode> v, string label)
	  {
		  if (v == null)
		  {
			return false;
		  }

		for (int i = v.y() - 1; i >= 0; i--)
		{
		  ElementNode pathElementHashValue = (ElementNode) v.C(i);
		  if (pathElementHashValue.GetName().Equals(label))
		  {
			string origValue = pathElementHashValue.GetText();
			pathElementHashValue.PushFrame(label, addEmptyElements);
			pathElementHashValue.AddFrameText(pathElementHashValue.GetValue());
			pathElementHashValue.AddText(origValue);
			if (pathElementHashValue.HasAttributes())
			{
			  string[] attributeNames = (string[])pathElementHashValue.GetAttributeNames().H().Clone();
			  string[] attribValues = (string[])pathElementHashValue.GetAttributeValues().H().Clone();
			  pathElementHashValue.ClearAttributes();
			  for (int j = 0;j < attributeNames.Length;j++)
			  {
				pathElementHashValue.AddAttribute(attributeNames[j], attribValues[j]);
			  }
			}
			pathElementHashValue.PopFrame();
			return true;
		  }
		  else if (label.StartsWith(pathElementHashValue.GetName()))
		  {
			return this.setElementValue(pathElementHashValue.GetChildren(), label);
		  }
		}
		return false;
	  }

	  /// <summary>
	  /// These are the label states kept in the occurrence maps. Assigned makes OpenElement frame
	  /// the new node at once, and Shadowed marks a label whose element gained a child while still
	  /// Unset.
	  /// </summary>
	  public static readonly int Unset = 0;
	  public static readonly int Shadowed = 1;
	  public static readonly int Assigned = 2;
	}


}
