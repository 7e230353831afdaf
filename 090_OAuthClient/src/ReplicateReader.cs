namespace OAuthClient
{
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;

    // 087's SyncStatusStore, its reading side: the rows of EVDEFEN_SYNC_STATUS (the REPLICATE jobs' status) in the cache
    // database. 090 opens no status database of its own (CacheStatusProvider/CacheStatusConnection, or 087's SQLite file
    // when there is no cache database), so the rows are read only where they share the cache database; else there are none.
    internal sealed class ReplicateReader
    {
        private IDataAccess access;
        private IConnection connection;
        private List<Record> records;
        private int currentIndex = -1;
        private string sourceName;
        private string destinationName;
        private SqlTable statusTable;
        private string keyColumn = "_id";
        private static readonly object SyncRoot = new object();

        // 087's SyncStatusStore.Create
        public static ReplicateReader t(IConnection connection, ReplicationOptions options)
        {
            ReplicateReader reader = new ReplicateReader();
            reader.connection = connection;
            IDataAccess cache = connection.Lb(false);
            bool sameDatabase = StringUtil2.Tk(options.CacheStatusProvider) && StringUtil2.Tk(options.CacheStatusConnection)
                || StringHelper.i(options.CacheStatusProvider, options.CacheProvider) && StringHelper.i(options.CacheStatusConnection, options.CacheConnection);
            reader.access = sameDatabase ? cache : null;
            reader.sourceName = PropertiesKey(connection.bw(DbOptions.KeyProperties, null), connection);
            if (cache != null)
            {
                reader.destinationName = ConnectionKey(options);
            }
            reader.statusTable = new SqlTable(Blank(connection.GetConnectionProperty("CacheCatalog")), Blank(connection.GetConnectionProperty("CacheSchema")), "EVDEFEN_SYNC_STATUS");
            if (!StringUtil2.Tk(options.StatusIdentifier))
            {
                reader.keyColumn = options.StatusIdentifier;
            }
            return reader;
        }

        // 087's SyncStatusStore.LoadStatus: the rows of the statement's key, or of this source and destination when none is given; a missing table or a failed query gives none and is logged.
        public void P(SqlReplicateStatement statement)
        {
            records = new List<Record>();
            currentIndex = -1;
            if (access == null)
            {
                return;
            }
            IResultSet resultSet = null;
            lock (SyncRoot)
            {
                try
                {
                    ColumnInfo[] columns = access.GetColumns(statusTable.GetCatalog(), statusTable.GetSchema(), statusTable.GetName());
                    if (columns == null || columns.Length == 0)
                    {
                        return;
                    }
                    QueryParameterCollection parameters = new QueryParameterCollection();
                    SqlCollection<SqlColumn> all = new SqlCollection<SqlColumn>();
                    all.Add(new SqlWildcardColumn());
                    SqlSelectStatement select = new SqlSelectStatement(null);
                    select.SetTable(statusTable);
                    select.SetColumns(all);
                    if (statement != null)
                    {
                        string replicateId = StatementKey(statement);
                        bool byReplicateId = StringHelper.i(keyColumn, "ReplicateId");
                        string key = byReplicateId ? replicateId : (Option(statement, "_id") ?? Md5(replicateId + (sourceName ?? "") + (destinationName ?? "")));
                        if (!StringUtil2.Tk(key) && (byReplicateId || StringHelper.i(keyColumn, "_id")))
                        {
                            select.AddCondition(Equal(parameters, keyColumn, key));
                        }
                    }
                    else
                    {
                        if (!StringUtil2.Tk(sourceName)) select.AddCondition(Equal(parameters, "Source", sourceName));
                        if (!StringUtil2.Tk(destinationName)) select.AddCondition(Equal(parameters, "Destination", destinationName));
                    }
                    SqlBuilder builder = SqlBuilder.CreateBuilder();
                    builder.SetStatement(select);
                    resultSet = access.ExecuteQuery(access.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1)), parameters, 0);
                    ColumnInfo[] metadata = resultSet.GetMetadata();
                    while (resultSet.Next())
                    {
                        Record record = new Record();
                        record.ReplicateId = (string)Read(resultSet, metadata, "ReplicateId", 16);
                        record.Source = (string)Read(resultSet, metadata, "Source", 16);
                        record.Destination = (string)Read(resultSet, metadata, "Destination", 16);
                        record.Query = (string)Read(resultSet, metadata, "Query", 16);
                        record.LastModTime = Date(Read(resultSet, metadata, "LastModTime", 6));
                        record.LastRunTime = Date(Read(resultSet, metadata, "LastRunTime", 6));
                        record.Status = (string)Read(resultSet, metadata, "Status", 16);
                        record.Info = (string)Read(resultSet, metadata, "Info", 16);
                        object affected = Read(resultSet, metadata, "AffectedRows", 11);
                        record.AffectedRows = affected == null || affected == DBNull.Value ? 0 : Convert.ToInt32(affected);
                        record.Other = (string)Read(resultSet, metadata, "Other", 16);
                        records.Add(record);
                    }
                }
                catch (Exception ex)
                {
                    connection.bT(ex, 2);
                }
                finally
                {
                    if (resultSet != null)
                    {
                        try { resultSet.Close(); } catch (Exception) { }
                    }
                }
            }
        }

        // 087's SyncStatusStore.MoveNext
        public bool q()
        {
            if (records != null && currentIndex + 1 < records.Count)
            {
                currentIndex++;
                return true;
            }
            return false;
        }

        // 087's SyncStatusStore.GetReplicateId, GetSource, GetDestination, GetQuery, GetLastModTime, GetLastRunTime, GetStatus, GetInfo, GetAffectedRows, GetOther
        public string F() { return records[currentIndex].ReplicateId; }
        public string k() { return records[currentIndex].Source; }
        public string P() { return records[currentIndex].Destination; }
        public string r() { return records[currentIndex].Query; }
        public DateParser Y() { return records[currentIndex].LastModTime; }
        public DateParser H() { return records[currentIndex].LastRunTime; }
        public string E() { return records[currentIndex].Status; }
        public string x() { return records[currentIndex].Info; }
        public int W() { return records[currentIndex].AffectedRows; }
        public string o() { return records[currentIndex].Other; }

        private static string Blank(string text) { return StringUtil2.Tk(text) ? null : text; }

        private static object Read(IResultSet resultSet, ColumnInfo[] metadata, string name, int type)
        {
            for (int i = 0; metadata != null && i < metadata.Length; i++)
            {
                if (StringHelper.i(metadata[i].GetColumnName(), name))
                {
                    return resultSet.GetValue(i, type);
                }
            }
            return null;
        }

        private static DateParser Date(object value)
        {
            if (value is DateParser) return (DateParser)value;
            return value is DateTime ? new DateParser((DateTime)value) : null;
        }

        // 087's SyncStatusStore.GetReplicateIdOptionValue/GetKeyOptionValue: a REPLICATE option's value.
        private static string Option(SqlReplicateStatement statement, string name)
        {
            if (statement.GetOptions() != null)
            {
                foreach (SqlCacheOption option in statement.GetOptions())
                {
                    if (StringHelper.i(option.GetOpName(), name))
                    {
                        return option.GetOpValue().Evaluate().GetValueAsString(null);
                    }
                }
            }
            return null;
        }

        // 087's SyncStatusStore.GetStatementKey: the ReplicateId option, else the MD5 of the statement's SQLite text without its options.
        private static string StatementKey(SqlReplicateStatement statement)
        {
            string key = Option(statement, "ReplicateId");
            if (key == null)
            {
                SqlReplicateStatement copy = (SqlReplicateStatement)statement.Clone();
                copy.SetOptions(new SqlCollection<SqlCacheOption>());
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                builder.SetBuildOptions(RebuildOptions.SQLite);
                key = Md5(builder.Build(copy));
            }
            return key;
        }

        // The MD5 of the UTF-8 text in lower-case hex: StringUtil2.cm, the one RebuildDialect names keys with.
        private static string Md5(string text) { return StringUtil2.cm(text ?? ""); }

        // 087's SyncStatusStore.GetConnectionKey: the cache database's provider and connection string.
        private static string ConnectionKey(ReplicationOptions options)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values["providername"] = options.CacheProvider;
            values["connectionstring"] = options.CacheConnection;
            return BuildKey(new string[] { "providername", "connectionstring" }, values);
        }

        // 087's SyncStatusStore.GetPropertiesKey: the connection's key properties (KeyProperties).
        private static string PropertiesKey(string[] keys, IConnection connection)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (keys != null)
            {
                foreach (string key in keys)
                {
                    values[key.ToLowerInvariant()] = connection.GetConnectionProperty(key) ?? "";
                }
            }
            return BuildKey(keys, values);
        }

        // 087's SyncStatusStore.BuildPropertiesKey: the keys with a value, lower-cased, once each, as a connection string; over 4000 characters its hash code.
        private static string BuildKey(string[] keys, Dictionary<string, string> values)
        {
            if (keys == null || keys.Length == 0) return null;
            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
            foreach (string key in keys)
            {
                string name = key.ToLowerInvariant();
                if (values.ContainsKey(name) && values[name] != null && !builder.ContainsKey(name)) builder.Add(name, values[name]);
            }
            string result = builder.ConnectionString;
            return result.Length > 4000 ? "" + result.GetHashCode() : result;
        }

        // 087's SyncStatusStore.AppendEqualsCondition: column = a new parameter.
        private static SqlConditionNode Equal(QueryParameterCollection parameters, string name, string value)
        {
            string parameterName = "cp_" + parameters.Size();
            parameters.Add(new QueryParameter(parameterName, 16, value));
            return new SqlCriteria(new SqlGeneralColumn(name), ComparisonType.EQUAL, new SqlValueExpression("@" + parameterName));
        }

        // 087's SyncStatusRecord
        private sealed class Record
        {
            public string ReplicateId, Source, Destination, Query, Status, Info, Other;
            public DateParser LastModTime, LastRunTime;
            public int AffectedRows;
        }
    }
}
