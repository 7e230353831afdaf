using System.Collections.Generic;

namespace EvdeFen.Sql
{
	// The REST driver's call (RESTCommand.FillDeriveParameters): the parameters that a parsed statement names.
	public static partial class SqlUtilities
	{
		/// <summary>
		/// Adds to the list a parameter (@name or ?) for each parameter value of the statement, in the order they stand:
		/// select list, FROM (joins, nested queries), WHERE, GROUP BY, HAVING, ORDER BY, LIMIT/OFFSET, the values of an
		/// INSERT or UPDATE; sub-queries are walked too. A parameter keeps its name (as written) and no value.
		/// </summary>
		public static void CollectParameters(SqlStatement statement, List<QueryParameter> parameters)
		{
			if (statement == null)
			{
				return;
			}
			if (statement.GetColumns() != null)
			{
				foreach (SqlColumn column in statement.GetColumns())
				{
					CollectParameters(column, parameters);
				}
			}
			CollectParameters(statement.GetTable(), parameters);
			SqlSelectStatement select = statement as SqlSelectStatement;
			CollectParameters(statement.GetCriteria(), parameters);
			if (select != null)
			{
				if (select.GetGroupBy() != null)
				{
					foreach (SqlExpression e in select.GetGroupBy())
					{
						CollectParameters(e, parameters);
					}
				}
				CollectParameters(select.GetHavingClause(), parameters);
				if (select.GetOrderBy() != null)
				{
					foreach (SqlOrderSpec spec in select.GetOrderBy())
					{
						CollectParameters(spec.GetExpr(), parameters);
					}
				}
				CollectParameters(select.GetLimitExpr(), parameters);
				CollectParameters(select.GetOffsetExpr(), parameters);
			}
			IEnumerable<SqlExpression> values = statement is SqlInsertStatement ? ((SqlInsertStatement)statement).GetValues().SelectMany(row => row)
				: statement is SqlUpdateStatement ? ((SqlUpdateStatement)statement).GetValues() : null;
			if (values != null)
			{
				foreach (SqlExpression e in values)
				{
					CollectParameters(e, parameters);
				}
			}
		}

		private static void CollectParameters(SqlTable table, List<QueryParameter> parameters)
		{
			for (SqlTable t = table; t != null; t = t.GetJoin() == null ? null : t.GetJoin().GetTable())
			{
				CollectParameters(t.GetQuery(), parameters);
				CollectParameters(t.GetNestedJoin(), parameters);
				if (t.GetJoin() != null)
				{
					CollectParameters(t.GetJoin().GetCondition(), parameters);
				}
			}
		}

		private static void CollectParameters(SqlConditionNode node, List<QueryParameter> parameters)
		{
			if (node is SqlCondition c)
			{
				CollectParameters(c.GetLeft(), parameters);
				CollectParameters(c.GetRight(), parameters);
			}
			else if (node is SqlConditionNot not)
			{
				CollectParameters(not.GetCondition(), parameters);
			}
			else if (node is SqlConditionExists exists)
			{
				CollectParameters(exists.GetSubQuery(), parameters);
			}
			else if (node is SqlConditionInSelect inSelect)
			{
				CollectParameters(inSelect.GetLeft(), parameters);
				CollectParameters(inSelect.GetRightQuery(), parameters);
			}
			else if (node is SqlCriteria criteria)
			{
				CollectParameters(criteria.GetLeft(), parameters);
				CollectParameters(criteria.GetRight(), parameters);
				if (criteria.GetValues() != null)
				{
					foreach (SqlExpression e in criteria.GetValues())
					{
						CollectParameters(e, parameters);
					}
				}
			}
		}

		private static void CollectParameters(SqlExpression expression, List<QueryParameter> parameters)
		{
			if (expression is SqlValueExpression value)
			{
				if (value.IsParameter())
				{
					parameters.Add(new QueryParameter(value.GetParameterName(), null));
				}
			}
			else if (expression is SqlOperationExpression operation)
			{
				CollectParameters(operation.GetLeft(), parameters);
				CollectParameters(operation.GetRight(), parameters);
			}
			else if (expression is SqlSubQueryExpression sub)
			{
				CollectParameters(sub.GetQuery(), parameters);
			}
			else if (expression is SqlFormulaColumn formula)
			{
				if (formula.GetParameters() != null)
				{
					foreach (SqlExpression e in formula.GetParameters())
					{
						CollectParameters(e, parameters);
					}
				}
			}
			else if (expression is SqlConditionNode node)
			{
				CollectParameters(node, parameters);
			}
			else if (expression is SqlColumn column && column.GetExpr() != null && column.GetExpr() != expression)
			{
				CollectParameters(column.GetExpr(), parameters);
			}
		}
	}
}
