namespace DataAccess
{
	/// <summary>
	/// QueryOptionsBase's flags under the names its callers read them by (GetJoinState()), paired with 089's readable twin
	/// QueryOptions (the same fields, setters and getters in the same order: forwardOnly/readOnly, distinct/updatable,
	/// rowLimit/maxDepth, alias/joinHint, memoryLimit/timeout (150000), enabled/cacheable (true, its own setter)), whose
	/// callers read the same places under their own short names.
	/// </summary>
	internal abstract partial class QueryOptionsBase
	{
		// LogicalCondition.cs's join criteria: 089's W (IsEnabled) and 087's m (the default-true flag) at the same place.
		public bool IsEnabled() => IsCacheable();

		// SelectRewriter2's native query passed through: 089's i (IsForwardOnly) and 087's O at the same place.
		public bool C() => IsReadOnly();

		// SelectRewriter2's "*" without repeated columns: 089's SqlQueryRewriter reads v (IsDistinct) as distinctColumns there.
		public bool nn() => IsUpdatable();

		// FormulaColumnWrapper's bounds: 089's K (GetMemoryLimit) and 087's GetPageSize, the 150000 limit.
		public int E() => GetTimeout();
	}
}
