/*
 * Names unaliased constant, operation and subquery columns in the select list; other clauses and
 * other column kinds pass through.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class UnaliasedColumnNamer : SqlModifier {
        /// <summary>
        /// Lives on the instance and is never reset, so names keep counting across every column
        /// this modifier visits: a + b and c * 2 without aliases become Column0 and Column1.
        /// </summary>
        private int columnCounter;

        public UnaliasedColumnNamer() {
            columnCounter = 0;
        }

        protected override SqlColumn Visit(SqlColumn column) {
            if (_clause != CLAUSE_TYPE.COLUMNS) {
                return column;
            }

            if (column is SqlConstantColumn) {
                SystemVariableRewriteRule sqlFieldExpression = new SystemVariableRewriteRule();
                string columnName = null;
                if (column.GetAlias() == null) {
                    // A constant accepted by SystemVariableRewriteRule.CanRewrite is named from
                    // its parameter name through StringHelper.Y and uses no counter number.
                    if (sqlFieldExpression.CanRewrite(column)) {
                        columnName = StringHelper.Y(((SqlValueExpression) column.GetExpr()).GetParameterName(), 2);
                    } else {
                        columnName = "Column" + (columnCounter++);
                    }
                    SqlConstantColumn cc = (SqlConstantColumn) column;
                    return new SqlConstantColumn(columnName, (SqlValueExpression) cc.GetExpr());
                }
            }

            if (column is SqlOperationColumn && column.GetAlias() == null) {
                string columnName = "Column" + (columnCounter++);
                SqlOperationColumn oc = (SqlOperationColumn) column;
                return new SqlOperationColumn(columnName, (SqlOperationExpression) oc.GetExpr());
            }

            if (column is SqlSubQueryColumn && column.GetAlias() == null) {
                string columnName = "Column" + (columnCounter++);
                SqlSubQueryColumn sqc = (SqlSubQueryColumn) column;
                return new SqlSubQueryColumn(columnName, (SqlSubQueryExpression) sqc.GetExpr());
            }
            return column;
        }
    }
}
