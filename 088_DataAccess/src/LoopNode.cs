/*
 * Schema tree node of kind 2 whose tag is taken from its first child, and which renders itself and
 * all its children as a loop element.
 */
namespace DataAccess
{
    internal sealed class LoopNode : SchemaNode
    {
        public LoopNode()
        {
            // Reset sets kind 2, which SchemaNode and SegmentCursor treat as a loop.
            Reset(2);
        }

        public override string GetTag()
        {
            // A leading nested loop is followed recursively, so the tag is that of the first node
            // reached down the first-child path.
            if (IsLoopAt(0))
            {
                return GetLoop(0).GetTag();
            }
            if (ChildCount() > 0)
            {
                return GetChild(0).GetTag();
            }
            return "";
        }

        public override string ToString()
        {
            // E.g. tag N1 with min 0 and max 1 gives "{ N1[0,1] }".
            return "{ " + GetTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
        }

        public override EdiDocumentNode ToDocument()
        {
            ObjectList3 attrs = new ObjectList3();
            attrs.Add((object)ElementFactory.CreateAttribute("name", GetName()));
            attrs.Add((object)ElementFactory.CreateAttribute("minOccurs", GetMinOccurs()));
            attrs.Add((object)ElementFactory.CreateAttribute("maxOccurs", GetMaxOccurs()));
            EdiDocumentNode e = ElementFactory.CreateElement("loop", attrs, "");
            // Children are rendered recursively and appended in list order.
            AppendDocument(e);
            return e;
        }
    }
}
