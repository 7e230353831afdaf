namespace DataAccess
{
	/// <summary>
	/// A node's child replaced and its parent, under the names SelectBinder, LogicalCondition.cs and FormulaColumnWrapper.cs call on any node.
	/// Each family names the replacement otherwise: the expression nodes ReplaceArgument (FormulaColumnBase2's own), the item
	/// lists ReplaceChild (a null old node appends, as SelectBinder binds a list's items with ReplaceArgument(null, item)), the
	/// column nodes Attach (BoundColumn's and AddNode's "the parent is told which copy replaced the node"); the parent is
	/// GetParent's Xj, which the column nodes call GetSource.
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode);

		void Attach(CompositeNode original, CompositeNode copy) => ReplaceArgument(original, copy);

		BoundaryEvaluator GetSource() => Xj();
	}

	internal partial interface CompositeNode
	{
		// SelectBinder and ColumnExpression ask a node whether it is a pseudo column: the column nodes answer it
		// (QueryExpressionBase.IsPseudo); a node that is no column is none (087 asks it of its column nodes only).
		bool IsPseudo() => false;
	}

	internal abstract partial class ValueList
	{
		public void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode) { ReplaceChild(oldNode, newNode); }
	}

	internal abstract partial class QueryExpressionBase
	{
		void BoundaryEvaluator.ReplaceArgument(CompositeNode oldNode, CompositeNode newNode) { Attach(oldNode, newNode); }
	}
}

namespace DataAccess
{
	/// <summary>Every column node (QueryExpressionBase's family, AliasedColumn) is also a CompositeNode and an IRowItem, and the
	/// callers hand a BoundarySpec where those are taken (AddNode's and BoundColumn's Attach, BoundColumn's children, SelectBinder's
	/// column groups, CompareTo's and the predicates' values), so it is both.</summary>
	internal partial interface BoundarySpec : CompositeNode, IRowItem
	{
	}
}
