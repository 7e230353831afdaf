/*
 * Turns a two-argument NULLIF formula column into a CASE formula column that spells out how NULL
 * operands behave, and keeps any alias.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// NULLIF関数の翻訳
    /// </summary>
    internal sealed class NullIfRewriter : IColumnRewriter
    {
        public SqlExpression Rewrite(SqlColumn column)
        {
            if (!StringUtil.Iq("NULLIF", column.GetColumnName()))
            {
                return column;
            }

            SqlFormulaColumn nullif = (SqlFormulaColumn)column;

            SqlCollection<SqlExpression> when = new SqlCollection<SqlExpression>();
            when.Add(null);
            // The list is [null, a IS NULL AND b IS NULL, NULL, a IS NULL OR b IS NULL, a, a <> b,
            // a, NULL]. The explicit NULL tests are needed because, under SQL comparison rules, a
            // <> b alone is not true when either side is NULL.
            when.Add(new SqlCondition(new SqlCriteria(nullif.GetParameters().Get(0), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())),
                                                        SqlLogicalOperator.And,
                                                        new SqlCriteria(nullif.GetParameters().Get(1), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance()))));
            when.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));
            // Traced: a=5 with b=NULL hits this pair and yields 5; a=5 with b=3 hits the <> pair
            // and yields 5; a=5 with b=5 fails every test and falls to the final NULL.
            when.Add(new SqlCondition(new SqlCriteria(nullif.GetParameters().Get(0), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())),
                                                        SqlLogicalOperator.Or,
                                                        new SqlCriteria(nullif.GetParameters().Get(1), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance()))));
            when.Add(nullif.GetParameters().Get(0));
            when.Add(new SqlCriteria(nullif.GetParameters().Get(0), ComparisonType.NOT_EQUAL, nullif.GetParameters().Get(1)));
            when.Add(nullif.GetParameters().Get(0));
            when.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));

            if (column.HasAlias())
            {
                return new SqlFormulaColumn("CASE", nullif.GetAlias(), when);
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

            // Exactly two parameters are required because Rewrite reads indices 0 and 1.
            return (StringUtil.Iq("NULLIF", func.GetColumnName()) && 2 == func.GetParameters().Size());
        }
    }
}
