namespace DataAccess
{
	internal partial class CodeEmitter
	{
		/// <summary>The start tag of a script element as a comment (the keywords' HandleCommand; 090's CodeBuilderBase.WriteSourceComment, 087's WriteCommentRef).</summary>
		public CodeEmitter g(ParseNode node)
		{
			return q(node.jvf.l(node.TagStart, node.TagEnd));
		}
	}
}
