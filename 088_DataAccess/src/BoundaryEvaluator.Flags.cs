namespace DataAccess
{
	/// <summary>
	/// The place flags that SelectBinder and the column nodes (FormulaColumnWrapper.cs) ask of any node, as the flags that
	/// the node families already answer: what each family sets itself shows the meaning. The conditions (LogicalCondition,
	/// ComparisonCondition, NotCondition) answer the first flag true and the aggregate's node FunctionColumn false, and
	/// SelectBinder builds them for WHERE, ON and HAVING: a node in a condition. SelectBinder hands them its isHaving as their
	/// correlated flag (XG), and the subqueries the same isHaving as their isOuterJoinSource. FunctionColumn, made only for
	/// a non-windowed aggregate, answers XN (IsDeterministic) true, as DistinctColumn reads it of its aggregate parent; 087's
	/// SelectPlanner asks the flag that its map pairs with XN at the same nesting and GROUP BY checks.
	/// </summary>
	internal partial interface BoundaryEvaluator
	{
		bool IsInCriteria() => IsConstant();

		bool IsInHaving() => XG();

		bool IsAggregate() => XN();

		// FormulaColumnWrapper's HasMultipleActive counts the nodes that are not root sources where SelectBinder then takes
		// the first node not in a condition (087's twin: HasMultipleSources and the same test on both).
		bool IsRootSource() => IsConstant();

		// The subqueries' own flag is SelectBinder's isHaving (above); their parent's is the same one.
		bool IsOuterJoinSource() => XG();
	}
}
