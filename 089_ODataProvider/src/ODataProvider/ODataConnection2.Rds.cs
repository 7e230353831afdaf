// The names under which RdsConnection calls members that ODataConnection2 holds under
// readable names of the same signature, each mapped as 087's SchemaConnection calls its ProviderConnection2 at the same
// place (ProviderConnection2.names.cs: Cu, lB, Cf, Ct, H, w; vD, its Offline setting).
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class ODataConnection2 {
        public bool HasOption(DbOptions option) { return HasDbOption(option); }

        public bool IsSchemaDisabled() { return IsOffline(); }

        public string GetLocation() { return GetLocationPath(); }

        public string[] GetListOption(DbOptions option) { return GetStringArrayOption(option); }

        public PrecisionCalculator GetPrecisionCalculator() { return GetStateManager(); }

        public TableInfoList FindTables(string catalog, string schema, string table) { return GetAllTableInfos(catalog, schema, table, false); }

        public TableInfo[] GetTablesWithFlags(string catalog, string schema, string table, ColumnFlags flags) { return GetTableInfoListByType(catalog, schema, table, flags); }

        public TableInfo[] GetViewsWithFlags(string catalog, string schema, string table, ColumnFlags flags) { return GetViewInfos(catalog, schema, table, flags); }
    }
}
