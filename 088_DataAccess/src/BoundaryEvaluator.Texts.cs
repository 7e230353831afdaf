namespace DataAccess
{
	/// <summary>
	/// A node's texts, which LogicalCondition.cs (the "expression->alias" key of its node cache) and FormulaColumnWrapper.cs (a column copied
	/// through ColumnProvider, a node's name compared) ask of any node. 087's twin key is GetColumnAlias + "->" +
	/// GetDisplayName (Critaria.cs's ColumnNodeCache), its GetColumnAlias being the qualifier Xy (the join table's alias of a
	/// condition, the table alias of a column) and its display name the node's alias (XK: FormulaColumnBase2's GetAlias2, a
	/// column's alias); the name it compares in IsEquivalent is the node's name Xs (QueryExpressionBase's GetName2).
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		string GetExpressionText() => Xy();

		string GetTableAlias() => Xy();

		string GetColumnAlias() => XK();

		string GetName2() => Xs();
	}
}
