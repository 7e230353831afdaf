using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>The columns of a condition, searched through formulas, operations, sub-queries and joins (087's
	/// ConditionColumnCollector, Statement.cs): UpdateCommand2 checks that the key columns are all in the WHERE.</summary>
	internal sealed class KeyColumnFinder
	{
		// 087's ConditionColumnCollector.CollectConditionColumns (UpdateCommand2.IsValidInWhere): the plain columns a condition names
		public static ItemList2<SqlColumn> C(SqlConditionNode condition)
		{
			ItemList2<SqlColumn> columns = new ItemList2<SqlColumn>();
			CollectFromCondition(columns, condition);
			return columns;
		}

		private static void CollectFromColumn(ItemList2<SqlColumn> columns, SqlColumn column)
		{
			if (column is SqlFormulaColumn)
			{
				foreach (SqlExpression parameter in ((SqlFormulaColumn)column).GetParameters())
				{
					CollectFromExpression(columns, parameter);
				}
				return;
			}
			// Formula parameters, subquery columns and operation columns are searched; only
			// general columns are added.
			if (column is SqlSubQueryColumn || column is SqlOperationColumn)
			{
				CollectFromExpression(columns, column.GetExpr());
			}
			else if (column is SqlGeneralColumn)
			{
				columns.Add(column);
			}
		}

		private static void CollectFromTable(ItemList2<SqlColumn> columns, SqlTable table)
		{
			CollectFromQuery(columns, table.GetQuery());
			SqlJoin join = table.GetJoin();
			if (join != null)
			{
				CollectFromCondition(columns, join.GetCondition());
				CollectFromTable(columns, join.GetTable());
				// Table-valued function arguments are visited only when the table has a join.
				foreach (SqlExpression valueFunction in table.GetTableValueFunction().GetValues())
				{
					CollectFromExpression(columns, valueFunction);
				}
			}
		}

		private static void CollectFromQuery(ItemList2<SqlColumn> columns, SqlQueryStatement query)
		{
			if (query is SqlSelectUnionStatement)
			{
				SqlSelectUnionStatement union = (SqlSelectUnionStatement)query;
				CollectFromQuery(columns, union.GetLeft());
				CollectFromQuery(columns, union.GetRight());
				return;
			}
			if (!(query is SqlSelectStatement))
			{
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement)query;
			foreach (SqlColumn column in select.GetColumns())
			{
				CollectFromColumn(columns, column);
			}
			CollectFromCondition(columns, select.GetCriteria());
			foreach (SqlTable table in select.GetTables())
			{
				CollectFromTable(columns, table);
			}
		}

		private static void CollectFromExpression(ItemList2<SqlColumn> columns, SqlExpression expression)
		{
			if (expression is SqlColumn)
			{
				CollectFromColumn(columns, (SqlColumn)expression);
				return;
			}
			if (expression is SqlSubQueryExpression)
			{
				CollectFromQuery(columns, ((SqlSubQueryExpression)expression).GetQuery());
				return;
			}
			if (expression is SqlOperationExpression)
			{
				CollectFromExpression(columns, ((SqlOperationExpression)expression).GetLeft());
				CollectFromExpression(columns, ((SqlOperationExpression)expression).GetRight());
				return;
			}
			if (expression is SqlConditionNode)
			{
				CollectFromCondition(columns, (SqlConditionNode)expression);
			}
			else
			{
				if (!(expression is SqlExpressionList))
				{
					return;
				}
				foreach (SqlExpression expr in ((SqlExpressionList)expression).GetExprList())
				{
					CollectFromExpression(columns, expr);
				}
			}
		}

		private static void CollectFromCondition(ItemList2<SqlColumn> columns, SqlConditionNode condition)
		{
			if (condition is SqlCondition)
			{
				SqlCondition simple = (SqlCondition)condition;
				CollectFromExpression(columns, simple.GetLeft());
				CollectFromExpression(columns, simple.GetRight());
			}
			else if (condition is SqlConditionNot)
			{
				SqlConditionNot not = (SqlConditionNot)condition;
				CollectFromExpression(columns, not.GetCondition());
			}
			else if (condition is SqlConditionExists)
			{
				SqlConditionExists exists = (SqlConditionExists)condition;
				CollectFromQuery(columns, exists.GetSubQuery());
			}
			else if (condition is SqlConditionInSelect)
			{
				SqlConditionInSelect inSelect = (SqlConditionInSelect)condition;
				CollectFromExpression(columns, inSelect.GetLeft());
				SqlExpression right = inSelect.GetRight();
				if (right != null)
				{
					CollectFromQuery(columns, ((SqlSubQueryExpression)right).GetQuery());
				}
			}
			else if (condition is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)condition;
				if (criteria.GetLeft() != null)
				{
					CollectFromExpression(columns, criteria.GetLeft());
					// For the PREDICT TRUE operator the right side is not visited.
					if (!SqlNames.NamesEqual("PREDICT TRUE", criteria.GetCustomOp()))
					{
						CollectFromExpression(columns, criteria.GetRight());
					}
				}
				CollectFromExpression(columns, criteria.GetEscape());
			}
		}
	}
}
