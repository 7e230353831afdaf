/*
 * Turns a three-argument IIF formula column into a CASE formula column and keeps any alias.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// IIF関数の翻訳
    /// </summary>
    internal sealed class IifRewriter : IColumnRewriter
    {

        public SqlExpression Rewrite(SqlColumn column)
        {
            if (!StringUtil.Iq("IIF", column.GetColumnName()))
            {
                return column;
            }

            SqlFormulaColumn iif = (SqlFormulaColumn)column;

            SqlCollection<SqlExpression> when = new SqlCollection<SqlExpression>();
            when.Add(null);
            // Indices 0 to 2 are read without checks because CanRewrite requires exactly three
            // parameters. IIF(c, t, f) becomes [null, c, t, f].
            when.Add(iif.GetParameters().Get(0));
            when.Add(iif.GetParameters().Get(1));
            when.Add(iif.GetParameters().Get(2));

            if (column.HasAlias())
            {
                return new SqlFormulaColumn("CASE", iif.GetAlias(), when);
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

            // Any parameter count other than three makes this false.
            return (StringUtil.Iq("IIF", func.GetColumnName()) && 3 == func.GetParameters().Size());
        }
    }
}
