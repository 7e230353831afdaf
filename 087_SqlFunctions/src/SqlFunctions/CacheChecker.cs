/*
 * Checks a cache table against its source table row by row and can repair the differences.
 * RunCheck reads the source table's column metadata to pick the compare key: the primary key, or a
 * single parent-id column when that option is on. It builds one select per side, and ReadRows
 * loads each side into a table keyed by encoded key values. CompareRows then sorts the differences
 * into the missingRows, outdatedRows and deletedRows lists held on the instance, which RefreshRows
 * and RemoveDeletedRows consume afterwards. storeGmtDateTime is also instance state: it is set at
 * the start of RunCheck and read by ReadRows and CompareRows.
 */
using EvdeFen.Sql;
using System.Data;

namespace SqlFunctions
{
	internal class CacheChecker
	{
		/// <summary>
		/// One row read by ReadRows. It holds the key column values as strings in select order,
		/// plus the timestamp when one is selected; rows read without a timestamp column keep the
		/// DateValue(0L) set here.
		/// </summary>
		internal sealed class CachedRow
		{
			public string[] Values;

			public DateValue Timestamp = new DateValue(0L);
		}

		private ProviderConnection2 connection;

		private IProviderHost host;

		/// <summary>
		/// Set from the replication options at the start of each RunCheck. When true, date bounds
		/// and source timestamps are converted with ToUtc before they are used.
		/// </summary>
		private bool storeGmtDateTime;

		/// <summary>
		/// Source rows that have no cache row with the same key; filled by CompareRows and
		/// refreshed into the cache when repairing.
		/// </summary>
		private ItemList<CacheChecker.CachedRow> missingRows = new ItemList<CacheChecker.CachedRow>();

		/// <summary>
		/// Cache rows whose key no source row has; filled by CompareRows and handed to
		/// RemoveDeletedRows.
		/// </summary>
		private ItemList<CacheChecker.CachedRow> deletedRows = new ItemList<CacheChecker.CachedRow>();

		/// <summary>
		/// Source rows whose cache row has a different or null timestamp; these are only collected
		/// when a timestamp column takes part in the compare.
		/// </summary>
		private ItemList<CacheChecker.CachedRow> outdatedRows = new ItemList<CacheChecker.CachedRow>();

		public CacheChecker(ProviderConnection2 connection)
		{
			this.connection = connection;
			// The connection must also implement IProviderHost, or this cast throws
			// InvalidCastException. The host is used only for WriteMetaLog output.
			this.host = (IProviderHost)connection;
		}

		public IResultSet RunCheck(IDataAccess dataAccess, SqlCheckCacheStatement statement)
		{
			// The replication options are read first because ReadRows and CompareRows both depend
			// on storeGmtDateTime.
			ReplicationOptions replicationOptions = ReplicationOptions.Create(this.connection.GetVersion(), null, null);
			this.storeGmtDateTime = replicationOptions.StoreGmtDateTime;
			SqlTable sourceTable = statement.GetSourceTable();
			ColumnInfo[] columnMetaData = QueryRewriter.i(this.connection, sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
			SqlCollection<SqlColumn> keyColumns = this.GetKeyColumns(columnMetaData);
			// A table with no key columns cannot be compared by key, so the check stops with an
			// error before any query runs.
			if (keyColumns == null || keyColumns.Size() == 0)
			{
				throw ErrorFactory2.d("", "The \"{0}\" table does not support CHECKCACHE statement, because \"{1}\" does not have a primary key.", new object[]
				{
					sourceTable.GetName(),
					sourceTable.GetName()
				});
			}
			// Null when no candidate timestamp name matches a column of the table.
			string timestampColumn = this.FindTimestampColumn(columnMetaData, sourceTable);
			ColumnInfo parentIdColumn = this.FindReferencedKey(columnMetaData);
			SqlCollection<SqlColumn> cacheKeyColumns;
			SqlCollection<SqlColumn> sourceKeyColumns;
			// With the parent-id option on and a referenced key column present, the cache side is
			// keyed by that column and the source side by the column it references. Element 1 of
			// the array that StringUtil2.ox returns for the reference is taken as that source
			// column name.
			if (this.connection.IsOptionEnabled(DbOptions.CheckCacheUseParentId) && parentIdColumn != null)
			{
				cacheKeyColumns = new SqlCollection<SqlColumn>();
				cacheKeyColumns.Add(new SqlGeneralColumn(parentIdColumn.GetColumnName()));
				string[] array = StringUtil2.ox(parentIdColumn.GetReference(), true, ".");
				string columnName = array[1];
				sourceKeyColumns = new SqlCollection<SqlColumn>();
				sourceKeyColumns.Add(new SqlGeneralColumn(columnName));
			}
			else
			{
				// Otherwise both sides share the table's key columns, in metadata order.
				cacheKeyColumns = keyColumns;
				sourceKeyColumns = keyColumns;
			}
			SqlStatement selectForSource = this.BuildSourceSelect(statement, sourceKeyColumns, timestampColumn);
			SqlStatement cacheStatement = this.BuildCacheSelect(statement, cacheKeyColumns, timestampColumn);
			// The cache is read through a new transaction from the connection, while the source is
			// read through the caller's dataAccess. Both reads get the same date bounds.
			TypedHashtable<string, CacheChecker.CachedRow> cacheRows = this.ReadRows(this.connection.CreateTransaction(false), cacheStatement, timestampColumn, statement.GetStartDate(), statement.GetEndDate());
			TypedHashtable<string, CacheChecker.CachedRow> sourceRows = this.ReadRows(dataAccess, selectForSource, timestampColumn, statement.GetStartDate(), statement.GetEndDate());
			// CompareRows returns the total of missing, outdated and deleted rows and fills the
			// three lists that the repair steps below read, so it must run before them.
			int inconsistencies = this.CompareRows(cacheRows, sourceRows, sourceKeyColumns, timestampColumn);
			// Missing and outdated rows are refreshed unless SkipModified is set, and deleted rows
			// are handled unless SkipDeleted is set. Without WithRepair this method changes no
			// rows.
			if (statement.IsWithRepair() && !statement.IsSkipModified())
			{
				this.RefreshRows(statement.GetTable(), sourceTable, cacheKeyColumns, this.missingRows);
				this.RefreshRows(statement.GetTable(), sourceTable, cacheKeyColumns, this.outdatedRows);
			}
			if (statement.IsWithRepair() && !statement.IsSkipDeleted())
			{
				this.RemoveDeletedRows(statement.GetTable(), sourceTable, cacheKeyColumns, this.deletedRows);
			}
			// The in-sync message depends on the lists, not on any repair outcome, so it is
			// written only when CompareRows found nothing.
			if (this.missingRows.CM() == 0 && this.outdatedRows.CM() == 0 && this.deletedRows.CM() == 0)
			{
				this.host.WriteMetaLog("No inconsistencies found. Database is in-sync.", 1);
			}
			this.host.WriteMetaLog("CheckCache complete.", 1);
			// The returned result set is built with the inconsistency count from CompareRows.
			return new ResultSetBuilder(this.connection, null).ApplyLimit(inconsistencies).GetResultSet();
		}

		/// <summary>
		/// Reads key values (and the timestamp, always the last selected column) into a table keyed
		/// by the key values, each prefixed with its length and closed with ";", so that distinct
		/// key value sets such as "1","23" and "12","3" give distinct entries.
		/// </summary>
		private TypedHashtable<string, CacheChecker.CachedRow> ReadRows(IDataAccess dataAccess, SqlStatement statement, string timestampColumn, SqlExpression startDate, SqlExpression endDate)
		{
			// hasTimestamp decides both whether date bounds are added and whether the last column
			// is read as the timestamp. It must therefore agree with the column list built by
			// BuildSourceSelect or BuildCacheSelect.
			bool hasTimestamp = !StringUtil2.ge(timestampColumn);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			SqlCriteria startCriteria = null;
			SqlCriteria endCriteria = null;
			SqlConditionNode criteria = null;
			if (hasTimestamp)
			{
				DateValue start = this.ToDateValue(startDate);
				DateValue end = this.ToDateValue(endDate);
				// Parameter numbering follows the bounds that are present. With both bounds, @1 is
				// the start and @2 the end; with only an end bound, that end becomes @1. Bounds
				// are converted with ToUtc when storeGmtDateTime is set.
				if (start != null)
				{
					startCriteria = new SqlCriteria(new SqlGeneralColumn(timestampColumn), ComparisonType.BIGGER_EQUAL, new SqlValueExpression("@1"));
					queryParameterCollection.Add(new QueryParameter("1", 6, (object)(this.storeGmtDateTime ? start.ToUtc() : start)));
					if (end != null)
					{
						endCriteria = new SqlCriteria(new SqlGeneralColumn(timestampColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@2"));
						queryParameterCollection.Add(new QueryParameter("2", 6, (object)(this.storeGmtDateTime ? end.ToUtc() : end)));
						criteria = new SqlCondition(startCriteria, SqlLogicalOperator.And, endCriteria);
					}
					else
					{
						criteria = startCriteria;
					}
				}
				else if (end != null)
				{
					endCriteria = new SqlCriteria(new SqlGeneralColumn(timestampColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@1"));
					queryParameterCollection.Add(new QueryParameter("1", 6, (object)(this.storeGmtDateTime ? end.ToUtc() : end)));
					criteria = endCriteria;
				}
				// The date criteria are ANDed onto any criteria the statement already has; the
				// statement object is changed in place.
				if (criteria != null)
				{
					if (statement.GetCriteria() == null)
					{
						statement.SetCriteria(criteria);
					}
					else
					{
						statement.SetCriteria(new SqlCondition(statement.GetCriteria(), SqlLogicalOperator.And, criteria));
					}
				}
			}
			// The statement is rendered in the connection's dialect and parsed again, so the data
			// access layer receives a parsed query.
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(this.connection.GetDialect());
			sqlBuilder.SetStatement(statement);
			SqlParser sqlParser = SqlParser.Parse(sqlBuilder.Build());
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			TypedHashtable<string, CacheChecker.CachedRow> result;
			try
			{
				dataStatement = dataAccess.CreateStatement(new SQLQuery(sqlParser, 1));
				resultSet = dataAccess.ExecuteQuery(dataStatement, queryParameterCollection, 0);
				TypedHashtable<string, CacheChecker.CachedRow> rows = new TypedHashtable<string, CacheChecker.CachedRow>();
				int columnCount = resultSet.GetColumnCount();
				// In each row the timestamp sits in the last column; the other columns fill Values
				// in order and build the key.
				while (resultSet.Next())
				{
					string key = "";
					CacheChecker.CachedRow row = new CacheChecker.CachedRow();
					row.Values = ((!hasTimestamp) ? new string[columnCount] : new string[columnCount - 1]);
					for (int i = 0; i < columnCount; i++)
					{
						if (hasTimestamp && i == columnCount - 1)
						{
							row.Timestamp = (DateValue)resultSet.GetValue(i, 6);
						}
						else
						{
							row.Values[i] = (string)resultSet.GetValue(i, 16);
							key += (row.Values[i] == null ? "-" : row.Values[i].Length + ":" + row.Values[i]) + ";";
						}
					}
					rows.Put(key, row);
				}
				result = rows;
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
				if (dataStatement != null)
				{
					dataStatement.Close();
				}
			}
			return result;
		}

		private SqlStatement BuildSourceSelect(SqlCheckCacheStatement statement, SqlCollection<SqlColumn> keyColumns, string timestampColumn)
		{
			SqlStatement sqlStatement;
			// An AGAINST nested query replaces the plain source table select. Its column list is
			// still replaced with the key columns plus the timestamp, so ReadRows sees the same
			// column layout from both sides.
			if (statement.GetAgainstTable() != null && statement.GetAgainstTable().IsNestedQueryTable())
			{
				sqlStatement = statement.GetAgainstTable().GetQuery();
			}
			else
			{
				sqlStatement = new SqlSelectStatement((Dialect)null);
				sqlStatement.SetTable(statement.GetSourceTable());
			}
			// The timestamp column is added to a clone of keyColumns after the keys, so ReadRows
			// finds it in the last position.
			SqlCollection<SqlColumn> sqlCollection = (SqlCollection<SqlColumn>)keyColumns.Clone();
			if (!StringUtil2.ge(timestampColumn))
			{
				sqlCollection.Add(new SqlGeneralColumn(timestampColumn));
			}
			sqlStatement.SetColumns(sqlCollection);
			return sqlStatement;
		}

		/// <summary>
		/// Uses the same column layout as the source select, but reads from the cache table named
		/// by the statement.
		/// </summary>
		private SqlStatement BuildCacheSelect(SqlCheckCacheStatement statement, SqlCollection<SqlColumn> keyColumns, string timestampColumn)
		{
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement((Dialect)null);
			sqlSelectStatement.SetTable(statement.GetTable());
			SqlCollection<SqlColumn> sqlCollection = (SqlCollection<SqlColumn>)keyColumns.Clone();
			if (!StringUtil2.ge(timestampColumn))
			{
				sqlCollection.Add(new SqlGeneralColumn(timestampColumn));
			}
			sqlSelectStatement.SetColumns(sqlCollection);
			return sqlSelectStatement;
		}

		/// <summary>
		/// Returns the key columns in metadata order. This order fixes the order of Values in every
		/// CachedRow and of the p0, p1 parameters used during repair.
		/// </summary>
		private SqlCollection<SqlColumn> GetKeyColumns(ColumnInfo[] columns)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			foreach (ColumnInfo columnInfo in columns)
			{
				string columnName = columnInfo.GetColumnName();
				if (columnInfo.GetIsKey())
				{
					SqlColumn value = new SqlGeneralColumn(columnName);
					sqlCollection.Add(value);
				}
			}
			return sqlCollection;
		}

		/// <summary>
		/// Returns the first key column for which StringUtil2.ge(reference) is false, or null. Only
		/// this one column is used in parent-id mode.
		/// </summary>
		private ColumnInfo FindReferencedKey(ColumnInfo[] columns)
		{
			foreach (ColumnInfo columnInfo in columns)
			{
				if (columnInfo.GetIsKey() && !StringUtil2.ge(columnInfo.GetReference()))
				{
					return columnInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Candidates from QueryRewriter.v are tried in their order. The first one that
		/// StringUtil2.ch pairs with any metadata column name is returned as the candidate string
		/// itself; the result is null when none pair or there are no candidates.
		/// </summary>
		private string FindTimestampColumn(ColumnInfo[] columns, SqlTable table)
		{
			string[] candidates = QueryRewriter.v(this.connection, table, this.connection.GetLogger());
			string found = null;
			if (candidates != null)
			{
				foreach (string candidate in candidates)
				{
					foreach (ColumnInfo columnInfo in columns)
					{
						if (StringUtil2.ch(candidate, columnInfo.GetColumnName()))
						{
							found = candidate;
							break;
						}
					}
					if (!StringUtil2.ge(found))
					{
						break;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Walks the source keys. A key also present in the cache is either outdated (timestamps
		/// differ or one is null) or matching, and in both cases it is passed to cacheRows.Take; a
		/// key absent from the cache is missing. Whatever cacheRows still holds afterwards counts
		/// as deleted, so cacheRows is modified. Example: source keys A, B, C and cache keys A, C,
		/// D, with C's timestamps differing, give B missing, C outdated and D deleted, and the
		/// method returns 3.
		/// </summary>
		private int CompareRows(TypedHashtable<string, CacheChecker.CachedRow> cacheRows, TypedHashtable<string, CacheChecker.CachedRow> sourceRows, SqlCollection<SqlColumn> keyColumns, string timestampColumn)
		{
			ItemEnumerator sourceKeys = sourceRows.GetKeyReader();
			bool hasTimestamp = !StringUtil2.ge(timestampColumn);
			int count = 0;
			while (sourceKeys.lA())
			{
				string key = (string)sourceKeys.lV();
				CacheChecker.CachedRow sourceRow = sourceRows.Get(key);
				if (cacheRows.ContainsKey(key))
				{
					if (hasTimestamp)
					{
						CacheChecker.CachedRow cacheRow = cacheRows.Get(key);
						// Only the source timestamp is converted to UTC before comparing; the
						// cache timestamp is compared as it was read.
						if (this.storeGmtDateTime && sourceRow.Timestamp != null)
						{
							sourceRow.Timestamp = sourceRow.Timestamp.ToUtc();
						}
						if (cacheRow.Timestamp == null || sourceRow.Timestamp == null || !cacheRow.Timestamp.IsEqualTo(sourceRow.Timestamp))
						{
							this.outdatedRows.Add(sourceRow);
							this.LogRow("Record from source with [{0}] = '{1}' is out of date in the cache.", keyColumns, sourceRow, 2);
							count++;
						}
					}
					cacheRows.Take(key);
				}
				else
				{
					this.LogRow("Record from source with [{0}] = '{1}' could not be found in the cache.", keyColumns, sourceRow, 2);
					this.missingRows.Add(sourceRow);
					count++;
				}
			}
			if (cacheRows.GetCount() > 0)
			{
				ItemEnumerator cacheKeys = cacheRows.GetKeyReader();
				while (cacheKeys.lA())
				{
					string key = (string)cacheKeys.lV();
					CacheChecker.CachedRow value = cacheRows.Get(key);
					this.deletedRows.Add(value);
					this.LogRow("Record from cache with [{0}] = '{1}' could not be found in the data source.", keyColumns, value, 2);
					count++;
				}
			}
			return count;
		}

		private string BuildCacheQuery(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns)
		{
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement((Dialect)null);
			sqlSelectStatement.SetTable(sourceTable);
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			sqlCollection.Add(new SqlWildcardColumn());
			sqlSelectStatement.SetColumns(sqlCollection);
			sqlSelectStatement.SetCriteria(this.BuildKeyCriteria(keyColumns));
			SqlCacheStatement sqlCacheStatement = new SqlCacheStatement((Dialect)null);
			sqlCacheStatement.SetTable(cacheTable);
			sqlCacheStatement.SetCacheStatement(sqlSelectStatement);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(this.connection.GetDialect());
			sqlBuilder.SetStatement(sqlCacheStatement);
			return sqlBuilder.Build();
		}

		private string BuildDeleteQuery(SqlTable table, SqlCollection<SqlColumn> keyColumns)
		{
			SqlDeleteStatement sqlDeleteStatement = new SqlDeleteStatement((Dialect)null);
			sqlDeleteStatement.SetTable(table);
			sqlDeleteStatement.SetCriteria(this.BuildKeyCriteria(keyColumns));
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(this.connection.GetDialect());
			sqlBuilder.SetStatement(sqlDeleteStatement);
			return sqlBuilder.Build();
		}

		private int RefreshRows(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns, ItemList<CacheChecker.CachedRow> rows)
		{
			int count = 0;
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			string query = this.BuildCacheQuery(cacheTable, sourceTable, keyColumns);
			for (int j = 0; j < keyColumns.Size(); j++)
			{
				queryParameterCollection.Add(new QueryParameter("p" + j, null));
			}
			for (int k = 0; k < rows.CM(); k++)
			{
				CacheChecker.CachedRow row = rows.hx(k);
				for (int l = 0; l < queryParameterCollection.Size(); l++)
				{
					// Values[l] has to line up with keyColumns[l]. Both follow the key column
					// order used in the selects that filled the rows.
					queryParameterCollection.Get(l).SetValue(row.Values[l]);
				}
				SqlStatementExecutor executor = new CommandBuilder().Cp(this.connection, 1, query);
				if (executor is CacheStatementExecutor)
				{
					((CacheStatementExecutor)executor).options.dwh = "evdefen_cc_temp";
				}
				IResultSet resultSet = null;
				try
				{
					resultSet = executor.ExecuteQuery2(queryParameterCollection);
					count += resultSet.GetRowsAffected();
				}
				finally
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
				}
			}
			return count;
		}

		/// <summary>
		/// For each cache-only row the cache query is run first for that key. Only when it affects
		/// zero rows does the DELETE run against the cache table, through one transaction created
		/// for the whole loop.
		/// </summary>
		private int RemoveDeletedRows(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns, ItemList<CacheChecker.CachedRow> rows)
		{
			int count = 0;
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			string query = this.BuildCacheQuery(cacheTable, sourceTable, keyColumns);
			string deleteQuery = this.BuildDeleteQuery(cacheTable, keyColumns);
			for (int j = 0; j < keyColumns.Size(); j++)
			{
				queryParameterCollection.Add(new QueryParameter("p" + j, null));
			}
			CommandBuilder commandBuilder = new CommandBuilder();
			IDataAccess dataAccess = this.connection.CreateTransaction(false);
			for (int k = 0; k < rows.CM(); k++)
			{
				CacheChecker.CachedRow row = rows.hx(k);
				for (int l = 0; l < queryParameterCollection.Size(); l++)
				{
					queryParameterCollection.Get(l).SetValue(row.Values[l]);
				}
				SqlStatementExecutor executor = commandBuilder.Cp(this.connection, 1, query);
				if (executor is CacheStatementExecutor)
				{
					((CacheStatementExecutor)executor).options.dwh = "evdefen_cc_temp";
				}
				int rowsAffected = -1;
				IResultSet resultSet = null;
				try
				{
					resultSet = executor.ExecuteQuery2(queryParameterCollection);
					rowsAffected = resultSet.GetRowsAffected();
				}
				finally
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
				}
				if (rowsAffected == 0)
				{
					IDataStatement dataStatement = null;
					try
					{
						dataStatement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(deleteQuery), 1));
						resultSet = dataAccess.ExecuteQuery(dataStatement, queryParameterCollection, 0);
					}
					finally
					{
						if (resultSet != null)
						{
							resultSet.Close();
						}
						if (dataStatement != null)
						{
							dataStatement.Close();
						}
					}
				}
			}
			return count;
		}

		private SqlConditionNode BuildKeyCriteria(SqlCollection<SqlColumn> keyColumns)
		{
			SqlConditionNode sqlConditionNode = null;
			for (int i = 0; i < keyColumns.Size(); i++)
			{
				SqlCriteria right = new SqlCriteria(keyColumns.Get(i), ComparisonType.EQUAL, new SqlValueExpression("@p" + i));
				if (sqlConditionNode == null)
				{
					sqlConditionNode = right;
				}
				else
				{
					sqlConditionNode = new SqlCondition(sqlConditionNode, SqlLogicalOperator.And, right);
				}
			}
			return sqlConditionNode;
		}

		/// <summary>
		/// Level -1 always logs; any other level is skipped when it is above the connection's
		/// verbosity. Names and values are joined with commas in key order, so keys A, B with
		/// values 1, 2 give "A,B" and "1,2" as the two format arguments.
		/// </summary>
		private void LogRow(string format, SqlCollection<SqlColumn> keyColumns, CacheChecker.CachedRow row, int level)
		{
			if (level != -1 && level > this.connection.GetVerbosity())
			{
				return;
			}
			string names = "";
			string values = "";
			for (int j = 0; j < keyColumns.Size(); j++)
			{
				if (names.Length > 0)
				{
					names += ",";
					values += ",";
				}
				names += keyColumns.Get(j).GetColumnName();
				values += row.Values[j];
			}
			this.host.WriteMetaLog(StringUtil2.QG(format, new string[]
			{
				names,
				values
			}), level);
		}

		/// <summary>
		/// Converts a date bound into a DateValue. Null stays null, meaning no bound; a literal is
		/// parsed from its text; a formula must evaluate to a DateValue in the connection's formula
		/// context. Any other expression throws, quoting its value when it can be evaluated.
		/// </summary>
		private DateValue ToDateValue(SqlExpression expression)
		{
			if (expression == null)
			{
				return null;
			}
			if (expression is SqlValueExpression)
			{
				return DateValue.Parse(expression.Evaluate().GetOriginalValue().ToString());
			}
			if (expression is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;
				FormulaEvaluationContext formulaEvaluationContext = this.connection.GetFormulaContext();
				object obj = new FormulaBuilder2().Build(expression).Evaluate(formulaEvaluationContext, null);
				if (!(obj is DateValue))
				{
					throw ErrorFactory2.d("", "The method '{0}' is not supported yet.", new object[]
					{
						sqlFormulaColumn.GetColumnName()
					});
				}
				return (DateValue)obj;
			}
			else
			{
				string text = expression.IsEvaluatable() ? expression.Evaluate().GetOriginalValue().ToString() : "";
				throw ErrorFactory2.d("", "Unexpected token encountered: [{0}].", new object[]
				{
					text
				});
			}
		}
	}
}
