/*
 * Runs Oracle LogMiner for change capture and serves the change rows of one table through a query
 * that each subclass writes. StartLogMiner first settles startScn from the SCNs already known and
 * from the archived and online redo logs. GetScnStatus then decides whether only the end SCN is
 * read; otherwise, unless a LogMiner session already answers or startScn is still the initial "0",
 * the redo files from startScn on are registered and LogMiner starts one SCN past it. ReadChanges
 * resolves the table, its columns and primary keys, asks BuildChangeQuery for SQL over
 * V$LOGMNR_CONTENTS, binds the caller's SCN bound, runs the query and wraps the rows in a
 * ChangeResultSet. When LogInfo.r is set and LogInfo.S is not, the log-file work and the change
 * query run in CDB$ROOT, after which the session is set back to LogInfo.ajx.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using EvdeFen;
using EvdeFen.Sql;

namespace ODataProvider
{
    abstract partial class LogMinerSourceBase : CdcProviderBase
    {
        /// <summary>
        /// Connector used for every query in this class; subclasses use it for Ou and LogInfo.
        /// </summary>
        protected internal OracleConnector Connection;
        /// <summary>
        /// Set by StartLogMiner to the initial "0" when no SCNs are known, and otherwise to the
        /// value ResolveStartScn picks. GetStartScn and GetScnStatus read it.
        /// </summary>
        private string startScn;
        /// <summary>
        /// Set by StartLogMiner to the first SCN of the online log when GetScnStatus reports anw,
        /// and to null otherwise.
        /// </summary>
        private string endScn;
        /// <summary>
        /// Must return SQL whose ? placeholders all stand for the lower SCN bound; ReadChanges
        /// binds exactly two parameters carrying that value. The quoted argument receives
        /// ReadChanges' expanded flag, which is true only after a wildcard expansion.
        /// </summary>
        public abstract String BuildChangeQuery(String schema, String table, ItemList2<String> columns, PrimaryKeyInfo[] primaryKeys, ColumnInfo[] columnInfos, bool quoted);

        /// <summary>
        /// Replaced by the list given to StartLogMiner when that list is not empty. ResolveStartScn
        /// reads it to move a start position forward onto a known SCN.
        /// </summary>
        private ItemList2<Object> knownScns = new ItemList2<Object>();
        protected internal static string ScnColumn = "SCN";
        private static string InitialScn = "0";
        /// <summary>
        /// Passed as OPTIONS to every ADD_LOGFILE call.
        /// </summary>
        private static int AddFileOption = 3;
        /// <summary>
        /// This value and CommittedDataOnly are added together for START_LOGMNR's OPTIONS, giving
        /// 18.
        /// </summary>
        private static int DictFromOnlineCatalog = 16;
        private static int CommittedDataOnly = 2;
        /// <summary>
        /// The container the session switches to for LogMiner work when LogInfo.r is set and
        /// LogInfo.S is not.
        /// </summary>
        private static string RootContainer = "CDB$ROOT";

        public LogMinerSourceBase(OracleConnector connector)
        {
            Connection = connector;
        }

        public void StartLogMiner(ItemList2<Object> scns, Object lastScn)
        {
            // With no known SCNs the start stays at "0", which a later check in this method treats
            // as nothing to mine.
            if (scns == null || scns.Ux() == 0)
            {
                startScn = InitialScn;
            }
            else
            {
                knownScns = scns;
                // The smallest known SCN is taken first, and ResolveStartScn then moves it forward
                // if the redo logs no longer reach back that far.
                startScn = ResolveStartScn(FindNextScn(knownScns, null));
            }

            // A null lastScn, or one below startScn, gives anw. In that case only the end SCN is
            // read and LogMiner is not started.
            if (GetScnStatus(null, null, null, lastScn) == ChangeCaptureAccess.anw)
            {
                endScn = ReadEndScn();
                return;
            }
            else
            {
                endScn = null;
            }

            // A session whose V$LOGMNR_CONTENTS already answers is reused, so log files are not
            // added a second time.
            if (IsLogMinerStarted())
            {
                return;
            }
            if (StringUtil.TL(startScn, InitialScn))
            {
                return;
            }

            if (Connection.LogInfo.r)
            {
                bool switched = false;
                if (!Connection.LogInfo.S)
                {
                    SetContainer(RootContainer);
                    switched = true;
                }
                string[] logFiles = GetLogFiles(startScn);
                // Mining begins one past the value StringUtil.Td gives for startScn. For example,
                // 500 gives STARTSCN 501, which leaves out the changes at startScn itself.
                string firstScn = StringUtil.Td(startScn, 0L) + 1L + "";
                this.AddLogFilesAndStart(logFiles, firstScn);
                if (switched)
                {
                    SetContainer(Connection.LogInfo.ajx);
                }
            }
            else
            {
                string[] files = GetLogFiles(startScn);
                string nextScn = StringUtil.Td(startScn, 0L) + 1L + "";
                this.AddLogFilesAndStart(files, nextScn);
            }
        }

        /// <summary>
        /// The catalog, schema and table arguments are ignored. The value is whatever the last
        /// StartLogMiner call set, and GetEndScn works the same way.
        /// </summary>
        public string GetStartScn(string catalog, string schema, string table)
        {
            return startScn;
        }

        public string GetEndScn(string catalog, string schema, string table)
        {
            return endScn;
        }
        public string GetScnColumnName(string catalog, string schema, string table)
        {
            return ScnColumn;
        }

        public virtual IResultSet ReadChanges(IDataStatement statement, QueryParameterCollection parameters)
        {
            // If the statement has no select, nothing runs and the method returns a
            // ChangeResultSet over null with null column infos.
            IResultSet result = null;
            string schemaName = null;
            string tableName = null;
            bool expanded = false;
            ColumnInfo[] columnInfos = null;
            ItemList2<string> columnNames = null;
            if (statement != null && statement.GetQuery() != null && statement.GetQuery().GetQuery() != null && statement.GetQuery().GetQuery().GetSelect() != null)
            {
                SqlQueryStatement select = statement.GetQuery().GetQuery().GetSelect();
                SqlCollection<SqlColumn> columns = select.GetColumns();
                SqlTable table = select.GetTable();
                // Exactly one matching table is required; no match or several matches raise the
                // "does not exist" error.
                TableInfo[] tables = Connection.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new string[] { "table" });
                if (tables != null && tables.Length == 1)
                {
                    schemaName = tables[0].GetSchemaName();
                    tableName = tables[0].GetTableName();
                }
                else
                {
                    throw new ConnectorException("[Oracle CDC]", StringUtil.rf("The table {0} does not exist.", table.GetName()));
                }

                columnInfos = Connection.GetColumns(null, schemaName, tableName, null);
                expanded = false;
                // A lone * is replaced by every column of the table. expanded then becomes the
                // quoted argument of BuildChangeQuery, so only these expanded names go through
                // Connection.Ou there.
                if (columns.Size() == 1 && columns.Get(0) is SqlWildcardColumn)
                {
                    expanded = true;
                    columns.Clear();
                    foreach (ColumnInfo info in columnInfos)
                    {
                        columns.Add(new SqlGeneralColumn(info.GetColumnName()));
                    }
                }

                columnNames = null;
                if (columns.Size() > 0)
                {
                    columnNames = new ItemList2<string>(columns.Size());
                    foreach (SqlColumn column in columns)
                    {
                        columnNames.Add(column.GetColumnName());
                    }
                }

                SqlConditionNode criteria = select.GetCriteria();
                PrimaryKeyInfo[] primaryKeys = Connection.GetPrimaryKeys(null, schemaName, tableName);
                // Tables without primary keys are refused here; DeletedFlagQueryBuilder ranks each
                // key's changes by partitioning on these columns.
                if (primaryKeys == null || primaryKeys.Length == 0)
                {
                    throw new ConnectorException("[Oracle CDC]", StringUtil.rf("The CDC does not support the table {0} without primary keys", tableName));
                }

                string query = BuildChangeQuery(schemaName, tableName, columnNames, primaryKeys, columnInfos, expanded);
                // The built text is rebuilt with the @replparam{0} parameter name pattern, parsed
                // again and set as the statement's query.
                statement.SetQuery(new SQLQuery(SqlParser.Parse(RebuildQuery(query)), 1));
                QueryParameterCollection queryParameters = new QueryParameterCollection();
                if (criteria != null)
                {
                    // The SCN bound comes from the caller's parameter that the criteria tie to the
                    // SCN column. Its type, direction, value and sign are copied into two
                    // parameters, which covers the two placeholders DeletedFlagQueryBuilder
                    // writes.
                    QueryParameter scnParameter = HashUtil.X(parameters, HashUtil.m(criteria, ScnColumn, false));
                    queryParameters.Add(new QueryParameter(StringUtil.rf("@replparam{0}", "1"), scnParameter.GetDataType(), scnParameter.GetDirection(), scnParameter.GetOriginalValue(), scnParameter.GetSign()));
                    queryParameters.Add(new QueryParameter(StringUtil.rf("@replparam{0}", "2"), scnParameter.GetDataType(), scnParameter.GetDirection(), scnParameter.GetOriginalValue(), scnParameter.GetSign()));
                }
                else
                {
                    throw new ConnectorException("[Oracle CDC]", "Failed to get the start SCN");
                }

                bool switched = false;
                // The change query runs in CDB$ROOT under the same condition StartLogMiner uses,
                // and afterwards the session goes back to LogInfo.ajx.
                if (Connection.LogInfo.r && !Connection.LogInfo.S)
                {
                    SetContainer(RootContainer);
                    switched = true;
                }
                result = Connection.ExecuteQuery(statement, queryParameters, 0);
                if (switched)
                {
                    SetContainer(Connection.LogInfo.ajx);
                }
            }

            return new ChangeResultSet(result, columnInfos);
        }

        /// <summary>
        /// Returns anw when lastScn is null or startScn is greater than it, and anv otherwise. A
        /// non-null lastScn must be a string, or the cast throws. Example: startScn 150 with
        /// lastScn "120" gives anw.
        /// </summary>
        public int GetScnStatus(String catalog, String schema, String table, Object lastScn)
        {
            if (lastScn == null)
            {
                return ChangeCaptureAccess.anw;
            }

            if (CompareScn(startScn, (string)lastScn) > 0L)
            {
                return ChangeCaptureAccess.anw;
            }
            else
            {
                return ChangeCaptureAccess.anv;
            }

        }

        public void Ignore(String catalog, String schema, String table, Object value)
        {
        }

        public bool IsSnapshotSupported()
        {
            return true;
        }

        /// <summary>
        /// The base answer; ActiveFlagQueryBuilder overrides it to return true.
        /// </summary>
        public virtual bool HasActiveFlag()
        {
            return false;
        }

        public bool IsIncremental()
        {
            return true;
        }

        public int ClassifyDateType(String typeName)
        {
            // Whitespace, parentheses and digits are removed and the rest is upper-cased, so
            // "timestamp(6)" becomes "TIMESTAMP" and "Date" becomes "DATE". A null typeName makes
            // Regex.Replace throw ArgumentNullException.
            String normalized = Regex.Replace(typeName, "[\\s()\\d]+", "").ToUpper();
            // Stays 1 when no name matches, after the name is logged, so the builders parse
            // unknown types with the same format as type 1.
            int dateType = 1;
            // The checks run in this order, and the first one that StringUtil.Tm accepts decides
            // the type.
            if (StringUtil.Tm(normalized, "TIMESTAMP"))
            {
                dateType = 1;
            }
            else if (StringUtil.Tm(normalized, "TIMESTAMPWITHLOCALTIMEZONE"))
            {
                dateType = 2;
            }
            else if (StringUtil.Tm(normalized, "TIMESTAMPWITHTIMEZONE"))
            {
                dateType = 3;
            }
            else if (StringUtil.Tm(normalized, "DATE"))
            {
                dateType = 4;
            }
            else if (Connection.S().GetLogger() != null)
            {
                Connection.S().GetLogger().Log(2, LogModules.U, typeName + " is not a valid datetime_datatype.", new object[0]);
            }

            return dateType;
        }

        /// <summary>
        /// Returns the first column that StringUtil.TL pairs with name. Returns null for a null
        /// array or when nothing matches.
        /// </summary>
        protected internal ColumnInfo FindColumn(ColumnInfo[] columns, string name)
        {
            if (columns == null)
            {
                return null;
            }

            foreach (ColumnInfo column in columns)
            {
                if (StringUtil.TL(column.GetColumnName(), name))
                {
                    return column;
                }
            }

            return null;
        }

        private bool IsLogMinerStarted()
        {
            try
            {
                // Probes with a one-row query: success means a session is open, and any exception
                // is logged and read as not started.
                String query = "SELECT * FROM V$LOGMNR_CONTENTS WHERE ROWNUM = 1;";
                Connection.u(query, null);
                if (Connection.S().GetLogger() != null)
                {
                    Connection.S().GetLogger().Log(2, LogModules.U, "LogMiner has started.", new object[0]);
                }

                return true;
            }
            catch (Exception ex)
            {
                if (Connection.S().GetLogger() != null)
                {
                    Connection.S().GetLogger().Log(2, LogModules.U, "LogMiner has not started. Exception message:" + StringUtil.CJ(ex), new object[0]);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the smallest non-null SCN above lowerBound; when StringUtil.Nm holds for
        /// lowerBound, every value is a candidate. With no candidate it returns lowerBound itself.
        /// Example: values 120, 100 and 150 with bound 110 give 120.
        /// </summary>
        private string FindNextScn(ItemList2<Object> scns, String lowerBound)
        {
            String next = null;
            using (ItemEnumerator<object> enumerator = scns.A())
            {
                while (enumerator.MoveNext())
                {
                    object value = enumerator.get_Current();
                    if (value != null)
                    {
                        string scn = StringUtil.NC(value);
                        if (StringUtil.Nm(lowerBound) || CompareScn(scn, lowerBound) > 0L)
                        {
                            if (next == null || CompareScn(scn, next) < 0L)
                            {
                                next = scn;
                            }
                        }
                    }
                }
            }

            if (StringUtil.Nm(next))
            {
                next = lowerBound;
            }

            return next;
        }

        private void SetContainer(String container)
        {
            IDataStatement statement = null;
            IResultSet result = null;
            string query = null;
            try
            {
                // The container name goes through Connection.Ou. A failure becomes a
                // ConnectorException that carries this statement text, and the result and
                // statement are closed either way.
                query = "alter session set container=" + Connection.Ou(container);
                statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                result = Connection.ExecuteQuery(statement, new QueryParameterCollection(), 0);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("[Oracle CDC]", StringUtil.rf("Alter session set container failed. {0}", query), ex);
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

        private void AddLogFilesAndStart(string[] logFiles, String firstScn)
        {
            IDataStatement statement = null;
            SqlStringBuilder sql = new SqlStringBuilder();
            // Builds one anonymous PL/SQL block: an ADD_LOGFILE call per file, then START_LOGMNR.
            // Two files give BEGIN, two ADD_LOGFILE calls, START_LOGMNR and END; an empty array
            // leaves only START_LOGMNR.
            sql.OGI("BEGIN ");

            for (int i = 0; i < logFiles.Length; i++)
            {
                sql.OGI("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").OGI(logFiles[i]);
                sql.OGI("' , OPTIONS => ").OGI(AddFileOption).OGI(" );");
            }

            sql.OGI("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
            sql.OGI(DictFromOnlineCatalog + CommittedDataOnly);
            sql.OGI(", STARTSCN => ").OGI(firstScn).OGI(");");
            sql.OGI("END;");
            try
            {
                statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(sql.ToString()), 1));
                Connection.ExecuteQuery(statement, null, 0);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("[Oracle CDC]", "Failed to start the LogMiner", ex);
            }
            finally
            {
                if (statement != null)
                {
                    try
                    {
                        // Errors on close are dropped so they cannot replace the outcome of
                        // starting LogMiner.
                        statement.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private string[] GetLogFiles(String scn)
        {
            ItemList2<string> files = new ItemList2<string>();
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                QueryParameterCollection parameters = new QueryParameterCollection();
                parameters.Add(new QueryParameter("@1", scn));
                // Archived logs whose range ends after scn are listed in SEQUENCE# order, and the
                // current online log follows them at the end of the list.
                string archivedQuery = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? and STANDBY_DEST = 'NO' order by SEQUENCE#";
                statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(archivedQuery), 1));
                result = Connection.ExecuteQuery(statement, parameters, 0);
                while (result.Next())
                {
                    files.Add((string)result.GetValue(0));
                }

                String onlineQuery = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(onlineQuery), 1));
                result = Connection.ExecuteQuery(statement, null, 0);
                // Only the first row is read, so at most one online member is added.
                if (result.Next())
                {
                    files.Add((string)result.GetValue(0));
                }
            }
            catch (Exception ex)
            {
                throw new ConnectorException("[Oracle CDC]", "Failed to get the redo log files", ex);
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

            return StringUtil.Gf(files);
        }

        private long CompareScn(string left, String right)
        {
            // Positive when left is the larger SCN and negative when it is smaller; long.MaxValue
            // is the default given to StringUtil.Td for each side. Example: 105 and 100 give 5.
            return StringUtil.Td(left, long.MaxValue) - StringUtil.Td(right, long.MaxValue);
        }

        private string ReadEndScn()
        {
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                // Returns FIRST_CHANGE# from the first online log row not yet archived, or null
                // when there is no such row.
                String query = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                result = Connection.ExecuteQuery(statement, null, 0);
                if (result.Next())
                {
                    return StringUtil.NC(result.GetValue(0));
                }
            }
            catch (Exception ex)
            {
                throw new ConnectorException("[Oracle CDC]", "Failed to get the end SCN", ex);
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

        private string ResolveStartScn(String scn)
        {
            String resolved = null;
            IDataStatement statement = null;
            IResultSet result = null;
            try
            {
                QueryParameterCollection parameters = new QueryParameterCollection();
                parameters.Add(new QueryParameter("@1", scn));
                // The start becomes the larger of scn and the lowest FIRST_CHANGE# among archived
                // logs that end after scn. The online log's first SCN is consulted only when this
                // step yields nothing.
                String archivedQuery = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? and STANDBY_DEST = 'NO'";
                statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(archivedQuery), 1));
                result = Connection.ExecuteQuery(statement, parameters, 0);
                if (result.Next())
                {
                    string archivedScn = (string)result.GetValue(0, 16);
                    if (CompareScn(scn, archivedScn) < 0L)
                    {
                        resolved = archivedScn;
                    }
                    else
                    {
                        resolved = scn;
                    }
                }

                if (StringUtil.Nm(resolved))
                {
                    String onlineQuery = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                    statement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(onlineQuery), 1));
                    result = Connection.ExecuteQuery(statement, null, 0);
                    if (result.Next())
                    {
                        string onlineScn = (string)result.GetValue(0, 16);
                        if (CompareScn(scn, onlineScn) < 0L)
                        {
                            resolved = onlineScn;
                        }
                        else
                        {
                            resolved = scn;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ConnectorException("[Oracle CDC]", "Failed to get the Start Position", ex);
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

            // A start moved past scn is moved on to the next known SCN above it, or kept if there
            // is none. Example: scn 100 with an archived minimum of 150 gives 150, and known SCNs
            // 100 and 160 then give 160.
            if (CompareScn(resolved, scn) > 0L)
            {
                resolved = FindNextScn(knownScns, resolved);
            }

            return resolved;
        }

        private String RebuildQuery(String query)
        {
            RebuildOptions options = RebuildOptions.Oracle;
            // The pattern matches the @replparam names that ReadChanges gives its two parameters.
            options.SetParaNamePattern("@replparam{0}");
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(options);
            return builder.Build(SqlParser.Parse(query).GetStatement());
        }
    }
}
