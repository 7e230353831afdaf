// PreEvaluator, the statement's pre-evaluation (StatementBase.PreEvaluate), like 087's FormulaConstantFolder, its
// readable twin at the same call: an expression whose value is constant is replaced by that value before the
// statement goes to the service (a client-side, non-aggregate function with a constant result, or a constant
// arithmetic operation; a function without arguments whose value the context already evaluated takes it), a select
// column so folded becomes a constant column under its alias, and in the select list an EXISTS is run and becomes
// true or false. The engine's SqlValue carries no native type, so a folded CAST keeps only its data type.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class PreEvaluator : SqlModifier {
        private readonly ODataConnection2 connection;
        private readonly IFormulaBuilder formulaBuilder;
        private FormulaEvaluationContext evaluationContext;

        public PreEvaluator(ODataConnection2 connection) {
            this.connection = connection;
            this.formulaBuilder = connection.GetFormulaBuilder();
        }

        protected override SqlExpression Visit(SqlExpression expression) {
            if (expression is SqlFormulaColumn || expression is SqlOperationColumn || expression is SqlOperationExpression) {
                SqlValueExpression value = EvaluateConstant(expression);
                if (value != null) {
                    return value;
                }
            } else if (expression is SqlConditionExists && _clause == CLAUSE_TYPE.COLUMNS) {
                SqlQueryStatement subQuery = ((SqlConditionExists)expression).GetSubQuery();
                if (subQuery != null) {
                    IResultSet rows = null;
                    try {
                        rows = new QueryRunner().CreateParserWith(connection, new SqlParser(null, subQuery, StatementType.SELECT)).ExecuteQuery2(null);
                        return new SqlValueExpression(SqlValueType.BOOLEAN, rows.Next() ? "true" : "false");
                    } finally {
                        if (rows != null) {
                            try { rows.Close(); } catch (Exception) { }
                        }
                    }
                }
            }
            return base.Visit(expression);
        }

        protected override SqlColumn Visit(SqlColumn column) {
            if (_clause == CLAUSE_TYPE.COLUMNS) {
                if (column is SqlGeneralColumn) {
                    SqlGeneralColumn general = (SqlGeneralColumn)column;
                    if (general.GetValueExpr() is SqlFormulaColumn) {
                        return new SqlGeneralColumn(general.GetTable(), general.GetColumnName(), (string)null, Visit(general.GetValueExpr()));
                    }
                } else if (column is SqlFormulaColumn || column is SqlOperationColumn) {
                    SqlValueExpression value = EvaluateConstant(column);
                    if (value != null) {
                        return new SqlConstantColumn(column.GetAlias(), value);
                    }
                }
            }
            return base.Visit(column);
        }

        private SqlValueExpression EvaluateConstant(SqlExpression expression) {
            IFormula formula = formulaBuilder.Build(expression);
            bool constant;
            if (expression is SqlFormulaColumn) {
                IFunction function = null;
                try {
                    function = formula.GetFunction(GetEvaluationContext());
                } catch (Exception) {
                }
                // Only a client-side, non-aggregate function whose result is constant is folded.
                constant = function != null && !function.IsServerSideFunction() && !function.IsAggregateFunction() && formula.ResultIsConstant();
            } else {
                constant = formula.ResultIsConstant();
            }
            if (!constant) {
                return null;
            }
            try {
                object value = null;
                SqlFormulaColumn function = expression as SqlFormulaColumn;
                if (function != null && function.GetParameters().Size() == 0 && evaluationContext.GetPreEvaluateValues().ContainsKey(function.GetColumnName())) {
                    value = evaluationContext.GetPreEvaluateValues()[function.GetColumnName()];
                }
                if (value == null) {
                    value = formula.Evaluate(evaluationContext, null);
                }
                return new SqlValueExpression(new SqlValue(formula.GetResultDataType(evaluationContext).DataType, value, connection.GetDateTimeFormats()));
            } catch (Exception) {
                return null;
            }
        }

        private FormulaEvaluationContext GetEvaluationContext() {
            if (evaluationContext == null) {
                evaluationContext = new ProviderFormulaContext(connection, _statement, null);
            }
            return evaluationContext;
        }
    }
}
