/*
 * A query node for an ORDER BY, GROUP, OVER(ORDER BY) or OVER(PARTITION BY) clause. It keeps its
 * own copy of the order specs and a CompositeTerm that the first SetJoin creates. GetChildren,
 * Bind, GetRow, IsLeaf and GetArray all delegate to that term, so SetJoin has to run before any of
 * them. Bind turns each spec's direction and null placement into weights for the term. A map set
 * through SetSpecMap links join nodes to their order specs, which lets SetJoin move an entry to a
 * new node and RemoveSpec drop a spec.
 */
using System;
using ODataProvider;
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class OrderOrPartitionClause : QuerySource, IJoinNode, IRowNode, IValueSink, IRowValue {
        private CompositeTerm term;
        private bool partitioned;
        private SqlCollection<SqlOrderSpec> orderSpecs;
        private KeyValueMap<IRowNode, SqlOrderSpec> specMap;

        /// <summary>
        /// Without a parent, the label is "ORDER BY" when partitionBy is null and "GROUP"
        /// otherwise. With a parent, it is "OVER(ORDER BY)" or "OVER(PARTITION BY)". An empty but
        /// non-null partitionBy still picks the partition label, while partitioned stays false.
        /// </summary>
        public OrderOrPartitionClause(SqlCollection<SqlExpression> partitionBy, SqlCollection<SqlOrderSpec> orderBy, IRowNode parent) : base(parent == null ? partitionBy == null ? "ORDER BY" : "GROUP" : partitionBy == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)", parent) {
            partitioned = partitionBy != null && partitionBy.Size() > 0;
            // A null or empty orderBy leaves orderSpecs null, and that null is what IsExpanded
            // checks.
            if (orderBy != null && orderBy.Size() > 0) {
                orderSpecs = new SqlCollection<SqlOrderSpec>();
                foreach (SqlOrderSpec spec in orderBy) {
                    orderSpecs.Add(spec);
                }
            }
            // Order specs are written before the partition expressions.
            if (IsExpanded()) {
                foreach (SqlOrderSpec spec in orderSpecs) {
                    WriteValue(spec);
                }
            }
            if (partitioned) {
                foreach (SqlExpression expression in partitionBy) {
                    WriteValue(expression);
                }
            }
        }

        public SqlCollection<SqlOrderSpec> GetOrderSpecs() {
            return orderSpecs;
        }

        public override ItemList2<IJoinNode> GetChildren() {
            return term.GetChildren();
        }

        protected override ColumnInfo FetchColumn(int index, int level) {
            return term.GetColumnInfo(index, level);
        }

        protected override IRowValue ResolveElement(IRowCollection row) {
            return term.FindRow(row);
        }

        public override void SetJoin(IJoinNode oldNode, IJoinNode newNode) {
            if (term == null) {
                term = CompositeTerm.CreateTerm(partitioned, GetText(), (IRowNode) this, (int[]) null, (int[]) null);
            }
            term.SetJoin(oldNode, newNode);
            // Moves the spec recorded for the old node over to the new node.
            if (oldNode != null && specMap != null && specMap.ContainsKey(oldNode)) {
                SqlOrderSpec spec = specMap.N((IRowNode) oldNode);
                specMap.C(oldNode);
                specMap.N((IRowNode) newNode, spec);
            }
        }

        public override void Bind(IQueryContext context) {
            if (IsExpanded()) {
                // The null order is multiplied by the direction. ASC NULLS FIRST gives 1 and 1,
                // DESC NULLS FIRST gives -1 and -1, and DESC with nulls last gives -1 and 1. Any
                // order other than Desc counts as ascending.
                int[] directions = new int[orderSpecs.Size()];
                int[] nullOrders = new int[orderSpecs.Size()];
                int i = 0;
                foreach (SqlOrderSpec spec in orderSpecs) {
                    directions[i] = spec.GetOrder().Equals(SortOrder.Desc) ? -1 : 1;
                    nullOrders[i] = spec.IsNullsFirst() ? 1 : -1;
                    nullOrders[i] *= directions[i];
                    i++;
                }
                term.SetWeights(directions, nullOrders);
            }
            term.Bind(context);
        }

        public override IRowValue GetRow(IRowCollection row) {
            return term.EvaluateEach(row);
        }

        public override bool IsLeaf() {
            return term.IsLeaf();
        }

        public override bool IsSelected() {
            // A partitioned clause counts as selected even when it has no parent.
            return GetParent() != null && GetParent().IsSelected() || partitioned;
        }

        public override bool IsExpanded() {
            return orderSpecs != null;
        }

        public override bool HasChildren() {
            return GetParent() != null && GetParent().HasChildren() || term != null && term.HasChildren();
        }

        public override bool HasParent() {
            return GetParent() != null && GetParent().HasParent() || term != null && term.HasParent();
        }

        public override void SetState(RowSet rows) {
            if (term != null) {
                term.PrepareScope(rows);
            }
        }

        public override string GetName2() {
            return null;
        }

        public override string GetAlias2() {
            return null;
        }

        public override int GetIndex() {
            return int.MaxValue;
        }

        public override int GetLevel() {
            return int.MaxValue;
        }

        /// <summary>
        /// Moves to the front of the term the first item that is the given node or one of its
        /// ancestors. The loop stops before the topmost ancestor, the one with no parent, so that
        /// ancestor is never matched.
        /// </summary>
        internal void MoveToFront(IJoinNode node) {
            if (term == null) {
                return;
            }
            for (int i = 0; i < term.Ux(); i++) {
                IRowValue item = term.VI(i);
                for (IRowNode ancestor = node; ancestor.GetParent() != null; ancestor = ancestor.GetParent()) {
                    if (item == ancestor) {
                        IRowValue moved = term.VI(i);
                        term.RemoveAt(i);
                        term.N(0, moved);
                        return;
                    }
                }
            }
        }

        public override IRowNode[] GetArray() {
            return term.GetArray();
        }

        public void RemoveSpec(IJoinNode node) {
            if (!IsExpanded() || specMap == null) {
                return;
            }
            if (!specMap.ContainsKey(node)) {
                return;
            }
            SqlOrderSpec spec = specMap.N((IRowNode) node);
            term.Remove(node);
            orderSpecs.Remove(spec);
            // Removing the last spec sets orderSpecs to null, so IsExpanded turns false and Bind
            // sets no weights.
            if (orderSpecs.Size() == 0) {
                orderSpecs = null;
            }
            RemoveReference(spec);
        }

        public void SetSpecMap(KeyValueMap<IRowNode, SqlOrderSpec> map) {
            specMap = map;
        }
    }
}
