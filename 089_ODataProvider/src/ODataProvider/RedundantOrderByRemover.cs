/*
 * Visits ORDER BY entries and returns null for those that sort on a constant, returning the spec
 * otherwise. A constant means a table-less subquery with one constant column, or any evaluatable
 * expression of string type. A bare column reference is first replaced by the expression of the
 * select-list column it names, when exactly one such column exists and it can be evaluated.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class RedundantOrderByRemover : SqlModifier {
        protected override SqlOrderSpec Visit (SqlOrderSpec orderSpec) {
            SqlExpression expression = orderSpec.GetExpr();
            if (expression is SqlGeneralColumn) {
                string alias = ((SqlGeneralColumn)expression).GetAlias();
                aliasComparer.SetAlias(alias);
                SqlCollection<SqlColumn> matches = new SqlCollection<SqlColumn>();
                SqlUtilities.FetchElement<SqlColumn>(this._statement.GetColumns(), matches, aliasComparer);
                // Zero or several matches, or a match that cannot be evaluated, keep the spec as
                // written.
                if (matches.Size() == 1 && matches.Get(0).IsEvaluatable()) { expression = matches.Get(0).GetExpr(); }
                else {
                    return orderSpec;
                }
            }
            SqlQueryStatement subQuery = null;
            if (expression is SqlSubQueryExpression) { subQuery = ((SqlSubQueryExpression)expression).GetQuery(); }
            else if (expression is SqlSubQueryColumn) { subQuery = ((SqlSubQueryExpression)((SqlSubQueryColumn)expression).GetExpr()).GetQuery(); }
            if (subQuery != null && SqlUtilities.IsNoTable(subQuery.GetTableName())) {
                SqlCollection<SqlColumn> subColumns = subQuery.GetColumns();
                if (subColumns.Size() == 1 && SqlUtilities.IsConstantColumn(subColumns.Get(0))) { return null; }
            }
            // For example, ORDER BY 'x', or an alias for a string literal column, evaluates to a
            // STRING value and yields null.
            if (expression.IsEvaluatable() && expression.Evaluate().GetValueType() == SqlValueType.STRING) { return null; }
            return orderSpec;
        }
        /// <summary>
        /// Static and shared, so SetAlias changes it for every visitor instance; each Visit sets
        /// the alias right before the lookup.
        /// </summary>
        private static AliasComparer<SqlColumn> aliasComparer = new AliasComparer<SqlColumn>();
        private sealed class AliasComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn {
            private string alias;
            public void SetAlias (string alias) {
                this.alias = alias;
            }
            /// <summary>
            /// Returns 0 for an alias equal under StringUtil.TL and for any wildcard column, and -1
            /// otherwise, including for null.
            /// </summary>
            public int CompareTo(TColumn column) {
                if (column == null) { return -1; }
                if (StringUtil.TL(this.alias, column.GetAlias())) { return 0; }
                if (column is SqlWildcardColumn) { return 0; }
                return -1;
            }
        }
    }
}
