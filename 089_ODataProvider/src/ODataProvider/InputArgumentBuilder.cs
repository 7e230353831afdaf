// InputArgumentBuilder, the input arguments of a query that RdsConnection hands to
// sys_data.rsd when the connection asks for them (DbOptions.RequiresInputArgs), like its twin 087's ArgumentBuilder
// (only Build, 087's BuildValues, and what it runs): a query of another command type than a stored procedure gives the
// values of its statement's columns (INSERT/UPSERT 1, UPDATE 2, DELETE 3, GETDELETED 4) and of its criteria (only
// equality criteria joined by AND; any equality found under a NOT, AND or OR with EnableLooseCriteriaEvaluation); a
// parameter's bound value, a literal, or a list "(a,'b')"; a column given twice keeps both values. An unparsed query
// is refused. Plainest form: values are taken as text (087 also reformats date texts through the connection's converters).
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider
{
    internal sealed class InputArgumentBuilder
    {
        private readonly IDataConnection2 connection;

        public InputArgumentBuilder(IDataConnection2 connection)
        {
            this.connection = connection;
        }

        public ArgumentList Build(SQLQuery sqlQuery, QueryParameterCollection parameters)
        {
            SqlParser query = sqlQuery.GetQuery();
            ArgumentList result = new ArgumentList();
            if (sqlQuery.GetCommandType() == 4 || query.IsStoredProcedure())
            {
                return result;
            }
            StatementType type = query.GetStatementType();
            if (type == StatementType.UNKNOWN)
            {
                throw new ConnectorException("ConnectionException", "Invalid statement for the command type specified.");
            }
            int operation = type == StatementType.UPDATE ? 2 : type == StatementType.INSERT || type == StatementType.UPSERT ? 1
                : type == StatementType.DELETE ? 3 : type == StatementType.GETDELETED ? 4 : 0;
            SqlStatement statement = query.GetStatement();
            if (statement == null || statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null
                || statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null
                || statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null)
            {
                return result;
            }
            if (statement.GetColumns() != null && operation != 0)
            {
                foreach (SqlColumn column in statement.GetColumns())
                {
                    if (column is SqlGeneralColumn)
                    {
                        AddValue(result, (SqlGeneralColumn)column, null, parameters, true);
                    }
                }
            }
            if (statement.GetCriteria() != null)
            {
                if (connection.GetBoolProperty("EnableLooseCriteriaEvaluation", false))
                {
                    CollectLoose(result, statement.GetCriteria(), parameters);
                }
                else
                {
                    CollectStrict(result, statement.GetCriteria(), parameters);
                }
            }
            return result;
        }

        private void CollectLoose(ArgumentList target, SqlExpression expression, QueryParameterCollection parameters)
        {
            if (expression is SqlConditionNot)
            {
                CollectLoose(target, ((SqlConditionNot)expression).GetCondition(), parameters);
            }
            else if (expression is SqlCriteria && ((SqlCriteria)expression).GetLeft() is SqlGeneralColumn)
            {
                AddValue(target, (SqlGeneralColumn)((SqlCriteria)expression).GetLeft(), ((SqlCriteria)expression).GetRight(), parameters, false);
            }
            else if (expression is SqlCondition)
            {
                CollectLoose(target, ((SqlCondition)expression).GetLeft(), parameters);
                CollectLoose(target, ((SqlCondition)expression).GetRight(), parameters);
            }
        }

        private bool CollectStrict(ArgumentList target, SqlExpression expression, QueryParameterCollection parameters)
        {
            if (expression is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)expression;
                if (criteria.GetOperator() == ComparisonType.EQUAL && criteria.GetLeft() is SqlGeneralColumn)
                {
                    AddValue(target, (SqlGeneralColumn)criteria.GetLeft(), criteria.GetRight(), parameters, false);
                }
            }
            else if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)expression;
                if (condition.GetLogicOp() != SqlLogicalOperator.And)
                {
                    target.Clear();
                    return false;
                }
                return CollectStrict(target, condition.GetLeft(), parameters) && CollectStrict(target, condition.GetRight(), parameters);
            }
            return true;
        }

        private static void AddValue(ArgumentList target, SqlGeneralColumn column, SqlExpression valueExpression, QueryParameterCollection parameters, bool allowMultiple)
        {
            string name = column.GetColumnName();
            if (valueExpression == null)
            {
                valueExpression = column.GetValueExpr();
            }
            string value = null;
            if (IsParameter(valueExpression))
            {
                object bound = BoundValue(parameters, ((SqlValueExpression)valueExpression).GetParameterName());
                if (bound != null && !target.ContainsKey(name))
                {
                    value = System.Convert.ToString(bound, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else if (valueExpression is SqlExpressionList)
            {
                List<string> items = new List<string>();
                foreach (SqlExpression item in ((SqlExpressionList)valueExpression).GetExprList())
                {
                    SqlValue itemValue = IsParameter(item) ? null : item.Evaluate();
                    object text = itemValue == null ? BoundValue(parameters, ((SqlValueExpression)item).GetParameterName()) : itemValue.GetValueAsString("");
                    bool quoted = itemValue == null ? text is string : itemValue.GetValueType() == SqlValueType.STRING || itemValue.GetValueType() == SqlValueType.DATETIME;
                    string s = System.Convert.ToString(text, System.Globalization.CultureInfo.InvariantCulture);
                    items.Add(quoted ? "'" + s + "'" : s);
                }
                value = "(" + string.Join(",", items) + ")";
            }
            else if (valueExpression is SqlValueExpression)
            {
                SqlValue evaluated = valueExpression.Evaluate();
                if (evaluated != null && evaluated.GetValueType() != SqlValueType.NULL)
                {
                    value = evaluated.GetValueAsString(null);
                }
            }
            if (value == null)
            {
                return;
            }
            object existing = target.ContainsKey(name) && allowMultiple ? target.Get(name) : null;
            if (existing is List<string>)
            {
                ((List<string>)existing).Add(value);
            }
            else if (existing != null)
            {
                target.Set(name, new List<string> { (string)existing, value });
            }
            else
            {
                target.Set(name, value);
            }
        }

        private static bool IsParameter(SqlExpression expression)
        {
            return expression is SqlValueExpression && ((SqlValueExpression)expression).IsParameter();
        }

        private static object BoundValue(QueryParameterCollection parameters, string name)
        {
            for (int i = 0; parameters != null && name != null && i < parameters.Size(); i++)
            {
                QueryParameter parameter = parameters.Get(i);
                if (parameter != null && parameter.GetName() != null && parameter.GetName().TrimStart('@') == name.TrimStart('@'))
                {
                    return parameter.GetOriginalValue();
                }
            }
            return null;
        }
    }
}
