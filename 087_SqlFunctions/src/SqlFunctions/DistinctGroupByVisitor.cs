/*
 * Drops DISTINCT and GROUP BY from SELECTs whose FROM table is a source table, when its key
 * columns show them to be redundant. Derived tables, nested joins and EXISTS or IN subqueries are
 * visited with fresh visitors whose exceptions are swallowed. For a qualifying SELECT it loads the
 * table's key columns and uses KeyColumnComparer with SqlUtilities.FetchElement to pick columns
 * out of the select list and the GROUP BY list. It then compares the size of each pick with
 * keyColumns.CM().
 */
using EvdeFen.Sql;

using System;

namespace SqlFunctions
{
	internal sealed class DistinctGroupByVisitor : ISqlQueryVisitor
	{
		/// <summary>
		/// CompareTo returns 0 only for a general column whose name FindColumn locates among the
		/// key columns, and -1 for anything else.
		/// </summary>
		internal sealed class KeyColumnComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
		{
			private readonly ItemList<ColumnInfo> keyColumns;

			public KeyColumnComparer(ItemList<ColumnInfo> columns)
			{
				keyColumns = columns;
			}

			public int CompareTo(TColumn column)
			{
				if (!(column is SqlGeneralColumn))
				{
					return -1;
				}
				ColumnInfo columnInfo = FindColumn(column.GetColumnName());
				if (columnInfo == null)
				{
					return -1;
				}
				if (columnInfo.GetIsKey())
				{
					return 0;
				}
				return -1;
			}

			/// <summary>
			/// Linear scan using StringUtil2.ch that returns the first hit, or null.
			/// </summary>
			private ColumnInfo FindColumn(string columnName)
			{
				using (ItemEnumerator2<ColumnInfo> enumerator = keyColumns.i())
				{
					while (enumerator.MoveNext())
					{
						ColumnInfo columnInfo = enumerator.Current;
						if (StringUtil2.ch(columnName, columnInfo.GetColumnName()))
						{
							return columnInfo;
						}
					}
				}
				return null;
			}
		}

		private IDataMetadata metadata;

		public DistinctGroupByVisitor(IDataMetadata dataMetadata)
		{
			metadata = dataMetadata;
		}

		/// <summary>
		/// Each derived table gets a new visitor, so a failure inside it is swallowed without
		/// stopping the outer visit. Only the first joined table is visited here, and that Visit
		/// call walks its own joins.
		/// </summary>
		public void Visit(SqlTable table)
		{
			if (table.IsNestedQueryTable())
			{
				SqlQueryStatement query = table.GetQuery();
				try
				{
					query.Accept((ISqlQueryVisitor)new DistinctGroupByVisitor(metadata));
				}
				catch (Exception)
				{
				}
			}
			if (table.IsNestedJoinTable())
			{
				SqlTable nestedJoin = table.GetNestedJoin();
				Visit(nestedJoin);
			}
			if (table.HasJoin())
			{
				SqlJoin join = table.GetJoin();
				Visit(join.GetTable());
			}
		}

		public void Visit(SqlStatement statement)
		{
			if (!(statement is SqlSelectStatement))
			{
				return;
			}
			SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
			// Nothing is removed unless DISTINCT or a GROUP BY is present. Aggregates in the
			// select list or a non-source FROM table also end the check.
			if (!sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetGroupBy().Size() == 0)
			{
				return;
			}
			if (QueryAnalyzer.ContainsAggregate(sqlSelectStatement.GetColumns()))
			{
				return;
			}
			SqlTable table = statement.GetTable();
			if (!table.IsSourceTable())
			{
				return;
			}
			// If the metadata call throws, the array stays empty and no key columns are found. The
			// checks below then cannot pass, since they require a positive keyColumns.CM().
			ColumnInfo[] array = new ColumnInfo[0];
			try
			{
				array = metadata.GetColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch (Exception)
			{
			}
			ItemList<ColumnInfo> keyColumns = new ItemList<ColumnInfo>();
			ColumnInfo[] array2 = array;
			foreach (ColumnInfo columnInfo in array2)
			{
				if (columnInfo.GetIsKey())
				{
					keyColumns.Add(columnInfo);
				}
			}
			ISqlElementComparable<SqlColumn> comparator = new KeyColumnComparer<SqlColumn>(keyColumns);
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			SqlUtilities.FetchElement(statement.GetColumns(), sqlCollection, comparator);
			// DISTINCT is dropped when the number of picked select-list columns equals a positive
			// keyColumns.CM().
			if (sqlCollection.Size() == keyColumns.CM() && keyColumns.CM() > 0)
			{
				sqlSelectStatement.SetDistinct(false);
			}
			// If DISTINCT survives, it is also dropped when every GROUP BY entry is either a
			// non-column expression or a column whose alias StringUtil2.ch pairs with a
			// select-list alias. The first unpaired column stops the count. For GROUP BY a, b with
			// SELECT DISTINCT a, b, num reaches 2 and DISTINCT goes.
			if (sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetGroupBy().Size() > 0)
			{
				int num = 0;
				foreach (SqlExpression item in sqlSelectStatement.GetGroupBy())
				{
					if (!(item is SqlColumn))
					{
						num++;
						continue;
					}
					bool flag = false;
					SqlColumn expr = (SqlColumn)item;
					foreach (SqlColumn item2 in sqlSelectStatement.GetColumns())
					{
						if (StringUtil2.ch(expr.GetAlias(), item2.GetAlias()))
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						break;
					}
					num++;
				}
				if (num == sqlSelectStatement.GetGroupBy().Size())
				{
					sqlSelectStatement.SetDistinct(false);
				}
			}
			// Each GROUP BY general column is replaced by the select-list column for which
			// StringUtil2.ch holds on the aliases, if there is one. Non-column entries are left
			// out, so the comparer sees select-list names.
			SqlCollection<SqlColumn> sqlCollection2 = new SqlCollection<SqlColumn>();
			for (int j = 0; j < sqlSelectStatement.GetGroupBy().Size(); j++)
			{
				SqlExpression sqlExpression = sqlSelectStatement.GetGroupBy().Get(j);
				if (sqlExpression is SqlGeneralColumn)
				{
					SqlGeneralColumn expr2 = (SqlGeneralColumn)sqlExpression;
					foreach (SqlColumn item3 in statement.GetColumns())
					{
						if (!(item3 is SqlWildcardColumn) && item3 is SqlGeneralColumn && StringUtil2.ch(((SqlGeneralColumn)item3).GetAlias(), expr2.GetAlias()))
						{
							expr2 = (SqlGeneralColumn)item3;
							break;
						}
					}
					sqlCollection2.Add(expr2);
				}
			}
			// sqlCollection is reused for the GROUP BY pass, so it is cleared first. The same size
			// test then empties the GROUP BY list, even when DISTINCT was never set.
			sqlCollection.Clear();
			SqlUtilities.FetchElement(sqlCollection2, sqlCollection, comparator);
			if (sqlCollection.Size() == keyColumns.CM() && keyColumns.CM() > 0)
			{
				sqlSelectStatement.GetGroupBy().Clear();
			}
		}

		public void Visit(SqlColumn column)
		{
		}

		/// <summary>
		/// Subqueries under EXISTS and IN (SELECT ...) get their own visitor, and their failures
		/// are ignored.
		/// </summary>
		public void Visit(SqlConditionNode condition)
		{
			SqlQueryStatement sqlQueryStatement = null;
			if (condition is SqlConditionExists)
			{
				sqlQueryStatement = ((SqlConditionExists)condition).GetSubQuery();
			}
			if (condition is SqlConditionInSelect)
			{
				sqlQueryStatement = ((SqlConditionInSelect)condition).GetRightQuery();
			}
			if (sqlQueryStatement != null)
			{
				try
				{
					sqlQueryStatement.Accept((ISqlQueryVisitor)new DistinctGroupByVisitor(metadata));
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
