/*
 * Replaces a constant column whose value's parameter name starts with "@@" with a SYSTEM_VARIABLE
 * formula column that carries that name as a string, and keeps any alias.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
    /// <summary>
    /// システム変数置換クラス
    /// </summary>
    internal sealed class SystemVariableRewriter : IColumnRewriter
    {
        public SqlExpression Rewrite(SqlColumn column)
        {
            // The cast relies on CanRewrite having accepted the column. A constant @@name becomes
            // SYSTEM_VARIABLE('@@name').
            SqlValueExpression value = (SqlValueExpression)column.GetExpr();

            SqlCollection<SqlExpression> @params = new SqlCollection<SqlExpression>();
            @params.Add(new SqlValueExpression(SqlValueType.STRING, value.GetParameterName()));
            if (column.HasAlias())
            {
                return new SqlFormulaColumn("SYSTEM_VARIABLE", column.GetAlias(), @params);
            }
            return new SqlFormulaColumn("SYSTEM_VARIABLE", @params);
        }

        public bool CanRewrite(SqlColumn column)
        {
            if (!(column is SqlConstantColumn))
            {
                return false;
            }
            SqlConstantColumn @const = (SqlConstantColumn)column;

            // The TableNameParser.i check must pass before the expression is cast to
            // SqlValueExpression below.
            if (!TableNameParser.i(@const.GetExpr()))
            {
                return false;
            }
            string value = ((SqlValueExpression)@const.GetExpr()).GetParameterName();
            if (value != null && value.StartsWith("@@"))
            {
                return true;
            }
            return false;
        }
    }
}
