/*
 * Column reader that reads each value straight from the inner result set at the wrapped
 * ColumnInfo's ordinal, since MoveNextColumn always returns true; it never supplies a name.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Extractor used in formula columns and constant string columns.
  /// </summary>
  internal sealed class ColumnInfoSource : IColumnReader
  {
    private ColumnInfo columnInfo;

    private int ordinal;

    public ColumnInfoSource(
      ColumnInfo columnInfo, int ordinal)
    {
      this.columnInfo = columnInfo;
      this.ordinal = ordinal;
    }

    public bool MoveNextColumn()
    {
      return true;
    }

    public object ReadColumnValue(
      IResultSet resultSet, int dataType)
    {
      return resultSet.GetValue(columnInfo.GetOrdinal(),
        dataType);
    }

    public string ReadColumnName(IResultSet resultSet)
    {
      return null;
    }

    public ColumnInfo GetCurrentColumn()
    {
      // Reports the wrapped column's description under this reader's own output ordinal.
      return new ColumnInfo(this.ordinal, columnInfo);
    }
  }
}
