/*
 * Turns a COALESCE formula column into an equivalent CASE formula column and keeps any alias.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// COALESCE関数の翻訳を行います。
    /// </summary>
    internal sealed class CoalesceRewriter : IColumnRewriter
    {

        /// <summary>
        /// Only the name is checked here. The cast below assumes a SqlFormulaColumn, which
        /// CanRewrite ensures, along with at least two parameters.
        /// </summary>
        public SqlExpression Rewrite(SqlColumn column)
        {
            if (!StringUtil.Iq("COALESCE", column.GetColumnName()))
            {
                return column;
            }
            SqlCollection<SqlExpression> when = new SqlCollection<SqlExpression>();
            when.Add(null);
            SqlFormulaColumn coalesce = (SqlFormulaColumn)column;
            // Each parameter except the last becomes an IS NOT NULL test followed by the parameter
            // itself as the result. For COALESCE(x, y, z) the list is [null, x IS NOT NULL, x, y
            // IS NOT NULL, y, z].
            for (int i = 0; i < coalesce.GetParameters().Size() - 1; i++)
            {
                SqlExpression parameter = coalesce.GetParameters().Get(i);
                SqlCriteria a = new SqlCriteria(parameter, ComparisonType.IS_NOT, new SqlValueExpression(SqlValue.GetNullValueInstance()));
                when.Add(a);
                when.Add(parameter);
            }
            // The last parameter ends the list and has no test of its own.
            when.Add(coalesce.GetParameters().Get(coalesce.GetParameters().Size() - 1));

            if (coalesce.HasAlias())
            {
                return new SqlFormulaColumn("CASE", coalesce.GetAlias(), when);
            }
            return new SqlFormulaColumn("CASE", when);
        }


        public bool CanRewrite(SqlColumn column)
        {
            if (!(column is SqlFormulaColumn))
            {
                return false;
            }
            SqlFormulaColumn func = (SqlFormulaColumn)column;

            return (StringUtil.Iq("COALESCE", func.GetColumnName()) && func.GetParameters().Size() > 1);
        }
    }
}
