/*
 * Wraps a result set and appends one column, _cdatasync_deleted, after the source columns; every
 * row reads false in that column, and all other calls pass straight to the wrapped set. The
 * appended column's index equals the source column count, so metadata, values and the count all
 * agree on that one extra position.
 */
namespace SqlFunctions {
  /// <summary>
  /// The result set decorator that adds a <code>_cdatasync_deleted</code> column.
  /// </summary>
  internal sealed class DeletedFlagResultSet : EvdeFen.Sql.IResultSet {
    /// <summary>
    /// The result set.
    /// </summary>
    private EvdeFen.Sql.IResultSet resultSet;
    /// <summary>
    /// The columns.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] columns;
    /// <summary>
    /// Initializes a new instance with the specified result set.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    public DeletedFlagResultSet(EvdeFen.Sql.IResultSet a) : base() {
      this.resultSet = a;
    }
    #region "Methods of CData.Sql.IResultSet"
    public bool Previous() {
      return this.resultSet.Previous();
    }
    public bool Next() {
      return this.resultSet.Next();
    }
    public bool Absolute(int a) {
      return this.resultSet.Absolute(a);
    }
    public void Close() {
      this.resultSet.Close();
      // Clearing the cache makes a later GetMetadata rebuild the array from the source.
      this.columns = null;
    }
    public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
      if (this.columns == null) {
        EvdeFen.Sql.ColumnInfo[] a = this.resultSet.GetMetadata();
        int b = a.Length;
        // The array is built once; for 3 source columns it has 4 entries, and the added column
        // takes ordinal 3.
        EvdeFen.Sql.ColumnInfo[] c = new EvdeFen.Sql.ColumnInfo[b + 1];
        EvdeFen.Sql.MetaInfo d;
        for (int e = 0; e < b; e++) {
          c[e] = a[e];
        }
        d = new EvdeFen.Sql.MetaInfo(b, "", "", "", "", "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
        c[b] = d;
        this.columns = c;
      }
      return this.columns;
    }
    public object GetValue(int a) {
      // An index equal to the source count is the added column; every other index goes to the
      // wrapped set unchanged.
      if (a == this.resultSet.GetColumnCount()) {
        return false;
      }
      return this.resultSet.GetValue(a);
    }
    public object GetValue(int a, int b) {
      if (a == this.resultSet.GetColumnCount()) {
        return false;
      }
      return this.resultSet.GetValue(a, b);
    }
    public int GetColumnCount() {
      return this.resultSet.GetColumnCount() + 1;
    }
    public int GetRowsAffected() {
      return this.resultSet.GetRowsAffected();
    }
    public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher a) {
      this.resultSet.AddNextPageWatcher(a);
    }
    #endregion
  }
}
