/*
 * Queues insert, update, delete and upsert statements with their parameters, then runs them one by
 * one through the connection and records a row count and an error for each. AddBatch may first
 * rewrite an insert or update, dropping columns or swapping null and empty-string values as the
 * option bits set through SetPageSize direct. ExecuteBatch reuses one executor per statement kind
 * and can gather rows from the connection's event hub. It then writes a status row per statement
 * into the diagnostics results table and, at high log verbosity, logs a summary per kind and
 * table. ClearBatch or Reset empties the queue, the cached key columns and the gathered rows.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class BatchOperationManager : IBatchOperationMgr, IPageSizer, IParserState
	{
		private ProviderConnection connection;

		private ItemList2<SqlParser> parsers;

		private ItemList2<QueryParameterCollection> parameterSets;

		/// <summary>
		/// Row count per queued statement from the last ExecuteBatch, index-aligned with errors; 0
		/// for a statement that threw.
		/// </summary>
		private int[] affectedRows;

		/// <summary>
		/// Error per queued statement from the last ExecuteBatch, or null where the statement
		/// succeeded.
		/// </summary>
		private ProviderException[] errors;

		/// <summary>
		/// When true, ExecuteBatch gathers event-hub rows into resultRows; SetStrict changes it.
		/// </summary>
		private bool collectRows = true;

		/// <summary>
		/// Bit flags that ApplyValueOptions applies to insert columns: 1 turns null into empty, 2
		/// turns empty into null, 4 drops null columns and 8 drops empty ones; updateOptions uses
		/// the same bits.
		/// </summary>
		private int insertOptions;

		private int updateOptions;

		/// <summary>
		/// Sentinel that ApplyValueOptions returns to mean drop the column; it is compared by
		/// reference only.
		/// </summary>
		private static object RemoveMarker = new object();

		/// <summary>
		/// Key columns of the first queued statement's table, looked up once and kept until
		/// ClearBatch.
		/// </summary>
		private ColumnInfoCollection keyColumns;

		private ItemList2<ConnectionProperties2> resultRows;

		/// <summary>
		/// Map from lower-cased name to value, handed to every executor; created on the first
		/// SetContextVariable.
		/// </summary>
		private KeyValueMap<string, string> contextVariables;

		public BatchOperationManager(ProviderConnection providerConnection)
		{
			connection = providerConnection;
			insertOptions = 0;
			updateOptions = 0;
			parsers = new ItemList2<SqlParser>();
			parameterSets = new ItemList2<QueryParameterCollection>();
		}

		/// <summary>
		/// Option 1 sets the insert flags and option 2 the update flags; any other option is
		/// ignored, and a value of 0 turns rewriting off for that kind.
		/// </summary>
		public void SetPageSize(int option, int value)
		{
			if (1 == option)
			{
				insertOptions = value;
			}
			else if (2 == option)
			{
				updateOptions = value;
			}
		}

		public void AddBatch(IDataStatement statement, SqlParser parser)
		{
			AddBatch(statement, parser, null);
		}

		/// <summary>
		/// Queues the statement, first rewriting a copy of it when option flags apply; the original
		/// statement object is not edited.
		/// </summary>
		public void AddBatch(IDataStatement statement, SqlParser parser, QueryParameterCollection parameters)
		{
			SqlStatement sqlStatement = null;
			int valueOptions = 0;
			// Update flags are checked before insert flags, so a parser that offers both is
			// treated as an update.
			if (updateOptions > 0 && parser.GetUpdate() != null)
			{
				sqlStatement = parser.GetUpdate();
				valueOptions = updateOptions;
			}
			else if (insertOptions > 0 && parser.GetInsert() != null)
			{
				sqlStatement = parser.GetInsert();
				valueOptions = insertOptions;
			}
			if (sqlStatement != null)
			{
				SqlStatement sqlStatement2 = null;
				int removedCount = 0;
				SqlCollection<SqlColumn> columns = sqlStatement.GetColumns();
				for (int i = 0; i < columns.Size(); i++)
				{
					SqlColumn sqlColumn = columns.Get(i);
					QueryParameter val;
					object obj;
					// A parameter column takes its value from the matching parameter; a column
					// with no match is left alone.
					if (sqlColumn.IsValueParameter())
					{
						val = ProviderHelpers.FindMatchingParameter(parameters, (SqlValueExpression)(object)sqlColumn.GetValueExpr());
						if (val == null)
						{
							continue;
						}
						obj = val.GetOriginalValue();
					}
					else
					{
						val = null;
						// Column references have no literal value to rewrite, so they are skipped,
						// as is a literal that evaluates to nothing.
						if ((object)sqlColumn.GetValueExpr() is SqlGeneralColumn)
						{
							continue;
						}
						SqlValue val2 = sqlColumn.GetValueExpr().Evaluate();
						if (val2 == null)
						{
							continue;
						}
						if (SqlValueType.NULL == val2.GetValueType())
						{
							obj = null;
						}
						else
						{
							obj = val2.GetOriginalValue();
						}
					}
					// The options for the chosen statement kind are passed here. Returning the same
					// object means no rule applied.
					object obj2 = ApplyValueOptions(obj, valueOptions);
					if (obj2 == obj)
					{
						continue;
					}
					// The statement is copied only on the first change, so an untouched statement
					// is queued as it is.
					if (sqlStatement2 == null)
					{
						sqlStatement2 = CopyStatement(sqlStatement);
					}
					// Removal drops both the column and its parameter expression from the copy;
					// removedCount keeps later positions aligned.
					if (obj2 == RemoveMarker)
					{
						sqlStatement2.GetParameterList().Remove((SqlValueExpression)(object)sqlColumn.GetValueExpr());
						sqlStatement2.GetColumns().Remove(sqlColumn);
						removedCount++;
					}
					else if (sqlColumn.IsValueParameter())
					{
						val.SetValue(obj2);
					}
					else
					{
						SqlValue val3;
						if (obj2 == null)
						{
							val3 = SqlValue.GetNullValueInstance();
						}
						else
						{
							if (!"".Equals(obj2))
							{
								continue;
							}
							val3 = SqlValue.GetEmptyStringInstance();
						}
						// Positions shift left after removals: with columns 0 to 3 and column 1
						// removed, original column 3 is written at 3 - 1 = 2.
						sqlStatement2.GetColumns().Set(i - removedCount, new SqlGeneralColumn(sqlColumn.GetColumnName(), sqlColumn.GetAlias(), new SqlValueExpression(val3)));
					}
				}
				if (sqlStatement2 != null)
				{
					// The new parser keeps the original text and statement type but carries the
					// rewritten statement.
					parser = new SqlParser(parser.GetOriginal(), sqlStatement2, parser.GetStatementType());
				}
			}
			parsers.Add(parser);
			// A clone is stored, or null when no parameters were given, so parameterSets stays
			// index-aligned with parsers.
			parameterSets.Add((parameters == null) ? null : (QueryParameterCollection)parameters.Clone());
		}

		public void ClearBatch()
		{
			parsers.Clear();
			parameterSets.Clear();
			keyColumns = null;
			resultRows = null;
		}

		/// <summary>
		/// Runs the queued statements in order and returns their affected-row counts. A
		/// ProviderException marks that entry as failed and the loop goes on; other exceptions
		/// leave the method.
		/// </summary>
		public int[] ExecuteBatch()
		{
			int num = parsers.Size();
			affectedRows = new int[num];
			errors = new ProviderException[num];
			bool flag = false;
			// One executor per statement kind, created on first need and reused for later
			// statements of that kind.
			QueryExecutor insertExecutor = null;
			QueryExecutor updateExecutor = null;
			QueryExecutor deleteExecutor = null;
			QueryExecutor upsertExecutor = null;
			for (int i = 0; i < num; i++)
			{
				flag = false;
				SqlParser sqlParser = parsers.Get(i);
				QueryExecutor executor;
				QueryParameterCollection queryParameterCollection = parameterSets.Get(i);
				if (sqlParser.GetInsert() != null)
				{
					if (insertExecutor == null)
					{
						insertExecutor = new InsertCommand2();
						insertExecutor.SetMaxRows(1);
						insertExecutor.Attach(connection);
					}
					executor = insertExecutor;
					flag = true;
				}
				else if (sqlParser.GetUpdate() != null)
				{
					if (updateExecutor == null)
					{
						updateExecutor = new UpdateCommand2();
						updateExecutor.Attach(connection);
					}
					executor = updateExecutor;
				}
				else if (sqlParser.GetDelete() != null)
				{
					if (deleteExecutor == null)
					{
						deleteExecutor = new DeleteStatementHandler();
						deleteExecutor.Attach(connection);
					}
					executor = deleteExecutor;
				}
				else if (sqlParser.GetUpsert() != null)
				{
					if (upsertExecutor == null)
					{
						upsertExecutor = new UpsertStatementHandler();
						upsertExecutor.Attach(connection);
					}
					executor = upsertExecutor;
				}
				else
				{
					// A parser of none of the four kinds is not run; its entry stays at 0 rows
					// with no error.
					executor = null;
				}
				IResultSet val = null;
				if (executor != null)
				{
					executor.SetMaxRows(1);
					executor.SetContextVariables(contextVariables);
					executor.SetParser(sqlParser);
					executor.ResolveTable();
					try
					{
						val = executor.Execute(queryParameterCollection);
						affectedRows[i] = val.GetRowsAffected();
						// An insert that reports zero rows is recorded as an error even though it
						// did not throw.
						if (flag && affectedRows[i] == 0)
						{
							errors[i] = new ProviderException("SimulationDbBatch", "The affectedRows for Input statement is zero.");
						}
						if (collectRows)
						{
							ItemList2<ConnectionProperties2> val2 = connection.GetEventHub().GetRows();
							// The first gathered list becomes resultRows itself; later lists are
							// appended into it.
							if (resultRows != null)
							{
								using (ItemEnumerator<ConnectionProperties2> enumerator = val2.Iterator())
								{
									while (enumerator.MoveNext())
									{
										ConnectionProperties2 current = enumerator.Current;
										resultRows.Add(current);
									}
								}
							}
							else
							{
								resultRows = val2;
							}
						}
					}
					catch (ProviderException ex)
					{
						affectedRows[i] = 0;
						errors[i] = ex;
					}
					finally
					{
						if (val != null)
						{
							// Close failures are ignored so they cannot replace the statement's
							// recorded outcome.
							try
							{
								val.Close();
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			// GetKeyColumns returns null when nothing is queued, and the table is then created
			// with null.
			ColumnInfoCollection keys = GetKeyColumns();
			BulkRowsTable val3 = connection.GetDiagnostics();
			if (val3.TableExists(BulkRowsTable.ResultsTable))
			{
				val3.ClearRows(BulkRowsTable.ResultsTable);
			}
			else
			{
				val3.CreateResultsTableWith((keys == null) ? null : keys.GetCount());
			}
			for (int j = 0; j < affectedRows.Length; j++)
			{
				ObjectList val4 = new ObjectList();
				// Each status row starts with the text true, or with false followed by the error
				// code and message.
				if (errors[j] == null)
				{
					val4.Add("true");
				}
				else
				{
					val4.Add("false");
					val4.Add(errors[j].GetErrorCode());
					val4.Add(StringUtil.GetMessage(errors[j]));
				}
				if (keys != null && ((SearchableCollection<ColumnInfo>)keys).GetCount() > 0)
				{
					// The row is padded with nulls to the length MergeResultColumns reports, and
					// key values are appended after that.
					int num2 = val3.MergeResultColumns(null).Length;
					while (val4.Size() < num2)
					{
						val4.Add(null);
					}
					ItemList2<ConnectionProperties2> val5 = connection.GetEventHub().GetRows();
					if (val5 != null && val5.Size() > 0)
					{
						ConnectionProperties2 val6 = val5.Get(0);
						for (int k = 0; k < ((SearchableCollection<ColumnInfo>)keys).GetCount(); k++)
						{
							val4.Add(val6.GetValue(keys.GetNameAt(k)));
						}
					}
				}
				val3.UpdateRows(BulkRowsTable.ResultsTable, val4);
			}
			// Summaries are logged only at verbosity 2 or above, once for each of the four kinds.
			if (connection.GetLogVerbosity() >= 2)
			{
				LogBatchSummary(StatementType.INSERT);
				LogBatchSummary(StatementType.UPDATE);
				LogBatchSummary(StatementType.DELETE);
				LogBatchSummary(StatementType.UPSERT);
			}
			return affectedRows;
		}

		/// <summary>
		/// Logs one line per distinct table among statements of the given kind, with counts of
		/// operations, affected rows and failures, and reports each failure's message.
		/// </summary>
		private void LogBatchSummary(StatementType type)
		{
			// Marks indices already accounted for, so each table's group is logged once.
			bool[] array = new bool[parsers.Size()];
			string text = "UNKNOWN";
			switch (type)
			{
			case StatementType.INSERT:
				text = "INSERT";
				break;
			case StatementType.UPDATE:
				text = "UPDATE";
				break;
			case StatementType.DELETE:
				text = "DELETE";
				break;
			case StatementType.UPSERT:
				text = "UPSERT";
				break;
			}
			for (int i = 0; i < parsers.Size(); i++)
			{
				if (array[i])
				{
					continue;
				}
				SqlParser sqlParser = parsers.Get(i);
				if (sqlParser.GetStatementType() != type)
				{
					array[i] = true;
					continue;
				}
				// A missing table yields UNKNOWN TABLE, whose lower-case form equals the fallback
				// used in the inner loop, so statements without a table group together.
				string text2 = ((sqlParser.GetStatement().GetTable() == null) ? "UNKNOWN TABLE" : sqlParser.GetStatement().GetTable().GetFullName());
				string text3 = text2.ToLower();
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				for (int j = i; j < parsers.Size(); j++)
				{
					if (array[j])
					{
						continue;
					}
					SqlParser sqlParser2 = parsers.Get(j);
					string text4 = ((sqlParser2.GetStatement().GetTable() == null) ? "unknown table" : sqlParser2.GetStatement().GetTable().GetFullName().ToLower());
					if (text3.Equals(text4))
					{
						array[j] = true;
						num++;
						num2 += affectedRows[j];
						if (errors[j] != null)
						{
							connection.ReportMessage("Executing batch failed. Error: " + StringUtil.GetMessage(errors[j]), 1);
							num3++;
						}
					}
				}
				string text5 = MessageCatalog.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", text, text2, num, num2, num3);
				connection.LogEvent(2, LogEntry2.SqlBulk, text5);
			}
		}

		/// <summary>
		/// Returns 0 before any ExecuteBatch or for an index past the last statement.
		/// </summary>
		public int GetBatchAffectedRows(int index)
		{
			if (affectedRows != null && index < affectedRows.Length)
			{
				return affectedRows[index];
			}
			return 0;
		}

		/// <summary>
		/// Returns null before any ExecuteBatch, for an index past the end, or where the statement
		/// succeeded.
		/// </summary>
		public Exception GetBatchError(int index)
		{
			if (errors != null && index < errors.Length)
			{
				return errors[index];
			}
			return null;
		}

		public int GetBatchCount()
		{
			if (parsers != null)
			{
				return parsers.Size();
			}
			return 0;
		}

		/// <summary>
		/// Names are lower-cased, so names that differ only in case share one entry and the later
		/// value replaces the earlier one.
		/// </summary>
		public void SetContextVariable(string name, string value)
		{
			if (contextVariables == null)
			{
				contextVariables = new KeyValueMap<string, string>();
			}
			string key = name.ToLower();
			contextVariables.Put(key, value);
		}

		/// <summary>
		/// Builds a new insert or update statement with fresh column and parameter collections
		/// holding the same elements, so AddBatch can remove or replace entries without touching
		/// the source's collections; other kinds are returned unchanged.
		/// </summary>
		private static SqlStatement CopyStatement(SqlStatement source)
		{
			SqlStatement sqlStatement;
			if (source is SqlInsertStatement)
			{
				sqlStatement = new SqlInsertStatement(source.GetDialectProcessor());
			}
			else
			{
				if (!(source is SqlUpdateStatement))
				{
					return source;
				}
				sqlStatement = new SqlUpdateStatement(source.GetDialectProcessor());
			}
			int num = source.GetColumns().Size();
			SqlCollection<SqlColumn> val = new SqlCollection<SqlColumn>();
			for (int i = 0; i < num; i++)
			{
				val.Add(source.GetColumns().Get(i));
			}
			SqlCollection<SqlValueExpression> parameterList = sqlStatement.GetParameterList();
			num = source.GetParameterList().Size();
			for (int j = 0; j < num; j++)
			{
				parameterList.Add(source.GetParameterList().Get(j));
			}
			sqlStatement.SetColumns(val);
			sqlStatement.SetTable(source.GetTable());
			sqlStatement.SetCriteria(source.GetCriteria());
			return sqlStatement;
		}

		/// <summary>
		/// Takes the table of the first queued statement, keeps the columns the connection lists as
		/// keys, and caches the result.
		/// </summary>
		private ColumnInfoCollection GetKeyColumns()
		{
			if (keyColumns == null && parsers.Size() > 0)
			{
				SqlTable table = parsers.Get(0).GetStatement().GetTable();
				ColumnInfoCollection val = new ColumnInfoCollection();
				ColumnInfoCollection val2 = connection.ListColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				for (int i = 0; i < ((SearchableCollection<ColumnInfo>)val2).GetCount(); i++)
				{
					ColumnInfo val3 = val2.GetColumn(i);
					if (val3.GetIsKey())
					{
						val.Append(val3);
					}
				}
				keyColumns = val;
			}
			return keyColumns;
		}

		/// <summary>
		/// Null with bit 4 gives RemoveMarker, otherwise with bit 1 it becomes empty; empty with
		/// bit 8 gives RemoveMarker, otherwise with bit 2 it becomes null. Any other case returns
		/// the input object itself. Example: options 5 on null returns RemoveMarker, because bit 4
		/// is tested first.
		/// </summary>
		private object ApplyValueOptions(object value, int options)
		{
			if (options > 0)
			{
				if (value == null)
				{
					if ((options & 4) > 0)
					{
						return RemoveMarker;
					}
					if ((options & 1) > 0)
					{
						value = "";
					}
				}
				else if ("".Equals(value))
				{
					if ((options & 8) > 0)
					{
						return RemoveMarker;
					}
					if ((options & 2) > 0)
					{
						value = null;
					}
				}
			}
			return value;
		}

		public void AttachParser(SqlParser parser)
		{
		}

		public void Reset()
		{
			ClearBatch();
		}

		public void SetStrict(bool value)
		{
			collectRows = value;
		}

		/// <summary>
		/// Returns the rows gathered by ExecuteBatch, or null if none have been gathered since the
		/// last clear.
		/// </summary>
		public ItemList2<ConnectionProperties2> GetTokens()
		{
			return resultRows;
		}
	}
}
