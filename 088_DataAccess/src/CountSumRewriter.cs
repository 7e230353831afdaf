/*
 * Rewrites a single-table SELECT into a nested query when every column is COUNT or SUM of the
 * integer 1 and the HAVING compares such an aggregate with an integer constant: the inner SELECT
 * computes one COUNT(*), and the outer SELECT filters that count with WHERE. BuildStatement runs
 * the guards, and IsCountOrSumOfOne checks each aggregate and records server-side ones in
 * aggregateColumns. RewriteHaving turns the HAVING comparison into a comparison on the count
 * column. A null from any step means no rewrite.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 *  HAVINGでのCOUNT(*)/SUM(1)最適化処理
	 */
	internal sealed class CountSumRewriter : TableFunctionResolver
	{

		private static string SUM = "SUM";
		private static string COUNT = "COUNT";

		private const int INTEGER_TYPE = 11;

		/// <summary>
		/// Filled as a side effect of IsCountOrSumOfOne, by both the column scan and RewriteHaving.
		/// It is never cleared here, so its contents build up across calls on the same instance.
		/// </summary>
		private ItemList2<SqlFormulaColumn> aggregateColumns = new ItemList2<SqlFormulaColumn>();

		public CountSumRewriter(FormulaQuery store, IFunctionResolver g) : base(store, g)
		{
		}

		private SqlFormulaColumn CreateCountColumn()
		{
			SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();

			parameters.Add(new SqlWildcardColumn());

			return new SqlFormulaColumn(COUNT, parameters);
		}

		override protected SqlQueryStatement BuildStatement(FormulaQuery store)
		{
			SqlQueryStatement query = store.GetQuery().GetQuery().GetSelect();
			if (!(query is SqlSelectStatement))
			{
				return null;
			}
			if (query.GetGroupBy() != null && query.GetGroupBy().Size() > 0)
			{
				return null;
			}
			if (query.GetOrderBy() != null && query.GetOrderBy().Size() > 0)
			{
				return null;
			}
			SqlTable table = query.GetTable();
			if (table.HasJoin() || table.IsNestedQueryTable() || table.IsNestedJoinTable() || table.IsFunctionValueTable())
			{
				return null;
			}
			foreach (SqlColumn column in query.GetColumns())
			{
				if (!this.IsCountOrSumOfOne(column))
				{
					return null;
				}
			}
			// Must run after the column loop and before the aggregateColumns check, because
			// RewriteHaving also adds to aggregateColumns. A HAVING that is not a single
			// comparison yields null and stops the rewrite.
			SqlCriteria criteria = RewriteHaving(((SqlSelectStatement)query).GetHavingClause());
			if (criteria == null)
			{
				return null;
			}
			// Zero recorded aggregates means none of the accepted COUNT/SUM calls passed
			// IsServerSideCall, and the query is left as it is.
			if (aggregateColumns.tG() == 0)
			{
				return null;
			}
			// Example: SELECT COUNT(1) AS n FROM t HAVING SUM(1) >= 3 becomes an outer SELECT over
			// a nested (SELECT COUNT(*) FROM t). The outer SELECT reads the count column as n,
			// with the WHERE comparing that count against 3.
			SqlSelectStatement innerSelect = (SqlSelectStatement)query.Clone();
			SqlTable newTable = new SqlTable((SqlQueryStatement)innerSelect,
					query.GetTableName(), query.GetTable()
							.GetAlias());
			SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn col in query.GetColumns())
			{
				// Every outer column reads the same count column and keeps only its own alias.
				SqlGeneralColumn genCol = new SqlGeneralColumn(newTable, GetCountColumn()
						.GetAlias(), col.GetAlias());
				outerColumns.Add(genCol);
			}
			SqlSelectStatement outerSelect = (SqlSelectStatement)query.Clone();
			outerSelect.SetHavingClause(null);
			SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
			innerColumns.Add(GetCountColumn());
			innerSelect.SetHavingClause(null);
			innerSelect.SetColumns(innerColumns);
			outerSelect.SetTable(newTable);
			outerSelect.SetCriteria(criteria);
			outerSelect.SetColumns(outerColumns);
			return outerSelect;
		}

		/// <summary>
		/// Builds a new COUNT(*) node on each call instead of sharing one instance.
		/// </summary>
		private SqlFormulaColumn GetCountColumn()
		{
			return CreateCountColumn();
		}


			/// <summary>
			/// With requireOne false, any integer constant passes; with true, only the value 1
			/// does. An expression that does not evaluate to a value of INTEGER_TYPE fails either
			/// way.
			/// </summary>
			private bool IsIntegerConstant(SqlExpression aColumn, bool requireOne)
			{
				SqlValue value = aColumn.Evaluate();
				if (value != null && value.GetDataType() == INTEGER_TYPE)
				{
					if (!requireOne || value.GetValueAsInt(-1000) == ((int)(1)))
					{
						return true;
					}
				}
				return false;
			}


		private bool IsCountOrSumOfOne(SqlExpression aColumn)
		{
			IFunction function = ResolveAggregate(aColumn);
			if (function == null)
			{
				return false;
			}
			if (
				SqlNames.NamesEqual(function.GetName(), COUNT) || SqlNames.NamesEqual(function.GetName(), SUM))
			{
				// Requires exactly one parameter that is the integer 1, so COUNT(1) and SUM(1)
				// pass while COUNT(x) or SUM(2) do not.
				SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)aColumn)
						.GetParameters();
				if (parameters != null && parameters.Size() == 1 && this.IsIntegerConstant(parameters.Get(0), true))
				{
					// A matching aggregate is accepted even when it is not recorded; only
					// server-side calls are added.
					if (IsServerSideCall(function))
					{
						aggregateColumns.Add((SqlFormulaColumn)aColumn);
					}
					return true;
				}
			}
			return false;
		}


		/**
		 *  HAVING条件をCOUNT列との比較に置き換える
		 */
		private SqlCriteria RewriteHaving(SqlConditionNode aCriteria)
		{
			SqlCriteria ol;
			if (!(aCriteria is SqlCriteria))
			{
				return null;
			}
			ol = (SqlCriteria)aCriteria;
			// Either operand order is accepted: COUNT(1) > 5 keeps the count on the left and 5 <
			// COUNT(1) keeps it on the right. The operator is copied unchanged, so the comparison
			// keeps its meaning.
			if (IsCountOrSumOfOne(ol.GetLeft()) && IsIntegerConstant(ol.GetRight(), false))
			{
				return new SqlCriteria(new SqlGeneralColumn(GetCountColumn().GetAlias()), ol.GetOperator(),
						ol.GetRight());
			}
			if (IsCountOrSumOfOne(ol.GetRight()) && IsIntegerConstant(ol.GetLeft(), false))
			{
				return new SqlCriteria(ol.GetLeft(), ol.GetOperator(),
						new SqlGeneralColumn(GetCountColumn().GetAlias()));
			}
			return null;
		}
	}

}
