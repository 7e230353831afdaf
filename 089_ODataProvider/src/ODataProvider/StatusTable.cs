// StatusTable, the status rows of the REPLICATE jobs (the table EVDEFEN_SYNC_STATUS) that ReplicateStatementExecutor
// and sys_syncstatus read and write, whose readable twin is 087's SyncStatusStore (SqlFunctions.SyncStatus.cs) under the
// names its callers give it: S(connection, options) Create (the rows go to the cache database when no status provider
// or connection is set, else to the status database, else each of the two taken from the cache's settings; with no
// cache database a SQLite file evdefen_sync_status.db in the working directory), S(statement) LoadStatus (the rows of a
// statement's key, or all the rows of this source and destination), S() MoveNext, B/t/o/f/u/K/g/W/y/C the current row's
// ReplicateId, Source, Destination, Query, LastModTime, LastRunTime, Status, Info, AffectedRows and Other,
// S(statement, ...) Upsert, m() OpenConnection, i()/l() the source's and destination's keys. The key of a row is the
// MD5 of the statement's SQLite text without its options (or its ReplicateId option) with the source's key properties
// (DbOptions.KeyProperties) and the destination's (the cache database's provider and connection string: 087 asks its
// cache access for its key properties, which 089's ChangeCaptureAccess does not name). 087's check of the cache
// access's restriction list before it writes there is not held here: 089's cache accesses carry none.
using System;
using System.IO;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class StatusTable {
        private ColumnInfo[] statusColumns;
        private IDataAccess sharedAccess;
        private string providerName;
        private string connectionString;
        private ODataConnection2 connection;
        private static object SyncRoot = new object();
        private System.Collections.Generic.List<StatusRecord> records;
        private int currentIndex = -1;
        private string sourceName;
        private string destinationName;
        private SqlTable statusTable;
        private string keyColumn = "_id";

        private StatusTable() {
        }

        public static StatusTable S(ODataConnection2 connection, ReplicationOptions options) {
            StatusTable store = new StatusTable();
            store.connection = connection;
            CacheConnection cacheConnection = null;
            if (!StringUtil.Nm(connection.GetMetadata().GetProviderName()) && !StringUtil.Nm(connection.GetMetadata().GetConnectionString())) {
                cacheConnection = connection.GetTransaction(false);
            }
            if (StringUtil.Nm(options.StatusProvider) && StringUtil.Nm(options.StatusConnection)) {
                if (cacheConnection != null) {
                    store.sharedAccess = cacheConnection;
                }
                else {
                    store.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
                    string path = connection.GetWorkingDirectoryPath();
                    if (Directory.Exists(path)) path = Path.Combine(path, ReplicateStatementExecutor.SyncTable);
                    store.connectionString = "data source=file:" + path;
                }
            }
            else if (string.Equals(options.StatusProvider, options.ProviderName, StringComparison.OrdinalIgnoreCase) && string.Equals(options.StatusConnection, options.ConnectionString, StringComparison.OrdinalIgnoreCase) && cacheConnection != null) {
                store.sharedAccess = cacheConnection;
            }
            else {
                store.providerName = StringUtil.Nm(options.StatusProvider) ? options.ProviderName : options.StatusProvider;
                store.connectionString = StringUtil.Nm(options.StatusConnection) ? options.ConnectionString : options.StatusConnection;
            }
            store.sourceName = GetPropertiesKey(connection);
            if (cacheConnection != null) {
                store.destinationName = GetConnectionKey(connection);
            }
            store.statusTable = new SqlTable(connection.GetCacheCatalog(), connection.GetCacheSchema(), "EVDEFEN_SYNC_STATUS");
            if (!StringUtil.Nm(options.StatusIdentifier)) {
                store.keyColumn = options.StatusIdentifier;
            }
            return store;
        }

        /// <summary>The rows of the statement's key, or of this source and destination when none is given; a missing table or a failed query gives none and is logged.</summary>
        public void S(SqlReplicateStatement statement) {
            records = new System.Collections.Generic.List<StatusRecord>();
            currentIndex = -1;
            IResultSet resultSet = null;
            lock (SyncRoot) {
                IDataAccess access = null;
                try {
                    access = m();
                    if (!EnsureStatusTable(access, false)) {
                        return;
                    }
                    if (statement != null) {
                        string replicateId = GetStatementKey(statement);
                        string statusKey = ResolveKey(statement, replicateId, sourceName, destinationName);
                        resultSet = SelectByKey(access, string.Equals(keyColumn, "ReplicateId", StringComparison.OrdinalIgnoreCase) ? replicateId : statusKey);
                    }
                    else {
                        resultSet = SelectBySourceAndDestination(access, sourceName, destinationName);
                    }
                    ColumnInfo[] metadata = resultSet.GetMetadata();
                    int replicateIdIndex = IndexOf(metadata, "ReplicateId");
                    int sourceIndex = IndexOf(metadata, "Source");
                    int destinationIndex = IndexOf(metadata, "Destination");
                    int queryIndex = IndexOf(metadata, "Query");
                    int lastModTimeIndex = IndexOf(metadata, "LastModTime");
                    int lastRunTimeIndex = IndexOf(metadata, "LastRunTime");
                    int infoIndex = IndexOf(metadata, "Info");
                    int statusIndex = IndexOf(metadata, "Status");
                    int affectedRowsIndex = IndexOf(metadata, "AffectedRows");
                    int otherIndex = IndexOf(metadata, "Other");
                    while (resultSet.Next()) {
                        StatusRecord record = new StatusRecord();
                        if (lastModTimeIndex > -1) {
                            object value = resultSet.GetValue(lastModTimeIndex, 6);
                            if (value != null) record.LastModTime = DateTimeParts.u(value);
                        }
                        if (lastRunTimeIndex > -1) {
                            object value = resultSet.GetValue(lastRunTimeIndex, 6);
                            if (value != null) record.LastRunTime = DateTimeParts.u(value);
                        }
                        if (affectedRowsIndex > -1) {
                            object value = resultSet.GetValue(affectedRowsIndex, 11);
                            if (value != null) record.AffectedRows = Convert.ToInt32(value);
                        }
                        if (infoIndex > -1) record.Info = (string)resultSet.GetValue(infoIndex, 16);
                        if (statusIndex > -1) record.Status = (string)resultSet.GetValue(statusIndex, 16);
                        if (replicateIdIndex > -1) record.ReplicateId = (string)resultSet.GetValue(replicateIdIndex, 16);
                        if (queryIndex > -1) record.Query = (string)resultSet.GetValue(queryIndex, 16);
                        if (sourceIndex > -1) record.Source = (string)resultSet.GetValue(sourceIndex, 16);
                        if (destinationIndex > -1) record.Destination = (string)resultSet.GetValue(destinationIndex, 16);
                        if (otherIndex > -1) record.Other = (string)resultSet.GetValue(otherIndex, 16);
                        records.Add(record);
                    }
                }
                catch (Exception ex) {
                    Log("Loading Sync status DataContext for '{0}' query has failed. Error:{1}", BuildSql(statement), ex.Message);
                }
                finally {
                    if (resultSet != null) {
                        try {
                            resultSet.Close();
                        }
                        catch (Exception) {
                        }
                    }
                    CloseConnection(access);
                }
            }
        }

        public bool S() {
            if (records == null) return false;
            if (currentIndex + 1 < records.Count) {
                currentIndex++;
                return true;
            }
            return false;
        }

        public DateTimeParts u() { return records[currentIndex].LastModTime; }
        public DateTimeParts K() { return records[currentIndex].LastRunTime; }
        public string g() { return records[currentIndex].Status; }
        public string W() { return records[currentIndex].Info; }
        public int y() { return records[currentIndex].AffectedRows; }
        public string f() { return records[currentIndex].Query; }
        public string t() { return records[currentIndex].Source; }
        public string o() { return records[currentIndex].Destination; }
        public string C() { return records[currentIndex].Other; }
        public string B() { return records[currentIndex].ReplicateId; }
        public string i() { return sourceName; }
        public string l() { return destinationName; }

        /// <summary>Updates the row of the statement's key, else inserts it (under the lock, so two writers of one key do not both insert); a failure is logged and thrown.</summary>
        public void S(SqlReplicateStatement statement, DateTimeParts lastModTime, DateTimeParts lastRunTime, string status, string info, int affectedRows, string other) {
            lock (SyncRoot) {
                IDataAccess access = null;
                try {
                    access = m();
                    EnsureStatusTable(access, true);
                    SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                    QueryParameterCollection parameters = new QueryParameterCollection();
                    SqlConditionNode criteria = null;
                    SqlReplicateStatement statementCopy = (SqlReplicateStatement)statement.Clone();
                    statementCopy.SetOptions(new SqlCollection<SqlCacheOption>());
                    string replicateId = GetStatementKey(statement);
                    string statusKey = ResolveKey(statement, replicateId, sourceName, destinationName);
                    bool byReplicateId = string.Equals(keyColumn, "ReplicateId", StringComparison.OrdinalIgnoreCase);
                    string lookupKey = byReplicateId ? replicateId : statusKey;
                    if (info != null && info.Length > 4000) info = info.Substring(0, 4000);
                    SqlStatement sqlStatement;
                    if (RecordExists(access, lookupKey)) {
                        sqlStatement = new SqlUpdateStatement(null);
                        sqlStatement.SetTable(statusTable);
                        if (lastModTime != null) AddColumnParameter(columns, parameters, "LastModTime", 6, (SqlFunctions.DateValue)lastModTime);
                        AddColumnParameter(columns, parameters, "LastRunTime", 6, (SqlFunctions.DateValue)lastRunTime);
                        AddColumnParameter(columns, parameters, "Status", 16, status);
                        AddColumnParameter(columns, parameters, "Info", 16, info);
                        AddColumnParameter(columns, parameters, "AffectedRows", 11, affectedRows);
                        AddColumnParameter(columns, parameters, "Other", 16, other);
                        AddColumnParameter(columns, parameters, "Query", 16, ShortenQuery(BuildSql(statementCopy)));
                        AddColumnParameter(columns, parameters, "Source", 16, sourceName);
                        AddColumnParameter(columns, parameters, "Destination", 16, destinationName);
                        if (byReplicateId) {
                            AddColumnParameter(columns, parameters, "_id", 16, statusKey);
                            criteria = AppendEqualsCondition(criteria, parameters, "ReplicateId", 16, lookupKey);
                        }
                        else {
                            AddColumnParameter(columns, parameters, "ReplicateId", 16, replicateId);
                            criteria = AppendEqualsCondition(criteria, parameters, "_id", 16, lookupKey);
                        }
                    }
                    else {
                        sqlStatement = new SqlInsertStatement(null);
                        sqlStatement.SetTable(statusTable);
                        AddColumnParameter(columns, parameters, "_id", 16, statusKey);
                        AddColumnParameter(columns, parameters, "ReplicateId", 16, replicateId);
                        if (lastModTime != null) AddColumnParameter(columns, parameters, "LastModTime", 6, (SqlFunctions.DateValue)lastModTime);
                        AddColumnParameter(columns, parameters, "LastRunTime", 6, (SqlFunctions.DateValue)lastRunTime);
                        AddColumnParameter(columns, parameters, "Status", 16, status);
                        AddColumnParameter(columns, parameters, "Info", 16, info);
                        AddColumnParameter(columns, parameters, "Source", 16, sourceName);
                        AddColumnParameter(columns, parameters, "Destination", 16, destinationName);
                        AddColumnParameter(columns, parameters, "Query", 16, ShortenQuery(BuildSql(statementCopy)));
                        AddColumnParameter(columns, parameters, "AffectedRows", 11, affectedRows);
                        AddColumnParameter(columns, parameters, "Other", 16, other);
                    }
                    sqlStatement.SetColumns(columns);
                    sqlStatement.SetCriteria(criteria);
                    Run(access, BuildText(sqlStatement), parameters);
                }
                catch (Exception ex) {
                    Log("Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", BuildSql(statement), ex.Message);
                    throw;
                }
                finally {
                    CloseConnection(access);
                }
            }
        }

        /// <summary>The cache database's access when the rows go there, else a new connection to the status database.</summary>
        public IDataAccess m() {
            if (sharedAccess != null) return sharedAccess;
            ArgumentList properties = new ArgumentList();
            properties.S("providername", providerName);
            properties.S("connectionstring", connectionString);
            properties.S("userconnectionid", connection.GetUserConnectionId());
            CacheConnection access = new ConnectionPool(connection).CreateConnection(providerName, properties);
            access.Connect();
            return access;
        }

        private void CloseConnection(IDataAccess access) {
            if (access == null || access == sharedAccess) return;
            try {
                access.Disconnect();
            }
            catch (Exception ex) {
                Log("Closing Sync status DataContext has failed. Error: {0}", ex.Message);
            }
        }

        private void Log(string format, params object[] args) {
            if (connection != null && connection.GetLogger() != null) {
                connection.GetLogger().Log(2, LogModules.z.H(connection.GetUserConnectionId()), format, args);
            }
        }

        private static int IndexOf(ColumnInfo[] columns, string name) {
            for (int n = 0; columns != null && n < columns.Length; n++) {
                if (string.Equals(columns[n].GetColumnName(), name, StringComparison.OrdinalIgnoreCase)) return n;
            }
            return -1;
        }

        private static void Run(IDataAccess access, string sql, QueryParameterCollection parameters) {
            IDataStatement dataStatement = null;
            IResultSet result = null;
            try {
                dataStatement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                result = access.ExecuteQuery(dataStatement, parameters, 0);
            }
            finally {
                if (result != null) result.Close();
                if (dataStatement != null) dataStatement.Close();
            }
        }

        private static string BuildText(SqlStatement statement) {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            return builder.Build();
        }

        /// <summary>Whether the status table is there, made (in the SQLite builder's words, as 087's) when asked and missing.</summary>
        private bool EnsureStatusTable(IDataAccess access, bool create) {
            if (statusColumns != null && statusColumns.Length > 0) return true;
            bool exists;
            try {
                statusColumns = access.GetColumns(statusTable.GetCatalog(), statusTable.GetSchema(), statusTable.GetName());
                exists = statusColumns != null && statusColumns.Length > 0;
            }
            catch (Exception ex) {
                exists = false;
                Log("Reading from EVDEFEN_STATUS_TABLE failed. Error:{0}", ex.Message);
            }
            if (create && !exists) {
                SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
                string sql = "CREATE TABLE " + builder.BuildTable(statusTable) + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";
                try {
                    Run(access, sql, null);
                    statusColumns = new ColumnInfo[] {
                        new ColumnInfo("_id", 16, 255), new ColumnInfo("ReplicateId", 16, 255), new ColumnInfo("Source", 16, 4000),
                        new ColumnInfo("Destination", 16, 4000), new ColumnInfo("Query", 16, 4000), new ColumnInfo("LastModTime", 6, 19),
                        new ColumnInfo("LastRunTime", 6, 19), new ColumnInfo("Status", 16, 1), new ColumnInfo("Info", 16, 4000),
                        new ColumnInfo("AffectedRows", 11, 10), new ColumnInfo("Other", 16, 4000) };
                    exists = true;
                }
                catch (Exception ex) {
                    Log("Creating EVDEFEN_STATUS_TABLE failed. Error:{0}", ex.Message);
                    throw;
                }
            }
            return exists;
        }

        private bool RecordExists(IDataAccess access, string key) {
            IResultSet result = null;
            try {
                result = SelectByKey(access, key);
                return result.Next();
            }
            catch (Exception) {
                return false;
            }
            finally {
                if (result != null) result.Close();
            }
        }

        private IResultSet SelectByKey(IDataAccess access, string key) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlSelectStatement select = NewSelect();
            if (!StringUtil.Nm(key)) {
                if (string.Equals(keyColumn, "_id", StringComparison.OrdinalIgnoreCase)) {
                    select.SetCriteria(AppendEqualsCondition(null, parameters, "_id", 16, key));
                }
                else if (string.Equals(keyColumn, "ReplicateId", StringComparison.OrdinalIgnoreCase)) {
                    select.SetCriteria(AppendEqualsCondition(null, parameters, "ReplicateId", 16, key));
                }
            }
            return access.ExecuteQuery(access.CreateStatement(new SQLQuery(SqlParser.Parse(BuildText(select)), 1)), parameters, 0);
        }

        private IResultSet SelectBySourceAndDestination(IDataAccess access, string source, string destination) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlSelectStatement select = NewSelect();
            if (!StringUtil.Nm(source)) select.AddCondition(AppendEqualsCondition(null, parameters, "Source", 16, source));
            if (!StringUtil.Nm(destination)) select.AddCondition(AppendEqualsCondition(null, parameters, "Destination", 16, destination));
            return access.ExecuteQuery(access.CreateStatement(new SQLQuery(SqlParser.Parse(BuildText(select)), 1)), parameters, 0);
        }

        private SqlSelectStatement NewSelect() {
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add(new SqlWildcardColumn());
            SqlSelectStatement select = new SqlSelectStatement(null);
            select.SetTable(statusTable);
            select.SetColumns(columns);
            return select;
        }

        public static string BuildSql(SqlReplicateStatement statement) {
            if (statement == null) return null;
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(RebuildOptions.SQLite);
            return builder.Build(statement);
        }

        private static string OptionValue(SqlCollection<SqlCacheOption> options, string name) {
            if (options != null) {
                foreach (SqlCacheOption option in options) {
                    if (string.Equals(option.GetOpName(), name, StringComparison.OrdinalIgnoreCase)) {
                        return option.GetOpValue().Evaluate().GetValueAsString(null);
                    }
                }
            }
            return null;
        }

        /// <summary>An explicit "_id" option, else the MD5 of the replicate id with the source and destination.</summary>
        public static string ResolveKey(SqlReplicateStatement statement, string replicateId, string source, string destination) {
            string key = OptionValue(statement.GetOptions(), "_id");
            if (key == null) {
                key = ComputeHash(replicateId ?? GetStatementKey(statement), source, destination);
            }
            return key;
        }

        /// <summary>An explicit "ReplicateId" option, else the MD5 of the statement's SQLite text without its options.</summary>
        public static string GetStatementKey(SqlReplicateStatement statement) {
            if (statement == null) return null;
            string key = OptionValue(statement.GetOptions(), "ReplicateId");
            if (key == null) {
                SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
                copy.SetOptions(new SqlCollection<SqlCacheOption>());
                key = Md5Hex(BuildSql(copy));
            }
            return key;
        }

        /// <summary>A query over 4000 characters is kept as "MD5:" and its hash.</summary>
        public static string ShortenQuery(string query) {
            if (!StringUtil.Nm(query) && query.Length > 4000) return "MD5:" + Md5Hex(query);
            return query;
        }

        public static string ComputeHash(string value, string source, string destination) {
            return Md5Hex(value + (source ?? "") + (destination ?? ""));
        }

        /// <summary>The destination's key: the cache database's provider and connection string, none without a cache database.</summary>
        internal static string GetConnectionKey(ODataConnection2 connection) {
            if (StringUtil.Nm(connection.GetMetadata().GetProviderName()) || StringUtil.Nm(connection.GetMetadata().GetConnectionString())) return null;
            ArgumentList cache = new ArgumentList();
            cache.S("providername", connection.GetMetadata().GetProviderName());
            cache.S("connectionstring", connection.GetMetadata().GetConnectionString());
            return BuildPropertiesKey(new string[] { "providername", "connectionstring" }, cache);
        }

        private static string Md5Hex(string text) {
            return SqlFunctions.StringUtil2.ToHexString(HashUtil.eB("MD5", System.Text.Encoding.UTF8.GetBytes(text ?? "")));
        }

        internal static string GetPropertiesKey(ODataConnection2 connection) {
            string[] keyProperties = connection.GetStringArrayOption(DbOptions.KeyProperties);
            ArgumentList values = new ArgumentList();
            if (keyProperties != null) {
                foreach (string property in keyProperties) {
                    values.S(property.ToLowerInvariant(), connection.GetConnectionProperty(property) ?? "");
                }
            }
            return BuildPropertiesKey(keyProperties, values);
        }

        /// <summary>The key properties with a value, lower-cased, once each, as a connection string; over 4000 characters its hash code.</summary>
        private static string BuildPropertiesKey(string[] keys, ArgumentList values) {
            if (keys == null || keys.Length == 0) return null;
            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
            foreach (string key in keys) {
                string name = key.ToLowerInvariant();
                if (values.ContainsKey(name) && !builder.ContainsKey(name)) {
                    builder.Add(name, (string)values.B(name));
                }
            }
            string result = builder.ConnectionString;
            return result.Length > 4000 ? "" + result.GetHashCode() : result;
        }

        private static void AddColumnParameter(SqlCollection<SqlColumn> columns, QueryParameterCollection parameters, string name, int dataType, object value) {
            string parameterName = "p_" + parameters.Size();
            columns.Add(new SqlGeneralColumn(name, new SqlValueExpression("@" + parameterName)));
            parameters.Add(new QueryParameter(parameterName, dataType, value));
        }

        private static SqlConditionNode AppendEqualsCondition(SqlConditionNode condition, QueryParameterCollection parameters, string name, int dataType, object value) {
            string parameterName = "cp_" + parameters.Size();
            parameters.Add(new QueryParameter(parameterName, dataType, value));
            SqlCriteria criteria = new SqlCriteria(new SqlGeneralColumn(name), ComparisonType.EQUAL, new SqlValueExpression("@" + parameterName));
            return condition == null ? (SqlConditionNode)criteria : new SqlCondition(condition, SqlLogicalOperator.And, criteria);
        }

        private sealed class StatusRecord {
            public string Source;
            public string Destination;
            public string Query;
            public string Other;
            public string ReplicateId;
            public DateTimeParts LastModTime;
            public DateTimeParts LastRunTime;
            public string Status;
            public string Info;
            public int AffectedRows;
        }
    }

    internal partial class ODataConnection2 {
        /// <summary>The connection's working folder (its Location, else the process's), which the status file of REPLICATE defaults into.</summary>
        internal string GetWorkingDirectoryPath() { return GetWorkingDirectory(); }
    }
}
