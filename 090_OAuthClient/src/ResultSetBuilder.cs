using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The inputs of a table's script for a statement, like 087's ArgumentBuilder (V): for an INSERT, UPDATE, UPSERT or
	/// DELETE the values of its columns, and the values that its WHERE sets by equality (all its conditions joined by
	/// AND; with EnableLooseCriteriaEvaluation every column compared to a value, whatever the operator), each under its
	/// column's name as text (a parameter's value, a literal's text, a list as "(a,'b')"). A statement with no known
	/// type for a table's command is refused. l(true) leaves out the columns whose info gives no value.
	/// </summary>
	internal sealed class ResultSetBuilder
	{
		private readonly IConnection connection;
		private bool skipEmptyValues;
		private SqlParser query;

		public ResultSetBuilder(IConnection connection)
		{
			this.connection = connection;
		}

		public void l(bool skip) { this.skipEmptyValues = skip; }

		public HeaderCollection V(SQLQuery sqlQuery, QueryParameterCollection parameters)
		{
			this.query = sqlQuery.GetQuery();
			HeaderCollection values = new HeaderCollection();
			if (sqlQuery.GetCommandType() == 4 || this.query.IsStoredProcedure())
			{
				return values;
			}
			EvdeFen.Sql.StatementType type = this.query.GetStatementType();
			if (type == EvdeFen.Sql.StatementType.UNKNOWN)
			{
				throw ErrorFactory.Y("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
			}
			int operation = type == EvdeFen.Sql.StatementType.UPDATE ? 2 : type == EvdeFen.Sql.StatementType.INSERT || type == EvdeFen.Sql.StatementType.UPSERT ? 1 : type == EvdeFen.Sql.StatementType.DELETE ? 3 : 0;
			SqlStatement statement = this.query.GetStatement();
			if (statement == null || ProviderUtilities.HasSelectSubquery(statement))
			{
				return values;
			}
			if (statement.GetColumns() != null && operation != 0)
			{
				foreach (SqlColumn column in statement.GetColumns())
				{
					if (column is SqlGeneralColumn)
					{
						this.AddValue(values, (SqlGeneralColumn)column, null, parameters, true);
					}
				}
			}
			if (statement.GetCriteria() != null)
			{
				if (this.connection.GetBoolOption("EnableLooseCriteriaEvaluation", false))
				{
					this.CollectLoose(values, statement.GetCriteria(), parameters);
				}
				else
				{
					this.CollectStrict(values, statement.GetCriteria(), parameters);
				}
			}
			return values;
		}

		private void CollectLoose(HeaderCollection values, SqlExpression expression, QueryParameterCollection parameters)
		{
			if (expression is SqlConditionNot)
			{
				this.CollectLoose(values, ((SqlConditionNot)expression).GetCondition(), parameters);
			}
			else if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				if (criteria.GetLeft() is SqlGeneralColumn)
				{
					this.AddValue(values, (SqlGeneralColumn)criteria.GetLeft(), criteria.GetRight(), parameters, false);
				}
			}
			else if (expression is SqlCondition)
			{
				this.CollectLoose(values, ((SqlCondition)expression).GetLeft(), parameters);
				this.CollectLoose(values, ((SqlCondition)expression).GetRight(), parameters);
			}
		}

		private bool CollectStrict(HeaderCollection values, SqlExpression expression, QueryParameterCollection parameters)
		{
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				if (criteria.GetOperator() == ComparisonType.EQUAL && criteria.GetLeft() is SqlGeneralColumn)
				{
					this.AddValue(values, (SqlGeneralColumn)criteria.GetLeft(), criteria.GetRight(), parameters, false);
				}
			}
			else if (expression is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)expression;
				if (condition.GetLogicOp() != SqlLogicalOperator.And)
				{
					values.Clear();
					return false;
				}
				return this.CollectStrict(values, condition.GetLeft(), parameters) && this.CollectStrict(values, condition.GetRight(), parameters);
			}
			return true;
		}

		private void AddValue(HeaderCollection values, SqlGeneralColumn column, SqlExpression expression, QueryParameterCollection parameters, bool allowMultiple)
		{
			string name = column.GetColumnName();
			if (expression == null)
			{
				expression = column.GetValueExpr();
			}
			if (this.skipEmptyValues && !this.HasInfoValue(column))
			{
				return;
			}
			string text;
			if (SqlFunctions.AliasHelper.IsParameterExpression(expression))
			{
				QueryParameter parameter = ProviderUtilities.FindParameterByName(parameters, ((SqlValueExpression)expression).GetParameterName());
				if (parameter == null || parameter.GetOriginalValue() == null || values.ContainsKey(name))
				{
					return;
				}
				text = this.connection.GetTimeFormat().Dy(parameter.GetOriginalValue());
			}
			else if (expression is SqlExpressionList)
			{
				List<string> items = new List<string>();
				foreach (SqlExpression item in ((SqlExpressionList)expression).GetExprList())
				{
					SqlValue value = item.Evaluate();
					string itemText = value.GetValueAsString("");
					items.Add(value.GetValueType() == SqlValueType.STRING || value.GetValueType() == SqlValueType.DATETIME ? "'" + itemText + "'" : itemText);
				}
				text = "(" + string.Join(",", items) + ")";
			}
			else if (expression is SqlValueExpression)
			{
				SqlValue value = expression.Evaluate();
				if (value == null || value.GetValueType() == SqlValueType.NULL)
				{
					return;
				}
				text = value.GetValueAsString(null);
			}
			else
			{
				return;
			}
			if (text == null)
			{
				return;
			}
			object held = values.k(name);
			if (held != null && allowMultiple)
			{
				ItemList<string> list = held as ItemList<string>;
				if (list == null)
				{
					list = new ItemList<string>();
					list.Add((string)held);
					values.t(name, list);
				}
				list.Add(text);
				return;
			}
			values.t(name, text);
		}

		/// <summary>True when the column's info gives a value (info:value of the table's columns).</summary>
		private bool HasInfoValue(SqlGeneralColumn column)
		{
			SqlTable table = this.query.GetStatement().GetTable();
			foreach (ColumnInfo info in this.connection.GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()))
			{
				if (string.Equals(info.GetColumnName(), column.GetColumnName(), System.StringComparison.OrdinalIgnoreCase))
				{
					return !StringUtil2.Tk(info.GetExtraInfo("info:value"));
				}
			}
			return false;
		}
	}
}
