using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// The engine's IDataAccess also asks for the columns without a column name: every column of the
  /// table, through the four-argument call (and so through the dispatcher when one is set).
  /// </summary>
  internal abstract partial class ClusterDataAccessBase
  {
    public ColumnInfo[] GetColumns(string catalog, string schema, string table)
    {
      return this.GetColumns(catalog, schema, table, null);
    }
  }
}
