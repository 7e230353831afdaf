/*
 * Wraps subquery expressions found in the select list or ORDER BY in a SqlSubQueryColumn, built
 * from SqlBuilder output for the subquery plus the original expression; every other expression
 * goes to the base visitor.
 */
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class SubQueryColumnWrapper : SqlModifier {
        protected override SqlExpression Visit (SqlExpression expression) {
            if (expression is SqlSubQueryExpression)
                if (this._clause == CLAUSE_TYPE.COLUMNS || this._clause == CLAUSE_TYPE.ORDERBY) {
                    SqlSubQueryExpression subQuery = (SqlSubQueryExpression)expression;
                    return new SqlSubQueryColumn(SqlBuilder.CreateBuilder().Build((SqlStatement)subQuery.GetQuery()), false, subQuery);
                }
            return base.Visit(expression);
        }
    }
}
