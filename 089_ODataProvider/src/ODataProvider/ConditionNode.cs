// ConditionNode, the base of the planner's condition nodes (CriteriaNode, a comparison; LogicalConditionNode, AND/OR), like
// 087's ConditionalJoin with the two bases under it that 089 holds no class of (087's BinaryNode and ExpressionBase; 089's
// QuerySource is 087's ExpressionNode): the SQL condition it stands for, attached (UT; WriteValue is 087's AddAttached), its
// two sides (N left, C right) with their list (GetChildren) and replacement (SetJoin, 087's ReplaceTerm), its value folded
// from the sides' values by the subclass (Combine from FindRow, 087's CombineNodes from ResolveResultType; Merge from GetRow,
// 087's CombineValues from ResolveTypeWith), constant when both present sides are (IsLeaf, 087's IsConstant, which the
// planner reads at the same places), and its column a boolean named by its alias. JoinedTableCondition, what the planner
// casts a condition to for its join (087's ISqlQueryDescriptor, which ConditionalJoin and NotConditionNode implement).
using EvdeFen.Sql;

namespace ODataProvider {
    internal interface JoinedTableCondition : IRowNode {
        SqlJoin GetJoin();
    }

    internal abstract partial class ConditionNode : QuerySource, JoinedTableCondition, IJoinNode {
        private SqlConditionNode condition;
        private IJoinNode left;
        private IJoinNode right;
        private ItemList2<IJoinNode> children;

        protected ConditionNode(string name, IRowNode owner, SqlConditionNode condition) : base(name, owner) {
            WriteValue(condition);
            this.condition = condition;
        }

        protected abstract IRowValue Combine(IRowValue left, IRowValue right);

        protected abstract IRowValue Merge(IRowValue left, IRowValue right);

        public abstract SqlJoin GetJoin();

        public SqlConditionNode UT() {
            return condition;
        }

        public IJoinNode N() {
            return left;
        }

        public IJoinNode C() {
            return right;
        }

        /// <summary>Either side that is the old node becomes the new one (both, when one node stands on both sides).</summary>
        public override void SetJoin(IJoinNode oldNode, IJoinNode newNode) {
            if (left == oldNode) {
                left = newNode;
                children = null;
            }
            if (right == oldNode) {
                right = newNode;
                children = null;
            }
        }

        /// <summary>The present sides, left first, kept until a side changes; null when neither is set.</summary>
        public override ItemList2<IJoinNode> GetChildren() {
            if (children == null && (left != null || right != null)) {
                children = new ItemList2<IJoinNode>();
                if (left != null) {
                    children.Add(left);
                }
                if (right != null) {
                    children.Add(right);
                }
            }
            return children;
        }

        public override bool IsLeaf() {
            return (left == null || left.IsLeaf()) && (right == null || right.IsLeaf());
        }

        public override void Bind(IQueryContext context) {
            if (left != null) {
                left.Bind(context);
            }
            if (right != null) {
                right.Bind(context);
            }
        }

        protected override IRowValue ResolveElement(IRowCollection rows) {
            return Combine(left.FindRow(rows), right.FindRow(rows));
        }

        public override IRowValue GetRow(IRowCollection rows) {
            return Merge(left.GetRow(rows), right.GetRow(rows));
        }

        public override string GetAlias2() {
            return null;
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

        protected override ColumnInfo FetchColumn(int index, int offset) {
            string alias = GetAlias2() ?? "";
            return new MetaInfo(index, "", "", alias, alias, GetText(), GetName2(), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }
    }
}
