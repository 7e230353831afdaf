/*
 * Base logic for replicating one source, a table or a statement, into a cache table, one time
 * window (page) at a time. Replicate reads the previous status, decides whether to run at all, and
 * then loops: it builds a query for the current ReplicateWindow, optionally runs a deleted-rows
 * query for the same window, executes the page through one shared CacheStatementExecutor, records
 * status and advances the window. Subclasses supply the source statement, the source and result
 * tables, the time key column and the column metadata. Reset must run before Replicate because it
 * fills the fields those overrides read. All helpers read the owner's settings, connection and
 * session.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess
{
    internal sealed partial class CacheReplicator
    {
        /// <summary>
        /// affectedRows and deletedRows add up across all pages of one Replicate call. keyColumn
        /// caches the column chosen by GetKeyColumn until Reset clears it.
        /// </summary>
        internal abstract class ReplicateSource
        {
            protected SqlTable QualifiedTable;
            protected SqlTable ResultTable;
            protected SqlCollection<SqlColumn> columns;
            protected CacheReplicator owner;
            protected ILogger logger;
            protected CacheSettings options;
            protected int affectedRows;
            protected int deletedRows;
            protected SqlColumn keyColumn;
            public SqlTable Table;
            public SqlReplicateStatement Statement;

            /// <summary>
            /// Statement starts as the parser's replicate statement. TableReplicateSource and
            /// CreatePrefixedSource replace it with one that targets their own table.
            /// </summary>
            protected ReplicateSource(CacheReplicator replicator, SqlTable table)
            {
                owner = replicator;
                Table = table;
                logger = owner.Connection.GetLogger();
                options = owner.Settings;
                Statement = replicator.GetParser().GetReplicate();
            }

            public int GetAffectedRows()
            {
                return affectedRows;
            }

            public int GetDeletedRows()
            {
                return deletedRows;
            }

            /// <summary>
            /// Clearing keyColumn makes GetKeyColumn resolve it again on next use, against the
            /// metadata the subclass has just reloaded before calling this.
            /// </summary>
            public virtual void Reset()
            {
                affectedRows = 0;
                deletedRows = 0;
                keyColumn = null;
            }

            /// <summary>
            /// Returns the rows inserted or updated over all pages. e is the run identifier from
            /// ExecuteResult and is checked before each page; j is passed into every page query.
            /// The counters are reset first, so GetAffectedRows and GetDeletedRows reflect only the
            /// latest call.
            /// </summary>
            public int Replicate(string e, QueryParameterCollection j)
            {
                DateTimeValue runTime = DateTimeValue.U();
                affectedRows = 0;
                deletedRows = 0;
                DateTimeValue lastRunTime = null;
                DateTimeValue lastModified = null;
                bool hasStatus = false;
                // Previous status is read only when a status table exists and neither options.P
                // nor options.q is set. hasStatus then also enables the deleted-rows query, so
                // deletions are only looked for on runs that follow a recorded one.
                if (owner.statusTable != null && !options.P && !options.q)
                {
                    owner.statusTable.LoadStatus(Statement);
                    if (owner.statusTable.MoveNext())
                    {
                        hasStatus = true;
                        lastRunTime = owner.statusTable.GetLastRunTime();
                        lastModified = owner.statusTable.GetLastModTime();
                    }
                }
                // When ShouldReplicate refuses, the call returns 0 without building queries or
                // writing status.
                if (!owner.ShouldReplicate(lastRunTime))
                {
                    if (logger != null)
                    {
                        logger.Log(2, LogEntry2.SqlCache.WithChannel(owner.Connection.ii()), "LastModifiedTime, '{0}' is within Cache Tolerance. Skipping Replicate command.", new object[]
						{
							lastModified == null ? "" : lastRunTime.ToString()
						});
                    }
                    return 0;
                }
                bool nextPage = false;
                // The window starts from the last recorded modification time. With no status it
                // falls back to the start date, then to the source's minimum time.
                ReplicateWindow window = new ReplicateWindow(this, lastModified);
                CacheStatementExecutor executor = owner.CreateExecutor();
                // CreateQuery returns null when the source statement selects no columns. In that
                // case the loop body never runs and 0 is returned.
                ReplicateQuery query = CreateQuery(window, j);
                ReplicateQuery deletedQuery = null;
                if (hasStatus)
                {
                    deletedQuery = CreateDeletedQuery(window);
                }
                try
                {
                    while (query != null)
                    {
                        // When TempTableManager.f(e) returns false for the run identifier, the
                        // whole replication stops with an exception that the catch below records.
                        if (e != null && !TempTableManager.f(e))
                        {
                            throw new Exception("Operation interrupted.");
                        }
                        // Deleted rows for a window are handled before the inserts and updates of
                        // the same window. A failure here is swallowed only when options.jnq is
                        // set; otherwise it aborts like any other error.
                        if (deletedQuery != null)
                        {
                            try
                            {
                                PrepareDeletedExecutor(executor, e, deletedQuery);
                                deletedRows += owner.ExecuteReplicateQuery(executor, deletedQuery);
                            }
                            catch (Exception)
                            {
                                if (!options.jnq)
                                {
                                    throw;
                                }
                            }
                        }
                        PrepareExecutor(executor, e, query);
                        // From the second page on, bit 0 is cleared in N and X, and in O unless
                        // CacheOptions.asc is set, and arx is forced true. PrepareExecutor has
                        // just rebuilt these values from ApplyOptions, so the change must be made
                        // again on every later page. Example: N = 59 becomes 58.
                        if (nextPage)
                        {
                            if (!executor.CacheOptions.asc)
                            {
                                executor.CacheOptions.O &= -2;
                            }
                            executor.CacheOptions.N &= -2;
                            executor.CacheOptions.X &= -2;
                            executor.CacheOptions.arx = true;
                        }
                        affectedRows += owner.ExecuteReplicateQuery(executor, query);
                        // An error reported by the cache statement comes back in the status row
                        // rather than as an exception. It is thrown here so that the catch below
                        // writes it to status.
                        if (!StringUtil.IsNullOrEmpty(query.ErrorMessage))
                        {
                            throw new Exception(query.ErrorMessage);
                        }
                        // Status is saved after every page, so windows that already finished keep
                        // their progress even if a later page fails.
                        if (owner.statusTable != null)
                        {
                            owner.RecordStatus(Statement, affectedRows, query.AffectedRows, runTime, query.EndValue, query.LastModified, query.ErrorMessage, keyColumn);
                        }
                        // Advance returns false when the window has no upper bound or that bound
                        // has reached the owner's endDate.
                        if (!window.Advance())
                        {
                            break;
                        }
                        query = CreateQuery(window, j);
                        if (hasStatus)
                        {
                            deletedQuery = CreateDeletedQuery(window);
                        }
                        // Each later page gets its own run time for its status row.
                        runTime = DateTimeValue.U();
                        nextPage = true;
                    }
                }
                catch (Exception ex)
                {
                    // The failing page's error text is saved with the counts reached so far, and
                    // then the exception propagates to ExecuteResult.
                    if (query != null && owner.statusTable != null)
                    {
                        query.ErrorMessage = StringUtil.sw(ex);
                        owner.RecordStatus(Statement, affectedRows, query.AffectedRows, runTime, query.EndValue, query.LastModified, query.ErrorMessage, keyColumn);
                    }
                    throw;
                }
                finally
                {
                    // Errors from closing the executor are ignored, so they neither hide the
                    // original exception nor replace the result.
                    try
                    {
                        executor.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                return affectedRows;
            }

            /// <summary>
            /// Catalog and schema are kept only when configuration says the data source supports
            /// several catalogs or schemas (both default to false). Example: with neither option
            /// on, a table named with catalog, schema and Orders becomes just Orders.
            /// </summary>
            protected SqlTable QualifyTable(SqlTable e)
            {
                string catalog = null;
                string schema = null;
                if (AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false))
                {
                    catalog = e.GetCatalog();
                }
                if (AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false))
                {
                    schema = e.GetSchema();
                }
                return new SqlTable(catalog, schema, e.GetName());
            }

            /// <summary>
            /// Returns the key column names placed by key sequence, so sequence 1 goes to index 0.
            /// On a provider error it logs and returns what it built so far: null if the lookup
            /// itself failed.
            /// </summary>
            protected string[] GetPrimaryKeys(SqlTable j)
            {
                string[] array = null;
                try
                {
                    PrimaryKeyInfo[] keys = owner.Connection.h(j.GetCatalog(), j.GetSchema(), j.GetName());
                    array = new string[keys.Length];
                    int i;
                    for (i = 0; i < keys.Length; i++)
                    {
                        int keySeq = keys[i].GetKeySeq();
                        array[keySeq - 1] = keys[i].GetColumnName();
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.Log(2, "[" + owner.Connection.ii() + "|Q-Id]\t[SQL |Cache ] ", "ErrorMessage.ERR_GET_PK" + StringUtil.sw(ex));
                    }
                }
                return array;
            }

            /// <summary>
            /// Applies the case setting (options.H held in upper, options.jnu in lower) to output
            /// names only. For a general column, its alias, or its column name when it has none,
            /// becomes the new alias while the table and real column name are kept. Formula and
            /// constant columns change only an alias they already have. Wildcards and other column
            /// kinds come back unchanged, as does everything when neither option is set.
            /// </summary>
            protected SqlColumn NormalizeColumn(SqlColumn e)
            {
                bool upper = options.H;
                bool lower = options.jnu;
                if (upper || lower)
                {
                    if (e is SqlGeneralColumn && !(e is SqlWildcardColumn))
                    {
                        string text = e.GetColumnName();
                        if (e.HasAlias())
                        {
                            text = e.GetAlias();
                        }
                        text = ChangeCase(text, upper, lower);
                        e = new SqlGeneralColumn(e.GetTable(), e.GetColumnName(), text, e.GetValueExpr(), true);
                    }
                    else
                    {
                        if (e is SqlFormulaColumn)
                        {
                            SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)e;
                            if (sqlFormulaColumn.HasAlias())
                            {
                                string text2 = ChangeCase(e.GetAlias(), upper, lower);
                                e = new SqlFormulaColumn(sqlFormulaColumn.GetColumnName(), text2, sqlFormulaColumn.GetParameters(), true, sqlFormulaColumn.GetOverClause());
                            }
                        }
                        else if (e is SqlConstantColumn)
                        {
                            SqlConstantColumn sqlConstantColumn = (SqlConstantColumn)e;
                            if (sqlConstantColumn.HasAlias())
                            {
                                e = new SqlConstantColumn(ChangeCase(e.GetAlias(), upper, lower), (SqlValueExpression)sqlConstantColumn.GetExpr());
                            }
                        }
                    }
                }
                return e;
            }

            /// <summary>
            /// All three name parts use the same case rule; null or empty parts pass through
            /// ChangeCase unchanged.
            /// </summary>
            protected SqlTable NormalizeTable(SqlTable e)
            {
                bool upper = options.H;
                bool lower = options.jnu;
                if (upper || lower)
                {
                    string catalog = ChangeCase(e.GetCatalog(), upper, lower);
                    string schema = ChangeCase(e.GetSchema(), upper, lower);
                    string name = ChangeCase(e.GetName(), upper, lower);
                    return new SqlTable(catalog, schema, name);
                }
                return e;
            }

            /// <summary>
            /// Decides whether the source is split into time windows. Never when options.t is set
            /// or there is no time key column; always for a select over more than one table. On a
            /// first run, when e is null, a table named in IgnoreIntervalsOnInitialReplicate is
            /// read in one pass. That match uses the lowercased bare table name only.
            /// </summary>
            private bool UseIntervals(DateTimeValue e)
            {
                if (options.t)
                {
                    return false;
                }
                if (GetKeyColumn() == NoTimeColumn)
                {
                    return false;
                }
                SqlStatement sqlStatement = GetSourceStatement();
                if (sqlStatement is SqlSelectStatement && ((SqlSelectStatement)sqlStatement).GetTables().Size() > 1)
                {
                    return true;
                }
                if (e == null)
                {
                    string tableName = sqlStatement.GetTable().GetName().ToLower();
                    string[] configAsStringArray = AppConfig.l.GetConfigAsStringArray(DbOptions.IgnoreIntervalsOnInitialReplicate);
                    if (configAsStringArray != null)
                    {
                        string[] array = configAsStringArray;
                        foreach (string ignored in array)
                        {
                            if (ignored.ToLower().Equals(tableName))
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }

            private ReplicateQuery CreateQuery(ReplicateWindow e, QueryParameterCollection j)
            {
                if (GetSourceStatement().GetColumns().Size() == 0)
                {
                    return null;
                }
                SqlCacheStatement sqlCacheStatement = new SqlCacheStatement(null);
                sqlCacheStatement.SetTable(GetResultTable());
                SqlStatement sqlStatement = (SqlStatement)GetSourceStatement().Clone();
                SqlColumn sqlColumn = GetKeyColumn();
                if (sqlColumn != NoTimeColumn)
                {
                    CheckCriteria((SqlExpression)GetSourceStatement().GetCriteria(), sqlColumn.GetColumnName());
                    if (e.LowerBound != null)
                    {
                        sqlStatement.AddCondition(new SqlCriteria(sqlColumn, e.LowerComparison, new SqlValueExpression("@replparam1")));
                        if (e.UpperBound != null)
                        {
                            sqlStatement.AddCondition(new SqlCriteria(sqlColumn, e.UpperComparison, new SqlValueExpression("@replparam2")));
                        }
                    }
                }
                sqlCacheStatement.SetCacheStatement(sqlStatement);
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
                sqlBuilder.SetStatement(sqlCacheStatement);
                return new ReplicateQuery(SqlParser.Parse(sqlBuilder.Build()), e.LowerBound, e.UpperBound, j);
            }

            /// <summary>
            /// Returns null, meaning no deleted-rows pass, unless all of these hold:
            /// ReplicationSupportDeleted is on, the window has a lower bound, deletes are not
            /// skipped (jnv, or joc equal to SkipDelete), options.P and options.q are off, a time
            /// key exists, the source has a single table, and that table's SupportGetDeleted extra
            /// info passes StringUtil.Id. FindTableInfo throws when it finds no table or view.
            /// </summary>
            private ReplicateQuery CreateDeletedQuery(ReplicateWindow e)
            {
                if (!AppConfig.l.GetConfigAsBoolean(DbOptions.ReplicationSupportDeleted, false))
                {
                    return null;
                }
                if (e.LowerBound == null)
                {
                    return null;
                }
                if (options.jnv || StringUtil.Iq(options.joc, "SkipDelete") || options.P || options.q)
                {
                    if (options.jnv || StringUtil.Iq(options.joc, "SkipDelete"))
                    {
                        if (logger != null)
                        {
                            logger.Log(2, LogEntry2.SqlCache.WithChannel(owner.Connection.ii()), "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.", Array.Empty<object>());
                        }
                    }
                    return null;
                }
                SqlColumn sqlColumn = GetKeyColumn();
                if (sqlColumn == NoTimeColumn)
                {
                    return null;
                }
                SqlTable sqlTable = GetSourceTable();
                if (sqlTable == null)
                {
                    return null;
                }
                TableInfo tableInfo = owner.FindTableInfo(sqlTable);
                if (tableInfo != null && !StringUtil.Id(tableInfo.GetExtraInfo("SupportGetDeleted"), true))
                {
                    return null;
                }
                // The get-deleted statement uses the table without its alias, so the alias is
                // removed here.
                if (sqlTable.HasAlias())
                {
                    sqlTable = new SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
                }
                SqlGetDeletedStatement sqlGetDeletedStatement = new SqlGetDeletedStatement(null);
                sqlGetDeletedStatement.SetTable(sqlTable);
                sqlGetDeletedStatement.SetCriteria(new SqlCriteria(sqlColumn, e.LowerComparison, new SqlValueExpression("@replparam1")));
                if (e.UpperBound != null)
                {
                    sqlGetDeletedStatement.AddCondition(new SqlCriteria(sqlColumn, e.UpperComparison, new SqlValueExpression("@replparam2")));
                }
                SqlCacheStatement sqlCacheStatement = new SqlCacheStatement(null);
                sqlCacheStatement.SetTable(GetResultTable());
                sqlCacheStatement.SetCacheStatement(sqlGetDeletedStatement);
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
                SqlStatement statement = sqlCacheStatement;
                return new ReplicateQuery(SqlParser.Parse(sqlBuilder.Build(statement)), e.LowerBound, e.UpperBound, null);
            }

            /// <summary>
            /// Prepares the shared executor for one page. It attaches the executor and gives it new
            /// ConnectionSettings from ApplyOptions, the run identifier j, and R set only when the
            /// window has an upper bound. arx is turned off when P or q is set. Primary keys are
            /// looked up once, on the first page; later pages reuse asi from the settings the
            /// previous page left on the executor.
            /// </summary>
            private void PrepareExecutor(CacheStatementExecutor e, string j, ReplicateQuery p)
            {
                if (p != null)
                {
                    e.Attach(owner.Connection);
                    e.SetParser(p.Parser);
                    e.SetColumnDefinitions(Statement.GetColumnDefinitions());
                    e.SetMaxRows(1);
                    e.SetTransformEvents(owner.Connection.iH());
                    e.SetDataAccess(owner.session);
                    ConnectionSettings settings = new ConnectionSettings();
                    ApplyOptions(settings);
                    if (options.P || options.q)
                    {
                        settings.arx = false;
                    }
                    settings.arv = j;
                    settings.R = p.EndValue != null;
                    if (e.CacheOptions != null && e.CacheOptions.asi != null)
                    {
                        settings.asi = e.CacheOptions.asi;
                    }
                    else
                    {
                        settings.asi = GetPrimaryKeys(GetSourceTable());
                    }
                    e.CacheOptions = settings;
                    e.ResolveTable();
                }
            }

            /// <summary>
            /// Same setup as PrepareExecutor for the deleted-rows query, except that O is forced to
            /// 4 and R is always true. It sets no column definitions and no primary keys.
            /// </summary>
            private void PrepareDeletedExecutor(CacheStatementExecutor e, string j, ReplicateQuery p)
            {
                if (p != null)
                {
                    e.Attach(owner.Connection);
                    e.SetParser(p.Parser);
                    e.SetMaxRows(1);
                    e.SetTransformEvents(owner.Connection.iH());
                    e.SetDataAccess(owner.session);
                    ConnectionSettings settings = new ConnectionSettings();
                    ApplyOptions(settings);
                    settings.O = 4;
                    settings.arv = j;
                    settings.R = true;
                    e.CacheOptions = settings;
                    e.ResolveTable();
                }
            }

            /// <summary>
            /// Walks AND/OR nodes and NOT nodes recursively and checks both sides of each
            /// comparison. Any other expression kind is left alone.
            /// </summary>
            private void CheckCriteria(SqlExpression e, string j)
            {
                if (e != null)
                {
                    if (e is SqlCondition)
                    {
                        SqlCondition sqlCondition = (SqlCondition)e;
                        CheckCriteria(sqlCondition.GetLeft(), j);
                        CheckCriteria(sqlCondition.GetRight(), j);
                    }
                    else
                    {
                        if (e is SqlConditionNot)
                        {
                            SqlConditionNot sqlConditionNot = (SqlConditionNot)e;
                            CheckCriteria(sqlConditionNot.GetCondition(), j);
                        }
                        else
                        {
                            if (e is SqlCriteria)
                            {
                                SqlCriteria sqlCriteria = (SqlCriteria)e;
                                CheckColumn(sqlCriteria.GetLeft(), j);
                                CheckColumn(sqlCriteria.GetRight(), j);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Throws only when the operand is itself a column whose name matches j under
            /// StringUtil.Iq; expressions that merely contain the column are not examined.
            /// </summary>
            private void CheckColumn(SqlExpression e, string j)
            {
                if (e != null && e is SqlColumn && StringUtil.Iq(((SqlColumn)e).GetColumnName(), j))
                {
                    throw ErrorFactory.Y("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", new object[]
					{
						j
					});
                }
            }

            /// <summary>
            /// Maps the replicate settings onto executor settings. N is 59 whenever P is set, 58
            /// when only jni is set, and 0 otherwise. X is built from bits: 1 for q without P, 2
            /// for jnk, 4 for u, 8 for jnl; for example jnk with jnl gives 10. y is 1 for H, 2 for
            /// jnu, and 0 otherwise, the same precedence as NormalizeColumn.
            /// </summary>
            private void ApplyOptions(ConnectionSettings e)
            {
                CacheSettings settings = options;
                e.O = 3;
                if (settings.jni && settings.P)
                {
                    e.N = 59;
                }
                else
                {
                    if (settings.jni && !settings.P)
                    {
                        e.N = 58;
                    }
                    else
                    {
                        if (!settings.jni && settings.P)
                        {
                            e.N = 59;
                        }
                        else
                        {
                            e.N = 0;
                        }
                    }
                }
                e.X = 0;
                if (settings.q && !settings.P)
                {
                    e.X |= 1;
                }
                if (settings.jnk)
                {
                    e.X |= 2;
                }
                if (settings.u)
                {
                    e.X |= 4;
                }
                if (settings.jnl)
                {
                    e.X |= 8;
                }
                if (settings.H)
                {
                    e.y = 1;
                }
                else
                {
                    if (settings.jnu)
                    {
                        e.y = 2;
                    }
                    else
                    {
                        e.y = 0;
                    }
                }
                if (settings.joa != null)
                {
                    for (int i = 0; i < settings.joa.Length; i++)
                    {
                        // Each entry matching DATA_TRUNCATE in joa sets bit 1 of e; duplicates
                        // change nothing.
                        if (StringUtil.Iq(settings.joa[i], "DATA_TRUNCATE"))
                        {
                            e.e |= 1;
                        }
                    }
                }
                e.H = (settings.N ? 0 : 1);
                e.t = settings.jnm;
                e.x = false;
                e.Q = settings.e;
                e.K = settings.jno;
                e.q = true;
                e.arx = true;
                e.r = settings.jnx;
                e.c = settings.jny;
                e.v = settings.L;
                e.I = (GetKeyColumn() == NoTimeColumn) ? null : GetKeyColumn().GetColumnName();
                e.B = settings.X;
                e.arv = null;
                e.u = !settings.r;
                e.ary = settings.jnz;
                e.o = settings.C;
                e.arz = settings.F;
                e.T = settings.D;
                e.asa = settings.y;
                e.asb = settings.joc;
                e.asc = settings.jod;
            }

            /// <summary>
            /// Null or empty input is returned as given. Upper takes precedence over lower when
            /// both flags are set.
            /// </summary>
            private string ChangeCase(string e, bool j, bool p)
            {
                string text = e;
                if (StringUtil.IsNullOrEmpty(e))
                {
                    return e;
                }
                if (j)
                {
                    return text.ToUpper();
                }
                if (p)
                {
                    return text.ToLower();
                }
                return text;
            }

            public abstract void ExcludeColumn(string columnName);

            public abstract SqlTable GetSourceTable();

            public abstract SqlStatement GetSourceStatement();

            public abstract SqlTable GetResultTable();

            /// <summary>
            /// Must return the shared NoTimeColumn instance, never null, when there is no time
            /// column, because callers compare against it by reference.
            /// </summary>
            public abstract SqlColumn GetKeyColumn();

            protected abstract ColumnInfoCollection GetSourceDefinition(SqlTable table);

            /// <summary>
            /// Holds the current time range of a Replicate call. With intervals off both bounds
            /// stay null, which gives one page with no time criteria. A resumed run starts
            /// exclusive (&gt;) from the last modification time. A first run starts inclusive
            /// (&gt;=) from the start date, or else the source minimum. UpperBound comes from
            /// GetWindowEnd using options.x(); it is null when there is no next boundary.
            /// </summary>
            private sealed class ReplicateWindow
            {
                private ReplicateSource source;
                public DateTimeValue LowerBound;
                public DateTimeValue UpperBound;
                public ComparisonType LowerComparison;
                public ComparisonType UpperComparison;

                public ReplicateWindow(ReplicateSource replicateSource, DateTimeValue lastModified)
                {
                    source = replicateSource;
                    LowerComparison = ComparisonType.BIGGER;
                    UpperComparison = ComparisonType.SMALLER_EQUAL;
                    if (replicateSource.UseIntervals(lastModified))
                    {
                        LowerBound = lastModified;
                        if (LowerBound == null)
                        {
                            LowerComparison = ComparisonType.BIGGER_EQUAL;
                            LowerBound = replicateSource.owner.GetStartDate(replicateSource);
                        }
                        if (LowerBound == null)
                        {
                            LowerBound = replicateSource.owner.GetMinimumTime(replicateSource);
                        }
                        if (LowerBound != null)
                        {
                            UpperBound = replicateSource.owner.GetWindowEnd(LowerBound, replicateSource.options.x());
                        }
                    }
                }

                /// <summary>
                /// Stops when there is no upper bound or when UpperBound.ii(endDate) is not
                /// negative. Otherwise the window (A, B] becomes (B, GetWindowEnd(B)], with the
                /// lower bound now exclusive so rows at B are not copied twice.
                /// </summary>
                public bool Advance()
                {
                    if (UpperBound == null)
                    {
                        return false;
                    }
                    if (UpperBound != null && source.owner.endDate != null && UpperBound.ii(source.owner.endDate) >= 0)
                    {
                        return false;
                    }
                    LowerBound = UpperBound;
                    if (LowerBound != null)
                    {
                        LowerComparison = ComparisonType.BIGGER;
                        UpperBound = source.owner.GetWindowEnd(LowerBound, source.options.x());
                    }
                    return true;
                }
            }
        }
    }
}
