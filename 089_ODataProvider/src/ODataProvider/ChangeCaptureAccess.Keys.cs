// ChangeCaptureAccess's primary key list of a table, like 087's RealDbDataAccessBase.GetPrimaryKeyNames, which its column
// reader marks the key columns by (none in the base; the subclasses name the hook GetPrimaryKeyColumns or
// GetPrimaryKeysInternal2, one leading to the other); and the source named in the errors of the cache table operations,
// named GetDialectName or GetErrorSource, by default the provider name, which 087 names at the same throws.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        internal virtual ItemList2<string> GetPrimaryKeyColumns(string catalog, string schema, string table) { return GetPrimaryKeysInternal2(catalog, schema, table); }

        internal virtual ItemList2<string> GetPrimaryKeysInternal2(string catalog, string schema, string table) { return new ItemList2<string>(); }

        public virtual string GetDialectName() { return GetErrorSource(); }

        public virtual string GetErrorSource() { return GetProviderName(); }
    }
}
