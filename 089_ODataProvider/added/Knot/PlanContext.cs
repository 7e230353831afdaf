// The column metadata cache of a pushdown analysis (PushdownAnalyzer makes one per statement over its connection and gives
// it out as GetResolverCache; the join planner of EvdeFen.Sql.OperationPushdownImpl.cs takes it), after its readable twin,
// 088's ColumnMetaCache, which StatementOperationAnalyzer makes at the same place (GetAdapter). Only the connection is
// kept: its column lookup (088's FindColumn) waits on the planner's files, out of the knot.
namespace ODataProvider {
    internal sealed class PlanContext {
        private readonly IDataConnection2 connection;

        public PlanContext(IDataConnection2 connection) {
            this.connection = connection;
        }
    }
}
