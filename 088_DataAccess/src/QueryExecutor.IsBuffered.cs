namespace DataAccess
{
	internal abstract partial class QueryExecutor
	{
		// 087's SqlStatementExecutor.IsBuffered, the flag at StatementCaching's place, read where InsertCommand drops its staging table.
		protected internal bool ive { get { return StatementCaching; } set { StatementCaching = value; } }

		// 087's SqlStatementExecutor.IsLocked, the flag at ResultCaching's place, under which InsertCommand checks for a view.
		protected internal bool ivf { get { return ResultCaching; } set { ResultCaching = value; } }
	}
}
