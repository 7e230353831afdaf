using System;

namespace ODataProvider
{
  /// <summary>
  /// Remembers the hashed XML document elements for xpath to xml output form
  /// conversion
  /// </summary>
	internal class ElementStack2
	{

	  /// <summary>
	  /// All of the XML nodes that are in the xpath. </summary>
	  private ItemList<ElementFrame> pathXmlNodeVec;
	  /// <summary>
	  /// Current index into the list of nodes
	  /// </summary>
	  private int currentIndex = -1;

	  /// <summary>
	  /// Passed to each frame to control new lines in its output. </summary>
	  private bool addEmptyElements = true;


	  /// <summary>
	  /// Default contructor.
	  /// </summary>
	  public ElementStack2()
	  {
		// currentIndex always equals the frame count minus one; -1 means empty.
		pathXmlNodeVec = new ItemList<ElementFrame>();
		currentIndex = -1;
	  }

	  /// <summary>
	  /// Query to see if the stack is empty.
	  /// </summary>
	  /// <returns> true if no element has been started. </returns>
	  public bool IsEmpty()
	  {
		return currentIndex < 0;
	  }

	  /// <summary>
	  /// Returns the current depth of the tree.
	  /// </summary>
	  /// <returns> int represents the current depth of the xml tree. </returns>
	  public int GetDepth()
	  {
		return currentIndex + 1;
	  }

	  /// <summary>
	  /// Starts an element at the current level.
	  /// </summary>
	  /// <param name="elementName"> the name of the element. </param>
	  public void Push(string elementName)
	  {
		pathXmlNodeVec.Add(new ElementFrame(elementName, addEmptyElements));
		currentIndex++;
	  }

	  /// <summary>
	  /// Ends an element at the current level.
	  /// </summary>
	  public void Pop()
	  {
		// The top frame is cleared before removal so its node tree is reset; Pop on an empty stack
		// is not guarded.
		pathXmlNodeVec.C(currentIndex).Clear();
        pathXmlNodeVec.H(currentIndex);
		currentIndex--;
	  }

	  /// <summary>
	  /// Queries the current frame for the empty flag. </summary>
	  /// <returns> true if the current frame holds no element. </returns>
	  public bool IsCurrentEmpty()
	  {
		// An empty stack reports false here, not true, so callers must test IsEmpty separately.
		if (currentIndex < 0)
		{
		  return false;
		}
		return pathXmlNodeVec.C(currentIndex).IsEmpty();
	  }

	  public bool Contains(string elementName)
	  {
		// The match is on exact frame names, from the bottom of the stack to the top.
		for (int i = 0;i <= currentIndex;i++)
		{
		  if (pathXmlNodeVec.C(i).GetName().Equals(elementName))
		  {
			return true;
		  }
		}
		return false;
	  }

	  public string GetCurrentName()
	  {
		return pathXmlNodeVec.C(currentIndex).GetName();
	  }

	  /// <summary>
	  /// Returns the XML written by the deepest level in the tree.
	  /// </summary>
	  public string GetCurrentValue()
	  {
		return pathXmlNodeVec.C(currentIndex).ToString();
	  }

	  /// <summary>
	  /// Adds an element at the given level.
	  /// </summary>
	  /// <param name="elementValue"> the name of the element. </param>
	  /// <param name="level"> the level to add the element at. </param>
	  public void AddElementAt(string elementValue, int level)
	  {
		pathXmlNodeVec.C(level).AddElement(elementValue);
	  }

	  /*
	   * Adds an element to all levels.
	   */
	  public void AddElementAll(string elementName)
	  {
		// Every open level receives the same element, so each ancestor frame holds a full copy of
		// the nested output.
		for (int i = 0;i <= currentIndex;i++)
		{
		  pathXmlNodeVec.C(i).AddElement(elementName);
		}
	  }

	  /// <summary>
	  /// Moves all of the levels in the tree up to the parent element.
	  /// </summary>
	  public void AscendAll()
	  {
		// Each frame moves up one node; a frame already at its top marks itself empty instead.
		for (int i = 0;i <= currentIndex;i++)
		{
		    pathXmlNodeVec.C(i).Ascend();
		}
	  }

	  /// <summary>
	  /// Adds the attribute name and value to all nodes
	  /// </summary>
	  public void AddAttributeAll(string elementName, string elementValue)
	  {
		for (int i = 0;i <= currentIndex;i++)
		{
		  pathXmlNodeVec.C(i).AddAttribute(elementName, elementValue);
		}
	  }

	  public void AddAttributeAt(string elementName, string elementValue, int level)
	  {
		pathXmlNodeVec.C(level).AddAttribute(elementName, elementValue);
	  }

	  public void SetTextAll(string elementValue)
	  {
		for (int i = 0;i <= currentIndex;i++)
		{
		  pathXmlNodeVec.C(i).SetText(elementValue);
		}
	  }
	}
}
