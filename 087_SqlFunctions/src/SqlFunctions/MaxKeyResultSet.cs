namespace SqlFunctions {
  /// <summary>
  /// Represents a result set for data sync.
  /// </summary>
  internal sealed class MaxKeyResultSet : EvdeFen.Sql.IResultSet {
    /// <summary>
    /// The options.
    /// </summary>
    private ParseOptions options;
    private EvdeFen.Sql.IResultSet resultSet;
    /// <summary>
    /// The columns to return.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] columns;
    /// <summary>
    /// Whether to remove the position column.
    /// </summary>
    private bool removePositionColumn;
    /// <summary>
    /// The column ordinal of the position column.
    /// </summary>
    private int positionOrdinal = -1;
    /// <summary>
    /// The maximum position.
    /// </summary>
    private object maxPosition;
    /// <summary>
    /// The columns to watch duplicate.
    /// </summary>
    private string[] duplicateColumns;
    /// <summary>
    /// The column ordinal to watch duplicate.
    /// </summary>
    private int[] duplicateOrdinals;
    /// <summary>
    /// The duplicate checker.
    /// </summary>
    private TextBuilder keyBuilder;
    /// <summary>
    /// The column data type of the position column.
    /// </summary>
    private int positionType = 6;
    /// <summary>
    /// Whether to check for duplicates.
    /// </summary>
    private bool checkDuplicates;

    /// <summary>
    /// Initializes a new instance with the specified arguments.
    /// </summary>
    /// <param name="a">
    /// the result set
    /// </param>
    /// <param name="b">
    /// the options
    /// </param>
    /// <param name="c">
    /// true to remove the position column if exists
    /// </param>
    public MaxKeyResultSet(EvdeFen.Sql.IResultSet a, ParseOptions b, bool c) : base() {
      this.resultSet = a;
      this.options = b;
      this.removePositionColumn = c;
      // Duplicate keys are tracked only in compact mode, when the position column is kept and
      // aliases are given.
      if (this.options.compact && !this.removePositionColumn && b.aliases != null && b.aliases.Length != 0) {
        this.duplicateColumns = b.aliases;
        this.duplicateOrdinals = new int[this.duplicateColumns.Length];
        this.keyBuilder = new TextBuilder();
        this.InitDuplicateOrdinals();
        this.checkDuplicates = true;
      }
      // The position ordinal must be set before the type is read, because the type comes from that
      // column.
      this.InitPositionOrdinal();
      this.InitPositionType();
    }
    /// <summary>
    /// Gets the maximum position.
    /// </summary>
    /// <returns>
    /// the position
    /// </returns>
    public object GetMaxValue() {
      return this.maxPosition;
    }
    /// <summary>
    /// Gets the duplicate checker string.
    /// </summary>
    /// <returns>
    /// the string
    /// </returns>
    public string GetKeyString() {
      if (this.keyBuilder == null) {
        return null;
      }
      return this.keyBuilder.ToString();
    }
    /// <summary>
    /// Initializes the data type of the position column.
    /// </summary>
    private void InitPositionType() {
      // Compact mode compares positions as strings, whatever the column's own type.
      if (this.options.compact) {
        this.positionType = 16;
        return;
      }
      if (this.positionOrdinal > -1) {
        this.positionType = this.resultSet.GetMetadata()[this.positionOrdinal].GetDataType();
      }
    }
    /// <summary>
    /// Initializes the column ordinal of the position column.
    /// </summary>
    private void InitPositionOrdinal() {
      EvdeFen.Sql.ColumnInfo[] a = this.resultSet.GetMetadata();
      for (int b = 0; b < a.Length; b++) {
        // The alias is checked before the name, so an alias that matches the suffix wins.
        if (a[b].GetColumnAlias() != null && StringUtil2.ch(this.options.suffix, a[b].GetColumnAlias())) {
          this.positionOrdinal = b;
          return;
        }
        if (StringUtil2.ch(this.options.suffix, a[b].GetColumnName())) {
          this.positionOrdinal = b;
          return;
        }
      }
    }
    /// <summary>
    /// Updates the latest position.
    /// </summary>
    /// <param name="a">
    /// the position
    /// </param>
    private void UpdateMaxPosition(object a) {
      if (a == null) {
        return;
      }
      if (this.maxPosition == null) {
        this.maxPosition = a;
        return;
      }
      // Values must already be of the CLR type that matches positionType, or the casts throw.
      if (this.positionType == 6 || this.positionType == 5) {
        if (((DateValue)a).CompareTo((DateValue)this.maxPosition) > 0) {
          this.maxPosition = a;
          return;
        }
      } else if (this.positionType == 12) {
        if ((long)a > (long)this.maxPosition) {
          this.maxPosition = a;
          return;
        }
      } else if (this.positionType == 11) {
        if ((int)a > (int)this.maxPosition) {
          this.maxPosition = a;
          return;
        }
      } else if (this.positionType == 16) {
        string b = (string)a;
        string c = (string)this.maxPosition;
        // Hexadecimal positions are compared only when their lengths are equal, so that string
        // order matches number order.
        if (b.StartsWith("0x") && c.StartsWith("0x")) {
          if (b.Length == c.Length && b.CompareTo(c) > 0) {
            this.maxPosition = a;
            return;
          }
        } else if (b.StartsWith("mysql_cdc") && c.StartsWith("mysql_cdc")) {
          string[] d = BinlogResultSet.SplitKey(c);
          string[] e = BinlogResultSet.SplitKey(b);
          int f = e[1].CompareTo(d[1]);
          if (f == 0) {
            int k = StringUtil2.z(d[2], 0);
            if (StringUtil2.z(e[2], 0) > k) {
              this.maxPosition = a;
              return;
            }
          } else if (f > 0) {
            this.maxPosition = a;
            return;
          }
        } else if (StringUtil2.Qk(b) && StringUtil2.Qk(c) && StringUtil2.cG(b, long.MinValue) > StringUtil2.cG(c, long.MinValue)) {
          this.maxPosition = a;
        }
      }
    }
    /// <summary>
    /// Initializes the column ordinal to watch duplicate.
    /// </summary>
    private void InitDuplicateOrdinals() {
      EvdeFen.Sql.ColumnInfo[] a = this.resultSet.GetMetadata();
      // A name with no match keeps ordinal 0, so it reads the first column.
      for (int b = 0; b < this.duplicateColumns.Length; b++) {
        for (int c = 0; c < a.Length; c++) {
          if (StringUtil2.ch(this.duplicateColumns[b], a[c].GetColumnName())) {
            this.duplicateOrdinals[b] = c;
            break;
          }
        }
      }
    }
    #region "Methods of CData.Sql.IResultSet"
    public bool Previous() {
      return this.resultSet.Previous();
    }
    public bool Next() {
      bool a = this.resultSet.Next();
      if (this.positionOrdinal > -1 && a) {
        object b = this.resultSet.GetValue(this.positionOrdinal, this.positionType);
        this.UpdateMaxPosition(b);
      }
      if (this.checkDuplicates && a) {
        // The builder is cleared on each row, so it holds only the current row's key, with parts
        // joined by ",,".
        this.keyBuilder.n(0);
        for (int c = 0; c < this.duplicateOrdinals.Length; c++) {
          this.keyBuilder.oS((string)this.resultSet.GetValue(this.duplicateOrdinals[c], 16));
          if (c < this.duplicateOrdinals.Length - 1) {
            this.keyBuilder.oS(",,");
          }
        }
      }
      return a;
    }
    public bool Absolute(int a) {
      return this.resultSet.Absolute(a);
    }
    public void Close() {
      this.resultSet.Close();
    }
    public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
      if (this.columns == null) {
        if (this.removePositionColumn) {
          EvdeFen.Sql.ColumnInfo[] a = this.resultSet.GetMetadata();
          // The column skipped is the one InitPositionOrdinal found, by alias or by name; with
          // none found, the copy runs past the end of b.
          EvdeFen.Sql.ColumnInfo[] b = new EvdeFen.Sql.ColumnInfo[a.Length - 1];
          int c = 0;
          int d = 0;
          for (; c < a.Length; c++) {
            if (c != this.positionOrdinal) {
              b[d++] = a[c];
            }
          }
          this.columns = b;
        } else {
          this.columns = this.resultSet.GetMetadata();
        }
      }
      return this.columns;
    }
    public object GetValue(int a) {
      // Indexes at or after the removed column move up by one to skip it in the source.
      if (this.removePositionColumn && a >= this.positionOrdinal) {
        a++;
      }
      return this.resultSet.GetValue(a);
    }
    public object GetValue(int a, int b) {
      if (this.removePositionColumn && a >= this.positionOrdinal) {
        a++;
      }
      return this.resultSet.GetValue(a, b);
    }
    public int GetColumnCount() {
      return this.GetMetadata().Length;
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
