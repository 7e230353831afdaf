using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// sys_syncstatus (MetadataDataAccess.cs's system table lookup makes it as SEX): the status rows of the REPLICATE statements, of
  /// all or of the one a Query filter names. It follows 087's SyncStatusTable (LocalInfoConnect.cs) over 088's
  /// ReplicateStatusTable (087's SyncStatusStore, DataAccess.ReplicateStatus.cs); its rows are written by position, not by name.
  /// </summary>
  internal sealed class SEX : MetadataTable {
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

    public SEX() : base("sys_syncstatus") {
    }

    public override void InitializeColumns() {
      ColumnOffset = 10;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[ReplicateIdColumn] = CreateStringColumn(ReplicateIdColumn, "ReplicateId", 255);
      Columns[SourceColumn] = CreateStringColumn(SourceColumn, "Source", 4000);
      Columns[DestinationColumn] = CreateStringColumn(DestinationColumn, "Destination", 4000);
      Columns[QueryColumn] = CreateStringColumn(QueryColumn, "Query", 4000);
      Columns[LastModTimeColumn] = CreateFloatColumn(LastModTimeColumn, "LastModTime");
      Columns[LastRunTimeColumn] = CreateFloatColumn(LastRunTimeColumn, "LastRunTime");
      Columns[StatusColumn] = CreateStringColumn(StatusColumn, "Status", 255);
      Columns[InfoColumn] = CreateStringColumn(InfoColumn, "Info", 255);
      Columns[AffectedRowsColumn] = CreateDateTimeColumn(AffectedRowsColumn, "AffectedRows");
      Columns[OtherColumn] = CreateStringColumn(OtherColumn, "Other", 4000);
      base.InitializeColumns();
    }

    // 087's SyncStatusTable.FetchRows and BuildRows: an empty Query filter loads every status row
    public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection();
      string query = GetFilterValue(statement, "Query", parameters);
      SqlReplicateStatement replicate = StringUtil.IsNullOrEmpty(query) ? null : SqlParser.Parse(query).GetReplicate();
      ReplicateStatusTable store = ReplicateStatusTable.Create(connection, connection.GetCacheSettings());
      store.LoadStatus(replicate);
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      while (store.MoveNext()) {
        ObjectList values = new ObjectList(Columns.Length);
        values.D(Columns.Length);
        values.S(ReplicateIdColumn, store.GetReplicateId());
        values.S(SourceColumn, store.GetSource());
        values.S(DestinationColumn, store.GetDestination());
        values.S(QueryColumn, store.GetQuery());
        values.S(LastModTimeColumn, FormatTime(store.GetLastModTime()));
        values.S(LastRunTimeColumn, FormatTime(store.GetLastRunTime()));
        values.S(StatusColumn, store.GetStatus());
        values.S(InfoColumn, store.GetInfo());
        values.S(AffectedRowsColumn, string.Concat(store.GetAffectedRows()));
        values.S(OtherColumn, store.GetOther());
        rows.Add(new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true));
      }
      return rows;
    }

    // 087's "yyyy-MM-dd'T'HH:mm:ssZ": the time with 'T' and its zone offset as +hhmm; null stays null
    private static string FormatTime(DateTimeValue time) {
      if (time == null) {
        return null;
      }
      string text = time.Format("yyyy-MM-dd'T'HH:mm:sszzz");
      return text.Substring(0, text.Length - 3) + text.Substring(text.Length - 2);
    }
  }
}
