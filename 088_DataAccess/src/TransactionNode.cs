/*
 * Kind-5 path node for a segment, always named TX with the segment's C() as text; the segment is
 * both its document and context node.
 */
namespace DataAccess
{
	internal sealed class TransactionNode : NodeList
	{
		private EdiSegment segment;

		public TransactionNode(EdiSegment d)
		{
			this.segment = d;
		}

		public override string GetNodeName()
		{
			return "TX";
		}

		public override string GetNodeText()
		{
			return this.segment.C();
		}

		public override int GetNodeKind()
		{
			return 5;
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
