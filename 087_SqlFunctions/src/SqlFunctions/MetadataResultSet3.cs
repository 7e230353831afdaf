/*
 * Wraps a result set and rewrites its column metadata from an optional column collection and an
 * optional list of column definitions, converting values where a definition changes a column's
 * type. GetMetadata builds the rewritten array once, caches it, and while doing so fills a
 * ConverterTable keyed by ordinal and new type, which both GetValue overloads consult. Navigation,
 * closing, counts and page watchers pass straight through. A positive limit in the options makes
 * large non-key string columns report an unbounded size.
 */
namespace SqlFunctions {
  /// <summary>
  /// Represents a result set that converts the columns.
  /// </summary>
  internal sealed class MetadataResultSet3 : EvdeFen.Sql.IResultSet {
    /// <summary>
    /// A manager for managing columns.
    /// </summary>
    private ColumnInfoCollection columnCollection;
    /// <summary>
    /// The column definitions to apply.
    /// </summary>
    private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions;
    /// <summary>
    /// The columns to return.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] columns;
    /// <summary>
    /// The result set.
    /// </summary>
    private EvdeFen.Sql.IResultSet resultSet;
    /// <summary>
    /// The column casters.
    /// </summary>
    private ConverterTable converters;
    /// <summary>
    /// Whether the key flag of all columns is cleared.
    /// </summary>
    private bool clearKeys;
    /// <summary>
    /// The options.
    /// </summary>
    private ParseOptions options;
    /// <summary>
    /// Initializes a new instance with the specified result set and columns.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    /// <param name="b">
    /// a manager for managing columns
    /// </param>
    /// <param name="c">
    /// the column definitions
    /// </param>
    /// <param name="d">
    /// the options
    /// </param>
    /// <param name="e">
    /// true to clear the key flag of all columns
    /// </param>
    public MetadataResultSet3(EvdeFen.Sql.IResultSet a, ColumnInfoCollection b, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> c, ParseOptions d, bool e) : base() {
      this.resultSet = a;
      this.columnCollection = b;
      this.columnDefinitions = c;
      this.columns = null;
      this.options = d;
      this.clearKeys = e;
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
      if (this.columns == null) {
        // With neither source of overrides, the source metadata is used as is and no converters
        // are made.
        if (this.columnCollection != null || this.columnDefinitions != null) {
          ItemList<EvdeFen.Sql.ColumnInfo> a = new ItemList<EvdeFen.Sql.ColumnInfo>();
          foreach (EvdeFen.Sql.ColumnInfo d in this.resultSet.GetMetadata()) {
            EvdeFen.Sql.SqlColumnDefinition e = this.FindColumnDefinition(d.GetColumnName());
            EvdeFen.Sql.ColumnInfo f = null;
            if (this.columnCollection != null) {
              // f stays null when there is no collection or its m check fails for the column name.
              f = this.columnCollection.m(d.GetColumnName()) ? this.columnCollection.X(d.GetColumnName()) : null;
            }
            // A column is rebuilt when a definition names it, when the collection's key flag
            // differs from the source, or when keys are cleared; otherwise the source entry is
            // reused.
            if (e != null || (f != null && d.GetIsKey() != f.GetIsKey() || this.clearKeys)) {
              // The definition's key flag wins, then the collection's, then the source's;
              // clearKeys then forces false.
              bool g = d.GetIsKey();
              if (e != null) {
                g = e.IsKey;
              } else if (f != null) {
                g = f.GetIsKey();
              }
              if (this.clearKeys) {
                g = false;
              }
              int i = d.GetDataType();
              // A converter is stored only when the definition's type code differs from the
              // source; e.g. a type 1 column defined as code 16 stores, at (ordinal, 16), the
              // BinaryToHexConverter that ConverterFactory returns for 1 to 16, while any other
              // pair stores Identity.
              if (e != null && !StringUtil2.ge(e.DataType) && (i != SqlMetadataHelpers.TypeNameToCode(e.DataType))) {
                i = SqlMetadataHelpers.TypeNameToCode(e.DataType);
                if (this.converters == null) {
                  // Created lazily and sized by the source column count, so converters stays null
                  // unless some column changes type.
                  this.converters = new ConverterTable(this.resultSet.GetMetadata().Length);
                }
                this.converters.Set(d.GetOrdinal(), i, ConverterFactory.ResolveConverter(d.GetDataType(), i));
              }
              int j = d.GetColumnSize();
              int k = d.GetPrecision();
              if (e != null && !StringUtil2.ge(e.ColumnSize)) {
                // Size and precision both take the definition's ColumnSize, read through
                // StringUtil2.z with 255 as its second argument.
                j = StringUtil2.z(e.ColumnSize, 255);
                k = StringUtil2.z(e.ColumnSize, 255);
              }
              int l = d.GetScale();
              if (e != null && !StringUtil2.ge(e.Scale)) {
                l = StringUtil2.z(e.Scale, 0);
              }
              a.Add(new EvdeFen.Sql.MetaInfo(d.GetOrdinal(), d.GetCatalogName(), d.GetSchemaName(), d.GetTableName(), d.GetTableAlias(), d.GetColumnName(), d.GetColumnAlias(), i, d.GetBinaryDataType(), j, k, l, d.GetIsDbGenerated(), d.GetIsOwnedByDB(), d.GetIsHidden(), d.GetIsNullable(), d.GetIsReadonly(), g, d.GetIsAutoIncrement(), d.GetDescription(), d.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(d)));
            } else {
              a.Add(d);
            }
          }
          this.columns = a.n();
        } else {
          this.columns = this.resultSet.GetMetadata();
        }
        if (this.options.limit > 0) {
          ItemList<EvdeFen.Sql.ColumnInfo> m = new ItemList<EvdeFen.Sql.ColumnInfo>();
          foreach (EvdeFen.Sql.ColumnInfo n in this.columns) {
            // Example: with limit 4000, a non-key type 16 column of size 8000 reports size
            // int.MaxValue, while a key column, or one of size 4000, keeps its size.
            if (n.GetDataType() == 16 && !n.GetIsKey() && n.GetColumnSize() > this.options.limit) {
              m.Add(new EvdeFen.Sql.MetaInfo(n.GetOrdinal(), n.GetCatalogName(), n.GetSchemaName(), n.GetTableName(), n.GetTableAlias(), n.GetColumnName(), n.GetColumnAlias(), n.GetDataType(), n.GetBinaryDataType(), int.MaxValue, n.GetPrecision(), n.GetScale(), n.GetIsDbGenerated(), n.GetIsOwnedByDB(), n.GetIsHidden(), n.GetIsNullable(), n.GetIsReadonly(), n.GetIsKey(), n.GetIsAutoIncrement(), n.GetDescription(), n.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(n)));
            } else {
              m.Add(n);
            }
          }
          this.columns = m.n();
        }
      }
      return this.columns;
    }
    public object GetValue(int a) {
      // Converters exist only after GetMetadata has run, so a value read before any metadata call
      // comes from the source untyped.
      if (this.converters != null) {
        EvdeFen.Sql.ColumnInfo[] b = this.GetMetadata();
        // The slot is picked by the reported type; an empty slot means the column kept its type,
        // and Identity means a typed read from the source.
        ValueConverter2 c = this.converters.Get(a, b[a].GetDataType());
        if (c != null) {
          if (ConverterFactory.Identity.Equals((object)c)) {
            return this.resultSet.GetValue(a, b[a].GetDataType());
          }
          // Other converters get the untyped source value, such as a byte array that
          // BinaryToHexConverter turns into a 0x string.
          return c.ConvertValue(this.resultSet.GetValue(a), this.options);
        }
      }
      return this.resultSet.GetValue(a);
    }
    public object GetValue(int a, int b) {
      if (this.converters != null) {
        ValueConverter2 c = this.converters.Get(a, b);
        // Here the caller's type b picks the slot; Identity or an empty slot both fall through to
        // the typed source read.
        if (c != null && !ConverterFactory.Identity.Equals((object)c)) {
          return c.ConvertValue(this.resultSet.GetValue(a), this.options);
        }
      }
      return this.resultSet.GetValue(a, b);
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
    /// Gets the column definition with the specified column name.
    /// </summary>
    /// <param name="a">
    /// the column name
    /// </param>
    /// <returns>
    /// the column definition
    /// </returns>
    private EvdeFen.Sql.SqlColumnDefinition FindColumnDefinition(string a) {
      if (this.columnDefinitions != null) {
        foreach (EvdeFen.Sql.SqlColumnDefinition c in this.columnDefinitions) {
          // The first definition whose name matches through StringUtil2.ch is returned; with no
          // definitions or no match the result is null.
          if (StringUtil2.ch(a, c.ColumnName)) {
            return c;
          }
        }
      }
      return null;
    }
  }
}
