/*
 * Passes a source column through: HasValue is true, so the value is read from the source at the
 * column's own ordinal with the requested type, while GetColumn places the column's metadata at
 * the output ordinal given in the constructor.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class OrdinalColumnAccessor : IValueFormatter {
    private ColumnInfo column;

    private int ordinal;

    public OrdinalColumnAccessor(ColumnInfo column, int ordinal) {
      this.column = column;
      this.ordinal = ordinal;
    }

    public bool HasValue() {
      return true;
    }

    public object ReadValue(IResultSet resultSet, int dataType) {
      return resultSet.GetValue(column.GetOrdinal(), dataType);
    }

    public string ReadName(IResultSet resultSet) {
      return null;
    }

    public ColumnInfo GetColumn() {
      return new ColumnInfo(ordinal, column);
    }
  }
}
