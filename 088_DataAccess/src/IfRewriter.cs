/*
 * Turns an IF formula column into a CASE formula column that takes the same parameters in the same
 * order.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// IF関数の翻訳を行います
    /// </summary>
    internal sealed class IfRewriter : IColumnRewriter
    {
        public SqlExpression Rewrite(SqlColumn column)
        {

            // There is no check here, so the cast relies on CanRewrite. IF(c, a, b) becomes [null,
            // c, a, b], and the alias is passed as it stands, even when absent.
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            SqlCollection<SqlExpression> when = new SqlCollection<SqlExpression>();
            when.Add(null);
            foreach (SqlExpression parameter in formula.GetParameters())
            {
                when.Add(parameter);
            }
            return new SqlFormulaColumn("CASE", formula.GetAlias(), when);
        }

        public bool CanRewrite(SqlColumn column)
        {
            return (column is SqlFormulaColumn) && StringUtil.Iq("IF", column.GetColumnName());
        }
    }
}
