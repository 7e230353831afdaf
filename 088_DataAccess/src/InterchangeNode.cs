/*
 * Kind-3 path node for a segment, always named IX with the segment's C() as text; the segment is
 * both its document and context node.
 */
namespace DataAccess
{
	internal sealed class InterchangeNode : NodeList
	{
		private EdiSegment segment;

		public InterchangeNode(EdiSegment d)
		{
			this.segment = d;
		}

		public override string GetNodeName()
		{
			return "IX";
		}

		public override string GetNodeText()
		{
			return this.segment.C();
		}

		public override int GetNodeKind()
		{
			return 3;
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
