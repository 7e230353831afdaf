// The engine's IDataAccess asks for the columns of a table without a column filter; DelegatingDataAccess holds the later
// form with one and answers the first through it. It goes in with src/ODataProvider/DelegatingDataAccess.cs, which is out of the build and of the knot.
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
