// EdmTypeMapper.wR, whether a schema file's name is one of the engine's system tables, which EntityProvider leaves
// out of the schemas it lists, like its readable twin, 087's SqlMetadataHelpers.IsSystemTable at the same place of
// MetadataCacheManager (IsSchemaFile): a name beginning with one of the table names (without case), or equal to one
// of the others (without case), as 087 tests each; beside wS, the name of a sys_* table itself (IsKnownSystemTable).
namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        private static readonly string[] SystemPrefixes = {
            "sys_catalogs", "sys_schemas", "sys_tables", "sys_tablecolumns", "sys_procedures", "sys_procedureparameters",
            "sys_keycolumns", "sys_querystats", "sys_syncstatus", "sys_call", "sys_sps", "sys_spparams", "sys_data",
            "sys_transaction", "sys_connect", "sys_tableTypes", "sys_resultset_close"
        };

        private static readonly string[] SystemNames = {
            "sys_primarykeys", "sys_foreignkeys", "sys_connection_props", "sys_connection_properties", "sys_sqlinfo",
            "sys_options", "sys_identity", "sys_indexes", "sys_schema_files", "sys_connection_hierarchy", "sys_disconnect",
            "sys_information", "sys_extensionColumns", "sys_installtriallicense", "sys_activatelicense"
        };

        public static bool wR(string fileName) {
            if (fileName == null || !fileName.StartsWith("sys_", System.StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            foreach (string prefix in SystemPrefixes) {
                if (fileName.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            foreach (string name in SystemNames) {
                if (string.Equals(fileName, name, System.StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }
    }
}
