/*
 * Attaches one table to each SqlGeneralColumn that has none, as a rewriter for the expression
 * rewrite helpers. ForTable stores the table on the instance and returns it, so one instance is
 * pointed at a new table before each pass and keeps it until the next ForTable call.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
    internal sealed class ColumnTableQualifier : ExpressionRewriter2 {
        bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return CanQualify(expression, parent); }
        EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return Qualify(expression, parent); }
        private SqlTable table;

        public ExpressionRewriter2 ForTable(SqlTable ctable) {
            table = ctable;
            return this;
        }

        public bool CanQualify(SqlExpression expr, SqlExpression parent) {
            return expr is SqlGeneralColumn && ((SqlGeneralColumn) expr).GetTable() == null;
        }

        public SqlExpression Qualify(SqlExpression expr, SqlExpression parent) {
            SqlGeneralColumn column = (SqlGeneralColumn) expr;
            // The rebuilt column gets the old alias only when it had one.
            if (column.HasAlias()) {
                return new ColumnBuilder().WithExpression(column).WithTable(table).WithAlias(column.GetAlias()).Build();
            }
            return new ColumnBuilder().WithExpression(column).WithTable(table).Build();
        }
    }
}
