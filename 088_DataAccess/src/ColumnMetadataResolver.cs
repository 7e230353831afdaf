using System;

namespace DataAccess
{
  /// <summary>
  /// Resolves column information from a set of column definitions.
  /// </summary>
  internal sealed class ColumnMetadataResolver : ColumnResolver
  {
    /// <summary>
    /// Contains the column definitions.
    /// </summary>
    private ColumnDefinition2[] columns;

    /// <summary>
    /// Initializes a new instance of the ColumnMetadataResolver class.
    /// </summary>
    internal ColumnMetadataResolver(ColumnDefinition2[] columns)
    {
      this.columns = columns;
    }

    /// <summary>
    /// Gets the column information from the query.
    /// </summary>
    /// <param name="table">The associated table.</param>
    /// <param name="column">The column.</param>
    /// <returns>Column information.</returns>
    public override EvdeFen.Sql.ColumnInfo Resolve(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column)
    {
      // Columns are matched in array order, so when two definitions share a name the first one
      // wins.
      for (int i = 0; i < this.columns.Length; i++)
      {
        ColumnDefinition2 definition = this.columns[i];

        // The alias takes precedence over the column name when present, and the match goes through
        // StringUtil.Iq.
        if (StringUtil.Iq(column.HasAlias() ? column.GetAlias() : column.GetColumnName(), definition.Name))
        {
          // The sizing values are derived from the definition's scale only, and three of them are
          // read back by index.
          int[] versions = ColumnSizing.a(definition.Scale, "0", "0");

          return new EvdeFen.Sql.ColumnInfo(-1, "", "", "", "", definition.Name, definition.Name, definition.Scale, 0, versions[0], versions[1], versions[2], 
            false, false, false, true, true, false, false, null, null, null);
        }
      }

      // When no definition matches, this throws a plain Exception rather than returning null.
      throw new Exception("Could not find the \"" + column + "\".");
    }
  }
}
