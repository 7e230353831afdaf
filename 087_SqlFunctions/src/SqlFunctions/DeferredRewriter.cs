/*
 * A resolver whose query is whatever the QueryStatementBuilder given to the constructor returns
 * from GetQuery2. Its execution is deferred exactly when that builder's IsEnabled() is true.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	sealed class DeferredRewriter : TableStatementResolver {

		private QueryStatementBuilder builder;

		public DeferredRewriter(QueryStatementBuilder sD, IDataStatement rtst, IFunctionResolver res) : base(rtst, res) {
			this.builder = sD;
		}

		protected override SqlQueryStatement BuildQuery(IDataStatement rtst) {
			return builder.GetQuery2();
		}

		protected override QueryExecutor CreateExecution(IDataSession session, IStatementContext context, bool deferred) {
			return base.CreateExecution(session, context, builder.IsEnabled());
		}
	}
}
