namespace DataAccess
{
	internal partial interface JoinExecutionContext
	{
		void SetSelectColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> a);
		// SelectRewriter2.SetSelectColumns, as 087's SqlFunctions.RewritersAndRowBuffers.cs hands a snapshot's columns to its planner's SetColumns at CursorResultSet's place
		void AddColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> a) => SetSelectColumns(a);
		// The limit, which SelectBinder.ApplyLimitOffset hands to SetNestingLevel (087's SelectPlanner: SetDepth)
		void SetLimit(int a) => SetNestingLevel(a);
		// The offset, which SelectBinder.ApplyLimitOffset hands to SetColumnOffset (087's SelectPlanner: Skip)
		void SetOffset(int a) => SetColumnOffset(a);
	}
}
