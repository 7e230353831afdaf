// ExecutionRequest, a statement handed down the query pipeline with what the layers above it set on it
// (WrappedDataStatement implements it, and the slicers and resolvers read it): its query, the statement it
// wraps, its clauses by table (LIMIT and the like), from which the wrappers take the nearest ones set, and the
// result readers set on it by name (GetVariable, which a wrapper asks of the request it wraps).
namespace ODataProvider {
    internal interface ExecutionRequest {
        EvdeFen.Sql.SQLQuery GetQuery();

        EvdeFen.Sql.IDataStatement GetInnerStatement();

        KeyValueMap<object, KeyValueMap<string, object>> GetTableClauses();

        IResultReader GetVariable(string name);
    }
}
