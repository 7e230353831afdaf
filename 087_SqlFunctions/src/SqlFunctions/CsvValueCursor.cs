/*
 * Walks the values parsed from one column of the current source row, as a cursor for
 * CrossApplyResultSet. The text is parsed as CSV with the delimiter from
 * CrossApplyHelper.GetRootPath, or a comma when StringUtil2.ge holds for it, lazily on the first
 * move after a reset.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class CsvValueCursor : ISqlRenderer {
    private IResultSet resultSet;

    private int columnIndex;

    private SqlCrossApply crossApply;

    private TypedList<string> values;

    private int position;

    public CsvValueCursor(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply) {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      this.crossApply = crossApply;
      values = null;
    }

    /// <summary>
    /// Position starts at 0 from construction, so this must run before the first IsQuoted or the
    /// first value is skipped.
    /// </summary>
    public void SetIndented(bool reset) {
      if (reset) {
        values = null;
      }
      position = -1;
    }

    public bool IsNullable() {
      if (values == null) {
        LoadValues();
      }
      position--;
      return position >= 0;
    }

    public bool IsQuoted() {
      if (values == null) {
        LoadValues();
      }
      // With values a and b, calls move position to 0, 1, 2 and return true, true, false.
      position++;
      return position < values.GetCount();
    }

    public string Format(string columnName) {
      if (values != null && position >= 0 && position < values.GetCount()) {
        return values.ItemAt(position);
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
      if (StringUtil2.ge(delimiter)) {
        return ",";
      }
      return delimiter;
    }

    private void LoadValues() {
      string text = (string)resultSet.GetValue(columnIndex);
      if (!StringUtil2.ge(text)) {
        string delimiter = GetDelimiter();
        ValueCollector collector = new ValueCollector();
        CsvParser parser = new CsvParser(collector, delimiter, true);
        parser.m(text);
        parser.gB();
        values = collector.GetValues();
      } else {
        values = new TypedList<string>();
      }
    }

    private sealed class ValueCollector : IStatementSink {
      /// <summary>
      /// After Finish further values are ignored, so only the first parsed record is kept.
      /// </summary>
      private bool finished;

      private TypedList<string> values = new TypedList<string>();

      public TypedList<string> GetValues() {
        return values;
      }

      public void Execute(string value) {
        if (!finished) {
          values.Add(value);
        }
      }

      public void Finish() {
        finished = true;
      }
    }
  }
}
