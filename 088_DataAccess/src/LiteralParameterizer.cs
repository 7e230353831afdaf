/*
 * A SqlModifier that replaces literal values in the criteria and the column list with numbered
 * parameters of the form @n. Each new parameter is added to the current statement's parameter
 * list, and to the list of every statement recorded in _statuses, so that enclosing statements
 * know about parameters created in nested ones. Comparisons using IS or IS NOT are left unvisited.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    // Token: 0x0200003E RID: 62
    internal class LiteralParameterizer : SqlModifier
    {
        // Token: 0x060000BF RID: 191 RVA: 0x00008148 File Offset: 0x00006348
        protected override SqlExpression Visit(SqlExpression rExpr)
        {
            // Literals are replaced only in the criteria and column clauses; other clauses go
            // straight to the base visit.
            if (this._clause == CLAUSE_TYPE.CRITERIA || this._clause == CLAUSE_TYPE.COLUMNS)
            {
                if (rExpr is SqlValueExpression)
                {
                    SqlValueExpression rValueExpr = (SqlValueExpression)rExpr;
                    // A value that is already a parameter is left as it is.
                    if (!rValueExpr.IsParameter())
                    {
                        int paramId;
                        // The first id follows the current parameter count, for example 2 existing
                        // parameters give "@3"; _paramIdx keeps it, so later ids, also those of
                        // nested statements, go on from there.
                        if (this._paramIdx != -1)
                        {
                            this._paramIdx++;
                            paramId = this._paramIdx;
                        }
                        else
                        {
                            paramId = this._paramIdx = this._statement.GetParameterList().Size() + 1;
                        }
                        // The parameter carries the value that the literal evaluates to.
                        SqlValueExpression paramExpr = new SqlValueExpression("@" + paramId, rValueExpr.Evaluate());
                        this._statement.GetParameterList().Add(paramExpr);
                        // The same parameter object is also added to the parameter list of each
                        // recorded status statement, walking from the last index down, wherever
                        // that list exists.
                        for (int i = this._statuses.w() - 1; i >= 0; i--)
                        {
                            SqlModifierStatus status = this._statuses.q(i);
                            if (status.Statement != null && status.Statement.GetParameterList() != null)
                            {
                                status.Statement.GetParameterList().Add(paramExpr);
                            }
                        }
                        return paramExpr;
                    }
                }
                else if (rExpr is SqlExpressionList)
                {
                    // The list elements are replaced inside the array from GetExprList, and the
                    // same list object is returned.
                    SqlExpression[] exprs = ((SqlExpressionList)rExpr).GetExprList();
                    for (int i = 0; i < exprs.Length; i++)
                    {
                        SqlExpression expr = exprs[i];
                        exprs[i] = this.Visit(expr);
                    }
                    return rExpr;
                }
            }
            return base.Visit(rExpr);
        }

        // Token: 0x060000C0 RID: 192 RVA: 0x000082B0 File Offset: 0x000064B0
        protected override SqlColumn Visit(SqlColumn rColumn)
        {
            if (this._clause == CLAUSE_TYPE.COLUMNS)
            {
                if (rColumn is SqlGeneralColumn)
                {
                    SqlGeneralColumn rGeneral = (SqlGeneralColumn)rColumn;
                    if (rGeneral.GetValueExpr() != null)
                    {
                        SqlExpression rNewExpr = this.Visit(rGeneral.GetValueExpr());
                        // The column is rebuilt, from its name and the new expression, only when
                        // the visit returned a different object.
                        if (rNewExpr != rGeneral.GetValueExpr())
                        {
                            return new SqlGeneralColumn(rGeneral.GetColumnName(), rNewExpr);
                        }
                    }
                }
            }
            return base.Visit(rColumn);
        }

        // Token: 0x060000C1 RID: 193 RVA: 0x00008318 File Offset: 0x00006518
        protected override SqlConditionNode Visit(SqlConditionNode rCondNode)
        {
            if (rCondNode is SqlCriteria)
            {
                SqlCriteria rCriteria = (SqlCriteria)rCondNode;
                // IS and IS NOT criteria are returned without a visit, so their literal operands
                // stay inline.
                if (ComparisonType.IS == rCriteria.GetOperator() || ComparisonType.IS_NOT == rCriteria.GetOperator())
                {
                    return rCondNode;
                }
            }
            return base.Visit(rCondNode);
        }

        // Token: 0x040000E7 RID: 231
        private int _paramIdx = -1;
    }
}
