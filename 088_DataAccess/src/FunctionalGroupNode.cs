/*
 * Kind-4 path node for a segment, always named FG with the segment's C() as text; the segment is
 * both its document and context node.
 */
namespace DataAccess
{
	internal sealed class FunctionalGroupNode : NodeList
	{
		private EdiSegment segment;

		public FunctionalGroupNode(EdiSegment d)
		{
			this.segment = d;
		}

		public override string GetNodeName()
		{
			return "FG";
		}

		public override string GetNodeText()
		{
			return this.segment.C();
		}

		public override int GetNodeKind()
		{
			return 4;
		}

		public override EdiSegment GetDocumentNode()
		{
			return this.segment;
		}

		public override EdiSegment GetContextNode()
		{
			return this.segment;
		}
	}
}
