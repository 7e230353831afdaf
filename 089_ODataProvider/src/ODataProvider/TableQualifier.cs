/*
 * Qualifies bare column references with one table. As an ExpressionMatcherBase it matches general
 * columns without a table and rebuilds each with the table last passed to SetTable, carrying over
 * any column alias. SetTable returns the instance so it can be handed inline to a rewrite; one
 * shared instance needs its table set before each pass.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class TableQualifier : ExpressionMatcherBase {
        private SqlTable table;
        public ExpressionMatcherBase SetTable (SqlTable table) {
            this.table = table;
            return this;
        }
        public override bool Matches(SqlExpression e, SqlExpression p) { return IsUnqualifiedColumn(e, p); }
        public override SqlExpression Rewrite(SqlExpression e, SqlExpression p) { return QualifyColumn(e, p); }
        public bool IsUnqualifiedColumn (SqlExpression expression, SqlExpression parent) {
            return expression is SqlGeneralColumn ? ((SqlGeneralColumn)expression).GetTable() == null : false;
        }
        public SqlExpression QualifyColumn (SqlExpression expression, SqlExpression parent) {
            SqlGeneralColumn column = (SqlGeneralColumn)expression;
            if (column.HasAlias()) { return new ColumnRefBuilder().l(column).P(this.table).t(column.GetAlias()).P(); }
            return new ColumnRefBuilder().l(column).P(this.table).P();
        }
    }
}
