namespace DataAccess
{
	// Row items by their implementers: every class of the first commit that implements CompositeNode (ValueList,
	// AliasedCondition, NotCondition, OrderByClause, FunctionColumn, ExpressionColumnBase, AliasedColumn), IValueSink
	// (ValueList) or BoundarySpec (AliasedColumn) is an IRowItem, and ValueList/OrderByClause/SqlHelpers/RowSet2 hand
	// them where an IRowItem is taken, so each is one.
	internal partial interface CompositeNode : IRowItem
	{
	}

	internal partial interface IValueSink : IRowItem
	{
	}

	internal partial interface BoundarySpec : IRowItem
	{
	}
}
