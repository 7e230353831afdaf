/*
 * Stores one status row per replicate statement in an EVDEFEN_SYNC_STATUS table and reads rows
 * back through a forward-only cursor; two result-set helper types sit alongside it. Create decides
 * where the table lives: either on the shared cache connection, or on a separate provider and
 * connection string. It also computes the source and destination keys. LoadStatus fills an
 * in-memory record list that MoveNext and the Get accessors walk, and Upsert updates or inserts
 * the row for a statement's key. Both run under one static lock, open and release access through
 * OpenConnection and CloseConnection, and probe or create the table through EnsureStatusTable,
 * which caches the column list. ResultSetBuilder replaces a held result set step by step, and
 * PagedResultSetBase forwards paging and counting to an inner result set while holding per-column
 * converters and a type filter.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace SqlFunctions
{	
/// <summary>
/// Instances come only from Create, because the constructor is private. One instance keeps the
/// loaded records and cursor position between LoadStatus and the accessors. It also keeps the
/// cached table columns across every load and upsert it performs.
/// </summary>
internal sealed class SyncStatusStore {
  /// <summary>
  /// Column list of the status table as last probed or created. Null or empty means it is not known
  /// yet, so EnsureStatusTable queries the database again.
  /// </summary>
  private ColumnInfoCollection statusColumns;
  /// <summary>
  /// When set, this connection is reused for every call and CloseConnection never disconnects it.
  /// When null, providerName and connectionString are used to open a fresh connection per call.
  /// </summary>
  private IDataAccess sharedAccess;
  private string providerName;
  private string connectionString;
  private ProviderConnection2 connection;
  /// <summary>
  /// Static, so loads and upserts are serialized across all store instances in the process, not
  /// just within one store.
  /// </summary>
  private static object SyncRoot = new object();
  private ItemList<SyncStatusRecord> records;
  /// <summary>
  /// -1 means before the first record; MoveNext must return true before any Get accessor is called.
  /// </summary>
  private int currentIndex;
  private string sourceName;
  private string destinationName;
  private SqlTable statusTable;
  /// <summary>
  /// Replaced in Create by options.StatusIdentifier. Only "ReplicateId" and "_id"
  /// (case-insensitive) select a key column in SelectByKey; any other value makes that query
  /// unfiltered.
  /// </summary>
  private string keyColumn = "_id";
  private SyncStatusStore() {
    currentIndex = -1;
  }
  /// <summary>
  /// Takes the status provider and connection settings from the options, falling back to the cache
  /// connection or a local SQLite file. It then sets the table location, the source and destination
  /// keys, and the key column.
  /// </summary>
  public static SyncStatusStore Create(ProviderConnection2 connection, ReplicationOptions options) {
    SyncStatusStore store;
    store = new SyncStatusStore();
    store.connection = connection;
    CacheConnection cacheConnection;
    // The cache connection is a candidate for shared use. It is also checked for write rights and
    // for its enabled flag.
    cacheConnection = connection.CreateTransaction(false);
    // No status settings at all: reuse the cache connection if its options permit writing and
    // creating. Otherwise use a SQLite file named by GetDefaultConnectionString.
    if (StringUtil2.IsNullOrEmpty(options.CacheStatusProvider) && StringUtil2.IsNullOrEmpty(options.CacheStatusConnection)) {
      if (CanWriteStatusTable(cacheConnection)) {
        store.sharedAccess = cacheConnection;
      } else {
        store.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        store.connectionString = GetDefaultConnectionString(connection);
      }
    } else if (StringUtil2.EqualsIgnoreCase(options.CacheStatusProvider, options.CacheProvider) && StringUtil2.EqualsIgnoreCase(options.CacheStatusConnection, options.CacheConnection)) {
      if (cacheConnection.GetOptions().IsEnabled) {
        store.providerName = options.CacheStatusProvider;
        store.connectionString = options.CacheStatusConnection;
      } else {
        store.sharedAccess = cacheConnection;
      }
    } else {
      // Mixed settings: each empty status setting falls back to its cache counterpart on its own.
      // For example, a given status provider with an empty status connection uses the status
      // provider with the cache connection string.
      if (StringUtil2.IsNullOrEmpty(options.CacheStatusProvider)) {
        store.providerName = options.CacheProvider;
      } else {
        store.providerName = options.CacheStatusProvider;
      }
      if (StringUtil2.IsNullOrEmpty(options.CacheStatusConnection)) {
        store.connectionString = options.CacheConnection;
      } else {
        store.connectionString = options.CacheStatusConnection;
      }
    }
    string catalog;
    catalog = connection.GetCacheCatalog();
    string schema;
    schema = connection.GetCacheSchema();
    // These two keys are written to the Source and Destination columns, filter loads that have no
    // statement, and are folded into the hash in ResolveKey.
    store.sourceName = GetPropertiesKey(connection);
    if (cacheConnection != null) {
      store.destinationName = GetConnectionKey(connection);
    }
    // The table is placed in the cache catalog and schema regardless of which connection ends up
    // holding it.
    store.statusTable = new SqlTable(catalog, schema, "EVDEFEN_SYNC_STATUS");
    store.keyColumn = options.StatusIdentifier;
    return store;
  }
  /// <summary>
  /// Rebuilds the record list and resets the cursor before taking the lock, so a failed or skipped
  /// load leaves an empty list. It does not create the table: if it is missing, or any error
  /// occurs, the method returns with no records, and errors are only logged. With a statement it
  /// looks up one key; without one it filters by source and destination.
  /// </summary>
  public void LoadStatus(SqlReplicateStatement statement) {
    records = new ItemList<SyncStatusRecord>();
    currentIndex = -1;
    IResultSet resultSet;
    resultSet = null;
    lock(SyncRoot) {
      IDataAccess access;
      access = null;
      try {
        access = OpenConnection();
        if (!EnsureStatusTable(access, false)) {
          return;
        }
        string statusKey;
        statusKey = null;
        string replicateId;
        replicateId = null;
        if (statement != null) {
          replicateId = GetStatementKey(statement);
          // The looked-up key depends on keyColumn: the replicate id itself for "ReplicateId",
          // otherwise the resolved status key.
          statusKey = ResolveKey(statement, replicateId, sourceName, destinationName);
          if (StringUtil2.EqualsIgnoreCase(keyColumn, "ReplicateId")) {
            resultSet = SelectByKey(access, replicateId);
          } else {
            resultSet = SelectByKey(access, statusKey);
          }
        } else {
          resultSet = SelectBySourceAndDestination(access, sourceName, destinationName);
        }
        ColumnInfoCollection metadata;
        // Columns are located by name in the returned metadata. A column that is absent gets index
        // -1 and its record field keeps its default value.
        metadata = new ColumnInfoCollection(resultSet.GetMetadata());
        int replicateIdIndex;
        replicateIdIndex = metadata.IndexOfColumn("ReplicateId", null);
        int sourceIndex;
        sourceIndex = metadata.IndexOfColumn("Source", null);
        int destinationIndex;
        destinationIndex = metadata.IndexOfColumn("Destination", null);
        int queryIndex;
        queryIndex = metadata.IndexOfColumn("Query", null);
        int lastModTimeIndex;
        lastModTimeIndex = metadata.IndexOfColumn("LastModTime", null);
        int lastRunTimeIndex;
        lastRunTimeIndex = metadata.IndexOfColumn("LastRunTime", null);
        int infoIndex;
        infoIndex = metadata.IndexOfColumn("Info", null);
        int statusIndex;
        statusIndex = metadata.IndexOfColumn("Status", null);
        int affectedRowsIndex;
        affectedRowsIndex = metadata.IndexOfColumn("AffectedRows", null);
        int otherIndex;
        otherIndex = metadata.IndexOfColumn("Other", null);
        while (resultSet.Next()) {
          SyncStatusRecord record;
          record = new SyncStatusRecord();
          // Null date values leave the field null, and a null AffectedRows leaves it at 0. String
          // columns are copied even when null.
          if (lastModTimeIndex > -1) {
            object lastModTime;
            lastModTime = resultSet.GetValue(lastModTimeIndex, 6);
            if (lastModTime != null) {
              record.LastModTime = (DateValue)lastModTime;
            }
          }
          if (lastRunTimeIndex > -1) {
            object lastRunTime;
            lastRunTime = resultSet.GetValue(lastRunTimeIndex, 6);
            if (lastRunTime != null) {
              record.LastRunTime = (DateValue)lastRunTime;
            }
          }
          if (affectedRowsIndex > -1) {
            object affectedRows;
            affectedRows = resultSet.GetValue(affectedRowsIndex, 11);
            if (affectedRows != null) {
              record.AffectedRows = (int)affectedRows;
            }
          }
          if (infoIndex > -1) {
            record.Info = (string)resultSet.GetValue(infoIndex, 16);
          }
          if (statusIndex > -1) {
            record.Status = (string)resultSet.GetValue(statusIndex, 16);
          }
          if (replicateIdIndex > -1) {
            record.ReplicateId = (string)resultSet.GetValue(replicateIdIndex, 16);
          }
          if (queryIndex > -1) {
            record.Query = (string)resultSet.GetValue(queryIndex, 16);
          }
          if (sourceIndex > -1) {
            record.Source = (string)resultSet.GetValue(sourceIndex, 16);
          }
          if (destinationIndex > -1) {
            record.Destination = (string)resultSet.GetValue(destinationIndex, 16);
          }
          if (otherIndex > -1) {
            record.Other = (string)resultSet.GetValue(otherIndex, 16);
          }
          records.Add(record);
        }
        return;
      } catch (Exception ex) {
        if (connection != null && connection.GetLogger() != null) {
          connection.GetLogger().Log(2, "[" + connection.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}]", " Loading Sync status DataContext for '{0}' query has failed. Error:{1}", new string[]{BuildSql(statement), StringUtil2.GetExceptionMessage(ex), "SQL ", "Transc"}, "SQL ", "Transc");
        }
        return;
      } finally {
        if (resultSet != null) {
          try {
            resultSet.Close();
          } catch (Exception) {
          }
        }
        CloseConnection(access);
      }
    }
  }
  /// <summary>
  /// Advances the cursor over the loaded records. With two records it returns true, true, then
  /// false, and the index stays on the last record.
  /// </summary>
  public bool MoveNext() {
    if (records == null) {
      return false;
    }
    if (currentIndex + 1 < records.GetCount()) {
      currentIndex++;
      return true;
    }
    return false;
  }
  /// <summary>
  /// Like every accessor below, this reads the record at currentIndex, so it is valid only after a
  /// MoveNext that returned true.
  /// </summary>
  public DateValue GetLastModTime() {
    return records.GetAt(currentIndex).LastModTime;
  }
  public DateValue GetLastRunTime() {
    return records.GetAt(currentIndex).LastRunTime;
  }
  public string GetStatus() {
    return records.GetAt(currentIndex).Status;
  }
  public string GetInfo() {
    return records.GetAt(currentIndex).Info;
  }
  public int GetAffectedRows() {
    return records.GetAt(currentIndex).AffectedRows;
  }
  public string GetQuery() {
    return records.GetAt(currentIndex).Query;
  }
  public string GetSource() {
    return records.GetAt(currentIndex).Source;
  }
  public string GetDestination() {
    return records.GetAt(currentIndex).Destination;
  }
  public string GetOther() {
    return records.GetAt(currentIndex).Other;
  }
  public string GetReplicateId() {
    return records.GetAt(currentIndex).ReplicateId;
  }
  /// <summary>
  /// Creates the table if missing, then updates the row matching the statement's key or inserts a
  /// new one. Unlike LoadStatus, errors are logged and then rethrown to the caller.
  /// </summary>
  public void Upsert(SqlReplicateStatement statement, DateValue lastModTime, DateValue lastRunTime, string status, string info, int affectedRows, string other) {
    lock(SyncRoot) {
      IDataAccess access;
      access = null;
      try {
        access = OpenConnection();
        EnsureStatusTable(access, true);
        SqlCollection<SqlColumn> columns;
        columns = new SqlCollection<SqlColumn>();
        QueryParameterCollection parameters;
        parameters = new QueryParameterCollection();
        SqlStatement sqlStatement;
        sqlStatement = null;
        SqlConditionNode criteria;
        criteria = null;
        SqlReplicateStatement statementCopy;
        // The copy has its options cleared, so the Query column holds the statement text without
        // its cache options. This is the same text GetStatementKey hashes when no ReplicateId
        // option is present.
        statementCopy = (SqlReplicateStatement)statement.Clone();
        statementCopy.SetOptions(new SqlCollection<SqlCacheOption>());
        string statusKey;
        statusKey = null;
        string replicateId;
        replicateId = null;
        if (statement != null) {
          replicateId = GetStatementKey(statement);
          statusKey = ResolveKey(statement, replicateId, sourceName, destinationName);
        }
        string lookupKey;
        // The same key choice as LoadStatus, so a load after an upsert finds the row just written.
        lookupKey = StringUtil2.EqualsIgnoreCase(keyColumn, "ReplicateId") ? replicateId : statusKey;
        // RecordExists reports false on any query error, so in that case the method falls through
        // to an insert.
        if (RecordExists(access, lookupKey)) {
          sqlStatement = new SqlUpdateStatement(null);
          sqlStatement.SetTable(statusTable);
          // A null lastModTime is left out of the statement, so an update keeps the stored value
          // and an insert leaves the column unset.
          if (lastModTime != null) {
            AddColumnParameter(columns, parameters, "LastModTime", 6, lastModTime);
          }
          AddColumnParameter(columns, parameters, "LastRunTime", 6, lastRunTime);
          AddColumnParameter(columns, parameters, "Status", 16, status);
          // Info is cut to 4000 characters to fit the VARCHAR(4000) column created by
          // EnsureStatusTable.
          if (info.Length > 4000) {
            info = StringHelper.Substring(info, 0, 4000);
          }
          AddColumnParameter(columns, parameters, "Info", 16, info);
          AddColumnParameter(columns, parameters, "AffectedRows", 11, affectedRows);
          AddColumnParameter(columns, parameters, "Other", 16, other);
          AddColumnParameter(columns, parameters, "Query", 16, ShortenQuery(BuildSql(statementCopy)));
          AddColumnParameter(columns, parameters, "Source", 16, sourceName);
          AddColumnParameter(columns, parameters, "Destination", 16, destinationName);
          // The key column serves as the WHERE condition and the other identifier is rewritten.
          // For example, with keyColumn "ReplicateId" the row is matched on ReplicateId and its
          // _id is set to statusKey.
          if (StringUtil2.EqualsIgnoreCase(keyColumn, "ReplicateId")) {
            AddColumnParameter(columns, parameters, "_id", 16, statusKey);
            criteria = AppendEqualsCondition(criteria, parameters, "ReplicateId", 16, lookupKey);
          } else {
            AddColumnParameter(columns, parameters, "ReplicateId", 16, replicateId);
            criteria = AppendEqualsCondition(criteria, parameters, "_id", 16, lookupKey);
          }
        } else {
          // An insert writes both identifiers so the row can be found under either key column
          // setting later.
          sqlStatement = new SqlInsertStatement(null);
          sqlStatement.SetTable(statusTable);
          AddColumnParameter(columns, parameters, "_id", 16, statusKey);
          AddColumnParameter(columns, parameters, "ReplicateId", 16, replicateId);
          if (lastModTime != null) {
            AddColumnParameter(columns, parameters, "LastModTime", 6, lastModTime);
          }
          AddColumnParameter(columns, parameters, "LastRunTime", 6, lastRunTime);
          AddColumnParameter(columns, parameters, "Status", 16, status);
          if (info.Length > 4000) {
            info = StringHelper.Substring(info, 0, 4000);
          }
          AddColumnParameter(columns, parameters, "Info", 16, info);
          AddColumnParameter(columns, parameters, "Source", 16, sourceName);
          AddColumnParameter(columns, parameters, "Destination", 16, destinationName);
          AddColumnParameter(columns, parameters, "Query", 16, ShortenQuery(BuildSql(statementCopy)));
          AddColumnParameter(columns, parameters, "AffectedRows", 11, affectedRows);
          AddColumnParameter(columns, parameters, "Other", 16, other);
        }
        // Criteria stays null for an insert, so only an update gets a WHERE clause.
        sqlStatement.SetColumns(columns);
        sqlStatement.SetCriteria(criteria);
        SqlBuilder builder;
        builder = SqlBuilder.CreateBuilder();
        builder.SetStatement(sqlStatement);
        IDataStatement dataStatement;
        dataStatement = null;
        IResultSet result;
        result = null;
        try {
          // The built SQL is parsed back into a query, and the p_N and cp_N parameters are bound
          // at execution. The inner finally closes the result and the statement before the outer
          // finally releases the connection.
          dataStatement = access.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
          result = access.ExecuteQuery(dataStatement, parameters, 0);
        } finally {
          if (result != null) {
            result.Close();
          }
          if (dataStatement != null) {
            dataStatement.Close();
          }
        }
        return;
      } catch (Exception ex) {
        if (connection != null && connection.GetLogger() != null) {
          connection.GetLogger().Log(2, "[" + connection.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}]", " Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", new string[]{BuildSql(statement), StringUtil2.GetExceptionMessage(ex), "SQL ", "Transc"}, "SQL ", "Transc");
        }
        throw;
      } finally {
        CloseConnection(access);
      }
    }
  }
  /// <summary>
  /// Returns the shared connection when there is one. Otherwise it creates and connects a new data
  /// access from the provider name, connection string and user connection id. Every caller must
  /// hand the result to CloseConnection.
  /// </summary>
  public IDataAccess OpenConnection() {
    if (sharedAccess == null) {
      SynchronizedHashtable properties;
      properties = new SynchronizedHashtable();
      properties.Put("providername", providerName);
      properties.Put("connectionstring", connectionString);
      properties.Put("userconnectionid", connection.GetUserConnectionId());
      CacheConnection dataAccess;
      dataAccess = new DataAccessFactory(connection).CreateDataAccess(providerName, properties);
      dataAccess.Connect();
      return dataAccess;
    }
    return sharedAccess;
  }
  /// <summary>
  /// Disconnects only connections that are not the shared one. Disconnect errors are logged and
  /// swallowed, so they cannot replace an exception already in flight.
  /// </summary>
  public void CloseConnection(IDataAccess access) {
    if (sharedAccess != access) {
      try {
        if (access != null) {
          access.Disconnect();
        }
      } catch (Exception ex) {
        if (connection != null && connection.GetLogger() != null) {
          connection.GetLogger().Log(2, "[" + connection.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}]", " Closing Sync status DataContext has failed. Error: {0}", new string[]{StringUtil2.GetExceptionMessage(ex), "SQL ", "Transc"}, "SQL ", "Transc");
        }
      }
    }
  }
  public string GetSourceName() {
    return sourceName;
  }
  public string GetDestinationName() {
    return destinationName;
  }
  /// <summary>
  /// Returns whether the table is known to exist, asking the database only while statusColumns is
  /// empty. A failed probe is logged and treated as "missing". With create set, it issues CREATE
  /// TABLE; a creation failure is logged and rethrown.
  /// </summary>
  private bool EnsureStatusTable(IDataAccess access, bool create) {
    if (statusColumns == null || statusColumns.GetCount() == 0) {
      bool exists;
      try {
        ColumnInfo[] columnInfos;
        columnInfos = access.GetColumns(statusTable.GetCatalog(), statusTable.GetSchema(), statusTable.GetName());
        statusColumns = new ColumnInfoCollection(columnInfos);
        exists = statusColumns.GetCount() > 0;
      } catch (Exception ex) {
        exists = false;
        if (connection != null && connection.GetLogger() != null) {
          connection.GetLogger().Log(2, "[" + connection.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}]", "Reading from EVDEFEN_STATUS_TABLE failed. Error:{0}", new string[]{StringUtil2.GetExceptionMessage(ex), "SQL ", "Transc"}, "SQL ", "Transc");
        }
      }
      if (create && !exists) {
        SqlBuilder builder;
        // The SQLite builder is used only to render the qualified table name; the column
        // definitions are fixed text with bracket quoting.
        builder = SqlBuilder.CreateBuilder("Sqlite");
        string sql;
        sql = "CREATE TABLE " + builder.BuildTable(statusTable) + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";
        IDataStatement dataStatement;
        dataStatement = null;
        IResultSet result;
        result = null;
        try {
          dataStatement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
          result = access.ExecuteQuery(dataStatement, null, 0);
          // The in-memory list mirrors the DDL just run, so later calls on this instance skip
          // probing the database.
          statusColumns = new ColumnInfoCollection();
          statusColumns.Add(new ColumnInfo("_id", 16, 255));
          statusColumns.Add(new ColumnInfo("ReplicateId", 16, 255));
          statusColumns.Add(new ColumnInfo("Source", 16, 4000));
          statusColumns.Add(new ColumnInfo("Destination", 16, 4000));
          statusColumns.Add(new ColumnInfo("Query", 16, 4000));
          statusColumns.Add(new ColumnInfo("LastModTime", 6, 19));
          statusColumns.Add(new ColumnInfo("LastRunTime", 6, 19));
          statusColumns.Add(new ColumnInfo("Status", 16, 1));
          statusColumns.Add(new ColumnInfo("Info", 16, 4000));
          statusColumns.Add(new ColumnInfo("AffectedRows", 11, 10));
          statusColumns.Add(new ColumnInfo("Other", 16, 4000));
          exists = true;
        } catch (Exception ex) {
          if (connection != null && connection.GetLogger() != null) {
            connection.GetLogger().Log(2, "[" + connection.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}]", " Creating EVDEFEN_STATUS_TABLE failed. Error:{0}", new string[]{StringUtil2.GetExceptionMessage(ex), "SQL ", "Transc"}, "SQL ", "Transc");
          }
          throw;
        } finally {
          if (result != null) {
            result.Close();
          }
          if (dataStatement != null) {
            dataStatement.Close();
          }
        }
      }
      return exists;
    }
    return true;
  }
  /// <summary>
  /// True when the key query yields at least one row. Any exception, including a missing table,
  /// gives false.
  /// </summary>
  private bool RecordExists(IDataAccess access, string key) {
    IResultSet result;
    result = null;
    try {
      result = SelectByKey(access, key);
      return result.Next();
    } catch (Exception) {
      return false;
    } finally {
      if (result != null) {
        result.Close();
      }
    }
  }
  /// <summary>
  /// Builds SELECT * on the status table, adding an equality on keyColumn only when the key is
  /// non-empty. A null or empty key, or a keyColumn other than "_id" or "ReplicateId", selects
  /// every row. The returned result set is open and the caller must close it.
  /// </summary>
  private IResultSet SelectByKey(IDataAccess access, string key) {
    QueryParameterCollection parameters;
    parameters = new QueryParameterCollection();
    SqlCollection<SqlColumn> columns;
    columns = new SqlCollection<SqlColumn>();
    columns.Add(new SqlWildcardColumn());
    SqlSelectStatement select;
    select = new SqlSelectStatement(null);
    select.SetTable(statusTable);
    select.SetColumns(columns);
    SQLQuery query;
    if (!StringUtil2.IsNullOrEmpty(key)) {
      SqlConditionNode criteria;
      criteria = null;
      if (StringUtil2.EqualsIgnoreCase(keyColumn, "_id")) {
        criteria = AppendEqualsCondition(null, parameters, "_id", 16, key);
      } else if (StringUtil2.EqualsIgnoreCase(keyColumn, "ReplicateId")) {
        criteria = AppendEqualsCondition(null, parameters, "ReplicateId", 16, key);
      }
      select.SetCriteria(criteria);
    }
    SqlBuilder builder;
    builder = SqlBuilder.CreateBuilder();
    builder.SetStatement(select);
    query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
    return access.ExecuteQuery(access.CreateStatement(query), parameters, 0);
  }
  /// <summary>
  /// Each non-empty value adds its own equality condition, so if both are empty the whole table is
  /// returned.
  /// </summary>
  private IResultSet SelectBySourceAndDestination(IDataAccess access, string source, string destination) {
    QueryParameterCollection parameters;
    parameters = new QueryParameterCollection();
    SqlCollection<SqlColumn> columns;
    columns = new SqlCollection<SqlColumn>();
    columns.Add(new SqlWildcardColumn());
    SqlSelectStatement select;
    select = new SqlSelectStatement(null);
    select.SetTable(statusTable);
    select.SetColumns(columns);
    SQLQuery query;
    if (!StringUtil2.IsNullOrEmpty(source)) {
      SqlConditionNode sourceCriteria;
      sourceCriteria = AppendEqualsCondition(null, parameters, "Source", 16, source);
      select.AddCondition(sourceCriteria);
    }
    if (!StringUtil2.IsNullOrEmpty(destination)) {
      SqlConditionNode destinationCriteria;
      destinationCriteria = AppendEqualsCondition(null, parameters, "Destination", 16, destination);
      select.AddCondition(destinationCriteria);
    }
    SqlBuilder builder;
    builder = SqlBuilder.CreateBuilder();
    builder.SetStatement(select);
    query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
    return access.ExecuteQuery(access.CreateStatement(query), parameters, 0);
  }
  /// <summary>
  /// Renders the statement with SQLite build options. A null statement gives null, which also makes
  /// the log messages tolerate a missing statement.
  /// </summary>
  public static string BuildSql(SqlReplicateStatement statement) {
    if (statement != null) {
      SqlBuilder builder;
      builder = SqlBuilder.CreateBuilder();
      builder.SetBuildOptions(RebuildOptions.SQLite);
      return builder.Build(statement);
    }
    return null;
  }
  /// <summary>
  /// Returns the evaluated value of the first option named "_id" (case-insensitive), or null when
  /// the option is absent or the list is null.
  /// </summary>
  public static string GetKeyOptionValue(SqlCollection<SqlCacheOption> options) {
    if (options != null) {
      foreach (SqlCacheOption option in options) {
        if (StringUtil2.EqualsIgnoreCase(option.GetOpName(), "_id")) {
          return option.GetOpValue().Evaluate().GetValueAsString(null);
        }
      }
    }
    return null;
  }
  /// <summary>
  /// An explicit _id option wins. Otherwise the key is the MD5 hex of the replicate id, or the
  /// statement key when the id is null, followed by source and destination. The statement must not
  /// be null, since its options are read first.
  /// </summary>
  public static string ResolveKey(SqlReplicateStatement statement, string replicateId, string source, string destination) {
    string key;
    key = GetKeyOptionValue(statement.GetOptions());
    if (key == null) {
      key = ComputeHash(replicateId == null ? GetStatementKey(statement) : replicateId, source, destination);
    }
    return key;
  }
  /// <summary>
  /// Joins the three parts with no separator and treats null source or destination as empty. For
  /// example, "abc" with source "s" and a null destination hashes "abcs", the same as "ab" with
  /// source "cs".
  /// </summary>
  public static string ComputeHash(string value, string source, string destination) {
    return StringUtil2.ToHexString(QueryRewriter.ComputeMd5(StringUtil2.GetUtf8Bytes(value + (source == null ? "" : source) + (destination == null ? "" : destination))));
  }
  public static string GetReplicateIdOptionValue(SqlCollection<SqlCacheOption> options) {
    if (options != null) {
      foreach (SqlCacheOption option in options) {
        if (StringUtil2.EqualsIgnoreCase(option.GetOpName(), "ReplicateId")) {
          return option.GetOpValue().Evaluate().GetValueAsString(null);
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Uses the ReplicateId option when present, otherwise the MD5 hex of the statement rendered
  /// without options. Statements that differ only in their options therefore share a key. A null
  /// statement gives null.
  /// </summary>
  public static string GetStatementKey(SqlReplicateStatement statement) {
    string key;
    key = null;
    if (statement != null) {
      key = GetReplicateIdOptionValue(statement.GetOptions());
      if (key == null) {
        SqlReplicateStatement copy;
        copy = (SqlReplicateStatement)statement.Clone();
        copy.SetOptions(new SqlCollection<SqlCacheOption>());
        SqlBuilder builder;
        builder = SqlBuilder.CreateBuilder();
        builder.SetBuildOptions(RebuildOptions.SQLite);
        return StringUtil2.ToHexString(QueryRewriter.ComputeMd5(StringUtil2.GetUtf8Bytes(builder.Build(copy))));
      }
    }
    return key;
  }
  /// <summary>
  /// Text longer than 4000 characters is replaced by "MD5:" plus its hex digest to fit the Query
  /// column. Shorter or null text is returned unchanged.
  /// </summary>
  public static string ShortenQuery(string query) {
    if (!StringUtil2.IsNullOrEmpty(query) && query.Length > 4000) {
      return "MD5:" + StringUtil2.ToHexString(QueryRewriter.ComputeMd5(StringUtil2.GetUtf8Bytes(query)));
    }
    return query;
  }
  /// <summary>
  /// Reads the configured key property names and stores each connection value under the lower-cased
  /// name, using "" when the value is missing. With no names configured the result is null.
  /// </summary>
  public static string GetPropertiesKey(IDataContext context) {
    string[] keyProperties;
    keyProperties = ConfigHost.Source.GetConfigAsStringArray(DbOptions.KeyProperties);
    SynchronizedHashtable values;
    values = new SynchronizedHashtable();
    if (keyProperties != null) {
      foreach (string property in keyProperties) {
        values.Put(property.ToLower(), StringUtil2.DefaultIfNull(context.GetConnectionProperty(property), ""));
      }
    }
    return BuildPropertiesKey(keyProperties, values);
  }
  /// <summary>
  /// Uses the cache options' SupportedTypes as the list of property names to read from the cache
  /// connection's properties. Null when that list is absent.
  /// </summary>
  public static string GetConnectionKey(IDataContext context) {
    CacheConnection cacheConnection;
    cacheConnection = context.CreateTransaction(false);
    string[] keyProperties;
    keyProperties = cacheConnection.GetOptions().SupportedTypes;
    if (keyProperties == null) {
      return null;
    }
    SynchronizedHashtable properties;
    properties = cacheConnection.GetProperties();
    return BuildPropertiesKey(keyProperties, properties);
  }
  /// <summary>
  /// Removes duplicate names, then adds each one found in values under its lower-case name, in
  /// order, to a connection string. Null or empty keys give null. A result over 4000 characters is
  /// replaced by its hash code in decimal.
  /// </summary>
  private static string BuildPropertiesKey(string[] keys, SynchronizedHashtable values) {
    if (keys == null || keys.Length == 0) {
      return null;
    }
    keys = StringUtil2.RemoveDuplicates(keys);
    ConnectionStringBuilder builder;
    builder = new ConnectionStringBuilder();
    foreach (string key in keys) {
      string name;
      name = key.ToLower();
      if (values.ContainsKey(name)) {
        string value;
        value = (string)values.GetValue(name);
        builder.Add(name, value);
      }
    }
    string result;
    result = builder.ToConnectionString();
    if (result.Length > 4000) {
      return "" + result.GetHashCode();
    }
    return result;
  }
  /// <summary>
  /// When the working directory exists, the sync status file name is appended to it. Otherwise the
  /// directory value is used as the path itself. Either way it is prefixed with "data
  /// source=file:".
  /// </summary>
  private static string GetDefaultConnectionString(ProviderConnection2 connection) {
    string path;
    path = connection.GetBatchScheduler().GetWorkingDirectory();
    if (Directory.Exists(path)) {
      path = path + FileEntry.DirectorySeparator() + ReplicateCommand.SyncStatusFileName;
    }
    path = "data source=file:" + path;
    return path;
  }
  /// <summary>
  /// A null ExcludedColumns gives true. Otherwise the list must mention INSERT, UPDATE and DELETE,
  /// and also CREATE, compared case-insensitively.
  /// </summary>
  private static bool CanWriteStatusTable(CacheConnection cacheConnection) {
    ProviderOptions options;
    options = cacheConnection.GetOptions();
    bool canModify;
    canModify = options.ExcludedColumns == null || StringUtil2.IndexOfIgnoreCase(options.ExcludedColumns, "INSERT") > -1 && StringUtil2.IndexOfIgnoreCase(options.ExcludedColumns, "UPDATE") > -1 && StringUtil2.IndexOfIgnoreCase(options.ExcludedColumns, "DELETE") > -1;
    bool canCreate;
    canCreate = options.ExcludedColumns == null || StringUtil2.IndexOfIgnoreCase(options.ExcludedColumns, "CREATE") > -1;
    return canModify & canCreate;
  }
  private static void AddColumnParameter(SqlCollection<SqlColumn> columns, QueryParameterCollection parameters, string name, int dataType, object value) {
    string parameterName;
    parameterName = "p_" + parameters.Size();
    columns.Add(new SqlGeneralColumn(name, new SqlValueExpression("@" + parameterName)));
    parameters.Add(new QueryParameter(parameterName, dataType, value));
  }
  private static SqlConditionNode AppendEqualsCondition(SqlConditionNode condition, QueryParameterCollection parameters, string name, int dataType, object value) {
    string parameterName;
    parameterName = "cp_" + parameters.Size();
    parameters.Add(new QueryParameter(parameterName, dataType, value));
    if (condition == null) {
      return new SqlCriteria(new SqlGeneralColumn(name), ComparisonType.EQUAL, new SqlValueExpression("@" + parameterName));
    }
    return new SqlCondition(condition, SqlLogicalOperator.And, new SqlCriteria(new SqlGeneralColumn(name), ComparisonType.EQUAL, new SqlValueExpression("@" + parameterName)));
  }
  /// <summary>
  /// Snapshot of one status row. A field whose column was missing from the query stays null, or 0
  /// for AffectedRows.
  /// </summary>
  internal sealed class SyncStatusRecord
  {
    public string Source;
    public string Destination;
    public string Query;
    public string Other;
    public string ReplicateId;
    public DateValue LastModTime;
    public DateValue LastRunTime;
    public string Status;
    public string Info;
    public int AffectedRows;
    public SyncStatusRecord(){}
  }
 
}


/// <summary>
/// Holds one current result set. Each Apply method replaces it, either with a wrapper around it or
/// with a fresh value set, and returns this for chaining; GetResultSet yields the final one. The
/// CreateRowSet methods build new sets and leave the held one untouched.
/// </summary>
internal class ResultSetBuilder {
  private IDataContext context;
  private IResultSet resultSet;
  public ResultSetBuilder(IDataContext context, IResultSet resultSet) {
    this.context = context;
    this.resultSet = resultSet;
  }
  /// <summary>
  /// Throws when no result set is held or when it is not a SqlResultSetBase. Otherwise it wraps the
  /// set in a paged result set with the given cache size.
  /// </summary>
  public ResultSetBuilder ApplyPaging(IRecordStatus status, int cacheSize) {
    if (resultSet == null) {
      throw ErrorFactory2.Create("Internal Error. ", "Result set is not ready.", new object[0]);
    }
    if (resultSet is SqlResultSetBase) {
      PagedResultSet paged;
      paged = new PagedResultSet(context, status, (SqlResultSetBase)resultSet);
      paged.ConfigureCache(cacheSize);
      resultSet = paged;
      return this;
    }
    throw ErrorFactory2.Create("Internal Error. ", "The paging is not supported for this type of ResultSet.", new object[0]);
  }
  /// <summary>
  /// The alias resolver is built from the current metadata. useAliases both keeps unmatched columns
  /// in that resolver and sets the wrapper's alias mode. Prepare runs only after every setting is
  /// applied.
  /// </summary>
  public ResultSetBuilder ApplyOrder(FormulaBuilder2 formulaBuilder, SqlStatement statement, bool useAliases) {
    if (resultSet == null) {
      throw ErrorFactory2.Create("Internal Error. ", "Result set is not ready.", new object[0]);
    }
    AliasColumnResolver resolver;
    resolver = new AliasColumnResolver(resultSet.GetMetadata());
    resolver.SetIncludeUnmatched(useAliases);
    WrapperResultSet wrapper;
    wrapper = new WrapperResultSet(context, statement, resultSet);
    wrapper.SetFormulaBuilder(formulaBuilder);
    wrapper.SetMetadataSource(resolver);
    wrapper.SetUseAliases(useAliases);
    wrapper.Prepare();
    resultSet = wrapper;
    return this;
  }
  /// <summary>
  /// Same wrapping as ApplyOrder, but with the caller's resolver instead of one derived from the
  /// current metadata.
  /// </summary>
  public ResultSetBuilder ApplyJoinOrder(FormulaBuilder2 formulaBuilder, ColumnResolver resolver, SqlStatement statement, bool useAliases) {
    if (resultSet == null) {
      throw ErrorFactory2.Create("Internal Error. ", "Result set is not ready.", new object[0]);
    }
    WrapperResultSet wrapper;
    wrapper = new WrapperResultSet(context, statement, resultSet);
    wrapper.SetFormulaBuilder(formulaBuilder);
    wrapper.SetMetadataSource(resolver);
    wrapper.SetUseAliases(useAliases);
    wrapper.Prepare();
    resultSet = wrapper;
    return this;
  }
  /// <summary>
  /// Replaces the current result set, without wrapping it, by a value set carrying only the
  /// affected-row count.
  /// </summary>
  public ResultSetBuilder ApplyLimit(int rowsAffected) {
    ValueResultSet values;
    values = new ValueResultSet(context, rowsAffected);
    values.Release();
    resultSet = values;
    return this;
  }
  public ResultSetBuilder ApplyProjection(ColumnInfo[] columns, TypedList<ObjectList> rows) {
    ValueResultSet values;
    values = new ValueResultSet(context, columns, rows);
    values.Release();
    resultSet = values;
    return this;
  }
  /// <summary>
  /// Wraps the single row in a one-element list and builds the same value set as ApplyProjection.
  /// </summary>
  public ResultSetBuilder ApplySingleProjection(ColumnInfo[] columns, ObjectList row) {
    TypedList<ObjectList> rows;
    rows = new TypedList<ObjectList>();
    rows.Add(row);
    ValueResultSet values;
    values = new ValueResultSet(context, columns, rows);
    values.Release();
    resultSet = values;
    return this;
  }
  /// <summary>
  /// Builds a select over the given columns and table from the parser's statement. It then serves
  /// the rows through it with a resolver built from the select's columns and the column array.
  /// </summary>
  public IResultSet CreateRowSetFromParser(SqlParser parser, ColumnInfoCollection columns, ItemList<DataRow2> rows, SqlTable table) {
    SqlStatement statement;
    statement = parser.GetStatement();
    SqlStatement select;
    select = AliasColumnResolver.BuildSelect(columns.ToArray(), table, false, statement);
    QueryResultSet result;
    result = new QueryResultSet(context, select, rows);
    result.SetMetaSource(new IndexedColumnResolver(select.GetColumns(), columns.ToArray()));
    result.Initialize(null);
    return result;
  }
  /// <summary>
  /// The table map is keyed by the lower-cased table name and passed both to the resolver and to
  /// Initialize.
  /// </summary>
  public IResultSet CreateRowSetFromTable(ColumnInfoCollection columns, ItemList<DataRow2> rows, SqlTable table) {
    TypedHashtable<string, ColumnInfoCollection> tables;
    tables = new TypedHashtable<string, ColumnInfoCollection>();
    tables.Put(table.GetName().ToLower(), columns);
    SqlQueryStatement select;
    select = AliasColumnResolver.ParseSelect(columns, table.GetName(), false).GetSelect();
    ColumnResolver resolver;
    resolver = new ColumnInfoResolver2(context, select, tables, false);
    QueryResultSet result;
    result = new QueryResultSet(context, select, rows);
    result.SetMetaSource(resolver);
    result.Initialize(tables);
    return result;
  }
  public IResultSet GetResultSet() {
    return resultSet;
  }
 
}


/// <summary>
/// Forwards counting and paging calls to _innerRS when it implements ICountable or IPageResult, and
/// otherwise answers false or 0. Subclasses fill columns and converters; Close clears them before
/// closing the base.
/// </summary>
internal abstract class PagedResultSetBase : ResultSetBase, IPageResult, ICountable {
  protected internal bool isClosed;
  protected internal IDataContext connection;
  protected internal ILogger logger;
  protected internal ColumnInfo[] columns;
  protected internal ValueConverter2[] converters;
  protected internal int[] pageColumnIndexes;
  protected internal bool hideCustomerData;
  protected internal PagedResultSetBase(IDataContext context, IResultSet inner) : base(inner) {
    isClosed = false;
    connection = context;
    logger = context.GetLogger();
    // Read once at construction with a default of false.
    hideCustomerData = connection.GetBoolOption("HideCustomerDataInExceptions", false);
    // The "ignoretypeerrors" connection property becomes the type filter. Any exception during
    // parsing is swallowed.
    try {
      ParseColumnFilter(context.GetConnectionProperty("ignoretypeerrors"));
    } catch (Exception) {
    }
  }
  public override void Close() {
    isClosed = true;
    columns = null;
    converters = null;
    pageColumnIndexes = null;
    base.Close();
  }
  public override ColumnInfo[] GetMetadata() {
    return columns;
  }
  /// <summary>
  /// Falls back to the base count while columns has not been set or after Close has cleared it.
  /// </summary>
  public override int GetColumnCount() {
    if (columns != null) {
      return columns.Length;
    }
    return base.GetColumnCount();
  }
  public virtual int GetCount() {
    if (_innerRS is ICountable) {
      return ((ICountable)_innerRS).GetCount();
    }
    return 0;
  }
  /// <summary>
  /// Requires the inner set to be a PagedResultSetBase; any other type makes the cast throw
  /// InvalidCastException.
  /// </summary>
  public override int GetRow() {
    return ((PagedResultSetBase)_innerRS).GetRow();
  }
  public virtual bool SetIndexWithinPage(int index) {
    return _innerRS is IPageResult && ((IPageResult)_innerRS).SetIndexWithinPage(index);
  }
  public virtual int GetRowsInPage() {
    if (_innerRS is IPageResult) {
      return ((IPageResult)_innerRS).GetRowsInPage();
    }
    return 0;
  }
  public virtual void SetCacheSize(int size) {
    if (_innerRS is IPageResult) {
      ((IPageResult)_innerRS).SetCacheSize(size);
    }
  }
  public virtual int GetCacheSize() {
    if (_innerRS is IPageResult) {
      return ((IPageResult)_innerRS).GetCacheSize();
    }
    return 0;
  }
  public virtual bool MoveToFirstPage() {
    return _innerRS is IPageResult && ((IPageResult)_innerRS).MoveToFirstPage();
  }
  public virtual bool NextPage() {
    return _innerRS is IPageResult && ((IPageResult)_innerRS).NextPage();
  }
  public virtual bool IsPagingSupport() {
    return _innerRS is IPageResult && ((IPageResult)_innerRS).IsPagingSupport();
  }
  /// <summary>
  /// Splits the comma list and maps each type name to its type code. A "*" anywhere gives an empty
  /// array, meaning every type. A null or empty filter leaves null, meaning none. For example,
  /// "int,*" gives an empty array.
  /// </summary>
  public void ParseColumnFilter(string filter) {
    pageColumnIndexes = null;
    if (!StringUtil2.IsNullOrEmpty(filter)) {
      string[] parts;
      parts = StringUtil2.Split(filter, ',');
      pageColumnIndexes = new int[parts.Length];
      for (int i = 0; i < parts.Length; i++) {
        string part;
        part = parts[i];
        if (part.Equals("*")) {
          pageColumnIndexes = new int[0];
          return;
        }
        pageColumnIndexes[i] = SqlMetadataHelpers.TypeNameToCode(part);
      }
    }
  }
  /// <summary>
  /// Three states: a null filter matches nothing, an empty filter matches every code, and otherwise
  /// a code matches only if it is listed.
  /// </summary>
  protected internal bool IsColumnSelected(int code) {
    if (pageColumnIndexes == null) {
      return false;
    }
    if (pageColumnIndexes.Length == 0) {
      return true;
    }
    foreach (int selected in pageColumnIndexes) {
      if (selected == code) {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Requires columns to be set and builds one converter per column index. Type codes 5, 6 and 17
  /// get a temporal converter, and every other code gets a numeric one.
  /// </summary>
  protected internal void BuildConverters() {
    int count;
    count = columns.Length;
    converters = new ValueConverter2[count];
    for (int i = 0; i < count; i++) {
      ColumnInfo column = columns[i];
      int dataType;
      dataType = column.GetDataType();
      if (dataType == 5 || dataType == 6 || dataType == 17) {
        converters[i] = TemporalValueConverter.Create(connection, column);
      } else {
        converters[i] = NumericValueConverter.Create(connection, column);
      }
    }
  }
 
}

}
