using System;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Handles batched insert, update, upsert and delete statements by staging their rows in memory tables.
	/// </summary>
	internal partial class SqlBatchManager : IBatchOperationMgr, IBatchRunner, BatchPreparable, IBatchSink {
		/// <summary>
		/// The connection this instance is associated with.
		/// </summary>
		private IConnection connection;
		/// <summary>
		/// A mapping of table keys to the corresponding <see cref="BatchTargetInfo"/>s.
		/// </summary>
		private VariableDictionary<string, BatchTargetInfo> targetInfos;
		/// <summary>
		/// A mapping of SQL query to the corresponding <see cref="BatchRowSource"/>s.
		/// </summary>
		private VariableDictionary<string, BatchRowSource> rowSources;
		/// <summary>
		/// The results of the batch entries.
		/// </summary>
		private ItemList<BatchResult> batchResults;
		/// <summary>
		/// A flag indicating whether or not the current batch is executed.
		/// </summary>
		private bool executed;
		/// <summary>
		/// The store holding the memory tables of the batch.
		/// </summary>
		private BulkRowsStore rowsStore;
		/// <summary>
		/// The prepared row source, if any.
		/// </summary>
		private BatchRowSource currentRowSource;
		/// <summary>
		/// The parameter offset used for insert statements.
		/// </summary>
		private int insertParamOffset;
		/// <summary>
		/// The parameter offset used for update statements.
		/// </summary>
		private int updateParamOffset;
		/// <summary>
		/// The culture used when converting parameter values.
		/// </summary>
		private CultureInfo culture;
		/// <summary>
		/// A flag that indicates whether a batch is active or not.
		/// </summary>
		private bool started;
		/// <summary>
		/// Collection holding the result items of a batch.
		/// </summary>
		private ItemList<MIRORELItem> items;
		/// <summary>
		/// The logger instance (if verbose logging is enabled).
		/// </summary>
		private ILogger logger;
		/// <summary>
		/// Whether or not auto commit is disabled while executing the batch.
		/// </summary>
		private readonly bool disableAutoCommit;
		/// <summary>
		/// A mapping of context variables used when executing batches.
		/// </summary>
		private VariableDictionary<string, string> contextVariables;
		/// <summary>
		/// A flag indicating whether or not the advanced batching logic is used.
		/// </summary>
		private bool advancedBatch;
		/// <summary>
		/// The identifier of the current batch.
		/// </summary>
		private int batchId = 1;
		/// <summary>
		/// A flag indicating whether or not the result items are returned.
		/// </summary>
		private bool itemsEnabled = true;
		/// <summary>
		/// A flag passed to the statements executing the batch.
		/// </summary>
		private bool allowRows = true;

		/// <summary>
		/// Initializes a new instance of <see cref="SqlBatchManager"/>.
		/// </summary>
		/// <param name="source">The source instance.</param>
		public SqlBatchManager(IConnection source) {
			// Fields are set in declaration order; the culture, auto-commit option and logger
			// below all read from this connection.
			this.connection = source;
			this.targetInfos = new VariableDictionary<string, BatchTargetInfo>();
			this.rowSources = new VariableDictionary<string, BatchRowSource>();
			this.batchResults = new ItemList<BatchResult>();
			this.executed = false;
			// The store is taken once here, so every memory table of this instance lives in the
			// same store until ClearBatch drops them.
			this.rowsStore = connection.Uh().P();
			this.insertParamOffset = 0;
			this.updateParamOffset = 0;
			this.culture = connection.d.a();
			// A connection property named "DisableAutoCommitInBatch" takes precedence; the
			// DbOptions value, defaulting to true, is used only as its fallback.
			this.disableAutoCommit = connection.bm("DisableAutoCommitInBatch", connection.bJ(DbOptions.DisableAutoCommitInBatch, true));
			// Verbose messages are written only at log level 4 or higher; below that the logger
			// stays null and every logging block is skipped.
			if (connection.gi() >= 4) {
				this.logger = connection.GetLogger();
			}
		}

		/// <inheritdoc/>
		public void PrepareStatement(SqlParser parser) {
			// A prepared row source is built once and reused by every later AddBatch until
			// ResetBatch clears it.
			if (this.currentRowSource == null) {
				BatchRowSource data;
				try {
					BatchParameterHelper.N(parser, connection);
				} catch (Exception exception) {
					// When parameter checking fails and advanced batching is allowed, the manager
					// switches to keyed row sources for the rest of its life, because
					// advancedBatch is never reset.
					if (connection.bJ(DbOptions.AllowAdvancedBatch, false)) {
						this.advancedBatch = true;
					} else {
						throw new Exception(ErrorFactory.c("The query cannot be executed: {0} is not supported.", new object[] { parser.GetOriginal() }), exception);
					}
				}

				// The first try block only validates; data is assigned below in both branches.
				data = null;

				if (this.advancedBatch) {
					data = new KeyedBatchRowSource(this.connection, connection.TL(), this.culture);
				} else {
					data = new ValuesBatchRowSource(connection.TL(), this.culture);
				}

				try {
					// The row source registers its target table in targetInfos here, so statements
					// on the same table and kind share one memory table.
					data.Initialize(parser.GetStatement(), this.targetInfos, this.insertParamOffset, this.updateParamOffset);
				} catch (Exception exception) {
					throw new Exception(ErrorFactory.c("The query cannot be executed: {0} is not supported.", new object[] { parser.GetOriginal() }), exception);
				}

				this.currentRowSource = data;

				if (this.logger != null) {
					TextBuilder2 s = new TextBuilder2();
					s.nwd("Inserting data into memory table ");
					s.nwd(data.GetTargetInfo().targetTable.GetFullName());
					s.nwd(".");
					s.nwd(" Query:");
					s.nwd(parser.GetStatement().ToString());
					s.nwd(".");
					connection.bU(s.ToString(), 4);
				}
			}
		}

		/// <inheritdoc/>
		public void EnableItems(bool a) {
			// The argument is ignored and items are always enabled, so LoadItems never returns
			// null through this flag.
			this.itemsEnabled = true;
		}

		/// <inheritdoc/>
		public void ResetLoadState() {
			items = null;
			this.started = false;
		}

		/// <inheritdoc/>
		public ItemList<MIRORELItem> LoadItems() {
			if (!this.itemsEnabled)
				return null;

			// Items are read once from the result info table and cached until ResetLoadState; an
			// absent table gives an empty list, not null.
			if (items == null) {
				ColumnSet props = rowsStore.H(BulkRowsManager.ResultInfoTable, false);
				items = new ItemList<MIRORELItem>();
				if (props != null) {
					using (ItemEnumerator<MIRORELItem> enumer = props.GetItems().a()) {
						while (enumer.MoveNext()) {
							MIRORELItem item = enumer.Current;
							items.Add(item);
						}
					}
				}
			}
			return items;
		}

		public void ResetBatch() {
			// The prepared source must be cleared first so ClearBatch takes the branch that drops
			// the memory tables and forgets all row sources.
			currentRowSource = null;
			this.ClearBatch();
		}

		/// <inheritdoc/>
		public void AddBatch(IDataStatement data, SqlParser parser) {
			this.AddBatch(data, parser, null);
		}

		/// <inheritdoc/>
		public void AddBatch(IDataStatement data, SqlParser parser, QueryParameterCollection parameters) {
			// Adding after an execution starts a new batch, so earlier results are discarded
			// before these rows are staged.
			if (this.executed) {
				this.ClearBatch();
			}
			BatchRowSource currentData = this.currentRowSource;
			if (currentData == null) {
				// Without a prepared source, row sources are looked up per statement text and
				// logged only when first obtained here.
				currentData = this.GetRowSource(parser);
				if (this.logger != null) {
					TextBuilder2 s = new TextBuilder2();
					s.nwd("Inserting data into memory table ");
					s.nwd(currentData.GetTargetInfo().targetTable.GetFullName());
					s.nwd(".");
					s.nwd(" Query:");
					s.nwd(parser.GetStatement().ToString());
					s.nwd(".");
					connection.bU(s.ToString(), 4);
				}
			}
			BatchTargetInfo currentTable = currentData.GetTargetInfo();
			ColumnSet props = currentTable.GetOrCreateMemoryTable(this.rowsStore);
			ItemList<string> pkPseudoColumns = null;
			ItemList<ItemList2> rows;
			// Prepared sources keep their own column order and pass key columns to the store;
			// per-statement sources instead map their columns onto the memory table, adding
			// columns it lacks.
			if (this.currentRowSource != null) {
				pkPseudoColumns = currentData.GetKeyColumns();
				rows = currentData.BuildRows(props, parameters, false);
			} else {
				rows = currentData.BuildRows(props, parameters, true);
			}
			// Add the row pointers.
			BatchResult batch = new BatchResult(null, rows.yC());
			// The result is kept both on its table, for matching against returned rows, and in
			// batchResults, whose order gives the array from ExecuteBatch.
			// A result with no staged rows is not kept on its table and keeps zero affected rows.
			if (rows.yC() > 0) {
				currentTable.AddResult(batch);
			}
			this.batchResults.Add(batch);
			for (int i = 0; i < rows.yC(); i++) {
				ItemList2 currentValues = rows.bf(i);
				// Add the data.
				this.rowsStore.a(props, currentData.GetColumns(), pkPseudoColumns, currentValues, 1);
				if (this.logger != null) {
					TextBuilder2 s = new TextBuilder2();
					s.nwd("Inserted data. Parameters:");
					for (int j = 0; j < currentValues.D(); j++) {
						if (j != 0) {
							s.nwd(",");
						}
						// The shared sync root object marks a value explicitly set to null, so it
						// is logged apart from a value that was simply not given.
						if (currentValues.q(j) == BusContextBase.syncRoot) {
							s.nwd("EXPLICIT_NULL");
						} else if (currentValues.q(j) == null) {
							s.nwd("[null]");
						} else {
							s.nwd(currentValues.q(j));
						}
					}
					s.nwd(".");
					connection.bU(s.ToString(), 4);
				}
			}
		}
		/// <inheritdoc/>
		public void ClearBatch() {
			// With no prepared source, the memory tables are dropped and the caches forgotten;
			// with one, only rows and results are cleared so the prepared source can be reused.
			if (this.currentRowSource == null) {
				try {
					if (this.targetInfos != null) {
						AttributeEnumerator keys = this.targetInfos.W();
						while (keys.nwb()) {
							string key = (string)keys.nwm();
							BatchTargetInfo currentTable = this.targetInfos.N(key);
							if (currentTable != null) {
								ColumnSet props = rowsStore.H(currentTable.targetTable, false);
								if (props != null) {
									rowsStore.g(props);
								}
							}
						}
					}
				} catch (Exception) {

				} finally {
					// The caches are cleared even if dropping a table fails, so the next batch
					// never reuses a dropped table.
					this.rowSources.Clear();
					this.targetInfos.Clear();
				}
			} else {
				try {
					if (targetInfos != null) {
						AttributeEnumerator keys = this.targetInfos.W();
						while (keys.nwb()) {
							string key = (string)keys.nwm();
							BatchTargetInfo currentTable = this.targetInfos.N(key);
							if (currentTable != null) {
								// Clearing the results keeps their count matched to the memory
								// table rows, which the matching in ExecuteOperation relies on.
								currentTable.GetResults().Clear();
								// Clear the rows of the memory table.
								ColumnSet props = this.rowsStore.H(currentTable.targetTable, false);
								if (props != null) {
									props.ClearItems();
								}
							}
						}
					}
				} catch (Exception) {

				}
			}
			this.batchResults.Clear();
			this.executed = false;
		}
		/// <inheritdoc/>
		public int[] ExecuteBatch() {
			// A batch that has already run returns an empty array rather than running again;
			// AddBatch or ClearBatch resets this.
			if (this.executed) {
				return new int[0];
			}

			// Start a new batch unless one is already active.
			if (!this.started) {
				this.StartBatch();
			}

			bool needsCommit = false;
			try {
				// A failure while turning auto-commit off is only logged, and the batch then runs
				// under whatever commit mode is in effect.
				if (this.disableAutoCommit && this.IsAutoCommit()) {
					needsCommit = this.SetAutoCommit(false);
				}
			} catch (Exception exception) {
				connection.bU(exception.Message, 2);
			}
			try {
				// Kinds run in a fixed order: inserts, then upserts, updates and deletes, so a
				// later kind sees rows written by an earlier one.
				ExecuteOperation(BatchRowSource.InsertStatement);
				ExecuteOperation(BatchRowSource.UpsertStatement);
				ExecuteOperation(BatchRowSource.UpdateStatement);
				ExecuteOperation(BatchRowSource.DeleteStatement);

				if (needsCommit) {
					// Back-end databases may require manually committing the batch (since auto commit was disabled.)
					connection.P();
				}

				// The array has one entry per AddBatch call, in the order the calls were made.
				int batchManagerSize = 0;
				if (this.batchResults != null) {
					batchManagerSize = this.batchResults.yC();
				}
				int[] results = new int[batchManagerSize];
				for (int i = 0; i < batchManagerSize; i++) {
					results[i] = this.batchResults.bf(i).GetAffectedRows();
				}
				this.executed = true;
				return results;
			} catch (Exception exception) {
				// Any failure calls Z on the connection and is rethrown wrapped, and executed
				// stays false.
				this.connection.Z();
				throw new MIRORELException("Batch", ErrorText.H(exception), exception);
			} finally {
				// The id is incremented even on failure, so every run passes a different batch id
				// to its statements.
				this.batchId++;
				// Auto-commit is restored only when this method itself turned it off.
				if (needsCommit) {
					// Re-enable auto-commit
					this.SetAutoCommit(true);
				}
			}
		}

		/// <inheritdoc/>
		public int GetBatchAffectedRows(int index) {
			// Indexes out of range return 0 instead of throwing.
			if (index > -1 && index < this.batchResults.yC()) {
				return this.batchResults.bf(index).GetAffectedRows();
			}
			return 0;
		}
		/// <inheritdoc/>
		public Exception GetBatchError(int index) {
			if (index > -1 && index < this.batchResults.yC()) {
				return this.batchResults.bf(index).GetError();
			}
			return null;
		}
		/// <inheritdoc/>
		public int GetBatchCount() {
			return this.batchResults.yC();
		}
		/// <inheritdoc/>
		public void SetContextVariable(string key, string value) {
			if (this.contextVariables == null) {
				this.contextVariables = new VariableDictionary<string, string>();
			}
			// Keys are lower-cased so names that differ only in case map to one variable.
			string itemKey = key.ToLower();
			this.contextVariables.S(itemKey, value);
		}
		/// <inheritdoc/>
		public void SetParamOffsets(int type, int format) {
			// Type 1 sets the insert offset and type 2 the update offset; any other type is
			// ignored.
			if (1 == type) {
				this.insertParamOffset = format;
				return;
			}
			if (2 == type) {
				this.updateParamOffset = format;
				return;
			}
		}
		/// <inheritdoc/>
		public void SetAllowRows(bool value) {
			this.allowRows = value;
		}
		/// <summary>
		/// Executes the staged rows of all tables for the given statement kind.
		/// </summary>
		/// <param name="index">The statement kind.</param>
		private void ExecuteOperation(int index) {
			int logLevel = connection.gi();
			// Only target tables whose statement kind equals the given kind are run in this call.
			ItemList<BatchTargetInfo> batches = GetTargetInfos(index);
			for (int i = 0; i < batches.yC(); i++) {
				BatchTargetInfo batchManager = batches.bf(i);
				ColumnSet props = batchManager.GetOrCreateMemoryTable(rowsStore);
				int numToUpdate = props.GetItemCount();
				// A table with no staged rows issues no statement and leaves its results at zero
				// affected rows.
				if (numToUpdate == 0) {
					connection.bU("There is no rows to update/delete in the advanced batch mode!", 2);
				} else {
					string sql;
					AdoStatement stmt = null;
					try {
						try {
							sql = batchManager.BuildSql();
							stmt = new QueryCommandFactory().Tm(connection, 1, sql);
							stmt.V(batchId + "");
							stmt.S(false);
							stmt.W(false);
							stmt.Y(this.allowRows);
							stmt.x(this.contextVariables);
							stmt.nnK(QueryParameterCollection.Empty);
						} catch (Exception exception) {
							if (logLevel > 0) {
								connection.bU(ErrorText.H(exception), 0);
							}
							throw;
						}
						ItemList<BatchResult> batch = batchManager.GetResults();
						int batchSize = batch.yC();
						ColumnSet props2 = rowsStore.H(BulkRowsManager.ResultInfoTable, false);
						// With no result info table, every result of this table gets 0 and the
						// loop over tables ends, so later tables of the same kind are never run.
						if (props2 == null) {
							for (int j = 0; j < batchSize; j++) {
								batch.bf(j).SetAffectedRows(0);
							}
							break;
						}
						RowSource results = null;
						int successColumn = -1;
						int errorMessageColumn = -1;
						int errorStatusCodeColumn = -1;
						int affectedRowsColumn = -1;
						int errorDescColumn = -1;
						results = new MemoryRowSource(props2);
						successColumn = results.GetOrdinal("Success");
						errorMessageColumn = results.GetOrdinal("ErrorMessage");
						errorDescColumn = results.GetOrdinal("ErrorDescription");
						errorStatusCodeColumn = results.GetOrdinal("ErrorStatusCode");
						affectedRowsColumn = results.GetOrdinal("AffectedRows");
						// Each result row stands for AffectedRows staged rows, at least 1, and
						// staged rows are handed out to results in order; a result is complete
						// once it has received GetRowCount rows. For example, with results of 2
						// and 1 rows and a successful result row of AffectedRows 3, the first
						// result gets 2 and the second gets 1.
						int currentQuery = 0;
						int runningCount = 0;
						int queryCount = 0;
						while (results.MoveNext()) {
							Exception ex = null;
							// A missing or unreadable count is taken as 1.
							int currentCount = StringUtil2.kW(results.GetString(affectedRowsColumn), 1);
							bool success = StringUtil2.kd(results.GetString(successColumn), false);
							if (!success) {
								string errorStatusCode = StringUtil2.kq(results.GetString(errorStatusCodeColumn), "BatchException");
								string errorMsg = results.GetString(errorMessageColumn);
								string errorDesc = results.GetString(errorDescColumn);
								// The message text is built from whichever parts are present: a
								// default text, the message alone, or the message and description
								// joined by " : ".
								if (StringUtil2.Tk(errorMsg)) {
									ex = ErrorFactory.Y(errorStatusCode, "An unknown exception occurred.", Array.Empty<object>());
								} else if (StringUtil2.Tk(errorDesc)) {
									ex = ErrorFactory.Y(errorStatusCode, errorMsg, Array.Empty<object>());
								} else {
									ex = ErrorFactory.Y(errorStatusCode, errorMsg + " : " + errorDesc, Array.Empty<object>());
								}
							}
							// Even a result row reporting 0 affected rows takes one staged row, so
							// failed rows still advance through the results.
							int limit = (currentCount > 0) ? currentCount : 1;
							for (int i2 = 0; i2 < limit; i2++) {
								// Result rows beyond the staged rows are ignored.
								if (currentQuery >= batchSize) {
									break;
								}
								BatchResult currentBatch = batch.bf(currentQuery);
								if (success) {
									queryCount++;
								}
								// Only the first error seen for a result is kept; later ones do
								// not overwrite it.
								if (currentBatch.GetError() == null) {
									currentBatch.SetError(ex);
								}
								runningCount++;
								if (currentBatch.GetRowCount() == runningCount) {
									currentBatch.SetAffectedRows(queryCount);
									queryCount = 0;
									runningCount = 0;
									currentQuery++;
								}
							}
						}
						if (logLevel >= 2) {
							// Log level 2 or higher prints totals per table; failures are also
							// logged one by one.
							string unknownMethodStr = "UNKNOWN";
							switch (index) {
								case BatchRowSource.InsertStatement: unknownMethodStr = "INSERT"; break;
								case BatchRowSource.UpdateStatement: unknownMethodStr = "UPDATE"; break;
								case BatchRowSource.UpsertStatement: unknownMethodStr = "UPSERT"; break;
								case BatchRowSource.DeleteStatement: unknownMethodStr = "DELETE"; break;
							}
							int totalAffectedRows = 0;
							int totalFailures = 0;
							using (ItemEnumerator<BatchResult> enumerator = batch.a()) {
								while (enumerator.MoveNext()) {
									BatchResult batch1 = enumerator.Current;
									totalAffectedRows += batch1.GetAffectedRows();
									if (batch1.GetError() != null) {
										connection.bU("Executing batch failed. Error: " + StringUtil2.wZ(batch1.GetError()), 1);
										totalFailures++;
									}
								}
							}
							string msg = MessageFormatter.r("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { unknownMethodStr, batchManager.sourceTable.GetFullName(), batchSize, totalAffectedRows, totalFailures });
							connection.O(2, LogCategory.SqlBulk, msg, Array.Empty<object>());
						}
					} finally {
						// The statement is released on every path, including when building it
						// fails.
						if (stmt != null) {
							stmt.nQU();
						}
					}
				}
			}
		}
		/// <summary>
		/// Extracts all the batch managers for the given statement kind.
		/// </summary>
		/// <param name="index">The statement kind.</param>
		/// <returns>The batch managers.</returns>
		private ItemList<BatchTargetInfo> GetTargetInfos(int index) {
			ItemList<BatchTargetInfo> batchManagers = new ItemList<BatchTargetInfo>();
			if (this.targetInfos != null) {
				AttributeEnumerator keys = this.targetInfos.W();
				while (keys.nwb()) {
					string key = (string)keys.nwm();
					BatchTargetInfo currentManager = this.targetInfos.N(key);
					// targetInfos holds no null values here, since entries are only added once
					// created.
					if (currentManager.operationKind == index) {
						batchManagers.Add(currentManager);
					}
				}
			}
			return batchManagers;
		}
		/// <summary>
		/// Returns the row source for the specified SQL query, creating and caching it if needed.
		/// </summary>
		/// <param name="parser">The SQL expression parser to parse.</param>
		/// <returns>The row source to use for this statement.</returns>
		private BatchRowSource GetRowSource(SqlParser parser) {
			// Updates and deletes are rewritten before the cache key is taken, so the key is the
			// text of the rewritten statement.
			if (connection.bm("NormalizeBatchStatement", false)) {
				SqlStatement currentStatement = parser.GetStatement();
				if (currentStatement is SqlUpdateStatement || currentStatement is SqlDeleteStatement) {
					parser = this.NormalizeStatement(parser);
				}
			}
			string cKey = parser.GetOriginal();
			// Identical statement text reuses one row source, so its parsing is done once per
			// batch.
			if (this.rowSources.ContainsKey(cKey)) {
				return this.rowSources.N(cKey);
			}
			BatchRowSource data = null;

			if (this.advancedBatch) {
				data = new KeyedBatchRowSource(this.connection, connection.TL(), this.culture);
			} else {
				data = new ValuesBatchRowSource(connection.TL(), this.culture);
			}
			data.Initialize(parser.GetStatement(), this.targetInfos, this.insertParamOffset, this.updateParamOffset);
			this.rowSources.S(cKey, data);
			return data;
		}
		/// <summary>
		/// Rewrites the statement of the specified parser.
		/// </summary>
		/// <param name="parser">The parser to convert.</param>
		/// <returns>The converted parser</returns>
		private SqlParser NormalizeStatement(SqlParser parser) {
			SqlStatement currentData = parser.GetStatement();
			new UpdateStatementRewriter(connection.Lw(currentData), currentData.GetTable()).Modify(parser);
			return parser;
		}
		/// <summary>
		/// Checks if the connection associated with this instance has <see cref="IDataAccess.GetAutoCommit()"/> equals to true.
		/// </summary>
		/// <returns>True if auto commit is enabled; otherwise, false or if there's no associated data access.</returns>
		private bool IsAutoCommit() {
			IDataAccess data = connection.Uf();
			return (data != null) && data.GetAutoCommit();
		}
		/// <summary>
		/// Updates the auto commit to the specified value.
		/// </summary>
		/// <param name="value">The auto commit value.</param>
		/// <returns>Whether or not the auto commit value was set.</returns>
		private bool SetAutoCommit(bool value) {
			IDataAccess data = connection.Uf();
			if (data != null) {
				data.SetAutoCommit(value);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Starts the batch by recreating the results table.
		/// </summary>
		private void StartBatch() {
			// Any earlier result info table is dropped and recreated, so results of a previous
			// batch never mix with this one.
			BulkRowsManager scratch = connection.Tb();
			if (scratch.HasTable(BulkRowsManager.ResultInfoTable)) {
				scratch.DropTable(BulkRowsManager.ResultInfoTable);
			}
			scratch.CreateResultsTable();
			this.started = true;
		}

		/// <summary>
		/// An abstract batch row source.
		/// </summary>
		internal abstract class BatchRowSource {
			/// <summary>
			/// The input type of insert statements.
			/// </summary>
			public const int InsertStatement = 1;
			/// <summary>
			/// The input type of upsert statements.
			/// </summary>
			public const int UpsertStatement = 4;
			/// <summary>
			/// The input type of update statements.
			/// </summary>
			public const int UpdateStatement = 2;
			/// <summary>
			/// The input type of delete statements.
			/// </summary>
			public const int DeleteStatement = 3;

			/// <summary>
			/// The current manager that holds the batch values.
			/// </summary>
			protected BatchTargetInfo targetInfo;
			/// <summary>
			/// The batch columns.
			/// </summary>
			protected SqlCollection<SqlColumn> columns;
			/// <summary>
			/// The batch values.
			/// </summary>
			protected ItemList<object> values;
			/// <summary>
			/// The key columns.
			/// </summary>
			protected ItemList<string> keyColumns;
			/// <summary>
			/// The last table that's parsed by the SQL.
			/// </summary>
			protected SqlTable sourceTable;
			/// <summary>
			/// The parameter offset used when converting values.
			/// </summary>
			protected int paramOffset;
			/// <summary>
			/// The formats used to parse dates.
			/// </summary>
			protected SourceDataTimeFormats dateTimeFormats;
			/// <summary>
			/// The <see cref="CultureInfo"/> associated with this instance.
			/// </summary>
			protected CultureInfo culture;
			/// <summary>
			/// The type of statement that's parsed (whether it's insert, upsert, update or delete).
			/// </summary>
			private int statementKind;
			/// <summary>
			/// The memory table that holds the batch values.
			/// </summary>
			private SqlTable tempTable;
			/// <summary>
			/// A cached key of the batch table managers.
			/// </summary>
			private string cacheKey;

			/// <summary>
			/// Initializes the batch row source.
			/// </summary>
			/// <param name="series">The formats to use to parse dates.</param>
			/// <param name="targetCulture">The target culture of the data provider configuration.</param>
			protected BatchRowSource(SourceDataTimeFormats series, CultureInfo targetCulture) {
				// The date formats and culture are used when parameter values are turned into
				// text.
				this.dateTimeFormats = series;
				this.culture = targetCulture;
			}
			/// <summary>
			/// Parses the specified SQL query and populates the columns and values.
			/// </summary>
			/// <param name="data">The SQL query.</param>
			/// <param name="cachedTables">The <see cref="BatchTargetInfo"/>s to use to store the batch.</param>
			/// <param name="insertOffset">The parameter offset used for insert statements.</param>
			/// <param name="updateOffset">The parameter offset used for update statements.</param>
			public void Initialize(SqlStatement data, VariableDictionary<string, BatchTargetInfo> cachedTables, int insertOffset, int updateOffset) {
				string methodName;
				if (data is SqlInsertStatement) {
					statementKind = InsertStatement;
					methodName = "@INSERT";
				} else if (data is SqlUpdateStatement) {
					statementKind = UpdateStatement;
					methodName = "@UPDATE";
				} else if (data is SqlDeleteStatement) {
					statementKind = DeleteStatement;
					methodName = "@DELETE";
				} else if (data is SqlUpsertStatement) {
					statementKind = UpsertStatement;
					methodName = "@UPSERT";
				} else {
					// Only insert, update, delete and upsert statements can be batched; any other
					// statement is rejected here.
					throw new Exception(ErrorFactory.c("Unsupported statement type.", new object[0]));
				}
				// Deletes and upserts get no offset, so paramOffset stays 0 for them.
				if (InsertStatement == this.statementKind) {
					paramOffset = insertOffset;
				} else if (UpdateStatement == this.statementKind) {
					paramOffset = updateOffset;
				}
				SqlTable currentTable = data.GetTable();
				string catalog = null;
				string schema = null;
				string name = null;
				if (!StringUtil2.Tk(currentTable.GetCatalog()))
					catalog = currentTable.GetCatalog();
				if (!StringUtil2.Tk(currentTable.GetSchema()))
					schema = currentTable.GetSchema();
				// The memory table name has the kind appended, so inserts and updates on one table
				// get separate memory tables.
				if (!StringUtil2.Tk(currentTable.GetName()))
					name = currentTable.GetName() + methodName;
				sourceTable = currentTable;
				tempTable = SqlTable.CreateBuilder(catalog, schema, name).Build();
				string cKey = GetCacheKey();
				// Row sources with the same table and kind share one target info, and therefore
				// one memory table and one result list.
				if (cachedTables.ContainsKey(cKey)) {
					targetInfo = cachedTables.N(cKey);
				} else {
					targetInfo = new BatchTargetInfo(sourceTable, tempTable, statementKind);
					cachedTables.S(cKey, targetInfo);
				}
				BindStatement(data);
			}
			/// <summary>
			/// Returns the table manager for this row source.
			/// </summary>
			/// <returns>The table manager.</returns>
			public BatchTargetInfo GetTargetInfo() {
				return targetInfo;
			}
			/// <summary>
			/// Returns the batch columns, if any.
			/// </summary>
			/// <returns>The batch columns.</returns>
			public SqlCollection<SqlColumn> GetColumns() {
				return columns;
			}
			/// <summary>
			/// Returns the batch column names for primary key matching.
			/// </summary>
			/// <returns>The primary key columns.</returns>
			public ItemList<string> GetKeyColumns() {
				return keyColumns;
			}
			/// <summary>
			/// Returns the batch values to insert.
			/// </summary>
			/// <param name="table">The table properties.</param>
			/// <param name="parameters">The query parameters used to set values.</param>
			/// <param name="accumulate">Whether or not to map the values to the columns of the memory table.</param>
			/// <returns>The batch row values.</returns>
			public abstract ItemList<ItemList2> BuildRows(ColumnSet table, QueryParameterCollection parameters, bool accumulate);
			/// <summary>
			/// Parses the given SQL and retrieves the batch columns to process and the batch values to write.
			/// </summary>
			/// <param name="parser">The SQL to parse.</param>
			protected abstract void BindStatement(SqlStatement parser);
			/// <summary>
			/// A utility method to parse a cross product of columns and values into corresponding collections.
			/// </summary>
			/// <param name="originalColumns">The columns to read.</param>
			/// <param name="targetColumns">The columns to write.</param>
			/// <param name="targetValues">The values to write.</param>
			protected void CopyColumns(SqlCollection<SqlColumn> originalColumns, SqlCollection<SqlColumn> targetColumns, ItemList<object> targetValues) {
				for (int i = 0, size = originalColumns.Size(); i < size; i++) {
					SqlColumn column = originalColumns.Get(i);
					targetColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
					// Parameter columns keep the expression so it is bound per row; literals are
					// evaluated once now, with SQL NULL stored as null.
					if (column.IsValueParameter()) {
						targetValues.Add(column.GetValueExpr());
					} else {
						SqlValue origValue = column.EvaluateValue();
						if (origValue.GetValueType() == SqlValueType.NULL) {
							targetValues.Add(null);
						} else {
							targetValues.Add(origValue.GetValueAsString(""));
						}
					}
				}
			}
			/// <summary>
			/// Returns the identifier key used to cache the table managers.
			/// </summary>
			/// <returns>The identifier key.</returns>
			private string GetCacheKey() {
				if (this.cacheKey == null) {
					this.cacheKey = GetTableKey(tempTable);
				}
				return this.cacheKey;
			}
			/// <summary>
			/// Returns the identifier key corresponding to the specified table.
			/// </summary>
			/// <param name="table">The table to use to generate the identifier key.</param>
			/// <returns>The identifier key</returns>
			private string GetTableKey(SqlTable table) {
				// Keys are upper-cased so table names that differ only in case share one entry.
				return table.GetFullName('[', ']').ToUpper();
			}
		}

		/// <summary>
		/// A row source that adds the key columns of the table, read through a query with the statement's criteria.
		/// </summary>
		internal sealed class KeyedBatchRowSource : BatchRowSource {
			/// <summary>
			/// The parent connection.
			/// </summary>
			private IConnection connection;
			/// <summary>
			/// Criteria used to determine which rows the key query returns.
			/// </summary>
			private SqlConditionNode criteria;

			/// <summary>
			/// Initializes a new instance of <see cref="KeyedBatchRowSource"/>.
			/// </summary>
			/// <param name="source">The parent connection.</param>
			/// <param name="series">The formats to use to parse dates.</param>
			/// <param name="targetCulture">The culture to use when converting values.</param>
			public KeyedBatchRowSource(IConnection source, SourceDataTimeFormats series, CultureInfo targetCulture) : base(series, targetCulture) {
				connection = source;
			}

			/// <summary>
			/// Parses the given SQL and retrieves the batch columns to process and the batch values to write.
			/// </summary>
			/// <param name="parser">The SQL to parse.</param>
			protected override void BindStatement(SqlStatement parser) {
				// Only SET or VALUES columns are taken from the statement; the criteria are kept
				// for the key query, and the key columns are appended after the value columns.
				columns = new SqlCollection<SqlColumn>();
				values = new ItemList<object>();
				keyColumns = new ItemList<string>();
				criteria = parser.GetCriteria();
				CopyColumns(parser.GetColumns(), columns, values);
				AddKeyColumns(columns, keyColumns);
			}
			/// <summary>
			/// Returns the batch values to insert.
			/// </summary>
			/// <param name="table">The table properties.</param>
			/// <param name="parameters">The parameters used to set the value.</param>
			/// <param name="accumulate">Whether or not to map the values to the columns of the memory table.</param>
			/// <returns>The batch row values.</returns>
			public override ItemList<ItemList2> BuildRows(ColumnSet table, QueryParameterCollection parameters, bool accumulate) {
				ItemList<ItemList2> results = new ItemList<ItemList2>();
				int itemSize = columns.Size();
				int[] indexMap = new int[itemSize];
				int size;
				// Columns the memory table lacks are given new positions after its existing ones;
				// for example, a table of 3 columns and 2 unknown ones puts them at 3 and 4.
				if (accumulate) {
					size = table.GetColumnCount();
					for (int col = 0; col < itemSize; col++) {
						indexMap[col] = table.GetOrdinal(columns.Get(col).GetColumnName());
						if (indexMap[col] < 0) {
							indexMap[col] = size++;
						}
					}
				} else {
					size = itemSize;
					for (int col = 0; col < itemSize; col++) {
						indexMap[col] = col;
					}
				}
				ItemList2 rowValues = new ItemList2(size);
				rowValues.H(size);
				// The values cover only the statement columns; the key values are filled from the
				// query below.
				for (int i = 0; i < values.yC(); i++) {
					object item = values.bf(i);
					if (item is SqlValueExpression) {
						string expr = ((SqlValueExpression)item).GetParameterName();
						QueryParameter parameter = null;
						for (int j = 0; j < parameters.Size(); j++) {
							QueryParameter curr = parameters.Get(j);
							// Parameter names are compared skipping the first character of the
							// expression name, which is the prefix.
							if (curr != null && StringUtil2.S(expr, 1, curr.GetName(), 0)) {
								parameter = curr;
								break;
							}
						}
						if (parameter == null) {
							// A parameter in the statement with no matching value fails the whole
							// call.
							throw new Exception(ErrorFactory.c("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)item).GetParameterName() }));
						}
						int paramType = parameter.GetDataType();
						// Type 1 values are kept as given; others are turned into text with the
						// date formats and culture.
						if (paramType == 1) {
							item = parameter.GetOriginalValue();
						} else {
							item = SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, dateTimeFormats, culture);
						}
					}
					rowValues.S(indexMap[i], BatchParameterHelper.H(item, this.paramOffset));
				}
				IResultSet pkPseudoColResults = null;
				try {
					pkPseudoColResults = ExecuteKeyQuery(parameters);
					SessionSettings attParser = connection.Tw();
					while (pkPseudoColResults.Next()) {
						// Key values start right after the statement values, matching the order
						// AddKeyColumns appended them.
						int startingPos = values.yC();
						// Each key row gets its own copy, so the shared values are not overwritten
						// between rows.
						ItemList2 copiedValues = (ItemList2)rowValues.Clone();
						for (int i = 0; i < pkPseudoColResults.GetMetadata().Length; i++) {
							object val = pkPseudoColResults.GetValue(i);
							// Parse the value since its data type is not known.
							copiedValues.S(indexMap[startingPos], attParser.Dy(val));
							startingPos++;
						}
						results.Add(copiedValues);
					}
				} finally {
					if (pkPseudoColResults != null) {
						pkPseudoColResults.Close();
					}
				}
				return results;
			}
			/// <summary>
			/// Adds the key columns of the source table.
			/// </summary>
			/// <param name="pkPseudoColumns">The columns to add the key columns to.</param>
			/// <param name="pkColumnNames">The names of the key columns.</param>
			private void AddKeyColumns(SqlCollection<SqlColumn> pkPseudoColumns, ItemList<string> pkColumnNames) {
				// Key columns come from the column metadata of the source table; a table with no
				// key columns adds none.
				ColumnInfoCollection tableProps = this.connection.t(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
				for (int i = 0; i < tableProps.D(); i++) {
					ColumnInfo item = tableProps.S(i);
					if (item.GetIsKey()) {
						pkColumnNames.Add(item.GetColumnName());
						pkPseudoColumns.Add(new SqlGeneralColumn(item.GetColumnName()));
					}
				}
			}
			/// <summary>
			/// Executes the query used to append the key values not present in the parameter list.
			/// </summary>
			/// <param name="parameters">The parameters used to set the value.</param>
			/// <returns>The results to accumulate.</returns>
			private IResultSet ExecuteKeyQuery(QueryParameterCollection parameters) {
				SqlParser tempParser = SqlParser.Parse(BuildKeySelectSql());

				SelectQueryExecutor executor = new SelectQueryExecutor();
				executor.F(connection);
				executor.nnU(tempParser);
				executor.D(1);
				executor.nQA();
				return executor.nnK(parameters);
			}

			/// <summary>
			/// Builds the SQL SELECT statement that reads the key columns.
			/// </summary>
			/// <returns>The generated SQL.</returns>
			private string BuildKeySelectSql() {
				// The select reads only the key columns, filtered by the original statement's
				// criteria, so one row is staged per matching row.
				SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
				select.SetColumns(BuildKeyColumnList());
				select.SetTable(sourceTable);
				select.SetCriteria(criteria);
				return SqlBuilder.CreateBuilder().Build(select);
			}

			/// <summary>
			/// Converts the key column names into a column collection.
			/// </summary>
			/// <returns>The column collection.</returns>
			private SqlCollection<SqlColumn> BuildKeyColumnList() {
				SqlCollection<SqlColumn> keyList = new SqlCollection<SqlColumn>();
				for (int i = 0; i < keyColumns.yC(); i++) {
					keyList.Add(new SqlGeneralColumn(keyColumns.bf(i)));
				}
				return keyList;
			}
		}
		/// <summary>
		/// A row source that takes its values from the statement's columns and criteria.
		/// </summary>
		internal sealed class ValuesBatchRowSource : BatchRowSource {
			/// <summary>
			/// Initializes a new instance of <see cref="ValuesBatchRowSource"/>.
			/// </summary>
			/// <param name="series">The formats to use to parse dates.</param>
			/// <param name="targetCulture">the target culture</param>
			public ValuesBatchRowSource(SourceDataTimeFormats series, CultureInfo targetCulture) : base(series, targetCulture) {
			}
			/// <summary>
			/// Parses the given SQL and retrieves the batch columns to process and the batch values to write.
			/// </summary>
			/// <param name="parser">The SQL to parse.</param>
			protected override void BindStatement(SqlStatement parser) {
				columns = new SqlCollection<SqlColumn>();
				values = new ItemList<object>();
				keyColumns = new ItemList<string>();
				CopyColumns(parser.GetColumns(), columns, values);
				// Every column in the criteria becomes both a value column and a key column.
				CollectCriteria(parser.GetCriteria(), columns, values, keyColumns);
			}
			/// <summary>
			/// Parses the specified conditions and populates the batch columns and batch values from it.
			/// </summary>
			/// <param name="conditions">The conditions tree.</param>
			/// <param name="targetColumns">The columns to write to.</param>
			/// <param name="targetValues">The values to write to.</param>
			/// <param name="pseudoColumns">The key columns.</param>
			private void CollectCriteria(SqlConditionNode conditions, SqlCollection<SqlColumn> targetColumns, ItemList<object> targetValues, ItemList<string> pseudoColumns) {
				if (conditions is SqlCriteria) {
					SqlCriteria criteria = (SqlCriteria)conditions;
					string columnRef = null;
					SqlValueExpression parameterRef = null;
					SqlValue fixedValue = null;
					// When both sides of a comparison match the same category, the right side
					// wins; a parameter and a fixed value can both be read, and the parameter is
					// used.
					if (criteria.IsLeftParameter()) {
						parameterRef = (SqlValueExpression)criteria.GetLeft();
					} else if (criteria.GetLeft() is SqlGeneralColumn) {
						columnRef = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
					} else if (criteria.GetLeft() is SqlValueExpression) {
						fixedValue = ((SqlValueExpression)criteria.GetLeft()).Evaluate();
					} else if (criteria.GetLeft() is SqlFormulaColumn) {
						fixedValue = ((SqlFormulaColumn)criteria.GetLeft()).Evaluate();
					}
					if (criteria.IsRightParameter()) {
						parameterRef = (SqlValueExpression)criteria.GetRight();
					} else if (criteria.GetRight() is SqlGeneralColumn) {
						columnRef = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
					} else if (criteria.GetRight() is SqlValueExpression) {
						fixedValue = ((SqlValueExpression)criteria.GetRight()).Evaluate();
					} else if (criteria.GetRight() is SqlFormulaColumn) {
						fixedValue = ((SqlFormulaColumn)criteria.GetRight()).Evaluate();
					}
					// Comparisons with no column on either side, or with no parameter or fixed
					// value, are skipped and add nothing.
					if (!StringUtil2.Tk(columnRef) && (parameterRef != null || fixedValue != null)) {
						targetColumns.Add(new SqlGeneralColumn(columnRef));
						pseudoColumns.Add(columnRef);
						if (parameterRef != null) {
							targetValues.Add(parameterRef);
						} else {
							// fixedValue is only read when no parameter was found.
							if (fixedValue.GetValueType() == SqlValueType.NULL) {
								targetValues.Add(null);
							} else {
								targetValues.Add(fixedValue.GetValueAsString(null));
							}
						}
					}
				} else if (conditions is SqlCondition) {
					SqlCondition parser = (SqlCondition)conditions;
					if (parser.GetLeft() is SqlConditionNode) {
						CollectCriteria((SqlConditionNode)parser.GetLeft(), targetColumns, targetValues, pseudoColumns);
					}
					if (parser.GetRight() is SqlConditionNode) {
						CollectCriteria((SqlConditionNode)parser.GetRight(), targetColumns, targetValues, pseudoColumns);
					}
				}
			}
			/// <summary>
			/// Returns the batch values to insert.
			/// </summary>
			/// <param name="table">The table properties.</param>
			/// <param name="parameters">The parameters used to set the value.</param>
			/// <param name="accumulate">Whether or not to map the values to the columns of the memory table.</param>
			/// <returns>The batch row values.</returns>
			public override ItemList<ItemList2> BuildRows(ColumnSet table, QueryParameterCollection parameters, bool accumulate) {
				int size = columns.Size();
				int[] indexMap = new int[size];
				int newSize;
				if (accumulate) {
					newSize = table.GetColumnCount();
					for (int i = 0; i < size; i++) {
						indexMap[i] = table.GetOrdinal(columns.Get(i).GetColumnName());
						if (indexMap[i] < 0) {
							indexMap[i] = newSize++;
						}
					}
				} else {
					newSize = size;
					for (int i = 0; i < size; i++) {
						indexMap[i] = i;
					}
				}
				ItemList2 finalValues = new ItemList2(newSize);
				finalValues.H(newSize);
				for (int i = 0; i < size; i++) {
					object val = values.bf(i);
					if (val is SqlValueExpression) {
						string expr = ((SqlValueExpression)val).GetParameterName();
						QueryParameter parameter = null;
						for (int j = 0; j < parameters.Size(); j++) {
							QueryParameter curr = parameters.Get(j);
							if (curr != null && StringUtil2.S(expr, 1, curr.GetName(), 0)) {
								parameter = curr;
								break;
							}
						}
						if (parameter == null) {
							throw new Exception(ErrorFactory.c("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)val).GetParameterName() }));
						}
						int paramType = parameter.GetDataType();
						if (paramType == 1) {
							val = parameter.GetOriginalValue();
						} else {
							val = SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, dateTimeFormats, culture);
						}
					}
					finalValues.S(indexMap[i], BatchParameterHelper.H(val, this.paramOffset));
				}
				// A values source always gives exactly one row per call.
				return new ItemList<ItemList2>() { finalValues };
			}
		}
		/// <summary>
		/// A class that stores batched data for a single table and statement kind.
		/// </summary>
		internal sealed class BatchTargetInfo {
			/// <summary>
			/// The table of the parsed query.
			/// </summary>
			public readonly SqlTable sourceTable;
			/// <summary>
			/// The memory table that stores the batch values.
			/// </summary>
			public readonly SqlTable targetTable;
			/// <summary>
			/// The statement kind of this batch.
			/// </summary>
			public readonly int operationKind;

			/// <summary>
			/// The memory table interface for properties.
			/// </summary>
			private ColumnSet memoryTable;
			/// <summary>
			/// A list of results that belong to this table.
			/// </summary>
			private ItemList<BatchResult> results = new ItemList<BatchResult>();

			/// <summary>
			/// Initializes a new instance of <see cref="BatchTargetInfo"/>.
			/// </summary>
			/// <param name="p">The last parsed query target.</param>
			/// <param name="pseudoTable">The memory table used to insert and read values.</param>
			/// <param name="type">The statement kind.</param>
			public BatchTargetInfo(SqlTable p, SqlTable pseudoTable, int type) {
				// The source table is the real target of the generated statement; the memory table
				// holds the staged rows.
				sourceTable = p;
				targetTable = pseudoTable;
				operationKind = type;
			}
			/// <summary>
			/// Returns the memory table interface for properties.
			/// </summary>
			/// <param name="store">The store to use to generate the interface.</param>
			/// <returns>The memory table interface for properties.</returns>
			public ColumnSet GetOrCreateMemoryTable(BulkRowsStore store) {
				// The memory table is created on first use and then cached on this object.
				if (memoryTable == null) {
					memoryTable = store.H(targetTable, true);
				}
				return memoryTable;
			}
			/// <summary>
			/// Adds a <see cref="BatchResult"/> to this manager.
			/// </summary>
			/// <param name="row">The result to add.</param>
			public void AddResult(BatchResult row) {
				results.Add(row);
			}
			/// <summary>
			/// Returns the INSERT/UPSERT/UPDATE/DELETE query.
			/// </summary>
			/// <returns>The query.</returns>
			public string BuildSql() {
				TextBuilder2 targetNames = new TextBuilder2();
				// We need to specify the columns to insert explicitly to avoid issues such as auto increment keys failing.
				ColumnInfo[] columns = memoryTable.GetColumns();
				for (int i = 0; i < columns.Length; i++) {
					if (targetNames.t() > 0) {
						targetNames.nwd(", ");
					}
					targetNames.nwd("[").nwd(IdentifierEscaper.wu(columns[i].GetColumnName())).nwd("]");
				}
				string realTable = FormatTableName(sourceTable, '[', ']');
				// The statement reads from the memory table under its name with "#Temp" appended.
				string pseudoTableName = targetTable.GetName() + "#Temp";
				SqlTable pseudoTable = SqlTable.CreateBuilder(targetTable.GetCatalog(), targetTable.GetSchema(), pseudoTableName).Build();
				string memoryTableName = FormatTableName(pseudoTable, '[', ']');
				if (operationKind == BatchRowSource.InsertStatement) {
					TextBuilder2 query = new TextBuilder2();
					query.nwd("INSERT INTO ").nwd(realTable).nwd(" (").nwd(targetNames.ToString()).nwd(") ");
					query.nwd("SELECT ").nwd(targetNames.ToString()).nwd(" FROM ").nwd(memoryTableName);
					return query.ToString();
				}
				if (operationKind == BatchRowSource.UpdateStatement) {
					TextBuilder2 query = new TextBuilder2();
					query.nwd("UPDATE ").nwd(realTable).nwd(" (").nwd(targetNames.ToString()).nwd(") ");
					query.nwd("SELECT ").nwd(targetNames.ToString()).nwd(" FROM ").nwd(memoryTableName);
					return query.ToString();
				}
				if (operationKind == BatchRowSource.DeleteStatement) {
					TextBuilder2 query = new TextBuilder2();
					query.nwd("DELETE FROM ").nwd(realTable).nwd(" ");
					query.nwd("WHERE EXISTS SELECT ").nwd(targetNames.ToString()).nwd(" FROM ").nwd(memoryTableName);
					return query.ToString();
				}
				if (operationKind == BatchRowSource.UpsertStatement) {
					TextBuilder2 query = new TextBuilder2();
					query.nwd("UPSERT INTO ").nwd(realTable).nwd(" (").nwd(targetNames.ToString()).nwd(") ");
					query.nwd("SELECT ").nwd(targetNames.ToString()).nwd(" FROM ").nwd(memoryTableName);
					return query.ToString();
				}
				// Kinds other than the four known ones fail here.
				throw new Exception(ErrorFactory.c("Invalid query [{0}].", new object[] { realTable }));
			}
			/// <summary>
			/// Returns all the batch results.
			/// </summary>
			/// <returns>The batch results.</returns>
			public ItemList<BatchResult> GetResults() {
				return results;
			}
			/// <summary>
			/// Generates a fully qualified table identifier based on all available tokens (catalog, schema, name).
			/// </summary>
			/// <param name="table">The table.</param>
			/// <param name="headSep">The left separator.</param>
			/// <param name="tailSep">The right separator.</param>
			/// <returns>The table identifier.</returns>
			private string FormatTableName(SqlTable table, char headSep, char tailSep) {
				TextBuilder2 @string = new TextBuilder2();
				string catalog = table.GetCatalog();
				if (!StringUtil2.Tk(catalog)) {
					// Only parts that are not empty are written, separated by dots; for example a
					// table with schema and name only gives [schema].[name].
					@string.nwd(headSep).nwd(IdentifierEscaper.wu(catalog)).nwd(tailSep);
				}
				string schema = table.GetSchema();
				if (!StringUtil2.Tk(schema)) {
					if (@string.t() != 0) {
						@string.nwd('.');
					}
					@string.nwd(headSep).nwd(IdentifierEscaper.wu(schema)).nwd(tailSep);
				}
				string name = table.GetName();
				if (!StringUtil2.Tk(name)) {
					if (@string.t() != 0) {
						@string.nwd('.');
					}
					@string.nwd(headSep).nwd(IdentifierEscaper.wu(name)).nwd(tailSep);
				}
				return @string.ToString();
			}
		}
	}
}
