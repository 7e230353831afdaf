/*
 * A subquery node tied to outer columns through ColumnWrappers held by a ConditionVisitor. The
 * constructor puts this node in each wrapper's place under the wrapper's parent and adds it as the
 * wrapper's child. With no wrappers, a "dummy" formula column becomes its only child. Bind
 * evaluates the visitor after the base bind, and FindRow gives the visitor the current row before
 * the base lookup. ResolveQuery tries to put the wrappers' current values into a copy of the
 * statement as literals, and ReadValue reports only whether the result has a row.
 */
using ODataProvider;
using EvdeFen.Sql;
namespace ODataProvider {
    internal class SubQueryStatement : SubQueryExpressionBase {
        private ItemList2<IJoinNode> placeholderColumns;
        private ConditionVisitor wrapperVisitor;
        /// <summary>
        /// The base is told the subquery is uncorrelated when the wrapper list is null or empty.
        /// </summary>
        public SubQueryStatement(ItemList2<ColumnWrapper> wrappers, SqlSubQueryExpression expression, string name, IRowNode parent, bool flag, ExecutionScope executionScope, IQueryContext context) : base(expression, name, parent, flag, wrappers == null || wrappers.Ux() == 0, executionScope, context) {
            wrapperVisitor = new ConditionVisitor(wrappers);
            using (ItemEnumerator<ColumnWrapper> enumerator = wrappers.A()) {
                while (enumerator.MoveNext()) {
                    IRowSource2 wrapper = enumerator.Current;
                    IRowNode wrapperParent = wrapper.GetParent();
                    if (wrapperParent != null) {
                        wrapperParent.SetJoin(wrapper, this);
                    }
                    wrapper.AddChild(this);
                }
            }
            if (wrappers.Ux() == 0) {
                placeholderColumns = new ItemList2<IJoinNode>();
                placeholderColumns.Add(new FormulaColumn(new SqlFormulaColumn("dummy", new SqlCollection<SqlExpression>()), (IRowNode) this, SqlTable.CreateBuilder("dummy").Build()));
            }
        }

        /// <summary>
        /// Returns a new list holding the same wrappers, so a node made by CreateNode gets its own
        /// list.
        /// </summary>
        protected ItemList2<ColumnWrapper> GetAliasOrName() {
            ItemList2<ColumnWrapper> copy = new ItemList2<ColumnWrapper>();
            using (ItemEnumerator<ColumnWrapper> enumerator = wrapperVisitor.GetWrappers().A()) {
                while (enumerator.MoveNext()) {
                    ColumnWrapper wrapper = enumerator.Current;
                    copy.Add(wrapper);
                }
            }
            return copy;
        }

        /// <summary>
        /// A join change to a node that is not an IRowSource2 is ignored. Otherwise every wrapper
        /// gets the change, and the first matching placeholder is replaced.
        /// </summary>
        public override void SetJoin(IJoinNode oldNode, IJoinNode newNode) {
            if (!(newNode is IRowSource2)) {
                return;
            }
            ItemList2<ColumnWrapper> wrappers = wrapperVisitor.GetWrappers();
            for (int i = 0; i < wrappers.Ux(); i++) {
                wrappers.VI(i).SetJoin(oldNode, newNode);
            }
            if (placeholderColumns != null) {
                for (int j = 0; j < placeholderColumns.Ux(); j++) {
                    if (oldNode == placeholderColumns.VI(j)) {
                        placeholderColumns.C(j, newNode);
                        return;
                    }
                }
            }
        }

        public override ItemList2<IJoinNode> GetChildren() {
            if (wrapperVisitor.GetWrappers().Ux() > 0) {
                ItemList2<IJoinNode> children = new ItemList2<IJoinNode>();
                using (ItemEnumerator<ColumnWrapper> enumerator = wrapperVisitor.GetWrappers().A()) {
                    while (enumerator.MoveNext()) {
                        IRowNode node = enumerator.Current;
                        children.Add((IRowSource2) node);
                    }
                }
                return children;
            }
            // When there are no wrappers, the placeholder list itself is returned, not a copy.
            return placeholderColumns;
        }

        protected override QueryExpressionBase CreateNode(SqlSubQueryExpression expression, string name, IRowNode parent, bool flag, ExecutionScope executionScope, IQueryContext context) {
            return new SubQueryStatement(GetAliasOrName(), expression, name, parent, flag, executionScope, context);
        }

        public override bool IsRoot() {
            return true;
        }

        public override void Bind(IQueryContext context) {
            base.Bind(context);
            wrapperVisitor.Evaluate(context);
        }

        public override IRowValue FindRow(IRowCollection row) {
            wrapperVisitor.ApplyContext(row);
            return base.FindRow(row);
        }

        /// <summary>
        /// For example, when the subquery filters on the outer column o.id, the copy gets o.id's
        /// current value as a literal. If every wrapper matched, the copy goes to the base without
        /// the visitor; otherwise the original goes with the visitor. Cloning first keeps the
        /// original statement unchanged for later rows.
        /// </summary>
        protected override ExecutionRequest ResolveQuery(SqlQueryStatement statement, ConditionVisitor visitor) {
            if (wrapperVisitor == null || wrapperVisitor.GetWrappers() == null || wrapperVisitor.GetWrappers().Ux() == 0) {
                return base.ResolveQuery(statement, (ConditionVisitor) null);
            }
            ColumnValueSubstituter substituter = new ColumnValueSubstituter(wrapperVisitor);
            SqlQueryStatement copy = (SqlQueryStatement) statement.Clone();
            substituter.Modify(new SqlParser((SqlStatement) copy));
            if (substituter.AllMatched()) {
                return base.ResolveQuery(copy, (ConditionVisitor) null);
            }
            return base.ResolveQuery(statement, wrapperVisitor);
        }

        protected override bool IsValidResult(IResultSet resultSet) {
            return resultSet != null;
        }

        /// <summary>
        /// One row is enough to return TrueValue; no row gives FalseValue.
        /// </summary>
        protected override IRowValue ReadValue(IResultSet resultSet) {
            if (!resultSet.Next()) {
                return TriState.FalseValue;
            }
            return TriState.TrueValue;
        }
    }
}
