namespace ODataProvider
{
    // The engine's IDataConnection gives the connection property names as its ItemList; the
    // driver's connections keep them in an ItemList2 and hand the engine a copy.
    partial class ODataConnection2
    {
        SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames()
        {
            return PropertyNames.Copy(ListConnectionPropertyNames());
        }
    }

    internal partial class DataConnectionDecorator
    {
        SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames()
        {
            return PropertyNames.Copy(ListConnectionPropertyNames());
        }
    }

    internal static class PropertyNames
    {
        internal static SqlFunctions.ItemList<string> Copy(ItemList2<string> names)
        {
            SqlFunctions.ItemList<string> copy = new SqlFunctions.ItemList<string>(names.Count);
            foreach (string name in names)
                copy.Add(name);
            return copy;
        }
    }
}

namespace ODataProvider
{
    internal sealed partial class CatalogQuerySource
    {
        private sealed partial class ConnectionWrapper
        {
            SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames()
            {
                return PropertyNames.Copy(ListConnectionPropertyNames());
            }
        }
    }

    internal partial class ConnectionWrapper
    {
        SqlFunctions.ItemList<string> EvdeFen.Sql.IDataConnection.ListConnectionPropertyNames()
        {
            return PropertyNames.Copy(ListConnectionPropertyNames());
        }
    }
}
