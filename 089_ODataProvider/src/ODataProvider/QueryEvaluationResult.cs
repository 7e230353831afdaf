using EvdeFen.Sql;
using SqlFunctions;

namespace ODataProvider {
    /// <summary>
    /// What SqlQueryEvaluator finds of a query (the engine's IQueryEvaluationResult):
    /// whether the service runs it whole (Complete), in part (Partial) or not at all (None). B only
    /// lowers the outcome (Complete, then Partial, then None); A keeps the parts the service does not
    /// support, u the properties the evaluation found and N the unsupported parts by rank (QueryExecutorBase records
    /// them; SqlQueryEvaluator records none, so they are empty for it). No evaluation gives an executable query (null).
    /// </summary>
    internal sealed class QueryEvaluationResult : IQueryEvaluationResult {
        private ResultInfo info;
        private readonly SqlFunctions.ItemList<object> unsupported = new SqlFunctions.ItemList<object>();
        private readonly TypedHashtable<object, object> tips = new TypedHashtable<object, object>();
        private readonly TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> operations = new TypedHashtable<OperationRank, SqlFunctions.ItemList<object>>();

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

        public void N(KeyValueMap<OperationRank, ItemList2<object>> byRank) {
            if (byRank == null) return;
            foreach (System.Collections.Generic.KeyValuePair<OperationRank, ItemList2<object>> entry in byRank) {
                SqlFunctions.ItemList<object> list = new SqlFunctions.ItemList<object>();
                if (entry.Value != null) {
                    foreach (object o in entry.Value) list.Add(o);
                }
                operations[entry.Key] = list;
            }
        }

        public ResultInfo GetResultInfo() { return info; }

        public SQLQuery GetExecutableQuery() { return null; }

        public SqlFunctions.ItemList<object> GetUnsupportedElements() { return unsupported; }

        public TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> GetUnsupportedOperations() { return operations; }

        public TypedHashtable<object, object> GetExecutionTips() { return tips; }
    }
}
