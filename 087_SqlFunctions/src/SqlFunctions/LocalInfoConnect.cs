/*
 * Defines seven system tables as MetadataTable subclasses: sys_options, sys_querystats,
 * sys_connection_hierarchy, sys_information, sys_schema_files, sys_syncstatus and sys_identity.
 * Each Initialize sets columnOffset to its built-in column count, fills a columns array indexed by
 * the class's static column constants, and then calls base.Initialize. FetchRows rebuilds the rows
 * on every call from configuration, registries, resources or the live connection. Most tables size
 * an ObjectList to columns.Length and wrap it with the inherited columnIndex, so Initialize must
 * have run before FetchRows.
 */
using System;
using System.IO;

using EvdeFen.Sql;

namespace SqlFunctions {
  //Options

  internal sealed class OptionsTable : MetadataTable {
    /// <summary>
    /// These constants are slot positions in both the columns array and every row's ObjectList, so
    /// Initialize and CreateRow must agree on them.
    /// </summary>
    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;

    public OptionsTable() : base("sys_options") {
    }

    public override void Initialize() {
      // With no custom columns, the array length is columnOffset + 0, which is 2 here. Adding a
      // built-in column means raising this number and adding a constant.
      columnOffset = 2;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[OptionsTable.NameColumn] = this.NumericColumn(OptionsTable.NameColumn, "Name", 255);
      this.columns[OptionsTable.ValueColumn] = this.NumericColumn(OptionsTable.ValueColumn, "Value", 2000);
      base.Initialize();
    }

    /// <summary>
    /// Loads every option row first, then filters only when the criteria is a single SqlCriteria
    /// with a SqlGeneralColumn on the left, a non-null operator and a non-null right side. A null
    /// criteria, or any condition of another type, returns all rows unfiltered.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ItemList<DataRow2> rows = this.LoadOptions();
      SqlConditionNode condition = statement.GetCriteria();
      if (condition is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)condition;
        if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null) {
          try {
            // The right side is evaluated to a string before filtering. Any exception from that
            // evaluation or from FilterRows is rethrown as a ProviderException with an empty first
            // argument and the original exception as inner.
            return OptionsTable.FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
          } catch (Exception ex) {
            throw new ProviderException("", ProviderException2.GetExceptionMessage(ex), ex);
          }
        }
      }
      return rows;
    }

    /// <summary>
    /// Builds a new list rather than changing the input. Rows whose value in the named column is
    /// null are dropped whatever the operator. Only LIKE, tested through StringHelper.n, and an
    /// exact "=" can set matches. Any other operator, such as "&gt;", leaves matches false for
    /// every row and returns an empty list.
    /// </summary>
    private static ItemList<DataRow2> FilterRows(string columnName, string op, string value, ItemList<DataRow2> rows) {
      ItemList<DataRow2> result = new ItemList<DataRow2>();
      using (ItemEnumerator2<DataRow2> enumerator = rows.i()) {
        while (enumerator.MoveNext()) {
          DataRow2 row = enumerator.Current;
          string text = row.GetString(columnName);
          if (text != null) {
            bool matches = false;
            if (StringHelper.n(op, "LIKE")) {
              matches = GlobMatcher.H(text, StringUtil2.gc(value));
            } else if (op.Equals("=")) {
              matches = StringHelper.n(text, value);
            }
            if (matches) {
              result.Add(row);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Resize to columns.Length makes ReplaceAt at NameColumn and ValueColumn fall inside the list.
    /// The value is passed already converted to a string.
    /// </summary>
    private DataRow2 CreateRow(string name, string value) {
      ObjectList values = new ObjectList(this.columns.Length);
      values.Resize(this.columns.Length);
      values.ReplaceAt(OptionsTable.NameColumn, name);
      values.ReplaceAt(OptionsTable.ValueColumn, value);
      return new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
    }

    /// <summary>
    /// Walks every DbOptions enum value and asks ConfigHost.b for its configured object. Null
    /// values, and values that are not string, bool, int or string[], produce no row, so the row
    /// count depends on the configuration.
    /// </summary>
    private ItemList<DataRow2> LoadOptions() {
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      Array options = Enum.GetValues(typeof(EvdeFen.Sql.DbOptions));
      if (options != null) {
        for (int i = 0; i < options.Length; i++) {
          EvdeFen.Sql.DbOptions option = (EvdeFen.Sql.DbOptions)options.GetValue(i);
          object value = ConfigHost.b.GetConfigAsObject(option);
          if (value != null) {
            // The value is stored through ToString, so a bool true becomes "True" and an int 5
            // becomes "5". The Name column holds the enum member's name.
            if (value is string || value is bool || value is int) {
              rows.Add(this.CreateRow(Enum.GetName(typeof(EvdeFen.Sql.DbOptions), option), value.ToString()));
            } else if (value is string[]) {
              TextBuilder builder = new TextBuilder();
              string[] items = (string[])value;
              for (int j = 0; j < items.Length; j++) {
                if (j != 0) {
                  builder.oS(",");
                }
                builder.oS(items[j]);
              }
              rows.Add(this.CreateRow(Enum.GetName(typeof(EvdeFen.Sql.DbOptions), option), builder.ToString()));
            }
          }
        }
      }
      return rows;
    }

}

  //SystemStats

  internal sealed class QueryStatsTable : MetadataTable {
    public static readonly int IdColumn = 0;
    public static readonly int SqlColumn = 1;
    public static readonly int StartTimeColumn = 2;
    public static readonly int IsRunningColumn = 3;
    public static readonly int AffectedRowsColumn = 4;

    public QueryStatsTable() : base("sys_querystats") {
    }

    public override void Initialize() {
      // Five built-in columns, numbered 0 to 4 by the constants above.
      columnOffset = 5;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[QueryStatsTable.IdColumn] = this.NumericColumn(QueryStatsTable.IdColumn, "Id", 255);
      this.columns[QueryStatsTable.SqlColumn] = this.NumericColumn(QueryStatsTable.SqlColumn, "Sql", 255);
      this.columns[QueryStatsTable.StartTimeColumn] = this.FloatColumn(QueryStatsTable.StartTimeColumn, "StartTime");
      this.columns[QueryStatsTable.IsRunningColumn] = this.BoolColumn(QueryStatsTable.IsRunningColumn, "IsRunning");
      this.columns[QueryStatsTable.AffectedRowsColumn] = this.BigIntColumn(QueryStatsTable.AffectedRowsColumn, "AffectedRows");
      base.Initialize();
    }

    /// <summary>
    /// The Id and ConnectionId filter values are read with GetFilterValue and handed to
    /// ConnectionRegistry.FindEntries, so the matching happens there and not in this class.
    /// FindStats takes connectionId first and id second.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      string id = this.GetFilterValue(statement, "Id", parameters);
      string connectionId = this.GetFilterValue(statement, "ConnectionId", parameters);
      return this.FindStats(connectionId, id);
    }

    private ItemList<DataRow2> FindStats(string connectionId, string id) {
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      foreach (CacheEntry entry in ConnectionRegistry.FindEntries(connectionId, id)) {
        rows.Add(this.CreateRow(entry));
      }
      return rows;
    }

    /// <summary>
    /// Sql is filled from entry.OriginalName and IsRunning from entry.IsEnabled, stored as the text
    /// "true" or "false".
    /// </summary>
    private DataRow2 CreateRow(CacheEntry entry) {
      ObjectList values = new ObjectList(this.columns.Length);
      values.Resize(this.columns.Length);
      values.ReplaceAt(QueryStatsTable.IdColumn, entry.Id);
      values.ReplaceAt(QueryStatsTable.SqlColumn, entry.OriginalName);
      // StartTime is null when entry.Options is null; otherwise it is the result of
      // entry.Options.Bl with the given pattern.
      values.ReplaceAt(QueryStatsTable.StartTimeColumn, (entry.Options == null) ? null : entry.Options.Bl("yyyy-MM-dd HH:mm:ss"));
      values.ReplaceAt(QueryStatsTable.IsRunningColumn, entry.IsEnabled ? "true" : "false");
      // string.Concat turns TotalBytes into its text form for the AffectedRows column.
      values.ReplaceAt(QueryStatsTable.AffectedRowsColumn, string.Concat(entry.TotalBytes));
      return new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
    }

}

  //Connection Hierarchy

  internal sealed class ConnectionHierarchyTable : MetadataTable {
    public readonly static int ContextColumn = 0;
    public readonly static int DefinitionColumn = 1;
    /// <summary>
    /// Each key goes into the Context column as it stands. Its text after the first character names
    /// the resource that is read, so "_ado" reads "ado".
    /// </summary>
    public readonly static string[] ResourceKeys = new string[]{"_ado","_synch","_datahubh"};

    public ConnectionHierarchyTable()
      : base("sys_connection_hierarchy") {
    }

    public override void Initialize() {
      columnOffset = 2;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[ConnectionHierarchyTable.ContextColumn] = this.NumericColumn(ConnectionHierarchyTable.ContextColumn, "Context", 255);
      this.columns[ConnectionHierarchyTable.DefinitionColumn] = this.NumericColumn(ConnectionHierarchyTable.DefinitionColumn, "Definition", 20000);
      base.Initialize();
    }

    /// <summary>
    /// Without a Context filter, every key in ResourceKeys produces one row, giving three rows.
    /// With a filter, only keys for which StringUtil2.ch(context, key) returns true produce a row.
    /// The resources are read again on every call.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      string context = this.GetFilterValue(statement, "Context", parameters);
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      {
        for (int i=0; i<ConnectionHierarchyTable.ResourceKeys.Length; i++) {        
          string key = ConnectionHierarchyTable.ResourceKeys[i];
          if (context == null || StringUtil2.ch(context, key)) {
            // Substring(1) drops the first character; every key starts with an underscore, so
            // "_synch" becomes "synch".
            string resourceName = key.Substring(1);
            string definition;
            try {
              // The cast sits inside the try, so a non-string result and a failed read both
              // surface as the same error, which names the resource without its underscore.
              definition = (string)StringUtil2.Qa("HierarchyData", resourceName);
            } catch (Exception ex) {
              throw ErrorFactory2.c("Core", "Error reading the resource file : '{0}'", ex, new object[]{
                resourceName}
              );
            }
            ObjectList values = new ObjectList(this.columns.Length);
            values.Resize(this.columns.Length);
            values.ReplaceAt(ConnectionHierarchyTable.ContextColumn, key);
            values.ReplaceAt(ConnectionHierarchyTable.DefinitionColumn, definition);
            DataRow2 row = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
            rows.Add(row);
          }
        }
      }
      return rows;
    }

  }

  //Information

  internal sealed class InformationTable : MetadataTable {
    public static readonly int ProductColumn = 0;
    public static readonly int VersionColumn = 1;
    public static readonly int DatasourceColumn = 2;
    public static readonly int NodeIdColumn = 3;
    public static readonly int HelpUrlColumn = 4;
    public static readonly int LicenseColumn = 5;
    public static readonly int LocationColumn = 6;
    public static readonly int EnvironmentColumn = 7;
    public static readonly int DataSyncVersionColumn = 8;
    public static readonly int DataSyncCategoryColumn = 9;

    public InformationTable() : base("sys_information") {
    }

    public override void Initialize() {
      // Ten built-in columns, numbered 0 to 9.
      columnOffset = 10;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[InformationTable.ProductColumn] = this.NumericColumn(InformationTable.ProductColumn, "Product", 255);
      this.columns[InformationTable.VersionColumn] = this.NumericColumn(InformationTable.VersionColumn, "Version", 2000);
      this.columns[InformationTable.DatasourceColumn] = this.NumericColumn(InformationTable.DatasourceColumn, "Datasource", 255);
      this.columns[InformationTable.NodeIdColumn] = this.NumericColumn(InformationTable.NodeIdColumn, "NodeId", 2000);
      this.columns[InformationTable.HelpUrlColumn] = this.NumericColumn(InformationTable.HelpUrlColumn, "HelpURL", 2000);
      this.columns[InformationTable.LicenseColumn] = this.NumericColumn(InformationTable.LicenseColumn, "License", 255);
      this.columns[InformationTable.LocationColumn] = this.NumericColumn(InformationTable.LocationColumn, "Location", 4096);
      this.columns[InformationTable.EnvironmentColumn] = this.NumericColumn(InformationTable.EnvironmentColumn, "Environment", 255);
      this.columns[InformationTable.DataSyncVersionColumn] = this.NumericColumn(InformationTable.DataSyncVersionColumn, "DataSyncVersion", 255);
      this.columns[InformationTable.DataSyncCategoryColumn] = this.NumericColumn(InformationTable.DataSyncCategoryColumn, "DataSyncCategory", 255);
      base.Initialize();
    }

    /// <summary>
    /// Always returns exactly one row and ignores the statement and parameters. Each column takes
    /// the value of ConnectionDefaults.Q called with the column's own name as key, such as
    /// "HelpURL" for HelpUrlColumn.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      ObjectList values = new ObjectList(this.columns.Length);
      values.Resize(this.columns.Length);
      values.ReplaceAt(InformationTable.ProductColumn, ConnectionDefaults.Q("Product"));
      values.ReplaceAt(InformationTable.VersionColumn, ConnectionDefaults.Q("Version"));
      values.ReplaceAt(InformationTable.DatasourceColumn, ConnectionDefaults.Q("Datasource"));
      values.ReplaceAt(InformationTable.NodeIdColumn, ConnectionDefaults.Q("NodeId"));
      values.ReplaceAt(InformationTable.HelpUrlColumn, ConnectionDefaults.Q("HelpURL"));
      values.ReplaceAt(InformationTable.LicenseColumn, ConnectionDefaults.Q("License"));
      values.ReplaceAt(InformationTable.LocationColumn, ConnectionDefaults.Q("Location"));
      values.ReplaceAt(InformationTable.EnvironmentColumn, ConnectionDefaults.Q("Environment"));
      values.ReplaceAt(InformationTable.DataSyncVersionColumn, ConnectionDefaults.Q("DataSyncVersion"));
      values.ReplaceAt(InformationTable.DataSyncCategoryColumn, ConnectionDefaults.Q("DataSyncCategory"));
      rows.Add(new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true));
      return rows;
    }

  }

  //SchemaFiles

  internal sealed class SchemaFilesTable : MetadataTable {
    public static readonly int CatalogNameColumn = 0;
    public static readonly int SchemaNameColumn = 1;
    public static readonly int NameColumn = 2;
    public static readonly int TypeColumn = 3;
    public static readonly int LocationColumn = 4;

    public SchemaFilesTable() : base("sys_schema_files") {
    }

    public override void Initialize() {
      columnOffset = 5;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[SchemaFilesTable.CatalogNameColumn] = this.NumericColumn(SchemaFilesTable.CatalogNameColumn, "CatalogName", 255);
      this.columns[SchemaFilesTable.SchemaNameColumn] = this.NumericColumn(SchemaFilesTable.SchemaNameColumn, "SchemaName", 255);
      this.columns[SchemaFilesTable.NameColumn] = this.NumericColumn(SchemaFilesTable.NameColumn, "Name", 255);
      this.columns[SchemaFilesTable.TypeColumn] = this.NumericColumn(SchemaFilesTable.TypeColumn, "Type", 255);
      this.columns[SchemaFilesTable.LocationColumn] = this.NumericColumn(SchemaFilesTable.LocationColumn, "Location", 2000);
      base.Initialize();
    }

    /// <summary>
    /// The casts require MetadataDataAccess and ProviderConnection2; any other type throws
    /// InvalidCastException before any filter is read. The CatalogName, SchemaName and Name filters
    /// go to QueryTableInfos, with null as its fourth argument.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)access).GetConnection();
      string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
      string schema = this.GetFilterValue(statement, "SchemaName", parameters);
      string name = this.GetFilterValue(statement, "Name", parameters);
      // IsEnabled comes from the connection's ExpandCatalogSchemas option and IsNew from the
      // SortTables configuration, each defaulting to true. The other three flags are fixed.
      ExecutionFlags flags = new ExecutionFlags();
      flags.IsEnabled = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
      flags.IsVisible = false;
      flags.IsDeleted = true;
      flags.IsDirty = true;
      flags.IsNew = ConfigHost.b.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortTables, true);
      TableInfo[] tables;
      try {
        // A failure listing tables is rethrown as a ProviderException whose message comes from
        // StringUtil2.QA(ex), keeping the original as inner.
        tables = connection.QueryTableInfos(catalog, schema, name, null, flags);
      } catch (Exception ex) {
        throw new ProviderException("", StringUtil2.QA(ex), ex);
      }
      // A null table list returns an empty list, so callers never receive null.
      if (tables == null) {
        return new ItemList<DataRow2>();
      }
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      for (int i = 0; i < tables.Length; i++) {
        TableInfo table = tables[i];
        // Only tables whose "Location" extra info gives false from StringUtil2.ge become rows, so
        // the result can be shorter than tables.
        string location = table.GetExtraInfo("Location");
        if (!StringUtil2.ge(location)) {
          ObjectList values = new ObjectList(this.columns.Length);
          values.Resize(this.columns.Length);
          values.ReplaceAt(SchemaFilesTable.CatalogNameColumn, table.GetCatalogName());
          values.ReplaceAt(SchemaFilesTable.SchemaNameColumn, table.GetSchemaName());
          values.ReplaceAt(SchemaFilesTable.NameColumn, table.GetTableName());
          values.ReplaceAt(SchemaFilesTable.TypeColumn, table.GetTableType());
          values.ReplaceAt(SchemaFilesTable.LocationColumn, location);
          DataRow2 row = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
          rows.Add(row);
        }
      }
      return rows;
    }

}

  //SyncStatus

  internal sealed class SyncStatusTable : MetadataTable {
    public static readonly int ReplicateIdColumn = 0;
    public static readonly int SourceColumn = 1;
    public static readonly int DestinationColumn = 2;
    public static readonly int QueryColumn = 3;
    public static readonly int LastModTimeColumn = 4;
    public static readonly int LastRunTimeColumn = 5;
    public static readonly int StatusColumn = 6;
    public static readonly int InfoColumn = 7;
    public static readonly int AffectedRowsColumn = 8;
    public static readonly int OtherColumn = 9;

    public SyncStatusTable() : base("sys_syncstatus") {
    }

    public override void Initialize() {
      columnOffset = 10;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[SyncStatusTable.ReplicateIdColumn] = this.NumericColumn(SyncStatusTable.ReplicateIdColumn, "ReplicateId", 255);
      this.columns[SyncStatusTable.SourceColumn] = this.NumericColumn(SyncStatusTable.SourceColumn, "Source", 4000);
      this.columns[SyncStatusTable.DestinationColumn] = this.NumericColumn(SyncStatusTable.DestinationColumn, "Destination", 4000);
      this.columns[SyncStatusTable.QueryColumn] = this.NumericColumn(SyncStatusTable.QueryColumn, "Query", 4000);
      this.columns[SyncStatusTable.LastModTimeColumn] = this.FloatColumn(SyncStatusTable.LastModTimeColumn, "LastModTime");
      this.columns[SyncStatusTable.LastRunTimeColumn] = this.FloatColumn(SyncStatusTable.LastRunTimeColumn, "LastRunTime");
      this.columns[SyncStatusTable.StatusColumn] = this.NumericColumn(SyncStatusTable.StatusColumn, "Status", 255);
      this.columns[SyncStatusTable.InfoColumn] = this.NumericColumn(SyncStatusTable.InfoColumn, "Info", 255);
      this.columns[SyncStatusTable.AffectedRowsColumn] = this.BigIntColumn(SyncStatusTable.AffectedRowsColumn, "AffectedRows");
      this.columns[SyncStatusTable.OtherColumn] = this.NumericColumn(SyncStatusTable.OtherColumn, "Other", 4000);
      base.Initialize();
    }

    /// <summary>
    /// Only the Query filter is read; other WHERE terms have no effect on which rows are built.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)access).GetConnection();
      string query = this.GetFilterValue(statement, "Query", parameters);
      return this.BuildRows(query, connection);
    }

    /// <summary>
    /// Builds the rows by stepping through a SyncStatusStore created from the connection and its
    /// cache settings. LoadStatus must be called before the MoveNext loop.
    /// </summary>
    private ItemList<DataRow2> BuildRows(string query, ProviderConnection2 connection) {
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      SqlReplicateStatement replicate = null;
      // The query is parsed only when StringUtil2.ge(query) is false, and LoadStatus then receives
      // its replicate statement; otherwise LoadStatus receives null. Parse errors propagate
      // unwrapped.
      if (!StringUtil2.ge(query)) {
        replicate = SqlParser.Parse(query).GetReplicate();
      }
      SyncStatusStore store = SyncStatusStore.Create(connection, connection.GetCacheSettings());
      store.LoadStatus(replicate);
      while (store.MoveNext()) {
        // Unlike the other tables, each row comes from SessionFactory.CreateSession and is filled
        // by column name through SetText instead of by index.
        DataRow2 row = SessionFactory.CreateSession();
        row.SetText("ReplicateId", store.GetReplicateId());
        row.SetText("Source", store.GetSource());
        row.SetText("Destination", store.GetDestination());
        row.SetText("Query", store.GetQuery());
        // A null time is stored as null. Otherwise the time is passed through Bl with a pattern
        // that has a quoted literal T and a trailing Z.
        if (store.GetLastModTime() != null) {
          row.SetText("LastModTime", store.GetLastModTime().Bl("yyyy-MM-dd'T'HH:mm:ssZ"));
        } else {
          row.SetText("LastModTime", null);
        }
        if (store.GetLastRunTime() != null) {
          row.SetText("LastRunTime", store.GetLastRunTime().Bl("yyyy-MM-dd'T'HH:mm:ssZ"));
        } else {
          row.SetText("LastRunTime", null);
        }
        row.SetText("Status", store.GetStatus());
        row.SetText("Info", store.GetInfo());
        row.SetText("AffectedRows", string.Concat(store.GetAffectedRows()));
        row.SetText("Other", store.GetOther());
        rows.Add(row);
      }
      return rows;
    }

}

  //SystemInsert

  internal sealed class IdentityTable : MetadataTable {
    public static readonly int IdColumn = 0;
    public static readonly int BatchColumn = 1;
    public static readonly int OperationColumn = 2;
    public static readonly int MessageColumn = 3;

    public IdentityTable() : base("sys_identity") {
    }

    public override void Initialize() {
      columnOffset = 4;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[IdentityTable.IdColumn] = this.NumericColumn(IdentityTable.IdColumn, "Id", 255);
      this.columns[IdentityTable.BatchColumn] = this.NumericColumn(IdentityTable.BatchColumn, "Batch", 255);
      this.columns[IdentityTable.OperationColumn] = this.NumericColumn(IdentityTable.OperationColumn, "Operation", 255);
      this.columns[IdentityTable.MessageColumn] = this.NumericColumn(IdentityTable.MessageColumn, "Message", 255);
      base.Initialize();
    }

    /// <summary>
    /// Returns an empty list when the connection has no evaluator. Otherwise rows come from the
    /// evaluator's in-memory results when it has any, or else from a query on the LastResultInfo
    /// table.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)access).GetConnection();
      // The Id column uses the first key column of the evaluator's table, looked up once per call.
      ResultContext context = connection.GetEvaluator();
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      if (context != null) {
        string keyColumn = GetKeyColumnName(context.GetTable(), connection);
        ItemList<DataRow2> results = context.GetResults();
        string batch = context.GetSourceName();
        SqlParser parser = context.GetParser();
        // The operation label comes from the parser's statement type: INSERT gives INSERTED,
        // UPDATE gives UPDATED, DELETE gives DELETED and UPSERT gives UPSERTED. No parser, or any
        // other type, leaves UNKNOWN.
        string operation = "UNKNOWN";
        if (parser != null) {
          if (parser.GetStatementType() == StatementType.INSERT) {
            operation = "INSERTED";
          } else if (parser.GetStatementType() == StatementType.UPDATE) {
            operation = "UPDATED";
          } else if (parser.GetStatementType() == StatementType.DELETE) {
            operation = "DELETED";
          } else if (parser.GetStatementType() == StatementType.UPSERT) {
            operation = "UPSERTED";
          }
        }
        if (results != null) {
          using (ItemEnumerator2<DataRow2> enumerator = results.i()) {
            while (enumerator.MoveNext()) {
              DataRow2 result = enumerator.Current;
              ObjectList values = new ObjectList(this.columns.Length);
              values.Resize(this.columns.Length);
              // When StringUtil2.ge(keyColumn) is true, for example when GetKeyColumnName found no
              // key and returned "", the Id is read from a column named "Id" instead.
              values.ReplaceAt(IdentityTable.IdColumn, result.GetString(StringUtil2.ge(keyColumn) ? "Id" : keyColumn));
              values.ReplaceAt(IdentityTable.BatchColumn, batch);
              values.ReplaceAt(IdentityTable.OperationColumn, operation);
              // Message is set only when the Success text fails StringUtil2.cS(..., false) and
              // StringUtil2.ge(errorMessage) is false; otherwise it is left untouched.
              if (!StringUtil2.cS(result.GetString("Success"), false)) {
                string errorMessage = result.GetString("ErrorMessage");
                string errorCode = result.GetString("ErrorStatusCode");
                if (!StringUtil2.ge(errorMessage)) {
                  // The message is "FAILED" when the error code passes StringUtil2.ge; otherwise
                  // it is "code:message". For example, code "400" with message "Bad field" gives
                  // "400:Bad field".
                  string message = StringUtil2.ge(errorCode) ? "FAILED" : string.Concat(errorCode, ":", errorMessage);
                  values.ReplaceAt(IdentityTable.MessageColumn, message);
                }
              }
              DataRow2 row = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
              rows.Add(row);
            }
          }
        } else {
          // Fallback path that queries LastResultInfo through the connection's settings. If
          // opening the statement, running the query or reading the metadata throws, whatever was
          // opened is closed and the rows collected so far, none at this point, are returned with
          // no error.
          BulkRowsTable settings = connection.GetSettings();
          IDataStatement dataStatement = null;
          IResultSet resultSet = null;
          ColumnInfoCollection metadata;
          try {
            SqlTable table = new SqlTable("LastResultInfo");
            dataStatement = settings.CreateDataStatement(table);
            resultSet = settings.GetDataAccess(table).ExecuteQuery(dataStatement, null, 0);
            metadata = new ColumnInfoCollection(resultSet.GetMetadata());
          } catch (Exception) {
            if (resultSet != null) {
              resultSet.Close();
            }
            if (dataStatement != null) {
              dataStatement.Close();
            }
            return rows;
          }
          // Column positions are resolved once by name from the result metadata, before the loop.
          try {
            int successIndex = metadata.IndexOfColumn("Success", null);
            int errorCodeIndex = metadata.IndexOfColumn("ErrorStatusCode", null);
            int errorMessageIndex = metadata.IndexOfColumn("ErrorMessage", null);
            // keyIndex stays -1 when keyColumn passes StringUtil2.ge, and then the Id slot is
            // never filled for any row.
            int keyIndex = StringUtil2.ge(keyColumn) ? (-1) : metadata.IndexOfColumn(keyColumn, null);
            while (resultSet.Next()) {
              ObjectList values = new ObjectList(this.columns.Length);
              values.Resize(this.columns.Length);
              if (keyIndex > (-1)) {
                values.ReplaceAt(IdentityTable.IdColumn, (string)resultSet.GetValue(keyIndex, 16));
              }
              values.ReplaceAt(IdentityTable.BatchColumn, batch);
              values.ReplaceAt(IdentityTable.OperationColumn, operation);
              // The Success value is unboxed straight to bool, so that column must hold a bool for
              // every row.
              if (!(bool)resultSet.GetValue(successIndex, 3)) {
                string errorMessage = (string)resultSet.GetValue(errorMessageIndex, 16);
                string errorCode = (string)resultSet.GetValue(errorCodeIndex, 16);
                if (!StringUtil2.ge(errorMessage)) {
                  string message = StringUtil2.ge(errorCode) ? "FAILED" : string.Concat(errorCode, ":", errorMessage);
                  values.ReplaceAt(IdentityTable.MessageColumn, message);
                }
              }
              DataRow2 row = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
              rows.Add(row);
            }
          } finally {
            try {
              resultSet.Close();
            } catch (Exception) {
            }
          }
        }
      }
      return rows;
    }

    /// <summary>
    /// Returns the name of the first column flagged as a key in the table's column list. It returns
    /// "" when table is null, when GetColumns returns null or nothing flagged as a key, or when
    /// GetColumns throws. With several key columns, only the first is used.
    /// </summary>
    public static string GetKeyColumnName(SqlTable table, IDataConnection connection) {
      string keyColumn = "";
      try {
        if (table != null) {
          ColumnInfo[] tableColumns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
          if (tableColumns != null) {
            for (int i = 0; i < tableColumns.Length; i++) {
              ColumnInfo column = tableColumns[i];
              if (column.GetIsKey()) {
                keyColumn = column.GetColumnName();
                break;
              }
            }
          }
        }
      } catch (Exception) {
      }
      return keyColumn;
    }

}
}
