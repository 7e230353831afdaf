// Short names that the knot's files call on classes which declare the member under a readable name,
// each settled by its arguments and what it gives: BulkRowsManager.S(name), the data access of a
// temporary table (GetDataAccessByName), and S(), the columns of LastResultInfo (GetResultColumns);
// ContentInspector.f, whether the inspected file exists (the runtime-settings file, whose absence fails
// the open).
namespace ODataProvider {
    internal static class ShortNameExtensions {
        public static EvdeFen.Sql.IDataAccess S(this BulkRowsManager manager, string name) { return manager.GetDataAccessByName(name); }

        public static ItemList2<EvdeFen.Sql.ColumnInfo> S(this BulkRowsManager manager) { return manager.GetResultColumns(); }

        public static bool f(this ContentInspector inspector) { return inspector.Exists(); }
    }
}
