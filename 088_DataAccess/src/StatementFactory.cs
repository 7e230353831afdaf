/*
 * Runs CACHE statements: it checks them, turns their options into a ConnectionSettings, then
 * handles transaction control, a table rename, query caching or deleted-row retrieval, and most
 * paths return a one-row status result. ServerSideFunctionResolver treats a formula column as
 * server-side unless its name matches a JSON function name. ColumnNameNormalizer rewrites general
 * column names into stored unique names. In CacheStatementExecutor, SetParser clears CacheOptions,
 * ResolveTable loads them, and BeforePrepare, RefreshTable and ExecuteResult all read them, so
 * ResolveTable must run first. Named transactions are shared by every executor through the static
 * OpenTransactions map, and each access to it locks on the map.
 */
using System;
using System.IO;
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
	/// <summary>
	/// Lookup and Register do not use their arguments; only IsServerSideFunction depends on its
	/// input.
	/// </summary>
	internal sealed class ServerSideFunctionResolver : IFunctionResolver {

		public IFunction ResolveFunction(SqlFormulaColumn column) {
			return null;
		}

		public IFunction Lookup(string name, int option, string file) {
			return null;
		}

		public void Register(IFunction function) {
			return;
		}

		/// <summary>
		/// Compares the column name, ignoring case, with each entry of
		/// CacheQueryStatement.JsonFunctionNames. The first match returns false. Any other name
		/// returns true, and so does every name when the array is empty. The table argument plays
		/// no part in the decision.
		/// </summary>
		public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn column) {
			for(int i=0; i< CacheQueryStatement.JsonFunctionNames.Length; i++) {
				if(StringUtil.EqualsIgnoreCase(column.GetColumnName(), CacheQueryStatement.JsonFunctionNames[i])) {
					return false;
				}
			}
			return true;
		}
	}

	internal partial class ColumnNameNormalizer : SqlModifier {
		private bool stripVowels;
		private int maxLength;
		/// <summary>
		/// Maps a normalized "fullTableName[column]" key to the name produced for it. Repeat
		/// references to the same column therefore get the same new name. The whole map is also
		/// passed to MakeUniqueName each time a new name is built.
		/// </summary>
		private KeyValueMap<string, string> normalizedNames;

		public ColumnNameNormalizer() {
			this.normalizedNames = new KeyValueMap<string, string>();
		}

		/// <summary>
		/// Read only when a new name is built. Names already in normalizedNames keep their length
		/// after a later call. Until it is set, the value is 0.
		/// </summary>
		public void SetMaxLength(int i) {
			this.maxLength = i;
		}

		/// <summary>
		/// Like maxLength, this only affects names built after the call. Until it is set, the value
		/// is false.
		/// </summary>
		public void SetStripVowels(bool i) {
			this.stripVowels = i;
		}

		/// <summary>
		/// Renames general columns, recurses into subquery columns and passes every other column
		/// kind to the base visitor unchanged.
		/// </summary>
		protected override SqlColumn Visit(SqlColumn column) {
			if(column is SqlGeneralColumn) {
				SqlTable table = column.GetTable();
				// A column with no table qualifier passes a null name here, so every unqualified
				// column is keyed under whatever table the statement resolves for null.
				SqlTable resolvedTable = this._statement.GetResolvedTable((table == null) ? null : table.GetName());
				String columnName = column.GetColumnName();
				// Example: resolved full name "dbo.Orders" and column "Id" give the key
				// NormalizeName("dbo.Orders[Id]"). Two different tables with the same column name
				// get separate keys.
				String key = StringUtil.NormalizeName(resolvedTable.GetFullName() + "[" + columnName + "]");
				String normalName;
				if(this.normalizedNames.ContainsKey(key)) {
					normalName = this.normalizedNames.Get(key);
				} else {
					normalName = ColumnNameNormalizer.MakeUniqueName(this.normalizedNames, resolvedTable, columnName, this.maxLength, this.stripVowels);
					this.normalizedNames.Put(key, normalName);
				}
				SqlGeneralColumn result;
				// Only a column found in the statement's own column list keeps its alias. The same
				// column met elsewhere in the statement is rebuilt without one. In both cases the
				// column's original table reference is kept, not the resolved table.
				if(this._statement.GetColumns().IndexOf(column) > -1) {
					result = new SqlGeneralColumn(column.GetTable(), normalName, column.GetAlias(), column.GetValueExpr());
				} else {
					result = new SqlGeneralColumn(column.GetTable(), normalName, column.GetValueExpr());
				}
				return result;
			} else {
				if(column is SqlSubQueryColumn) {
					// The inner query is cloned before it is modified, so the original subquery
					// expression is not changed. The same normalizer instance visits the clone, so
					// outer and inner references to one table and column share one stored name.
					SqlQueryStatement query = (SqlQueryStatement) (((SqlSubQueryExpression) column.GetExpr())).GetQuery().Clone();
					// When Modify reports no change, the original column object is returned and
					// the clone is dropped.
					if(this.Modify(new SqlParser(query))) {
						return new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
					} else {
						return column;
					}
				} else {
					return base.Visit(column);
				}
			}
		}




	}

	internal class CacheStatementExecutor : QueryExecutor {
		/// <summary>
		/// Null after SetParser until LoadCacheOptions fills it. BeforePrepare, ExecuteSource,
		/// CacheQuery, CreateTempTable and Close all dereference it.
		/// </summary>
		public ConnectionSettings CacheOptions;
		/// <summary>
		/// Set either from outside through SetDataAccess or by RefreshTable from a named open
		/// transaction. When it is set, GetRowMapper and GetDataAccess use it ahead of rowMapper.
		/// </summary>
		private IDataAccess dataAccess;
		/// <summary>
		/// When non-null, ExecuteSource and Cancel use it directly instead of building or
		/// cancelling a separate executor.
		/// </summary>
		private IDataAccess statementAccess;
		/// <summary>
		/// A private session that RefreshTable creates only when no dataAccess is present. Close
		/// disconnects it and then clears it.
		/// </summary>
		private IRowMapper rowMapper;
		private ITransformEvents transformEvents;
		private SqlCollection<SqlColumnDefinition> columnDefinitions;
		/// <summary>
		/// Turns on the write-back read in ExecuteSource, the row-number key path in CacheQuery and
		/// the change flag passed to TrackingResultSet.
		/// </summary>
		private bool changeDataCapture;
		/// <summary>
		/// Set by PrepareStatement. When false, ExecuteResult drops the temp table it created after
		/// each run. When true, the table is kept until Close.
		/// </summary>
		private bool prepared;

		/// <summary>
		/// The no-argument constructor turns on the permission check in BeforePrepare.
		/// </summary>
		public CacheStatementExecutor() : this(true) {
		}

		/// <summary>
		/// Column lists of the queried table, keyed by normalized full name. Each table is fetched
		/// at most once per executor, and the lists feed both the schema override and the final
		/// ColumnFilterResultSet.
		/// </summary>
		private KeyValueMap<string, ColumnInfoCollection> tableColumns = new KeyValueMap<string, ColumnInfoCollection>();

		public CacheStatementExecutor(bool requirePermission) {
			this.RequirePermission = requirePermission;
		}

		public void SetDataAccess(IDataAccess dataContext) {
			this.dataAccess = dataContext;
		}

		public void SetTransformEvents(ITransformEvents events) {
			this.transformEvents = events;
		}

		public void SetColumnDefinitions(SqlCollection<SqlColumnDefinition> cols) {
			this.columnDefinitions = cols;
		}

		public override void SetParser(SqlParser parser) {
			base.SetParser(parser);
			// Clearing the options makes the next ResolveTable parse them again from the new
			// parser's CACHE options.
			this.CacheOptions = null;
		}

		public override void ResolveTable() {
			base.ResolveTable();
			this.LoadCacheOptions();
		}

		/// <summary>
		/// Disconnects only a session created by this executor through RefreshTable. A dataAccess
		/// supplied from outside, or one taken from a transaction, is left open.
		/// </summary>
		public override void Close() {
			if(this.rowMapper is IDataAccess) {
				((IDataAccess) (this.rowMapper)).Disconnect();
			}
			this.rowMapper = null;
			if(this.prepared) {
				// A prepared executor skips the drop in ExecuteResult, so the temp table named in
				// CacheOptions is dropped here instead.
				this.DropTempTable(CacheOptions.TempTableName);
			}
			base.Close();
		}

		public override IDataStatement PrepareStatement() {
			this.prepared = true;
			return base.PrepareStatement();
		}

		protected internal override void BeforePrepare() {
			base.BeforePrepare();
			// The permission check runs only when RequirePermission was set to true through the
			// constructor.
			if (this.RequirePermission && !base.Connection.HasPermission(OperationNames.SysConnectionPropsFlag)) {
				throw ErrorFactory.Create("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CACHE" });
			}
			if (base.Parser == null) {
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new Object[] {"<NULL>"});
			}
			if (base.Parser.GetCache() == null) {
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[] { base.Parser.GetOriginal() });
			}
			SqlCacheStatement cache = base.Parser.GetCache();
			SqlStatement statement = cache.GetCacheStatement();
			if (statement == null) {
				// A CACHE statement without an inner statement is valid only as a rename or a
				// transaction command.
				if (!cache.IsRenameStatement() && !cache.IsTransactionStatement()) {
					throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[] { base.Parser.GetOriginal() });
				}
			} else if (statement is SqlGetDeletedStatement || statement is SqlQueryStatement) {
				// Batch size must be at least 1. A transaction size of -1 is still accepted, while
				// -2 or lower is rejected. That second check applies only when the statement owns
				// its transaction, which means it has no transaction id.
				if (this.CacheOptions.BatchSize < 1) {
					throw new System.Exception(ErrorFactory.Format("Invalid batch size: [{0}]", new object[] { this.CacheOptions.BatchSize }));
				}
				if (this.CacheOptions.OwnTransaction && this.CacheOptions.TransactionSize < -1) {
					throw new Exception(ErrorFactory.Format("Invalid transaction size: [{0}]", new object[] { this.CacheOptions.TransactionSize }));
				}
			} else if(!(cache.GetCacheStatement() is SqlPassThroughStatement)){
				throw ErrorFactory.Create("ExecutionException", "Unsupported cache query: {0}", new object[] {CreateBuilder().Build(statement)});
			}
		}

		/// <summary>
		/// Chooses the session the run will use. Transaction commands need none, because they work
		/// on sessions stored in OpenTransactions.
		/// </summary>
		protected internal override void RefreshTable() {
			SqlCacheStatement cache = base.Parser.GetCache();
			String transactionId = cache.GetTransactionId();
			if (!cache.IsTransactionStatement()) {
				if (StringUtil.IsNullOrEmpty(transactionId)) {
					// Creates the private session only once, and only when nothing else has been
					// supplied. The session must implement IRowMapper for the cast to succeed.
					if (dataAccess == null && this.rowMapper == null) {
						IDataAccess session = base.Connection.CreateSession(true);
						this.rowMapper = (IRowMapper) session;
						session.Connect();
					}
				} else {
					// A statement that names a transaction runs inside that transaction's session,
					// which replaces any dataAccess set earlier.
					this.dataAccess = this.FindTransaction(transactionId);
					if (this.dataAccess == null) {
						throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
					}
				}
			}
		}

		protected internal override IResultSet ExecuteResult() {
			// QualifyTables changes the cache statement in place, so every branch below sees table
			// names qualified with the cache catalog and schema.
			SqlCacheStatement cache = this.QualifyTables(base.Parser.GetCache());
			SqlStatement statement = cache.GetCacheStatement();
			String transactionId = cache.GetTransactionId();
			// Runs before dispatch for every kind of statement. It returns null when a temp table
			// name is already set, so the finally block drops only a table created by this call.
			String tempTable = this.CreateTempTable();
			TraceLog.Trace("Execute Cache", new Object[] {base.Parser.GetOriginal()});
			try {
				// The checks run in this order: open, commit, rollback, rename, query or
				// pass-through, then get-deleted. The first one that matches handles the
				// statement.
				if (cache.IsOpenTransaction()) {
					return this.OpenTransaction(transactionId);
				} else {
					if (cache.IsCommitTransaction()) {
						return this.CommitTransaction(transactionId);
					} else {
						if (cache.IsRollbackTransaction()) {
							return this.RollbackTransaction(transactionId);
						} else {
							if (cache.IsRenameStatement()) {
								return this.RenameTable(cache.GetTable(), cache.GetNewTableName());
							} else if (statement is SqlQueryStatement || cache.GetCacheStatement() is SqlPassThroughStatement) {
								return this.CacheQuery();
							} else if (statement is SqlGetDeletedStatement) {
								return this.GetDeletedRows();
							} else {
								throw ErrorFactory.Create("CacheStatement", "Unsupported cache query: {0}", new object[] {CreateBuilder().Build(cache.GetCacheStatement())});
							}
						}
					}
				}
			} finally {
				if (!this.prepared) {
					this.DropTempTable(tempTable);
				}
			}
		}

		/// <summary>
		/// A CACHE statement logs a rows-inserted-or-updated count. Offline query logging happens
		/// only for statements that are not CACHE. The executed event receives the set returned by
		/// the base wrapper.
		/// </summary>
		protected internal override IResultSet WrapResultSet(IResultSet resultSet) {
			long rowsAffected = resultSet.GetRowsAffected();
			if (base.Parser.GetCache() != null) {
				base.Connection.LogEvent(1, LogEntry2.SqlCache, MessageCatalog.Format("Cache: {0} rows inserted or updated.", new object[] {rowsAffected}), new Object[0]);
			} else if (base.Connection.IsOffline()) {
				ProviderHelpers.LogExecutedQuery((IConnectionHost) base.Connection, base.Parser, this.Timeout, rowsAffected, base.StartTicks);
			}
			resultSet = base.WrapResultSet(resultSet);
			base.Connection.GetEventHub().OnExecuted(ResolveTableForParser(), base.Parser, resultSet);
			return resultSet;
		}

		public override void Cancel() {
			if (this.Logger != null) {
				this.Logger.Log(4, (ILogModule) LogEntry2.ExecOrigin.WithChannel(base.Connection.GetLogChannel()), "Cancel SQL: '{0}'.", new object[] {base.Parser.GetOriginal()});
			}
			// With a direct statementAccess, only the current statement is cancelled. If no
			// statement has been created yet, the call does nothing.
			if (this.statementAccess == null) {
				base.Cancel();
			} else {
				if(base.Statement != null) {
					this.Cancelled = true;
					this.statementAccess.CancelQuery(base.Statement);
				}
			}
		}

		/// <summary>
		/// Runs only while CacheOptions is null, so the options are built once per parser.
		/// </summary>
		private void LoadCacheOptions() {
			if (this.CacheOptions == null && base.Connection != null ) {
				CacheSettings settings = null;
				try {
					// A parse error is thrown again as a plain Exception that carries only the
					// message text.
					settings = CacheSettings.Parse(base.Connection.GetDateFormat(), ToOptionMap(base.Parser.GetCache().GetOptions()), null);
				} catch (System.Exception ex) {
					throw new System.Exception(StringUtil.GetMessage(ex));
				}
				if (StringUtil.IsNullOrEmpty(settings.TempTablePrefix)) {
					settings.TempTablePrefix = "evdefen_c_temp";
				}
				SqlCacheStatement cache = base.Parser.GetCache();
				cache = (cache == null) ? new SqlCacheStatement(null) : cache;
				SqlStatement statement = cache.GetCacheStatement();
				this.CacheOptions = new ConnectionSettings();
				// Mode is 1 for schema-only, 3 for query or pass-through, 4 for get-deleted, and 0
				// otherwise. CacheQuery later checks Mode <= 1.
				if (cache.IsSchemaOnly()) {
					this.CacheOptions.Mode = 1;
				} else {
					if (statement is SqlQueryStatement || statement is SqlPassThroughStatement) {
						this.CacheOptions.Mode = 3;
					} else {
						if (statement is SqlGetDeletedStatement) {
							this.CacheOptions.Mode = 4;
						} else {
							this.CacheOptions.Mode = 0;
						}
					}
				}
				// SchemaFlags starts at 58 or 0, and bit 1 is then ORed in for drop-existing.
				// Example: alter schema without KEEP SCHEMA, plus drop existing, gives 58 | 1 =
				// 59.
				if (!cache.IsKeepSchema() && settings.AlterSchema) {
					this.CacheOptions.SchemaFlags = 58;
				} else {
					this.CacheOptions.SchemaFlags = 0;
				}
				if (cache.IsDropExisting() || settings.DropExisting) {
					this.CacheOptions.SchemaFlags = (this.CacheOptions.SchemaFlags | 1);
				}
				// Data bits are truncate 1, keep data 2, append only 4 and skip updates 8.
				// Example: truncate plus append only gives 1 | 4 = 5.
				this.CacheOptions.DataFlags = 0;
				if (cache.IsTruncate() || settings.Truncate) {
					this.CacheOptions.DataFlags = (this.CacheOptions.DataFlags | 1);
				}
				if (settings.KeepData) {
					this.CacheOptions.DataFlags = (this.CacheOptions.DataFlags | 2);
				}
				if (settings.AppendOnly) {
					this.CacheOptions.DataFlags = (this.CacheOptions.DataFlags | 4);
				}
				if (settings.SkipUpdates) {
					this.CacheOptions.DataFlags = (this.CacheOptions.DataFlags | 8);
				}
				// When both merge settings are on, MergeAll wins and gives 1.
				if (settings.MergeAll) {
					this.CacheOptions.MergeMode = 1;
				} else {
					if (settings.MergeIncremental) {
						this.CacheOptions.MergeMode = 2;
					} else {
						this.CacheOptions.MergeMode = 0;
					}
				}
				this.CacheOptions.SyncAll = false;
				this.CacheOptions.BatchSize = settings.BatchSize;
				this.CacheOptions.TransactionSize = settings.TransactionSize;
				this.CacheOptions.Timeout = settings.Timeout;
				this.CacheOptions.TempTableName = null;
				this.CacheOptions.TruncateNames = !settings.PreserveNames;
				this.CacheOptions.MaxNameLength = settings.MaxNameLength;
				// True only when the statement carries no transaction id. BeforePrepare uses this
				// flag to decide whether to check the transaction size.
				this.CacheOptions.OwnTransaction = StringUtil.IsNullOrEmpty(cache.GetTransactionId());
				// Ignoring errors sets StopOnError to 0. Otherwise it is 1.
				this.CacheOptions.StopOnError = settings.IgnoreErrors ? 0 : 1;
				this.CacheOptions.DefaultLength = settings.DefaultLength;
				this.CacheOptions.DefaultScale = settings.DefaultScale;
				this.CacheOptions.UseBulkCopy = settings.UseBulkCopy;
				this.CacheOptions.IsCache = true;
				this.CacheOptions.TempTablePrefix = settings.TempTablePrefix;
				this.CacheOptions.AddColumns = settings.AddColumns;
				this.CacheOptions.UseIndexes = settings.UseIndexes;
				this.CacheOptions.AutoCreate = settings.AutoCreate;
				this.CacheOptions.LowerCaseNames = settings.LowerCaseNames;
				this.CacheOptions.ReplicateOption = settings.ReplicateOption;
				this.CacheOptions.IncrementalCheck = settings.IncrementalCheck;
				this.CacheOptions.ContinueOnError = settings.ContinueOnError;
				try {
					// Three states: an empty setting gives 0, a setting that parses as true gives
					// 1, and anything else gives 2. An exception from either parse is swallowed,
					// leaving that mode and any after it at their defaults.
					this.CacheOptions.KeepNullsMode = StringUtil.IsNullOrEmpty(settings.KeepNulls) ? 0 : (StringUtil.ParseBool(settings.KeepNulls, false) ? 1 : 2);
					this.CacheOptions.UpdateExistingMode = StringUtil.IsNullOrEmpty(settings.UpdateExisting) ? 0 : (StringUtil.ParseBool(settings.UpdateExisting, false) ? 1 : 2);
				} catch (System.Exception) {
				}
			}
		}

		/// <summary>
		/// Replaces each requested name in place with the alias of the first metadata column whose
		/// name matches it, ignoring case. Names with no match stay as they are. Example: names
		/// ["id"] and a column "ID" with alias "OrderId" give ["OrderId"]. The caller's array is
		/// changed and then returned.
		/// </summary>
		private static String[] MapColumnAliases(ColumnInfo[] cols, String[] names) {
			if (names == null) {
				return null;
			} else {
				for (int i = 0; i < names.Length; i ++) {
					int index = 0;
					while(!StringUtil.EqualsIgnoreCase(names[i], cols[index].GetColumnName())) {
						index ++;
						if(index >= cols.Length) {
							break;
						}
					}
					if(index < cols.Length) {
						names[i] = cols[index].GetColumnAlias();
					}
				}
				return names;
			}
		}

		/// <summary>
		/// Runs an IdentifierTruncator over the cache statement through a temporary parser. It
		/// fills in the connection's cache catalog and schema as defaults, and returns the same,
		/// now changed, instance.
		/// </summary>
		private SqlCacheStatement QualifyTables(SqlCacheStatement cache) {
			IdentifierTruncator truncator = new IdentifierTruncator();
			truncator.SetDefaultCatalog(base.Connection.GetCacheCatalog());
			truncator.SetDefaultSchema(base.Connection.GetCacheSchema());
			truncator.SetNameFlags(7);
			SqlParser parser = new SqlParser(null, cache, StatementType.CACHE);
			truncator.Modify(parser);
			return cache;
		}

		private IResultSet OpenTransaction(String transactionId) {
			if (StringUtil.IsNullOrEmpty(transactionId)) {
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.", new Object[0]);
			} else {
				// The check and the insert share one lock, so two executors cannot register the
				// same id. The session is connected and its transaction begun before it is stored.
				lock(OpenTransactions) {
					// Ids are normalized before each lookup. Commit and rollback must pass an id
					// that normalizes to the same key.
					String key = StringUtil.NormalizeKey(transactionId);
					if (OpenTransactions.ContainsKey(key)) {
						throw ErrorFactory.Create("ExecutionException", "Transaction [{0}] is already open.", new object[] {transactionId});
					}
					IDataAccess session = base.Connection.CreateSession(true);
					session.Connect();
					session.BeginTransaction();
					OpenTransactions.Put(key, session);
				}
				if (this.Logger != null) {
					this.Logger.Log(3, (ILogModule) LogEntry2.SqlTransaction.WithChannel(base.Connection.GetLogChannel()), "The transaction '{0}' is opened.", new Object[] {transactionId});
				}
				// Transaction commands return an empty result built with page size 0.
				return new ResultSetBuilder(base.Connection, null).SetPageSize((int) 0).GetResultSet();
			}
		}

		private IResultSet CommitTransaction(String transactionId) {
			if (StringUtil.IsNullOrEmpty(transactionId)) {
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.", new Object[0]);
			} else {
				lock(OpenTransactions) {
					IDataAccess session;
					String key = StringUtil.NormalizeKey(transactionId);
					if (OpenTransactions.ContainsKey(key)) {
						session = OpenTransactions.Get(key);
					} else {
						throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[] {transactionId});
					}
					// The entry is removed only after commit and disconnect succeed. If either
					// throws, the session stays registered under its id.
					session.CommitTransaction();
					session.Disconnect();
					OpenTransactions.Remove(key);
				}
				if(this.Logger != null) {
					this.Logger.Log(3, (ILogModule) LogEntry2.SqlTransaction.WithChannel(base.Connection.GetLogChannel()), "The transaction '{0}' is committed.", new Object[] {transactionId});
				}
				return new ResultSetBuilder(base.Connection, null).SetPageSize((int) 0).GetResultSet();
			}
		}

		private IResultSet RollbackTransaction(String transactionId) {
			if (StringUtil.IsNullOrEmpty(transactionId)) {
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.", new Object[0]);
			} else {
				lock(OpenTransactions) {
					IDataAccess session;
					String key = StringUtil.NormalizeKey(transactionId);
					if (OpenTransactions.ContainsKey(key)) {
						session = OpenTransactions.Get(key);
					} else {
						throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[] {transactionId});
					}
					// Works like commit: the session stays registered if rollback or disconnect
					// throws.
					session.RollbackTransaction();
					session.Disconnect();
					OpenTransactions.Remove(key);
				}
				if (this.Logger != null) {
					this.Logger.Log(3, (ILogModule) LogEntry2.SqlTransaction.WithChannel(base.Connection.GetLogChannel()), "The transaction '{0}' is rollbacked.", new Object[] {transactionId});
				}
				return new ResultSetBuilder(base.Connection, null).SetPageSize((int) 0).GetResultSet();
			}
		}

		private IResultSet RenameTable(SqlTable table, String newName) {
			if (table == null || StringUtil.IsNullOrEmpty(table.GetName()) || StringUtil.IsNullOrEmpty(newName)) {
				throw new Exception("Cannot rename table without original name and new name");
			} else {
				// Builds an ALTER TABLE rename through SqlBuilder, then parses the built text
				// again, so the executed query comes from the built SQL.
				AlterTableAction action = new ReNameTableAction(new SqlTable(newName));
				SqlAlterTableStatement alter = new SqlAlterTableStatement(null);
				alter.SetAlterTableAction(action);
				alter.SetTable(table);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(alter);
				SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1, null, null);
				if(this.Logger != null) {
					this.Logger.Log(4, (ILogModule) LogEntry2.ExecOrigin.WithChannel(base.Connection.GetLogChannel()), "Executing SQL: '{0}'.", new Object[] {query.GetQuery().GetOriginal()});
				}
				try {
					// The statement is stored on the base class before it runs. Failures are
					// logged and then thrown again unchanged.
					base.Statement = this.GetDataAccess().CreateStatement(query);
					IResultSet result = this.GetDataAccess().ExecuteQuery(base.Statement, new QueryParameterCollection(), 0);
					if(this.Logger != null) {
						this.Logger.Log(3, (ILogModule) LogEntry2.ExecOrigin.WithChannel(base.Connection.GetLogChannel()), "Executed SQL: '{0}'.", new Object[] {query.GetQuery().GetOriginal()});
					}
					return result;
				} catch (System.Exception ex) {
					if(this.Logger != null) {
						this.Logger.Log(1, (ILogModule) LogEntry2.SqlTransaction.WithChannel(base.Connection.GetLogChannel()), "Error: " + StringUtil.GetMessage(ex), new Object[0]);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Runs the source SQL in one of two ways. Without statementAccess, it builds a separate
		/// executor on the same connection. A pass-through executor gets the raw, unparsed text,
		/// and any other SQL goes through StatementFactory.LocateRow with cache mode 1. With
		/// statementAccess, a statement is created on it directly.
		/// </summary>
		private IResultSet ExecuteSource(String sql, QueryParameterCollection parameters, int timeout, bool passThrough) {
			if (this.statementAccess == null) {
				QueryExecutor executor;
				if (passThrough) {
					executor = new PassThroughQueryHandler();
					executor.Attach(base.Connection);
					executor.SetParser(new SqlParser(sql, null, StatementType.UNPARSED));
					executor.SetMaxRows((int) 1);
					executor.ResolveTable();
				} else {
					executor = new StatementFactory().LocateRow(base.Connection, (int) 1, sql);
					if (executor is QueryExecutionBase) {
						((QueryExecutionBase) (executor)).SetCacheMode((int) 1);
					}
				}
				// Both values are passed on: the timeout from the options through SetTimeoutValue,
				// and the per-call timeout through SetTimeout.
				executor.SetTimeoutValue(this.CacheOptions.Timeout);
				executor.SetTimeout(timeout);
				return executor.Execute(parameters);
			} else {
				if (passThrough) {
					base.Statement = this.statementAccess.CreateStatement(new SQLQuery(new SqlParser(sql, null, StatementType.UNPARSED), 1));
				} else {
					base.Statement = this.statementAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
				}
				base.Statement.SetTimeout(this.CacheOptions.Timeout);
				// In change-data-capture mode against RealDbDataAccess, rows are read through its
				// write-back info, which uses the sync column settings.
				if (this.changeDataCapture && this.statementAccess is RealDbDataAccess) {
					return ((RealDbDataAccess) (this.statementAccess)).GetWriteBackInfo(this.CacheOptions.SyncColumns, this.CacheOptions.ModifiedColumn, this.CacheOptions.IgnoreCase).ExecuteReader(base.Statement, parameters);
				} else {
					return this.statementAccess.ExecuteQuery(base.Statement, parameters, timeout);
				}
			}
		}

		/// <summary>
		/// Runs the source query and wraps its result set in stages. It then hands the outermost
		/// set to the row mapper for the cache table and returns a status row. Each wrapper
		/// encloses the previous one, so wrappers added later see rows already changed by earlier
		/// ones.
		/// </summary>
		private IResultSet CacheQuery() {
			long startTicks = Clock.GetTicks();
			IRowMapper mapper = this.GetRowMapper();
			SqlCacheStatement cache = base.Parser.GetCache();
			String sql;
			int timeout = Timeout;
			ColumnInfoCollection schema = null;
			bool passThrough = false;
			bool hasSchemaFlag = this.CacheOptions.HasFlag(1);
			SqlStatement statement = cache.GetCacheStatement();
			bool multiTable = true;
			SqlTable table = statement.GetTable();
			String tableKey = (table == null) ? null : StringUtil.NormalizeName(table.GetFullName());
			if (statement is SqlQueryStatement) {
				// Schema-only caching is the only way a query statement ends up with Mode 1, so
				// such runs use a timeout of 2.
				if (this.CacheOptions.Mode <= 1) {
					timeout = 2;
				}
				// Only a plain SELECT over exactly one table that is not SELECT INTO counts as
				// single-table. The table's schema is used as an override only in that case.
				if (statement is SqlSelectStatement && ((SqlSelectStatement) (statement)).GetTables().Size() == 1 && !(statement is SqlSelectIntoStatement)) {
					multiTable = false;
				}
				// Column lists come from the connection, or from statementAccess when it is
				// present, and are stored for later runs of this executor.
				if (tableKey != null && !this.tableColumns.ContainsKey(tableKey)) {
					if (this.statementAccess == null) {
						this.tableColumns.Put(tableKey, new ColumnInfoCollection(base.Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					} else {
						this.tableColumns.Put(tableKey, new ColumnInfoCollection(this.statementAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null)));
					}
				}
				if (hasSchemaFlag && !multiTable && tableKey != null) {
					schema = (ColumnInfoCollection) this.tableColumns.Get(tableKey);
				}
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetBuildOptions(base.Connection.GetRebuildOptions());
				builder.SetStatement(statement);
				sql = builder.Build();
			} else {
				// Pass-through text is sent as it is. No schema override is taken from
				// tableColumns in this case.
				sql = ((SqlPassThroughStatement) (statement)).GetSqlText();
				passThrough = true;
			}
			IResultSet resultSet = this.ExecuteSource(sql, this.Parameters, timeout, passThrough);
			long fetchedTicks = Clock.GetTicks();
			if (this.Logger != null) {
				this.Logger.Log(2, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Retrieving the live ResultSet is finished. Elapsed time: {0}ms", new Object[] {fetchedTicks - startTicks});
			}
			// The innermost wrapper. It wraps the raw result before any schema override or
			// transform.
			resultSet = new NonFiniteToNullResultSet(resultSet);
			// The schema override is added when there is a schema flag, a default length or scale,
			// or any column definitions.
			if (hasSchemaFlag || this.CacheOptions.DefaultLength > 0 || this.CacheOptions.DefaultScale > 0 || (this.columnDefinitions != null && this.columnDefinitions.Size() > 0)) {
				ColumnInfoCollection overrideSchema = schema;
				// When a key must be generated because none exists, the table schema is dropped
				// from the override. The defaults and column definitions still apply.
				if (this.CacheOptions.GenerateKey && this.CacheOptions.MissingKey) {
					overrideSchema = null;
				}
				resultSet = new SchemaOverrideResultSet(resultSet, overrideSchema, this.columnDefinitions, this.CacheOptions, multiTable);
			}
			ITransformEvents events = this.CreateTransformEvents(mapper);
			if (events != null) {
				SqlParser parser = new SqlParser(sql, statement, StatementType.SELECT);
				resultSet = new TransformedResultSet(events, parser, resultSet);
				// After the transforms, requested column names are remapped to the aliases in the
				// transformed metadata, so ColumnFilterResultSet and the mapper see names that
				// match.
				this.CacheOptions.ColumnNames = CacheStatementExecutor.MapColumnAliases(resultSet.GetMetadata(), this.CacheOptions.ColumnNames);
			}
			if (this.CacheOptions.Replicate) {
				// In change-data-capture mode, only a generated row-number key is added. The log
				// states that soft delete is always used whatever ReplicateOption says.
				if (this.changeDataCapture) {
					if (this.CacheOptions.GenerateKey && this.CacheOptions.MissingKey) {
						resultSet = new RowNumberResultSet(resultSet, this.CacheOptions.KeyColumnName);
					}
					if (this.Logger != null) {
						this.Logger.Log(2, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to", new Object[0]);
					}
				} else if (this.CacheOptions.SyncColumns) {
					resultSet = new SyncColumnsResultSet(resultSet, this.CacheOptions.ModifiedColumn, this.CacheOptions.DeletedColumn, this.CacheOptions.SyncAll, false, this.CacheOptions.IgnoreCase);
					((SyncColumnsResultSet) (resultSet)).SetVersionValue(this.CacheOptions.VersionValue);
				} else {
					resultSet = new SyncDeletedColumnResultSet(resultSet);
				}
			} else if (this.CacheOptions.SyncColumns) {
				// Without Replicate, sync columns are wrapped with the fifth argument true. The
				// Replicate path above passes false.
				resultSet = new SyncColumnsResultSet(resultSet, this.CacheOptions.ModifiedColumn, this.CacheOptions.DeletedColumn, this.CacheOptions.SyncAll, true, this.CacheOptions.IgnoreCase);
			} else if (StringUtil.EqualsIgnoreCase(this.CacheOptions.ReplicateOption, "SoftDelete")) {
				resultSet = new SyncDeletedColumnResultSet(resultSet);
			}
			long transformedTicks = Clock.GetTicks();
			if (this.Logger != null) {
				this.Logger.Log(2, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Transforming ResultSet is finished. Elapsed time: {0}ms", new Object[] {transformedTicks - fetchedTicks});
			}
			// Filters only when column metadata for this table is stored. That can be the case for
			// pass-through text too, if an earlier run stored it.
			if (tableKey != null && this.tableColumns.Get(tableKey) != null) {
				resultSet = new ColumnFilterResultSet(resultSet, ((ColumnInfoCollection) this.tableColumns.Get(tableKey)), this.CacheOptions.ColumnNames, this.Logger);
			}
			try {
				// A positive connectionIndex adds a limiting wrapper, placed just inside the
				// tracking wrapper.
				if (base.Connection.connectionIndex > 0) {
					resultSet = new TrialLimitResultSet(resultSet, base.Connection.connectionIndex);
				}
				resultSet = new TrackingResultSet(resultSet, this.CacheOptions, this.changeDataCapture);
				// TrackingResultSet is outermost, so after mapping it holds the max value and
				// cached key, which fill the first and third status columns.
				return CacheStatementExecutor.CreateStatusResult(mapper.MapRow(resultSet, cache.GetTable(), this.CacheOptions), base.Connection, ((TrackingResultSet) (resultSet)).GetMaxValue(), ((TrackingResultSet) (resultSet)).GetCachedKey());
			} catch (System.Exception ex) {
				if (this.Logger != null) {
					this.Logger.Log(0, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Cache failed: " + StringUtil.GetMessage(ex), new Object[0]);
				}
				throw;
			} finally {
				// A failure while closing is swallowed, so it cannot replace the mapping result or
				// the exception already being thrown.
				try {
					if (resultSet != null) {
						resultSet.Close();
					}
				} catch (System.Exception) {
				}
				long endTicks = Clock.GetTicks();
				if (this.Logger != null) {
					this.Logger.Log(2, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Caching is finished. Elapsed time: {0}ms", new object[] {endTicks - startTicks});
				}
			}
		}

		/// <summary>
		/// Reads the column list of the cache destination table. Any exception or an empty list is
		/// treated as a missing table, and the method returns a status built from a new
		/// ColumnDataResult without running the query.
		/// </summary>
		public IResultSet GetDeletedRows() {
			SqlCacheStatement cache = base.Parser.GetCache();
			ColumnInfo[] columns;
			try {
				SqlTable table = cache.GetTable();
				columns = this.GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			} catch (System.Exception) {
				columns = null;
			}
			if (columns == null || columns.Length == 0) {
				if(this.Logger != null) {
					this.Logger.Log(2, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Skipping GetDeleted: The Destination table does not exist.", new Object[0]);
				}
				return CacheStatementExecutor.CreateStatusResult(new ColumnDataResult(), base.Connection, null, null);
			} else {
				IRowMapper mapper = this.GetRowMapper();
				SqlGetDeletedStatement deleted = (SqlGetDeletedStatement) cache.GetCacheStatement();
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetBuildOptions(base.Connection.GetRebuildOptions());
				builder.SetStatement(deleted);
				String sql = builder.Build();
				// Unlike CacheQuery, the result gets no schema, transform or sync wrappers, only
				// tracking, before mapping.
				IResultSet resultSet = this.ExecuteSource(sql, this.Parameters, Timeout, false);
				try {
					resultSet = new TrackingResultSet(resultSet, this.CacheOptions, this.changeDataCapture);
					return CacheStatementExecutor.CreateStatusResult(mapper.MapRow(resultSet, cache.GetTable(), this.CacheOptions), base.Connection, ((TrackingResultSet) (resultSet)).GetMaxValue(), ((TrackingResultSet) (resultSet)).GetCachedKey());
				} catch (System.Exception ex) {
					if(this.Logger != null) {
						this.Logger.Log(0, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), "Delete from Cache failed: " + StringUtil.GetMessage(ex), new Object[0]);
					}
					throw;
				} finally {
					try {
						if (resultSet != null) {
							resultSet.Close();
						}
					} catch (System.Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Creates and registers a temp name only when none is set, stores it in CacheOptions and
		/// returns it. Otherwise it returns null, so the caller never drops a name it did not
		/// create.
		/// </summary>
		private String CreateTempTable() {
			if (StringUtil.IsNullOrEmpty(this.CacheOptions.TempTableName)) {
				String tempName = TempTableManager.CreateName(this, DateTimeValue.Now());
				TempTableManager.Register(tempName, true);
				this.CacheOptions.TempTableName = tempName;
				return tempName;
			}
			return null;
		}

		private void DropTempTable(String tempName) {
			if (!StringUtil.IsNullOrEmpty(tempName)) {
				TempTableManager.Drop(tempName);
			}
		}

		/// <summary>
		/// A session from outside or from a transaction takes priority and must implement
		/// IRowMapper. Otherwise the private session from RefreshTable is used. Either failure
		/// throws.
		/// </summary>
		private IRowMapper GetRowMapper() {
			if (this.dataAccess != null) {
				if (this.dataAccess is IRowMapper) 
					return (IRowMapper) this.dataAccess;
				throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
			} 
			if (this.rowMapper == null) {
				throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			return this.rowMapper;
		}

		/// <summary>
		/// Mirrors GetRowMapper: dataAccess first, then the private session, which must also
		/// implement IDataAccess.
		/// </summary>
		private IDataAccess GetDataAccess() {
			if(this.dataAccess != null) {
				return this.dataAccess;
			}
			if (!(this.rowMapper is IDataAccess)) {
				throw new System.Exception("Unable to cast the Transfer to IDataAccess");
			}
			return (IDataAccess) this.rowMapper;
		}

		/// <summary>
		/// An empty id returns null without locking. Otherwise the lookup runs under the same lock
		/// as open, commit and rollback.
		/// </summary>
		private IDataAccess FindTransaction(String transactionId) {
			if (!StringUtil.IsNullOrEmpty(transactionId)) {
				String key = StringUtil.NormalizeKey(transactionId);
				lock(OpenTransactions) {
					if (OpenTransactions.ContainsKey(key)) {
						return OpenTransactions.Get(key);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the supplied events unchanged unless names must be normalized, through a
		/// positive max length or truncation, or the mapper is a DriverDataAccess.
		/// </summary>
		private ITransformEvents CreateTransformEvents(IRowMapper mapper) {
			ITransformEvents events = this.transformEvents;
			bool normalizeNames = this.CacheOptions.MaxNameLength > 0 || this.CacheOptions.TruncateNames;
			bool isDriver = mapper is DriverDataAccess;
			if (normalizeNames || isDriver) {
				ColumnNameTransformEvents nameEvents = new ColumnNameTransformEvents();
				if (normalizeNames) {
					nameEvents.SetMaxNameLength(this.CacheOptions.MaxNameLength);
					nameEvents.SetTruncateNames(this.CacheOptions.TruncateNames);
				}
				if (isDriver) {
					String pattern = null;
					// The driver is asked for its identifier pattern. Any failure is logged and
					// ignored, and name events then run without a pattern.
					SQLQuery query = new SQLQuery(SqlParser.Parse("SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'"), 1, null, null);
					IDataStatement statement = null;
					IResultSet resultSet = null;
					try {
						statement = ((DriverDataAccess) mapper).CreateStatement(query);
						resultSet = ((DriverDataAccess) mapper).ExecuteQuery(statement, null, (int) 0);
						if (resultSet.Next()) {
							pattern = (String) resultSet.GetValue((int) 0, (int) 16);
						}
					} catch (System.Exception ex) {
						if (this.Logger != null) {
							this.Logger.Log(3, (ILogModule) LogEntry2.SqlCache.WithChannel(base.Connection.GetLogChannel()), " Unable to get the identifier pattern to normalize the column name, error: {0}", new object[] {StringUtil.GetMessage(ex)});
						}
					} finally {
						try {
							if (resultSet != null) {
								resultSet.Close();
							}
						} catch (System.Exception) {
						}
						try {
							if (statement != null) {
								statement.Close();
							}
						} catch (System.Exception) {
						}
					}
					if (!StringUtil.IsNullOrEmpty(pattern)) {
						nameEvents.SetNamePattern(pattern);
					}
				}
				// Chain order: the supplied events first, then name normalization, then any events
				// a RealDbDataAccess mapper carries. The RealDb events are added only inside this
				// branch.
				if (events != null) {
					events = new TransformEventChain(events, nameEvents);
				} else {
					events = nameEvents;
				}
				if (mapper is RealDbDataAccess && ((RealDbDataAccess) (mapper)).GetTransformEvents() != null) {
					events = new TransformEventChain(events, ((RealDbDataAccess) (mapper)).GetTransformEvents());
				}
			}
			return events;
		}
		
		/// <summary>
		/// Builds a one-row, five-column result. The errorMessage argument fills LAST_PRIMARY_KEY,
		/// and callers pass the tracked cached key there. A mapping error sets the code column to
		/// "" and the message column to its text. Otherwise both are null.
		/// </summary>
		private static IResultSet CreateStatusResult(ColumnDataResult result, ProviderConnection attributes, object txId, String errorMessage) {
			ObjectList row = new ObjectList();
			row.Add(txId);
			row.Add(result.AffectedRows);
			row.Add(errorMessage);
			if (result.Error != null) {
				row.Add("");
				row.Add(StringUtil.GetMessage(result.Error));
			} else {
				row.Add(null);
				row.Add(null);
			}
			ColumnInfo[] columns = new ColumnInfo[] {
				CacheStatementExecutor.CreateColumn("LAST_RECORD_MAX_TIME", 6, 0),
				CacheStatementExecutor.CreateColumn("AFFECTED_ROWS", 11, 0),
				CacheStatementExecutor.CreateColumn("LAST_PRIMARY_KEY", 16, 2000),
				CacheStatementExecutor.CreateColumn("LAST_ERROR_CODE", 16, 50),
				CacheStatementExecutor.CreateColumn("LAST_ERROR_MESSAGE", 16, 2000)
			};
			ItemList<ObjectList> rows = new ItemList<ObjectList>();
			rows.Add(row);
			InMemoryResultSet status = new InMemoryResultSet(attributes, columns, rows);
			status.SetRowsAffected(result.AffectedRows);
			status.BuildColumnConverters();
			return status;
		}

		/// <summary>
		/// The given name is used as both column name and label, with the given type and size.
		/// Every other metadata argument is fixed.
		/// </summary>
		private static MetaInfo CreateColumn(String columnName, int dataType, int maxSize) {
			return new MetaInfo(-1, "", "", "", "", columnName, columnName, dataType, 0, maxSize, 0, 0, false, false, false, true, true, false, false, null, null, null);
		}

		/// <summary>
		/// Lower-cases option names and evaluates each value to a string, with "" as the default.
		/// Null or empty input gives null rather than an empty map, and that null is what
		/// CacheSettings.Parse receives.
		/// </summary>
		private static KeyValueMap<string, string> ToOptionMap(SqlCollection<SqlCacheOption> options) {
			if (options != null && options.Size() > 0) {
				KeyValueMap<string, string> map = new KeyValueMap<string, string>();
				foreach (SqlCacheOption option in options) {
					map.Put(option.GetOpName().ToLower(), option.GetOpValue().Evaluate().GetValueAsString(""));
				}
				return map;
			}
			return null;
		}

		/// <summary>
		/// Static, so transactions opened by one executor can be committed, rolled back or joined
		/// by any other. Sessions stay connected until commit or rollback removes them.
		/// </summary>
		public static KeyValueMap<string, IDataAccess> OpenTransactions = new KeyValueMap<string, IDataAccess>();

	}
}
