/*
 * Drops ORDER BY items whose sort key evaluates to a string constant by returning null for them;
 * other specs come back unchanged. A key that is a plain column is first resolved through the
 * select list by alias.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class StringOrderSpecFilter : SqlModifier {
        private sealed class AliasMatcher<Cj> : ISqlElementComparable<Cj> where Cj : SqlColumn {
            private string alias;

            public void SetAlias(string alias) {
                this.alias = alias;
            }

            /// <summary>
            /// Returns 0 for a column whose alias passes StringUtil2.ch or for any wildcard column,
            /// and -1 otherwise, null included.
            /// </summary>
            public int CompareTo(Cj other) {
                if (other == null) {
                    return -1;
                }
                if (StringUtil2.ch(alias, other.GetAlias())) {
                    return 0;
                }
                if (other is SqlWildcardColumn) {
                    return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// Static and shared, so its alias is set just before each FetchElement call that uses it.
        /// </summary>
        private static AliasMatcher<SqlColumn> matcher = new AliasMatcher<SqlColumn>();

        protected override SqlOrderSpec Visit(SqlOrderSpec orderBy) {
            SqlExpression expr = orderBy.GetExpr();
            if (expr is SqlGeneralColumn) {
                string alias = ((SqlGeneralColumn) expr).GetAlias();

                matcher.SetAlias(alias);
                SqlCollection<SqlColumn> matchedColumns = new SqlCollection<SqlColumn>();
                SqlUtilities.FetchElement<SqlColumn>(_statement.GetColumns(), matchedColumns, matcher);
                // No match, several matches, or a match that cannot be evaluated keeps the spec.
                if (matchedColumns.Size() == 1 && matchedColumns.Get(0).IsEvaluatable()) {
                    expr = matchedColumns.Get(0).GetExpr();
                } else {
                    return orderBy;
                }
            }
            if (expr.IsEvaluatable() && expr.Evaluate().GetValueType() == SqlValueType.STRING) {
                return null;
            }
            return orderBy;
        }
    }
}
