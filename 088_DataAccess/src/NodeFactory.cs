/*
 * Builds path nodes by kind code, each code matching the created class's own GetNodeKind value.
 */
namespace DataAccess
{
	internal sealed class NodeFactory : BaseCommand
	{
		public PathNode3 CreateNode(int i)
		{
			return this.CreateNodeOfType(i, null, "");
		}

		public PathNode3 CreateNodeWithValue(int i, string text)
		{
			return this.CreateNodeOfType(i, null, text);
		}

		public PathNode3 CreateNodeForContext(int i, EdiSegment k)
		{
			return this.CreateNodeOfType(i, k, "");
		}

		/// <summary>
		/// Only kinds 1, 3, 4 and 5 use the segment and only kind 2 uses the text; 0 gives a plain
		/// NodeList, 6 a RootNode, and any other code throws EdiException 1099.
		/// </summary>
		public PathNode3 CreateNodeOfType(int i, EdiSegment k, string text)
		{
			if (i == 0)
			{
				return new NodeList();
			}
			if (i == 1)
			{
				return new ElementNode(k);
			}
			if (i == 6)
			{
				return new RootNode();
			}
			if (i == 3)
			{
				return new InterchangeNode(k);
			}
			if (i == 4)
			{
				return new FunctionalGroupNode(k);
			}
			if (i == 5)
			{
				return new TransactionNode(k);
			}
			if (i == 2)
			{
				return new AttributeNode(text);
			}
			throw new EdiException(1099, "Invalid EDINode type.");
		}
	}
}
