/*
 * Names select-list columns that have no alias: constant, operation and subquery columns without
 * one are rebuilt under a generated name. Columns in other clauses, and aliased columns, are
 * returned unchanged.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class UnnamedColumnNamer : SqlModifier {
        /// <summary>
        /// The count is kept per instance and shared by all three column kinds, so names run
        /// Column0, Column1, … in visit order.
        /// </summary>
        private int columnCounter;
        protected override SqlColumn Visit (SqlColumn column) {
            if (this._clause != CLAUSE_TYPE.COLUMNS) { return column; }
            if (column is SqlConstantColumn) {
                ConstantColumnChecker checker = new ConstantColumnChecker();
                string name = null;
                if (column.GetAlias() == null) {
                    // Constants that pass checker.OVw take a name from their parameter name
                    // through StringUtil2.d, and the counter is not advanced; other constants take
                    // the next ColumnN.
                    if (checker.OVw(column))
                        name = StringUtil2.d(((SqlValueExpression)column.GetExpr()).GetParameterName(), 2);
                    else
                        name = "Column" + this.columnCounter++;
                    SqlConstantColumn constant = (SqlConstantColumn)column;
                    return new SqlConstantColumn(name, (SqlValueExpression)constant.GetExpr());
                }
            }
            if (column is SqlOperationColumn && column.GetAlias() == null) {
                string name = "Column" + this.columnCounter++;
                SqlOperationColumn operation = (SqlOperationColumn)column;
                return new SqlOperationColumn(name, (SqlOperationExpression)operation.GetExpr());
            }
            if (column is SqlSubQueryColumn && column.GetAlias() == null) {
                string name = "Column" + this.columnCounter++;
                SqlSubQueryColumn subQuery = (SqlSubQueryColumn)column;
                return new SqlSubQueryColumn(name, (SqlSubQueryExpression)subQuery.GetExpr());
            }
            return column;
        }
    }
}
