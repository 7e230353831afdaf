// SqlUtilities.IsDummyTable, the placeholder table of a query that reads no table (087's DummyResultSet.IsDummyName: a name
// ending in "#DUMMY"); case is ignored, since 089 writes the name both as "#DUMMY" (DummyTableInjector) and as "#dummy"
// (EvdeFen.ADO.NET.OData.cs's pushed queries).
namespace ODataProvider {
    internal static partial class SqlUtilities {
        public static bool IsDummyTable(string name) { return name != null && name.EndsWith("#DUMMY", System.StringComparison.OrdinalIgnoreCase); }
    }
}
