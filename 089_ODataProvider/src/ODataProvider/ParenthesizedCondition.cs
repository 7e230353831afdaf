// ParenthesizedCondition, the planner's NOT node (EvdeFen.Sql.OperationPushdownImpl.cs negates the pushdown of its one
// operand), like 087's NotConditionNode with its base SourceWrapper: one inner node (its only child; SetJoin replaces it),
// constant when the inner one is, bound with it; its value three-valued NOT of the inner value (no value UNKNOWN, anything
// but TRUE gives TRUE, TRUE gives FALSE); its column the inner one's, its alias that of its join's table.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class ParenthesizedCondition : QuerySource, JoinedTableCondition, IJoinNode {
        private readonly SqlConditionNode condition;
        private readonly SqlJoin join;
        private IJoinNode inner;
        private ItemList2<IJoinNode> children;
        private IQueryContext context;

        public ParenthesizedCondition(SqlConditionNot condition, IRowNode owner, SqlJoin join) : base("NOT", owner) {
            WriteValue(condition);
            this.condition = condition;
            this.join = join;
        }

        public SqlJoin GetJoin() {
            return join;
        }

        public SqlConditionNode UT() {
            return condition;
        }

        public override void SetJoin(IJoinNode oldNode, IJoinNode newNode) {
            inner = newNode;
            children = null;
        }

        public override ItemList2<IJoinNode> GetChildren() {
            if (children == null && inner != null) {
                children = new ItemList2<IJoinNode>();
                children.Add(inner);
            }
            return children;
        }

        public override bool IsLeaf() {
            return inner.IsLeaf();
        }

        public override void Bind(IQueryContext context) {
            inner.Bind(context);
            this.context = context;
        }

        private IRowValue Not(IRowValue value) {
            if (value == null || value.IsNull()) {
                return TriState.UnknownValue;
            }
            return value.CompareTo(TriState.TrueValue, context) != 0 ? TriState.TrueValue : TriState.FalseValue;
        }

        protected override IRowValue ResolveElement(IRowCollection rows) {
            return Not(inner.FindRow(rows));
        }

        public override IRowValue GetRow(IRowCollection rows) {
            return Not(inner.GetRow(rows));
        }

        protected override ColumnInfo FetchColumn(int index, int offset) {
            return inner != null ? inner.GetColumnInfo(index, offset) : CreateColumnInfo(index);
        }

        public override string GetAlias2() {
            return join != null && join.GetTable() != null ? join.GetTable().GetAlias() : null;
        }

        public override IRowNode[] GetArray() {
            return new IRowNode[] { this };
        }

        public override int GetIndex() {
            return int.MaxValue;
        }

        public override int GetLevel() {
            return int.MaxValue;
        }
    }
}
