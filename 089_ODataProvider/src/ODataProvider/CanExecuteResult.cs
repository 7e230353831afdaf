// CanExecuteResult, what MetadataConnection answers when asked whether it runs a query: its ExecuteQuery
// serves any SELECT over the sys_* tables itself (filtering their rows by the criteria) and refuses every
// other statement, so a SELECT runs whole (Complete) and anything else not at all (None); the query runs as
// given.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class CanExecuteResult : IQueryEvaluationResult {
        private readonly SQLQuery query;
        private readonly ResultInfo info;

        public CanExecuteResult(SQLQuery query) {
            this.query = query;
            info = query != null && query.GetQuery() != null && query.GetQuery().GetSelect() != null ? ResultInfo.Complete : ResultInfo.None;
        }

        public ResultInfo GetResultInfo() { return info; }

        public SQLQuery GetExecutableQuery() { return info == ResultInfo.Complete ? query : null; }

        public SqlFunctions.ItemList<object> GetUnsupportedElements() { return new SqlFunctions.ItemList<object>(); }

        public SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> GetUnsupportedOperations() { return new SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>>(); }

        public SqlFunctions.TypedHashtable<object, object> GetExecutionTips() { return new SqlFunctions.TypedHashtable<object, object>(); }
    }
}
