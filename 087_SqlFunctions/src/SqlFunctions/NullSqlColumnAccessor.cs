/*
 * Supplies an output column that is null on every row: HasValue is true, so CrossApplyResultSet
 * calls ReadValue, which returns null. Metadata uses the column's name and alias, ordinal -1, type
 * code 16 and size 2000.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class NullSqlColumnAccessor : IValueFormatter {
    private SqlColumn column;

    public NullSqlColumnAccessor(SqlColumn column) {
      this.column = column;
    }

    public bool HasValue() {
      return true;
    }

    public object ReadValue(IResultSet resultSet, int dataType) {
      return null;
    }

    public string ReadName(IResultSet resultSet) {
      return null;
    }

    public ColumnInfo GetColumn() {
      return new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
    }
  }
}
