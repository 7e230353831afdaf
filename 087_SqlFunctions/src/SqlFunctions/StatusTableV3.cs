/*
 * Reads status rows from the third layout, which stores source, destination and query text for
 * each row instead of a table name. FindRow rebuilds the statement's query text and filters on it
 * together with the given source and destination. GetField then returns stored values by position
 * and computes only the two identity fields, plus a missing destination, from the statement and
 * the connection.
 */
namespace SqlFunctions {
  using System;

  using EvdeFen.Sql;

  internal sealed class StatusTableV3 : StatusTableVersion {

    private ProviderConnection2 License;
    private IDataAccess Dest;
    private ReplicationOptions ProjectConfig;
    private SqlTable Table;

    /// <summary>
    /// Nine columns; positions 0 to 8 are the indexes GetField uses, so reordering them here
    /// changes every field read.
    /// </summary>
    private static ColumnInfo[] DESCRIPTION = new ColumnInfo[] {
      new ColumnInfo(1, String.Empty, String.Empty, String.Empty, String.Empty, "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(2, String.Empty, String.Empty, String.Empty, String.Empty, "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(3, String.Empty, String.Empty, String.Empty, String.Empty, "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(4, String.Empty, String.Empty, String.Empty, String.Empty, "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(5, String.Empty, String.Empty, String.Empty, String.Empty, "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(6, String.Empty, String.Empty, String.Empty, String.Empty, "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(7, String.Empty, String.Empty, String.Empty, String.Empty, "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(8, String.Empty, String.Empty, String.Empty, String.Empty, "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(9, String.Empty, String.Empty, String.Empty, String.Empty, "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null) };

    /// <summary>
    /// False while StatusTableV4 heads the manager's list.
    /// </summary>
    public override Boolean IsLatestVersion() {
      return StatusTableManager.GetCurrentVersion() is StatusTableV3;
    }

    public override Boolean MatchesColumns(ColumnInfo[] cols) {
      return ColumnsEqual(DESCRIPTION, cols);
    }

    public override StatusTableVersion CreateVersion(ProviderConnection2 l, IDataAccess d, SqlTable t, ReplicationOptions pjc) {
      return new StatusTableV3() { License = l, Dest = d, Table = t, ProjectConfig = pjc };
    }

    public override void DropTable() {
      // Drop the old-version table.
      TableOperations2.DropTable(Dest, Table, false);
    }

    /// <summary>
    /// The WHERE clause depends on which of src and dest are given. For example, src "A" with dest
    /// null picks the second branch and matches only rows whose Destination is null; with both
    /// given, rows with a null Destination also match, so rows stored without a destination are
    /// still found.
    /// </summary>
    public override StatusRow FindRow(SqlReplicateStatement s, String src, String dest) {
      String sql = String.Format("SELECT {0} FROM {1}", new Object[] { JoinColumnNames(DESCRIPTION), Table.GetFullName() });

      QueryParameterCollection pcoll = new QueryParameterCollection();
      // The stored Query only matches if it equals this rebuilt text exactly: the statement's SQL
      // with its options cleared, then shortened.
      String query = GetBackupSql(s);

      if (src != null && dest != null) {
        sql += " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
        pcoll.Add(new QueryParameter("p1", 16, query));
        pcoll.Add(new QueryParameter("p2", 16, src));
        pcoll.Add(new QueryParameter("p3", 16, dest));
      }
      else if (src != null) {
        sql += " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
        pcoll.Add(new QueryParameter("p1", 16, query));
        pcoll.Add(new QueryParameter("p2", 16, src));
      }
      else {
        // With src null, dest is ignored even when it is given.
        sql += " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
        pcoll.Add(new QueryParameter("p1", 16, query));
      }

      Object[] row = QuerySingleRow(Dest, sql, pcoll);
      if (row != null) {
        StatusRow t = new StatusRow(DESCRIPTION, row);
        t.SetVersion(this);
        t.SetReplicateStatement(s);
        return t;
      }
      return null;
    }

    public override object GetField(String key, StatusRow data) {

      // _id and ReplicateId have no column in this layout and are computed from the statement and
      // License.
      if (key.Equals("_id")) {
        String md5 = SyncStatusStore.GetPropertiesKey(License);
        String md6 = SyncStatusStore.GetConnectionKey(License);
        return SyncStatusStore.ComputeHash(SyncStatusStore.GetStatementKey(data.GetReplicateStatement()), md5, md6);
      }
      else if (key.Equals("ReplicateId")) {
        return SyncStatusStore.GetStatementKey(data.GetReplicateStatement());
      }
      else if (key.Equals("Source")) {
        return data.Values[0]; // [0] = Source;
      }
      else if (key.Equals("Destination")) {
        // A null stored Destination is replaced by the connection key from License.
        if (data.Values[1] == null) // [1] = Destination;
          return SyncStatusStore.GetConnectionKey(License);
        return data.Values[1]; // [1] = Destination;
      }
      else if (key.Equals("Query")) {
        return data.Values[2]; // [2] = Query;
      }
      else if (key.Equals("LastModTime")) {
        return data.Values[3]; // [3] = LastModTime;
      }
      else if (key.Equals("LastRunTime")) {
        return data.Values[4]; // [4] = LastRunTime;
      }
      else if (key.Equals("Status")) {
        return data.Values[5]; // [5] = Status;
      }
      else if (key.Equals("Info")) {
        return data.Values[6]; // [6] = Info;
      }
      else if (key.Equals("AffectedRows")) {
        return data.Values[7]; // [7] = AffectedRows;
      }
      else if (key.Equals("Other")) {
        // Other is stored in this layout, unlike the two older ones.
        return data.Values[8]; // [8] = Other;
      }
      else {
        throw new Exception("Unknown status table field.");
      }
    }

    /// <summary>
    /// Used by FindRow for its Query filter: options are cleared on the clone before the SQL is
    /// built and shortened.
    /// </summary>
    private static String GetBackupSql(SqlReplicateStatement s) {
      SqlReplicateStatement s0 = (SqlReplicateStatement)s.Clone();
      s0.SetOptions(new SqlCollection<SqlCacheOption>());
      return SyncStatusStore.ShortenQuery(SyncStatusStore.BuildSql(s0));
    }

  }
}
