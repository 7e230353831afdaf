/*
 * Kind-1 path node wrapping a segment: its name comes from segment.w(), its text from segment.C(),
 * and the segment serves as both document and context node.
 */
namespace DataAccess
{
	internal sealed class ElementNode : PathNode3
	{
		private EdiSegment segment;

		public ElementNode(EdiSegment d)
		{
			this.segment = d;
		}

		public override string GetNodeName()
		{
			return this.segment.w();
		}

		public override string GetNodeText()
		{
			return this.segment.C();
		}

		public override int GetNodeKind()
		{
			return 1;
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
