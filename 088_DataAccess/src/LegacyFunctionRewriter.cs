/*
 * A SqlModifier that renames scalar functions written with an fn prefix to other function names
 * and rewrites comparisons involving date formulas. Visit(SqlColumn) reads session without a null
 * check, so SetSession must be called before a walk. Visit(SqlConditionNode) checks session only
 * around NormalizeTimeCasts, which is gated by a setting. After that, RewriteCriteria turns each
 * comparison whose side resolves through ColumnFormulaResolver.o into a range using that side's
 * XNv and XNe expressions. CloneRewriter creates a fresh instance of the same runtime type, and
 * does not copy its session.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    // Token: 0x020000A6 RID: 166
    internal class LegacyFunctionRewriter : SqlModifier
    {
        // Token: 0x06000358 RID: 856 RVA: 0x0001B5B4 File Offset: 0x000197B4
        public void SetSession(IConnectionHost rConn)
        {
            // Both visits read this session; Visit(SqlColumn) needs it to be set.
            this.session = rConn;
        }

        // Token: 0x06000359 RID: 857 RVA: 0x0001B5C0 File Offset: 0x000197C0
        protected override SqlColumn Visit(SqlColumn rColumn)
        {
            // The rewrite runs only while AllowScalarFunctions holds (true by default) and only
            // for formula columns that are flagged as scalar functions.
            if (this.session.GetBoolOption(DbOptions.AllowScalarFunctions, true) && rColumn is SqlFormulaColumn && ((SqlFormulaColumn)rColumn).IsScalarFunction())
            {
                string rFunctionName = rColumn.GetColumnName();
                // An empty converted name means no rewrite, so a name without the fn prefix is
                // left as it is.
                string rConvertedFunctionName = "";
                SqlCollection<SqlExpression> rParams = ((SqlFormulaColumn)rColumn).GetParameters();
                if (rFunctionName.StartsWith("fn "))
                {
                    // The remaining text comes from StringSlicer.T. When it matches UCASE, the
                    // function becomes UPPER with the same parameters, and LCASE likewise becomes
                    // LOWER. Any other name keeps the value that T returned.
                    rConvertedFunctionName = StringSlicer.T(rFunctionName, "fn ".Length, rFunctionName.Length);
                    if (StringUtil.Iq("UCASE", rConvertedFunctionName))
                    {
                        rConvertedFunctionName = "UPPER";
                    }
                    else if (StringUtil.Iq("LCASE", rConvertedFunctionName))
                    {
                        rConvertedFunctionName = "LOWER";
                    }
                    else if (StringUtil.Iq("TIMESTAMPADD", rConvertedFunctionName))
                    {
                        rConvertedFunctionName = "DATEADD";
                        // For TIMESTAMPADD and TIMESTAMPDIFF, the interval argument is also
                        // converted in place in rParams, and the new column shares that
                        // collection.
                        this.ConvertOdbcInterval(rParams);
                    }
                    else if (StringUtil.Iq("TIMESTAMPDIFF", rConvertedFunctionName))
                    {
                        rConvertedFunctionName = "DATEDIFF";
                        this.ConvertOdbcInterval(rParams);
                    }
                }
                if (!StringUtil.IsNullOrEmpty(rConvertedFunctionName))
                {
                    // The replacement keeps the alias, the same parameter collection and the over
                    // clause.
                    rColumn = new SqlFormulaColumn(rConvertedFunctionName, rColumn.GetAlias(), rParams, ((SqlFormulaColumn)rColumn).GetOverClause());
                }
            }
            return base.Visit(rColumn);
        }

        // Token: 0x0600035A RID: 858 RVA: 0x0001B6B8 File Offset: 0x000198B8
        protected override SqlConditionNode Visit(SqlConditionNode rCondNode)
        {
            // Only SqlCriteria leaves are rewritten. A null session skips NormalizeTimeCasts,
            // which also needs EnablePowerBICriteriaModifier (false by default). RewriteCriteria
            // then runs on its result.
            if (rCondNode is SqlCriteria)
            {
                if (this.session != null && this.session.GetBoolSetting("EnablePowerBICriteriaModifier", false))
                {
                    rCondNode = LegacyFunctionRewriter.NormalizeTimeCasts((SqlCriteria)rCondNode);
                }
                rCondNode = this.RewriteCriteria((SqlCriteria)rCondNode);
            }
            return base.Visit(rCondNode);
        }

        // Token: 0x0600035B RID: 859 RVA: 0x0001B700 File Offset: 0x00019900
        protected internal virtual SqlConditionNode RewriteCriteria(SqlCriteria rCriteria)
        {
            // Any other operator, or a criteria where neither side resolves, is returned
            // unchanged. The custom operator and the escape carry over into each new criteria.
            ComparisonType rOperator = rCriteria.GetOperator();
            SqlExpression rLeftExpr = rCriteria.GetLeft();
            SqlExpression rRightExpr = rCriteria.GetRight();
            SqlConditionNode rConditionNode = null;
            SqlExpression rLeftCreatedTimeExpr = null;
            SqlExpression rRightCreatedTimeExpr = null;
            bool b_DateLiteral = false;
            bool b_TimeLiteral = false;
            // For <, a resolved left side is replaced by its XNe and the operator becomes <=. A
            // resolved right side is replaced by its XNv and keeps <. When both sides resolve,
            // both are replaced and the operator is <=.
            if (rOperator == ComparisonType.SMALLER)
            {
                if (rLeftExpr is SqlFormulaColumn)
                {
                    DateRangeBounds value = ColumnFormulaResolver.o((SqlFormulaColumn)rLeftExpr, this.session);
                    if (value != null)
                    {
                        rLeftCreatedTimeExpr = value.XNe();
                        b_DateLiteral = true;
                    }
                }
                if (rRightExpr is SqlFormulaColumn)
                {
                    DateRangeBounds value = ColumnFormulaResolver.o((SqlFormulaColumn)rRightExpr, this.session);
                    if (value != null)
                    {
                        rRightCreatedTimeExpr = value.XNv();
                        b_TimeLiteral = true;
                    }
                }
                if (b_DateLiteral && !b_TimeLiteral)
                {
                    rConditionNode = new SqlCriteria(rLeftCreatedTimeExpr, ComparisonType.SMALLER_EQUAL, rCriteria.GetCustomOp(), rRightExpr, rCriteria.GetEscape());
                }
                else if (!b_DateLiteral && b_TimeLiteral)
                {
                    rConditionNode = new SqlCriteria(rLeftExpr, rOperator, rCriteria.GetCustomOp(), rRightCreatedTimeExpr, rCriteria.GetEscape());
                }
                else if (b_DateLiteral && b_TimeLiteral)
                {
                    rConditionNode = new SqlCriteria(rLeftCreatedTimeExpr, ComparisonType.SMALLER_EQUAL, rCriteria.GetCustomOp(), rRightCreatedTimeExpr, rCriteria.GetEscape());
                }
            }
            else if (rOperator == ComparisonType.BIGGER)
            {
                if (rLeftExpr is SqlFormulaColumn)
                {
                    DateRangeBounds value = ColumnFormulaResolver.o((SqlFormulaColumn)rLeftExpr, this.session);
                    if (value != null)
                    {
                        rLeftCreatedTimeExpr = value.XNv();
                        b_DateLiteral = true;
                    }
                }
                if (rRightExpr is SqlFormulaColumn)
                {
                    DateRangeBounds value = ColumnFormulaResolver.o((SqlFormulaColumn)rRightExpr, this.session);
                    if (value != null)
                    {
                        rRightCreatedTimeExpr = value.XNe();
                        b_TimeLiteral = true;
                    }
                }
                if (b_DateLiteral && !b_TimeLiteral)
                {
                    rConditionNode = new SqlCriteria(rLeftCreatedTimeExpr, rOperator, rCriteria.GetCustomOp(), rRightExpr, rCriteria.GetEscape());
                }
                else if (!b_DateLiteral && b_TimeLiteral)
                {
                    rConditionNode = new SqlCriteria(rLeftExpr, ComparisonType.BIGGER_EQUAL, rCriteria.GetCustomOp(), rRightCreatedTimeExpr, rCriteria.GetEscape());
                }
                else if (b_DateLiteral && b_TimeLiteral)
                {
                    rConditionNode = new SqlCriteria(rLeftCreatedTimeExpr, ComparisonType.BIGGER_EQUAL, rCriteria.GetCustomOp(), rRightCreatedTimeExpr, rCriteria.GetEscape());
                }
            }
            else if (rOperator == ComparisonType.EQUAL)
            {
                // For =, the resolved side is dropped. The other side must be at least XNv and
                // below XNe, joined by And. If both sides resolve, an exception is thrown.
                if (rLeftExpr is SqlFormulaColumn)
                {
                    DateRangeBounds value = ColumnFormulaResolver.o((SqlFormulaColumn)rLeftExpr, this.session);
                    if (value != null)
                    {
                        rLeftCreatedTimeExpr = value.XNv();
                        rRightCreatedTimeExpr = value.XNe();
                        b_DateLiteral = true;
                    }
                }
                if (rRightExpr is SqlFormulaColumn)
                {
                    DateRangeBounds value = ColumnFormulaResolver.o((SqlFormulaColumn)rRightExpr, this.session);
                    if (value != null)
                    {
                        rLeftCreatedTimeExpr = value.XNv();
                        rRightCreatedTimeExpr = value.XNe();
                        b_TimeLiteral = true;
                    }
                }
                if (b_DateLiteral && !b_TimeLiteral)
                {
                    // Here the left side resolved, so the plain right expression is tested against
                    // both bounds.
                    SqlCriteria rLeftCriteria = new SqlCriteria(rRightExpr, ComparisonType.BIGGER_EQUAL, rCriteria.GetCustomOp(), rLeftCreatedTimeExpr, rCriteria.GetEscape());
                    SqlCriteria rRightCriteria = new SqlCriteria(rRightExpr, ComparisonType.SMALLER, rCriteria.GetCustomOp(), rRightCreatedTimeExpr, rCriteria.GetEscape());
                    rConditionNode = new SqlCondition(rLeftCriteria, SqlLogicalOperator.And, rRightCriteria);
                }
                else if (!b_DateLiteral && b_TimeLiteral)
                {
                    SqlCriteria rLeftCriteria = new SqlCriteria(rLeftExpr, ComparisonType.BIGGER_EQUAL, rCriteria.GetCustomOp(), rLeftCreatedTimeExpr, rCriteria.GetEscape());
                    SqlCriteria rRightCriteria = new SqlCriteria(rLeftExpr, ComparisonType.SMALLER, rCriteria.GetCustomOp(), rRightCreatedTimeExpr, rCriteria.GetEscape());
                    rConditionNode = new SqlCondition(rLeftCriteria, SqlLogicalOperator.And, rRightCriteria);
                }
                else if (b_DateLiteral && b_TimeLiteral)
                {
                    throw new System.Exception(SqlErrors.w("Equals is not supported in date literals.", new object[0]));
                }
            }
            if (rConditionNode != null)
            {
                return rConditionNode;
            }
            return rCriteria;
        }

        // Token: 0x0600035C RID: 860 RVA: 0x0001BA82 File Offset: 0x00019C82
        public static LegacyFunctionRewriter CloneRewriter(LegacyFunctionRewriter tmp)
        {
            // A null argument returns null. CreateInstance needs a parameterless constructor on
            // the runtime type, and the clone has no session until SetSession is called.
            if (tmp == null)
            {
                return null;
            }
            return (LegacyFunctionRewriter)Activator.CreateInstance(tmp.GetType());
        }

        // Token: 0x0600035D RID: 861 RVA: 0x0001BA9C File Offset: 0x00019C9C
        private static SqlCriteria NormalizeTimeCasts(SqlCriteria rCriteria)
        {
            SqlExpression rLeftExpr = rCriteria.GetLeft();
            SqlExpression rRightExpr = rCriteria.GetRight();
            // This applies only to a CAST formula on the left compared with one value or with a
            // list of values.
            if (rLeftExpr is SqlFormulaColumn && StringUtil.Iq("CAST", ((SqlFormulaColumn)rLeftExpr).GetColumnName()) && (rRightExpr is SqlValueExpression || rRightExpr is SqlExpressionList))
            {
                SqlFormulaColumn rLeftFormulaColumn = (SqlFormulaColumn)rLeftExpr;
                // The check needs at least two CAST parameters, with the first entry from
                // GetCastParameters equal to 6. The CAST is then dropped, and its first parameter
                // becomes the left side.
                if (rLeftFormulaColumn.GetParameters().Size() >= 2 && CastFunction.GetCastParameters(rLeftFormulaColumn)[0] == 6)
                {
                    rLeftExpr = rLeftFormulaColumn.GetParameters().Get(0);
                    // A single value with the prefix becomes a CAST of the rest of the text to
                    // TIME. For example, "1899-12-30 13:45:00" gives CAST('13:45:00', 'TIME'),
                    // because the prefix is 11 characters long.
                    if (rRightExpr is SqlValueExpression && ((SqlValueExpression)rRightExpr).GetParameterValueAsString().StartsWith("1899-12-30 "))
                    {
                        SqlCollection<SqlExpression> rParameters = new SqlCollection<SqlExpression>();
                        rParameters.Add(new SqlValueExpression(SqlValueType.STRING, ((SqlValueExpression)rRightExpr).GetParameterValueAsString().Substring(11)));
                        rParameters.Add(new SqlValueExpression(SqlValueType.STRING, "TIME"));
                        rRightExpr = new SqlFormulaColumn("CAST", rParameters);
                    }
                    else
                    {
                        if (!(rRightExpr is SqlExpressionList))
                        {
                            // A single value without the prefix leaves the whole criteria
                            // unchanged, including the CAST on the left.
                            return rCriteria;
                        }
                        SqlExpressionList rRightList = (SqlExpressionList)rRightExpr;
                        SqlExpression[] rValues = new SqlExpression[rRightList.GetExprList().Length];
                        for (int i = 0; i < rRightList.GetExprList().Length; i++)
                        {
                            SqlExpression rValue = rRightList.GetExprList()[i];
                            // Every list element must be a value with the prefix. Otherwise the
                            // original criteria is returned, and the elements already converted
                            // into the new array are discarded.
                            if (!(rValue is SqlValueExpression) || !((SqlValueExpression)rValue).GetParameterValueAsString().StartsWith("1899-12-30 "))
                            {
                                return rCriteria;
                            }
                            SqlCollection<SqlExpression> rParameters = new SqlCollection<SqlExpression>();
                            rParameters.Add(new SqlValueExpression(SqlValueType.STRING, ((SqlValueExpression)rValue).GetParameterValueAsString().Substring(11)));
                            rParameters.Add(new SqlValueExpression(SqlValueType.STRING, "TIME"));
                            rValues[i] = new SqlFormulaColumn("CAST", rParameters);
                        }
                        rRightExpr = new SqlExpressionList(rValues);
                    }
                    // The rebuilt criteria keeps the operator, the custom operator and the escape.
                    rCriteria = new SqlCriteria(rLeftExpr, rCriteria.GetOperator(), rCriteria.GetCustomOp(), rRightExpr, rCriteria.GetEscape());
                }
            }
            return rCriteria;
        }

        // Token: 0x0600035E RID: 862 RVA: 0x0001BCE4 File Offset: 0x00019EE4
        private void ConvertOdbcInterval(SqlCollection<SqlExpression> rParams)
        {
            // Only a literal first argument is mapped. Its SQL_TSI_ name becomes a lowercase
            // string value; for example, SQL_TSI_DAY becomes 'day'.
            if (rParams != null && rParams.Size() > 0 && rParams.Get(0) is SqlLiteralExpression)
            {
                string rOdbcFunction = ((SqlLiteralExpression)rParams.Get(0)).GetLiteralValue();
                string rOdbcParam = "";
                if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_FRAC_SECOND"))
                {
                    rOdbcParam = "millisecond";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_SECOND"))
                {
                    rOdbcParam = "second";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_MINUTE"))
                {
                    rOdbcParam = "minute";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_HOUR"))
                {
                    rOdbcParam = "hour";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_DAY"))
                {
                    rOdbcParam = "day";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_WEEK"))
                {
                    rOdbcParam = "week";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_MONTH"))
                {
                    rOdbcParam = "month";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_QUARTER"))
                {
                    rOdbcParam = "quarter";
                }
                else if (StringUtil.Iq(rOdbcFunction, "SQL_TSI_YEAR"))
                {
                    rOdbcParam = "year";
                }
                // An unrecognized literal is left in place, untouched.
                if (!StringUtil.IsNullOrEmpty(rOdbcParam))
                {
                    rParams.Set(0, new SqlValueExpression(SqlValueType.STRING, rOdbcParam));
                }
            }
        }

        // Token: 0x040002F8 RID: 760
        protected internal IConnectionHost session;
    }
}
