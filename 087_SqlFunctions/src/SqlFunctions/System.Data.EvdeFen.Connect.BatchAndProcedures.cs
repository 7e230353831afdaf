/*
 * Supports a SQL provider layer by batching insert, update, delete and upsert statements, looking
 * up schemas, procedures and procedure parameters, and walking several result sets in turn.
 * BatchExecutor is the core. AddBatch may rewrite each statement's null or empty-string values
 * according to the options set through SetPageSize. ExecuteBatch then runs every queued statement
 * through one lazily created executor per statement kind, records affected rows and errors per
 * index, and writes one result row per statement into the connection's results table. ExecuteBatch
 * does not empty the queues, so ClearBatch is needed between batches. The ComparableList
 * subclasses share a pattern: they order entries by name fields, map field names to values, and
 * raise ProviderException with a named message on a bad index or name.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Turns a row's columns into a flat list of alternating name and hint strings, skipping the
	/// names given at construction.
	/// </summary>
	internal sealed class KeyValueListBuilder
	{
		/// <summary>
		/// Reused scratch list: created with capacity 30 on the first call and cleared on later
		/// ones, so a builder keeps one list for its lifetime.
		/// </summary>
		private List<string> columnSkip;
		private string[] params1;
		public KeyValueListBuilder(string[] excludedNames)
		{
			params1 = excludedNames;
		}
		/// <summary>
		/// For example, if column a has hint x, column c has hint z and column b has no hint, the
		/// result is ["a", "x", "c", "z"]. The result is a fresh copy, and it is null rather than
		/// empty when no pair qualified.
		/// </summary>
		public List<string> CollectPairs(DataRow2 row)
		{
			if (columnSkip == null)
			{
				columnSkip = new ItemList<string>(30);
			}
			else
			{
				columnSkip.Clear();
			}
			// BA picks where the names come from: either the keys of BZ or the array from BV. Both
			// branches hand every name to checkHint in the same way.
			if (row.BA())
			{
				foreach (object current in row.BZ().Keys)
				{
					checkHint((ItemList<string>)columnSkip, row, (string)current, params1);
				}
			}
			else
			{
				string[] names = row.BV();
				for (int i = 0; i < names.Length; i++)
				{
					checkHint((ItemList<string>)columnSkip, row, names[i], params1);
				}
			}
			// Copying out keeps callers from holding the scratch list, which the next call clears.
			if (columnSkip.Count > 0)
			{
				return new List<string>(columnSkip.ToArray());
			}
			return null;
		}
		/// <summary>
		/// Adds the name and then its hint, or adds nothing, so the list always holds complete
		/// pairs with names at even indexes. The exclusion list is checked before any hint is read.
		/// </summary>
		private static void checkHint(ItemList<string> columnSkip, DataRow2 row, string name, string[] excludedNames)
		{
			if (!StringUtil2.ge(name) && !StringUtil2.cY(excludedNames, name))
			{
				string hint = row.pN(name, 0);
				if (!StringUtil2.ge(hint))
				{
					columnSkip.Add(name);
					columnSkip.Add(hint);
				}
			}
		}
	}
	internal class SessionFactory
	{
		/// <summary>
		/// Returns a new adapter around a fresh AttributeItem, already set writable so callers can
		/// store values in it at once.
		/// </summary>
		public static DataRow2 CreateSession()
		{
			MirorelItemAdapter conn = new MirorelItemAdapter(new AttributeItem());
			conn.SetWritable(true);
			return conn;
		}
	}
	/// <summary>
	/// Schema entries keyed by schema name and ordered by catalog and then by schema.
	/// </summary>
	internal class SchemaInfoCollection : ComparableList<SchemaInfo>
	{
		public SchemaInfoCollection(SchemaInfo[] items) : base(items)
		{
		}
		public SchemaInfoCollection() : base(new SchemaInfo[0])
		{
		}
		public SchemaInfo GetSchemaAt(int index)
		{
			return Y(index);
		}
		public SchemaInfo[] GetAllSchemas()
		{
			return this.items.ToArray();
		}
		/// <summary>
		/// Linear scan that returns the index of the first entry whose catalog and schema both pass
		/// the ch checks, or -1. An entry whose read throws is passed over rather than ending the
		/// search.
		/// </summary>
		public int FindSchemaIndex(string catalogName, string schemaName)
		{
			for (int i = a(), x = 0; x < i; x++)
			{
				try
				{
					SchemaInfo schemaInfo = GetSchemaAt(x);
					if (!StringUtil2.ch(catalogName, schemaInfo.GetCatalogName()))
					{
						continue;
					}
					if (StringUtil2.ch(schemaName, schemaInfo.GetSchemaName()))
					{
						return x;
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}
		/// <summary>
		/// Catalog decides first and schema only breaks ties; if either side is null the two are
		/// treated as equal.
		/// </summary>
		public override int CompareItems(SchemaInfo first, SchemaInfo second)
		{
			if (first != null && second != null)
			{
				int num = r(first.GetCatalogName(), second.GetCatalogName());
				if (num != 0)
				{
					return num;
				}
				return r(first.GetSchemaName(), second.GetSchemaName());
			}
			return 0;
		}
		protected internal override string GetItemName(SchemaInfo item) { return GetKey(item); }
		protected internal string GetKey(SchemaInfo item)
		{
			return item.GetSchemaName();
		}
		protected internal override string GetItemValue(SchemaInfo item, string field) { return GetFieldValue(item, field); }
		/// <summary>
		/// Any field name other than the two known ones yields an empty string, not null.
		/// </summary>
		protected internal string GetFieldValue(SchemaInfo item, string field)
		{
			if (StringUtil2.ch("CatalogName", field))
			{
				return item.GetCatalogName();
			}
			if (StringUtil2.ch("SchemaName", field))
			{
				return item.GetSchemaName();
			}
			return "";
		}
	}

	/// <summary>
	/// Gets schema names through two methods bound by name on the target object, in slots 0 and 1
	/// of the base binder. Failures are logged when a logger is set and turned into empty or null
	/// results.
	/// </summary>
	internal class SchemaMetadataProvider : MethodBinder, ITokenSource
	{
		/// <summary>
		/// True once both methods are bound; volatile so the unlocked first check in checkInit sees
		/// the write made under the lock.
		/// </summary>
		private volatile bool needIni;
		private ILogger log;
		private object lockObj;
		public SchemaMetadataProvider(object target) : base(target, 2)
		{
			needIni = false;
			lockObj = new object();
		}
		/// <returns>The list of schema</returns>
		public ItemList<string> GetTokens()
		{
			try
			{
				checkInit();
				// Slot 0 takes no arguments. Only a List<string> result is accepted; any other
				// result gives an empty list.
				object obj = c(0, new object[0]);
				if (obj is List<string>)
				{
					return new ItemList<string>((List<string>)obj);
				}
				return new ItemList<string>();
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.Log(3, "[ |Q-Id]\t[META|Schema] ListSchemas ", LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil2.QA(ex) }));
				}
				return new ItemList<string>();
			}
		}
		public string Normalize(string name)
		{
			try
			{
				checkInit();
				// Slot 1 gets the name as its one argument. A non-string result makes the cast
				// throw, which lands in the catch and returns null.
				return (string)c(1, new object[] { name });
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.Log(3, "[ |Q-Id]\t[META|Schema] GetSchema ", LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil2.QA(ex) }));
				}
				return null;
			}
		}
		/// <summary>
		/// Double-checked lock: the flag test skips the lock once setup is done, and the second
		/// test inside stops two threads that both saw false from binding twice.
		/// </summary>
		private void checkInit()
		{
			if (!needIni)
			{
				lock (lockObj)
				{
					if (!needIni)
					{
						// The flag is set only after both methods are bound. If binding throws,
						// a later call tries again.
						H(0, "listSchemas", new Type[0]);
						H(1, "getSchema", new Type[1]
						{
						typeof(string)
						});
						needIni = true;
					}
				}
			}
		}
	}
	internal class UtilityHolder
	{
		/// <summary>
		/// The only constructor is private and there are no members, so no instance can be made
		/// from outside.
		/// </summary>
		private UtilityHolder()
		{
		}
	}
	/// <summary>
	/// Queues statements with their parameters, runs them as one batch, and keeps per-index row
	/// counts and errors for later queries.
	/// </summary>
	internal class BatchExecutor : IBatchOperationMgr, IPageSizer, IParserState
	{
		private ProviderConnection2 conn;
		private ItemList<SqlParser> sqlParserList;
		private ItemList<QueryParameterCollection> paramsList;
		private int[] affectRows;
		private ProviderException[] errors;
		/// <summary>
		/// insertOption and updateOption are bit flags read by handleValue; zero turns the rewrite
		/// off for that statement kind.
		/// </summary>
		private int insertOption;
		private int updateOption;
		/// <summary>
		/// Key columns of the first queued statement's table, cached by getPKs until ClearBatch.
		/// </summary>
		private ColumnInfoCollection pKeys;
		/// <summary>
		/// Rows gathered from the evaluator after each statement while recordCount is true;
		/// GetErrors returns them.
		/// </summary>
		private ItemList<DataRow2> columnBatchImpact;
		private bool recordCount = true;
		public BatchExecutor(ProviderConnection2 connection)
		{
			conn = connection;
			insertOption = 0;
			updateOption = 0;
			sqlParserList = new ItemList<SqlParser>();
			paramsList = new ItemList<QueryParameterCollection>();
		}

		/// <summary>
		/// Kind 1 sets the insert option, kind 2 sets the update option, and other kinds are
		/// ignored. The option applies only to statements added afterwards, because the rewriting
		/// happens in AddBatch.
		/// </summary>
		public void SetPageSize(int kind, int option)
		{
			if (1 == kind)
			{
				insertOption = option;
			}
			else if (2 == kind)
			{
				updateOption = option;
			}
		}

		public void AddBatch(SqlParser parser)
		{
			AddBatch(parser, null);
		}
		/// <summary>
		/// The statement is cloned only on its first changed column, so a statement with nothing to
		/// rewrite is queued as the original parser.
		/// </summary>
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
		{
			SqlStatement sqlStatement = null;
			int option = 0;
			// Only one of the two rewrites runs per statement: an update is checked first, so when
			// both options are set the update option wins. An insert is rewritten only when no
			// update applies. Each branch passes its own option to handleValue below.
			if (updateOption > 0 && parser.GetUpdate() != null)
			{
				sqlStatement = parser.GetUpdate();
				option = updateOption;
			}
			else if (insertOption > 0 && parser.GetInsert() != null)
			{
				sqlStatement = parser.GetInsert();
				option = insertOption;
			}
			if (sqlStatement != null)
			{
				SqlStatement sqlStatement2 = null;
				int dropped = 0;
				SqlCollection<SqlColumn> columns = sqlStatement.GetColumns();
				for (int x = 0; x < columns.Size(); x++)
				{
					object obj;
					SqlColumn sqlColumn = columns.Get(x);
					QueryParameter queryParameter;
					object obj2;
					// A column keeps its value and is skipped when its parameter can't be found,
					// when its expression is a SqlGeneralColumn, or when evaluating it gives null.
					if (sqlColumn.IsValueParameter())
					{
						queryParameter = QueryRewriter.s(parameters, (SqlValueExpression)sqlColumn.GetValueExpr());
						if (queryParameter == null)
						{
							continue;
						}
						obj = queryParameter.GetOriginalValue();
					}
					else
					{
						queryParameter = null;
						if (sqlColumn.GetValueExpr() is SqlGeneralColumn)
						{
							continue;
						}
						SqlValue sqlValue = sqlColumn.GetValueExpr().Evaluate();
						if (sqlValue == null)
						{
							continue;
						}
						if (SqlValueType.NULL == sqlValue.GetValueType())
						{
							obj = null;
						}
						else
						{
							obj = sqlValue.GetOriginalValue();
						}
					}
					obj2 = handleValue(obj, option);
					// Reference comparison: handleValue returns the same object when no flag
					// applies, so only a converted or dropped value gets past this check.
					if (obj2 != obj)
					{
						if (sqlStatement2 == null)
						{
							sqlStatement2 = cloneStatement(sqlStatement);
						}
						if (obj2 == DROP_COLUMN)
						{
							sqlStatement2.GetParameterList().Remove((SqlValueExpression)sqlColumn.GetValueExpr());
							sqlStatement2.GetColumns().Remove(sqlColumn);
							// For example, with columns a, b and c where b is dropped, dropped
							// becomes 1 and a later replacement for c at x = 2 lands at index 1 of
							// the clone.
							dropped++;
						}
						else if (sqlColumn.IsValueParameter())
						{
							queryParameter.SetValue(obj2);
						}
						else
						{
							SqlValue sqlValue;
							if (obj2 == null)
							{
								sqlValue = SqlValue.GetNullValueInstance();
							}
							else
							{
								if (!"".Equals(obj2))
								{
									continue;
								}
								sqlValue = SqlValue.GetEmptyStringInstance();
							}
							// The replacement is set at index x in the clone, less the number of
							// earlier columns already removed from the clone.
							sqlStatement2.GetColumns().Set(x - dropped, new SqlGeneralColumn(sqlColumn.GetColumnName(), sqlColumn.GetAlias(), new SqlValueExpression(sqlValue)));
						}
					}
				}
				if (sqlStatement2 != null)
				{
					// The new parser keeps the original text and statement type but carries the
					// rewritten clone.
					parser = new SqlParser(parser.GetOriginal(), sqlStatement2, parser.GetStatementType());
				}
			}
			sqlParserList.Add(parser);
			// The two lists stay index-aligned: slot i of paramsList belongs to slot i of
			// sqlParserList, and holds null when no parameters were given.
			paramsList.Add(parameters == null ? null : (QueryParameterCollection)parameters.Clone());
		}

		/// <summary>
		/// affectRows and errors are not reset, so the getters keep answering for the last executed
		/// batch.
		/// </summary>
		public void ClearBatch()
		{
			sqlParserList.Clear();
			paramsList.Clear();
			pKeys = null;
			columnBatchImpact = null;
		}

		/// <summary>
		/// Returns the affected-row count per index. A statement that throws ProviderException gets
		/// a count of 0 and its error, and the batch carries on with the next statement.
		/// </summary>
		public int[] ExecuteBatch()
		{
			int num = sqlParserList.CM();
			affectRows = new int[num];
			errors = new ProviderException[num];
			bool flag = false;
			// One executor per statement kind, made on first use and reused for later statements
			// of that kind with a new parser each time.
			SqlStatementExecutor firstExporter = null;
			SqlStatementExecutor updateExporter = null;
			SqlStatementExecutor deleteExporter = null;
			SqlStatementExecutor upsertExporter = null;
			for (int i = 0; i < num; i++)
			{
				flag = false;
				SqlParser sqlParser = sqlParserList.hx(i);
				SqlStatementExecutor exporter;
				QueryParameterCollection queryParameterCollection = paramsList.hx(i);
				// A parser is routed by the first of insert, update, delete or upsert that it
				// yields. A parser with none of these gets no executor, leaving 0 rows and no
				// error, which the results table reports as success.
				if (sqlParser.GetInsert() != null)
				{
					if (firstExporter == null)
					{
						firstExporter = new InsertCommand();
						firstExporter.SetCommandTimeout(1);
						firstExporter.Initialize(conn);
					}
					exporter = firstExporter;
					flag = true;
				}
				else if (sqlParser.GetUpdate() != null)
				{
					if (updateExporter == null)
					{
						updateExporter = new KeyedUpdateCommand();
						updateExporter.Initialize(conn);
					}
					exporter = updateExporter;
				}
				else if (sqlParser.GetDelete() != null)
				{
					if (deleteExporter == null)
					{
						deleteExporter = new DeleteStatementHandler();
						deleteExporter.Initialize(conn);
					}
					exporter = deleteExporter;
				}
				else if (sqlParser.GetUpsert() != null)
				{
					if (upsertExporter == null)
					{
						upsertExporter = new UpsertStatementHandler();
						upsertExporter.Initialize(conn);
					}
					exporter = upsertExporter;
				}
				else
				{
					exporter = null;
				}
				IResultSet resultSet = null;
				if (exporter != null)
				{
					exporter.SetCommandTimeout(1);
					exporter.SetParser(sqlParser);
					exporter.RefreshTable();
					try
					{
						resultSet = exporter.ExecuteQuery2(queryParameterCollection);
						affectRows[i] = resultSet.GetRowsAffected();
						// Only inserts are checked here: zero affected rows is stored as an error,
						// but the count stays 0 and no exception is thrown.
						if (flag && affectRows[i] == 0)
						{
							errors[i] = new ProviderException("SimulationDbBatch", "The affectedRows for Input statement is zero.");
						}
						if (recordCount)
						{
							ItemList<DataRow2> array = conn.GetEvaluator().H();
							// The first gathered list is kept by reference, and rows from later
							// statements are appended into it.
							if (columnBatchImpact != null)
							{
								using (ItemEnumerator2<DataRow2> enumerator = array.i())
								{
									while (enumerator.MoveNext())
									{
										DataRow2 current = enumerator.Current;
										columnBatchImpact.Add(current);
									}
								}
							}
							else
							{
								columnBatchImpact = array;
							}
						}
					}
					catch (ProviderException e)
					{
						affectRows[i] = 0;
						errors[i] = e;
					}
					finally
					{
						// Errors from closing are swallowed so they can't replace the statement's
						// recorded result.
						if (resultSet != null)
						{
							try
							{
								resultSet.Close();
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			// Key columns come from the table of the first queued statement only, whatever tables
			// later statements use.
			ColumnInfoCollection array2 = getPKs();
			BulkRowsTable columnValueSet = conn.GetSettings();
			// An existing results table is emptied; otherwise a new one is written, with the key
			// columns when there are any.
			if (columnValueSet.TableExists(BulkRowsTable.ResultsTable))
			{
				columnValueSet.ClearRows(BulkRowsTable.ResultsTable);
			}
			else
			{
				columnValueSet.WriteResultInfo(array2 == null ? null : array2.ToArray());
			}
			for (int j = 0; j < affectRows.Length; j++)
			{
				// Each result row starts with "true", or with "false" followed by two values taken
				// from the error.
				ObjectList array3 = new ObjectList();
				if (errors[j] == null)
				{
					array3.Add("true");
				}
				else
				{
					array3.Add("false");
					array3.Add(errors[j].G());
					array3.Add(StringUtil2.QA(errors[j]));
				}
				if (array2 != null && array2.a() > 0)
				{
					// Pads the row with nulls up to the table's column count, then appends key
					// values. For example, a success row ["true"] with three result columns
					// becomes ["true", null, null] before the keys are added.
					int num2 = columnValueSet.BuildResultColumns(null).Length;
					while (array3.GetCount() < num2)
					{
						array3.Add(null);
					}
					// Keys are read from the first row of the evaluator's list as it stands after
					// the loop, so every result row of this batch gets the same key values.
					ItemList<DataRow2> array4 = conn.GetEvaluator().H();
					if (array4 != null && array4.CM() > 0)
					{
						DataRow2 columnValueSet2 = array4.hx(0);
						for (int k = 0; k < array2.a(); k++)
						{
							array3.Add(columnValueSet2.UM(array2.GetColumnName2(k)));
						}
					}
				}
				columnValueSet.ApplyChanges(BulkRowsTable.ResultsTable, array3);
			}
			// Per-table summaries are written only at verbosity 2 or higher.
			if (conn.GetVerbosity() >= 2)
			{
				printStatistics(StatementType.INSERT);
				printStatistics(StatementType.UPDATE);
				printStatistics(StatementType.DELETE);
				printStatistics(StatementType.UPSERT);
			}
			return affectRows;
		}
		/// <summary>
		/// Logs one summary per distinct table among statements of the given type, matching table
		/// names case-insensitively and reporting them in order of first appearance.
		/// </summary>
		private void printStatistics(StatementType statementType)
		{
			// Marks statements already counted or of another type, so each statement is counted at
			// most once and each table is reported once.
			bool[] array = new bool[sqlParserList.CM()];
			string text = "UNKNOWN";
			switch (statementType)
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
			for (int i = 0; i < sqlParserList.CM(); i++)
			{
				if (array[i])
				{
					continue;
				}
				SqlParser sqlParser = sqlParserList.hx(i);
				if (sqlParser.GetStatementType() != statementType)
				{
					array[i] = true;
					continue;
				}
				string text2;
				if (sqlParser.GetStatement().GetTable() != null)
				{
					text2 = sqlParser.GetStatement().GetTable().GetFullName();
				}
				else
				{
					text2 = "UNKNOWN TABLE";
				}
				// Lowercased for matching, while the logged name keeps the spelling of the group's
				// first statement. A statement without a table groups under "unknown table", which
				// matches the lowercased fallback above.
				string b = text2.ToLower();
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				string text3;
				// For example, INSERTs into t1, T1 and t2 produce two messages: one for t1 with 2
				// operations and their summed affected rows, and one for t2 with 1 operation.
				for (int j = i; j < sqlParserList.CM(); j++)
				{
					if (!array[j])
					{
						SqlParser sqlParser2 = sqlParserList.hx(j);
						string text4;
						if (sqlParser2.GetStatement().GetTable() != null)
						{
							text4 = sqlParser2.GetStatement().GetTable().GetFullName().ToLower();
						}
						else
						{
							text4 = "unknown table";
						}
						if (b.Equals(text4))
						{
							array[j] = true;
							num++;
							num2 += affectRows[j];
							if (errors[j] != null)
							{
								num3++;
							}
						}
					}
				}
				text3 = LocalizedMessages2.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[]
				{
				text,
				text2,
				num,
				num2,
				num3
				});
				conn.LogMessage(text3, 2, "SQL ", "Bulk  ");
			}
		}
		
		/// <summary>
		/// Returns 0 before any execution and for an index beyond the size of the last run.
		/// </summary>
		public int GetBatchAffectedRows(int index)
		{
			if (affectRows != null && index < affectRows.Length)
			{
				return affectRows[index];
			}
			return 0;
		}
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
			if (sqlParserList != null)
			{
				return sqlParserList.CM();
			}
			return 0;
		}
		/// <summary>
		/// Shallow copy of an insert or update: new column and parameter collections holding the
		/// same items, so removing from the copy leaves the original's lists unchanged. Any other
		/// statement kind is returned as is.
		/// </summary>
		private static SqlStatement cloneStatement(SqlStatement statement)
		{
			SqlStatement sqlStatement;
			if (statement is SqlInsertStatement)
			{
				sqlStatement = new SqlInsertStatement(statement.GetDialectProcessor());
			}
			else if (statement is SqlUpdateStatement)
			{
				sqlStatement = new SqlUpdateStatement(statement.GetDialectProcessor());
			}
			else
			{
				return statement;
			}
			int num = statement.GetColumns().Size();
			SqlCollection<SqlColumn> _collection = new SqlCollection<SqlColumn>();
			for (int i = 0; i < num; i++)
			{
				_collection.Add(statement.GetColumns().Get(i));
			}
			SqlCollection<SqlValueExpression> parameterList = sqlStatement.GetParameterList();
			num = statement.GetParameterList().Size();
			for (int i = 0; i < num; i++)
			{
				parameterList.Add(statement.GetParameterList().Get(i));
			}
			sqlStatement.SetColumns(_collection);
			sqlStatement.SetTable(statement.GetTable());
			sqlStatement.SetCriteria(statement.GetCriteria());
			return sqlStatement;
		}
		/// <summary>
		/// Keeps only columns whose GetIsKey is true. An empty result is cached too, so the
		/// metadata lookup runs once until ClearBatch resets it. With no queued statements the
		/// method returns null.
		/// </summary>
		private ColumnInfoCollection getPKs()
		{
			if (pKeys == null && sqlParserList.CM() > 0)
			{
				SqlTable table = sqlParserList.hx(0).GetStatement().GetTable();
				ColumnInfoCollection sequenceList = new ColumnInfoCollection();
				ColumnInfoCollection metaData = conn.GetColumnInfoList(table.GetCatalog(), table.GetSchema(), table.GetName());
				for (int i = 0; i < metaData.a(); i++)
				{
					ColumnInfo columnInfo = metaData.GetColumn(i);
					if (columnInfo.GetIsKey())
					{
						sequenceList.Q(columnInfo);
					}
				}
				pKeys = sequenceList;
			}
			return pKeys;
		}
		/// <summary>
		/// Bits: 4 drops a null value, 1 turns null into an empty string, 8 drops an empty string,
		/// and 2 turns an empty string into null. Dropping is checked first, so option 5 on a null
		/// value drops the column, while option 3 swaps null and empty string.
		/// </summary>
		private object handleValue(object value, int option)
		{
			if (option > 0)
			{
				if (value == null)
				{
					if ((option & 4) > 0)
					{
						return DROP_COLUMN;
					}
					if ((option & 1) > 0)
					{
						value = "";
					}
				}
				else if ("".Equals(value))
				{
					if ((option & 8) > 0)
					{
						return DROP_COLUMN;
					}
					if ((option & 2) > 0)
					{
						value = null;
					}
				}
			}
			return value;
		}

		public void Attach(SqlParser parser)
		{
		}
		public void Clear2()
		{
			ClearBatch();
		}
		/// <summary>
		/// Controls whether ExecuteBatch gathers the evaluator's rows into the list that GetErrors
		/// returns.
		/// </summary>
		public void SetStrict(bool value)
		{
			recordCount = value;
		}
		public ItemList<DataRow2> GetErrors()
		{
			return columnBatchImpact;
		}

		/// <summary>
		/// Sentinel compared by reference, so it can't collide with any real column value.
		/// </summary>
		private static object DROP_COLUMN = new object();
	}
	/// <summary>
	/// Procedure entries ordered by catalog, schema and procedure name, and keyed by procedure
	/// name.
	/// </summary>
	internal class ProcedureInfoCollection : ComparableList<SpInfo>
	{
		public ProcedureInfoCollection(SpInfo[] items) : base(items)
		{
		}
		public ProcedureInfoCollection() : base(new SpInfo[0])
		{
		}
		public SpInfo[] GetAllProcedures()
		{
			return this.items.ToArray();
		}
		public override string GetExtraInfo(int index, string name) { return GetExtraInfo7(index, name); }
		public string GetExtraInfo7(int index, string name)
		{
			return Y(index).GetExtraInfo(name);
		}

		public override string GetExtraInfo(string key, string name) { return GetExtraInfo6(key, name); }
		public string GetExtraInfo6(string key, string name)
		{
			return X(key).GetExtraInfo(name);
		}
		public override string[] GetExtraInfoArray(int index, string name) { return GetExtraInfoNames(index, name); }
		public string[] GetExtraInfoNames(int index, string name)
		{
			return Y(index).ListExtraInfoNames();
		}

		public override string[] GetExtraInfoKeys(string key) { return GetExtraInfoNamesByName(key); }
		public string[] GetExtraInfoNamesByName(string key)
		{
			return X(key).ListExtraInfoNames();
		}
		protected internal override string GetItemValue(SpInfo item, string field) { return GetFieldValue(item, field); }
		/// <summary>
		/// Unknown field names fall back to the procedure name rather than an empty string.
		/// </summary>
		protected internal string GetFieldValue(SpInfo item, string field)
		{
			if (StringUtil2.ch("CatalogName", field))
			{
				return item.GetCatalogName();
			}
			if (StringUtil2.ch("SchemaName", field))
			{
				return item.GetSchemaName();
			}
			if (StringUtil2.ch("ProcedureName", field))
			{
				return item.GetProcedureName();
			}
			if (StringUtil2.ch("ProcedureType", field))
			{
				return item.GetProcedureType();
			}
			return item.GetProcedureName();
		}
		public override int CompareItems(SpInfo first, SpInfo second)
		{
			if (first != null && second != null)
			{
				int num = r(first.GetCatalogName(), second.GetCatalogName());
				if (num != 0)
				{
					return num;
				}
				num = r(first.GetSchemaName(), second.GetSchemaName());
				if (num != 0)
				{
					return num;
				}
				return r(first.GetProcedureName(), second.GetProcedureName());
			}
			return 0;
		}
		protected internal override string GetItemName(SpInfo item) { return GetKey(item); }
		protected internal string GetKey(SpInfo item)
		{
			return item.GetProcedureName();
		}
		protected internal override void ThrowIndexOutOfRange(int index) { ThrowInvalidIndex(index); }
		protected internal void ThrowInvalidIndex(int index)
		{
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid procedure index [{0}].", new object[1]
			{
			index
			}));
		}
		protected internal override void ThrowKeyNotFound(string name) { ThrowInvalidName(name); }
		protected internal void ThrowInvalidName(string name)
		{
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid procedure name '{0}'", new object[1]
			{
			name
			}));
		}
		protected internal override bool MatchesCriteria(SpInfo item, int filter, string catalog, string schema) { return IsProcedureVisible(item, filter, catalog, schema); }
		/// <summary>
		/// With filter 1001 only the hidden flag decides, and catalog and schema are not checked;
		/// any other filter goes to the base rule.
		/// </summary>
		protected internal bool IsProcedureVisible(SpInfo item, int filter, string catalog, string schema)
		{
			if (filter == 1001)
			{
				return !item.GetIsHidden();
			}
			return base.MatchesCriteria(item, filter, catalog, schema);
		}
	}
	/// <summary>
	/// Presents a list of result sets as one, forwarding cursor calls to the current set and moving
	/// to the next set through NextResult.
	/// </summary>
	internal class MultipleResultSetReader : IResultSet, IMultipleResultSet
	{
		private int index;
		private IResultSet current;
		private ItemList<IResultSet> resultSetList;
		/// <summary>
		/// Returns false when there is no list or the index is negative. Otherwise it passes the
		/// current slot and null to b, advances the index, and switches current when a set remains.
		/// At the end, current still points at the last set.
		/// </summary>
		public bool NextResult()
		{
			if (resultSetList == null || index < 0)
			{
				return false;
			}
			resultSetList.b(index, null);
			index++;
			if (index >= resultSetList.CM())
			{
				return false;
			}
			current = resultSetList.hx(index);
			return true;
		}
		public bool IsSPResult()
		{
			if (current != null && current is ISPResultSet)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Navigation calls return false, and GetMetadata returns null, when no set is current. Any
		/// failure from the set is rethrown as a ProviderException with the original as the inner
		/// exception.
		/// </summary>
		public bool Previous()
		{
			try
			{
				if (current != null)
				{
					return current.Previous();
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
			return false;
		}
		public bool Next()
		{
			try
			{
				if (current != null)
				{
					return current.Next();
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
			return false;
		}
		public bool Absolute(int row)
		{
			try
			{
				if (current != null)
				{
					return current.Absolute(row);
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
			return false;
		}
		/// <summary>
		/// Closes only the current set; the other sets in the list are not closed here.
		/// </summary>
		public void Close()
		{
			try
			{
				if (current != null)
				{
					current.Close();
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
		}
		public ColumnInfo[] GetMetadata()
		{
			try
			{
				if (current != null)
				{
					return current.GetMetadata();
				}
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
			return null;
		}
		/// <summary>
		/// There is no check for a missing current set; that failure is wrapped in
		/// ProviderException like any other.
		/// </summary>
		public object GetValue(int column)
		{
			try
			{
				return current.GetValue(column);
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
		}
		public object GetValue(int column, int type)
		{
			try
			{
				return current.GetValue(column, type);
			}
			catch (Exception e)
			{
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(e), e);
			}
		}
		public int GetColumnCount()
		{
			if (current != null)
			{
				return current.GetColumnCount();
			}
			return 0;
		}
		/// <summary>
		/// Returns -1 when no set is current, unlike the 0 that GetColumnCount returns.
		/// </summary>
		public int GetRowsAffected()
		{
			if (current != null)
			{
				return current.GetRowsAffected();
			}
			return -1;
		}
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			current.AddNextPageWatcher(watcher);
		}
	}
	/// <summary>
	/// Parameter entries keyed and ordered by parameter name.
	/// </summary>
	internal class ProcedureParameterCollection : ComparableList<SpParameterInfo>
	{
		public ProcedureParameterCollection() : base(new SpParameterInfo[0])
		{
		}
		public ProcedureParameterCollection(SpParameterInfo[] items) : base(items)
		{
		}
		public SpParameterInfo GetParameterAt(int index)
		{
			return base.Y(index);
		}
		public string GetCatalogNameAt(int index)
		{
			return base.Y(index).GetCatalogName();
		}

		public string GetSchemaNameAt(int index)
		{
			return base.Y(index).GetSchemaName();
		}
		public string GetProcedureNameAt(int index)
		{
			return base.Y(index).GetProcedureName();
		}

		public string GetParameterNameAt(int index)
		{
			return base.Y(index).GetParameterName();
		}

		public int GetDataTypeAt(int index)
		{
			return base.Y(index).GetDataType();
		}

		public int GetColumnSizeAt(int index)
		{
			return base.Y(index).GetColumnSize();
		}

		public int GetParamTypeAt(int index)
		{
			return base.Y(index).GetParamType();
		}

		public int GetOrdinalAt(int index)
		{
			return base.Y(index).GetOrdinal();
		}
		public override string GetExtraInfo(int index, string name) { return GetExtraInfo3(index, name); }
		public string GetExtraInfo3(int index, string name)
		{
			return base.Y(index).GetExtraInfo(name);
		}

		public override string GetExtraInfo(string key, string name) { return GetExtraInfo2(key, name); }
		public string GetExtraInfo2(string key, string name)
		{
			return X(key).GetExtraInfo(name);
		}
		public override string[] GetExtraInfoArray(int index, string name) { return GetExtraInfoNames(index, name); }
		public string[] GetExtraInfoNames(int index, string name)
		{
			return base.Y(index).ListExtraInfoNames();
		}

		public override string[] GetExtraInfoKeys(string key) { return GetExtraInfoNamesByName(key); }
		public string[] GetExtraInfoNamesByName(string key)
		{
			return X(key).ListExtraInfoNames();
		}
		/// <summary>
		/// Uses string.CompareTo on parameter names, not the r comparison the other lists use.
		/// </summary>
		public override int CompareItems(SpParameterInfo first, SpParameterInfo second)
		{
			if (first != null && second != null)
			{
				return first.GetParameterName().CompareTo(second.GetParameterName());
			}
			return 0;
		}

		protected internal override string GetItemValue(SpParameterInfo item, string field) { return GetFieldValue(item, field); }
		/// <summary>
		/// Direction returns the numeric parameter type as text, and unknown field names fall back
		/// to the procedure name.
		/// </summary>
		protected internal string GetFieldValue(SpParameterInfo item, string field)
		{
			if (StringUtil2.ch("CatalogName", field))
			{
				return item.GetCatalogName();
			}
			if (StringUtil2.ch("SchemaName", field))
			{
				return item.GetSchemaName();
			}
			if (StringUtil2.ch("ProcedureName", field))
			{
				return item.GetProcedureName();
			}
			if (StringUtil2.ch("ColumnName", field))
			{
				return item.GetParameterName();
			}
			if (StringUtil2.ch("Direction", field))
			{
				return string.Concat(item.GetParamType());
			}
			return item.GetProcedureName();
		}
		public int FindIndexByName(string parameterName)
		{
			return FindParameterIndex(null, parameterName);
		}
		/// <summary>
		/// The procedure name is compared only when it fails the ge check. A null parameterName
		/// never matches, so the method returns -1, as it does when any exception occurs during the
		/// scan.
		/// </summary>
		public int FindParameterIndex(string procedureName, string parameterName)
		{
			try
			{
				for (int i = 0; i < base.a(); i++)
				{
					SpParameterInfo spParameterInfo = base.Y(i);
					if (!StringUtil2.ge(procedureName))
					{
						if (!StringHelper.n(procedureName, spParameterInfo.GetProcedureName()))
						{
							continue;
						}
					}
					if (parameterName != null && StringHelper.n(parameterName, spParameterInfo.GetParameterName()))
					{
						return i;
					}
				}
			}
			catch (Exception)
			{
			}
			return -1;
		}
		public SpParameterInfo[] GetAllParameters()
		{
			return this.items.ToArray();
		}

		protected internal override string GetItemName(SpParameterInfo item) { return GetKey(item); }
		protected internal string GetKey(SpParameterInfo item)
		{
			return item.GetParameterName();
		}
		protected internal override void ThrowIndexOutOfRange(int index) { ThrowInvalidIndex(index); }
		protected internal void ThrowInvalidIndex(int index)
		{
			// When entries exist, the message names the procedure of the first entry.
			if (base.a() > 0)
			{
				throw new ProviderException("SqlException", ErrorFactory2.b("Invalid parameter index [{0}] for procedure '{1}'.", new object[2]
				{
				index,
				GetProcedureNameAt(0)
				}));
			}
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid parameter index [{0}].", new object[1]
			{
			index
			}));
		}
		protected internal override void ThrowKeyNotFound(string name) { ThrowInvalidName(name); }
		protected internal void ThrowInvalidName(string name)
		{
			if (base.a() > 0)
			{
				throw new ProviderException("SqlException", ErrorFactory2.b("Invalid parameter name '{0}' for procedure '{1}'", new object[2]
				{
				name,
				GetProcedureNameAt(0)
				}));
			}
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid parameter name '{0}'.", new object[1]
			{
			name
			}));
		}
	}
}
