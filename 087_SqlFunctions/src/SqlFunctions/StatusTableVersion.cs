/*
 * Defines the per-layout handler contract the status-table manager relies on and holds the query
 * helpers each layout shares. Creating, inserting and updating do nothing by default, and FindRow
 * returns null, so only layouts that override them act.
 */
namespace SqlFunctions {
  using System;
  using System.Text;

  using EvdeFen.Sql;

  internal abstract class StatusTableVersion {

    public abstract bool IsLatestVersion();

    public abstract Boolean MatchesColumns(ColumnInfo[] desc);

    public virtual void CreateTable() { }

    public abstract StatusTableVersion CreateVersion(ProviderConnection2 lic, IDataAccess dest, SqlTable table, ReplicationOptions ProjectConfig);

    public virtual void DropTable() { }

    public virtual StatusRow FindRow(SqlReplicateStatement s, String src, String dest) {
      return null;
    }

    public virtual void InsertRow(StatusRow row) {}

    public virtual void UpdateRow(StatusRow row) {}

    public abstract object GetField(String key, StatusRow data);

    /// <summary>
    /// The lengths must match, then every name in b must pass the m check on a collection built
    /// from a. For example, a five-column description against a six-column table fails at once.
    /// </summary>
    protected internal static Boolean ColumnsEqual(ColumnInfo[] a, ColumnInfo[] b) {
      if (a.Length != b.Length)
        return false;

      ColumnInfoCollection a_map = new ColumnInfoCollection(a);
      for (int i = 0; i < a.Length; ++i) {
        if (!a_map.m(b[i].GetColumnName()))
          return false;
      }
      return true;
    }

    /// <summary>
    /// For the names A, B and C this gives "A, B, C".
    /// </summary>
    protected internal static String JoinColumnNames(ColumnInfo[] cols) {
      StringBuilder buffer = new StringBuilder();
      foreach (ColumnInfo c in cols) {
        if (buffer.Length > 0)
          buffer.Append(", ");
        buffer.Append(c.GetColumnName());
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Returns null when there are no rows and throws if a second row follows the first, so a
    /// lookup must identify at most one record; the value count follows the result metadata.
    /// </summary>
    protected internal static Object[] QuerySingleRow(IDataAccess conn, String sql, QueryParameterCollection parms) {

      IDataStatement stmt = null;
      IResultSet rs = null;
      try {
        SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
        stmt = conn.CreateStatement(query);
        rs = conn.ExecuteQuery(stmt, parms, 0);

        if (rs.Next()) {
          Object[] row = new Object[rs.GetMetadata().Length];
          for (int i = 0; i < row.Length; ++i) {
            row[i] = rs.GetValue(i);
          }
          if (rs.Next()) {
            throw new Exception("More than one record retrieved from Server.");
          }
          return row;
        }
        return null;
      }
      finally {
        if (rs != null)
          try { rs.Close(); } catch (Exception) { }
        if (stmt != null)
          try { stmt.Close(); } catch (Exception) { }
      }
    }


  }
}
