/*
 * Schema node for a repeating loop, named "*". It takes its tag from its first segment or first
 * child, and renders itself as a "loop" document element carrying its name and occurrence bounds.
 */
namespace DataAccess {
  internal sealed class EdiLoopNode : SchemaNode
{
	public EdiLoopNode() : base()
	{
		Reset(3);
		SetName("*");
	}

	/// <summary>
	/// Returns "" when the loop has neither a segment at index 0 nor any child.
	/// </summary>
	public override string GetTag()
	{
		if (IsSegmentAt(0))
		{
			return GetSegmentNode(0).GetTag();
		}
		if (this.ChildCount() > 0)
		{
			return GetChild(0).GetTag();
		}
		return "";
	}

	public override string ToString()
	{
		return "{ " + GetTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
	}

	public override EdiDocumentNode ToDocument()
	{
		ObjectList3 attributes = new ObjectList3();
		attributes.Add(ElementFactory.h("name", GetName()));
		attributes.Add(ElementFactory.E("minOccurs", GetMinOccurs()));
		attributes.Add(ElementFactory.E("maxOccurs", GetMaxOccurs()));
		EdiDocumentNode node = ElementFactory.J("loop", attributes, "");
		AppendDocument(node);
		return node;
	}
}
}
