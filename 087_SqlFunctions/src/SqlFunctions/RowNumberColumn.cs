/*
 * Exposes each row's row number as a window-function column named _ROW_NUMBER_. The column
 * installs a RowNumberExpression as its term, and that expression reads the number straight from
 * the row it is given. Both window hooks just pass the first collected value through.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class RowNumberColumn : WindowFunctionBase
    {
        int length = int.MaxValue;

        public RowNumberColumn(SqlFormulaColumn column, ICondition condition) : base(column, "_ROW_NUMBER_", condition) {
            ReplaceTerm(null, new RowNumberColumn.RowNumberExpression(this));
        }

        protected override ColumnInfo ResolveColumnInfo(IQueryContext context) {
            return new MetaInfo(-1, "", "", "", "", GetSourceName(), GetDisplayName(), 11, 0, 11, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }

        protected override IComparableValue ApplyWindowAggregate(ItemList<IComparableValue> values, object key) {
            return values.Get(0);
        }

        protected override IComparableValue ComputeWindowResult(ItemList<IComparableValue> values) {
            return values.Get(0);
        }

        /// <summary>
        /// Only a column without a parent records the length. A nested column keeps int.MaxValue,
        /// which GetDepth then returns.
        /// </summary>
        public override void SetLength(int value) {
            if (GetParent() == null) {
            length = value;
            }
        }

        public override int GetDepth() {
            return length;
        }
        public sealed class RowNumberExpression : ValueColumnNode
        {
        private IQuerySettings settings;

        public RowNumberExpression(ICondition condition) : base(new SqlValueExpression(SqlValueType.NULL, (string)null), condition, (string)null) {
        }

        private RowNumberExpression(RowNumberColumn.RowNumberExpression other) : base(other) {
        }

        /// <summary>
        /// BindTo must run before ResolveValue, because settings stays null until here. Copies made
        /// by CreateCopy also start with settings null and need their own BindTo.
        /// </summary>
        public override void BindTo(IQueryContext context) {
            base.BindTo(context);
            settings = context.GetOptions();
        }

        public override IComparableValue ResolveValue(IRow row) {
            return new DataValue2(row.GetRowNumber(), 11, settings.IsStrict());
        }

        protected override QueryNode CreateCopy() {
            return new RowNumberColumn.RowNumberExpression(this);
        }
        }
    }
}
