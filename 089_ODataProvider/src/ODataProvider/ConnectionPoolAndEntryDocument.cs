// The callers of each member are named on it.
using System.Collections.Generic;
using System.Data.Common;

namespace ODataProvider {
    internal partial class NativeConnectionSession {
        /// <summary>The pool that handed the session out, none for a session of no pool (AdoConnection.Open hands it the
        /// connection string's builder through f().C; 087's twin AdoConnectionBase.Open calls the pooled connection's v()
        /// there, its GetPool, and gives the pool the builder with f, SetBuilder).</summary>
        public ConnectionPoolEntry f() { return ConnectionPoolManager.t().PoolOf(this); }
    }

    internal partial class ConnectionPoolManager {
        /// <summary>The pool a session came from (the owners it was recorded under by R), or none.</summary>
        public ConnectionPoolEntry PoolOf(NativeConnectionSession session) {
            ConnectionPoolEntry entry;
            lock (owners) {
                return owners.TryGetValue(session, out entry) ? entry : null;
            }
        }
    }

    internal partial class ConnectionPoolEntry {
        /// <summary>The connection string builder of the pool (087's ConnectionPool.SetBuilder at the same place).</summary>
        public void C(DbConnectionStringBuilder builder) { ConnectionStringBuilder = builder; }
    }

    internal partial class ODataEntryDocument {
        /// <summary>The namespaces the item declares, by prefix (set by SetOperation's nc, RequestContext.Items.cs).</summary>
        private readonly Dictionary<string, string> namespaces = new Dictionary<string, string>();

        /// <summary>The prefixes of the namespaces the item declares (AdoConnection.GetSchemaValues: a key "prefix:name" also
        /// gives its short name when its prefix is one of them; 087's twin reads AttributeItem's namespace prefixes there).</summary>
        public ObjectList v() { return new ObjectList(namespaces.Keys); }

        /// <summary>The values of the entry's positional row (ODataProvider.BulkRowsAndCache.cs's ReadBytes reads a column's value by its
        /// position there when the row has a column index, the row that ODataEntryReader(document, true) fills).</summary>
        public ObjectList N() { return Entry.pp(); }
    }
}
