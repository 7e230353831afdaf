/*
 * Executes a REPLICATE statement that copies a connection's tables, or a query's result, into
 * cache tables. ResolveTable builds the effective CacheSettings. RefreshTable creates one
 * ReplicateSource per table or statement and opens the status table. ExecuteResult either hands
 * the work to the sync status manager, when Settings.A is set, or replicates each source under a
 * lock per result table, all with one run identifier. Sources call back into the private helpers
 * here to run page queries, save status, compute window ends and find minimum times. The returned
 * result only reports an affected row count.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace DataAccess
{
    internal sealed partial class CacheReplicator : QueryExecutor
    {
        private ILogger replicationLogger;
        private ReplicateSource[] sources;
        private DateTimeValue startDate;
        private DateTimeValue endDate;
        private int affectedRows;
        private int deletedRows;
        private ReplicateStatusTable statusTable;
        private ISessionAccess session;
        private KeyValueMap<string, string> sqlInfo;
        private Exception initError;
        private SyncStatusManager statusManager;
        public CacheSettings Settings;
        public int ToleranceSeconds;
        /// <summary>
        /// Shared instance meaning "no time column". Window, status and option logic all test
        /// identity against it, never equality.
        /// </summary>
        private static SqlGeneralColumn NoTimeColumn = new SqlGeneralColumn((string)null);
        public static string SyncStatusFileName = "evdefen_sync_status.db";

        public CacheReplicator()
            : this(true)
        {
        }

        /// <summary>
        /// When checkPermission is true, BeforePrepare requires the connection to allow the cache
        /// operation.
        /// </summary>
        public CacheReplicator(bool checkPermission)
        {
            ivg = checkPermission;
        }

        /// <summary>
        /// Builds Settings with CacheSettings.x from Connection.rt(), the statement's options as a
        /// map keyed by lowercase name, and the options derived from the server's SQL info. Any
        /// failure is stored instead of thrown; RefreshTable rethrows it, so the error appears at
        /// execution. ToleranceSeconds is reset to 0 here, which turns the tolerance check off.
        /// </summary>
        public override void ResolveTable()
        {
            base.ResolveTable();
            try
            {
                ISessionAccess sessionAccess = GetConnection2();
                CacheSettings cOpts = CreatePreferredOptions(GetSqlInfo(sessionAccess));
                KeyValueMap<string, string> giOptions = ToOptionMap(Parser.GetReplicate().GetOptions());
                Settings = CacheSettings.x(Connection.rt(), giOptions, cOpts);
                if (StringUtil.IsNullOrEmpty(Settings.jnz))
                {
                    // jnz falls back to evdefen_r_temp when the merged settings leave it empty.
                    Settings.jnz = "evdefen_r_temp";
                }
                Settings.C = AppConfig.l.GetConfigAsBoolean(DbOptions.MergeAlways, false);
            }
            catch (Exception e)
            {
                initError = e;
            }
            ToleranceSeconds = 0;
        }

        /// <summary>
        /// Refuses REPLICATE when the permission check is on and Connection.Sd reports false for
        /// OperationNames.CacheFlag.
        /// </summary>
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            if (ivg && !Connection.Sd(OperationNames.CacheFlag))
            {
                throw ErrorFactory.Y("ReplicationStatement", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"REPLICATE"
				});
            }
        }

        /// <summary>
        /// Rethrows a ResolveTable failure before anything else, and always builds the sources.
        /// With Settings.A, the dates are not parsed and the status table is created unless
        /// Settings.s is set. Otherwise the start date comes from Settings.M and the end date from
        /// jnt; a date that cannot be parsed aborts with a combined message. A skip-deleted clause
        /// forces delete skipping. The status table is created and its layout checked, unless
        /// Settings.s is set.
        /// </summary>
        protected internal override void RefreshTable()
        {
            if (initError != null)
            {
                throw initError;
            }
            replicationLogger = Connection.GetLogger();
            sources = CreateSources((SqlReplicateStatement)Parser.GetReplicate());
            if (Settings.A)
            {
                if (!Settings.s)
                {
                    statusTable = ReplicateStatusTable.Create(Connection, Settings);
                    return;
                }
            }
            else
            {
                startDate = null;
                if (!StringUtil.IsNullOrEmpty(Settings.M))
                {
                    try
                    {
                        startDate = DateTimeValue.Y(Settings.M);
                    }
                    catch (Exception e)
                    {
                        string message = ErrorFactory.a("Failed to parse ReplicateStartDate.", Array.Empty<object>());
                        string message2 = ErrorFactory.a("Error parsing date value [{0}].", new object[]
						{
							Settings.M
						});
                        throw new Exception(message + message2, e);
                    }
                }
                if (StringUtil.IsNullOrEmpty(Settings.jnt))
                {
                    // With no configured end, endDate is DateTimeValue.U() taken once here, so
                    // every source is capped at the same boundary.
                    endDate = DateTimeValue.U();
                }
                else
                {
                    try
                    {
                        endDate = DateTimeValue.Y(Settings.jnt);
                    }
                    catch (Exception e2)
                    {
                        string message3 = ErrorFactory.a("Failed to parse ReplicateEndDate.", Array.Empty<object>());
                        string message4 = ErrorFactory.a("Error parsing date value [{0}].", new object[]
						{
							Settings.jnt
						});
                        throw new Exception(message3 + message4, e2);
                    }
                }
                if (Parser.GetCache().IsSkipDeleted())
                {
                    // These two values are the same ones CreateDeletedQuery and
                    // CreatePreferredOptions test for skipping deletes.
                    Settings.jnv = true;
                    Settings.joc = "SkipDelete";
                }
                if (!Settings.s)
                {
                    statusTable = ReplicateStatusTable.Create(Connection, Settings);
                    if (GetStatusManager().NeedsUpgrade())
                    {
                        throw ErrorFactory.Y("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.", Array.Empty<object>());
                    }
                }
            }
        }

        protected internal override void ApplyExecutionLimits()
        {
            base.ApplyExecutionLimits();
            if (replicationLogger != null)
            {
                replicationLogger.Log(2, LogEntry2.ExecOrigin.WithChannel(Connection.ii()), MessageCatalog.Format("Executing query: [{0}]", new object[]
				{
					Parser.GetOriginal()
				}), Array.Empty<object>());
            }
        }

        /// <summary>
        /// In status-manager mode the affected counts of all sources are summed. Otherwise one run
        /// identifier is created for the whole run and passed to TempTableManager.V in finally.
        /// Each source runs while holding the lock for its result table. When the lock is busy,
        /// that source is skipped with a warning. Any other failure ends the run unless Settings.K
        /// is set and there is more than one source. Only sources that finish add to the totals
        /// WrapResultSet logs.
        /// </summary>
        protected internal override IResultSet ExecuteResult()
        {
            if (Settings.A)
            {
                int num = 0;
                foreach (ReplicateSource source in sources)
                {
                    IResultSet resultSet = ReplicateWithStatus(source.Statement);
                    num += resultSet.GetRowsAffected();
                }
                return new ResultSetBuilder(Connection, null).SetPageSize(num).GetResultSet();
            }
            string text = null;
            affectedRows = 0;
            deletedRows = 0;
            try
            {
                text = TempTableManager.f(this, DateTimeValue.U());
                TempTableManager.Y(text, true);
                ReplicateSource[] array2 = sources;
                foreach (ReplicateSource source2 in array2)
                {
                    ReplicateLock replicateLock = null;
                    try
                    {
                        replicateLock = AcquireLock(source2.GetResultTable());
                        source2.Replicate(text, GetParameters2());
                    }
                    catch (ReplicateBusyException)
                    {
                        if (replicationLogger != null)
                        {
                            replicationLogger.Log(4, LogEntry2.SqlCache.WithChannel(Connection.ii()).WithPayload("Warning"), MessageCatalog.Format("The [{0}] cache table is locked.", new object[]
							{
								source2.GetResultTable().GetName()
							}), Array.Empty<object>());
                        }
                        continue;
                    }
                    catch (Exception ex)
                    {
                        if (replicationLogger != null)
                        {
                            replicationLogger.Log(1, LogEntry2.SqlCache.WithChannel(Connection.ii()), MessageCatalog.Format("Cache failed: {0}", new object[]
							{
								StringUtil.sw(ex)
							}), Array.Empty<object>());
                        }
                        if (Settings.K && sources.Length > 1)
                        {
                            continue;
                        }
                        throw;
                    }
                    finally
                    {
                        // AcquireLock may have thrown, leaving the lock null; ReleaseLock accepts
                        // null.
                        ReleaseLock(replicateLock);
                    }
                    affectedRows += source2.GetAffectedRows();
                    deletedRows += source2.GetDeletedRows();
                }
                return new ResultSetBuilder(Connection, null).SetPageSize(affectedRows).GetResultSet();
            }
            catch (Exception ex2)
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(0, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), "Replication Failed. Error: {0}", new object[]
					{
						ExceptionMessages.J(ex2)
					});
                }
                throw;
            }
            finally
            {
                TempTableManager.V(text);
            }
        }

        /// <summary>
        /// Logs deleted and inserted/updated totals and the milliseconds since StartTicks, and
        /// returns the result unchanged.
        /// </summary>
        protected internal override IResultSet WrapResultSet(IResultSet e)
        {
            if (replicationLogger != null)
            {
                string message = MessageCatalog.Format("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[]
				{
					Parser.GetOriginal(),
					deletedRows,
					affectedRows,
					Clock.Y() - StartTicks
				});
                replicationLogger.Log(1, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), message, Array.Empty<object>());
            }
            return e;
        }

        /// <summary>
        /// The session is disconnected only when its cache reports F, the same condition under
        /// which GetConnection2 connected it; otherwise it is left alone.
        /// </summary>
        public override void Close()
        {
            if (session != null && session.GetCache().F)
            {
                session.Disconnect();
                session = null;
            }
            base.Close();
        }

        /// <summary>
        /// Created lazily and kept for the life of this executor. Connection.QK(true) is tried
        /// first and kept and connected if its cache reports F; otherwise Connection.QK(false) is
        /// used without Connect.
        /// </summary>
        public ISessionAccess GetConnection2()
        {
            if (session == null)
            {
                ISessionAccess sessionAccess = Connection.QK(true);
                if (sessionAccess.GetCache().F)
                {
                    session = sessionAccess;
                    session.Connect();
                }
                else
                {
                    session = Connection.QK(false);
                }
            }
            return session;
        }

        protected internal IResultSet RunQuery(CacheStatementExecutor executor, QueryParameterCollection parameters)
        {
            return executor.Execute(parameters);
        }

        /// <summary>
        /// On success, the stored last value is, in order: the window end; else the last record
        /// time the page reported; else, for a keyed source whose page changed rows, the run time.
        /// Example: a page with no window and no record time that changed 5 rows of a keyed source
        /// stores runTime. Errors are saved with type E, the error text and no last value;
        /// successes get type S.
        /// </summary>
        private void RecordStatus(SqlReplicateStatement statement, int affected, int pageRows, DateTimeValue runTime, DateTimeValue windowEnd, DateTimeValue lastModified, string error, SqlColumn keyColumn)
        {
            DateTimeValue lastValue = null;
            string type;
            string message;
            if (StringUtil.IsNullOrEmpty(error))
            {
                if (windowEnd != null)
                {
                    lastValue = windowEnd;
                }
                if (lastValue == null && lastModified != null)
                {
                    lastValue = lastModified;
                }
                if (lastValue == null && keyColumn != NoTimeColumn && pageRows > 0)
                {
                    lastValue = runTime;
                }
                type = "S";
                message = "Records affected: " + affected;
            }
            else
            {
                type = "E";
                message = error;
            }
            statusTable.SaveStatus(statement, lastValue, runTime, type, message, affected, "");
        }

        /// <summary>
        /// Replicate-all takes every entry from Connection.D and then from Connection.S. It keeps
        /// catalog and schema only as configuration allows, then drops tables listed in
        /// ReplicationSkipTables. Otherwise the sources are the included tables, the cache
        /// statement, or the single named table. A non-empty Settings.job prefix turns each table
        /// into a prefixed statement source. Every source is Reset before exclusions run, so the
        /// column lists exist when ExcludeColumn is called.
        /// </summary>
        private ReplicateSource[] CreateSources(SqlReplicateStatement e)
        {
            ItemList2<ReplicateSource> list = new ItemList2<ReplicateSource>();
            string text = Settings.job;
            if (e.IsReplicateAllQuery())
            {
                bool configAsBoolean = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);
                bool configAsBoolean2 = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
                ItemEnumerator<TableInfo> enumerator = Connection.D(null, null, null).w().i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        TableInfo current = enumerator.Current;
                        SqlTable table = new SqlTable(configAsBoolean ? current.GetCatalogName() : null, configAsBoolean2 ? current.GetSchemaName() : null, current.GetTableName());
                        if (!StringUtil.IsNullOrEmpty(text))
                        {
                            list.Add(CreatePrefixedSource(table, text));
                        }
                        else
                        {
                            list.Add(new TableReplicateSource(this, table));
                        }
                    }
                }
                finally
                {
                    ((IDisposable)enumerator)?.Dispose();
                }
                enumerator = Connection.S(null, null, null).w().i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        TableInfo current2 = enumerator.Current;
                        SqlTable table2 = new SqlTable(configAsBoolean ? current2.GetCatalogName() : null, configAsBoolean2 ? current2.GetSchemaName() : null, current2.GetTableName());
                        if (!StringUtil.IsNullOrEmpty(text))
                        {
                            list.Add(CreatePrefixedSource(table2, text));
                        }
                        else
                        {
                            list.Add(new TableReplicateSource(this, table2));
                        }
                    }
                }
                finally
                {
                    ((IDisposable)enumerator)?.Dispose();
                }
                // Skip entries are parsed as table names and matched the way FindSource matches,
                // so an entry without catalog or schema matches the name in any of them.
                string[] configAsStringArray = AppConfig.l.GetConfigAsStringArray(DbOptions.ReplicationSkipTables);
                if (configAsStringArray != null && configAsStringArray.Length != 0)
                {
                    string[] array = configAsStringArray;
                    foreach (string text3 in array)
                    {
                        SqlTable sqlTable = TableNameParser.V(new SqlTokenizer(text3));
                        ExcludeTable(list, new SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName()));
                    }
                }
            }
            else if (e.GetIncludedTables().Size() > 0)
            {
                foreach (SqlTable includedTable in e.GetIncludedTables())
                {
                    if (!StringUtil.IsNullOrEmpty(text))
                    {
                        list.Add(CreatePrefixedSource(includedTable, text));
                    }
                    else
                    {
                        list.Add(new TableReplicateSource(this, includedTable));
                    }
                }
            }
            else if (e.GetCacheStatement() != null)
            {
                list.Add(new StatementReplicateSource(this, e.GetTableName(), e.GetCacheStatement()));
            }
            else if (e.GetCacheStatement() == null)
            {
                list.Add(new TableReplicateSource(this, e.GetTable()));
            }
            using (ItemEnumerator<ReplicateSource> enumerator2 = list.i())
            {
                while (enumerator2.MoveNext())
                {
                    enumerator2.Current.Reset();
                }
            }
            if (e.GetExcludedTables().Size() > 0)
            {
                foreach (SqlTable excludedTable in e.GetExcludedTables())
                {
                    ExcludeTable(list, excludedTable);
                }
            }
            // Each excluded column must name its table, or the statement fails. A column whose
            // table matches no source is ignored without a message.
            if (e.GetExcludedColumns().Size() > 0)
            {
                foreach (SqlColumn excludedColumn in e.GetExcludedColumns())
                {
                    SqlTable table3 = excludedColumn.GetTable();
                    if (table3 != null && !StringUtil.IsNullOrEmpty(table3.GetName()))
                    {
                        ReplicateSource source = FindSource(list, table3);
                        if (source != null)
                        {
                            source.ExcludeColumn(excludedColumn.GetColumnName());
                        }
                        continue;
                    }
                    throw ErrorFactory.Y("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", new object[]
					{
						excludedColumn.GetColumnName()
					});
                }
            }
            return list.T();
        }

        private ColumnInfoCollection GetTableColumns(SqlTable e)
        {
            return Connection.S(e.GetCatalog(), e.GetSchema(), e.GetName(), true);
        }

        /// <summary>
        /// Keys are lowercase valid names, which StatementReplicateSource.GetSourceDefinition looks
        /// up by lowercase table name.
        /// </summary>
        private KeyValueMap<string, ColumnInfoCollection> GetSourceColumns(SqlStatement e)
        {
            KeyValueMap<string, ColumnInfoCollection> map = new KeyValueMap<string, ColumnInfoCollection>();
            {
                foreach (SqlTable sourceTable in SqlUtilities.GetSourceTables(e))
                {
                    map.x(sourceTable.GetValidName().ToLower(), Connection.S(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), true));
                }
                return map;
            }
        }

        /// <summary>
        /// Returns the first match from Connection.D, then from Connection.S. If neither has one it
        /// throws, and that exception reaches CreateDeletedQuery's caller.
        /// </summary>
        private TableInfo FindTableInfo(SqlTable e)
        {
            TableInfoCollection tables = Connection.D(e.GetCatalog(), e.GetSchema(), e.GetName());
            if (tables != null && tables.Y() > 0)
            {
                return tables.b(0);
            }
            TableInfoCollection views = Connection.S(e.GetCatalog(), e.GetSchema(), e.GetName());
            if (views != null && views.Y() > 0)
            {
                return views.b(0);
            }
            throw ErrorFactory.Y("ListTables", "A table could not be found that matches {0}.", new object[]
			{
				e.GetFullName()
			});
        }

        /// <summary>
        /// Removes only the first source that matches. Both outcomes are logged: removal as info,
        /// no match as a warning.
        /// </summary>
        private void ExcludeTable(ItemList2<ReplicateSource> e, SqlTable j)
        {
            ReplicateSource source = FindSource(e, j);
            if (source != null)
            {
                e.Remove(source);
                if (replicationLogger != null)
                {
                    replicationLogger.Log(4, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), "Exclude the table '{0}'", new object[]
					{
						j.GetFullName('[', ']')
					});
                }
            }
            else if (replicationLogger != null)
            {
                replicationLogger.Log(2, LogEntry2.SqlTransaction.WithChannel(Connection.ii()).WithPayload("Warning"), "Unable to exclude the table '{0}'. No such table included in the current Replication.", new object[]
				{
					j.GetFullName('[', ']')
				});
            }
        }

        /// <summary>
        /// Wraps the table in a SELECT with a wildcard column, plus a replicate statement whose
        /// target is the prefix plus the table name; for example prefix c_ and Orders give
        /// c_Orders. Statement is replaced before CreateSources calls Reset, so the result table
        /// takes the prefixed name. The source's Table keeps the bare name, so exclusions still
        /// match the original table.
        /// </summary>
        private ReplicateSource CreatePrefixedSource(SqlTable e, string j)
        {
            SqlQueryStatement sqlQueryStatement = new SqlSelectStatement(new CustomCompareDialect());
            SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
            sqlCollection.Add(new SqlWildcardColumn());
            sqlQueryStatement.SetTable(e);
            sqlQueryStatement.SetColumns(sqlCollection);
            StatementReplicateSource source = new StatementReplicateSource(this, e.GetName(), sqlQueryStatement);
            SqlReplicateStatement sqlReplicateStatement = new SqlReplicateStatement(null);
            SqlTable table = new SqlTable(j + e.GetName());
            sqlReplicateStatement.SetTable(table);
            sqlReplicateStatement.SetCacheStatement(sqlQueryStatement);
            source.Statement = sqlReplicateStatement;
            return source;
        }

        /// <summary>
        /// Used only for a first run without a start date. The configured query is tried first,
        /// then the configured minimum function, then the ReplicationStartDate setting. A source
        /// without a time key gets null.
        /// </summary>
        private DateTimeValue GetMinimumTime(ReplicateSource e)
        {
            SqlColumn column = e.GetKeyColumn();
            if (column == NoTimeColumn)
            {
                return null;
            }
            DateTimeValue value = QueryMinByQuery(e, column);
            if (value == null)
            {
                value = QueryMinByFunction(e, column);
            }
            if (value == null)
            {
                value = GetConfiguredStartDate();
            }
            return value;
        }

        /// <summary>
        /// An empty setting or one that cannot be parsed gives null, and the parse error is logged.
        /// </summary>
        private DateTimeValue GetConfiguredStartDate()
        {
            string configAsString = AppConfig.l.GetConfigAsString(DbOptions.ReplicationStartDate, (string)null);
            if (StringUtil.IsNullOrEmpty(configAsString))
            {
                return null;
            }
            DateTimeValue result = null;
            try
            {
                return DateTimeValue.Y(configAsString);
            }
            catch (Exception ex)
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(2, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), StringUtil.sw(ex), Array.Empty<object>());
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a SELECT with the configured function applied to the key column, aliased Min,
        /// from the source statement's table. Any error is logged and gives null, so the next
        /// fallback is tried. The result set and executor are closed quietly.
        /// </summary>
        private DateTimeValue QueryMinByFunction(ReplicateSource e, SqlColumn j)
        {
            string text = AppConfig.l.GetConfigAsString(DbOptions.ReplicationMinFunction, (string)null);
            if (StringUtil.IsNullOrEmpty(text))
            {
                return null;
            }
            QueryExecutor3 executor = null;
            IResultSet resultSet = null;
            DateTimeValue result = null;
            try
            {
                SqlCollection<SqlExpression> sqlCollection = new SqlCollection<SqlExpression>();
                sqlCollection.Add(new SqlGeneralColumn(j.GetColumnName()));
                SqlCollection<SqlColumn> sqlCollection2 = new SqlCollection<SqlColumn>();
                sqlCollection2.Add(new SqlFormulaColumn(text, "Min", sqlCollection));
                SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
                sqlSelectStatement.SetTable(e.GetSourceStatement().GetTable());
                sqlSelectStatement.SetColumns(sqlCollection2);
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
                sqlBuilder.SetStatement(sqlSelectStatement);
                executor = new QueryExecutor3();
                executor.Attach(Connection);
                executor.SetParser(SqlParser.Parse(sqlBuilder.Build()));
                executor.SetMaxRows(1);
                executor.ResolveTable();
                resultSet = ExecuteCacheQuery(executor);
                if (resultSet.Next())
                {
                    object value = resultSet.GetValue(0, 6);
                    if (value is DateTime)
                    {
                        result = new DateTimeValue((DateTime)value);
                    }
                    else if (value is DateTimeValue)
                    {
                        result = (DateTimeValue)value;
                    }
                }
            }
            catch (Exception ex)
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(2, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), StringUtil.sw(ex), Array.Empty<object>());
                }
            }
            finally
            {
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
                if (executor != null)
                {
                    try
                    {
                        executor.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the configured query text and values for the placeholders table and
        /// time_check_column to StringUtil.aL, parses the result and reads the first value of the
        /// first row. Errors are logged and give null, so the next fallback is tried.
        /// </summary>
        private DateTimeValue QueryMinByQuery(ReplicateSource e, SqlColumn j)
        {
            string text = AppConfig.l.GetConfigAsString(DbOptions.ReplicationMinDateQuery, (string)null);
            if (StringUtil.IsNullOrEmpty(text))
            {
                return null;
            }
            QueryExecutor3 executor = null;
            IResultSet resultSet = null;
            DateTimeValue result = null;
            try
            {
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
                SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
                sqlCollection.Add(j);
                ColumnIndex values = new ColumnIndex();
                values.Y("table", sqlBuilder.BuildTable(e.GetSourceTable()));
                values.Y("time_check_column", sqlBuilder.BuildColumns(sqlCollection));
                text = StringUtil.aL(text, values);
                SqlParser sqlParser = SqlParser.Parse(text);
                executor = new QueryExecutor3();
                executor.Attach(Connection);
                executor.SetParser(sqlParser);
                executor.SetMaxRows(1);
                executor.ResolveTable();
                resultSet = ExecuteCacheQuery(executor);
                if (resultSet.Next())
                {
                    object value = resultSet.GetValue(0, 6);
                    if (value is DateTime)
                    {
                        result = new DateTimeValue((DateTime)value);
                    }
                    else if (value is DateTimeValue)
                    {
                        result = (DateTimeValue)value;
                    }
                }
            }
            catch (Exception ex)
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(2, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), StringUtil.sw(ex), Array.Empty<object>());
                }
            }
            finally
            {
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
                if (executor != null)
                {
                    try
                    {
                        executor.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replicates when ToleranceSeconds is 0, when P or q is set, or when there is no previous
        /// run time. Otherwise it skips only when DateTimeValue.U().q(e, 3) is less than
        /// ToleranceSeconds. A failure in that comparison counts as "replicate".
        /// </summary>
        private bool ShouldReplicate(DateTimeValue e)
        {
            if (ToleranceSeconds == 0)
            {
                return true;
            }
            if (Settings.P || Settings.q)
            {
                return true;
            }
            if (e == null)
            {
                return true;
            }
            try
            {
                if (DateTimeValue.U().q(e, 3) < ToleranceSeconds)
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// The configured start date applies only to sources with a time key.
        /// </summary>
        private DateTimeValue GetStartDate(ReplicateSource e)
        {
            if (e.GetKeyColumn() == NoTimeColumn)
            {
                return null;
            }
            return startDate;
        }

        /// <summary>
        /// Copies the lower bound and calls J(j) on the copy. With an endDate, the copy is returned
        /// only while value.ii(endDate) is negative, and endDate otherwise. Without one, the copy
        /// is returned only while value.ii(DateTimeValue.U()) is negative. In every other case,
        /// including j &lt;= 0, the result is null, which makes the current window the last one.
        /// </summary>
        private DateTimeValue GetWindowEnd(DateTimeValue e, int j)
        {
            if (j > 0 && e != null)
            {
                DateTimeValue value = new DateTimeValue(e.iN());
                value.J(j);
                if (endDate != null)
                {
                    if (value.ii(endDate) < 0)
                    {
                        return value;
                    }
                    return endDate;
                }
                if (value.ii(DateTimeValue.U()) < 0)
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Needs statusTable, so it may only be called after RefreshTable has created it; the
        /// manager is built once and reused.
        /// </summary>
        private SyncStatusManager GetStatusManager()
        {
            if (statusManager == null)
            {
                statusManager = new SyncStatusManager(Connection, statusTable.OpenConnection(), Settings);
            }
            return statusManager;
        }

        /// <summary>
        /// The manager returns the affected count, which the result set carries for ExecuteResult
        /// to sum.
        /// </summary>
        private IResultSet ReplicateWithStatus(SqlReplicateStatement e)
        {
            SyncStatusManager manager = GetStatusManager();
            return new ResultSetBuilder(Connection, null).SetPageSize(manager.Replicate(e, statusTable.GetSourceName(), statusTable.GetDestinationName())).GetResultSet();
        }

        /// <summary>
        /// Runs helper queries with an empty parameter list. A QueryExecutionBase is first switched
        /// with SetCacheMode(1). The elapsed time or the error is logged, and failures are
        /// rethrown.
        /// </summary>
        private IResultSet ExecuteCacheQuery(QueryExecutor e)
        {
            try
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(1, LogEntry2.SqlCache.WithChannel(Connection.ii()), MessageCatalog.Format("Executing cache query: [{0}]", new object[]
					{
						e.GetParser().GetOriginal()
					}), Array.Empty<object>());
                }
                long num = Clock.Y();
                if (e is QueryExecutionBase)
                {
                    ((QueryExecutionBase)e).SetCacheMode(1);
                }
                IResultSet result = e.Execute(new QueryParameterCollection());
                if (replicationLogger != null)
                {
                    replicationLogger.Log(1, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), MessageCatalog.Format("Success: ({0} ms)", new object[]
					{
						Clock.Y() - num
					}), Array.Empty<object>());
                }
                return result;
            }
            catch (Exception ex)
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(1, LogEntry2.SqlTransaction.WithChannel(Connection.ii()), MessageCatalog.Format("Error: {0}", new object[]
					{
						StringUtil.sw(ex)
					}), Array.Empty<object>());
                }
                throw;
            }
        }

        /// <summary>
        /// Runs one page with its bound parameters and copies the status row into the query object.
        /// It returns that row's affected count, which is 0 when the row lacks the column. Errors
        /// are logged and rethrown; the result set is always closed.
        /// </summary>
        private int ExecuteReplicateQuery(CacheStatementExecutor e, ReplicateQuery j)
        {
            IResultSet resultSet = null;
            try
            {
                resultSet = RunQuery(e, j.BuildParameters());
                ReplicateStatusReader reader = new ReplicateStatusReader(resultSet);
                reader.ReadStatus();
                j.LastModified = reader.LastRecordTime;
                j.AffectedRows = reader.AffectedRowCount;
                j.ErrorMessage = reader.LastError;
                return j.AffectedRows;
            }
            catch (Exception ex)
            {
                if (replicationLogger != null)
                {
                    replicationLogger.Log(1, LogEntry2.SqlCache.WithChannel(Connection.ii()), StringUtil.sw(ex), Array.Empty<object>());
                }
                throw;
            }
            finally
            {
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

        /// <summary>
        /// The lock is named after the result table's full name, so two runs on the same cache
        /// table are serialized. The wait is StringUtil.Kh applied to the ReplicateWaitTime
        /// connection property with 1200000.
        /// </summary>
        private ReplicateLock AcquireLock(SqlTable e)
        {
            ReplicateLock replicateLock = ReplicateLock.CreateLock(e.GetFullName(), 0);
            int num = StringUtil.Kh(Connection.GetConnectionProperty("ReplicateWaitTime"), 1200000);
            replicateLock.WaitForReplicate(num);
            return replicateLock;
        }

        private void ReleaseLock(ReplicateLock e)
        {
            e?.SignalReplicate();
        }

        /// <summary>
        /// A new executor for each Replicate call, bound to the session when GetConnection2 has
        /// already created one.
        /// </summary>
        private CacheStatementExecutor CreateExecutor()
        {
            CacheStatementExecutor executor = new CacheStatementExecutor(false);
            if (session != null)
            {
                executor.SetDataAccess(session);
            }
            return executor;
        }

        /// <summary>
        /// Loaded once and cached, even when empty. The query runs only when the session cache
        /// reports R. Rows with a null value are skipped, and a failure keeps whatever rows were
        /// read before it.
        /// </summary>
        private KeyValueMap<string, string> GetSqlInfo(ISessionAccess e)
        {
            if (sqlInfo == null)
            {
                sqlInfo = new KeyValueMap<string, string>();
                if (e.GetCache().R)
                {
                    SqlParser query = SqlParser.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
                    IDataStatement dataStatement = null;
                    IResultSet resultSet = null;
                    try
                    {
                        dataStatement = e.CreateStatement(new SQLQuery(query, 1));
                        resultSet = e.ExecuteQuery(dataStatement, null, 0);
                        while (resultSet.Next())
                        {
                            string text = (string)resultSet.GetValue(0, 16);
                            string text2 = (string)resultSet.GetValue(1, 16);
                            if (text2 != null)
                            {
                                sqlInfo.x(text, text2);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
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
                        if (dataStatement != null)
                        {
                            try
                            {
                                dataStatement.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            return sqlInfo;
        }

        /// <summary>
        /// PREFERRED_CACHE_OPTIONS, when present, is parsed into a map and given to
        /// CacheSettings.x; otherwise defaults are used. When SQL_CAP is present and StringUtil.IG
        /// finds no DELETE in StringUtil.YK(text2, ','), deletes are skipped the same way a
        /// skip-deleted clause does.
        /// </summary>
        private static CacheSettings CreatePreferredOptions(KeyValueMap<string, string> e)
        {
            CacheSettings result;
            if (e.ContainsKey("PREFERRED_CACHE_OPTIONS"))
            {
                KeyValueMap<string, string> map = new KeyValueMap<string, string>();
                string text = e.J("PREFERRED_CACHE_OPTIONS");
                if (!StringUtil.IsNullOrEmpty(text))
                {
                    CacheSettings.Y(text, map);
                }
                result = CacheSettings.x("", map, null);
            }
            else
            {
                result = new CacheSettings();
            }
            if (e.ContainsKey("SQL_CAP"))
            {
                string text2 = e.J("SQL_CAP");
                if (!StringUtil.IsNullOrEmpty(text2) && StringUtil.IG(StringUtil.YK(text2, ','), "DELETE") == -1)
                {
                    result.jnv = true;
                    result.joc = "SkipDelete";
                }
            }
            return result;
        }

        /// <summary>
        /// A pattern with null catalog or schema matches any value there; the name must always
        /// match under StringUtil.Iq. The first matching source in list order is returned.
        /// </summary>
        private static ReplicateSource FindSource(ItemList2<ReplicateSource> e, SqlTable j)
        {
            ItemEnumerator<ReplicateSource> enumerator = e.i();
            try
            {
                while (enumerator.MoveNext())
                {
                    ReplicateSource current = enumerator.Current;
                    SqlTable table = current.Table;
                    if ((j.GetCatalog() == null || StringUtil.Iq(j.GetCatalog(), table.GetCatalog())) && (j.GetSchema() == null || StringUtil.Iq(j.GetSchema(), table.GetSchema())) && StringUtil.Iq(j.GetName(), table.GetName()))
                    {
                        return current;
                    }
                }
            }
            finally
            {
                ((IDisposable)enumerator)?.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Returns null when there are no options. Option names are lowercased, and each value is
        /// evaluated to a string.
        /// </summary>
        private static KeyValueMap<string, string> ToOptionMap(SqlCollection<SqlCacheOption> e)
        {
            if (e != null && e.Size() > 0)
            {
                KeyValueMap<string, string> map = new KeyValueMap<string, string>();
                foreach (SqlCacheOption item in e)
                {
                    map.x(item.GetOpName().ToLower(), item.GetOpValue().Evaluate().GetValueAsString(""));
                }
                return map;
            }
            return null;
        }
    }
}
