using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// sys_querystats (MetadataDataAccess.cs's system table lookup makes it as SEP): the cache and replicate statements running on
  /// the registry (TempTableManager, 087's ConnectionRegistry), filtered by Id and ConnectionId. It follows 087's
  /// QueryStatsTable (LocalInfoConnect.cs) in the names of 088's MetadataTable.
  /// </summary>
  internal sealed class SEP : MetadataTable {
    public static readonly int IdColumn = 0;
    public static readonly int SqlColumn = 1;
    public static readonly int StartTimeColumn = 2;
    public static readonly int IsRunningColumn = 3;
    public static readonly int AffectedRowsColumn = 4;

    public SEP() : base("sys_querystats") {
    }

    public override void InitializeColumns() {
      ColumnOffset = 5;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[IdColumn] = CreateStringColumn(IdColumn, "Id", 255);
      Columns[SqlColumn] = CreateStringColumn(SqlColumn, "Sql", 255);
      Columns[StartTimeColumn] = CreateFloatColumn(StartTimeColumn, "StartTime");
      Columns[IsRunningColumn] = CreateColumn(IsRunningColumn, "IsRunning", false);
      Columns[AffectedRowsColumn] = CreateDateTimeColumn(AffectedRowsColumn, "AffectedRows");
      base.InitializeColumns();
    }

    // 087's QueryStatsTable.FetchRows: either filter may be null, which matches any entry
    public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
      string id = GetFilterValue(statement, "Id", parameters);
      string connectionId = GetFilterValue(statement, "ConnectionId", parameters);
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      foreach (object[] entry in TempTableManager.FindEntries(connectionId, id)) {
        ObjectList values = new ObjectList(Columns.Length);
        values.D(Columns.Length);
        values.S(IdColumn, entry[0]);
        values.S(SqlColumn, entry[1]);
        // StartTime is written as formatted text, null when the entry has no start time.
        values.S(StartTimeColumn, entry[2] == null ? null : ((DateTimeValue)entry[2]).Format("yyyy-MM-dd HH:mm:ss"));
        values.S(IsRunningColumn, (bool)entry[3] ? "true" : "false");
        values.S(AffectedRowsColumn, string.Concat(entry[4]));
        rows.Add(new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true));
      }
      return rows;
    }
  }

  internal static partial class TempTableManager {
    // 087's ConnectionRegistry.FindEntries: the entries of a connection (its user connection id, null any) and id (null or
    // empty any), each as {id, SQL, start time, running, bytes}, copied under the registry's lock
    public static System.Collections.Generic.List<object[]> FindEntries(string connectionId, string id) {
      System.Collections.Generic.List<object[]> result = new System.Collections.Generic.List<object[]>();
      lock (entries) {
        foreach (Entry entry in entries.Values) {
          string owner = entry.Owner == null || entry.Owner.Connection == null ? null : entry.Owner.Connection.GetUserConnectionId();
          if ((connectionId == null || StringUtil.EqualsIgnoreCase(connectionId, owner)) && (StringUtil.IsNullOrEmpty(id) || StringUtil.EqualsIgnoreCase(id, entry.Id))) {
            string sql = entry.Owner == null || entry.Owner.Parser == null ? null : entry.Owner.Parser.GetOriginal();
            result.Add(new object[] { entry.Id, sql, entry.Started, entry.IsEnabled, entry.TotalBytes });
          }
        }
      }
      return result;
    }
  }
}
