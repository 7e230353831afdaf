namespace SqlFunctions {
  /// <summary>
  /// Normalizes and filters the names of the transformed columns.
  /// </summary>
  internal sealed class CacheColumnTransformer : ITransformListener {
    /// <summary>
    /// The length passed to the column name normalizer.
    /// </summary>
    private int cacheLevel;
    /// <summary>
    /// The flag passed to the column name normalizer.
    /// </summary>
    private bool forceCache;
    /// <summary>
    /// The pattern of the characters to keep.
    /// </summary>
    private string pattern;
    /// <summary>
    /// Both normalizing and filtering start off, so OnTransform hands back the original columns
    /// until a setter enables one of them.
    /// </summary>
    public CacheColumnTransformer() : base() {
      this.cacheLevel = 0;
      this.forceCache = false;
      this.pattern = null;
    }
    /// <summary>
    /// Sets the length passed to the column name normalizer.
    /// </summary>
    /// <param name="a">
    /// the length
    /// </param>
    public void SetCacheLevel(int a) {
      this.cacheLevel = a;
    }
    /// <summary>
    /// Sets the flag passed to the column name normalizer.
    /// </summary>
    /// <param name="a">
    /// the flag
    /// </param>
    public void SetForceCache(bool a) {
      this.forceCache = a;
    }
    /// <summary>
    /// Sets the pattern of the characters to keep.
    /// </summary>
    /// <param name="a">
    /// the pattern
    /// </param>
    public void SetPattern(string a) {
      this.pattern = a;
    }
    /// <summary>
    /// Notifies the listener that the columns are transformed.
    /// </summary>
    /// <param name="a">
    /// the arguments of the transform event
    /// </param>
    public void OnTransform(EvdeFen.Sql.TransformEventArgs a) {
      // Normalizing runs when a positive level is set or when it is forced; filtering runs when a
      // pattern is set.
      bool c = this.cacheLevel > 0 || this.forceCache;
      bool d = !StringUtil2.ge(this.pattern);
      if (c || d) {
        // A new array is built, so a.Columns itself is never changed.
        int e = a.Columns.Length;
        a.TransformedColumns = new EvdeFen.Sql.ColumnInfo[e];
        ColumnNameFilter f = null;
        // The map and the table are made once and shared across all columns, so every name is
        // normalized against the names already produced for this result.
        TypedHashtable<string, string> g = null;
        EvdeFen.Sql.SqlTable i = null;
        for (int j = 0; j < e; j++) {
          EvdeFen.Sql.ColumnInfo k = a.Columns[j];
          // The alias is used when there is one, so a renamed column is transformed under its
          // alias.
          string l = k.GetColumnAlias() == null ? k.GetColumnName() : k.GetColumnAlias();
          if (c) {
            if (g == null) {
              g = new TypedHashtable<string, string>();
            }
            if (i == null) {
              i = new EvdeFen.Sql.SqlTable("");
            }
            l = ColumnNameNormalizer.Normalize(g, i, l, this.cacheLevel, this.forceCache);
            // The key records the normalized name under the table's full name, so later columns
            // see it when the normalizer is called.
            g.Put(i.GetFullName() + "[" + StringUtil2.gx(l) + "]", l);
          }
          // Filtering runs after normalizing, so it works on the normalized name.
          if (d) {
            if (f == null) {
              f = new ColumnNameFilter(this.pattern);
            }
            l = f.Filter(l);
          }
          // Ordinal, table and original column name are kept; only the alias is replaced with the
          // transformed name.
          a.TransformedColumns[j] = EvdeFen.Sql.MetaInfo.CreateFrom(k.GetOrdinal(), k.GetTableName(), k.GetTableAlias(), k.GetColumnName(), l, k);
        }
      } else {
        // With nothing to do, the same array object is passed on unchanged.
        a.TransformedColumns = a.Columns;
      }
    }
  }
}
