// The two sides of a condition node set one by one, as ColumnResolver's planner builds a comparison or an AND/OR (087's
// BinaryNode.SetLeft/SetRight at the same place of its SelectPlanner): SetJoin(null, node) would put the node on both sides.
// The join context's members that the planner hands its results to, SqlQueryRewriter's (088's SelectRewriter2 and 087's
// QueryPlanner take them at the same places): the columns per table and whether the ordering is a step of its own
// (SetSourceEntries, 087's BindOptions), the limit and offset (SetDepth, SetMaxDepth; 087's SetDepth, Skip), the correlated
// columns of a CROSS APPLY sub-query (RegisterSubqueryContext, 087's Emit) and the nested joins' conditions (SetExtraNodes).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ConditionNode {
        public void SetLeft(IJoinNode node) {
            left = node;
            children = null;
        }

        public void SetRight(IJoinNode node) {
            right = node;
            children = null;
        }
    }

    internal partial interface JoinContext2 {
        void SetSourceEntries(FunctionMap<string, IRowBuffer> entries, bool includeSiblings);

        void SetDepth(int limit);

        void SetMaxDepth(int offset);

        void RegisterSubqueryContext(SqlQueryStatement statement, ConditionVisitor visitor);

        void SetExtraNodes(ItemList2<JoinedTableCondition> nodes);
    }
}
