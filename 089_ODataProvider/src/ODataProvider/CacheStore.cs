// The catalog tree of MetadataCache2 (catalogs, their schemas, the tables of each table type, the
// procedures and functions of each schema); its readable twin is 087's
// CatalogManager, CatalogNode, SchemaNode and TableTypeNode (SchemaMetadataCache is MetadataCache2's
// twin): W files an entry (AddCatalog), m answers a listing or null when the cache cannot (CollectResults),
// t drops what a change makes stale (ApplyChange), Q tells whether the first load after a reset is older
// than the given seconds (IsExpired), P forgets that load (ResetLoadTick), v and A give the catalog
// entries (GetAllCatalogs, FindCatalog) and jaw is the catalog list's scope. MetadataCache2 names the
// catalog entry global::CacheEntry: its scope a, C(tables, types, scope) and N(procedures, scope) as
// RequestLoad and SetStateFor, C(functions, scope) the same for the functions, which 089 caches beside
// the procedures. A list is only answered once it is Full, 089's last scope (087's Complete); the
// tables of every type are answered without the catalog and schema checks once MetadataCacheOptions.jaz is Full.
using System;
using System.Collections;
using System.Collections.Specialized;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class CacheStore {
        public CacheScope jaw = CacheScope.None;
        private long loadTick = -1L;
        private readonly MetadataCacheOptions options;
        private OrderedDictionary catalogs = new OrderedDictionary();

        public CacheStore(MetadataCacheOptions options) {
            this.options = options;
        }

        internal static string Key(string name) { return MetadataCache2.ToUpperSafe(name); }

        /// <summary>A copy of the map without key: readers enumerating the old map keep it whole.</summary>
        internal static OrderedDictionary Without(OrderedDictionary map, string key) {
            OrderedDictionary copy = new OrderedDictionary();
            foreach (DictionaryEntry e in map) {
                if (!key.Equals(e.Key)) copy.Add(e.Key, e.Value);
            }
            return copy;
        }

        /// <summary>Adds or replaces an entry; a replaced one moves to the end.</summary>
        internal static void Put(OrderedDictionary map, string key, object value) {
            if (map.Contains(key)) map.Remove(key);
            map.Add(key, value);
        }

        /// <summary>Drops the entry of name (every entry when null; a name the map does not hold only when always):
        /// the scope becomes None when all go, else Partial.</summary>
        internal static void Drop(ref OrderedDictionary map, ref CacheScope scope, string name, bool always) {
            if (name != null && !always && !map.Contains(Key(name))) return;
            map = name == null ? new OrderedDictionary() : Without(map, Key(name));
            scope = name == null ? CacheScope.None : CacheScope.Partial;
        }

        internal static ItemList2<T> Values<T>(OrderedDictionary map) {
            ItemList2<T> list = new ItemList2<T>();
            lock (map) {
                foreach (DictionaryEntry e in map) list.Add((T)e.Value);
            }
            return list;
        }

        /// <summary>Drops what a change makes stale: a catalog (all of them when null), else what the catalog's schemas hold.</summary>
        public void t(CacheKind kind, string catalog, string schema, string name) {
            if (kind == CacheKind.Catalogs) Drop(ref catalogs, ref jaw, catalog, false);
            else if (catalog != null) {
                A(catalog).Dispatch(kind, schema, name);
            }
            else {
                foreach (global::CacheEntry c in v()) c.Dispatch(kind, schema, name);
            }
        }

        public void P() {
            loadTick = -1L;
        }

        public global::CacheEntry A(string catalog) {
            return (global::CacheEntry)catalogs[Key(catalog)];
        }

        public ItemList2<global::CacheEntry> v() {
            return Values<global::CacheEntry>(catalogs);
        }

        /// <summary>Files an entry, noting the time of the first load after a reset; a catalog entry replaces its catalog.</summary>
        public void W(CacheKind kind, string catalog, string schema, string name, object entry) {
            string key = Key(catalog);
            if (loadTick < 0L) loadTick = Clock.t();
            if (kind == CacheKind.Catalogs) {
                Put(catalogs, key, entry as global::CacheEntry ?? new global::CacheEntry(new CatalogInfo(catalog, null), options));
                return;
            }
            global::CacheEntry node = (global::CacheEntry)catalogs[key];
            if (node == null) {
                node = new global::CacheEntry(new CatalogInfo(catalog, null), options);
                catalogs.Add(key, node);
            }
            node.Route(kind, schema, name, entry);
        }

        /// <summary>The cached entries of a kind, or null when the cache cannot answer and the source must be asked.</summary>
        public ItemList2<object> m(CacheKind kind, string catalog, string schema, string name, string[] types) {
            ItemList2<global::CacheEntry> nodes = new ItemList2<global::CacheEntry>();
            if (catalog == null) nodes.AddRange(v());
            else if (catalogs.Contains(Key(catalog))) nodes.Add(A(catalog));
            if (kind == CacheKind.Catalogs) {
                if (jaw != CacheScope.Full && (catalog == null || nodes.Count == 0)) return null;
                ItemList2<object> infos = new ItemList2<object>();
                foreach (global::CacheEntry n in nodes) infos.Add(n.GetCatalogInfo());
                return infos;
            }
            if (options.jaz != CacheScope.Full || kind != CacheKind.Tables) {
                if (catalog == null && jaw != CacheScope.Full) return null;
                if (nodes.Count == 0) return null;
            }
            ItemList2<object> values = new ItemList2<object>();
            foreach (global::CacheEntry n in nodes) {
                ItemList2<object> result = n.Collect(kind, schema, name, types);
                if (result == null) return null;
                values.AddRange(result);
            }
            return values;
        }

        /// <summary>True when the first load after a reset is more than the given seconds old.</summary>
        public bool Q(int seconds) {
            if (loadTick < 0L) return false;
            return Clock.t() - loadTick > seconds * 1000L;
        }
    }

    /// <summary>The cache of one schema: its tables by table type, its procedures and its functions.</summary>
    internal sealed class SchemaCacheNode {
        private readonly SchemaInfo schemaInfo;
        private readonly OrderedDictionary tableTypes = new OrderedDictionary();
        private readonly TableTypeCacheNode procedures = new TableTypeCacheNode();
        private readonly TableTypeCacheNode functions = new TableTypeCacheNode();

        internal SchemaCacheNode(SchemaInfo schemaInfo, MetadataCacheOptions options) {
            this.schemaInfo = schemaInfo;
            if (options.s != null) {
                foreach (string type in options.s.GetTableTypes()) tableTypes.Add(type.ToUpper(), new TableTypeCacheNode());
                foreach (string type in options.s.GetViewTypes()) tableTypes.Add(type.ToUpper(), new TableTypeCacheNode());
            }
        }

        public SchemaInfo GetSchemaInfo() { return schemaInfo; }

        /// <summary>The node of the procedures or of the functions; none for other kinds.</summary>
        private TableTypeCacheNode Routines(CacheKind kind) {
            return kind == CacheKind.Procedures ? procedures : kind == CacheKind.Functions ? functions : null;
        }

        /// <summary>A table change clears the TABLE type, a view change the VIEW type, a procedure or function change its list.</summary>
        public void Dispatch(CacheKind kind, string name) {
            if (kind == CacheKind.Tables || kind == CacheKind.View) {
                string type = kind == CacheKind.Tables ? "TABLE" : "VIEW";
                if (tableTypes.Contains(type)) ((TableTypeCacheNode)tableTypes[type]).Drop(name);
            }
            else if (Routines(kind) != null) Routines(kind).Drop(name);
        }

        /// <summary>Sets the scope of the given table types (all when null), or of the procedures or functions; Full stays.</summary>
        public void SetState(CacheKind kind, CacheScope scope, string[] types) {
            if (kind == CacheKind.Tables) {
                foreach (TableTypeCacheNode node in TypeNodes(types)) {
                    if (node.state != CacheScope.Full) node.state = scope;
                }
            }
            else if (Routines(kind) != null && Routines(kind).state != CacheScope.Full) Routines(kind).state = scope;
        }

        /// <summary>Files a table under its type (TABLE when it has none), or a procedure or function by name.</summary>
        public void Add(CacheKind kind, string name, object entry) {
            if (kind == CacheKind.Tables) {
                string type = ((TableInfo)entry).GetTableType();
                type = type == null ? "TABLE" : type.ToUpper();
                ((TableTypeCacheNode)tableTypes[type]).Add(name, entry);
            }
            else if (Routines(kind) != null) Routines(kind).Add(name, entry);
        }

        public ItemList2<object> Query(CacheKind kind, string name, string[] types) {
            if (Routines(kind) != null) return Routines(kind).Collect(name);
            if (kind != CacheKind.Tables) return null;
            ItemList2<object> list = new ItemList2<object>();
            ItemList2<string> keys = new ItemList2<string>();
            if (types == null || (types.Length > 0 && types[0] == null)) {
                lock (tableTypes) { foreach (DictionaryEntry e in tableTypes) keys.Add((string)e.Key); }
            }
            else {
                foreach (string type in types) keys.Add(type.ToUpper());
            }
            foreach (string key in keys) {
                if (!tableTypes.Contains(key)) continue;
                ItemList2<object> entries = ((TableTypeCacheNode)tableTypes[key]).Collect(name);
                if (entries == null) return null;
                list.AddRange(entries);
            }
            return list;
        }

        private ItemList2<TableTypeCacheNode> TypeNodes(string[] types) {
            if (types == null || types[0] == null) return CacheStore.Values<TableTypeCacheNode>(tableTypes);
            ItemList2<TableTypeCacheNode> list = new ItemList2<TableTypeCacheNode>();
            foreach (string type in types) {
                if (tableTypes.Contains(type.ToUpper())) list.Add((TableTypeCacheNode)tableTypes[type.ToUpper()]);
            }
            return list;
        }
    }

    /// <summary>The entries of one table type (tables, views, ...), or a schema's procedures or functions, by upper-cased name, with their scope.</summary>
    internal sealed class TableTypeCacheNode {
        public CacheScope state = CacheScope.None;
        private OrderedDictionary entries = new OrderedDictionary();

        public void Add(string name, object entry) { CacheStore.Put(entries, CacheStore.Key(name), entry); }

        /// <summary>The entries (the one of name), or null when the list is not Full and cannot be trusted.</summary>
        public ItemList2<object> Collect(string name) {
            ItemList2<object> list = new ItemList2<object>();
            if (name == null) list.AddRange(CacheStore.Values<object>(entries));
            else if (entries.Contains(CacheStore.Key(name))) list.Add(entries[CacheStore.Key(name)]);
            if (state != CacheScope.Full && (name == null || list.Count == 0)) return null;
            return list;
        }

        public void Drop(string name) { CacheStore.Drop(ref entries, ref state, name, true); }
    }
}

/// <summary>One cached catalog of MetadataCache2: its schemas by upper-cased name and how complete their list is (a).</summary>
internal sealed class CacheEntry {
    public EvdeFen.Sql.CacheScope a = EvdeFen.Sql.CacheScope.None;
    private readonly EvdeFen.Sql.CatalogInfo catalogInfo;
    private readonly ODataProvider.MetadataCacheOptions options;
    private System.Collections.Specialized.OrderedDictionary schemas = new System.Collections.Specialized.OrderedDictionary();

    public CacheEntry(EvdeFen.Sql.CatalogInfo catalogInfo, ODataProvider.MetadataCacheOptions options) {
        this.catalogInfo = catalogInfo;
        this.options = options;
    }

    public EvdeFen.Sql.CatalogInfo GetCatalogInfo() { return catalogInfo; }

    /// <summary>A schema change drops the schema (all of them when null); other changes go to the schema named, or to all.</summary>
    public void Dispatch(ODataProvider.CacheKind kind, string schema, string name) {
        if (kind == ODataProvider.CacheKind.Schemas) ODataProvider.CacheStore.Drop(ref schemas, ref a, schema, false);
        else if (schema != null) {
            Find(schema).Dispatch(kind, name);
        }
        else {
            foreach (ODataProvider.SchemaCacheNode node in Schemas()) node.Dispatch(kind, name);
        }
    }

    private ODataProvider.SchemaCacheNode Find(string schema) {
        return (ODataProvider.SchemaCacheNode)schemas[ODataProvider.CacheStore.Key(schema)];
    }

    private ODataProvider.ItemList2<ODataProvider.SchemaCacheNode> Schemas() {
        return ODataProvider.CacheStore.Values<ODataProvider.SchemaCacheNode>(schemas);
    }

    private void SetState(ODataProvider.CacheKind kind, string schema, string[] types, EvdeFen.Sql.CacheScope scope) {
        if (schema == null) {
            foreach (ODataProvider.SchemaCacheNode node in Schemas()) node.SetState(kind, scope, types);
        }
        else {
            ODataProvider.SchemaCacheNode node = Find(schema);
            if (node != null) node.SetState(kind, scope, types);
        }
    }

    /// <summary>The scope of the tables of the given types in one schema, or in all of them.</summary>
    public void C(string schema, string[] types, EvdeFen.Sql.CacheScope scope) { SetState(ODataProvider.CacheKind.Tables, schema, types, scope); }

    /// <summary>The scope of the procedures of one schema, or of all of them.</summary>
    public void N(string schema, EvdeFen.Sql.CacheScope scope) { SetState(ODataProvider.CacheKind.Procedures, schema, null, scope); }

    /// <summary>The scope of the functions of one schema, or of all of them.</summary>
    public void C(string schema, EvdeFen.Sql.CacheScope scope) { SetState(ODataProvider.CacheKind.Functions, schema, null, scope); }

    /// <summary>Files an entry: a schema entry replaces its schema with an empty one, other entries go to their schema, made when missing.</summary>
    public void Route(ODataProvider.CacheKind kind, string schema, string name, object entry) {
        if (kind == ODataProvider.CacheKind.Schemas) {
            ODataProvider.CacheStore.Put(schemas, ODataProvider.CacheStore.Key(name), new ODataProvider.SchemaCacheNode((EvdeFen.Sql.SchemaInfo)entry, options));
            return;
        }
        ODataProvider.SchemaCacheNode node = Find(schema);
        if (node == null) {
            node = new ODataProvider.SchemaCacheNode(new EvdeFen.Sql.SchemaInfo(catalogInfo == null ? null : catalogInfo.GetCatalogName(), schema, null), options);
            schemas.Add(ODataProvider.CacheStore.Key(schema), node);
        }
        node.Add(kind, name, entry);
    }

    /// <summary>The cached entries of a kind in this catalog, or null when a schema cannot answer.</summary>
    public ODataProvider.ItemList2<object> Collect(ODataProvider.CacheKind kind, string schema, string name, string[] types) {
        ODataProvider.ItemList2<ODataProvider.SchemaCacheNode> nodes = new ODataProvider.ItemList2<ODataProvider.SchemaCacheNode>();
        if (schema == null) nodes.AddRange(Schemas());
        else if (Find(schema) != null) nodes.Add(Find(schema));
        bool trusted = a == EvdeFen.Sql.CacheScope.Full;
        if (kind == ODataProvider.CacheKind.Schemas) {
            if (!trusted && (schema == null || nodes.Count == 0)) return null;
            ODataProvider.ItemList2<object> infos = new ODataProvider.ItemList2<object>();
            foreach (ODataProvider.SchemaCacheNode node in nodes) infos.Add(node.GetSchemaInfo());
            return infos;
        }
        if ((options.jaz != EvdeFen.Sql.CacheScope.Full || kind != ODataProvider.CacheKind.Tables) && !trusted && (schema == null || nodes.Count == 0)) return null;
        ODataProvider.ItemList2<object> values = new ODataProvider.ItemList2<object>();
        foreach (ODataProvider.SchemaCacheNode node in nodes) {
            ODataProvider.ItemList2<object> result = node.Query(kind, name, types);
            if (result == null) return null;
            values.AddRange(result);
        }
        return values;
    }
}
