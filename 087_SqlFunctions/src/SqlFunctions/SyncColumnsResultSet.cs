namespace SqlFunctions {
  /// <summary>
  /// Represent a result set for synchronization.
  /// </summary>
  internal sealed class SyncColumnsResultSet : EvdeFen.Sql.IResultSet {
    /// <summary>
    /// The result set.
    /// </summary>
    private EvdeFen.Sql.IResultSet resultSet;
    /// <summary>
    /// The columns.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] columns;
    /// <summary>
    /// The name of the key column.
    /// </summary>
    public string keyColumn;
    /// <summary>
    /// Initializes a new instance with the specified result set.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    public SyncColumnsResultSet(EvdeFen.Sql.IResultSet a) : base() {
      this.resultSet = a;
    }
    /// <summary>
    /// Gets the name of the key column.
    /// </summary>
    /// <returns>
    /// the column name
    /// </returns>
    public string FindKeyColumn() {
      // The source columns are read without being cached, so GetMetadata still adds the sync
      // columns.
      EvdeFen.Sql.ColumnInfo[] a = this.columns;
      if (a == null) {
        a = this.resultSet.GetMetadata();
      }
      for (int b = 0; b < a.Length; b++) {
        if (a[b].GetIsKey()) {
          this.keyColumn = a[b].GetColumnName();
          this.columns = null;
          break;
        }
      }
      return this.keyColumn;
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
      this.columns = null;
    }
    public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
      if (this.columns == null) {
        EvdeFen.Sql.ColumnInfo[] a = this.resultSet.GetMetadata();
        // Three sync columns are added after the source columns: active, start and end.
        EvdeFen.Sql.ColumnInfo[] b = new EvdeFen.Sql.ColumnInfo[a.Length + 3];
        int c = 0;
        EvdeFen.Sql.MetaInfo d, e, f;
        for (int g = 0; g < a.Length; g++) {
          // Key columns are copied with every flag cleared, so the sync result does not treat them
          // as keys.
          if (a[g].GetIsKey()) {
            b[g] = new EvdeFen.Sql.MetaInfo(c, "", "", "", "", a[g].GetColumnName(), a[g].GetColumnName(), a[g].GetDataType(), a[g].GetBinaryDataType(), a[g].GetColumnSize(), a[g].GetPrecision(), a[g].GetScale(), false, false, false, false, false, false, false, null, null, null);
            c++;
          } else {
            // c always equals g here, so the index matches the loop position.
            b[c] = a[c];
            c++;
          }
        }
        // The active column is type 3 with size 2; start and end are type 6 with size 20, and all
        // three are nullable.
        d = new EvdeFen.Sql.MetaInfo(c, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
        e = new EvdeFen.Sql.MetaInfo(c + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
        f = new EvdeFen.Sql.MetaInfo(c + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
        b[c] = d;
        b[c + 1] = e;
        b[c + 2] = f;
        this.columns = b;
      }
      return this.columns;
    }
    public object GetValue(int a) {
      // Only the first added column reads false; the other two read null.
      if (a == this.resultSet.GetColumnCount()) {
        return false;
      }
      if (a > this.resultSet.GetColumnCount()) {
        return null;
      }
      return this.resultSet.GetValue(a);
    }
    public object GetValue(int a, int b) {
      if (a == this.resultSet.GetColumnCount()) {
        return false;
      }
      if (a > this.resultSet.GetColumnCount()) {
        return null;
      }
      return this.resultSet.GetValue(a, b);
    }
    /// <summary>
    /// The count adds the three columns that the metadata adds.
    /// </summary>
    public int GetColumnCount() {
      return this.resultSet.GetColumnCount() + 3;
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
