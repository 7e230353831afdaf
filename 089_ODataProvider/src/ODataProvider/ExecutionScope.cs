// ExecutionScope, the engine's query executor as a data access of the connection's chain, which the sub-queries
// look for along the chain and the pushed joins and result builders run on: 087's IDataSession (ssl.cs; its
// implementer is 087's ExecModel, whose twin no part of 089 holds), under the names 089's callers give it:
// GetConnection (087's GetContext), CreateStatement/U (Compile: the request of a parsed statement; the third
// argument, null at every call, is not shown by any caller), Execute/x (ExecuteReader), G (CreateJoin: the rows
// of one table of a statement), GetSemiJoinAccess/Vk (GetAccess), RegisterStatement (Submit) and Vx
// (GetStatistics: its QueryOptions, 087's ExecSettings).
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial interface ExecutionScope : IDataAccess {
        IDataConnection2 GetConnection();

        ExecutionRequest CreateStatement(ExecutionRequest statement, SqlParser parser, object unsettled, ConditionVisitor visitor);

        IResultSet Execute(ExecutionRequest request, int behavior, bool evaluate);

        IRowSource G(SqlStatement statement, IQueryContext context, SqlTable table, JoinType joinType);

        IDataAccess GetSemiJoinAccess();

        void RegisterStatement(ExecutionRequest request);

        QueryOptions Vx();
    }

    internal static class ExecutionScopeNames {
        public static ExecutionRequest U(this ExecutionScope scope, ExecutionRequest statement, SqlParser parser, object unsettled, ConditionVisitor visitor) { return scope.CreateStatement(statement, parser, unsettled, visitor); }

        public static IResultSet x(this ExecutionScope scope, ExecutionRequest request, int behavior, bool evaluate) { return scope.Execute(request, behavior, evaluate); }

        public static IDataAccess Vk(this ExecutionScope scope) { return scope.GetSemiJoinAccess(); }
    }
}
