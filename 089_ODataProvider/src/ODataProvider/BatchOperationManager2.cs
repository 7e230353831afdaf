/*
 * Queues SQL statements with their parameter sets, then runs them one at a time on the connection,
 * keeping a per-statement affected-row count and error. Before queuing an INSERT or UPDATE,
 * AddBatch can rewrite null and empty-string values according to the flags set through SetIndex,
 * editing a copy made by CloneStatement. ExecuteBatch hands each parser to an insert, update,
 * delete or upsert handler created on first need. It writes one row per statement into the
 * connection's result table, which is built from the first statement's key columns, and can log
 * per-table summaries. ClearBatch empties the queue; Flush resets the result table and the
 * collected rows.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
	internal partial class BatchOperationManager2 : IBatchOperationMgr, IIndexer, IParserStep, IResultSink {
		private ODataConnection2 connection;

		/// <summary>
		/// Parallel to parameterSets: entry i of both lists belongs to the same queued statement,
		/// and AddBatch and ClearBatch change both lists together so the indexes stay aligned.
		/// </summary>
		private ItemList2<SqlParser> parsers;

		private ItemList2<QueryParameterCollection> parameterSets;

		/// <summary>
		/// Filled by ExecuteBatch with one slot per queued statement and kept after the run; it is
		/// null until the first run, which is why the getters test for null.
		/// </summary>
		private int[] affectedRows;

		private ConnectorException[] errors;

		/// <summary>
		/// Bit flags read by NormalizeValue and set through SetIndex; a value of 0 leaves INSERT
		/// values as they are, and updateFlags plays the same role for UPDATE.
		/// </summary>
		private int insertFlags;

		private int updateFlags;

		/// <summary>
		/// Key columns of the first executed statement's table, set by InitializeResultTable and
		/// cleared by Flush; each result row gets one extra value per entry.
		/// </summary>
		private ColumnInfo[] keyColumns;

		/// <summary>
		/// Keeps later ExecuteBatch calls from dropping and recreating the result table until Flush
		/// resets it.
		/// </summary>
		private bool resultTableCreated;

		private ItemList2<DataRow2> generatedRows;

		/// <summary>
		/// When false, rows returned after a successful statement are still used for key values but
		/// are not kept in generatedRows.
		/// </summary>
		private bool collectGeneratedRows = true;

		private KeyValueMap<string, string> contextVariables;

		/// <summary>
		/// Sentinel returned by NormalizeValue to tell AddBatch to drop a column; it is compared by
		/// reference, so no real column value can equal it.
		/// </summary>
		private static object removeMarker = new object();

		public BatchOperationManager2(ODataConnection2 connection) {
			this.connection = connection;
			this.insertFlags = 0;
			this.updateFlags = 0;
			this.parsers = new ItemList2<SqlParser>();
			this.parameterSets = new ItemList2<QueryParameterCollection>();
		}

		/// <summary>
		/// Option 1 sets the INSERT flags and option 2 the UPDATE flags; any other option is
		/// ignored.
		/// </summary>
		public void SetIndex(int option, int flags) {
			if (1 == option) {
				this.insertFlags = flags;
			} else if (2 == option) {
				this.updateFlags = flags;
			}
		}

		public void AddBatch(IDataStatement statement, SqlParser parser) {
			this.AddBatch(statement, parser, null);
		}

		public void AddBatch(IDataStatement statement, SqlParser parser, QueryParameterCollection parameters) {
			SqlStatement sqlStatement = null;
			int flags = 0;
			// UPDATE is checked before INSERT, and a statement kind whose flags are 0 is queued
			// unchanged.
			if (this.updateFlags > 0 && parser.GetUpdate() != null) {
				sqlStatement = parser.GetUpdate();
				flags = this.updateFlags;
			} else if (this.insertFlags > 0 && parser.GetInsert() != null) {
				sqlStatement = parser.GetInsert();
				flags = this.insertFlags;
			}
			if (sqlStatement != null) {
				SqlStatement sqlStatement2 = null;
				// Counts the columns already removed from the copy, so column i of the source sits
				// at i - removed in the copy.
				int removed = 0;
				SqlCollection<SqlColumn> columns = sqlStatement.GetColumns();
				for (int i = 0; i < columns.Size(); i++) {
					SqlColumn sqlColumn = columns.Get(i);
					QueryParameter queryParameter;
					object obj;
					if (sqlColumn.IsValueParameter()) {
						// A parameter column whose HashUtil.X lookup gives null is left unchanged.
						queryParameter = HashUtil.X(parameters, sqlColumn.GetValueExpr());
						if (queryParameter == null) {
							continue;
						}
						obj = queryParameter.GetOriginalValue();
					} else {
						queryParameter = null;
						// For literal columns, SqlGeneralColumn values are skipped and others are
						// evaluated; a NULL-typed result becomes a C# null, so NormalizeValue
						// treats it like a null parameter.
						if (sqlColumn.GetValueExpr() is SqlGeneralColumn) {
							continue;
						}
						SqlValue sqlValue = sqlColumn.GetValueExpr().Evaluate();
						if (sqlValue == null) {
							continue;
						}
						if (SqlValueType.NULL == sqlValue.GetValueType()) {
							obj = null;
						} else {
							obj = sqlValue.GetOriginalValue();
						}
					}
					object obj2 = this.NormalizeValue(obj, flags);
					// NormalizeValue returns the same reference when nothing changes, so reference
					// inequality marks a value that has to be rewritten.
					if (obj2 != obj) {
						// The copy is made at the first change, and all later edits in this call
						// go to that same copy.
						if (sqlStatement2 == null) {
							sqlStatement2 = BatchOperationManager2.CloneStatement(sqlStatement);
						}
						if (obj2 == BatchOperationManager2.removeMarker) {
							// The column's parameter expression is removed with it, so the copy
							// keeps no parameter for a column it no longer has. Example: with
							// insertFlags 4 and a null value in the second of three columns, the
							// copy keeps columns one and three, and removed becomes 1.
							sqlStatement2.GetParameterList().Remove(sqlColumn.GetValueExpr());
							sqlStatement2.GetColumns().Remove(sqlColumn);
							removed++;
						} else if (sqlColumn.IsValueParameter()) {
							queryParameter.SetValue(obj2);
						} else {
							SqlValue rvalue;
							if (obj2 == null) {
								rvalue = SqlValue.GetNullValueInstance();
							} else {
								if (!"".Equals(obj2)) {
									continue;
								}
								rvalue = SqlValue.GetEmptyStringInstance();
							}
							// The literal is replaced by a general column that holds the NULL or
							// empty-string value, at the index shifted left by earlier removals;
							// for example, if column 0 was removed, source column 2 becomes slot 1
							// in the copy.
							sqlStatement2.GetColumns().Set(i - removed, new SqlGeneralColumn(sqlColumn.GetColumnName(), sqlColumn.GetAlias(), new SqlValueExpression(rvalue)));
						}
					}
				}
				if (sqlStatement2 != null) {
					// The rewritten statement is wrapped in a new parser that keeps the original
					// SQL text and statement type.
					parser = new SqlParser(parser.GetOriginal(), sqlStatement2, parser.GetStatementType());
				}
			}
			this.parsers.Add(parser);
			// A null parameter set is queued as null, which keeps both lists the same length.
			this.parameterSets.Add(parameters == null ? null : (QueryParameterCollection)parameters.Clone());
		}

		public void ClearBatch() {
			this.parsers.Clear();
			this.parameterSets.Clear();
		}

		/// <summary>
		/// Runs the queued statements in order. A ConnectorException from one statement is recorded
		/// in errors, and the loop goes on to the next statement. Any other exception leaves the
		/// method after the finally block closes that statement's result set. Each handler is
		/// created once per call and is reused for every statement of its kind.
		/// </summary>
		public int[] ExecuteBatch() {
			int num = this.parsers.Ux();
			// Both arrays are replaced on every run, so the results of an earlier run are lost.
			this.affectedRows = new int[num];
			this.errors = new ConnectorException[num];
			// The result table and key columns are taken from the first queued statement, so the
			// batch is assumed to target a single table; an empty batch skips this step.
			if (!this.resultTableCreated && num > 0) {
				this.InitializeResultTable(this.parsers.VI(0));
			}
			bool isInsert = false;
			StatementBase insertStatement = null;
			StatementBase updateStatement = null;
			StatementBase deleteStatement = null;
			StatementBase upsertStatement = null;
			for (int i = 0; i < num; i++) {
				// Reset on each pass because it marks only the current statement for the zero-rows
				// check below.
				isInsert = false;
				SqlParser sqlParser = this.parsers.VI(i);
				StatementBase statement;
				QueryParameterCollection parameters = this.parameterSets.VI(i);
				if (sqlParser.GetInsert() != null) {
					if (insertStatement == null) {
						insertStatement = new InsertCommand();
						insertStatement.SetOptions(1);
						insertStatement.SetConnection(this.connection);
					}
					statement = insertStatement;
					isInsert = true;
				} else if (sqlParser.GetUpdate() != null) {
					if (updateStatement == null) {
						updateStatement = new UpdateCommand();
						updateStatement.SetConnection(this.connection);
					}
					statement = updateStatement;
				} else if (sqlParser.GetDelete() != null) {
					if (deleteStatement == null) {
						deleteStatement = new DeleteStatementHandler();
						deleteStatement.SetConnection(this.connection);
					}
					statement = deleteStatement;
				} else if (sqlParser.GetUpsert() != null) {
					if (upsertStatement == null) {
						upsertStatement = new UpsertStatementHandler();
						upsertStatement.SetConnection(this.connection);
					}
					statement = upsertStatement;
				} else {
					// A parser of no known kind gets no handler and no result row; its slots stay
					// 0 and null.
					statement = null;
				}
				IResultSet resultSet = null;
				if (statement != null) {
					statement.SetOptions(1);
					statement.SetContextValues(this.contextVariables);
					statement.SetParser(sqlParser);
					statement.ResolveTable();
					try {
						try {
							resultSet = statement.ExecuteQuery2(parameters);
							this.affectedRows[i] = resultSet.GetRowsAffected();
							// An INSERT that reports zero affected rows counts as failed even
							// though no exception was thrown.
							if (isInsert && this.affectedRows[i] == 0) {
								this.errors[i] = new ConnectorException("SimulationDbBatch", "The affectedRows for Input statement is zero.");
							}
						} catch (ConnectorException ex) {
							this.affectedRows[i] = 0;
							this.errors[i] = ex;
						}
						ItemList2<DataRow2> rows = null;
						// Rows come from the schema provider's K() only after a statement has
						// affected rows. They are appended to generatedRows when collection is on,
						// and the first one supplies the key values below.
						if (this.affectedRows[i] > 0) {
							rows = this.connection.GetSchemaProvider().K();
							if (this.collectGeneratedRows && rows != null) {
								if (this.generatedRows == null) {
									this.generatedRows = new ItemList2<DataRow2>();
								}
								this.generatedRows.W(rows);
							}
						}
						BulkRowsManager resultsManager = this.connection.GetConnectionSettings();
						ObjectList resultRow = new ObjectList();
						// The result row holds the success flag, then three columns, then the row
						// count; on failure those columns carry the error's source code and
						// StringUtil.CJ text. A success that affected 3 rows gives "true", null,
						// null, null, StringUtil.NO(3), and a failure reports "0" as the count.
						if (this.errors[i] == null) {
							resultRow.Add("true");
							resultRow.Add(null);
							resultRow.Add(null);
							resultRow.Add(null);
							resultRow.Add(StringUtil.NO(this.affectedRows[i]));
						} else {
							resultRow.Add("false");
							resultRow.Add(this.errors[i].GetSourceCode());
							resultRow.Add(StringUtil.CJ(this.errors[i]));
							resultRow.Add(null);
							resultRow.Add("0");
						}
						if (this.keyColumns != null && this.keyColumns.Length != 0) {
							// Nulls pad the row to the length of BuildResultColumns(null), so key
							// values start after the fixed columns; when no rows came back, no key
							// values are added.
							int num2 = resultsManager.BuildResultColumns(null).Length;
							while (resultRow.W() < num2) {
								resultRow.Add(null);
							}
							if (rows != null && rows.Ux() > 0) {
								DataRow2 firstRow = rows.VI(0);
								for (int j = 0; j < this.keyColumns.Length; j++) {
									resultRow.Add(firstRow.Dq(this.keyColumns[j].GetColumnName()));
								}
							}
						}
						resultsManager.ApplyUpdates(BulkRowsManager.ResultInfoTable, resultRow);
					} finally {
						// A failure while closing is swallowed, so it cannot replace the outcome
						// already recorded for the statement.
						if (resultSet != null) {
							try {
								resultSet.Close();
							} catch (System.Exception) {
							}
						}
					}
				}
			}
			// Summaries are logged at verbosity 2 or higher, one pass per statement kind.
			if (this.connection.GetLogVerbosity() >= 2) {
				this.LogBatchSummary(StatementType.INSERT);
				this.LogBatchSummary(StatementType.UPDATE);
				this.LogBatchSummary(StatementType.DELETE);
				this.LogBatchSummary(StatementType.UPSERT);
			}
			return this.affectedRows;
		}

		/// <summary>
		/// Groups statements by table name, compared in lower case; array marks the entries already
		/// handled. Statements of another kind are marked at once. The first unmarked statement of
		/// this kind opens a group that takes every later unmarked statement with the same table
		/// name. Example: INSERT on Orders, INSERT on orders, INSERT on Items gives two lines,
		/// "[Orders]" with 2 operations and "[Items]" with 1. Each failure is also logged on its
		/// own.
		/// </summary>
		private void LogBatchSummary(StatementType statementType) {
			bool[] array = new bool[this.parsers.Ux()];
			string text = "UNKNOWN";
			switch (statementType) {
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
			for (int i = 0; i < this.parsers.Ux(); i++) {
				if (!array[i]) {
					SqlParser sqlParser = this.parsers.VI(i);
					if (sqlParser.GetStatementType() != statementType) {
						array[i] = true;
					} else {
						string text2;
						if (sqlParser.GetStatement().GetTable() != null) {
							text2 = sqlParser.GetStatement().GetTable().GetFullName();
						} else {
							text2 = "UNKNOWN TABLE";
						}
						string text3 = text2.ToLower();
						int num = 0;
						int num2 = 0;
						int num3 = 0;
						for (int j = i; j < this.parsers.Ux(); j++) {
							if (!array[j]) {
								SqlParser sqlParser2 = this.parsers.VI(j);
								string text4;
								if (sqlParser2.GetStatement().GetTable() != null) {
									text4 = sqlParser2.GetStatement().GetTable().GetFullName().ToLower();
								} else {
									text4 = "unknown table";
								}
								if (text3.Equals(text4)) {
									array[j] = true;
									num++;
									num2 += this.affectedRows[j];
									if (this.errors[j] != null) {
										this.connection.WriteNamedCount("Executing batch failed. Error: " + StringUtil.CJ(this.errors[j]), 1);
										num3++;
									}
								}
							}
						}
						string text5 = LogMessages.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] {
								text,text2, num, num2, num3
							});
						this.connection.ExecuteWithArgs(2, LogModules.w, text5, System.Array.Empty<object>());
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 before the first run, or when i is at or past the end of the last run's
		/// results.
		/// </summary>
		public int GetBatchAffectedRows(int i) {
			if (this.affectedRows != null && i < this.affectedRows.Length) {
				return this.affectedRows[i];
			}
			return 0;
		}

		/// <summary>
		/// Follows the same rule as GetBatchAffectedRows, giving null where there is no error.
		/// </summary>
		public System.Exception GetBatchError(int i) {
			if (this.errors != null && i < this.errors.Length) {
				return this.errors[i];
			}
			return null;
		}

		public int GetBatchCount() {
			if (this.parsers != null) {
				return this.parsers.Ux();
			}
			return 0;
		}

		public void SetContextVariable(string variableName, string value) {
			if (this.contextVariables == null) {
				this.contextVariables = new KeyValueMap<string, string>();
			}
			// Keys are stored in lower case, so names that differ only in case map to the same
			// key.
			string key = variableName.ToLower();
			this.contextVariables.N(key, value);
		}

		/// <summary>
		/// An insert or update statement gets a new statement with a new column collection, so
		/// removing columns from it leaves the source's list intact. Column objects, table and
		/// criteria are shared with the source. Any other statement type is returned as it is.
		/// </summary>
		private static SqlStatement CloneStatement(SqlStatement source) {
			SqlStatement sqlStatement;
			if (source is SqlInsertStatement) {
				sqlStatement = new SqlInsertStatement(source.GetDialectProcessor());
			} else {
				if (!(source is SqlUpdateStatement)) {
					return source;
				}
				sqlStatement = new SqlUpdateStatement(source.GetDialectProcessor());
			}
			int num = source.GetColumns().Size();
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			for (int i = 0; i < num; i++) {
				sqlCollection.Add(source.GetColumns().Get(i));
			}
			SqlCollection<SqlValueExpression> parameterList = sqlStatement.GetParameterList();
			num = source.GetParameterList().Size();
			for (int j = 0; j < num; j++) {
				parameterList.Add(source.GetParameterList().Get(j));
			}
			sqlStatement.SetColumns(sqlCollection);
			sqlStatement.SetTable(source.GetTable());
			sqlStatement.SetCriteria(source.GetCriteria());
			return sqlStatement;
		}

		/// <summary>
		/// Changes only null and empty-string values, and only when flags is above 0. For null, bit
		/// 4 (return removeMarker) wins over bit 1 (make ""); for "", bit 8 wins over bit 2 (make
		/// null). Example: flags 5 turns null into removeMarker, flags 1 turns it into "", and
		/// flags 2 leaves null alone.
		/// </summary>
		private object NormalizeValue(object value, int flags) {
			if (flags > 0) {
				if (value == null) {
					if ((flags & 4) > 0) {
						return BatchOperationManager2.removeMarker;
					}
					if ((flags & 1) > 0) {
						value = "";
					}
				} else if ("".Equals(value)) {
					if ((flags & 8) > 0) {
						return BatchOperationManager2.removeMarker;
					}
					if ((flags & 2) > 0) {
						value = null;
					}
				}
			}
			return value;
		}

		public void ParseStep(SqlParser parser) {
		}

		/// <summary>
		/// Ending a parse step clears the queue but keeps the results, the result table and the
		/// generated rows.
		/// </summary>
		public void FinishStep() {
			this.ClearBatch();
		}

		public void SetFlag(bool value) {
			this.collectGeneratedRows = value;
		}

		/// <summary>
		/// After Flush, the next ExecuteBatch drops and recreates the result table from its own
		/// first statement.
		/// </summary>
		public void Flush() {
			this.generatedRows = null;
			this.keyColumns = null;
			this.resultTableCreated = false;
		}

		public ItemList2<DataRow2> GetMessages() {
			return this.generatedRows;
		}

		private void InitializeResultTable(SqlParser parser) {
			this.keyColumns = BatchOperationManager2.GetKeyColumns(parser, this.connection).N();
			BulkRowsManager resultsManager = this.connection.GetConnectionSettings();
			// Any existing result table is dropped before the new one is created with the key
			// columns.
			if (resultsManager.TableExists(BulkRowsManager.ResultInfoTable)) {
				resultsManager.DropTable(BulkRowsManager.ResultInfoTable);
			}
			resultsManager.CreateLastResultTable(this.keyColumns);
			this.resultTableCreated = true;
		}

		/// <summary>
		/// Keeps the columns of the statement's table, as returned by the connection, whose
		/// GetIsKey is true; a table with no key columns yields an empty set.
		/// </summary>
		private static ColumnSet GetKeyColumns(SqlParser parser, ODataConnection2 connection) {
			SqlTable table = parser.GetStatement().GetTable();
			ColumnSet keys = new ColumnSet();
			ColumnSet columns = connection.GetColumnSet(table.GetCatalog(), table.GetSchema(), table.GetName());
			for (int i = 0; i < columns.t(); i++) {
				ColumnInfo columnInfo = columns.S(i);
				if (columnInfo.GetIsKey()) {
					keys.g(columnInfo);
				}
			}
			return keys;
		}
	}
}
