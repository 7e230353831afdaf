using System.Data;
namespace SqlFunctions {
  /// <summary>
  /// A result set that adds a column holding the number of the current row.
  /// </summary>
  internal sealed class RowNumberResultSet : EvdeFen.Sql.IResultSet {

    /// <summary>
    /// Represents the result set.
    /// </summary>
    private EvdeFen.Sql.IResultSet resultSet;
    /// <summary>
    /// Represents the columns to return.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] columns;
    /// <summary>
    /// Represents the order of current row in the result set.
    /// </summary>
    private int rowNumber = 0;
    /// <summary>
    /// Represents the column name to add.
    /// </summary>
    private string columnName;

    /// <summary>
    /// Initializes a new instance with the specified arguments.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    /// <param name="b">
    /// the column name to add
    /// </param>
    public RowNumberResultSet(EvdeFen.Sql.IResultSet a, string b) {
      this.resultSet = a;
      this.columnName = b;
    }

    #region "Method of CData.Sql.IResultSet"
    public bool Previous() {
      return this.resultSet.Previous();
    }

    public bool Next() {
      // The number goes up before the move, so the first row is 1, and it also goes up when Next
      // returns false.
      this.rowNumber++;
      return this.resultSet.Next();
    }
    public bool Absolute(int a) {
      return this.resultSet.Absolute(a);
    }
    public void Close() {
      this.resultSet.Close();
    }
    public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
      if (this.columns == null) {
        EvdeFen.Sql.ColumnInfo[] a = this.resultSet.GetMetadata();
        EvdeFen.Sql.ColumnInfo[] b;
        int c;
        EvdeFen.Sql.MetaInfo[] columns = new EvdeFen.Sql.MetaInfo[a.Length + 1];
        b = columns;
        // a[0] is read, so a source with no columns throws here.
        c = a[0].GetOrdinal();
        for (int i = 0; i < a.Length; i++) {
          b[i] = a[i];
          // The new column takes the ordinal after the highest source ordinal.
          c = a[i].GetOrdinal() > c ? a[i].GetOrdinal() : c;
        }
        // The row number column is type 11 and is flagged as read-only, a key and auto-increment.
        b[a.Length] = new EvdeFen.Sql.MetaInfo(c + 1, a[0].GetCatalogName(), a[0].GetSchemaName(), a[0].GetTableName(), a[0].GetTableName(), this.columnName, this.columnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true, "", null, null);
        this.columns = b;
      }
      return this.columns;
    }
    public object GetValue(int a) {
      // This builds columns through GetMetadata when they have not been built yet.
      if (a == this.GetMetadata().Length - 1) {
        return this.rowNumber;
      }
      return resultSet.GetValue(a);
    }
    public object GetValue(int a, int b) {
      if (a == this.GetMetadata().Length - 1) {
        return this.rowNumber;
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
