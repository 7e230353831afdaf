using EvdeFen.Sql;

namespace OAuthClient {
    // 087's FormulaBuilder2 (090's name of it)
    /// <summary>
    /// Maps a parsed SQL expression tree to formula objects, recursing into operands so each child
    /// is built before its parent.
    /// </summary>
    internal class FormulaFactory : IFormulaBuilder {
        public IFormula Build(SqlExpression expr)
        {
            // Order of the type checks matters where types may derive from one another, since the
            // first match wins.
            if (expr is SqlValueExpression)
            {
                return new ValueFormula(expr.Evaluate());
            }
            if (expr is SqlOperationExpression)
            {
                SqlOperationExpression operationExpr = (SqlOperationExpression) expr;
                IFormula left = Build(operationExpr.GetLeft());
                SqlOperationType operator_ = operationExpr.GetOperator();
                IFormula right = Build(operationExpr.GetRight());
                return new ArithmeticFormula(left, operator_, right);
            }
            if (expr is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria) expr;
                // A FALSE comparison ignores both operands and becomes a constant boolean, so its
                // sides are never built.
                if (criteria.GetOperator() == ComparisonType.FALSE)
                {
                    return new ValueFormula(new SqlValue(SqlValueType.BOOLEAN, "FALSE"));
                }
                IFormula left = Build(criteria.GetLeft());
                ComparisonType operator_ = criteria.GetOperator();
                // A list on the right, as in IN (...), keeps one formula per item instead of a
                // single right operand.
                if (criteria.GetRight() is SqlExpressionList)
                {
                    SqlExpression[] rightExpressions = ((SqlExpressionList) criteria.GetRight()).GetExprList();
                    SqlFunctions.ItemList<IFormula> rightFormulas = new SqlFunctions.ItemList<IFormula>(rightExpressions.Length);
                    for (int i = 0; i < rightExpressions.Length; i++)
                    {
                        rightFormulas.Add(Build(rightExpressions[i]));
                    }
                    return new ComparisonFormula(left, operator_, rightFormulas);
                }
                else
                {
                   IFormula right = Build(criteria.GetRight());
                   return new ComparisonFormula(left, operator_, right);
                }
            }
            if (expr is SqlFormulaColumn)
            {
                return BuildFormulaColumn((SqlFormulaColumn) expr);
            }
            if (expr is SqlGeneralColumn)
            {
                return new ColumnFormula((SqlGeneralColumn) expr);
            }
            if (expr is SqlConstantColumn)
            {
                return BuildConstant((SqlConstantColumn) expr);
            }
            // An operation column is unwrapped and built from its inner expression, adding no
            // formula node of its own.
            if (expr is SqlOperationColumn)
            {
                return Build(((SqlOperationColumn) expr).GetExpr());
            }
            if (expr is SqlConditionNot)
            {
                return new NotFormula(Build(((SqlConditionNot) expr).GetCondition()));
            }
            if (expr is SqlCondition)
            {
                SqlCondition condition = (SqlCondition) expr;
                IFormula left = Build(condition.GetLeft());
                SqlLogicalOperator operator_ = condition.GetLogicOp();
                IFormula right = Build(condition.GetRight());
                return new LogicalFormula(left, operator_, right);
            }
            if (expr is SqlSubQueryColumn)
            {
                return new SubQueryFormula((SqlSubQueryColumn) expr);
            }
            if (expr is SqlSubQueryExpression)
            {
                return new SubQueryFormula(new SqlSubQueryColumn((SqlSubQueryExpression) expr));
            }
            // When interval expressions are enabled they yield null; when the option is off they
            // fall through and end in the unsupported-expression error.
            if (expr is SqlIntervalExpression && DataAccessFactory.GlobalConfig.GetConfigAsBoolean(DbOptions.SupportIntervalExpressions, false))
            {
                return null;
            }
            if (expr is SqlLiteralExpression)
            {
                return new StringConstantFormula(((SqlLiteralExpression) expr).GetLiteralValue());
            }
            if (expr is SqlConditionExists)
            {
                // EXISTS is read as a column holding the subquery's result rather than evaluated
                // here.
                return new ColumnFormula(new SqlSubQueryColumn(new SqlSubQueryExpression(((SqlConditionExists) expr).GetSubQuery())));
            }
            // A null expression gives a null formula; the null check comes last, so only a null
            // reaching this point returns null.
            if (expr == null)
            {
                return null;
            }
            throw ErrorFactory2.a("Formula", "Unsupported expression.");
        }

        /// <summary>
        /// Parameters are laid out as [initial, when1, then1, when2, then2, ..., else?]; a null
        /// first slot means a searched CASE with no initial value.
        /// </summary>
        protected internal IFormula BuildCaseFormula(SqlFormulaColumn expr)
        {
            SqlCollection<SqlExpression> parameters = expr.GetParameters();
            IFormula initialExpr = null;
            if (parameters.Size() == 0)
            {
                throw ErrorFactory2.a("Formula", "Invalid CASE clause.");
            }
            // Capacity is the pair count, e.g. 6 parameters give (6 - 1) / 2 = 2 WHEN/THEN pairs.
            SqlFunctions.ItemList<ConditionalFormula> whenExpressions = new SqlFunctions.ItemList<ConditionalFormula>((parameters.Size() - 1) / 2);
            SqlExpression element = parameters.Get(0);
            if (element != null)
            {
                initialExpr = Build(element);
            }
            IFormula elseExpr = null;
            int i = 1;
            // The loop consumes pairs while at least two slots remain, so one trailing slot is
            // left for ELSE.
            while (i + 1 < parameters.Size())
            {
                element = parameters.Get(i++);
                IFormula whenExpr = Build(element);
                if (i < parameters.Size())
                {
                    IFormula thenExpr = Build(parameters.Get(i++));
                    whenExpressions.Add(new ConditionalFormula(whenExpr, thenExpr));
                }
                else
                {
                    throw ErrorFactory2.a("Formula", "It expects the THEN clause.");
                }
            }
            // A single leftover slot is the ELSE, wrapped as a condition that is always true so it
            // matches when reached.
            if (i < parameters.Size())
            {
                IFormula element2 = Build(parameters.Get(i));
                elseExpr = new ConditionalFormula(ValueFormula.TrueConstant, element2);
            }
            return new CaseFormula(expr, initialExpr, whenExpressions, elseExpr);
        }

        protected internal virtual IFormula BuildConstant(SqlConstantColumn constColumn)
        {
            return new ValueFormula(constColumn.Evaluate());
        }

        protected internal virtual IFormula BuildFormulaColumn(SqlFormulaColumn formatColumn)
        {
            string functionName = formatColumn.GetColumnName();
            // CASE is handled before parameters are built because its parameters need pair-wise
            // grouping, not a flat list.
            if (SqlFunctions.StringUtil2.ch("CASE", functionName))
            {
                return BuildCaseFormula(formatColumn);
            }
            SqlCollection<SqlExpression> parameters = formatColumn.GetParameters();
            SqlFunctions.ItemList<IFormula> formulas = new SqlFunctions.ItemList<IFormula>(parameters.Size());
            for (int i = 0; i < parameters.Size(); i++)
            {
                formulas.Add(Build(parameters.Get(i)));
            }
            if (SqlFunctions.StringUtil2.ch("CAST", functionName))
            {
                return new CastFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("GREATEST", functionName))
            {
                return new GreatestFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("LEAST", functionName))
            {
                return new LeastFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("EXPR", functionName))
            {
                return new ExprFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("ISNULL", functionName))
            {
                return new IsNullFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("SUM", functionName))
            {
                return new SumFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("AVG", functionName))
            {
                return new AverageFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("NEGATE", functionName))
            {
                return new NegateFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("_ROW_NUMBER_", functionName))
            {
                return new RowNumberFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("MOD", functionName))
            {
                return new ModFormula(formatColumn, formulas);
            }
            else if (SqlFunctions.StringUtil2.ch("JSON_EXTRACT", functionName) || SqlFunctions.StringUtil2.ch("JSON_COUNT", functionName)
                    || SqlFunctions.StringUtil2.ch("JSON_SUM", functionName) || SqlFunctions.StringUtil2.ch("JSON_MIN", functionName) || SqlFunctions.StringUtil2.ch("JSON_MAX", functionName))
            {
                return new JsonFormula(formatColumn, functionName, formulas);
            }
            // Names not matched above fall back to a generic function resolved later through the
            // evaluation context.
            return new FormulaWithFunction(formatColumn, formatColumn.GetColumnName(), formulas);
        }

        public static FormulaFactory Instance = new FormulaFactory();
    }
}
