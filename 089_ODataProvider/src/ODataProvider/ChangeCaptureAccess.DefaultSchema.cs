// ChangeCaptureAccess.t(), the connection's default schema (SqlTableHelper2.RenameTable keeps a new name's schema only when it
// differs from it), like 087's GetDefaultSchema at the same place (TableOperations.RenameTable): the schema of the catalog
// and schema that GetKeywords reads (087's GetSysConnectionInfo), read once.
namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        private string[] catalogAndSchema;

        public string t() {
            if (catalogAndSchema == null) {
                catalogAndSchema = GetKeywords();
            }
            return catalogAndSchema[1];
        }
    }
}
