/*
 * In the select list only, a subquery expression is replaced by a SqlSubQueryColumn built from
 * SqlBuilder's output for its query, keeping the original expression; anything else goes to the
 * base visitor.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
    internal sealed class SubQueryColumnWrapper : SqlModifier {
        
        protected override SqlExpression Visit(SqlExpression expr) {
            if (expr is SqlSubQueryExpression && _clause == CLAUSE_TYPE.COLUMNS) {
                SqlSubQueryExpression subQueryString = (SqlSubQueryExpression) expr;
                return new SqlSubQueryColumn(SqlBuilder.CreateBuilder().Build(subQueryString.GetQuery()), false, subQueryString);
            }
            return base.Visit(expr);
        }
    }
}
