/*
 * Turns a data statement into a QueryExecutor: a subclass builds the query, the session compiles
 * it, and the subclass wraps the compiled context. It also finds aggregate functions behind
 * formula columns and decides which of them can be pushed to the server.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class StatementResolver
	{
		private IFunctionResolver resolver;

		private IDataStatement statement;

		protected StatementResolver(IDataStatement statement, IFunctionResolver resolver)
		{
			this.resolver = resolver;
			this.statement = statement;
		}

		protected abstract QueryExecutor CreateExecution(IDataSession session, IStatementContext context, bool flag);

		protected IFunction FindAggregate(SqlExpression expression)
		{
			// Only formula columns that resolve to an aggregate function return a function;
			// everything else gives null.
			if (!(expression is SqlFormulaColumn))
			{
				return null;
			}
			IFunction function = this.resolver.ResolveFunction((SqlFormulaColumn)expression);
			if (function == null || !function.IsAggregateFunction())
			{
				return null;
			}
			return function;
		}

		protected bool IsPushable(IFunction function)
		{
			// Pushable only when the function is non-null, server-side and not a CountMarker.
			return (function == null || !function.IsServerSideFunction() ? false : !(function is CountMarker));
		}

		public QueryExecutor Resolve(IDataSession session)
		{
			SqlQueryStatement sqlQueryStatement = this.BuildQuery(this.statement);
			// No query gives no executor.
			if (sqlQueryStatement == null)
			{
				return null;
			}
			IStatementContext context = session.Compile(this.statement, new SqlParser(sqlQueryStatement), null);
			return this.CreateExecution(session, context, true);
		}

		protected abstract SqlQueryStatement BuildQuery(IDataStatement statement);
	}
}
