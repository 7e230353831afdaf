namespace DataAccess
{
	internal partial class PathTree
	{
		// The root of a tree (FlattenedXmlWriter's CurrentNode): the field defaults, text escaped and a path index map of its own,
		// which AddChild shares with every child.
		public PathTree() { }
	}
}
