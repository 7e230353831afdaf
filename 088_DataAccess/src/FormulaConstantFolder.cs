/*
 * A SqlModifier walk that replaces constant formula and operation expressions with literal values
 * computed on the client. In the column list it also replaces an EXISTS condition with a true or
 * false literal, after running the subquery once. Both Visit overrides send candidates to
 * _EvaluateConstant. That method builds a formula with the connection's formula builder and
 * evaluates it in a context that is created on first use and bound to the current statement.
 * Anything that cannot be folded goes on to the base visit unchanged.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    // Token: 0x02000089 RID: 137
    internal class FormulaConstantFolder : SqlModifier
    {
        // Token: 0x06000286 RID: 646 RVA: 0x00010DE8 File Offset: 0x0000EFE8
        public FormulaConstantFolder(ProviderConnection vConn)
        {
            this._Conn = vConn;
            // The formula builder is fetched once per instance and reused for every expression.
            this._FormulaBuilder = vConn.GetFormulaBuilder();
        }

        // Token: 0x06000287 RID: 647 RVA: 0x00010E08 File Offset: 0x0000F008
        protected override SqlExpression Visit(SqlExpression rExpr)
        {
            // A formula or operation node is replaced only when _EvaluateConstant returns a value;
            // otherwise the base visit walks it as usual.
            if (rExpr is SqlFormulaColumn || rExpr is SqlOperationColumn || rExpr is SqlOperationExpression)
            {
                SqlValueExpression rConstantExpr = this._EvaluateConstant(rExpr);
                if (rConstantExpr != null)
                {
                    return rConstantExpr;
                }
            }
            else if (rExpr is SqlConditionExists && this._clause == CLAUSE_TYPE.COLUMNS)
            {
                // Only EXISTS in the COLUMNS clause is run ahead. A null subquery falls through to
                // the base visit.
                SqlQueryStatement rSuqQuery = ((SqlConditionExists)rExpr).GetSubQuery();
                if (rSuqQuery != null)
                {
                    SqlBuilder rSqlBuilder = SqlBuilder.CreateBuilder();
                    // Parameter values are resolved into the SQL text so that the subquery can run
                    // on its own.
                    rSqlBuilder.GetBuildOptions().SetResolveParameterValues(true);
                    rSqlBuilder.SetStatement(rSuqQuery);
                    string rPreSql = rSqlBuilder.Build();
                    QueryExecutor rDriver = new StatementFactory().LocateRow(this._Conn, 1, rPreSql);
                    IResultSet rPreResult = null;
                    try
                    {
                        rPreResult = rDriver.Execute(null);
                        // A single Next call decides the result: any row gives true, and no row
                        // gives false.
                        if (rPreResult.Next())
                        {
                            return new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                        }
                        return new SqlValueExpression(SqlValueType.BOOLEAN, "false");
                    }
                    finally
                    {
                        // Close runs in finally, and its errors are ignored, so they cannot
                        // replace the literal being returned or an exception already in flight.
                        if (rPreResult != null)
                        {
                            try
                            {
                                rPreResult.Close();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
            }
            return base.Visit(rExpr);
        }

        // Token: 0x06000288 RID: 648 RVA: 0x00010ED4 File Offset: 0x0000F0D4
        protected override SqlColumn Visit(SqlColumn rColumn)
        {
            // Columns are folded only in the COLUMNS clause.
            if (this._clause == CLAUSE_TYPE.COLUMNS)
            {
                if (rColumn is SqlGeneralColumn)
                {
                    SqlGeneralColumn rGeneral = (SqlGeneralColumn)rColumn;
                    SqlExpression rValue = rGeneral.GetValueExpr();
                    // A general column whose value is a formula is rebuilt with the visited value,
                    // keeping its table and name, even when nothing was folded.
                    if (rValue != null && rValue is SqlFormulaColumn)
                    {
                        SqlExpression rPreExpr = this.Visit(rValue);
                        return new SqlGeneralColumn(rGeneral.GetTable(), rGeneral.GetColumnName(), rPreExpr);
                    }
                }
                else if (rColumn is SqlFormulaColumn || rColumn is SqlOperationColumn)
                {
                    SqlValueExpression rConstantExpr = this._EvaluateConstant(rColumn);
                    if (rConstantExpr != null)
                    {
                        // A folded column keeps its alias as a SqlConstantColumn.
                        return new SqlConstantColumn(rColumn.GetAlias(), rConstantExpr);
                    }
                }
            }
            return base.Visit(rColumn);
        }

        // Token: 0x06000289 RID: 649 RVA: 0x00010F74 File Offset: 0x0000F174
        private SqlValueExpression _EvaluateConstant(SqlExpression rExpr)
        {
            IFormula rFormula = this._FormulaBuilder.Build(rExpr);
            bool isPreEvalExpr;
            if (rExpr is SqlFormulaColumn)
            {
                IFunction func = null;
                try
                {
                    // An exception from GetFunction leaves func null, so the formula is not
                    // pre-evaluated.
                    func = rFormula.GetFunction(this._Context());
                }
                catch (System.Exception)
                {
                }
                // A formula column folds only for a function that is not server-side and not
                // aggregate, and whose result is constant.
                isPreEvalExpr = (func != null && !func.IsServerSideFunction() && !func.IsAggregateFunction() && rFormula.ResultIsConstant());
            }
            else
            {
                if (!(rExpr is SqlOperationColumn) && !(rExpr is SqlOperationExpression))
                {
                    isPreEvalExpr = false;
                }
                else
                {
                    // An operation folds whenever its result is constant; any other node type
                    // never folds.
                    isPreEvalExpr = rFormula.ResultIsConstant();
                }
            }
            if (isPreEvalExpr)
            {
                object rValue = null;
                try
                {
                    if (rExpr is SqlFormulaColumn)
                    {
                        SqlFormulaColumn fColumn = (SqlFormulaColumn)rExpr;
                        // A formula with no parameters whose name is stored among the context's
                        // pre-evaluated values takes that stored value instead of being evaluated.
                        if (fColumn.GetParameters().Size() == 0 && this._Context().GetPreEvaluateValues().ContainsKey(fColumn.GetColumnName()))
                        {
                            rValue = this._Context().GetPreEvaluateValues().Get(fColumn.GetColumnName());
                        }
                    }
                    // A stored value of null also leads to a full Evaluate.
                    if (rValue == null)
                    {
                        rValue = rFormula.Evaluate(this._Context(), null);
                    }
                    ResultDataType rResultType = rFormula.GetResultDataType(this._Context());
                    // The result type is passed again as an override only for a ConstantFormula.
                    ResultDataType rTypeToOverride = (rFormula is ConstantFormula) ? rResultType : null;
                    return new SqlValueExpression(new SqlValue(rResultType.DataType, rValue, this._Conn.GetTimeFormats(), rTypeToOverride));
                }
                catch (System.Exception)
                {
                }
            }
            // Any failure during evaluation also ends here with null, so the caller keeps the
            // original expression.
            return null;
        }

        // Token: 0x0600028A RID: 650 RVA: 0x000110C8 File Offset: 0x0000F2C8
        private FormulaEvaluationContext _Context()
        {
            // The context is created on first use with the current _statement. Later calls reuse
            // it, even if _statement has changed since then.
            if (this._FormulaContext == null)
            {
                this._FormulaContext = new FormulaContext2(this._Conn, this._statement, null);
            }
            return this._FormulaContext;
        }

        // Token: 0x04000213 RID: 531
        private readonly ProviderConnection _Conn;

        // Token: 0x04000214 RID: 532
        private FormulaEvaluationContext _FormulaContext;

        // Token: 0x04000215 RID: 533
        private IFormulaBuilder _FormulaBuilder;
    }
}
