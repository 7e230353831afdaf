// Roles of the join executor's row nodes and values (callers: JoinExecutorBase, SqlQueryRewriter,
// RowValueLiteral; no part holds them and no twin names them), only the members called: IBindableStep, a node bound
// to its group's row and absolute column before it is evaluated (r), OM whether that binding is an aggregate's (the
// executor's aggregate-binding count), and kept whole when the rewriter flattens children; IJoinMarker, a node whose
// value tells the join's state; IRowFlag, a value that stands for unknown (RowValueLiteral).
namespace ODataProvider {
    internal interface IBindableStep : IRowNode {
        void r(TrackedRow value, int column, bool fixedColumns);

        bool OM();
    }

    internal interface IJoinMarker : IRowNode {
    }

    internal interface IRowFlag : IRowValue {
    }
}
