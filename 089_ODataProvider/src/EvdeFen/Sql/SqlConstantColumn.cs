/*
 * Wraps a constant value expression as a select-list column. The column's expression is that
 * value, and evaluating the column yields the value itself, or the SQL null value when no
 * expression is held.
 */
using ODataProvider;
namespace EvdeFen.Sql
{
    public sealed class SqlConstantColumn : SqlColumn, ISqlElement
    {
        private readonly SqlValueExpression expr;

        /// <summary>
        /// With no alias given, the base column gets a null name and a null alias, and it is marked
        /// as having no alias.
        /// </summary>
        public SqlConstantColumn(SqlValueExpression val) : base(null, null, false)
        {
            expr = val;
        }

        public SqlConstantColumn(string alias, SqlValueExpression val) : base(alias, alias, alias != null)
        {
            expr = val;
        }

        public SqlConstantColumn(string alias, SqlValueExpression val, bool hasAlias) : base(alias, alias, hasAlias)
        {
            expr = val;
        }

        public override SqlExpression GetExpr()
        {
            return expr;
        }

        public override object Clone()
        {
            SqlConstantColumn sqlConstantColumn = new SqlConstantColumn(GetAlias(), expr, HasAlias());
            sqlConstantColumn.Copy(this);
            return sqlConstantColumn;
        }

        /// <summary>
        /// This always returns false, so a lookup by column name never matches a constant column.
        /// </summary>
        public override bool Equals(string name)
        {
            return false;
        }

        public override bool IsEvaluatable()
        {
            return expr != null;
        }

        public override SqlValue Evaluate()
        {
            if (expr != null)
            {
                return expr.Evaluate();
            }
            return SqlValue.GetNullValueInstance();
        }
    }
}
