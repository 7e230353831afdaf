// The engine's IDataAccess asks for the columns of a table without a column filter; NullDataAccess holds the later
// form with one and answers the first through it. It goes in with src/ODataProvider/EvdeFen.ADO.NET.OData.cs.
namespace ODataProvider
{
    internal sealed partial class NullDataAccess
    {
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return GetColumns(catalog, schema, table, null);
        }
    }
}
