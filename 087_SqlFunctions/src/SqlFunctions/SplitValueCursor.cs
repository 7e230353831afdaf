/*
 * Walks the parts of one column of the current source row, as a cursor for CrossApplyResultSet.
 * The column text and a delimiter, from CrossApplyHelper.GetRootPath or a comma when ge holds for
 * it, go to StringUtil2.SG on the first IsQuoted after a reset. The list starts at -1, so the
 * first IsQuoted gives the first part without a prior reset.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class SplitValueCursor : ISqlRenderer {
    private IResultSet resultSet;

    private int columnIndex;

    private SqlCrossApply crossApply;

    private bool loaded;

    private SplitValueList values;

    public SplitValueCursor(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply) {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      this.crossApply = crossApply;
    }

    /// <summary>
    /// true marks the values stale so the next IsQuoted rereads the row; either way the current
    /// list is rewound.
    /// </summary>
    public void SetIndented(bool reset) {
      if (reset) {
        loaded = false;
      }
      if (!(values is null)) {
        values.Reset();
      }
    }

    public bool IsNullable() {
      if (values == null) {
        return false;
      }

      return values.MovePrevious();
    }

    public bool IsQuoted() {
      if (!loaded) {
        LoadValues();
      }
      if (values == null) {
        return false;
      }

      return values.MoveNext();
    }

    /// <summary>
    /// GetCurrent ignores columnName and returns null before the first part or after the last.
    /// </summary>
    public string Format(string columnName) {
      if (values != null) {
        return values.GetCurrent(columnName);
      }
      return null;
    }

    public SqlColumnDefinition RenderDefinition(SqlColumn column) {
      return crossApply.GetColumnDef(column);
    }

    public bool IsCrossApplyAllowed(SqlCrossApply other) {
      return crossApply == other;
    }

    private string GetDelimiter() {
      string delimiter = CrossApplyHelper.GetRootPath(crossApply);
      if (!StringUtil2.ge(delimiter)) {
        return delimiter;
      }
      return ",";
    }

    private void LoadValues() {
      loaded = true;
      string[] parts = StringUtil2.SG((string)resultSet.GetValue(columnIndex), GetDelimiter());
      values = new SplitValueList(parts);
    }

    private sealed class SplitValueList {
      private string[] items;

      private int position;

      public SplitValueList(string[] items) {
        // A null parts array becomes one null item, so the row still yields a single value, read
        // as null.
        this.items = ((items == null) ? new string[1] : items);
        position = -1;
      }

      public int Count() {
        return items.Length;
      }

      public bool MoveNext() {
        position++;
        return position < Count();
      }

      public bool MovePrevious() {
        position--;
        return position >= 0;
      }

      public void Reset() {
        position = -1;
      }

      public string GetCurrent(string columnName) {
        if (position < 0 || position >= Count()) {
          return null;
        }
        return items[position];
      }
    }
  }
}
