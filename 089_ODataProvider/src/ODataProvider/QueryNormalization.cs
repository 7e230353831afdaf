/*
 * Runs a parsed CACHE statement against a provider connection. It validates the statement and
 * binds a data access: a named open transaction, a new connection transaction, or none for
 * transaction commands. It then dispatches to open, commit or rollback of a transaction, a table
 * rename, a replicating query or a get-deleted pass. CacheStatementExecutor builds a CacheOptions
 * object from the statement and connection-string options in ResolveTable, and the later steps
 * read it. Query rows are wrapped in a chain of result-set decorators and handed to an
 * IResultMapper, and a one-row summary comes back. Named transactions live in a static map shared
 * by every executor and are always touched under a lock on that map.
 */
using EvdeFen.Sql;
using System;
namespace ODataProvider
{
	internal class CacheStatementExecutor : StatementBase
	{
		/// <summary>
		/// Built lazily by EnsureOptions from ResolveTable and cleared by SetParser, so each new
		/// parser gets fresh options. Validation and execution dereference it without a null check,
		/// so ResolveTable has to run before them.
		/// </summary>
		public CacheOptions Options2;
		/// <summary>
		/// Set by SetDataAccess, or by BindAndResolve from a named open transaction. When set, it
		/// takes priority over resultMapper in both GetResultMapper and TransferAccess.
		/// </summary>
		private EvdeFen.Sql.IDataAccess transactionAccess;
		/// <summary>
		/// While null, ExecuteSql runs SQL through a new child statement and CancelQuery2 defers to
		/// the base implementation. When set, both act on it directly.
		/// </summary>
		private EvdeFen.Sql.IDataAccess directAccess;
		/// <summary>
		/// Holds the connection transaction opened by BindAndResolve when the statement names no
		/// transaction id. CloseStatement disconnects it and clears it.
		/// </summary>
		private IResultMapper resultMapper;
		private EvdeFen.Sql.ITransformEvents transformEvents;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions;
		private bool changeDataCapture;
		/// <summary>
		/// Set by PrepareStatement. When true, the cache key acquired during execution outlives the
		/// call and is released in CloseStatement instead of in ExecuteStatement.
		/// </summary>
		private bool isPrepared;
		/// <summary>
		/// Per-executor cache of source column sets, keyed by the normalized full table name. It is
		/// filled on the first query against a table and reused by later executions of the same
		/// executor.
		/// </summary>
		private KeyValueMap<string, ColumnSet> columnSets = new KeyValueMap<string, ColumnSet>();
		/// <summary>
		/// Shared by all executor instances: maps a normalized transaction id to a connected data
		/// access with a begun transaction. Every lookup, insert and removal here happens inside
		/// lock(OpenTransactions).
		/// </summary>
		public static KeyValueMap<string, EvdeFen.Sql.IDataAccess> OpenTransactions = new KeyValueMap<string, EvdeFen.Sql.IDataAccess>();
		public CacheStatementExecutor()
			: this(true)
		{
		}
		/// <summary>
		/// The flag is stored in IsInitialized, which OnPreValidate reads to decide whether the
		/// CACHE permission check runs. The parameterless constructor passes true.
		/// </summary>
		public CacheStatementExecutor(bool autoCloseResultSet)
		{
			base.IsInitialized = autoCloseResultSet;
		}
		public void SetDataAccess(EvdeFen.Sql.IDataAccess dataAccess)
		{
			transactionAccess = dataAccess;
		}
		public void SetTransformEvents(EvdeFen.Sql.ITransformEvents transformEvents)
		{
			this.transformEvents = transformEvents;
		}
		public void SetColumnDefinitions(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnCollection)
		{
			columnDefinitions = columnCollection;
		}
		/// <summary>
		/// Clearing the options makes the next ResolveTable rebuild them from the new statement
		/// instead of reusing stale values.
		/// </summary>
		public override void SetParser(EvdeFen.Sql.SqlParser statement)
		{
			base.SetParser(statement);
			Options2 = null;
		}
		/// <summary>
		/// Options are built after the base resolution because EnsureOptions reads ParentConnection
		/// and the parser's cache statement.
		/// </summary>
		public override void ResolveTable()
		{
			base.ResolveTable();
			EnsureOptions();
		}
		/// <summary>
		/// Only the connection transaction held in resultMapper is disconnected here.
		/// transactionAccess belongs to a named transaction or to the caller and is left open.
		/// </summary>
		public override void CloseStatement()
		{
			if (resultMapper is EvdeFen.Sql.IDataAccess)
			{
				((EvdeFen.Sql.IDataAccess)resultMapper).Disconnect();
			}
			resultMapper = null;
			if (this.isPrepared)
			{
				// Options2.s holds the key AcquireCacheKey stored on the first execution.
				// ReleaseCacheKey ignores an empty key.
				ReleaseCacheKey(Options2.s);
			}
			base.CloseStatement();
		}
		public override EvdeFen.Sql.IDataStatement PrepareStatement()
		{
			isPrepared = true;
			return base.PrepareStatement();
		}
		/// <summary>
		/// Checks run in order: the permission check when IsInitialized is set, then a parser
		/// holding a cache statement, then rules per inner statement kind. A null inner statement
		/// is accepted only for rename and transaction commands. Queries and get-deleted need a
		/// batch size of at least 1, and pass-through statements skip the option checks. Any other
		/// kind is rejected with its rebuilt SQL. For example, BatchSize 0 copied into Options2.H
		/// fails with "Invalid batch size: [0]".
		/// </summary>
		protected internal override void OnPreValidate()
		{
			base.OnPreValidate();
			if (base.IsInitialized && !ParentConnection.HasPermission(ProviderFeature.q))
			{
				throw ErrorFactory.N("CacheStatement", "The provider does not allow the \"{0}\" operation.", "CACHE");
			}
			if (Parser == null)
			{
				throw ErrorFactory.N("ExecutionException", "Invalid query [{0}].", "<NULL>");
			}
			if (Parser.GetCache() == null)
			{
				throw ErrorFactory.N("ExecutionException", "Invalid query [{0}].", Parser.GetOriginal());
			}
			EvdeFen.Sql.SqlCacheStatement cache = Parser.GetCache();
			EvdeFen.Sql.SqlStatement cacheStatement = cache.GetCacheStatement();
			if (cacheStatement == null)
			{
				if (!cache.IsRenameStatement() && !cache.IsTransactionStatement())
				{
					throw ErrorFactory.N("ExecutionException", "Invalid query [{0}].", Parser.GetOriginal());
				}
			}
			else if (cacheStatement is EvdeFen.Sql.SqlGetDeletedStatement || cacheStatement is EvdeFen.Sql.SqlQueryStatement)
			{
				if (Options2.H < 1)
				{
					throw new System.Exception(ErrorFactory.m("Invalid batch size: [{0}]", Options2.H));
				}
				// Options2.u is true only when no transaction id was given, so the transaction
				// size is checked only outside a named transaction; -1 and above pass.
				if (Options2.u && Options2.aqf < -1)
				{
					throw new System.Exception(ErrorFactory.m("Invalid transaction size: [{0}]", Options2.aqf));
				}
			}
			else if (!(cache.GetCacheStatement() is EvdeFen.Sql.SqlPassThroughStatement))
			{
				throw ErrorFactory.N("ExecutionException", "Unsupported cache query: {0}", StatementBase.CreateDefaultBuilder().Build(cacheStatement));
			}
		}
		/// <summary>
		/// Transaction commands bind nothing here, because ExecuteStatement handles them against
		/// the shared map. With no transaction id, a new connection transaction is opened and
		/// connected, unless a data access was set or one is already held. With an id, the named
		/// transaction must already be open, so an unknown id fails before any SQL runs.
		/// </summary>
		protected internal override void BindAndResolve()
		{
			EvdeFen.Sql.SqlCacheStatement cache = Parser.GetCache();
			string transactionId = cache.GetTransactionId();
			if (!cache.IsTransactionStatement())
			{
				if (StringUtil.Nm(transactionId))
				{
					if (transactionAccess == null && resultMapper == null)
					{
						EvdeFen.Sql.IDataAccess dataAccess = ParentConnection.GetTransaction(true);
						// The same object serves as the mapper and, through TransferAccess, as the
						// data access for rename SQL and destination column lookups.
						resultMapper = (IResultMapper)dataAccess;
						dataAccess.Connect();
					}
				}
				else
				{
					transactionAccess = GetTransactionAccess(transactionId);
					if (transactionAccess == null)
					{
						throw ErrorFactory.N("ExecutionException", "The transaction [{0}] does not exist.", transactionId);
					}
				}
			}
		}
		/// <summary>
		/// Transaction commands and rename are tested before the inner statement kind because they
		/// carry no inner statement. Unprepared runs release the cache key in finally; prepared
		/// runs keep it for CloseStatement.
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet ExecuteStatement()
		{
			EvdeFen.Sql.SqlCacheStatement qu = ModifyCacheStatement(Parser.GetCache());
			EvdeFen.Sql.SqlStatement cacheStatement = qu.GetCacheStatement();
			string transactionId = qu.GetTransactionId();
			// Returns null when Options2.s already holds a key, for example on a repeated run of a
			// prepared statement, so the finally block then releases nothing.
			string uow = AcquireCacheKey();
			GG.R("Execute Cache", Parser.GetOriginal());
			try
			{
				if (qu.IsOpenTransaction())
				{
					return OpenTransaction(transactionId);
				}
				if (qu.IsCommitTransaction())
				{
					return CommitTransaction(transactionId);
				}
				if (qu.IsRollbackTransaction())
				{
					return RollbackTransaction(transactionId);
				}
				if (qu.IsRenameStatement())
				{
					return RenameTable(qu.GetTable(), qu.GetNewTableName());
				}
				if (cacheStatement is EvdeFen.Sql.SqlQueryStatement || qu.GetCacheStatement() is EvdeFen.Sql.SqlPassThroughStatement)
				{
					return ExecuteCacheQuery();
				}
				if (cacheStatement is EvdeFen.Sql.SqlGetDeletedStatement)
				{
					// This class's own CreateDefaultBuilder, the get-deleted pass, which hides the
					// base member through new.
					return CreateDefaultBuilder();
				}
				throw ErrorFactory.N("CacheStatement", "Unsupported cache query: {0}", StatementBase.CreateDefaultBuilder().Build(qu.GetCacheStatement()));
			}
			finally
			{
				if (!this.isPrepared)
				{
					ReleaseCacheKey(uow);
				}
			}
		}
		/// <summary>
		/// The affected row count is read before base wrapping. It is logged as a cache count when
		/// the parser holds a cache statement. Otherwise, on an offline connection, it is passed to
		/// HashUtil.m with the attempt count and start time. The schema provider then receives the
		/// wrapped result.
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet rs)
		{
			long num = rs.GetRowsAffected();
			if (Parser.GetCache() != null)
			{
				ParentConnection.ExecuteWithArgs(1, LogModules.z, LogMessages.Format("Cache: {0} rows inserted or updated.", new object[] { num }), new object[0]);
			}
			else if (ParentConnection.IsOffline())
			{
				HashUtil.m(ParentConnection, Parser, AttemptCount, num, StartTime);
			}
			rs = base.WrapResultSet(rs);
			ParentConnection.GetSchemaProvider().g(GetSourceTable(), Parser, rs);
			return rs;
		}
		public override void CancelQuery2()
		{
			if (Logger != null)
			{
				Logger.Log(4, LogModules.K.H(ParentConnection.GetUserConnectionId()), "Cancel SQL: '{0}'.", Parser.GetOriginal());
			}
			// Without directAccess the base cancel handles everything. With it, only the statement
			// created in ExecuteSql can be cancelled, and nothing happens if none exists yet.
			if (directAccess == null)
			{
				base.CancelQuery2();
				return;
			}
			if (Statement != null)
			{
				CancelRequested = true;
				directAccess.CancelQuery(Statement);
			}
		}
		/// <summary>
		/// Builds options only when none exist and a connection is set, so it runs once per parser.
		/// CACHE options, lowercased by ToOptionMap, are merged with the server settings by
		/// ReplicationOptions.FromConnectionString. A failure there is rethrown as a plain
		/// exception that carries its message text.
		/// </summary>
		private void EnsureOptions()
		{
			if (Options2 == null && ParentConnection != null)
			{
				ReplicationOptions linkedTable = null;
				try
				{
					linkedTable = ReplicationOptions.FromConnectionString(ParentConnection.GetServerName(), ToOptionMap(Parser.GetCache().GetOptions()), null);
				}
				catch (System.Exception e)
				{
					throw new System.Exception(StringUtil.CJ(e));
				}
				if (StringUtil.Nm(linkedTable.TempTableSuffix))
				{
					linkedTable.TempTableSuffix = "cdata_c_temp";
				}
				EvdeFen.Sql.SqlCacheStatement sqlCacheStatement = Parser.GetCache();
				// A missing cache statement is replaced by an empty one, so the flag reads below
				// still work.
				sqlCacheStatement = ((sqlCacheStatement != null) ? sqlCacheStatement : new EvdeFen.Sql.SqlCacheStatement(null));
				EvdeFen.Sql.SqlStatement cacheStatement = sqlCacheStatement.GetCacheStatement();
				Options2 = new CacheOptions();
				// Sets Options2.a to 1 for schema-only, 3 for queries and pass-through, 4 for
				// get-deleted and 0 otherwise. ExecuteCacheQuery compares this value against 1.
				if (!sqlCacheStatement.IsSchemaOnly())
				{
					if (cacheStatement is EvdeFen.Sql.SqlQueryStatement || cacheStatement is EvdeFen.Sql.SqlPassThroughStatement)
					{
						Options2.a = 3;
					}
					else if (cacheStatement is EvdeFen.Sql.SqlGetDeletedStatement)
					{
						Options2.a = 4;
					}
					else
					{
						Options2.a = 0;
					}
				}
				else
				{
					Options2.a = 1;
				}
				// KEEPSCHEMA suppresses the 58 value even when AlterSchema is on. Drop-existing is
				// ORed in as bit 1 either way, so AlterSchema on, no KEEPSCHEMA and DropExisting
				// give 58 | 1 = 59.
				if (!sqlCacheStatement.IsKeepSchema() && linkedTable.AlterSchema)
				{
					Options2.n = 58;
				}
				else
				{
					Options2.n = 0;
				}
				if (sqlCacheStatement.IsDropExisting() || linkedTable.DropExisting)
				{
					Options2.n |= 1;
				}
				// Bits are added independently: truncate 1, auto-truncate strings 2, invalid dates
				// to null 4, auto-truncate binary 8. For example, truncate plus auto-truncate
				// binary gives 9.
				Options2.S = 0;
				if (sqlCacheStatement.IsTruncate() || linkedTable.WithTruncate)
				{
					Options2.S |= 1;
				}
				if (linkedTable.AutoTruncateStrings)
				{
					Options2.S |= 2;
				}
				if (linkedTable.ReplaceInvalidDatesWithNull)
				{
					Options2.S |= 4;
				}
				if (linkedTable.AutoTruncateBinary)
				{
					Options2.S |= 8;
				}
				// Upper-case storage wins when both identifier-case settings are on.
				if (linkedTable.StoresUpperCaseIdentifiers)
				{
					Options2.k = 1;
				}
				else if (linkedTable.StoresLowerCaseIdentifiers)
				{
					Options2.k = 2;
				}
				else
				{
					Options2.k = 0;
				}
				Options2.m = false;
				Options2.H = linkedTable.BatchSize;
				Options2.aqf = linkedTable.TransactionSize;
				Options2.V = linkedTable.CommandTimeout;
				Options2.s = null;
				// Stored inverted: true when ColumnNameIncludeVowels is false.
				// CreateTransformEvents reads this together with Options2.Q.
				Options2.v = !linkedTable.ColumnNameIncludeVowels;
				Options2.Q = linkedTable.ColumnNameMaxSize;
				Options2.u = StringUtil.Nm(sqlCacheStatement.GetTransactionId());
				Options2.w = (linkedTable.DisableBackup ? 0 : 1);
				Options2.B = linkedTable.jkc;
				Options2.X = linkedTable.jkd;
				Options2.aqh = linkedTable.BytesPerCharacter;
				Options2.aqi = true;
				Options2.i = linkedTable.TempTableSuffix;
				Options2.I = linkedTable.MergeAlways;
				Options2.aqk = linkedTable.CustomizedDatetimeFormat;
				Options2.aql = linkedTable.Culture;
				Options2.aqm = linkedTable.StoreGMTDateTime;
				Options2.O = linkedTable.DeletionBehavior;
				Options2.aqp = linkedTable.UseTempTable;
				Options2.aqw = linkedTable.UseLocalDateTime;
				Options2.aqx = linkedTable.DestinationTimeZone;
				Options2.c = linkedTable.Collation;
				// Each text setting maps to 0 when empty, 1 when StringUtil.Tx accepts it and 2
				// otherwise. An exception is swallowed, leaving whichever value was not yet
				// assigned at its default.
				try
				{
					Options2.j = ((!StringUtil.Nm(linkedTable.MergeWithSourceKey)) ? (StringUtil.Tx(linkedTable.MergeWithSourceKey, false) ? 1 : 2) : 0);
					Options2.aqs = ((!StringUtil.Nm(linkedTable.CreateWithoutPrimaryKey)) ? (StringUtil.Tx(linkedTable.CreateWithoutPrimaryKey, false) ? 1 : 2) : 0);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Replaces, in place, each option value that matches a column name under StringUtil.TL
		/// with that column's alias, and leaves values with no match unchanged. For example, a
		/// column ID aliased ID_1 turns [ID, X] into [ID_1, X]. A null list returns null.
		/// </summary>
		private static string[] ResolveAliases(EvdeFen.Sql.ColumnInfo[] columns, string[] optionValues)
		{
			if (optionValues == null)
			{
				return null;
			}
			for (int i = 0; i < optionValues.Length; i++)
			{
				int num = 0;
				while (!StringUtil.TL(optionValues[i], columns[num].GetColumnName()))
				{
					num++;
					if (num >= columns.Length)
					{
						break;
					}
				}
				if (num < columns.Length)
				{
					optionValues[i] = columns[num].GetColumnAlias();
				}
			}
			return optionValues;
		}
		/// <summary>
		/// Runs a StatementModifier configured with the connection's cache catalog and schema over
		/// a parser wrapping the statement. It returns the very instance it was given.
		/// </summary>
		private EvdeFen.Sql.SqlCacheStatement ModifyCacheStatement(EvdeFen.Sql.SqlCacheStatement select)
		{
			StatementModifier qXV = new StatementModifier();
			qXV.H(ParentConnection.GetCacheCatalog());
			qXV.f(ParentConnection.GetCacheSchema());
			qXV.S(7);
			EvdeFen.Sql.SqlParser sqlParser = new EvdeFen.Sql.SqlParser(null, select, EvdeFen.Sql.StatementType.CACHE);
			qXV.Modify(sqlParser);
			return select;
		}
		/// <summary>
		/// Under the map lock, the normalized id must be new. A connection transaction is
		/// connected, begun and stored before the lock is released, so two executors opening the
		/// same id cannot both succeed.
		/// </summary>
		private EvdeFen.Sql.IResultSet OpenTransaction(string transactionId)
		{
			if (StringUtil.Nm(transactionId))
			{
				throw ErrorFactory.N("ExecutionException", "Transaction Id was missing.");
			}
			lock (OpenTransactions)
			{
				string text = StringUtil.Nx(transactionId);
				if (OpenTransactions.ContainsKey(text))
				{
					throw ErrorFactory.N("ExecutionException", "Transaction [{0}] is already open.", transactionId);
				}
				EvdeFen.Sql.IDataAccess dataAccess = ParentConnection.GetTransaction(true);
				dataAccess.Connect();
				dataAccess.BeginTransaction();
				OpenTransactions.N(text, dataAccess);
			}
			if (Logger != null)
			{
				Logger.Log(3, LogModules.vA.H(ParentConnection.GetUserConnectionId()), "The transaction '{0}' is opened.", transactionId);
			}
			return new ResultFactory(ParentConnection, null).H(0).W();
		}
		/// <summary>
		/// Under the lock, the transaction is committed and disconnected before its entry is
		/// removed. If either call throws, the entry stays in the map.
		/// </summary>
		private EvdeFen.Sql.IResultSet CommitTransaction(string transactionId)
		{
			if (StringUtil.Nm(transactionId))
			{
				throw ErrorFactory.N("ExecutionException", "Transaction Id was missing.");
			}
			lock (OpenTransactions)
			{
				string text = StringUtil.Nx(transactionId);
				if (!OpenTransactions.ContainsKey(text))
				{
					throw ErrorFactory.N("ExecutionException", "The transaction [{0}] does not exist.", transactionId);
				}
				EvdeFen.Sql.IDataAccess dataAccess = OpenTransactions.N(text);
				dataAccess.CommitTransaction();
				dataAccess.Disconnect();
				OpenTransactions.C(text);
			}
			if (Logger != null)
			{
				Logger.Log(3, LogModules.vA.H(ParentConnection.GetUserConnectionId()), "The transaction '{0}' is committed.", transactionId);
			}
			return new ResultFactory(ParentConnection, null).H(0).W();
		}
		/// <summary>
		/// Mirrors CommitTransaction with a rollback. The same normalized key is looked up, ended
		/// and removed under the lock.
		/// </summary>
		private EvdeFen.Sql.IResultSet RollbackTransaction(string transactionId)
		{
			if (StringUtil.Nm(transactionId))
			{
				throw ErrorFactory.N("ExecutionException", "Transaction Id was missing.");
			}
			lock (OpenTransactions)
			{
				string text = StringUtil.Nx(transactionId);
				if (!OpenTransactions.ContainsKey(text))
				{
					throw ErrorFactory.N("ExecutionException", "The transaction [{0}] does not exist.", transactionId);
				}
				EvdeFen.Sql.IDataAccess dataAccess = OpenTransactions.N(text);
				dataAccess.RollbackTransaction();
				dataAccess.Disconnect();
				OpenTransactions.C(text);
			}
			if (Logger != null)
			{
				Logger.Log(3, LogModules.vA.H(ParentConnection.GetUserConnectionId()), "The transaction '{0}' is rollbacked.", transactionId);
			}
			return new ResultFactory(ParentConnection, null).H(0).W();
		}
		/// <summary>
		/// Builds an ALTER TABLE rename from parsed objects, renders it to text and reparses it. It
		/// then runs as ordinary SQL through TransferAccess, meaning the named or connection
		/// transaction. Errors are logged and rethrown.
		/// </summary>
		private EvdeFen.Sql.IResultSet RenameTable(EvdeFen.Sql.SqlTable table, string newName)
		{
			if (table == null || StringUtil.Nm(table.GetName()) || StringUtil.Nm(newName))
			{
				throw new System.Exception("Cannot rename table without original name and new name");
			}
			EvdeFen.Sql.AlterTableAction action = new EvdeFen.Sql.ReNameTableAction(EvdeFen.Sql.SqlTable.CreateBuilder(newName).Build());
			EvdeFen.Sql.SqlAlterTableStatement value = new EvdeFen.Sql.SqlAlterTableStatement(null);
			value.SetAlterTableAction(action);
			value.SetTable(table);
			EvdeFen.Sql.SqlBuilder s = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			s.SetStatement(value);
			EvdeFen.Sql.SqlParser sqlParser = EvdeFen.Sql.SqlParser.Parse(s.Build());
			EvdeFen.Sql.SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(sqlParser, 1, null, null);
			if (Logger != null)
			{
				Logger.Log(4, LogModules.K.H(ParentConnection.GetUserConnectionId()), "Executing SQL: '{0}'.", sQLQuery.GetQuery().GetOriginal());
			}
			try
			{
				Statement = TransferAccess.CreateStatement(sQLQuery);
				EvdeFen.Sql.IResultSet result = TransferAccess.ExecuteQuery(Statement, new EvdeFen.Sql.QueryParameterCollection(), 0);
				if (Logger != null)
				{
					Logger.Log(3, LogModules.K.H(ParentConnection.GetUserConnectionId()), "Executed SQL: '{0}'.", sQLQuery.GetQuery().GetOriginal());
				}
				return result;
			}
			catch (System.Exception param)
			{
				if (Logger != null)
				{
					Logger.Log(1, LogModules.vA.H(ParentConnection.GetUserConnectionId()), "Error: " + StringUtil.CJ(param));
				}
				throw;
			}
		}
		/// <summary>
		/// Without directAccess, a child statement runs over the parent connection: pass-through
		/// text goes unparsed to PassThroughQueryHandler, and other text goes through QueryRunner.
		/// With directAccess, the statement is created on it and kept in Statement for
		/// CancelQuery2, and change-data-capture access takes its own path. The timeout argument
		/// feeds SetAttemptCount, while Options2.V, copied from CommandTimeout, becomes the
		/// statement timeout.
		/// </summary>
		private EvdeFen.Sql.IResultSet ExecuteSql(string sqlText, EvdeFen.Sql.QueryParameterCollection parameters, int timeout, bool passThrough)
		{
			if (directAccess == null)
			{
				StatementBase pB;
				if (passThrough)
				{
					pB = new PassThroughQueryHandler();
					pB.SetConnection(ParentConnection);
					pB.SetParser(new EvdeFen.Sql.SqlParser(sqlText, null, EvdeFen.Sql.StatementType.UNPARSED));
					pB.SetOptions(1);
					pB.ResolveTable();
				}
				else
				{
					pB = new QueryRunner().JV(ParentConnection, 1, sqlText);
					if (pB is PagedStatement)
					{
						((PagedStatement)pB).S(1);
					}
				}
				pB.SetTimeout(Options2.V);
				pB.SetAttemptCount(timeout);
				return pB.ExecuteQuery2(parameters);
			}
			if (passThrough)
			{
				Statement = directAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(sqlText, null, EvdeFen.Sql.StatementType.UNPARSED), 1));
			}
			else
			{
				Statement = directAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlText), 1));
			}
			Statement.SetTimeout(Options2.V);
			if (changeDataCapture && directAccess is ChangeCaptureAccess)
			{
				return ((ChangeCaptureAccess)directAccess).OM(Options2.T, Options2.aqv, Options2.J).rw(Statement, parameters);
			}
			return directAccess.ExecuteQuery(Statement, parameters, timeout);
		}
		/// <summary>
		/// Renders the SQL, runs it, and wraps the live rows in a fixed order. The order is
		/// non-finite-to-null, metadata override, optional column renaming,
		/// sync/soft-delete/pseudo-column handling, column filter, optional trial limit, then
		/// max-value tracking. The wrapped rows go to the mapper with the cache target table.
		/// Elapsed times are logged, and the rows are closed in finally, ignoring close errors.
		/// </summary>
		private EvdeFen.Sql.IResultSet ExecuteCacheQuery()
		{
			long tickCount = Clock.t();
			IResultMapper resultWriterFromTable = GetResultMapper();
			EvdeFen.Sql.SqlCacheStatement cache = Parser.GetCache();
			int sqlExecTimeout = AttemptCount;
			ColumnSet columnCollection = null;
			bool passThrough = false;
			EvdeFen.Sql.SqlStatement cacheStatement = cache.GetCacheStatement();
			bool useReplaceEmpty = true;
			EvdeFen.Sql.SqlTable table = cacheStatement.GetTable();
			// When the statement has no table, this key is null and the column filter at the end
			// is skipped.
			string text = (table == null) ? null : StringUtil.Nq(table.GetFullName());
			string sqlText;
			if (cacheStatement is EvdeFen.Sql.SqlQueryStatement)
			{
				// For a query this holds only when the statement is schema-only, since
				// EnsureOptions otherwise sets 3. The attempt count passed becomes 2 instead of
				// AttemptCount.
				if (Options2.a <= 1)
				{
					sqlExecTimeout = 2;
				}
				// A plain SELECT over one table, not SELECT INTO, turns useReplaceEmpty off and
				// supplies the table's known columns as schema. Joins and SELECT INTO keep it on
				// and pass no schema.
				if (cacheStatement is EvdeFen.Sql.SqlSelectStatement && ((EvdeFen.Sql.SqlSelectStatement)cacheStatement).GetTables().Size() == 1 && !(cacheStatement is EvdeFen.Sql.SqlSelectIntoStatement))
				{
					useReplaceEmpty = false;
				}
				if (!columnSets.ContainsKey(text))
				{
					// Columns come from the connection when there is no directAccess, otherwise
					// from directAccess itself.
					if (directAccess == null)
					{
						columnSets.N(text, new ColumnSet(ParentConnection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					}
					else
					{
						columnSets.N(text, new ColumnSet(directAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null)));
					}
				}
				if (!useReplaceEmpty)
				{
					columnCollection = columnSets.N(text);
				}
				EvdeFen.Sql.SqlBuilder sqlStatementBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
				sqlStatementBuilder.SetBuildOptions(ParentConnection.GetRebuildOptions());
				sqlStatementBuilder.SetStatement(cacheStatement);
				sqlText = sqlStatementBuilder.Build();
			}
			else
			{
				sqlText = ((EvdeFen.Sql.SqlPassThroughStatement)cacheStatement).GetSqlText();
				passThrough = true;
			}
			EvdeFen.Sql.IResultSet resultSet = ExecuteSql(sqlText, base.Parameters, sqlExecTimeout, passThrough);
			long tickCount2 = Clock.t();
			if (Logger != null)
			{
				Logger.Log(2, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Retrieving the live ResultSet is finished. Elapsed time: {0}ms", tickCount2 - tickCount);
			}
			resultSet = new NonFiniteToNullResultSet(resultSet);
			ColumnSet schema = columnCollection;
			// When both flags are set, the known schema is withheld from the metadata override.
			// The same pair later decides soft-delete wrapping under change data capture.
			if (Options2.o && Options2.aqq)
			{
				schema = null;
			}
			resultSet = new MetadataOverrideResultSet(resultSet, schema, columnDefinitions, Options2, useReplaceEmpty);
			EvdeFen.Sql.ITransformEvents transformEvent = CreateTransformEvents(resultWriterFromTable);
			if (transformEvent != null)
			{
				EvdeFen.Sql.SqlParser query = new EvdeFen.Sql.SqlParser(sqlText, cacheStatement, EvdeFen.Sql.StatementType.SELECT);
				resultSet = new TransformingResultSet(transformEvent, query, resultSet);
				// Option values naming source columns are remapped to their new aliases, so the
				// list passed to ColumnFilterResultSet below refers to the renamed columns.
				Options2.aqt = ResolveAliases(resultSet.GetMetadata(), Options2.aqt);
			}
			// With Options2.e set, change data capture uses soft-delete wrapping only when both
			// flags above are set. Otherwise Options2.T selects sync metadata and anything else
			// gets pseudo columns. Without e, T selects sync metadata with its true flag, and a
			// SoftDelete deletion behavior selects pseudo columns.
			if (Options2.e)
			{
				if (changeDataCapture)
				{
					if (Options2.o && Options2.aqq)
					{
						resultSet = new SoftDeleteResultSet(resultSet, Options2.U);
					}
					if (Logger != null)
					{
						Logger.Log(2, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to");
					}
				}
				else if (Options2.T)
				{
					resultSet = new SyncMetadataResultSet(resultSet, Options2.aqv, Options2.W, Options2.m, false, Options2.J);
					((SyncMetadataResultSet)resultSet).SetVersionValue(Options2.aqu);
				}
				else
				{
					resultSet = new PseudoColumnResultSet(resultSet);
				}
			}
			else if (Options2.T)
			{
				resultSet = new SyncMetadataResultSet(resultSet, Options2.aqv, Options2.W, Options2.m, true, Options2.J);
			}
			else if (StringUtil.TL(Options2.O, "SoftDelete"))
			{
				resultSet = new PseudoColumnResultSet(resultSet);
			}
			long tickCount3 = Clock.t();
			if (Logger != null)
			{
				Logger.Log(2, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Transforming ResultSet is finished. Elapsed time: {0}ms", tickCount3 - tickCount2);
			}
			if (text != null && columnSets.N(text) != null)
			{
				resultSet = new ColumnFilterResultSet(resultSet, columnSets.N(text), Options2.aqt, Logger);
			}
			try
			{
				// A positive defaultTimeout on the connection caps the rows through
				// TrialLimitResultSet.
				if (ParentConnection.defaultTimeout > 0)
				{
					resultSet = new TrialLimitResultSet(resultSet, ParentConnection.defaultTimeout);
				}
				// MaxValueResultSet must be the outermost wrapper, because the casts after
				// MapResult read its max value and key text for the summary row.
				resultSet = new MaxValueResultSet(resultSet, Options2, changeDataCapture);
				ValueBuffer res = resultWriterFromTable.MapResult(resultSet, cache.GetTable(), Options2);
				return CreateResult(res, ParentConnection, ((MaxValueResultSet)resultSet).GetMaxValue(), ((MaxValueResultSet)resultSet).GetKeyText());
			}
			catch (System.Exception ex)
			{
				if (Logger != null)
				{
					Logger.Log(0, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Cache failed: " + StringUtil.CJ(ex));
				}
				throw;
			}
			finally
			{
				try
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
				}
				catch (Exception)
				{
				}
				long tickCount4 = Clock.t();
				if (Logger != null)
				{
					Logger.Log(2, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Caching is finished. Elapsed time: {0}ms", tickCount4 - tickCount);
				}
			}
		}
		/// <summary>
		/// When the destination column lookup throws or returns nothing, an empty summary is
		/// returned without running SQL. Otherwise the rendered get-deleted SQL runs, and rows are
		/// mapped with the lowest bit of Options2.g flipped; for example 0 becomes 1 during mapping
		/// and is restored to 0 afterwards.
		/// </summary>
		public new EvdeFen.Sql.IResultSet CreateDefaultBuilder()
		{
			EvdeFen.Sql.SqlCacheStatement cache = Parser.GetCache();
			EvdeFen.Sql.ColumnInfo[] columns;
			try
			{
				EvdeFen.Sql.SqlTable table = cache.GetTable();
				columns = TransferAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			}
			catch (Exception)
			{
				columns = null;
			}
			if (columns == null || columns.Length == 0)
			{
				if (Logger != null)
				{
					Logger.Log(2, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Skipping GetDeleted: The Destination table does not exist.");
				}
				return CreateResult(new ValueBuffer(), ParentConnection, null, null);
			}
			IResultMapper resultWriterFromTable = GetResultMapper();
			EvdeFen.Sql.SqlGetDeletedStatement sqlGetDeletedStatement = (EvdeFen.Sql.SqlGetDeletedStatement)cache.GetCacheStatement();
			EvdeFen.Sql.SqlBuilder sqlStatementBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			sqlStatementBuilder.SetBuildOptions(ParentConnection.GetRebuildOptions());
			sqlStatementBuilder.SetStatement(sqlGetDeletedStatement);
			string sqlText = sqlStatementBuilder.Build();
			EvdeFen.Sql.IResultSet resultSet = ExecuteSql(sqlText, base.Parameters, AttemptCount, false);
			try
			{
				resultSet = new MaxValueResultSet(resultSet, Options2, changeDataCapture);
				int n = Options2.g;
				Options2.g ^= 1;
				ValueBuffer result = resultWriterFromTable.MapResult(resultSet, cache.GetTable(), Options2);
				Options2.g = n;
				return CreateResult(result, ParentConnection, ((MaxValueResultSet)resultSet).GetMaxValue(), ((MaxValueResultSet)resultSet).GetKeyText());
			}
			catch (System.Exception ex)
			{
				if (Logger != null)
				{
					Logger.Log(0, LogModules.z.H(ParentConnection.GetUserConnectionId()), "Delete from Cache failed: " + StringUtil.CJ(ex));
				}
				throw;
			}
			finally
			{
				try
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Creates and registers a key only when Options2.s is empty, stores it there and returns
		/// it. That means only the call that created the key releases it: ExecuteStatement, or
		/// CloseStatement for prepared statements.
		/// </summary>
		private string AcquireCacheKey()
		{
			if (StringUtil.Nm(Options2.s))
			{
				string text = CacheKeyStore.N(this, DateTimeParts.i());
				CacheKeyStore.d(text, true);
				Options2.s = text;
				return text;
			}
			return null;
		}
		private void ReleaseCacheKey(string key)
		{
			if (!StringUtil.Nm(key))
			{
				CacheKeyStore.C(key);
			}
		}
		/// <summary>
		/// A set transactionAccess wins and must also be a mapper. Otherwise the connection
		/// transaction from BindAndResolve is used, and if neither exists the call throws.
		/// </summary>
		private IResultMapper GetResultMapper()
		{
			if (transactionAccess != null)
			{
				if (transactionAccess is IResultMapper)
				{
					return (IResultMapper)transactionAccess;
				}
				throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			if (resultMapper == null)
			{
				throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			return resultMapper;
		}
		/// <summary>
		/// Same priority as GetResultMapper, but the fallback resultMapper must also be a data
		/// access.
		/// </summary>
		private EvdeFen.Sql.IDataAccess TransferAccess
		{
			get
			{
				if (transactionAccess != null)
				{
					return transactionAccess;
				}
				if (!(resultMapper is EvdeFen.Sql.IDataAccess))
				{
					throw new System.Exception("Unable to cast the Transfer to IDataAccess");
				}
				return (EvdeFen.Sql.IDataAccess)resultMapper;
			}
		}
		/// <summary>
		/// Keys are normalized with StringUtil.Nx, the same way OpenTransaction stores them, so
		/// lookups match. An empty or unknown id gives null.
		/// </summary>
		private EvdeFen.Sql.IDataAccess GetTransactionAccess(string transactionId)
		{
			if (!StringUtil.Nm(transactionId))
			{
				string key = StringUtil.Nx(transactionId);
				lock (OpenTransactions)
				{
					if (OpenTransactions.ContainsKey(key))
					{
						return OpenTransactions.N(key);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Starts from the events given to SetTransformEvents. A ColumnTransformEvents is appended
		/// when Options2.Q is above zero, Options2.v is set, or the mapper is a DriverDataAccess.
		/// For the DriverDataAccess case, an identifier pattern is read from SYS_SQLINFO, and a
		/// read failure is logged and ignored. When none of these applies, the supplied events are
		/// returned unchanged, possibly null.
		/// </summary>
		private EvdeFen.Sql.ITransformEvents CreateTransformEvents(IResultMapper rw)
		{
			EvdeFen.Sql.ITransformEvents transformEvents = this.transformEvents;
			bool flag = Options2.Q > 0 || Options2.v;
			bool flag2 = rw is DriverDataAccess;
			if (flag || flag2)
			{
				ColumnTransformEvents pkQ = new ColumnTransformEvents();
				if (flag)
				{
					pkQ.SetAliasLimit(Options2.Q);
					pkQ.SetAliasUnique(Options2.v);
				}
				if (flag2)
				{
					string text = null;
					EvdeFen.Sql.SQLQuery sqlQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'"), 1, null, null);
					EvdeFen.Sql.IDataStatement dataStatement = null;
					EvdeFen.Sql.IResultSet resultSet = null;
					try
					{
						dataStatement = ((DriverDataAccess)rw).CreateStatement(sqlQuery);
						resultSet = ((DriverDataAccess)rw).ExecuteQuery(dataStatement, null, 0);
						if (resultSet.Next())
						{
							text = (string)resultSet.GetValue(0, 16);
						}
					}
					catch (System.Exception param)
					{
						if (Logger != null)
						{
							Logger.Log(3, LogModules.z.H(ParentConnection.GetUserConnectionId()), " Unable to get the identifier pattern to normalize the column name, error: {0}", StringUtil.CJ(param));
						}
					}
					finally
					{
						// The result set is closed before its statement, each in its own try, so a
						// failure in one close does not skip the other.
						try
						{
							if (resultSet != null)
							{
								resultSet.Close();
							}
						}
						catch (System.Exception)
						{
						}
						try
						{
							if (dataStatement != null)
							{
								dataStatement.Close();
							}
						}
						catch (System.Exception)
						{
						}
					}
					if (!StringUtil.Nm(text))
					{
						pkQ.SetIdentifierPattern(text);
					}
				}
				// Caller-supplied events run first and column transforms second, so shortening
				// sees names already changed by the caller's events.
				transformEvents = ((transformEvents == null) ? pkQ : new CompositeTransformEvents(transformEvents, pkQ));
				// rw is cast to ChangeCaptureAccess only when it is one, so a mapper of
				// another type skips this step.
				if (rw is ChangeCaptureAccess && ((ChangeCaptureAccess)rw).MG() != null)
				{
					transformEvents = new CompositeTransformEvents(transformEvents, ((ChangeCaptureAccess)rw).MG());
				}
			}
			return transformEvents;
		}
		/// <summary>
		/// Builds a one-row, five-column summary: max value, row count, last key text, error code
		/// and error message. When the mapper reports an error, the code is an empty string and the
		/// message holds the error text; otherwise both are null.
		/// </summary>
		private static EvdeFen.Sql.IResultSet CreateResult(ValueBuffer result, ODataConnection2 context, object schemaDefinition, string tableDefinition)
		{
			ObjectList qll = new ObjectList();
			qll.Add(schemaDefinition);
			qll.Add(result.Count);
			qll.Add(tableDefinition);
			if (result.Error != null)
			{
				qll.Add("");
				qll.Add(StringUtil.CJ(result.Error));
			}
			else
			{
				qll.Add(null);
				qll.Add(null);
			}
			// Column order must match the order in which values were added to qll above.
			EvdeFen.Sql.ColumnInfo[] array = new EvdeFen.Sql.ColumnInfo[5];
			int num = 0;
			array[num++] = CreateColumn(0, "LAST_RECORD_MAX_TIME", 6, 0);
			array[num++] = CreateColumn(1, "AFFECTED_ROWS", 11, 0);
			array[num++] = CreateColumn(2, "LAST_PRIMARY_KEY", 16, 2000);
			array[num++] = CreateColumn(3, "LAST_ERROR_CODE", 16, 50);
			array[num++] = CreateColumn(4, "LAST_ERROR_MESSAGE", 16, 2000);
			ItemList<ObjectList> qln = new ItemList<ObjectList>();
			qln.Add(qll);
			CacheResultSet qrA = new CacheResultSet(context, array, qln);
			qrA.B(result.Count);
			qrA.d();
			return qrA;
		}
		private static EvdeFen.Sql.MetaInfo CreateColumn(int ordinal, string colName, int type, int length)
		{
			return new EvdeFen.Sql.MetaInfo(ordinal, "", "", "", "", colName, colName, type, 0, length, 0, 0, false, false, false, true, true, false, false, null, null, null);
		}
		/// <summary>
		/// Option names are lowercased and each value is evaluated to a string. No options gives
		/// null, which is passed straight to FromConnectionString.
		/// </summary>
		private static KeyValueMap<string, string> ToOptionMap(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption> options)
		{
			if (options != null && options.Size() > 0)
			{
				KeyValueMap<string, string> dictionary = new KeyValueMap<string, string>();
				foreach (EvdeFen.Sql.SqlCacheOption current in options)
				{
					dictionary.N(current.GetOpName().ToLower(), current.GetOpValue().Evaluate().GetValueAsString(""));
				}
				return dictionary;
			}
			return null;
		}
	}
	/// <summary>
	/// Forward-only decorator that exposes the transformed column list and redirects each read to
	/// the matching source column. Previous and Absolute always return false.
	/// </summary>
	internal sealed class TransformingResultSet : EvdeFen.Sql.IResultSet
	{
		private EvdeFen.Sql.SqlParser query;
		private EvdeFen.Sql.ITransformEvents transformEvents;
		private EvdeFen.Sql.IResultSet inner;
		private EvdeFen.Sql.ColumnInfo[] metadata;
		private EvdeFen.Sql.TransformEventArgs eventArgs;
		/// <summary>
		/// Source column index for each exposed column, sized to the source column count and filled
		/// on the first GetMetadata call. Until then every entry is 0, so GetValue relies on
		/// GetMetadata running first.
		/// </summary>
		private int[] columnMap;
		public TransformingResultSet(EvdeFen.Sql.ITransformEvents transformEvents, EvdeFen.Sql.SqlParser query, EvdeFen.Sql.IResultSet rs)
		{
			this.query = query;
			this.transformEvents = transformEvents;
			inner = rs;
			eventArgs = new EvdeFen.Sql.TransformEventArgs(query, inner.GetMetadata());
			columnMap = new int[eventArgs.Columns.Length];
		}
		public bool Previous()
		{
			return false;
		}
		public bool Next()
		{
			return inner.Next();
		}
		public bool Absolute(int position)
		{
			return false;
		}
		public void Close()
		{
			inner.Close();
		}
		/// <summary>
		/// Fires the schema event once and caches the answer. With no transformed columns the
		/// mapping is the identity. Otherwise each transformed column is matched by name to a
		/// source column; for example, source [A, B] with transformed [B, A] gives the map [1, 0].
		/// </summary>
		public EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			if (metadata != null)
			{
				return metadata;
			}
			transformEvents.FireTransformSchema(eventArgs);
			if (eventArgs.TransformedColumns == null)
			{
				metadata = inner.GetMetadata();
				for (int i = 0; i < eventArgs.Columns.Length; i++)
				{
					columnMap[i] = i;
				}
			}
			else
			{
				metadata = eventArgs.TransformedColumns;
				for (int j = 0; j < eventArgs.TransformedColumns.Length; j++)
				{
					string columnName = eventArgs.TransformedColumns[j].GetColumnName();
					for (int k = 0; k < eventArgs.Columns.Length; k++)
					{
						if (StringUtil.TL(columnName, eventArgs.Columns[k].GetColumnName()))
						{
							columnMap[j] = k;
							break;
						}
					}
				}
			}
			return metadata;
		}
		public object GetValue(int columnIndex)
		{
			return inner.GetValue(columnMap[columnIndex]);
		}
		public object GetValue(int columnIndex, int columnType)
		{
			return inner.GetValue(columnMap[columnIndex], columnType);
		}
		/// <summary>
		/// Metadata errors are reported as zero columns instead of being thrown.
		/// </summary>
		public int GetColumnCount()
		{
			try
			{
				return GetMetadata().Length;
			}
			catch (System.Exception)
			{
				return 0;
			}
		}
		public int GetRowsAffected()
		{
			return inner.GetRowsAffected();
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
		}
	}
	internal sealed class CompositeTransformEvents : EvdeFen.Sql.ITransformEvents
	{
		private ItemList2<EvdeFen.Sql.ITransformEvents> events;
		public CompositeTransformEvents(EvdeFen.Sql.ITransformEvents First, EvdeFen.Sql.ITransformEvents Second)
		{
			events = new ItemList2<EvdeFen.Sql.ITransformEvents>();
			events.Add(First);
			events.Add(Second);
		}
		/// <summary>
		/// Each event gets fresh arguments built from the latest transformed columns, so transforms
		/// stack. If no event transforms anything, e.TransformedColumns ends up null. For example,
		/// if the first event renames and the second returns null, the first event's columns are
		/// the result.
		/// </summary>
		public void FireTransformSchema(EvdeFen.Sql.TransformEventArgs e)
		{
			if (events == null)
			{
				return;
			}
			EvdeFen.Sql.ColumnInfo[] transformedColumns = null;
			EvdeFen.Sql.TransformEventArgs transformEventArgs = new EvdeFen.Sql.TransformEventArgs(e.Query, e.Columns);
			using (ItemEnumerator<EvdeFen.Sql.ITransformEvents> qnV = events.A())
			{
				while (qnV.MoveNext())
				{
					qnV.Current.FireTransformSchema(transformEventArgs);
					if (transformEventArgs.TransformedColumns != null)
					{
						transformedColumns = transformEventArgs.TransformedColumns;
						transformEventArgs = new EvdeFen.Sql.TransformEventArgs(e.Query, transformedColumns);
					}
					else
					{
						transformEventArgs = new EvdeFen.Sql.TransformEventArgs(e.Query, transformEventArgs.Columns);
					}
				}
			}
			e.TransformedColumns = transformedColumns;
		}
	}
	internal sealed class ColumnTransformEvents : EvdeFen.Sql.ITransformEvents
	{
		private int aliasLimit = 0;
		private bool aliasUnique = false;
		private string identifierPattern;
		public void SetAliasLimit(int limit)
		{
			aliasLimit = limit;
		}
		public void SetAliasUnique(bool value)
		{
			aliasUnique = value;
		}
		public void SetIdentifierPattern(string value)
		{
			identifierPattern = value;
		}
		/// <summary>
		/// Starts from the alias, or the column name when there is no alias. When shortening or
		/// filtering applies, it builds a new array of the same length; otherwise it reports the
		/// input columns as transformed.
		/// </summary>
		public void FireTransformSchema(EvdeFen.Sql.TransformEventArgs e)
		{
			bool shortenNames = aliasLimit > 0 || aliasUnique;
			bool filterNames = !StringUtil.Nm(identifierPattern);
			if (shortenNames || filterNames)
			{
				int count = e.Columns.Length;
				e.TransformedColumns = new EvdeFen.Sql.ColumnInfo[count];
				CharFilter filter = null;
				KeyValueMap<string, string> aliases = null;
				EvdeFen.Sql.SqlTable table = null;
				for (int i = 0; i < count; i++)
				{
					EvdeFen.Sql.ColumnInfo column = e.Columns[i];
					string name = (column.GetColumnAlias() == null) ? column.GetColumnName() : column.GetColumnAlias();
					if (shortenNames)
					{
						if (aliases == null)
						{
							aliases = new KeyValueMap<string, string>();
						}
						if (table == null)
						{
							table = EvdeFen.Sql.SqlTable.CreateBuilder("").Build();
						}
						name = AliasGenerator.m(aliases, table, name, aliasLimit, aliasUnique);
						// Records each generated name under a key made from an empty table's full
						// name and the bracketed name, and passes the map to the next
						// AliasGenerator.m call for later columns.
						aliases.N(table.GetFullName() + "[" + StringUtil.Nq(name) + "]", name);
					}
					// The filter runs after shortening, so the identifier pattern applies to the
					// shortened name.
					if (filterNames)
					{
						if (filter == null)
						{
							filter = new CharFilter(identifierPattern);
						}
						name = filter.Filter(name);
					}
					// The new metadata keeps the source column's ordinal, table name and table
					// alias, with the computed name passed alongside the original column name.
					e.TransformedColumns[i] = EvdeFen.Sql.MetaInfo.CreateFrom(column.GetOrdinal(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), name, column);
				}
				return;
			}
			e.TransformedColumns = e.Columns;
		}
	}
}
