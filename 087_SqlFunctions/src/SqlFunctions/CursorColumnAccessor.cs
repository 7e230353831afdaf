/*
 * Supplies an output column whose value is text from a cursor. HasValue is false, so
 * CrossApplyResultSet converts what ReadName gets from renderer.Format for the definition's column
 * name; GetColumn maps the definition's type name to a code and fills three size slots from
 * DataTypeSizing.i.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class CursorColumnAccessor : IValueFormatter {
    private ISqlRenderer renderer;

    private SqlColumnDefinition definition;

    private string name;

    private int ordinal;

    public CursorColumnAccessor(int ordinal, ISqlRenderer renderer, SqlColumnDefinition definition, string name) {
      this.ordinal = ordinal;
      this.renderer = renderer;
      this.definition = definition;
      this.name = name;
    }

    public bool HasValue() {
      return false;
    }

    public object ReadValue(IResultSet resultSet, int dataType) {
      return null;
    }

    public string ReadName(IResultSet resultSet) {
      return renderer.Format(definition.ColumnName);
    }

    public ColumnInfo GetColumn() {
      int[] sizes = DataTypeSizing.i(SqlMetadataHelpers.TypeNameToCode(definition.GetDataTypeAsMIRORELType()), definition.ColumnSize, null);
      return new MetaInfo(ordinal, "", "", "", "", definition.ColumnName, definition.ColumnName, SqlMetadataHelpers.TypeNameToCode(definition.GetDataTypeAsMIRORELType()), 0, sizes[0], sizes[1], sizes[2], false, false, false, true, true, false, false, null, null, null);
    }
  }
}
