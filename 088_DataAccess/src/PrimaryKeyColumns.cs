/*
 * Builds a table's key-column list from the column metadata returned by the executor, keeping each
 * column whose GetIsKey is true, in metadata order.
 */
namespace DataAccess
{
using EvdeFen.Sql;

internal class PrimaryKeyColumns : IColumnCollector
{
    /// <summary>
    /// Resolve table key columns by using metadata.
    /// </summary>
    /// <param name="metadata"> </param>
    public virtual SqlCollection<SqlColumn> CollectColumns(IDataMetadata metadata, QueryExecutor executor)
    {
        SqlCollection<SqlColumn> keyColumns = new SqlCollection<SqlColumn>();
        foreach (ColumnInfo column in executor.GetColumnMetadata(metadata))
        {
            string name = column.GetColumnName();
            if (column.GetIsKey())
            {
                // The metadata column name is passed as both constructor arguments; when no column
                // is a key the result is empty.
                keyColumns.Add((SqlColumn)(new SqlGeneralColumn(name, name)));
            }
        }
        return keyColumns;
    }
}
}
