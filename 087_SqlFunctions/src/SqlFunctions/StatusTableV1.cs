/*
 * Reads status rows from the oldest status-table layout, which stores only the replicated table
 * name and run results. The manager matches a live table against DESCRIPTION through
 * MatchesColumns, binds an instance to that table with CreateVersion, and reads a row with
 * FindRow. GetField then translates the five stored columns into the field names the newest layout
 * asks for, computing the missing ones from the connection and the statement.
 */
namespace SqlFunctions {
  using System;

  using EvdeFen.Sql;

  internal sealed class StatusTableV1 : StatusTableVersion {

    private ProviderConnection2 License;
    private IDataAccess Dest;
    private SqlTable Table;
    private ReplicationOptions ProjectConfig;

    /// <summary>
    /// Column order here fixes the indexes GetField uses: TableName is Values[0] and Info is
    /// Values[4].
    /// </summary>
    private static ColumnInfo[] DESCRIPTION = new ColumnInfo[] {
      new ColumnInfo(1, String.Empty, String.Empty, String.Empty, String.Empty, "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(2, String.Empty, String.Empty, String.Empty, String.Empty, "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(3, String.Empty, String.Empty, String.Empty, String.Empty, "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(4, String.Empty, String.Empty, String.Empty, String.Empty, "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(5, String.Empty, String.Empty, String.Empty, String.Empty, "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null) };

    /// <summary>
    /// GetCurrentVersion returns the first handler in the manager's list, a StatusTableV4, so this
    /// is false and the manager treats a table of this layout as one to upgrade.
    /// </summary>
    public override Boolean IsLatestVersion() {
      return StatusTableManager.GetCurrentVersion() is StatusTableV1;
    }

    public override Boolean MatchesColumns(ColumnInfo[] cols) {
      return ColumnsEqual(DESCRIPTION, cols);
    }

    public override StatusTableVersion CreateVersion(ProviderConnection2 l, IDataAccess d, SqlTable t, ReplicationOptions pjc) {
      StatusTableV1 h = new StatusTableV1();
      h.License = l;
      h.Dest = d;
      h.Table = t;
      h.ProjectConfig = pjc;
      return h;
    }

    public override void DropTable() {
      // Drop the old-version table.
      TableOperations2.DropTable(Dest, Table, false);
    }

    /// <summary>
    /// Only TableName is matched, against the name of the statement's table; src and dest are not
    /// used by this layout's lookup, and more than one match makes QuerySingleRow throw.
    /// </summary>
    public override StatusRow FindRow(SqlReplicateStatement s, String src, String dest) {
      String sql = String.Format("SELECT {0} FROM {1} WHERE TableName = @p1", new Object[] { JoinColumnNames(DESCRIPTION), Table.GetFullName() });

      QueryParameterCollection pcoll = new QueryParameterCollection();
      pcoll.Add(new QueryParameter("@p1", 16, s.GetTable().GetName()));

      Object[] row = QuerySingleRow(Dest, sql, pcoll);
      if (row != null) {
        StatusRow t = new StatusRow(DESCRIPTION, row);
        t.SetVersion(this);
        t.SetReplicateStatement(s);
        return t;
      }
      return null;
    }

    /// <summary>
    /// Fields this layout does not store are derived: _id hashes the statement key with the
    /// properties and connection keys from License, and Query is rebuilt from the statement, so
    /// neither depends on the stored row.
    /// </summary>
    public override object GetField(String key, StatusRow data) {

      if (key.Equals("_id")) {
        String md5 = SyncStatusStore.GetPropertiesKey(License);
        String md6 = SyncStatusStore.GetConnectionKey(License);
        return SyncStatusStore.ComputeHash(SyncStatusStore.GetStatementKey(data.GetReplicateStatement()), md5, md6);
      }
      else if (key.Equals("ReplicateId")) {
        return SyncStatusStore.GetStatementKey(data.GetReplicateStatement());
      }
      else if (key.Equals("Source")) {
        return SyncStatusStore.GetPropertiesKey(License);
      }
      else if (key.Equals("Destination")) {
        return SyncStatusStore.GetConnectionKey(License);
      }
      else if (key.Equals("Query")) {
        return GetBackupSql(data.GetReplicateStatement());
      }
      else if (key.Equals("LastModTime")) {
        return data.Values[1]; // [1] = LastModTime;
      }
      else if (key.Equals("LastRunTime")) {
        return data.Values[2]; // [2] = LastRunTime;
      }
      else if (key.Equals("Status")) {
        return data.Values[3]; // [3] = Status;
      }
      else if (key.Equals("Info")) {
        return data.Values[4]; // [4] = Info;
      }
      else if (key.Equals("AffectedRows")) {
        // This layout has no AffectedRows column, so the count is recovered from the Info text.
        return count_affected_rows((String)data.Values[4]);
      }
      else if (key.Equals("Other")) {
        return null;
      }
      else {
        throw new Exception("Unknown status table field.");
      }
    }

    /// <summary>
    /// Returns 0 when info is null or lacks the marker; otherwise the text from just past the
    /// marker is passed on. For example, a marker found at index 5 gives offset 5 + 18 = 23.
    /// </summary>
    static int count_affected_rows(String info) {
      int c = 0;
      if (info != null) {
        String RECORDS_AFFECTED = "Records affected: ";
        int loc;
        if ((loc = info.IndexOf(RECORDS_AFFECTED)) > -1) {
          c = StringUtil2.z(StringHelper.Y(info, loc + RECORDS_AFFECTED.Length), 0);
        }
      }
      return c;
    }

    /// <summary>
    /// Options are cleared on the result of Clone before the SQL is built and shortened, giving the
    /// text a newer layout stores as Query.
    /// </summary>
    private static String GetBackupSql(SqlReplicateStatement s) {
      SqlReplicateStatement s0 = (SqlReplicateStatement)s.Clone();
      s0.SetOptions(new SqlCollection<SqlCacheOption>());
      return SyncStatusStore.ShortenQuery(SyncStatusStore.BuildSql(s0));
    }

  }
}
