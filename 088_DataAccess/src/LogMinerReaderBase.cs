/*
 * Drives Oracle LogMiner for change capture: it picks a start SCN, loads redo log files into a
 * LogMiner session and turns a SELECT on a table into a query over V$LOGMNR_CONTENTS.
 * AddParameterValue comes first; it sets startScn and endScn and may start LogMiner. ExecuteReader
 * then rewrites and runs the statement, and ResetState ends any running session and clears both
 * SCNs. BuildCommandText and BuildSelectText hand those SCNs back, and ExecuteScalar decides
 * whether a requested SCN lies before the start. Subclasses supply only BuildContentsQuery, which
 * ExecuteReader calls with the resolved schema, table, columns and keys.
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using System.Text.RegularExpressions;

    using EvdeFen.Sql;

    internal abstract class LogMinerReaderBase : IDbCommandRunner
    {
        /// <summary>
        /// startScn takes this value when no SCNs are supplied, and AddParameterValue skips
        /// starting LogMiner when StringUtil.Iq(startScn, InitialScn) holds.
        /// </summary>
        private static string InitialScn = "0";
        /// <summary>
        /// This column name is used in the generated SQL and to find the SCN condition in a query's
        /// criteria; BuildInsertText also returns it.
        /// </summary>
        protected internal static string ScnColumn = "SCN";
        /// <summary>
        /// Passed as OPTIONS to DBMS_LOGMNR.ADD_LOGFILE for every file.
        /// </summary>
        private static int AddFileOption = 3;
        /// <summary>
        /// Summed with CommittedDataOnlyOption to form the START_LOGMNR options, 16 + 2 = 18.
        /// </summary>
        private static int DictionaryFromOnlineCatalogOption = 16;
        private static int CommittedDataOnlyOption = 2;
        /// <summary>
        /// The session switches to this container before starting LogMiner and before running the
        /// contents query whenever provider.LogMode.IsEnabled.
        /// </summary>
        private static string RootContainer = "CDB$ROOT";
        /// <summary>
        /// Compared with ColumnInfo.GetDataType() to choose which columns get TO_TIMESTAMP
        /// conversion in BuildContentsQuery.
        /// </summary>
        protected internal const int DateTypeCode = 5;
        protected internal const int DateTimeTypeCode = 6;
        private OracleProvider provider;
        /// <summary>
        /// The start and end SCNs of the current read are set by AddParameterValue and cleared by
        /// ResetState; endScn stays null unless ExecuteScalar returned paramOutput.
        /// </summary>
        private string startScn;
        private string endScn;
        public abstract string BuildContentsQuery(string schema, string table, ItemList2<string> columns, PrimaryKeyInfo[] primaryKeys, ColumnInfo[] columnInfos);
        /// <summary>
        /// Holds the SCNs from the last non-empty AddParameterValue call; GetStartPosition reads
        /// them to move past a start point that is older than the logs.
        /// </summary>
        private ItemList2<object> scnValues = new ItemList2<object>();
        /// <summary>
        /// True until StartLogMiner succeeds and true again after ResetState, so LogMiner is
        /// started at most once between resets.
        /// </summary>
        private bool logMinerStopped = true;

        public LogMinerReaderBase(OracleProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Prepares one read. With no SCNs the start is InitialScn; otherwise the earliest stored
        /// SCN is moved to a log boundary by GetStartPosition. ExecuteScalar then compares lastScn
        /// with that start. On paramOutput the end SCN comes from the online log and LogMiner is
        /// left alone; otherwise LogMiner is started over the logs from the start SCN onward,
        /// unless it is already running.
        /// </summary>
        public void AddParameterValue(ItemList2<object> scns, Object lastScn)
        {
            // A null or empty list leaves scnValues from an earlier call in place.
            if (scns == null || scns.tG() == 0)
            {
                this.startScn = InitialScn;
            }
            else
            {
                this.scnValues = scns;
                // Passing null as the bound makes FindEarliestScn return the smallest non-null
                // SCN.
                this.startScn = GetStartPosition(this.FindEarliestScn(this.scnValues, null));
            }

            // Get the end SCN from the online log, or else start LogMiner over the logs
            if (this.ExecuteScalar(null, null, null, lastScn) == RealDbDataAccess.paramOutput)
            {
                this.endScn = GetEndScn();
            }
            else
            {
                this.endScn = null;
                // Add the log files
                if (this.logMinerStopped && !StringUtil.Iq(this.startScn, InitialScn))
                {
                    if (this.provider.LogMode.IsEnabled)
                    {
                        // The current PDB name is read before the switch so the session can return
                        // to it once LogMiner has started in the root container.
                        string pdbName = GetPdbName();
                        SetContainer(RootContainer);
                        string[] logFiles = this.GetLogFiles(this.startScn);
                        // STARTSCN is one above the value that StringUtil.KC gives for startScn
                        // with 0 as its second argument; for 1000 it is 1001.
                        string firstScn = (StringUtil.KC(this.startScn, 0) + 1).ToString();
                        StartLogMiner(logFiles, firstScn);
                        // Set only after StartLogMiner returns, so if it throws the flag stays
                        // true and the next call tries again.
                        this.logMinerStopped = false;
                        // Returns the session to the PDB it was in before the switch.
                        SetContainer(pdbName);
                    }
                    else
                    {
                        string[] logFiles = this.GetLogFiles(this.startScn);
                        string firstScn = (StringUtil.KC(this.startScn, 0) + 1).ToString();
                        StartLogMiner(logFiles, firstScn);
                        this.logMinerStopped = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs ALTER SESSION SET CONTAINER with the quoted name. It returns false whenever it
        /// succeeds and wraps any failure in a ProviderException.
        /// </summary>
        private bool SetContainer(string container)
        {
            IDataStatement statement = null;
            IResultSet result = null;
            string sql = null;
            try
            {
                sql = "alter session set container=" + this.provider.QuoteIdentifier(container);
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                result = this.provider.ExecuteQuery(statement, new QueryParameterCollection(), 0);
                return false;
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", StringUtil.Yh("Alter session set container failed. {0}", sql), ex);
            }
            finally
            {
                if (result != null)
                {
                    result.Close();
                }
                if (statement != null)
                {
                    statement.Close();
                }
            }
        }

        /// <summary>
        /// Returns NAME from the first row of V$PDBS, or null when there are no rows. Errors while
        /// closing are swallowed so they cannot replace the result.
        /// </summary>
        private string GetPdbName()
        {
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                string sql = "SELECT NAME FROM V$PDBS";
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                result = this.provider.ExecuteQuery(statement, null, 0);
                string pdbName = null;
                if (result.Next())
                {
                    pdbName = (string)result.GetValue(0);
                }
                return pdbName;
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", "Cannot get pdbName", ex);
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (statement != null)
                {
                    try
                    {
                        statement.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds one anonymous PL/SQL block that adds every log file and then starts LogMiner, so
        /// adding and starting happen in a single round trip. An empty array yields only the
        /// START_LOGMNR call.
        /// </summary>
        private void StartLogMiner(string[] logFiles, string firstScn)
        {
            IDataStatement statement = null;
            TextBuffer sql = new TextBuffer();
            sql.Append("BEGIN ");
            for (int index = 0; index < logFiles.Length; index++)
            {
                sql.Append("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").Append(logFiles[index]);
                sql.Append("' , OPTIONS => ").Append(AddFileOption).Append(" );");
            }
            sql.Append("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");

            sql.Append(DictionaryFromOnlineCatalogOption + CommittedDataOnlyOption);

            sql.Append(", STARTSCN => ").Append(firstScn).Append(");");

            sql.Append("END;");
            try
            {
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(sql.ToString()), 1));
                this.provider.ExecuteQuery(statement, null, 0);
                return;
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", "Failed to start the LogMiner", ex);
            }
            finally
            {
                if (statement != null)
                {
                    try
                    {
                        statement.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Ends the LogMiner session; its only caller, ResetState, catches the ProviderException it
        /// raises.
        /// </summary>
        private void EndLogMiner()
        {
            String sql = "BEGIN DBMS_LOGMNR.END_LOGMNR(); END;";
            IDataStatement statement = null;
            try
            {
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                this.provider.ExecuteQuery(statement, new QueryParameterCollection(), 0);
                return;
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", "Failed to end the LogMiner", ex);
            }
            finally
            {
                if (statement != null)
                {
                    try
                    {
                        statement.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Lists the redo files that can hold changes after scn: first the archived logs with
        /// STATUS 'A' whose NEXT_CHANGE# is above scn, in SEQUENCE# order, then one MEMBER from the
        /// unarchived online logs.
        /// </summary>
        private string[] GetLogFiles(string scn)
        {
            ItemList2<String> logFiles = new ItemList2<String>();
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                QueryParameterCollection parameters = new QueryParameterCollection();
                parameters.Add(new QueryParameter("@1", scn));
                string archivedSql = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(archivedSql), 1));
                result = this.provider.ExecuteQuery(statement, parameters, 0);
                while (result.Next())
                {
                    logFiles.Add((string)result.GetValue(0));
                }
                // The first statement is closed and both handles are cleared before reuse, so the
                // finally block closes only the second statement.
                result.Close();
                result = null;
                statement.Close();
                statement = null;

                string onlineSql = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(onlineSql), 1));
                result = this.provider.ExecuteQuery(statement, null, 0);
                // Only the first row is read, so one member of one online group is added.
                if (result.Next())
                {
                    logFiles.Add((string)result.GetValue(0));
                }
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", "Failed to get the redo log files", ex);
            }
            finally
            {
                if (result != null)
                {
                    result.Close();
                }
                if (statement != null)
                {
                    statement.Close();
                }
            }
            return StringUtil.ML(logFiles);
        }

        /// <summary>
        /// Callers use only the sign: a negative result puts first before second, a positive one
        /// after. Each string goes through StringUtil.KC with long.MaxValue as its second argument
        /// before the subtraction.
        /// </summary>
        private long CompareScn(string first, string second)
        {
            return (long)(StringUtil.KC(first, long.MaxValue) - StringUtil.KC(second, long.MaxValue));
        }

        /// <summary>
        /// Returns FIRST_CHANGE# of the first unarchived online log row as text, or null when the
        /// query yields no row.
        /// </summary>
        private string GetEndScn()
        {
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                string sql = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                result = this.provider.ExecuteQuery(statement, null, 0);
                if (result.Next())
                {
                    string scn = StringUtil.@as(result.GetValue(0));
                    return scn;
                }
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", "Failed to get the end SCN", ex);
            }
            finally
            {
                if (result != null)
                {
                    result.Close();
                }
                if (statement != null)
                {
                    statement.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Clamps scn to the logs on hand. Among archived logs that end after scn,
        /// MIN(FIRST_CHANGE#) is the oldest usable SCN: if scn is before it, that value is used,
        /// otherwise scn is used. When the archived step leaves no answer, the same test runs
        /// against the unarchived online log.
        /// </summary>
        private string GetStartPosition(string scn)
        {
            string startPosition = null;
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                QueryParameterCollection parameters = new QueryParameterCollection();
                parameters.Add(new QueryParameter("@1", scn));
                string archivedSql = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ?";
                statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(archivedSql), 1));
                result = this.provider.ExecuteQuery(statement, parameters, 0);
                string firstChange;
                if (result.Next())
                {
                    firstChange = (string)result.GetValue(0, 16);
                    if (CompareScn(scn, firstChange) < 0)
                    {
                        startPosition = firstChange;
                    }
                    else
                    {
                        startPosition = scn;
                    }
                }

                // Reached when the archived step left startPosition null or empty.
                if (StringUtil.IsNullOrEmpty(startPosition))
                {
                    // The archived-log handles are closed and cleared first so the finally block
                    // does not close them twice.
                    result.Close();
                    result = null;
                    statement.Close();
                    statement = null;
                    string onlineSql = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                    statement = this.provider.CreateStatement(new SQLQuery(SqlParser.Parse(onlineSql), 1));
                    result = this.provider.ExecuteQuery(statement, null, 0);
                    if (result.Next())
                    {
                        string onlineFirstChange = (string)result.GetValue(0, 16);
                        if (CompareScn(scn, onlineFirstChange) < 0)
                        {
                            startPosition = onlineFirstChange;
                        }
                        else
                        {
                            startPosition = scn;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ProviderException("[Oracle CDC]", "Failed to get the Start Position", ex);
            }
            finally
            {
                if (result != null)
                {
                    result.Close();
                }
                if (statement != null)
                {
                    statement.Close();
                }
            }
            // A result later than scn is replaced by the earliest stored SCN above it, if there is
            // one. For scn 500 and an oldest archived first change of 700, the start is 700; with
            // stored SCNs 500, 750 and 900 it becomes 750.
            if (CompareScn(startPosition, scn) > 0)
            {
                startPosition = this.FindEarliestScn(this.scnValues, startPosition);
            }
            return startPosition;
        }

        private string RebuildQuery(string sql)
        {
            RebuildOptions options = RebuildOptions.Oracle;
            options.SetParaNamePattern("@replparam{0}");
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(options);
            return builder.Build(SqlParser.Parse(sql).GetStatement());
        }

        /// <summary>
        /// Returns the smallest non-null SCN strictly above lowerBound, or the smallest overall
        /// when lowerBound is null or empty, using CompareScn for the ordering; if nothing
        /// qualifies it returns lowerBound itself. Where CompareScn ranks 300 &lt; 400 &lt; 500
        /// &lt; 800 &lt; 900, the SCNs 500, 300 and 800 give 500 with bound 400, 300 with no bound,
        /// and 900 with bound 900.
        /// </summary>
        public string FindEarliestScn(ItemList2<object> scns, string lowerBound)
        {
            string earliest = null;
            using (ItemEnumerator<Object> enumerator = scns.i())
            {
                while (enumerator.MoveNext())
                {
                    Object current = enumerator.Current;
                    if (null != current)
                    {
                        string scn = StringUtil.@as(current);

                        if (StringUtil.IsNullOrEmpty(lowerBound) || CompareScn(scn, lowerBound) > 0)
                        {
                            if (null == earliest || CompareScn(scn, earliest) < 0)
                            {
                                earliest = scn;
                            }
                        }
                    }
                }
            }

            if (StringUtil.IsNullOrEmpty(earliest))
            {
                earliest = lowerBound;
            }
            return earliest;
        }

        /// <summary>
        /// Returns the start SCN from the last AddParameterValue call and ignores its arguments.
        /// </summary>
        public string BuildCommandText(string catalog, string schema, string table)
        {
            return this.startScn;
        }

        /// <summary>
        /// Returns endScn, which is null unless the online-log path was taken.
        /// </summary>
        public string BuildSelectText(string catalog, string schema, string table)
        {
            return this.endScn;
        }

        /// <summary>
        /// Returns the SCN column name regardless of its arguments.
        /// </summary>
        public string BuildInsertText(string catalog, string schema, string table)
        {
            return ScnColumn;
        }

        /// <summary>
        /// Turns a SELECT over one table into the LogMiner contents query and runs it. The table
        /// must resolve to exactly one match, a lone * is expanded into every column, and tables
        /// without primary keys are refused. The caller's statement receives the rewritten query,
        /// and only the SCN parameter found in the WHERE clause is bound. Without a SELECT, the
        /// wrapped result is null.
        /// </summary>
        public virtual IResultSet ExecuteReader(IDataStatement statement, QueryParameterCollection parameters)
        {
            IResultSet result = null;
            string schema = null;
            string table = null;
            ColumnInfo[] columnInfos = null;
            ItemList2<string> columnNames = null;

            if (statement != null && statement.GetQuery() != null && statement.GetQuery().GetQuery() != null && statement.GetQuery().GetQuery().GetSelect() != null)
            {
                SqlQueryStatement select = statement.GetQuery().GetQuery().GetSelect();
                SqlCollection<SqlColumn> selectColumns = select.GetColumns();
                SqlTable sqlTable = select.GetTable();
                TableInfo[] tables = this.provider.GetTables(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), new string[]
                {
                    "table"
                });

                // Zero matches and several matches both raise the same error, so an ambiguous name
                // is reported as missing.
                if (tables != null && tables.Length == 1)
                {
                    schema = tables[0].GetSchemaName();
                    table = tables[0].GetTableName();
                }
                else
                {
                    throw new ProviderException("[Oracle CDC]", StringUtil.Yh("The table {0} does not exist.", sqlTable.GetName()));
                }

                columnInfos = this.provider.GetColumns(null, schema, table, null);

                // Only a lone * is expanded: the list is cleared and refilled with every column
                // name from columnInfos, in that order.
                if (selectColumns.Size() == 1 && selectColumns.Get(0) is SqlWildcardColumn)
                {
                    selectColumns.Clear();
                    foreach (ColumnInfo columnInfo in columnInfos)
                    {
                        selectColumns.Add(new SqlGeneralColumn(columnInfo.GetColumnName()));
                    }
                }

                if (selectColumns.Size() > 0)
                {
                    columnNames = new ItemList2<string>(selectColumns.Size());
                    foreach (SqlColumn selectColumn in selectColumns)
                    {
                        columnNames.Add(selectColumn.GetColumnName());
                    }
                }

                SqlConditionNode criteria = statement.GetQuery().GetQuery().GetSelect().GetCriteria();
                QueryParameterCollection scnParameters = new QueryParameterCollection();

                if (criteria != null)
                {
                    // The parameter bound to the SCN condition is the only one passed on; a SELECT
                    // with no WHERE clause runs with no parameters.
                    QueryParameter scnParameter = ProviderHelpers.FindMatchingParameter(parameters, (SqlValueExpression)ProviderHelpers.FindLikeValue(criteria, ScnColumn, false));
                    scnParameters.Add(scnParameter);
                }

                PrimaryKeyInfo[] primaryKeys = this.provider.GetPrimaryKeys(null, schema, table);
                if (primaryKeys == null || primaryKeys.Length == 0)
                {
                    throw new ProviderException("[Oracle CDC]", StringUtil.Yh("The CDC does not support the table {0} without primary keys", table));
                }

                string sql = this.BuildContentsQuery(schema, table, columnNames, primaryKeys, columnInfos);

                // The statement object itself is changed, so later runs of it use the contents
                // query.
                statement.SetQuery(new SQLQuery(SqlParser.Parse(this.RebuildQuery(sql)), 1));
                // The query runs from the root container, where AddParameterValue started LogMiner
                // under the same LogMode check.
                if (this.provider.LogMode.IsEnabled)
                {
                    this.SetContainer(RootContainer);
                }

                result = this.provider.ExecuteQuery(statement, scnParameters, 0);
            } // query is not null

            return new ColumnMappedResultSet(result, columnInfos);
        }

        /// <summary>
        /// Returns paramOutput when value is null or when startScn compares later than value, and
        /// paramInput otherwise; catalog, schema and table are ignored. Where CompareScn ranks 900
        /// &lt; 1000 &lt; 1200, a start of 1000 with a value of 900 gives paramOutput, and with
        /// 1200 gives paramInput.
        /// </summary>
        public int ExecuteScalar(string catalog, string schema, string table, Object value)
        {
            if (value == null)
            {
                return RealDbDataAccess.paramOutput;
            }

            if (this.CompareScn(this.startScn, (string)value) > 0)
            {
                return RealDbDataAccess.paramOutput;
            }

            return RealDbDataAccess.paramInput;
        }

        public void ExecuteNonQuery(string catalog, string schema, string table, Object value)
        {
            return;
        }

        public bool IsConnected()
        {
            return true;
        }

        public bool IsInTransaction()
        {
            return false;
        }

        public bool CanRetry()
        {
            return true;
        }

        /// <summary>
        /// Matches TIMESTAMP WITH TIME ZONE, with or without a precision such as TIMESTAMP(9) and
        /// with any whitespace between the words. The match is case-sensitive and anchored, so
        /// TIMESTAMP WITH LOCAL TIME ZONE and lower-case names do not match.
        /// </summary>
        public bool IsTimestampWithTimeZone(string typeName)
        {
            string pattern = "^TIMESTAMP(?:\\(\\d+\\))?\\s+WITH\\s+TIME\\s+ZONE$";
            Regex regex = new Regex(pattern);
            return regex.IsMatch(typeName);
        }

        /// <summary>
        /// Ends a running LogMiner session and clears both SCNs so the next AddParameterValue
        /// starts over. A failure while ending goes to provider.n instead of propagating, and the
        /// flag is set to true either way, so a failed end is not retried.
        /// </summary>
        public void ResetState()
        {
            if (!this.logMinerStopped)
            {
                try
                {
                    EndLogMiner();
                }
                catch (Exception ex)
                {
                    this.provider.n(StringUtil.sw(ex), RealDbDataAccess.columnLogLevel);
                }
            }
            this.logMinerStopped = true;
            this.startScn = null;
            this.endScn = null;
        }

        /// <summary>
        /// Returns the first column for which StringUtil.Iq holds against name, or null when
        /// columns is null or nothing matches.
        /// </summary>
        protected internal ColumnInfo FindColumn(ColumnInfo[] columns, string name)
        {
            if (columns == null)
            {
                return null;
            }

            foreach (ColumnInfo column in columns)
            {
                if (StringUtil.Iq(column.GetColumnName(), name))
                {
                    return column;
                }
            }
            return null;
        }
    }
}
