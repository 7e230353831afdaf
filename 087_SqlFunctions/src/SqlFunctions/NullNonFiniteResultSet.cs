namespace SqlFunctions {
  /// <summary>
  /// Filters the Double.NaN and Double.Infinity values.
  /// </summary>
  internal sealed class NullNonFiniteResultSet : EvdeFen.Sql.IResultSet {
    /// <summary>
    /// The result set to filter.
    /// </summary>
    private EvdeFen.Sql.IResultSet resultSet;
    /// <summary>
    /// Initializes a new instance with the specified result set.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    public NullNonFiniteResultSet(EvdeFen.Sql.IResultSet a) : base() {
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
    }
    public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
      return this.resultSet.GetMetadata();
    }
    /// <summary>
    /// Both GetValue overloads filter their value, so callers never see NaN or an infinity, only
    /// null in their place.
    /// </summary>
    public object GetValue(int a) {
      object b = this.resultSet.GetValue(a);
      return this.FilterValue(b);
    }
    public object GetValue(int a, int b) {
      object c = this.resultSet.GetValue(a, b);
      return this.FilterValue(c);
    }
    public int GetColumnCount() {
      return this.resultSet.GetColumnCount();
    }
    public int GetRowsAffected() {
      return this.resultSet.GetRowsAffected();
    }
    public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher a) {
      this.resultSet.AddNextPageWatcher(a);
    }
    #endregion
    /// <summary>
    /// Filters the Double.NaN and Double.Infinity values.
    /// </summary>
    /// <param name="a">
    /// the value to filter
    /// </param>
    /// <returns>
    /// the value, or null if the value is Double.NaN or Double.Infinity
    /// </returns>
    private object FilterValue(object a) {
      // Float values are checked as well as doubles; other value types are returned as they are.
      if (a is double) {
        double b = (double)a;
        if (double.IsInfinity(b) || double.IsNaN(b)) {
          return null;
        }
      } else if (a is float) {
        float c = (float)a;
        if (float.IsInfinity(c) || float.IsNaN(c)) {
          return null;
        }
      }
      return a;
    }
  }
}
