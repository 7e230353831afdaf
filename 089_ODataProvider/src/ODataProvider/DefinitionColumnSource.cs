/*
 * Column reader for a column declared by a cross apply: MoveNextColumn is false, so
 * CrossApplyResultSet asks ReadColumnName, which hands the definition's column name to the source
 * to look up in its current item.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Handles the extraction of column information.
  /// </summary>
  internal sealed class DefinitionColumnSource : IColumnReader
  {
    private ISqlColumnBuilder source;

    private SqlColumnDefinition definition;

    private string name;

    private int ordinal;

    public DefinitionColumnSource(
      int ordinal, ISqlColumnBuilder source, SqlColumnDefinition definition,
      string name)
    {
      this.ordinal = ordinal;
      this.source = source;
      this.definition = definition;
      this.name = name;
    }

    public bool MoveNextColumn()
    {
      return false;
    }

    public object ReadColumnValue(
      IResultSet resultSet, int dataType)
    {
      return null;
    }

    public string ReadColumnName(IResultSet resultSet)
    {
      return source.ResolveColumnName(definition.ColumnName);
    }

    public ColumnInfo GetCurrentColumn()
    {
      // Both the type code and the three precision values from TypeNameResolver.A come from the
      // definition's type mapped through EdmTypeMapper.m, plus its column size.
      int[] precision = TypeNameResolver.A(
        EdmTypeMapper.m(definition.GetDataTypeAsMIRORELType()),
        definition.ColumnSize, null);
      return new MetaInfo(
        ordinal, "", "", "", "",
        definition.ColumnName,
        definition.ColumnName,
        EdmTypeMapper.m(definition.GetDataTypeAsMIRORELType()),
        0, precision[0], precision[1],
        precision[2], false, false, false, true,
        true, false, false, null,
        null, null);
    }
  }
}
