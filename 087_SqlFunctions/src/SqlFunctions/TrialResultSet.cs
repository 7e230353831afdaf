namespace SqlFunctions {
  /// <summary>
  /// Masks the string values once the allowed number of rows has been read.
  /// </summary>
  internal sealed class TrialResultSet : EvdeFen.Sql.ResultSetBase {
    /// <summary>
    /// The number of rows left before values are masked.
    /// </summary>
    private int remainingRows;
    /// <summary>
    /// Initializes a new instance with the specified result set.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    /// <param name="b">
    /// the number of rows returned unmasked
    /// </param>
    public TrialResultSet(EvdeFen.Sql.IResultSet a, int b) : base(a) {
      this.remainingRows = b;
    }
    #region "Methods of CData.Sql.ResultSetBase"
    /// <summary>
    /// The count goes down before the row is read, so with b set to 3 the first three rows are
    /// unmasked and masking starts on the fourth.
    /// </summary>
    public override bool Next() {
      if (this.remainingRows > 0) {
        this.remainingRows--;
      }
      return base.Next();
    }
    public override object GetValue(int a) {
      object b = base.GetValue(a);
      // Only string values are masked, and key columns are never masked, so rows stay
      // identifiable.
      if (this.remainingRows == 0 && b is string) {
        EvdeFen.Sql.ColumnInfo[] c = base.GetMetadata();
        if (c != null && a < c.Length) {
          EvdeFen.Sql.ColumnInfo d = c[a];
          if (!d.GetIsKey()) {
            b = "N/A-Trial Version";
            // The mask is cut to the column size; for example a size of 5 gives "N/A-T".
            if (d.GetColumnSize() < "N/A-Trial Version".Length) {
              b = "N/A-Trial Version".Substring(0, d.GetColumnSize());
            }
          }
        }
      }
      return b;
    }
    #endregion
  }
}
