/*
 * Implements the _ROW_NUMBER_ window function. The constructor hands ReplaceArgument a new
 * WindowPlaceholder bound to this node, and when rows load, that placeholder yields a TypedValue
 * built from the row list's version. ComputeWithState and ComputeFinal both return the first child
 * value unchanged. BuildColumnInfo resolves the children through the base and then reports its own
 * fixed metadata instead of the base result.
 */
namespace DataAccess
{
internal sealed class RowNumberWindow : WindowFunction {
        /// <summary>
        /// Defaults to int.MaxValue until SetRowSlot stores a slot. SetRowSlot stores it only while
        /// GetParent() returns null, so nested instances keep the default.
        /// </summary>
        private int rowSlot = 2147483647;
        public RowNumberWindow(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator provider) : base(formula, "_ROW_NUMBER_", provider) {
            ReplaceArgument(null, new RowNumberWindow.WindowPlaceholder((BoundaryEvaluator)this));
        }
        protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo(IQueryContext context) {
            base.BuildColumnInfo(context);
            return new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", this.GetFunctionName(), this.GetAlias2(), 11, 0, 11, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }
        protected override IRowItem ComputeWithState(ItemList2<IRowItem> values, object state) {
            return values.yG(0);
        }
        protected override IRowItem ComputeFinal(ItemList2<IRowItem> values) {
            return values.yG(0);
        }
        public override void SetRowSlot(int slot) {
            if (GetParent() == null) {
                rowSlot = slot;
            }
        }
        public override int GetRowSlot() {
            return rowSlot;
        }
        public sealed class WindowPlaceholder : AliasedColumn {
            private IQueryContext context;
            public WindowPlaceholder(BoundaryEvaluator provider) : base(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NULL, null), provider, null) {
            }
            private WindowPlaceholder(RowNumberWindow.WindowPlaceholder other) : base(other) {
            }
            /// <summary>
            /// Resolve must run before LoadValue, because LoadValue asks the stored context
            /// IsCorrelated.
            /// </summary>
            public override void Resolve(IQueryContext queryContext) {
                base.Resolve(queryContext);
                context = queryContext;
            }
            public override IRowItem LoadValue(IRowList rows) {
                return new TypedValue(rows.GetVersion(), 11, context.IsCorrelated());
            }
            /// <summary>
            /// Clones through the private constructor, which passes only base state on. The context
            /// field is set again by Resolve.
            /// </summary>
            protected override QueryExpressionBase CreateInstance() {
                return new RowNumberWindow.WindowPlaceholder(this);
            }
        }
    }
}
