namespace ODataProvider
{
    // The engine's IDataAccess asks for the columns of a table without a column filter; the
    // driver's data accesses hold the later form with one, and answer the first through it.
    internal partial class InMemoryDataAccess
    {
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return GetColumns(catalog, schema, table, null);
        }
    }
}

namespace ODataProvider
{
    internal partial class CsvDataAccess
    {
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return GetColumns(catalog, schema, table, null);
        }
    }

    internal sealed partial class RetryingDataAccess
    {
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return GetColumns(catalog, schema, table, null);
        }
    }
}
