namespace DataAccess
{
	/// <summary>
	/// A node's cached value and its reset, which LogicalCondition.cs and QueryPlanner.cs ask of any node, and two more of the column nodes'
	/// parent flags. 087's twin (ICondition.maps.cs) reads the cached value of its three families as ExpressionNode's
	/// GetResultType, QueryNode's GetDefaultValue and ExpressionGroup's GetNullValue, the members that stand at the same
	/// places here: FormulaColumnBase2's GetCachedValue, QueryExpressionBase's GetNullValue and ValueList's GetNull (both
	/// null). The reset is FormulaColumnBase2's ResetState, empty in the base and only the conditions pass it on to their
	/// children (087 has it on ExpressionNode only), so a column or a list has nothing to reset.
	/// QueryExpressionBase's parent flags run in the order of 087's QueryNode (IsAggregate, HasCorrelation, IsNested, ...,
	/// IsJoined, HasOuterJoin, IsOrdered, ..., HasWhere), whose first two are the pairs that SelectBinder settles above
	/// (IsRootSource, IsOuterJoinSource); its fifth and last are 087's IsJoined and HasWhere, the GROUP BY and the inside
	/// of an aggregate (in 087's short-name pieces), here Xm and XN.
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		IRowItem GetCachedValue();

		void ResetState() { }

		bool IsDistinctSource() => Xm();

		bool IsLimited() => XN();
	}

	internal abstract partial class ValueList
	{
		IRowItem BoundaryEvaluator.GetCachedValue() => GetNull();
	}

	internal abstract partial class QueryExpressionBase
	{
		IRowItem BoundaryEvaluator.GetCachedValue() => GetNullValue();
	}
}
