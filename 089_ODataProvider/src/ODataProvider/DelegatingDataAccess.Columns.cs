// The engine's IDataAccess asks for the columns of a table without a column filter; DelegatingDataAccess holds the later
// form with one and answers the first through it (with src/ODataProvider/DelegatingDataAccess.cs).
namespace ODataProvider
{
    internal sealed partial class DelegatingDataAccess
    {
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return GetColumns(catalog, schema, table, null);
        }
    }
}
