/*
 * Runs a REPLICATE statement. Each selected table, view or query becomes a replicator that copies
 * its rows into a cache table, page by page over time windows, while it holds a table lock.
 * Progress and errors go to a status table when one is in use. ResolveTable builds the layered
 * ReplicationOptions and stores any exception instead of throwing it. BindAndResolve rethrows that
 * exception, builds the replicators from those options and parses the date bounds.
 * ExecuteStatement then walks the replicators in list order and sums their counts. The nested
 * replicators reach back into the executor for its options, date bounds, status table, source
 * connection and query helpers, so they work only after BindAndResolve has run.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
	internal sealed class ReplicateStatementExecutor : StatementBase
	{
		/// <summary>
		/// The sync table containing historical replicate time information.
		/// </summary>
		public static string SyncTable = "evdefen_sync_status.db";

		private ILogger logger;
		/// <summary>
		/// One entry per replication target, built by CreateReplicators during BindAndResolve and
		/// processed by ExecuteStatement in list order.
		/// </summary>
		private TableReplicatorBase[] helpers;
		/// <summary>
		/// Stays null unless the ReplicateStartDate option is set; GetReplicateStartDate hands it
		/// out only to replicators that have a time column.
		/// </summary>
		private DateTimeParts replicate_start_date;
		/// <summary>
		/// Parsed from ReplicateEndDate, or DateTimeParts.i() when that option fails the Nm check;
		/// GetNextEnd and IntervalState.Advance cap the last page at this value.
		/// </summary>
		private DateTimeParts replicate_end_date;
		/// <summary>
		/// Sum of each finished replicator's GetAffected; it becomes the statement's rows-affected
		/// result.
		/// </summary>
		private int success_rows;
		/// <summary>
		/// Sum of each finished replicator's GetDeleted; it appears only in the WrapResultSet log
		/// line.
		/// </summary>
		private int failed_rows;
		/// <summary>
		/// Stays null when IgnoreUsingStatusTable is set; ReplicateTable checks for null before
		/// reading or writing status.
		/// </summary>
		private StatusTable sync_manager;
		/// <summary>
		/// Created lazily by GetOriginalConnection; CreateBatch and PrepareReplicate pass it to the
		/// batch executors as their data access.
		/// </summary>
		private CacheConnection original_connection;
		/// <summary>
		/// Name/value pairs read once from SYS_SQLINFO; an empty map is cached too, so a failed
		/// read is not retried.
		/// </summary>
		private KeyValueMap<string, string> metainfo;
		/// <summary>
		/// Holds a failure from ResolveTable until BindAndResolve rethrows it.
		/// </summary>
		private Exception exception;
		/// <summary>
		/// Created on first use by GetReplicateSession and reused for the status-version check and
		/// for upgrades.
		/// </summary>
		private ReplicateSession smart_replicator;

		/// <summary>
		/// Assigned in ResolveTable; every replicator copies this reference in its constructor, so
		/// replicators must be built after ResolveTable.
		/// </summary>
		public ReplicationOptions options;

		/// <summary>
		/// While this stays 0, as ResolveTable sets it, ShouldReplicate never skips a table.
		/// </summary>
		public int cacheTolerance = 0;

		/// <summary>
		/// Sentinel compared by reference for "no time column"; storing it in timeColumn keeps
		/// GetTimeColumn from searching again, because the field is then no longer null.
		/// </summary>
		private static SqlGeneralColumn general_column_null = new SqlGeneralColumn((string)null);

		public ReplicateStatementExecutor() : this(true) {}

		public ReplicateStatementExecutor(bool replicate)
		{
			// OnPreValidate checks the provider feature only when this flag is true.
			IsInitialized = replicate;
		}

		public override void ResolveTable()
		{
			// The base resolution runs first; the options below are read from the parsed replicate
			// statement and the parent connection.
			base.ResolveTable();
			try
			{
				// The source connection is opened here because the metadata defaults come from
				// that connection.
				CacheConnection connection = GetOriginalConnection();
				ReplicationOptions help = CreateDefaultOptions(GetMetaInfo(connection));
				KeyValueMap<string, string> replicate_options = ParseCacheOptions(Parser.GetReplicate().GetOptions());
				// Options are layered: defaults from metadata (help) are the third argument,
				// beneath the statement's own options, whose names are lowercased by
				// ParseCacheOptions, and the value from ParentConnection.JM().
				options = ReplicationOptions.FromConnectionString(ParentConnection.JM(), replicate_options, help);
				// When the suffix fails the Nm check, the temp-table suffix falls back to
				// evdefen_r_temp.
				if (StringUtil.Nm(options.TempTableSuffix))
					options.TempTableSuffix = "evdefen_r_temp";
				// MergeAlways always comes from application config (default false) and replaces
				// whatever the parsed options held.
				options.MergeAlways = AppConfig.i.GetConfigAsBoolean(DbOptions.MergeAlways, false);
			}
			catch (Exception e)
			{
				// Stored rather than thrown, so the failure surfaces from BindAndResolve.
				exception = e;
			}
			cacheTolerance = 0;
		}

		protected internal override void OnPreValidate()
		{
			base.OnPreValidate();
			// A replicating executor fails validation when the parent connection's me check for
			// ProviderFeature.F returns false.
			if (IsInitialized && !ParentConnection.me(ProviderFeature.F))
			{
				throw ErrorFactory.N("ReplicationStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"REPLICATE"});
			}
		}

		protected internal override void BindAndResolve()
		{
			// A stored ResolveTable failure stops binding before any replicator is built.
			if (exception != null) throw exception;
			logger = ParentConnection.GetLogger();
			// Building replicators needs options already set, because each replicator copies them
			// and Reset reads metadata through the parent connection.
			helpers = CreateReplicators(Parser.GetReplicate());
			// Upgrade-only runs need just the status table; no date bounds are parsed.
			if (options.UpgradeOnly)
			{
				if (!options.IgnoreUsingStatusTable)
					sync_manager = StatusTable.S(ParentConnection, options);
			}
			else
			{
				replicate_start_date = null;
				if (!StringUtil.Nm(options.ReplicateStartDate))
				{
					try
					{
						// A parse failure is rethrown with both formatted messages joined and the
						// original error kept as inner exception.
						replicate_start_date = DateTimeParts.S(options.ReplicateStartDate);
					}
					catch (Exception e)
					{
						string msg = ErrorFactory.m("Failed to parse ReplicateStartDate.");
						string details = ErrorFactory.m("Error parsing date value [{0}].", new object[]{options.ReplicateStartDate});
						throw new Exception(msg+details, e);
					}
				}

				if (StringUtil.Nm(options.ReplicateEndDate))
				{
					// With no configured end, the bound is DateTimeParts.i().
					replicate_end_date = DateTimeParts.i();
				}
				else
				{
					try
					{
						replicate_end_date = DateTimeParts.S(options.ReplicateEndDate);
					}
					catch (Exception e)
					{
						string msg = ErrorFactory.m("Failed to parse ReplicateEndDate.");
						string details = ErrorFactory.m("Error parsing date value [{0}].", new object[]{options.ReplicateEndDate});
						throw new Exception(msg+details, e);
					}
				}

				// SKIP DELETED in the statement forces the same pair of settings that
				// CreateDefaultOptions applies when the source reports no DELETE capability.
				if (Parser.GetCache().IsSkipDeleted())
				{
					options.SkipDeleted = true;
					options.DeletionBehavior = "SkipDelete";
				}

				if (!options.IgnoreUsingStatusTable)
				{
					sync_manager = StatusTable.S(ParentConnection, options);
					// This call also creates and caches the session that ExecuteUpgrade would
					// reuse; when its H check is true, replication is refused until an upgrade
					// statement runs.
					if (GetReplicateSession().H())
						throw ErrorFactory.N("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.");
				}
			}
		}

		protected internal override void RecordExecutionStart()
		{
			base.RecordExecutionStart();
			if (logger != null)
			{
				// Logged at level 2 with the statement's original text.
				logger.Log(2, LogModules.K.H(ParentConnection.N()), LogMessages.Format("Executing query: [{0}]", new object[]{Parser.GetOriginal()}));
			}
		}

		protected internal override IResultSet ExecuteStatement()
		{
			// Upgrade mode sums the rows that ExecuteUpgrade reports for each replicator's
			// Statement and returns the total as the rows-affected result.
			if (options.UpgradeOnly)
			{
				int affected = 0;
				foreach (TableReplicatorBase helper in helpers)
				{
					IResultSet result = ExecuteUpgrade(helper.Statement);
					affected += result.GetRowsAffected();
				}
				return new ResultFactory(ParentConnection, null).H(affected).W();
			}
			else
			{
				string guid = null;
				// Counters are reset so a re-executed statement does not add to earlier totals.
				success_rows = 0;
				failed_rows = 0;
				try
				{
					// The key registered here is checked by ReplicateTable before each page, which
					// is how a running replication is broken off between pages.
					guid = CacheKeyStore.N((StatementBase)this, DateTimeParts.i());

					CacheKeyStore.d(guid, true);

					foreach (TableReplicatorBase helper in helpers)
					{
						// check for table lock
						TableLock table_lock = null;
						try
						{
							// The lock is taken on the replicator's cache table; finally releases
							// it on every path, including the continue statements in the catch
							// blocks.
							table_lock = AcquireTableLock(helper.GetCacheTable());
							helper.ReplicateTable(guid, GetParameters2());
						}
						catch (ReplicateBusyException) // the table is locked when we try to acquire a lock.
						{
							if (logger != null)
							{
								logger.Log(4, LogModules.z.H(ParentConnection.N()).C("Warning"), LogMessages.Format("The [{0}] cache table is locked.", new object[]{helper.GetCacheTable().GetName()}));
							}
							continue;
						}
						catch (Exception e)
						{
							if (logger != null)
							{
								logger.Log(1, LogModules.z.H(ParentConnection.N()), LogMessages.Format("Cache failed: {0}", new object[]{StringUtil.CJ(e)}));
							}
							// ContinueOnError is honored only when more than one replicator
							// exists; a single-table statement always fails outright.
							if (options.ContinueOnError && helpers.Length > 1) // skip errors only when there are multiple tables in the cache statement.
								continue;

							throw; // pass it on
						}
						finally
						{
							ReleaseTableLock(table_lock);
						}

						// Reached only after a successful ReplicateTable, so skipped tables add
						// nothing. Example: replicators affecting 10 and 5 rows with a locked one
						// between them give a result of 15.
						success_rows += helper.GetAffected();
						failed_rows += helper.GetDeleted();
					}
					// Only success_rows becomes the result; failed_rows is used for logging alone.
					return new ResultFactory(ParentConnection, null).H(success_rows).W(); // return number of rows affected;
				}
				catch (Exception e)
				{
					if (logger != null)
					{
						logger.Log(0, LogModules.vA.H(ParentConnection.N()), "Replication Failed. Error: {0}", new object[]{ExceptionFormatter.N(e)});
					}
					throw;
				}
				finally
				{
					// Let's do the clean-up work.
					CacheKeyStore.C(guid);
				}
			}
		}

		protected internal override IResultSet WrapResultSet(IResultSet result)
		{
			if (logger != null)
			{
				// Elapsed time is Clock.t() minus the statement's StartTime.
				string m = LogMessages.Format("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[]{Parser.GetOriginal(), failed_rows, success_rows, Clock.t()-StartTime});
				logger.Log(1, LogModules.vA.H(ParentConnection.N()), m);
			}
			return result;
		}

		public override void CloseStatement()
		{
			// Disconnects only when Ma().I holds, which matches GetOriginalConnection calling
			// Connect only in that case; a connection from FV(false) is left as it is.
			if (original_connection != null && original_connection.Ma().I)
			{
				original_connection.Disconnect();
				original_connection = null;
			}
			base.CloseStatement();
		}

		public CacheConnection GetOriginalConnection()
		{
			// The first call picks the connection and later calls reuse it. FV(true) is connected
			// and kept when its Ma().I is true; otherwise FV(false) is kept without a Connect
			// call.
			if (original_connection == null)
			{
				CacheConnection c = ParentConnection.FV(true);
				if (c.Ma().I)
				{
					original_connection = c;
					original_connection.Connect();
				}
				else
				{
					original_connection = ParentConnection.FV(false);
				}
			}
			return original_connection;
		}

		// Let us centralize the code path.
		protected internal IResultSet ExecuteBatch(CacheStatementExecutor connection, QueryParameterCollection request)
		{
			// ExecuteReplicateCommand is the caller, for both replicate and deleted-rows commands.
			return connection.ExecuteQuery2(request);
		}

		/// <summary>
		/// Writes one status row per page. Callers pass the page's recordCount as errors and the
		/// cumulative count as affected. On success, the recorded time is the interval end, else
		/// last_modified, else dt, but dt only when a time column exists and errors is above 0.
		/// Example: no interval end, no last_modified, a time column and 5 rows on the page record
		/// dt.
		/// </summary>
		private void UpdateSyncStatus(SqlReplicateStatement statement, int affected, int errors, DateTimeParts dt, DateTimeParts interval_end, DateTimeParts last_modified, string error, SqlColumn mtp_column)
		{
			DateTimeParts last_record_time = null;

			string status;
			string message;

			if (StringUtil.Nm(error))
			{
				if (interval_end != null)
				{
					last_record_time = interval_end;
				}

				if (last_record_time == null && last_modified != null)
				{
					last_record_time = last_modified;
				}

				if (last_record_time == null && (object)mtp_column != (object)general_column_null && errors > 0)
				{
					last_record_time = dt;
				}

				status = "S";
				message = "Records affected: " + affected;
			}
			else
			{
				// A failed page records status E with the error text and a null record time.
				status = "E";
				message = error;
			}

			// The trailing empty string is passed unchanged on every call.
			sync_manager.S(statement, last_record_time, dt, status, message, affected, "");
		}

		// In: replication request, out: list of commands used to access tables in the AUTO case
		private TableReplicatorBase[] CreateReplicators(SqlReplicateStatement request)
		{
			ItemList2<TableReplicatorBase> helpers = new ItemList2<TableReplicatorBase>();

			// A non-empty TableNamePrefix turns each replicate-all or included target into a
			// prefixed query replicator; the single-table branch ignores it.
			string mtp_name = options.TableNamePrefix;

			if (request.IsReplicateAllQuery()) // is replication all statement
			{
				// Catalog and schema are kept on the built names only when configuration says the
				// source supports them.
				bool support_multiple_catalogs = AppConfig.i.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);
				bool support_multiple_schemas = AppConfig.i.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
				// use metadata to find all tables
				using (ItemEnumerator<TableInfo> tables = ParentConnection.y((string)null, (string)null, (string)null).S().A())
				{
					while (tables.MoveNext())
					{
						TableInfo info = tables.Current;
						SqlTable table = SqlTable.CreateBuilder(support_multiple_catalogs ? info.GetCatalogName() : null, support_multiple_schemas ? info.GetSchemaName() : null, info.GetTableName()).Build();
						if (!StringUtil.Nm(mtp_name))
						{
							helpers.Add(CreatePrefixedReplicator(table, mtp_name));
						}
						else
						{
							helpers.Add(new TableReplicator(this, table));
						}
					}
				}

				// use metadata to find all views
				using (ItemEnumerator<TableInfo> tables = ParentConnection.g((string)null, (string)null, (string)null).S().A())
				{
					while (tables.MoveNext())
					{
						TableInfo info = tables.Current;
						SqlTable table = SqlTable.CreateBuilder(support_multiple_catalogs ? info.GetCatalogName() : null, support_multiple_schemas ? info.GetSchemaName() : null, info.GetTableName()).Build();
						if (!StringUtil.Nm(mtp_name))
						{
							helpers.Add(CreatePrefixedReplicator(table, mtp_name));
						}
						else
						{
							helpers.Add(new TableReplicator(this, table));
						}
					}
				}

				//remove skipped tables
				string[] skipped_tables = AppConfig.i.GetConfigAsStringArray(DbOptions.ReplicationSkipTables);
				// Skip-list entries are parsed as table names, then rebuilt without alias before
				// matching.
				if (skipped_tables != null && skipped_tables.Length != 0)
				{
					foreach (string skipped_table in skipped_tables)
					{
						SqlTable table = ExpressionChecker.P(new SqlTokenizer(skipped_table));
						ExcludeTable(helpers, SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).Build());
					}
				}
			}
			else if (request.GetIncludedTables().Size() > 0) // Included tables
			{
				foreach (SqlTable table in request.GetIncludedTables())
				{
					if (!StringUtil.Nm(mtp_name))
					{
						helpers.Add(CreatePrefixedReplicator(table, mtp_name));
					}
					else
					{
						helpers.Add(new TableReplicator(this, table));
					}
				}
			}
			else if (request.GetCacheStatement() != null) // Custom replication
			{
				// A custom query produces exactly one replicator that writes to the statement's
				// table name.
				helpers.Add(new StatementReplicator(this, request.GetTableName(), request.GetCacheStatement()));
			}
			else if (request.GetCacheStatement() == null)
			{
				// use specified table
				helpers.Add(new TableReplicator(this, request.GetTable()));
			}

			// Construct the replication
			using (ItemEnumerator<TableReplicatorBase> all_log_helpers = helpers.A())
			{
				while (all_log_helpers.MoveNext())
				{
					TableReplicatorBase helper = all_log_helpers.Current;
					// Reset builds each replicator's columns, source and cache table;
					// ExcludeColumn and GetTimeColumn depend on that state.
					helper.Reset();
				}
			}

			//remove skipped tables
			if (request.GetExcludedTables().Size() > 0)
			{
				foreach (SqlTable table in request.GetExcludedTables())
				{
					ExcludeTable(helpers, table);
				}
			}
			//remove skipped columns
			if (request.GetExcludedColumns().Size() > 0)
			{
				foreach (SqlColumn column in request.GetExcludedColumns())
				{
					SqlTable table = column.GetTable();
					// Excluded columns must be written as Table.Column; a column naming a table
					// that has no replicator is silently ignored.
					if (table != null && !StringUtil.Nm(table.GetName()))
					{// the table name must be specified.
						TableReplicatorBase helper = FindReplicator(helpers, table);
						if (helper != null)
							helper.ExcludeColumn(column.GetColumnName());
					}
					else
					{
						throw ErrorFactory.N("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", new object[]{column.GetColumnName()});
					}
				}
			}

			return helpers.H();
		}

		private ColumnSet GetColumnSet(SqlTable table)
		{
			// The trailing true is passed unchanged for every table.
			return ParentConnection.d(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
		}

		private KeyValueMap<string, ColumnSet> GetSourceColumnSets(SqlStatement statement)
		{
			KeyValueMap<string, ColumnSet> phms = new KeyValueMap<string, ColumnSet>();
			foreach (SqlTable table in SqlUtilities.GetSourceTables(statement))
			{
				// Keys are lowercased valid names, the same form
				// StatementReplicator.GetTableDefinition uses for lookup.
				phms.N(table.GetValidName().ToLower(), ParentConnection.d(table.GetCatalog(), table.GetSchema(), table.GetName(), true));
			}
			return phms;
		}

		private TableInfo FindTableInfo(SqlTable table)
		{
			// The y listing is tried first and then the g listing, the same two listings
			// CreateReplicators walks; the first match is returned.
			TableInfoList cinfos = ParentConnection.y(table.GetCatalog(), table.GetSchema(), table.GetName());
			if (cinfos != null && cinfos.t() > 0)
				return cinfos.f(0);
			cinfos = ParentConnection.g(table.GetCatalog(), table.GetSchema(), table.GetName());
			if (cinfos != null && cinfos.t() > 0)
				return cinfos.f(0);
			// Neither listing matched, so the lookup ends with an error rather than returning
			// null.
			throw ErrorFactory.N("ListTables", "A table could not be found that matches {0}.", new object[]{table.GetFullName()});
		}

		private void ExcludeTable(ItemList2<TableReplicatorBase> helpers, SqlTable table)
		{
			TableReplicatorBase helper = FindReplicator(helpers, table);
			if (helper != null)
			{
				// Only the first matching replicator is removed. Example: with replicators for
				// a.Orders and b.Orders, excluding Orders removes a.Orders alone.
				helpers.Remove(helper);
				if (logger != null)
				{
					logger.Log(4, LogModules.vA.H(ParentConnection.N()), "Exclude the table '{0}'", new object[]{table.GetFullName('[', ']')});
				}
			}
			else if (logger != null)
			{
				logger.Log(2, LogModules.vA.H(ParentConnection.N()).C("Warning"), "Unable to exclude the table '{0}'. No such table included in the current Replication.", new object[]{table.GetFullName('[', ']')});
			}
		}

		/// <summary>
		/// Builds SELECT * over the source table and writes it into a cache table named prefix plus
		/// source name. Example: prefix rep_ and table Orders give rep_Orders. The new Statement
		/// carries only that table and the query; StatementReplicator.Reset reads the cache table
		/// from it.
		/// </summary>
		private TableReplicatorBase CreatePrefixedReplicator(SqlTable table, string mtp_name)
		{
			SqlSelectStatement query_statement = new SqlSelectStatement(new CustomDialect());
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			columns.Add(new SqlWildcardColumn());
			query_statement.SetTable(table);
			query_statement.SetColumns(columns);

			StatementReplicator helper = new StatementReplicator(this, table.GetName(), query_statement);
			SqlReplicateStatement replicate_statement = new SqlReplicateStatement((Dialect)null);
			SqlTable real_table = SqlTable.CreateBuilder(mtp_name + table.GetName()).Build();
			replicate_statement.SetTable(real_table);
			replicate_statement.SetCacheStatement(query_statement);
			helper.Statement = replicate_statement;
			return helper;
		}

		private DateTimeParts GetStartDate(TableReplicatorBase helper)
		{
			SqlColumn check_column = helper.GetTimeColumn();
			// A replicator with no time column never gets a start date.
			if ((object)check_column == (object)general_column_null) return null;

			// Tried in order: the configured min-date query, the configured MIN-style aggregate,
			// then the configured fixed date; each returns null when unconfigured or failing.
			DateTimeParts start_date = GetStartDateFromQuery(helper, check_column);
			if (start_date == null)
				start_date = GetStartDateFromMinFunction(helper, check_column);
			if (start_date == null)
				start_date = GetConfiguredStartDate();

			return start_date;
		}

		private DateTimeParts GetConfiguredStartDate()
		{
			// A value that fails to parse is logged at level 2 and treated as no start date.
			string mtp = AppConfig.i.GetConfigAsString(DbOptions.ReplicationStartDate, (string)null);

			// There is nothing configured.
			if (StringUtil.Nm(mtp))
				return null;

			// Let us check the configured min time stamp.
			DateTimeParts start_date = null;
			try
			{
				start_date = DateTimeParts.S(mtp);
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(2, LogModules.vA.H(ParentConnection.N()), StringUtil.CJ(e));
				}
			}

			return start_date;
		}

		private DateTimeParts GetStartDateFromMinFunction(TableReplicatorBase helper, SqlColumn mtp_column)
		{
			// Runs SELECT func(timeColumn) AS Min against the replicator's statement table and
			// reads the first value. Failures are logged and give null, so GetStartDate falls back
			// to the configured date.
			string aggregateFunc = AppConfig.i.GetConfigAsString(DbOptions.ReplicationMinFunction, (string)null);
			// There is nothing configured.
			if (StringUtil.Nm(aggregateFunc))
				return null;
			DataQueryBase statement = null;
			IResultSet rs = null;
			DateTimeParts mDate = null;
			try
			{
				SqlCollection<SqlExpression> param_columns = new SqlCollection<SqlExpression>();
				param_columns.Add(new SqlGeneralColumn(mtp_column.GetColumnName()));
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				columns.Add(new SqlFormulaColumn(aggregateFunc, "Min", param_columns));

				SqlSelectStatement selectStatement = new SqlSelectStatement((Dialect)null);
				selectStatement.SetTable(helper.GetStatement2().GetTable());
				selectStatement.SetColumns(columns);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(selectStatement);
				statement = new DataQueryBase();
				statement.SetConnection(ParentConnection);
				statement.SetParser(SqlParser.Parse(builder.Build()));
				statement.SetOptions(1);
				statement.ResolveTable();

				rs = ExecuteCacheQuery(statement);
				if (rs.Next()) // first row only
				{
					// Only DateTime and DateTimeParts values are accepted; any other type leaves
					// the result null.
					object time_obj = rs.GetValue(0, 6); // 0-based

					if (time_obj is DateTime)
					{
						mDate = new DateTimeParts((DateTime)time_obj);
					}
					else if (time_obj is DateTimeParts)
					{
						mDate = (DateTimeParts)time_obj;
					}
				}
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(2, LogModules.vA.H(ParentConnection.N()), StringUtil.CJ(e));
				}
			}
			finally
			{
				// Close failures are swallowed so they cannot hide the value already read.
				if (rs != null)
				{
					try
					{
						rs.Close();
					}
					catch (Exception){}
				}

				if (statement != null)
				{
					try
					{
						statement.CloseStatement();
					}
					catch (Exception){}
				}
			}

			return mDate;
		}

		private DateTimeParts GetStartDateFromQuery(TableReplicatorBase helper, SqlColumn time_column)
		{
			// The configured text is filled by StringUtil.Ik with arguments named table and
			// time_check_column, built from the source table and the time column, then parsed and
			// run. The first column of the first row is the start date.
			string query = AppConfig.i.GetConfigAsString(DbOptions.ReplicationMinDateQuery, (string)null);
			// There is nothing configured.
			if (StringUtil.Nm(query))
				return null;
			DataQueryBase statement = null;
			IResultSet rs = null;
			DateTimeParts startDate = null;
			try
			{
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				columns.Add(time_column);
				ArgumentList parameters = new ArgumentList();
				parameters.S("table", builder.BuildTable(helper.GetSourceTable()));
				parameters.S("time_check_column", builder.BuildColumns(columns));
				query = StringUtil.Ik(query, parameters);
				SqlParser parser = SqlParser.Parse(query);
				statement = new DataQueryBase();
				statement.SetConnection(ParentConnection);
				statement.SetParser(parser);
				statement.SetOptions(1);
				statement.ResolveTable();

				rs = ExecuteCacheQuery(statement);
				if (rs.Next()) // first row only
				{
					object time_obj = rs.GetValue(0, 6); // 0-based
					if (time_obj is DateTime)
					{
						startDate = new DateTimeParts((DateTime)time_obj);
					}
					else if (time_obj is DateTimeParts)
					{
						startDate = (DateTimeParts)time_obj;
					}
				}
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(2, LogModules.vA.H(ParentConnection.N()), StringUtil.CJ(e));
				}
			}
			finally
			{
				if (rs != null)
				{
					try
					{
						rs.Close();
					}
					catch (Exception){}
				}

				if (statement != null)
				{
					try
					{
						statement.CloseStatement();
					}
					catch (Exception){}
				}
			}

			return startDate;
		}

		private bool ShouldReplicate(DateTimeParts dt)
		{
			// A tolerance of 0 disables skipping.
			if (cacheTolerance == 0)
				return true;
			// Dropping or truncating reloads everything, so tolerance never applies.
			if (options.DropExisting || options.WithTruncate)
				return true;

			// We force to replicate all the data when the last_date is null.
			if (dt == null)
				return true;

			try
			{
				// The table is skipped when DateTimeParts.i().P(dt, 3) is below cacheTolerance; an
				// exception from that check counts as "replicate".
				if (DateTimeParts.i().P(dt, 3) < cacheTolerance) // should be skipped?
					return false;
			}
			catch (Exception) {}

			return true;
		}

		private DateTimeParts GetReplicateStartDate(TableReplicatorBase helper)
		{
			// Without a time column there is no window to start, so the statement-level start date
			// is withheld.
			if ((object)helper.GetTimeColumn() == (object)general_column_null) return null;
			return replicate_start_date;
		}

		/// <summary>
		/// Returns null, meaning no upper bound, when duration is 0 or less or dt is null.
		/// Otherwise a copy of dt is advanced by o(duration). If Z places it below
		/// replicate_end_date, the copy is returned; otherwise replicate_end_date itself is
		/// returned, and IntervalState.Advance then stops. With no end date, a copy not below
		/// DateTimeParts.i() gives null, so the last page has no upper bound.
		/// </summary>
		private DateTimeParts GetNextEnd(DateTimeParts dt, int duration)
		{
			if (duration > 0)
			{
				if (dt != null)
				{
					DateTimeParts next_dt = new DateTimeParts(dt.WB());
					next_dt.o(duration);
					if (replicate_end_date != null)
					{
						if (next_dt.Z(replicate_end_date) < 0)
							return next_dt;
						else
							return replicate_end_date;
					}
					else
					{
						if (next_dt.Z(DateTimeParts.i()) < 0)
							return next_dt;
						else
							return null;
					}
				}
			}
			return null;
		}

		private ReplicateSession GetReplicateSession()
		{
			if (smart_replicator == null)
			{
				// The session is tied to sync_manager.m(), so the status table must exist before
				// the first call.
				smart_replicator = new ReplicateSession(ParentConnection, sync_manager.m(), options);
			}
			return smart_replicator;
		}

		private IResultSet ExecuteUpgrade(SqlReplicateStatement statement)
		{
			ReplicateSession smart_replicator = GetReplicateSession();
			// The upgrade's count is wrapped as a rows-affected result so ExecuteStatement can sum
			// it.
			return new ResultFactory(ParentConnection, null).H(smart_replicator.S(statement, sync_manager.i(), sync_manager.l())).W();
		}

		private IResultSet ExecuteCacheQuery(StatementBase statement)
		{
			try
			{
				if (logger != null)
				{
					logger.Log(1, LogModules.z.H(ParentConnection.N()), LogMessages.Format("Executing cache query: [{0}]", new object[]{statement.GetParser().GetOriginal()}));
				}
				long start = Clock.t();

				// Paged statements are given S(1) before execution.
				if (statement is PagedStatement)
				{
					((PagedStatement)statement).S(1);
				}

				// Each call runs with a fresh, empty parameter collection.
				IResultSet result = statement.ExecuteQuery2(new QueryParameterCollection());

				if (logger != null)
				{
					logger.Log(1, LogModules.vA.H(ParentConnection.N()), LogMessages.Format("Success: ({0} ms)", new object[]{Clock.t()-start}));
				}

				return result;
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(1, LogModules.vA.H(ParentConnection.N()), LogMessages.Format("Error: {0}", new object[]{StringUtil.CJ(e)}));
				}
				// The error is logged here and then rethrown to the caller.
				throw;
			}
		}

		// In: batch, helper
		// Out: number of row processed
		private int ExecuteReplicateCommand(CacheStatementExecutor batch, ReplicateCommand helper)
		{
			IResultSet rs = null;
			try
			{
				// Parameters are rebuilt for each call, so the bound values match this command's
				// window.
				rs = ExecuteBatch(batch, helper.BuildParameters());
				ResultReader func_callback = new ResultReader(rs);

				// Only the first result row is read; its values are copied onto the command, and
				// the caller reads errorMessage after return.
				func_callback.ReadRow();
				// Only return the row count.
				helper.lastModified = func_callback.LastRecordTime;
				helper.recordCount = func_callback.AffectedRows;
				helper.errorMessage = func_callback.ErrorMessage;
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(1, LogModules.z.H(ParentConnection.N()), StringUtil.CJ(e));
				}
				throw;
			}
			finally
			{
				// The result set is closed even when reading fails; a close error is swallowed.
				if (rs != null)
				{
					try
					{
						rs.Close();
					}
					catch (Exception){}
				}
			}
			return helper.recordCount;
		}

		private TableLock AcquireTableLock(SqlTable table)
		{
			TableLock replicate_lock = TableLock.N(table.GetFullName(), 0);
			// The wait comes from the ReplicateWaitTime connection property; the default
			// 20*60*1000 is 1,200,000 ms, 20 minutes.
			int timeout_millisecs = StringUtil.Tk(ParentConnection.GetConnectionProperty("ReplicateWaitTime"), 20*60*1000);
			replicate_lock.OUO(timeout_millisecs);
			return replicate_lock;
		}

		private void ReleaseTableLock(TableLock replicate_lock)
		{
			// Accepts null, because ExecuteStatement's finally runs even when acquiring the lock
			// threw.
			if (replicate_lock != null)
				replicate_lock.OVp();
		}

		private CacheStatementExecutor CreateBatch()
		{
			// A single executor is reused for every page and every deleted-rows command of a
			// table; PrepareReplicate and PrepareDelete reconfigure it each time.
			CacheStatementExecutor request = new CacheStatementExecutor(false);
			if (original_connection != null)
				request.SetDataAccess((IDataAccess)original_connection);
			return request;
		}

		private KeyValueMap<string, string> GetMetaInfo(CacheConnection src_c)
		{
			// read meta
			if (this.metainfo == null)
			{
				this.metainfo = new KeyValueMap<string, string>();
				// Metadata is read only when Ma().R holds; otherwise the cached map stays empty.
				if (src_c.Ma().R)
				{
					SqlParser parser = SqlParser.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
					IDataStatement meta_stmt = null;
					IResultSet result = null;
					try
					{
						meta_stmt = src_c.CreateStatement(new SQLQuery(parser, 1));
						result = src_c.ExecuteQuery(meta_stmt, null, 0);
						while (result.Next())
						{
							// Both columns are read as strings; rows with a null value are left
							// out.
							string key = (string)result.GetValue(0, 16);
							string value = (string)result.GetValue(1, 16);
							if (value != null)
								this.metainfo.N(key, value);
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						if (result != null)
						{
							try
							{
								result.Close();
							}
							catch (Exception){}
						}
						if (meta_stmt != null)
						{
							try
							{
								meta_stmt.Close();
							}
							catch (Exception){}
						}
					}
				}
			}
			return this.metainfo;
		}

		private static ReplicationOptions CreateDefaultOptions(KeyValueMap<string, string> metainfo)
		{
			ReplicationOptions help;
			// PREFERRED_CACHE_OPTIONS is parsed into its own map and turned into options with an
			// empty connection string and no further defaults.
			if (metainfo.ContainsKey("PREFERRED_CACHE_OPTIONS"))
			{
				KeyValueMap<string, string> param_table = new KeyValueMap<string, string>();
				string preferred_replicate_options = metainfo.N("PREFERRED_CACHE_OPTIONS");
				if (!StringUtil.Nm(preferred_replicate_options))
					ReplicationOptions.ParseOptionsInto(preferred_replicate_options, param_table);
				help = ReplicationOptions.FromConnectionString("", param_table, null);
			}
			else
			{
				help = new ReplicationOptions();
			}

			if (metainfo.ContainsKey("SQL_CAP"))
			{
				string full_capabilities = metainfo.N("SQL_CAP");
				// When TE returns -1 for DELETE in the Nf result of SQL_CAP split at commas,
				// deleted-row handling is switched off in the defaults.
				if (!StringUtil.Nm(full_capabilities) && StringUtil.TE(StringUtil.Nf(full_capabilities, ','), "DELETE") == -1)
				{
					help.SkipDeleted = true;
					help.DeletionBehavior = "SkipDelete";
				}
			}
			return help;
		}

		private static TableReplicatorBase FindReplicator(ItemList2<TableReplicatorBase> helpers, SqlTable table)
		{
			using (ItemEnumerator<TableReplicatorBase> all_helpers = helpers.A())
			{
				while (all_helpers.MoveNext())
				{
					TableReplicatorBase helper = all_helpers.Current;
					SqlTable helper_table = helper.Table;
					// Catalog and schema are compared only when the searched table names them; a
					// bare name matches a replicator in any catalog or schema.
					if (table.GetCatalog() != null && !StringUtil.TL(table.GetCatalog(), helper_table.GetCatalog()))
						continue; // different catalog
					if (table.GetSchema() != null && !StringUtil.TL(table.GetSchema(), helper_table.GetSchema()))
						continue; // different schema
					if (StringUtil.TL(table.GetName(), helper_table.GetName())) // same simple table name
						return helper;
				}
			}
			return null;
		}

		private static KeyValueMap<string, string> ParseCacheOptions(SqlCollection<SqlCacheOption> replicate_options)
		{
			KeyValueMap<string, string> p = null;
			// Returns null, not an empty map, when the statement has no options.
			if (replicate_options != null && replicate_options.Size() > 0)
			{
				p = new KeyValueMap<string, string>();
				foreach (SqlCacheOption opt in replicate_options)
				{
					// Values are evaluated to strings with an empty-string default.
					p.N(opt.GetOpName().ToLower() /* case-insensitive attribute name */, opt.GetOpValue().Evaluate().GetValueAsString(""));
				}
			}
			return p;
		}

		/// <summary>
		/// Replicates a single source into a cache table.
		/// </summary>
		internal abstract class TableReplicatorBase
		{
			/// <summary>
			/// Identity used by FindReplicator for exclusions; StatementReplicator sets only its
			/// name.
			/// </summary>
			public SqlTable Table = null;
			/// <summary>
			/// Status-table key and source of column definitions; it starts as the parser's
			/// replicate statement and subclasses replace it.
			/// </summary>
			public SqlReplicateStatement Statement = null;
			protected SqlTable sourceTable = null;
			protected SqlTable cacheTable = null;
			protected SqlCollection<SqlColumn> columns = null;
			protected ReplicateStatementExecutor owner = null;
			protected ILogger logger = null;
			protected ReplicationOptions options = null;
			/// <summary>
			/// Reset by both Reset and ReplicateTable, so counts cover only the latest run.
			/// </summary>
			protected int recordsAffected = 0;
			protected int deletedCount = 0;
			/// <summary>
			/// Null until GetTimeColumn first runs; Reset clears it so it is looked up again
			/// against the rebuilt columns.
			/// </summary>
			protected SqlColumn timeColumn = null;

			public abstract void ExcludeColumn(string column);
			//The table the rows are read from.
			public abstract SqlTable GetSourceTable();
			//The statement that finds the rows that need updating or inserting.
			public abstract SqlStatement GetStatement2();
			//The name of the table we'll copy to.
			public abstract SqlTable GetCacheTable();
			//Figure out the column from the statement that should be used to limit the amount of data found.
			public abstract SqlColumn GetTimeColumn();
			//Return the metadata for the given table.
			protected abstract ColumnSet GetTableDefinition(SqlTable table);

			protected TableReplicatorBase(ReplicateStatementExecutor connection, SqlTable table)
			{
				owner = connection;
				Table = table;
				logger = owner.ParentConnection.GetLogger();
				// Captures the executor's options reference at construction, which is why
				// replicators are built only after ResolveTable.
				options = owner.options;
				Statement = connection.GetParser().GetReplicate();
			}

			public int GetAffected()
			{
				return recordsAffected;
			}

			public int GetDeleted()
			{
				return deletedCount;
			}

			/// <summary>
			/// Subclasses rebuild their columns and tables, then call this last, so the cleared
			/// time column is found again from the new state.
			/// </summary>
			public virtual void Reset()
			{
				recordsAffected = 0;
				deletedCount = 0;
				timeColumn = null;
			}

			/// <summary>
			/// Replicates one target page by page and returns the cumulative rows affected. Status
			/// is read only when a status table exists and the run neither drops nor truncates.
			/// Without status, the first page starts from the configured or computed start date.
			/// Each page first runs its deleted-rows command, then the replicate command, and
			/// writes status before the window moves.
			/// </summary>
			public int ReplicateTable(string guid, QueryParameterCollection request)
			{
				DateTimeParts start = DateTimeParts.i();
				recordsAffected = 0;
				deletedCount = 0;

				DateTimeParts last_timestamp = null;
				DateTimeParts current_timestamp = null;
				bool has_status = false;

				if (owner.sync_manager != null && !options.DropExisting && !options.WithTruncate)
				{
					owner.sync_manager.S(Statement);
					// The sync manager is first given this Statement; when its S() check then
					// passes, K() and u() supply the last and current timestamps, and deleted-row
					// commands become possible.
					if (owner.sync_manager.S())
					{
						has_status = true;
						last_timestamp = owner.sync_manager.K();
						current_timestamp = owner.sync_manager.u();
					}
				}
				if (!owner.ShouldReplicate(last_timestamp))
				{
					if (logger != null)
					{
						logger.Log(2, LogModules.z.H(owner.ParentConnection.N()), "LastModifiedTime, '{0}' is within Cache Tolerance. Skipping Replicate command.", new object[]{current_timestamp == null ? "" : last_timestamp.ToString()});
					}
					return 0;
				}

				bool should_clear_for_each = false;
				// Decides the first window from the last timestamp; without intervals it yields a
				// single unbounded page.
				IntervalState apply_try = new IntervalState(this, current_timestamp);

				CacheStatementExecutor batch = owner.CreateBatch();

				// A null command, meaning no columns, skips the loop and the method returns 0.
				ReplicateCommand selected = BuildReplicateCommand(apply_try, request);
				ReplicateCommand selected_deleted = null;
				if (has_status)
				{
					selected_deleted = BuildDeletedCommand(apply_try);
				}

				try
				{
					while (selected != null)
					{
						// A removed cache key aborts between pages; the catch below still records
						// the error status.
						if (guid != null && !CacheKeyStore.N(guid))
						{// on cancel to break the replication loop
							throw new Exception("Operation interrupted.");
						}
						if (selected_deleted != null)
						{
							// handle any deletion of old records.
							try
							{
								PrepareDelete(batch, guid, selected_deleted);
								owner.ExecuteReplicateCommand(batch, selected_deleted);
							}
							catch (Exception)
							{
								// With ReplicateIgnoreDeletedErrors, a failed deletion pass is
								// dropped and the page's replicate command still runs.
								if (!options.ReplicateIgnoreDeletedErrors)
									throw;
							}
						}

						PrepareReplicate(batch, guid, selected);
						// From the second page on, bit 1 is cleared from a (unless aqn), n and S
						// after PrepareReplicate. Anything those bits request, such as the S bit
						// ApplyOptions sets for WithTruncate, happens for the first page only.
						// Example: n goes from 59 to 58, and a from 3 to 2.
						if (should_clear_for_each)
						{
							if (!batch.Options2.aqn)
								batch.Options2.a = batch.Options2.a & (~1);
							batch.Options2.n = batch.Options2.n & (~1);
							batch.Options2.S = batch.Options2.S & (~1);
							batch.Options2.aqi = true;
						}

						recordsAffected = recordsAffected + owner.ExecuteReplicateCommand(batch, selected);

						// An error reported in the callback row fails the whole table, even though
						// rows from earlier pages are already counted.
						if (!StringUtil.Nm(selected.errorMessage))
							throw new Exception(selected.errorMessage);

						if (owner.sync_manager != null)
						{
							owner.UpdateSyncStatus(Statement, recordsAffected, selected.recordCount, start, selected.upperBoundValue, selected.lastModified, selected.errorMessage, timeColumn);
						}

						// Advance returns false once the window has reached its upper limit.
						if (!apply_try.Advance()) // no more page
							break;

						selected = BuildReplicateCommand(apply_try, request);
						if (has_status)
						{
							selected_deleted = BuildDeletedCommand(apply_try);
						}
						// Each page's status uses its own start time.
						start = DateTimeParts.i();
						should_clear_for_each = true;
					}
					return recordsAffected;
				}
				catch (Exception e)
				{
					// A failure is written as an E status for the page that was running, and then
					// rethrown.
					if (selected != null && owner.sync_manager != null)
					{
						selected.errorMessage = StringUtil.CJ(e);
						owner.UpdateSyncStatus(Statement, recordsAffected, selected.recordCount, start, selected.upperBoundValue, selected.lastModified, selected.errorMessage, timeColumn);
					}
					throw;
				}
				finally
				{
					// Let's do the clean-up work.
					try
					{
						// Closing the shared batch executor cannot mask the original exception.
						batch.CloseStatement();
					}
					catch (Exception){}
				}
			}

			protected SqlTable CreateTableCopy(SqlTable source_table)
			{
				// Rebuilding from the three name parts drops any alias and gives a table object
				// separate from the caller's.
				return SqlTable.CreateBuilder(source_table.GetCatalog(), source_table.GetSchema(), source_table.GetName()).Build();
			}

			/**
			 * Find out the PK of the given table
			 * @param the table we want to find PK for
			 * @return the PK columns of the given table
			 */
			protected string[] GetPrimaryKeyColumns(SqlTable table)
			{
				string[] primary_key_names = null;
				try
				{
					// Rows are placed by their 1-based key sequence. Example: key seqs 2 for B and
					// 1 for A give [A, B]. On any failure, including a null table from a join
					// query, the error is logged and the array may be null or only partly filled.
					PrimaryKeyInfo[] pkcinfos = owner.ParentConnection.f(table.GetCatalog(), table.GetSchema(), table.GetName());
					primary_key_names = new string[pkcinfos.Length];
					for (int i = 0; i < pkcinfos.Length; i++)
					{
						int pos = pkcinfos[i].GetKeySeq();
						primary_key_names[pos-1] = pkcinfos[i].GetColumnName();
					}
				}
				catch (Exception e)
				{
					if (logger != null)
					{
						logger.Log(2, LogModules.z.H(owner.ParentConnection.N()), "ErrorMessage.ERR_GET_PK" + StringUtil.CJ(e));
					}
				}
				return primary_key_names;
			}

			protected SqlColumn ApplyCaseToColumn(SqlColumn column)
			{
				bool to_uppercase = options.StoresUpperCaseIdentifiers;
				bool to_lowercase = options.StoresLowerCaseIdentifiers;

				// Uppercase wins when both options are set.
				if (to_uppercase || to_lowercase)
				{
					// If we change the destination we need to change the alias as well.
					if (column is SqlGeneralColumn && !(column is SqlWildcardColumn))
					{
						string destination_name = column.GetColumnName();
						if (column.HasAlias())
						{
							destination_name = column.GetAlias();
						}
						string modified_name = ApplyCase(destination_name, to_uppercase, to_lowercase);
						column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), modified_name, column.GetValueExpr(), true);
					}
					else if (column is SqlFormulaColumn)
					{
						SqlFormulaColumn formula_col = (SqlFormulaColumn)column;
						// Formula and constant columns change only when they already have an
						// alias.
						if (formula_col.HasAlias())
						{
							string modified_name = ApplyCase(column.GetAlias(), to_uppercase, to_lowercase);
							column = new SqlFormulaColumn(formula_col.GetColumnName(), modified_name, formula_col.GetParameters(), true, formula_col.GetOverClause());
						}
					}
					else if (column is SqlConstantColumn)
					{
						SqlConstantColumn constant_column = (SqlConstantColumn)column;
						if (constant_column.HasAlias())
						{
							column = new SqlConstantColumn(ApplyCase(column.GetAlias(), to_uppercase, to_lowercase), (SqlValueExpression)constant_column.GetExpr());
						}
					}
				}
				return column;
			}

			protected SqlTable ApplyCaseToTable(SqlTable table)
			{
				bool to_uppercase = options.StoresUpperCaseIdentifiers;
				bool to_lowercase = options.StoresLowerCaseIdentifiers;
				if (to_uppercase || to_lowercase)
				{
					// Catalog, schema and name are all cased, and the rebuilt table has no alias.
					string processed_catalog = ApplyCase(table.GetCatalog(), to_uppercase, to_lowercase);
					string processed_schema = ApplyCase(table.GetSchema(), to_uppercase, to_lowercase);
					string processed_name = ApplyCase(table.GetName(), to_uppercase, to_lowercase);
					return SqlTable.CreateBuilder(processed_catalog, processed_schema, processed_name).Build();
				}
				return table;
			}

			private bool UseIntervals(DateTimeParts start_date)
			{
				// Intervals are used only when partial replication is allowed and the target has a
				// time column.
				if (options.IgnorePartialReplicate)
					return false;
				if ((object)GetTimeColumn() == (object)general_column_null) return false;

				SqlStatement qs = GetStatement2();
				// Queries over more than one table always page, whatever the start date.
				if (qs is SqlSelectStatement && ((SqlSelectStatement)qs).GetTables().Size() > 1)
					return true;

				// On a first run (no last timestamp), tables listed in
				// IgnoreIntervalsOnInitialReplicate are copied in one pass; the listed names match
				// the statement's table name case-insensitively and exactly.
				if (start_date == null)
				{
					string table_name = qs.GetTable().GetName().ToLower();
					string[] no_extractIRT_tables = AppConfig.i.GetConfigAsStringArray(DbOptions.IgnoreIntervalsOnInitialReplicate);
					if (no_extractIRT_tables != null)
					{
						foreach (string no_extractIRT_table in no_extractIRT_tables)
						{
							if (no_extractIRT_table.ToLower().Equals(table_name))
							{
								return false;
							}
						}
					}
				}
				return true;
			}

			private ReplicateCommand BuildReplicateCommand(IntervalState apply_try, QueryParameterCollection target_request)
			{
				// A statement with no columns yields no command, which ends replication of this
				// target.
				if (GetStatement2().GetColumns().Size() == 0)
				{
					return null;
				}

				SqlCacheStatement target = new SqlCacheStatement((Dialect)null);
				target.SetTable(GetCacheTable());

				// The statement is cloned so the window conditions added below never build up on
				// the replicator's own statement across pages.
				SqlStatement qs = (SqlStatement)GetStatement2().Clone();
				SqlColumn end_check_column = GetTimeColumn();
				if ((object)end_check_column != (object)general_column_null)
				{
					// The user's WHERE clause must not use the time column, since the window
					// conditions below filter on it.
					CheckCriteria(GetStatement2().GetCriteria(), end_check_column.GetColumnName());
					if (apply_try.currentStart != null)
					{
						// Lower bound against @replparam1 and optional upper bound against
						// @replparam2. Example: the first page of a first run is >= S and <= E1;
						// the next is > E1 and <= E2, so the boundary row E1 is not read twice.
						qs.AddCondition(new SqlCriteria(end_check_column, apply_try.lowerOperator, new SqlValueExpression("@replparam1")));
						if (apply_try.nextEnd != null)
						{
							qs.AddCondition(new SqlCriteria(end_check_column, apply_try.upperOperator, new SqlValueExpression("@replparam2")));
						}
					}
				}

				target.SetCacheStatement(qs);

				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(target);
				return new ReplicateCommand(SqlParser.Parse(builder.Build()), apply_try.currentStart, apply_try.nextEnd, target_request);
			}

			private ReplicateCommand BuildDeletedCommand(IntervalState apply_try)
			{
				// Deleted-row commands need the ReplicationSupportDeleted config flag, a window
				// start, a time column, a single source table, and no skip-delete, drop or
				// truncate mode.
				if (!AppConfig.i.GetConfigAsBoolean(DbOptions.ReplicationSupportDeleted, false))
					return null;
				if (apply_try.currentStart == null)
					return null;

				if (options.SkipDeleted || StringUtil.TL(options.DeletionBehavior, "SkipDelete") || options.DropExisting || options.WithTruncate)
				{
					if (options.SkipDeleted || StringUtil.TL(options.DeletionBehavior, "SkipDelete"))
					{
						if (logger != null)
						{
							logger.Log(2, LogModules.z.H(owner.ParentConnection.N()), "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.");
						}
					}
					return null;
				}

				SqlColumn end_check_column = GetTimeColumn();
				if ((object)end_check_column == (object)general_column_null)
					return null;

				SqlTable table = GetSourceTable();
				if (table == null)
					return null;

				// Try to judge if the native provider supports retrieving the deleted data?
				TableInfo tinfo = owner.FindTableInfo(table);
				// The provider can opt out through a SupportGetDeleted extra-info value; a missing
				// value counts as true.
				if (tinfo != null && !StringUtil.Tx(tinfo.GetExtraInfo("SupportGetDeleted"), true))
				{
					return null;
				}

				if (table.HasAlias())
				{
					// The alias is dropped so the deleted-rows statement names the plain table.
					table = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).Build(); // strip off alias
				}
				SqlGetDeletedStatement qs = new SqlGetDeletedStatement((Dialect)null);
				qs.SetTable(table);
				qs.SetCriteria(new SqlCriteria(end_check_column, apply_try.lowerOperator, new SqlValueExpression("@replparam1")));
				if (apply_try.nextEnd != null)
				{
					qs.AddCondition(new SqlCriteria(end_check_column, apply_try.upperOperator, new SqlValueExpression("@replparam2")));
				}

				SqlCacheStatement target = new SqlCacheStatement((Dialect)null);
				target.SetTable(GetCacheTable());
				target.SetCacheStatement(qs);
				string str2 = SqlBuilder.CreateBuilder().Build(target);
				// No caller parameters are passed, so only the window values are bound.
				return new ReplicateCommand(SqlParser.Parse(str2), apply_try.currentStart, apply_try.nextEnd, null);
			}

			private void PrepareReplicate(CacheStatementExecutor connection, string guid, ReplicateCommand statement)
			{
				if (statement != null)
				{
					connection.SetConnection(owner.ParentConnection);
					connection.SetParser(statement.parser);
					// Column definitions come from this replicator's Statement.
					connection.SetColumnDefinitions(this.Statement.GetColumnDefinitions());
					connection.SetOptions(1);
					connection.SetTransformEvents(owner.ParentConnection.QY());
					connection.SetDataAccess((IDataAccess)owner.original_connection);
					CacheOptions option = new CacheOptions();
					ApplyOptions(option);
					// Dropping or truncating turns aqi off, overriding the true set by
					// ApplyOptions.
					if (options.DropExisting || options.WithTruncate)
					{
						option.aqi = false;
					}
					option.s = guid;
					// R is set only when the window has an upper bound.
					option.R = statement.upperBoundValue != null;
					// Key columns from an earlier page are carried over, so the key lookup runs
					// only once per table for a reused executor.
					if (connection.Options2 != null && connection.Options2.aqt != null)
					{
						option.aqt = connection.Options2.aqt;
					}
					else
					{
						option.aqt = this.GetPrimaryKeyColumns(GetSourceTable());
					}
					connection.Options2 = option;
					connection.ResolveTable();
				}
			}

			private void PrepareDelete(CacheStatementExecutor connection, string guid, ReplicateCommand statement)
			{
				if (statement != null)
				{
					connection.SetConnection(owner.ParentConnection);
					connection.SetParser(statement.parser);
					connection.SetOptions(1);
					connection.SetTransformEvents(owner.ParentConnection.QY());
					connection.SetDataAccess((IDataAccess)owner.original_connection);
					CacheOptions option = new CacheOptions();
					ApplyOptions(option);
					// Overrides the a value of 3 from ApplyOptions with 4 for deleted-rows
					// commands, and sets R whether or not an upper bound exists.
					option.a = 4;
					option.s = guid;
					option.R = true;
					connection.Options2 = option;
					connection.ResolveTable();
				}
			}

			private void CheckCriteria(SqlExpression criteria, string check_column)
			{
				// Walks AND/OR and NOT nodes down to each comparison; other expression kinds are
				// not inspected.
				if (criteria != null)
				{
					if (criteria is SqlCondition)
					{
						SqlCondition condition = (SqlCondition)criteria;
						CheckCriteria(condition.GetLeft(), check_column);
						CheckCriteria(condition.GetRight(), check_column);
					}
					else if (criteria is SqlConditionNot)
					{
						SqlConditionNot condition = (SqlConditionNot)criteria;
						CheckCriteria(condition.GetCondition(), check_column);
					}
					else if (criteria is SqlCriteria)
					{
						SqlCriteria condition = (SqlCriteria)criteria;
						CheckExpression(condition.GetLeft(), check_column);
						CheckExpression(condition.GetRight(), check_column);
					}
				}
			}

			private void CheckExpression(SqlExpression expr, string check_column)
			{
				if (expr != null)
				{
					if (expr is SqlColumn)
					{
						// Only a direct column operand is matched, by name and without regard to
						// its table.
						if (StringUtil.TL(((SqlColumn)expr).GetColumnName(), check_column))
						{
							throw ErrorFactory.N("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", new object[]{check_column});
						}
					}
				}
			}

			private void ApplyOptions(CacheOptions option)
			{
				ReplicationOptions opt = options;
				// Builds a fresh CacheOptions from ReplicationOptions. Example for S: WithTruncate
				// with AutoTruncateBinary gives 1 | 8 = 9. With DropExisting set, WithTruncate
				// adds nothing to S.
				option.a = 3;
				if (opt.AlterSchema && opt.DropExisting)
					option.n = 59;
				else if (opt.AlterSchema && !opt.DropExisting)
					option.n = 58;
				else if (!opt.AlterSchema && opt.DropExisting)
					option.n = 59;
				else //default
					option.n = (0);

				option.S = 0;
				if (opt.WithTruncate && !opt.DropExisting)
					option.S = option.S | 1;
				if (opt.AutoTruncateStrings)
					option.S = option.S | 2;
				if (opt.ReplaceInvalidDatesWithNull)
					option.S = option.S | 4;
				if (opt.AutoTruncateBinary)
					option.S = option.S | 8;

				// k is 1 for uppercase, 2 for lowercase and 0 otherwise; uppercase wins when both
				// are set.
				if (opt.StoresUpperCaseIdentifiers)
					option.k = 1;
				else if (opt.StoresLowerCaseIdentifiers)
					option.k = 2;
				else
					option.k = 0;

				if (opt.TreatWarningAsError != null)
				{
					for (int i = 0; i < opt.TreatWarningAsError.Length; i++)
					{
						// Only the DATA_TRUNCATE entry has an effect here; it sets bit 1 of aqj.
						if (StringUtil.TL(opt.TreatWarningAsError[i], "DATA_TRUNCATE"))
						{
							option.aqj = option.aqj | 1;
						}
					}
				}
				option.w = opt.DisableBackup ? 0 : 1;
				option.H = opt.BatchSize;
				option.m = false;
				option.Q = opt.ColumnNameMaxSize;
				option.V = opt.CommandTimeout;
				option.u = true;
				option.aqi = true;
				option.B = opt.jkc;
				option.X = opt.jkd;
				option.aqh = opt.BytesPerCharacter;
				// W carries the time column's name, or null when there is none.
				option.W = (object)GetTimeColumn() == (object)general_column_null ? null : GetTimeColumn().GetColumnName();
				option.aqf = opt.TransactionSize;
				// Cleared here; the Prepare methods set the run's key afterwards.
				option.s = null;
				option.v = !opt.ColumnNameIncludeVowels;
				option.i = opt.TempTableSuffix;
				option.I = opt.MergeAlways;
				option.aqk = opt.CustomizedDatetimeFormat;
				option.aql = opt.Culture;
				option.aqm = opt.StoreGMTDateTime;
				option.O = opt.DeletionBehavior;
				option.aqn = opt.UseSourceSchemaInMerge;
			}

			private string ApplyCase(string name, bool to_uppercase, bool to_lowercase)
			{
				string ret = name;
				// Names that fail the Nm check are returned unchanged.
				if (StringUtil.Nm(name)) return name;
				if (to_uppercase)
					return ret.ToUpper();
				if (to_lowercase)
					return ret.ToLower();

				return ret;
			}

			/// <summary>
			/// The time interval of the current replication page.
			/// </summary>
			private sealed class IntervalState
			{
				/// <summary>
				/// Holds the window bounds and comparison operators that BuildReplicateCommand and
				/// BuildDeletedCommand turn into conditions.
				/// </summary>
				private TableReplicatorBase replicator;
				public DateTimeParts currentStart;
				public DateTimeParts nextEnd;
				public ComparisonType lowerOperator;
				public ComparisonType upperOperator;

				public IntervalState(TableReplicatorBase replicator, DateTimeParts last_timestamp)
				{
					this.replicator = replicator;
					// Defaults are > on the lower bound and <= on the upper bound.
					lowerOperator = ComparisonType.BIGGER;
					upperOperator = ComparisonType.SMALLER_EQUAL;
					if (replicator.UseIntervals(last_timestamp))
					{
						// When intervals are off, currentStart stays null, so no bounds are added
						// and Advance ends after one page.
						currentStart = last_timestamp;
						if (currentStart == null)
						{
							// With no last timestamp the first window includes its start value
							// (>=), which comes from the statement's start date or else from
							// GetStartDate.
							lowerOperator = ComparisonType.BIGGER_EQUAL;
							currentStart = replicator.owner.GetReplicateStartDate(replicator);
						}
						if (currentStart == null)
						{
							currentStart = replicator.owner.GetStartDate(replicator);
						}
						if (currentStart != null)
						{
							// If no start could be found, nextEnd also stays null and the single
							// page has no bounds.
							nextEnd = replicator.owner.GetNextEnd(currentStart, replicator.options.ReplicateIntervalMinutes());
						}
					}
				}

				public bool Advance()
				{
					if (nextEnd == null)
						return false;
					// Paging stops once the upper bound has reached replicate_end_date according
					// to Z.
					if (nextEnd != null && replicator.owner.replicate_end_date != null && nextEnd.Z(replicator.owner.replicate_end_date) >= 0)
						return false;
					// The old upper bound becomes the new exclusive lower bound, and the next
					// upper bound is computed from it.
					currentStart = nextEnd;
					if (currentStart != null)
					{
						lowerOperator = ComparisonType.BIGGER;
						nextEnd = replicator.owner.GetNextEnd(currentStart, replicator.options.ReplicateIntervalMinutes());
					}
					return true;
				}
			}
		}
		/// <summary>
		/// Replicates a single table.
		/// </summary>
		internal sealed class TableReplicator : TableReplicatorBase
		{
			private ColumnSet column_set;
			private SqlSelectStatement select_statement;

			public TableReplicator(ReplicateStatementExecutor connection, SqlTable table) : base(connection, table)
			{
				// Each table gets its own Statement, keyed by its table but sharing the parsed
				// statement's options and column definitions.
				Statement = new SqlReplicateStatement((Dialect)null);
				Statement.SetTable(table);
				Statement.SetOptions(connection.GetParser().GetReplicate().GetOptions());
				Statement.SetColumnDefinitions(connection.GetParser().GetReplicate().GetColumnDefinitions());
			}

			public override void Reset()
			{
				column_set = owner.GetColumnSet(this.Table);
				sourceTable = CreateTableCopy(this.Table);
				columns = new SqlCollection<SqlColumn>();
				// Without excluded columns a single wildcard is used; with exclusions every
				// non-pseudo column is listed by name so that ExcludeColumn can remove individual
				// entries.
				if (((SqlReplicateStatement)owner.GetParser().GetStatement()).GetExcludedColumns().Count == 0)
				{
					columns.Add(ApplyCaseToColumn(new SqlWildcardColumn()));
				}
				else
				{
					foreach (ColumnInfo column in column_set.N())
					{
						if (!StringUtil.Tx(column.GetExtraInfo("IsPseudoColumn"), false))
							columns.Add(ApplyCaseToColumn(new SqlGeneralColumn(CreateTableCopy(this.Table), column.GetColumnName())));
					}
				}

				select_statement = new SqlSelectStatement((Dialect)null);
				select_statement.SetTable(sourceTable);
				select_statement.SetColumns(columns);

				string name = this.Table.GetName();
				// Only the source name is kept for the cache table. Example: dbo.Orders caches to
				// Orders, or ORDERS with uppercase identifiers.
				cacheTable = ApplyCaseToTable(SqlTable.CreateBuilder(name).Build());

				base.Reset();
			}

			public override void ExcludeColumn(string column)
			{
				SqlColumn target_column = FindColumn(column);
				if (target_column != null)
				{
					// Names not in the explicit list are ignored, which covers every name when the
					// list is the wildcard.
					columns.Remove(target_column);
				}
			}

			public override SqlTable GetSourceTable()
			{
				return sourceTable;
			}

			public override SqlStatement GetStatement2()
			{
				return select_statement;
			}

			public override SqlTable GetCacheTable()
			{
				return cacheTable;
			}

			public override SqlColumn GetTimeColumn()
			{
				if (timeColumn == null)
				{
					// Candidate names come from HashUtil.X; the first one accepted by info.y
					// becomes the time column, unqualified.
					string[] primary_key_names = HashUtil.X((IDataConnection)owner.ParentConnection, this.Table, owner.logger);
					ColumnSet info = GetTableDefinition(null);
					foreach (string key in primary_key_names)
					{
						if (info.y(key))
						{
							timeColumn = new SqlGeneralColumn(key);
							break; // return the first only
						}
					}
					if (timeColumn == null)
						timeColumn = general_column_null;
				}
				return timeColumn;
			}

			protected override ColumnSet GetTableDefinition(SqlTable unused)
			{
				return column_set;
			}

			private SqlColumn FindColumn(string column)
			{
				foreach (SqlColumn c in columns)
				{
					if (StringUtil.TL(column, c.GetColumnName()))
						return c;
				}
				return null;
			}
		}
		/// <summary>
		/// Replicates everything returned by the query statement.
		/// </summary>
		internal sealed class StatementReplicator : TableReplicatorBase
		{
			private SqlStatement query_statement;
			private KeyValueMap<string, ColumnSet> column_sets;

			public StatementReplicator(ReplicateStatementExecutor connection, string table, SqlStatement statement) : base(connection, SqlTable.CreateBuilder(table).Build())
			{
				query_statement = statement;
			}

			public override void Reset()
			{
				// Column sets are looked up for every source table of the query, keyed the way
				// GetTableDefinition looks them up.
				column_sets = owner.GetSourceColumnSets(query_statement);
				columns = new SqlCollection<SqlColumn>();
				foreach (SqlColumn column in query_statement.GetColumns())
				{
					// Create a copy of the column...
					columns.Add(ApplyCaseToColumn((SqlColumn)column.Clone()));
				}
				// The cache table comes from Statement's table, which CreatePrefixedReplicator
				// sets to the prefixed name.
				cacheTable = ApplyCaseToTable(Statement.GetTable());
				base.Reset();
			}

			/**
			 * Not supported for custom statements
			 * @param column the column name.
			 */
			public override void ExcludeColumn(string column)
			{
			}

			public override SqlTable GetSourceTable()
			{
				// For now don't try to get table names from join tables.
				if (query_statement is SqlSelectStatement && ((SqlSelectStatement)query_statement).GetTables().Size() > 1)
					return null;
				return query_statement.GetTable();
			}

			public override SqlStatement GetStatement2()
			{
				return query_statement;
			}

			public override SqlTable GetCacheTable()
			{
				return cacheTable;
			}

			/// <summary>
			/// Checks each table of the query in turn for a HashUtil.X key column. A pseudo-column
			/// key is used by its name from W. A key found through GetResolvedColumn is used by the
			/// resolved name. Otherwise the key is used only when that table's columns are fully
			/// fetched. The column is qualified with its table only when the query has several
			/// tables. A ConnectorException ends the search for that table.
			/// </summary>
			public override SqlColumn GetTimeColumn()
			{
				if (timeColumn == null)
				{
					SqlCollection<SqlTable> tables;
					SqlStatement statement = GetStatement2();
					if (statement is SqlSelectStatement)
					{
						tables = ((SqlSelectStatement)statement).GetTables();
					}
					else
					{
						tables = new SqlCollection<SqlTable>();
						tables.Add(statement.GetTable());
					}

					foreach (SqlTable table in tables)
					{
						string[] primary_key_names = HashUtil.X((IDataConnection)owner.ParentConnection, table, logger);
						ColumnSet info = GetTableDefinition(table);
						foreach (string key in primary_key_names)
						{
							if (info.y(key))
							{
								bool is_pseudo_column = false;
								try
								{
									is_pseudo_column = StringUtil.Tx(info.IM(key, "IsPseudoColumn"), false);
								}
								catch (Exception err)
								{
									if (logger != null)
									{
										logger.Log(2, LogModules.vA.H(owner.ParentConnection.N()), StringUtil.CJ(err));
									}
								}
								if (is_pseudo_column)
								{
									try
									{
										string column_name = info.W(key);
										timeColumn = new SqlGeneralColumn(tables.Size() > 1 ? table : null, column_name);
										break; // return the first only
									}
									catch (ConnectorException err)
									{
										if (logger != null)
										{
											logger.Log(2, LogModules.vA.H(owner.ParentConnection.N()), StringUtil.CJ(err));
										}
										break;
									}
								}

								SqlColumn update_check_column = statement.GetResolvedColumn(table.GetAlias(), key); // help resolve the ambiguous join columns.
								if (update_check_column != null)
								{
									timeColumn = new SqlGeneralColumn(update_check_column.GetColumnName());
									break;
								}

								// A table whose columns are not all selected cannot supply the
								// key, so the search moves to the next table.
								if (!IsFullyFetched(statement, table)) // current column's table name is different.
									break;

								try
								{
									string column_name = info.W(key);
									timeColumn = new SqlGeneralColumn(tables.Size() > 1 ? table : null, column_name);
									break; // return the first only
								}
								catch (ConnectorException err)
								{
									if (logger != null)
									{
										logger.Log(2, LogModules.vA.H(owner.ParentConnection.N()), StringUtil.CJ(err));
									}
									break;
								}
							}
						}
					}

					if (timeColumn == null)
						timeColumn = general_column_null;
				}
				return timeColumn;
			}

			protected override ColumnSet GetTableDefinition(SqlTable table)
			{
				// Unknown tables give null.
				string table_name = table.GetValidName().ToLower();
				if (column_sets.ContainsKey(table_name))
					return column_sets.N(table_name);
				return null;
			}

			/**
			 * Is all the columns re-fetched by the wildcard or assigned table?
			 */
			private bool IsFullyFetched(SqlStatement select, SqlTable src_table)
			{
				foreach (SqlColumn column in select.GetColumns())
				{
					// An unqualified * fetches every table; a qualified * counts when its resolved
					// table has the same name as the source table.
					if (column is SqlWildcardColumn)
					{
						SqlTable wildcard_table = column.GetTable();
						if (wildcard_table == null)
						{
							return true;
						}
						if (StringUtil.TL(select.GetResolvedTable(wildcard_table.GetName()).GetName(), src_table.GetName()))
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Represents metadata for a specific replicate command.
		/// </summary>
		internal sealed class ReplicateCommand
		{
			/// <summary>
			/// Parsed command text along with the window it covers; the result fields below are
			/// filled by ExecuteReplicateCommand.
			/// </summary>
			public readonly SqlParser parser;
			public readonly DateTimeParts lowerBoundValue;
			public readonly DateTimeParts upperBoundValue;
			public DateTimeParts lastModified;
			public int recordCount;
			public string errorMessage;
			public QueryParameterCollection parameters;

			public ReplicateCommand(SqlParser query, DateTimeParts lower_bound, DateTimeParts upper_bound, QueryParameterCollection request)
			{
				parser = query;
				this.lowerBoundValue = lower_bound;
				this.upperBoundValue = upper_bound;

				lastModified = null;
				recordCount = 0;
				errorMessage = null;
				parameters = request;
			}

			public QueryParameterCollection BuildParameters()
			{
				// Caller parameters come first, then replparam1 for the lower bound and replparam2
				// for the upper bound; replparam2 is added only when a lower bound exists.
				QueryParameterCollection request = new QueryParameterCollection();
				if (this.parameters != null)
				{
					foreach (EvdeFen.Sql.QueryParameter parameter in this.parameters)
					{
						request.Add(parameter);
					}
				}
				if (this.lowerBoundValue != null)
				{
					request.Add(new EvdeFen.Sql.QueryParameter("replparam1", 6, (object)this.lowerBoundValue));
					if (this.upperBoundValue != null)
					{
						request.Add(new EvdeFen.Sql.QueryParameter("replparam2", 6, (object)this.upperBoundValue));
					}
				}
				return request;
			}
		}

		/// <summary>
		/// Reader for return values from callback functions.
		/// </summary>
		internal sealed class ResultReader
		{
			public DateTimeParts LastRecordTime;
			public int AffectedRows;
			public string ErrorMessage;
			private IResultSet reader;

			public ResultReader(IResultSet callbackResults)
			{
				reader = callbackResults;
			}

			public void ReadRow()
			{
				// Only the first row is read, and each value is found by column name, so a missing
				// column leaves its field at the default.
				if (reader.Next())
				{
					ColumnSet rs_metadata = new ColumnSet(reader.GetMetadata());
					int pos = rs_metadata.d("LAST_RECORD_MAX_TIME", null);
					if (pos > -1)
					{
						object col0 = reader.GetValue(pos, 6); // 0-based
						if (col0 != null)
						{
							if (col0 is DateTime)
							{
								LastRecordTime = new DateTimeParts((DateTime)col0);
							}
							else if (col0 is DateTimeParts)
							{
								LastRecordTime = (DateTimeParts)col0;
							}
						}
					}
					pos = rs_metadata.d("AFFECTED_ROWS", null);
					if (pos > -1)
					{
						object col1 = reader.GetValue(pos, 11);
						if (col1 != null)
						{
							// The value is unboxed directly as int, so the callback must return
							// that type.
							AffectedRows = (int)col1;
						}
					}
					pos = rs_metadata.d("LAST_ERROR_MESSAGE", null);
					if (pos > -1)
					{
						// The error text is taken as is; a null value leaves ErrorMessage null.
						ErrorMessage = (string)reader.GetValue(pos, 16);
					}
				}
			}
		}
	}
}
