/*
 * Abstract base for window functions over formula columns. CreateWindow picks the subclass by
 * formula name. Subclasses supply ComputeWithState, which ComputeValue2 calls with the values read
 * through each child's XK, and ComputeFinal, which ComputeNodeValue calls with the values from
 * each child's F. BuildColumnInfo resolves every child and returns null, so subclasses that need
 * metadata build it themselves.
 */
using System;

namespace DataAccess
{
internal abstract class WindowFunction : FormulaColumnBase {
        private EvdeFen.Sql.SqlFormulaColumn formula;
        protected abstract IRowItem ComputeWithState(ItemList2<IRowItem> values, object state);
        protected abstract IRowItem ComputeFinal(ItemList2<IRowItem> values);
        public static CompositeNode CreateWindow(EvdeFen.Sql.SqlFormulaColumn formula, BoundaryEvaluator provider) {
            // When XX holds, the provider's Xj chain is walked to its end, and a false XI there
            // throws. The message names HAVING when XG holds on that end, and WHERE otherwise.
            if (provider != null && provider.XX()) {
                for (; provider.Xj() != null; provider = provider.Xj()) {
                }
                if (!provider.XI()) {
                    throw new System.Exception("Window function is not allowed in " + (provider.XG() ? "HAVING clause" : "WHERE clause"));
                }
            }
            // Names are compared with SqlNames.NamesEqual, and any name other than these three
            // throws.
            if (SqlNames.NamesEqual(formula.GetColumnName(), "TumblingWindow")) {
                return new TumblingWindow(formula, provider);
            }
            if (SqlNames.NamesEqual(formula.GetColumnName(), "HoppingWindow")) {
                return new HoppingWindow(formula, provider);
            }
            if (SqlNames.NamesEqual(formula.GetColumnName(), "_ROW_NUMBER_")) {
                return new RowNumberWindow(formula, provider);
            }
            throw new System.Exception("Unsupported windowing function " + formula.GetColumnName());
        }
        public EvdeFen.Sql.SqlFormulaColumn GetFormula() {
            return formula;
        }
        /// <summary>
        /// Keeps the formula as received for GetFormula, so for HoppingWindow this is the result of
        /// NormalizeFormula.
        /// </summary>
        protected WindowFunction(EvdeFen.Sql.SqlFormulaColumn formula, string name, BoundaryEvaluator provider) : base(formula, name, provider) {
            this.formula = formula;
        }
        protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo(IQueryContext context) {
            using (ItemEnumerator<CompositeNode> children = GetChildren().i()) {
                while (children.MoveNext()) {
                    children.Current.I(context);
                }
            }
            return null;
        }
        /// <summary>
        /// Passes null as the state, so subclasses receive no state through this path.
        /// </summary>
        protected override IRowItem ComputeValue2(IRowList rows) {
            ItemList2<IRowItem> values = new ItemList2<IRowItem>();
            using (ItemEnumerator<CompositeNode> children = GetChildren().i()) {
                while (children.MoveNext()) {
                    IRowItem value = ((BoundaryEvaluator)children.Current).XK(rows);
                    values.Add(value);
                }
            }
            return this.ComputeWithState(values, null);
        }
        /// <summary>
        /// Child values are gathered in child order. RowNumberWindow returns the first of them.
        /// </summary>
        protected override IRowItem ComputeNodeValue(IRowList rows) {
            ItemList2<IRowItem> values = new ItemList2<IRowItem>();
            using (ItemEnumerator<CompositeNode> children = GetChildren().i()) {
                while (children.MoveNext()) {
                    IRowItem value = children.Current.F(rows);
                    values.Add(value);
                }
            }
            return ComputeFinal(values);
        }
}
}
