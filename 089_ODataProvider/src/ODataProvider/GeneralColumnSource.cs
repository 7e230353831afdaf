/*
 * Column reader whose ReadColumnValue always returns null while MoveNextColumn reports true, so
 * CrossApplyResultSet reads null for its column; its metadata holds the SqlColumn's name and
 * alias, ordinal -1 and fixed type 16.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// A column extractor for use in a JSON-sourced related source.
  /// </summary>
  internal sealed class GeneralColumnSource : IColumnReader
  {
    private SqlColumn column;

    public GeneralColumnSource(SqlColumn column)
    {
      this.column = column;
    }

    public bool MoveNextColumn()
    {
      return true;
    }

    public object ReadColumnValue(
      IResultSet resultSet, int dataType)
    {
      return null;
    }

    public string ReadColumnName(IResultSet resultSet)
    {
      return null;
    }

    public ColumnInfo GetCurrentColumn()
    {
      return new
        MetaInfo(
        -1, "", "", "", "",
        column.GetColumnName(),
        column.GetAlias(),
        16, 0, 2000, 0, 0, false, false, false,
        true, true, false,
        false, null, null, null);
    }
  }
}
