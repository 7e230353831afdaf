/*
 * Kind-2 path node named by its constructor argument, with empty text; its context segment comes
 * from its first child, which the cast requires to be an ElementNode.
 */
namespace DataAccess
{
	internal sealed class AttributeNode : NodeList
	{
		public string attributeName = "";

		public AttributeNode(string d)
		{
			this.attributeName = d;
		}

		public override string GetNodeName()
		{
			return this.attributeName;
		}

		public override string GetNodeText()
		{
			return "";
		}

		public override int GetNodeKind()
		{
			return 2;
		}

		public override EdiSegment GetContextNode()
		{
			ElementNode element = (ElementNode)this.GetFirstChild();
			if (element == null)
			{
				return null;
			}
			return element.GetDocumentNode();
		}
	}
}
