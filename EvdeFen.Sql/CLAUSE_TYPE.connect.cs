namespace EvdeFen.Sql
{
	/// <summary>The clause of a query that a statement visitor is in (Connect driver, 087).</summary>
	public enum CLAUSE_TYPE
	{
		NONE,
		COLUMNS,
		TABLE,
		CRITERIA,
		GROUPBY,
		HAVING,
		ORDERBY
	}

	/// <summary>The same clauses, under the name that 087's modifiers import as Line.</summary>
	public static class CLAUSE_LINE
	{
		public const CLAUSE_TYPE NONE = CLAUSE_TYPE.NONE;
	}
}
