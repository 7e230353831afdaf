using EvdeFen.Sql;
using SqlFunctions;

namespace ODataProvider {
    /// <summary>
    /// What SqlQueryEvaluator finds of a query (the engine's IQueryEvaluationResult, written from it):
    /// whether the service runs it whole (Complete), in part (Partial) or not at all (None). B only
    /// lowers the outcome (Complete, then Partial, then None); A keeps the parts the service does not
    /// support and u the properties the evaluation found. No evaluation gives an executable query or
    /// unsupported operations by rank, so those are null and empty.
    /// </summary>
    internal sealed class QueryEvaluationResult : IQueryEvaluationResult {
        private ResultInfo info;
        private readonly SqlFunctions.ItemList<object> unsupported = new SqlFunctions.ItemList<object>();
        private readonly TypedHashtable<object, object> tips = new TypedHashtable<object, object>();

        public QueryEvaluationResult(ResultInfo info) {
            this.info = info;
        }

        public void B(ResultInfo lower) {
            if (Rank(lower) > Rank(info)) {
                info = lower;
            }
        }

        private static int Rank(ResultInfo i) {
            return i == ResultInfo.None ? 2 : i == ResultInfo.Partial ? 1 : 0;
        }

        public void A(System.Collections.Generic.IEnumerable<object> nodes) {
            if (nodes != null) {
                foreach (object n in nodes) {
                    unsupported.Add(n);
                }
            }
        }

        public void u(System.Collections.Generic.IDictionary<object, object> properties) {
            if (properties != null) {
                foreach (System.Collections.Generic.KeyValuePair<object, object> p in properties) {
                    tips[p.Key] = p.Value;
                }
            }
        }

        public ResultInfo GetResultInfo() { return info; }

        public SQLQuery GetExecutableQuery() { return null; }

        public SqlFunctions.ItemList<object> GetUnsupportedElements() { return unsupported; }

        public TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> GetUnsupportedOperations() { return new TypedHashtable<OperationRank, SqlFunctions.ItemList<object>>(); }

        public TypedHashtable<object, object> GetExecutionTips() { return tips; }
    }
}
