/*
 * Statement resolver that puts a table, stored by subclasses through SetTable, on the compiled
 * context before creating the executor.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class TableStatementResolver : StatementResolver
	{
		private SqlTable table;

		protected TableStatementResolver(IDataStatement statement, IFunctionResolver resolver) : base(statement, resolver)
		{
		}

		protected override QueryExecutor CreateExecution(IDataSession session, IStatementContext context, bool flag)
		{
			// Whatever table was stored last, possibly null, is set on the context.
			context.SetTable(this.table);
			return new QueryExecutor(session, context, flag);
		}

		protected void SetTable(SqlTable table)
		{
			this.table = table;
		}
	}
}
