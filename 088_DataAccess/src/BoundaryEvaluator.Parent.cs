namespace DataAccess
{
	/// <summary>
	/// The parent flags and the index a column node (QueryExpressionBase) reads from its source, asked of any node. 087's
	/// twin QueryNode reads them from its parent as ICondition's IsNested, IsOrdered (IsOrderedBy) and GetColumnIndex, in the
	/// same order as QueryExpressionBase's IsGrouped and IsOrdered; its ExpressionNode answers them as its first two flags
	/// (FormulaColumnBase2's IsConstant and IsCorrelated, the interface's IsConstant and XG) and its arity (GetColumnPosition,
	/// the interface's XH), its ExpressionGroup (ValueList) from its owner. A column node answers them with its own members.
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		// QueryNode.IsNested: GetParent().IsNested(), ExpressionNode's first flag.
		bool IsGrouped() => IsConstant();

		// QueryNode.IsOrdered: GetParent().IsOrdered(), ICondition's IsOrderedBy, ExpressionNode's second flag.
		bool IsOrdered() => XG();

		// ColumnNode2's copy: SetColumnIndex(((ICondition)other).GetColumnIndex()), the position SetPosition gave.
		int GetRowIndex() => XH();

		// The one flag each 088 family holds beyond 087's (FormulaColumnBase2's eighth, HasWindowSpec; ValueList's IsFinal, its
		// parent's XP; QueryExpressionBase's IsUnion, its source's, between 087's HasOuterJoin and IsOrdered places): XP.
		bool IsUnion() => XP();
	}

	/// <summary>
	/// ICondition.IsAggregate, which LogicalCondition.cs's comparison asks of its two sides (087's Critaria: GetLeft2().IsAggregate()) and
	/// QueryPlanner.cs of a comparison's operands: ExpressionNode's IsAggregate (false) is FormulaColumnBase2's IsStandalone (false,
	/// after the same MetaInfo maker), ExpressionGroup's (false) ValueList's IsVolatile, QueryNode's (its parent's; true for
	/// SubQueryNode2) QueryExpressionBase's IsRootSource (its source's; true for SubQueryStatement).
	/// </summary>
	internal partial interface CompositeNode
	{
		bool IsStandalone() => false;
	}

	internal abstract partial class QueryExpressionBase
	{
		bool CompositeNode.IsStandalone() => IsRootSource();
	}

	internal abstract partial class ValueList
	{
		bool CompositeNode.IsStandalone() => IsVolatile();

		// 087's ExpressionGroup asks its owner (its own IsGrouped is another flag, 087's IsTerminal).
		bool BoundaryEvaluator.IsGrouped() => GetParent() != null && GetParent().IsGrouped();

		bool BoundaryEvaluator.IsOrdered() => GetParent() != null && GetParent().IsOrdered();
	}
}

namespace DataAccess
{
	/// <summary>An IJoinCondition is also a BoundaryEvaluator: both its implementers (AliasedCondition, NotCondition) are, and
	/// SelectRewriter2 adds its extra sources (IJoinCondition) to the node list it builds of BoundaryEvaluators.</summary>
	internal partial interface IJoinCondition : BoundaryEvaluator
	{
	}
}
