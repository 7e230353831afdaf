/*
 * Rewrites a SQL tree so that a column reference matching a wrapped outer column becomes a literal
 * holding that wrapper's current value. A match needs both the table alias and the column alias to
 * agree under NameComparer.K. Each wrapper that gets used is recorded, so a caller can ask
 * AllMatched whether every wrapper found its column.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class ColumnValueSubstituter : SqlModifier {
        private ItemList2<ColumnWrapper> wrappers;
        private int[] matched;
        public ColumnValueSubstituter(ConditionVisitor visitor) {
            wrappers = visitor.GetWrappers();
            // Holds one flag per wrapper, at the same index as in the wrapper list.
            matched = new int[wrappers.Ux()];
        }

        protected override SqlExpression Visit(SqlExpression expression) {
            if (expression is SqlColumn) {
                SqlColumn column = (SqlColumn) expression;
                if (column.GetTable() != null) {
                    for (int i = 0; i < wrappers.Ux(); i++) {
                        ColumnWrapper wrapper = wrappers.VI(i);
                        SqlExpression condition = wrapper.GetColumn().GetCondition();
                        if (condition is SqlColumn) {
                            SqlColumn wrappedColumn = (SqlColumn) condition;
                            if (wrappedColumn.GetTable() != null) {
                                string tableAlias = wrappedColumn.GetTable().GetAlias();
                                string columnAlias = wrappedColumn.GetAlias();
                                // The first matching wrapper wins, and its replacement is returned
                                // without visiting the column any further.
                                if (NameComparer.K(tableAlias, column.GetTable().GetAlias()) && NameComparer.K(columnAlias, column.GetAlias())) {
                                    IRowValue value = wrapper.FindRow((IRowCollection) null);
                                    SqlValueExpression replacement = new SqlValueExpression(new SqlValue(value.GetSortIndex(), value.GetValue(), (SourceDataTimeFormats) null));
                                    matched[i] = 1;
                                    return replacement;
                                }
                            }
                        }
                    }
                }
            }
            return base.Visit(expression);
        }

        /// <summary>
        /// An empty wrapper list gives true. With flags [1, 0], the second wrapper was never found
        /// and the result is false.
        /// </summary>
        public bool AllMatched() {
            for (int i = 0; i < matched.Length; i++) {
                if (matched[i] == 0) {
                    return false;
                }
            }
            return true;
        }
    }
}
