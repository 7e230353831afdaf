// ExecutionRequest, a statement handed down the query pipeline with what the layers above it set on it
// (WrappedDataStatement implements it, and the slicers and resolvers read it): its query, the statement it
// wraps, its clauses by table (LIMIT and the like), from which the wrappers take the nearest ones set, and the
// result readers set on it by name (GetVariable, which a wrapper asks of the request it wraps). It is a statement
// (IDataStatement, as 087's IStatementContext is: the pushed joins hand it to a data access, read its parameters and
// pass-through flag, and take a query context's select list as one) and keeps the condition visitor of its
// sub-queries (SetScope, which the pushed joins call SetConditionVisitor; FindResult is GetVariable, one member each).
namespace ODataProvider {
    internal partial interface ExecutionRequest : EvdeFen.Sql.IDataStatement {
        EvdeFen.Sql.IDataStatement GetInnerStatement();

        KeyValueMap<object, KeyValueMap<string, object>> GetTableClauses();

        IResultReader GetVariable(string name);

        EvdeFen.Sql.SqlExpression GetLimit(EvdeFen.Sql.SqlTable target);

        void SetTable(EvdeFen.Sql.SqlTable value);

        void SetScope(ConditionVisitor visitor);
    }

    /// <summary>The short names the resolvers call them by, as their twin, 088's FormulaQuery, has them at the same places: Va
    /// the LIMIT set for a table (NestedQuerySlicer; 088's QuerySlicer reads GetExpression, the table's "LIMIT"), Vb the table
    /// attached before the result is made (TableAggregateResolver; 088's TableFunctionResolver calls SetTable).</summary>
    internal static class ExecutionRequestNames {
        public static EvdeFen.Sql.SqlExpression Va(this ExecutionRequest request, EvdeFen.Sql.SqlTable target) { return request.GetLimit(target); }

        public static void Vb(this ExecutionRequest request, EvdeFen.Sql.SqlTable value) { request.SetTable(value); }

        public static void SetConditionVisitor(this ExecutionRequest request, ConditionVisitor visitor) { request.SetScope(visitor); }

        public static IResultReader FindResult(this ExecutionRequest request, string name) { return request.GetVariable(name); }
    }
}
