/*
 * Handles the current status-table layout, the only one shown that can create its table and write
 * rows. The manager uses it as the target of an upgrade. It creates the table and then copies in a
 * row read through an older handler, whose GetValue answers every column name listed here, or it
 * updates a row found by FindRow. Lookups and updates key on either the ReplicateId or the _id
 * column, chosen from ProjectConfig.StatusIdentifier. All statements are built for SQLite and then
 * parsed and executed through Dest.
 */
namespace SqlFunctions {
  using System;

  using EvdeFen.Sql;

  internal sealed class StatusTableV4 : StatusTableVersion {

    private ProviderConnection2 License;
    private IDataAccess Dest;
    private ReplicationOptions ProjectConfig;
    private SqlTable Table;

    /// <summary>
    /// Eleven columns whose order sets GetField's indexes and the p1 to p11 parameter numbering in
    /// InsertRow and UpdateRow. Position 0 is _id and position 1 is ReplicateId; FindRow and
    /// UpdateRow use both by index.
    /// </summary>
    internal static ColumnInfo[] Columns = new ColumnInfo[] {
      new ColumnInfo(1, String.Empty, String.Empty, String.Empty, String.Empty, "_id", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(2, String.Empty, String.Empty, String.Empty, String.Empty, "ReplicateId", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(3, String.Empty, String.Empty, String.Empty, String.Empty, "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(4, String.Empty, String.Empty, String.Empty, String.Empty, "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(5, String.Empty, String.Empty, String.Empty, String.Empty, "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(6, String.Empty, String.Empty, String.Empty, String.Empty, "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(7, String.Empty, String.Empty, String.Empty, String.Empty, "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(8, String.Empty, String.Empty, String.Empty, String.Empty, "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(9, String.Empty, String.Empty, String.Empty, String.Empty, "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(10, String.Empty, String.Empty, String.Empty, String.Empty, "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
      new ColumnInfo(11, String.Empty, String.Empty, String.Empty, String.Empty, "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
    };

    /// <summary>
    /// True, because GetCurrentVersion returns the StatusTableV4 at the head of the manager's list.
    /// </summary>
    public override Boolean IsLatestVersion() {
      return StatusTableManager.GetCurrentVersion() is StatusTableV4;
    }

    public override Boolean MatchesColumns(ColumnInfo[] cols) {
      return ColumnsEqual(Columns, cols);
    }

    public override StatusTableVersion CreateVersion(ProviderConnection2 l, IDataAccess d, SqlTable t, ReplicationOptions pjc) {
      StatusTableV4 h = new StatusTableV4();
      h.License = l;
      h.Dest = d;
      h.Table = t;
      h.ProjectConfig = pjc;
      return h;
    }

    /// <summary>
    /// Each column description is turned into a definition, and the CREATE TABLE text comes from
    /// the builder named Sqlite; it is then parsed back into a query for Dest.
    /// </summary>
    public override void CreateTable() {
      // Create new version EvdefenSync status table.
      SqlCollection<SqlColumnDefinition> coll = new SqlCollection<SqlColumnDefinition>();
      foreach (ColumnInfo col in Columns) {
        coll.Add(TableOperations2.ToColumnDefinition(col));
      }

      SqlCreateTableStatement stmt = new SqlCreateTableStatement((Dialect)null);
      stmt.SetColumnDefinition(coll);
      stmt.SetTable(Table);

      String statement = SqlBuilder.CreateBuilder("Sqlite").Build(stmt);

      IDataStatement create = null;
      IResultSet result = null;
      try {
        SQLQuery query = new SQLQuery(SqlParser.Parse(statement), 1);
        create = Dest.CreateStatement(query);
        result = Dest.ExecuteQuery(create, null, 0);
      }
      finally {
        // Close errors are swallowed so they cannot hide an exception from the create itself; the
        // result set is closed before the statement.
        if (result != null)
          try { result.Close(); } catch (Exception) { }
        if (create != null)
          try { create.Close(); } catch (Exception) { }
      }
    }

    public override void DropTable() {
      TableOperations2.DropTable(Dest, Table, false);
    }

    public override StatusRow FindRow(SqlReplicateStatement s, String src, String dest) {
      String tableName = Table.GetFullName();
      // When ch holds for StatusIdentifier and "ReplicateId", rows are keyed by ReplicateId
      // (Columns[1]); otherwise they are keyed by _id (Columns[0]). The same test picks the
      // parameter value below, so the column and the value agree.
      String keyColumn = StringUtil2.ch(ProjectConfig.StatusIdentifier, "ReplicateId") ? Columns[1].GetColumnName() : Columns[0].GetColumnName();

      String sql = String.Format("SELECT {0} FROM {1} WHERE {2} = @p1", new Object[] { JoinColumnNames(Columns), tableName, keyColumn });
      String replicateId = SyncStatusStore.GetStatementKey(s);
      // _id hashes the statement key with the src and dest passed in; it is computed even when the
      // ReplicateId key is used.
      String _id = SyncStatusStore.ComputeHash(replicateId, src, dest);

      QueryParameterCollection pcoll = new QueryParameterCollection();
      if (StringUtil2.ch(ProjectConfig.StatusIdentifier, "ReplicateId"))
        pcoll.Add(new QueryParameter("@p1", 16, replicateId));
      else
        pcoll.Add(new QueryParameter("@p1", 16, _id));

      Object[] row = QuerySingleRow(Dest, sql, pcoll);
      if (row != null) {
        StatusRow t = new StatusRow(Columns, row);
        t.SetVersion(this);
        t.SetReplicateStatement(s);
        return t;
      }
      return null;
    }

    public override void InsertRow(StatusRow row) {

      SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
      QueryParameterCollection pcoll = new QueryParameterCollection();

      int idx = 1;
      foreach (ColumnInfo c in Columns) {
        cols.Add(new SqlGeneralColumn(c.GetColumnName(), new SqlValueExpression("@p" + idx)));
        pcoll.Add(new QueryParameter("p" + (idx++), c.GetDataType(), row.GetValue(c.GetColumnName())));
      }

      SqlBuilder b = SqlBuilder.CreateBuilder();
      b.SetBuildOptions(RebuildOptions.SQLite);

      SqlInsertStatement insert = new SqlInsertStatement((Dialect)null);
      insert.SetTable(Table);
      insert.SetColumns(cols);
      // The builder is set to render for SQLite, since the statement carries a null dialect of its
      // own.
      String statement = b.Build(insert);

      IDataStatement create = null;
      IResultSet result = null;
      try {
        SQLQuery query = new SQLQuery(SqlParser.Parse(statement), 1);

        create = Dest.CreateStatement(query);
        result = Dest.ExecuteQuery(create, pcoll, 0);
      }
      finally {
        if (result != null)
          try { result.Close(); } catch (Exception) { }
        if (create != null)
          try { create.Close(); } catch (Exception) { }
      }
    }

    /// <summary>
    /// Sets all eleven columns, including the key, from the row's handler, then adds one more
    /// parameter for the WHERE clause.
    /// </summary>
    public override void UpdateRow(StatusRow row) {

      SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
      QueryParameterCollection pcoll = new QueryParameterCollection();

      int idx = 1;
      foreach (ColumnInfo c in Columns) {
        cols.Add(new SqlGeneralColumn(c.GetColumnName(), new SqlValueExpression("@p" + idx)));
        pcoll.Add(new QueryParameter("p" + (idx++), c.GetDataType(), row.GetValue(c.GetColumnName())));
      }

      SqlCriteria criteria = null;
      ColumnInfo _id = Columns[0]; // 0 '_id';
      ColumnInfo ReplicateId = Columns[1]; // 1 'ReplicateId';

      if (StringUtil2.ch(ProjectConfig.StatusIdentifier, "ReplicateId")) {
        // After the loop pcoll holds 11 parameters, so the placeholder and the added parameter are
        // both numbered 12: the criterion reads @p12, and p12 is added next, before Size grows.
        criteria = new SqlCriteria(new SqlGeneralColumn(ReplicateId.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + (pcoll.Size() + 1)));
        pcoll.Add(new QueryParameter("p" + (pcoll.Size() + 1), ReplicateId.GetDataType(), row.GetValue(ReplicateId.GetColumnName())));
      }
      else {
        criteria = new SqlCriteria(new SqlGeneralColumn(_id.GetColumnName()), ComparisonType.EQUAL, new SqlValueExpression("@p" + (pcoll.Size() + 1)));
        pcoll.Add(new QueryParameter("p" + (pcoll.Size() + 1), _id.GetDataType(), row.GetValue(_id.GetColumnName())));
      }

      SqlBuilder b = SqlBuilder.CreateBuilder();
      b.SetBuildOptions(RebuildOptions.SQLite);

      SqlUpdateStatement update = new SqlUpdateStatement((Dialect)null);
      update.SetTable(Table);
      update.SetColumns(cols);
      update.AddCondition(criteria);

      String statement = b.Build(update);

      IDataStatement create = null;
      IResultSet result = null;
      try {
        SQLQuery query = new SQLQuery(SqlParser.Parse(statement), 1);

        create = Dest.CreateStatement(query);
        result = Dest.ExecuteQuery(create, pcoll, 0);
      }
      finally {
        if (result != null)
          try { result.Close(); } catch (Exception) { }
        if (create != null)
          try { create.Close(); } catch (Exception) { }
      }
    }

    /// <summary>
    /// Maps a field name to its position in Columns. The row must have been read with this layout,
    /// because Values is indexed directly; unknown names throw before any index is used.
    /// </summary>
    public override object GetField(String key, StatusRow data) {

      int idx = 0;
      if (key.Equals("_id"))
        idx = 0;
      else if (key.Equals("ReplicateId"))
        idx = 1;
      else if (key.Equals("Source"))
        idx = 2;
      else if (key.Equals("Destination"))
        idx = 3;
      else if (key.Equals("Query"))
        idx = 4;
      else if (key.Equals("LastModTime"))
        idx = 5;
      else if (key.Equals("LastRunTime"))
        idx = 6;
      else if (key.Equals("Status"))
        idx = 7;
      else if (key.Equals("Info"))
        idx = 8;
      else if (key.Equals("AffectedRows"))
        idx = 9;
      else if (key.Equals("Other"))
        idx = 10;
      else {
        throw new Exception("Unknown status table field.");
      }

      return data.Values[idx];
    }

  }
}
