/*
 * Rewrites a single-table SELECT whose columns are all MIN, or all MAX, of the same column into an
 * ordered LIMIT 1 subquery wrapped by that aggregate. BuildStatement applies the guards, and
 * IsMinMaxOfColumn checks each column and collects in FIX the aggregates that are not server-side
 * calls. The collected aggregates then drive the rewrite. CreateCall builds an executor only when
 * the query evaluation reports a result and, for a partial one, only when the order can be pushed
 * down.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 *  MIN/MAX(カラム名)をORDER BY + LIMIT 1に置き換える最適化処理
	 */
	internal sealed class MinMaxRewriter : TableFunctionResolver
	{

		private static string MIN = "MIN";
		private static string MAX = "MAX";

		/// <summary>
		/// Filled by IsMinMaxOfColumn and never cleared here, so repeated scans on one instance add
		/// to it.
		/// </summary>
		private ItemList2<SqlFormulaColumn> FIX = new ItemList2<SqlFormulaColumn>();

		public MinMaxRewriter(FormulaQuery store, IFunctionResolver b) : base(store, b)
		{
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
				SqlSelectStatement selectStatement = (SqlSelectStatement)query;
				if (selectStatement.GetHavingClause() != null)
				{
					return null;
				}
				SqlCollection<SqlTable> tables = selectStatement.GetTables();
				if (tables == null || tables.Size() != 1)
				{
					return null;
				}
				SqlTable sqlTable = query.GetTable();
				if (sqlTable.HasJoin() || sqlTable.IsNestedQueryTable() || sqlTable.IsNestedJoinTable() || sqlTable.IsFunctionValueTable())
				{
					return null;
				}
				SqlGeneralColumn col = null;
				SqlFormulaColumn fCol = null;
				SqlCollection<SqlColumn> innerColumns = null;
				foreach (SqlColumn column in query.GetColumns())
				{
					if (!this.IsMinMaxOfColumn(column))
					{
						return null;
					}
				}
				// All collected aggregates must use the same function and the same column name;
				// MIN(a) with MAX(a), or MIN(a) with MIN(b), ends the rewrite.
				using (ItemEnumerator<SqlFormulaColumn> it = FIX.i())
				{
					while (it.MoveNext())
					{
						SqlFormulaColumn f = it.Current;
						SqlCollection<SqlExpression> parameters = f.GetParameters();
						if (parameters == null || parameters.Size() > 1)
						{
							return null;
						}
						SqlExpression param = parameters.Get(0);
						if (!(param is SqlGeneralColumn))
						{
							return null;
						}
						SqlGeneralColumn genCol = (SqlGeneralColumn)param;
						if (col == null)
						{
							col = genCol;
							fCol = f;
						}
						else
						{
							if (!SqlNames.NamesEqual(col.GetColumnName(), genCol.GetColumnName()) || !SqlNames.NamesEqual(fCol.GetColumnName(), f.GetColumnName()))
							{
								return null;
							}
						}
						// Each inner column selects the bare column under the aggregate's alias,
						// so MIN(price) AS lo becomes price AS lo.
						SqlColumn innerColumn = new SqlGeneralColumn(
								(SqlTable)sqlTable.Clone(), genCol
										.GetColumnName(), f.GetAlias());
						if (innerColumns == null)
						{
							innerColumns = new SqlCollection<SqlColumn>();
						}
						innerColumns.Add(innerColumn);
					}
				}
				// No collected aggregates means every item was server-side, so no rewrite; nor when
				// some were, since the rewritten query would drop them.
				if (col == null || innerColumns.Size() != query.GetColumns().Size())
				{
					return null;
				}
				bool isMin = SqlNames.NamesEqual(fCol.GetColumnName(), MIN);
				// Example: SELECT MIN(price) AS lo FROM items becomes SELECT MIN(lo) FROM (SELECT
				// price AS lo FROM items ORDER BY price ASC LIMIT 1). MAX sorts descending
				// instead.
				SqlSelectStatement select = (SqlSelectStatement)selectStatement.Clone();
				select.SetColumns(innerColumns);
				SqlOrderSpec spec = new SqlOrderSpec(new SqlGeneralColumn(
						(SqlTable)sqlTable.Clone(), col.GetColumnName()),
						isMin ? SortOrder.Asc : SortOrder.Desc, true, false);

				SqlCollection<SqlOrderSpec> orderSpecs = new SqlCollection<SqlOrderSpec>();
				orderSpecs.Add(spec);
				select.SetOrderBy(orderSpecs);
				select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "1"));
				SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
				foreach (SqlColumn works in innerColumns)
				{
					SqlCollection<SqlExpression> functionParameters = new SqlCollection<SqlExpression>();
					functionParameters.Add(new SqlGeneralColumn(works.GetAlias()));
					// Wrapping the subquery in the same aggregate keeps the one-row result: with
					// no matching rows the subquery is empty, and MIN or MAX over it still yields
					// a single NULL row, as the original query did.
					SqlFormulaColumn aFunction = new SqlFormulaColumn(isMin ? MIN : MAX, functionParameters);
					outerColumns.Add(aFunction);
				}
				// The nested table reuses the original table alias, and the outer statement uses
				// the original dialect processor.
				SqlTable bTable = new SqlTable(select, sqlTable.GetAlias());
				SqlSelectStatement outerSelect = new SqlSelectStatement(selectStatement.GetDialectProcessor());
				outerSelect.SetTable(bTable);
				outerSelect.SetColumns(outerColumns);
				return outerSelect;
			}



		private bool IsMinMaxOfColumn(SqlExpression aColumn)
		{
			IFunction function = ResolveAggregate(aColumn);
			if (function == null)
			{
				return false;
			}
			if (SqlNames.NamesEqual(function.GetName(), MIN) || SqlNames.NamesEqual(function.GetName(), MAX))
			{
				SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)aColumn).GetParameters();
				if (parameters != null && parameters.Size() == 1 && parameters.Get(0) is SqlGeneralColumn)
				{
					// Aggregates that are server-side calls are still accepted, so the scan goes
					// on, but they are not collected.
					if (!IsServerSideCall(function))
					{
						FIX.Add((SqlFormulaColumn)aColumn);
					}
					return true;
				}
			}
			return false;
		}

		protected override QueryExecutor2 CreateCall(QueryContext server, FormulaQuery store, bool b)
		{
			SQLQuery query = store.GetQuery();
			IQueryEvaluationResult result = server.yO(query);
			ResultInfo resultInfo = result.GetResultInfo();
			// ResultInfo.None gives no executor, and Partial gives one only when the analyzer
			// allows pushing the order down. Any other value goes straight to the base call.
			if (resultInfo != ResultInfo.None)
			{
				if (resultInfo == ResultInfo.Partial)
				{
					StatementOperationAnalyzer analyzer = new StatementOperationAnalyzer(query.GetQuery().GetStatement(), server.ys(), server.yj());
					analyzer.Analyze(result, false);
					DataAccessBase3.p(result, analyzer.GetRank());
					if (!analyzer.CanPushDownOrder())
					{
						return null;
					}
				}
			}
			else
			{
				return null;
			}

			return base.CreateCall(server, store, b);
		}
	}

}
