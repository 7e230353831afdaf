/*
 * Keeps per-connection database metadata in memory. Catalog, schema, table and procedure lists go
 * through a shared ConnectionCache, while columns, indexes, procedure parameters, primary keys and
 * exported and imported foreign keys live in maps of ExpiringValue entries keyed by BuildKey.
 * Setters take rows fetched for a catalog/schema/table request and fill any missing names from the
 * request or from the connection's default catalog and schema. When a request could span several
 * tables, they group the rows by table before storing them. Getters default null names the same
 * way, then read either one exact key or every key that matches a built pattern, returning null
 * when nothing is cached. IsLoaded, Invalidate, GetLockObject and GetSyncToken report on entries,
 * drop them and hand out lock objects; the two lock fields are shared with instances made by
 * CreateScoped.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using SOPTION = EvdeFen.Sql.DbOptions;

namespace DataAccess
{
    /// <summary>
    /// Provides basic database metadata collection and querying functionality and utilities
    /// </summary>
    internal sealed partial class SchemaCache2 {

        /// <summary>
        /// Returned by GetLockObject for MetadataKind.LoadMetadataInfo. The private constructor
        /// replaces it with the creator's object, so every scoped copy locks on the same instance.
        /// </summary>
        object loadLock = new object();
        /// <summary>
        /// The single token GetSyncToken hands out for every kind and name. Invalidate locks on it,
        /// and CreateScoped shares it the same way as loadLock.
        /// </summary>
        object syncToken = new object();

        /// <summary>
        /// Built once per instance from the connection options. Besides UseCache and AllowFallback,
        /// it carries the CacheScope states that the key setters raise to Full and that the key
        /// getters read to decide whether a catalog/schema-less scan is allowed.
        /// </summary>
        ConnectionSettings2 settings = null;
        ConnectionCache cache = null;
        /// <summary>
        /// Becomes true in SetColumns once the SupportedNames check on "Columns" passes. After
        /// that, GetColumns treats a missing table key as "no columns" (an empty array) instead of
        /// "not loaded" (null).
        /// </summary>
        bool columnsComplete = false;

        /// <summary>
        /// Per-key lock objects created on demand by GetLockObject. The map belongs to this
        /// instance and is not passed to scoped copies, unlike loadLock and syncToken.
        /// </summary>
        KeyValueMap<string, object> lockObjects = new KeyValueMap<string, object>();

        /// <summary>
        /// Both maps are keyed by the uppercased BuildKey string of catalog, schema and table.
        /// Invalidate swaps in a new map instance instead of changing the current one, which is why
        /// these fields are not readonly.
        /// </summary>
        KeyValueMap<string, ExpiringValue> indexCache = new KeyValueMap<string, ExpiringValue>();
        KeyValueMap<string, ExpiringValue> columnCache = new KeyValueMap<string, ExpiringValue>();

        /// <summary>
        /// Keyed like the column cache, with the procedure name in the table slot of the key.
        /// </summary>
        KeyValueMap<string, ExpiringValue> procedureParameterCache = new KeyValueMap<string, ExpiringValue>();

        /// <summary>
        /// Exported keys are grouped by their foreign-key table and imported keys by their
        /// primary-key table; see SetForeignKeys and StoreForeignKeys.
        /// </summary>
        KeyValueMap<string, ExpiringValue> primaryKeyCache = new KeyValueMap<string, ExpiringValue>();
        KeyValueMap<string, ExpiringValue> exportedKeyCache = new KeyValueMap<string, ExpiringValue>();
        KeyValueMap<string, ExpiringValue> importedKeyCache = new KeyValueMap<string, ExpiringValue>();

        /// <summary>
        /// Both defaults are read from the connection at construction time. They stand in for any
        /// null or empty catalog or schema in lookups, in stored keys and in lock keys.
        /// </summary>
        string defaultSchema;
        string defaultCatalog;
        /// <summary>
        /// Starts at 1 and is changed only by BeginScope and EndScope.
        /// </summary>
        int scopeDepth = 1;
        /// <summary>
        /// Passed to every IsExpired call in IsLoaded, so expiry is judged for this particular
        /// cache id.
        /// </summary>
        int cacheId;

        /// <summary>
        /// Initializes a new instance of the metadata cache
        /// </summary>
        public SchemaCache2(ProviderConnection connection, int cacheId) {
            defaultCatalog = connection.GetCatalogName();
            defaultSchema = connection.GetSchemaName();
            this.cacheId = cacheId;

            scopeDepth = 1;

            settings = new ConnectionSettings2();
            settings.TableTypeProvider = connection.GetTableTypeExtension();
            // The option value is cast directly to string[], so an option of another type throws
            // InvalidCastException here; a null value passes through.
            settings.SupportedNames = (string[])connection.GetDbOption(SOPTION.QueryFullMetadata);
            // The naming is crossed: AllowFallback comes from the multiple-schemas option and
            // UseCache from the multiple-catalogs option. When either is false, GetTables and
            // GetProcedures replace the caller's schema or catalog with the default.
            settings.AllowFallback = connection.GetBoolOption(SOPTION.SupportsMultipleSchemas, false);
            settings.UseCache = connection.GetBoolOption(SOPTION.SupportsMultipleCatalogs, false);

            // The ConnectionCache gets this same settings object, so the list caches and the key
            // caches read the same flags and states.
            cache = new ConnectionCache(settings);
        }

        /// <summary>
        /// Repeats the public constructor's setup, then overwrites the two lock fields. Scoped
        /// instances therefore serialise on the creator's locks while keeping their own maps and
        /// their own settings.
        /// </summary>
        private SchemaCache2(ProviderConnection connection, int cacheId, object lock1, object lock2) {
            defaultCatalog = connection.GetCatalogName();
            defaultSchema = connection.GetSchemaName();
            this.cacheId = cacheId;

            scopeDepth = 1;

            settings = new ConnectionSettings2();
            settings.TableTypeProvider = connection.GetTableTypeExtension();
            settings.SupportedNames = (string[])connection.GetDbOption(SOPTION.QueryFullMetadata);
            settings.AllowFallback = connection.GetBoolOption(SOPTION.SupportsMultipleSchemas, false);
            settings.UseCache = connection.GetBoolOption(SOPTION.SupportsMultipleCatalogs, false);

            cache = new ConnectionCache(settings);

            // This must run after the field initialisers, which have already made fresh objects;
            // assigning here discards those objects in favour of the shared ones.
            loadLock = lock1;
            syncToken = lock2;
        }
        
        /// <summary>
        /// Creates a new metadata cache with a different cacheId but the same lock objects
        /// </summary>
        /// <param name="cacheId">The new cache ID</param>
        /// <returns></returns>
        public SchemaCache2 CreateScoped(ProviderConnection connection, int cacheId) {
            // Only the cache id, the connection-derived settings and the maps differ. Nothing
            // cached in this instance is copied into the new one.
            return new SchemaCache2(connection, cacheId, loadLock, syncToken);
        }

        #region Key functions


        /// <summary>
        /// Returns a key usable with external libraries
        /// </summary>
        /// <returns></returns>
        public static string BuildKey(string catalog, string schema, string tableName) {
            // Builds catalog, schema and table joined and terminated by NUL characters, then
            // uppercases the result. For example ("db","dbo","Orders") becomes
            // "DB\0DBO\0ORDERS\0". A null part leaves an empty segment, so (null,"dbo",null)
            // becomes "\0DBO\0\0". An empty string produces the same key as null, and differently
            // cased names collide on the same key.
            string key = null;

            if (catalog != null) {
                if (schema != null) {
                    if (tableName != null)
                        key = catalog + "\0" + schema + "\0" + tableName + "\0";
                    else
                        key = catalog + "\0" + schema + "\0\0";
                }
                else {
                    // A null schema between a catalog and a table gives two NULs in a row, for
                    // example "DB\0\0ORDERS\0".
                    if (tableName != null)
                        key = catalog + "\0" + "\0" + tableName + "\0";
                    else
                        key = catalog + "\0\0\0";
                }
            }
            else {
                if (schema != null) {
                    if (tableName != null)
                        key = "\0" + schema + "\0" + tableName + "\0";
                    else
                        key = "\0" + schema + "\0\0";
                }
                else {
                    if (tableName != null)
                        key = "\0\0" + tableName + "\0";
                    else
                        key = "\0\0\0";
                }
            }

            // ToUpper uses the current culture, so the same names can yield different keys under
            // different cultures.
            return key.ToUpper();
        }

        #endregion

        #region Setters

        /// <summary>
        /// Each catalog is wrapped in its own CatalogCache, which shares the settings. That wrapper
        /// is what SetSchemasState, RefreshItems and SetProceduresState later reach through
        /// cache.GetCatalog and cache.GetCatalogs.
        /// </summary>
        public void AddCatalogs(CatalogInfo[] catalogs) {
            // Add entries to cache
            for (int i = 0; i < catalogs.Length; i++) {
                cache.Store(MetadataKind.Catalogs, catalogs[i].GetCatalogName(), null, null, new CatalogCache(catalogs[i], settings));
            }
        }

        public void AddSchemas(string onlyForCatalog, SchemaInfo[] schemas) {
            // Add entries to cache
            for (int i = 0; i < schemas.Length; i++) {
                SchemaInfo entry = schemas[i];
                // The entry's own catalog takes precedence; the requested catalog and then the
                // default are used only when it is null or empty (see ResolveCatalog).
                string catalog = ResolveCatalog(onlyForCatalog, entry.GetCatalogName());
                string schema = entry.GetSchemaName();

                // Schemas are stored with no schema part; the schema name goes into the last name
                // slot instead.
                cache.Store(MetadataKind.Schemas, catalog, null, schema, entry);
            }
        }

        public void AddTables(string onlyForCatalog, string onlyForSchema, TableInfo[] tables) {
            // Add entries to cache
            for (int i = 0; i < tables.Length; i++) {
                TableInfo entry = tables[i];
                string catalog = ResolveCatalog(onlyForCatalog, entry.GetCatalogName());
                // Missing names are resolved the same way for schema as for catalog, so every
                // stored table carries a concrete catalog and schema whenever the request or the
                // defaults provide one.
                string schema = ResolveSchema(onlyForSchema, entry.GetSchemaName());
                string table = entry.GetTableName();

                cache.Store(MetadataKind.Tables, catalog, schema, table, entry);
            }
        }

        public CatalogInfo[] GetCatalogs() {
            // A null result from Fetch is passed through as null, which callers can read as
            // "nothing cached", distinct from an empty array.
            ItemList2<object> entries = cache.Fetch(MetadataKind.Catalogs, null, null, null, null);

            if (entries != null) {
                CatalogInfo[] items = new CatalogInfo[entries.tG()];

                for (int i = 0; i < items.Length; i++) {
                    items[i] = (CatalogInfo)entries.yG(i);
                }

                return items;
            }

            return null;
        }

        public SchemaInfo[] GetSchemas(string catalog) {
            ItemList2<object> entries = cache.Fetch(MetadataKind.Schemas, catalog, null, null, null);

            if (entries != null) {
                SchemaInfo[] items = new SchemaInfo[entries.tG()];

                for (int i = 0; i < items.Length; i++) {
                    items[i] = (SchemaInfo)entries.yG(i);
                }

                return items;
            }

            return null;
        }

        public TableInfo[] GetTables(string catalog, string schema, string namePattern, string[] types) {
            // Without multiple-catalog support the caller's catalog is ignored, so a request for
            // another catalog still reads the default catalog's tables.
            if (!settings.UseCache)
                catalog = defaultCatalog;

            // The schema is treated the same way when multiple schemas are not supported.
            if (!settings.AllowFallback)
                schema = defaultSchema;

            ItemList2<object> entries = cache.Fetch(MetadataKind.Tables, catalog, schema, namePattern, types);

            if (entries != null) {
                // The list is sized for every fetched entry, although the type filter below may
                // keep fewer.
                ItemList2<TableInfo> filtered = new ItemList2<TableInfo>(entries.tG());

                for (int i = 0; i < entries.tG(); i++) {
                    TableInfo table = (TableInfo)entries.yG(i);
                    // A null types array keeps every table; otherwise a table is kept only when
                    // StringUtil.Im accepts its table type against the requested types.
                    if (types == null || StringUtil.Im(types, table.GetTableType()))
                        filtered.Add(table);
                }

                return filtered.T();
            }

            return null;
        }

        /// <summary>
        /// Mirrors AddTables, but the procedure name goes into the name slot of the stored entry.
        /// </summary>
        public void AddProcedures(string onlyForCatalog, string onlyForSchema, SpInfo[] sps) {
            // Add entries to cache
            for (int i = 0; i < sps.Length; i++) {
                SpInfo entry = sps[i];
                string catalog = ResolveCatalog(onlyForCatalog, entry.GetCatalogName());
                string schema = ResolveSchema(onlyForSchema, entry.GetSchemaName());
                string table = entry.GetProcedureName();

                cache.Store(MetadataKind.SpInfos, catalog, schema, table, entry);
            }
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string namePattern) {
            // The same catalog and schema overrides as GetTables apply here, with no type
            // filtering afterwards.
            if (!settings.UseCache)
                catalog = defaultCatalog;

            if (!settings.AllowFallback)
                schema = defaultSchema;

            ItemList2<object> entries = cache.Fetch(MetadataKind.SpInfos, catalog, schema, namePattern, null);

            if (entries != null) {
                SpInfo[] items = new SpInfo[entries.tG()];

                for (int i = 0; i < items.Length; i++) {
                    items[i] = (SpInfo)entries.yG(i);
                }

                return items;
            }

            return null;
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {
            // Null names fall back to the defaults, so GetColumns(null,null,"T") looks up the key
            // built from the default catalog, the default schema and "T".
            if (catalog == null)
                catalog = defaultCatalog;
            if (schema == null)
                schema = defaultSchema;

            string key = BuildKey(catalog, schema, tableName);

            // With a table name this is a single exact-key lookup. A miss returns an empty array
            // only after a complete column load has been recorded, and null otherwise, so that the
            // caller knows it still has to load.
            if (tableName != null) {
                if (columnCache.ContainsKey(key))
                    return (ColumnInfo[])columnCache.J(key).Q;
                else
                    if (columnsComplete)
                    return new ColumnInfo[0];
                else
                    return null;
            }
            else {
                // Without a table name, every cached table under the catalog, or under the catalog
                // and schema, contributes its columns. The results are concatenated in the order
                // the map is enumerated.
                ItemList2<ColumnInfo> columns = null;
                string keyRoot;

                // Since catalog was defaulted above, this branch sees an empty catalog only when
                // the connection's default catalog is itself null or empty.
                if (!StringUtil.IsNullOrEmpty(catalog)) {
                    // Catalogs Supported
                    if (!StringUtil.IsNullOrEmpty(schema)) {
                        // Catalogs and Schemas supported
                        keyRoot = BuildKey(catalog, schema, (string)null);
                        keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 1);
                    }
                    else {
                        // Catalogs only supported
                        keyRoot = BuildKey(catalog, (string)null, (string)null);
                        keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 2);
                    }
                }
                else {
                    // Catalog and Schemas not supported
                    keyRoot = BuildKey(catalog, (string)null, (string)null);
                    keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 3);
                }

                // Each key that passes StringUtil.CS against keyRoot adds its whole stored array.
                // If no key passes, columns stays null and the method returns null.
                DictionaryEnumerator enu = columnCache.R();
                while (enu.XtN()) {
                    string curKey = (string)enu.XtX();
                    if (StringUtil.CS(curKey, keyRoot, false)) {
                        if (columns == null)
                            columns = new ItemList2<ColumnInfo>();
                        foreach (ColumnInfo entry in (ColumnInfo[])columnCache.J(curKey).Q) {
                            columns.Add(entry);
                        }
                    }
                }

                if (columns != null)
                    return columns.T();

                return null;
            }
        }

        /// <summary>
        /// Gets the specified SpParameterInfo items from the cache
        /// </summary>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string tableName) {
            if (catalog == null)
                catalog = defaultCatalog;
            if (schema == null)
                schema = defaultSchema;

            string key = BuildKey(catalog, schema, tableName);

            // Exact key only; there is no pattern scan for procedure parameters.
            if (procedureParameterCache.ContainsKey(key))
                return (SpParameterInfo[])procedureParameterCache.J(key).Q;
            else
                return null;
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string tableName) {
            if (catalog == null)
                catalog = defaultCatalog;
            if (schema == null)
                schema = defaultSchema;

            string key = BuildKey(catalog, schema, tableName);

            // Exact key only. An empty array stored by SetIndexes comes back as an empty array
            // here, not as null.
            if (indexCache.ContainsKey(key))
                return (IndexInfo[])indexCache.J(key).Q;
            else
                return null;
        }

        public void SetIndexes(string onlyForCatalog, string onlyForSchema, string onlyForName, IndexInfo[] entries) {

            if (entries == null || entries.Length == 0) {
                // 0-length array is for tables that don't exist
                string keyZ = BuildKey(ResolveCatalog(onlyForCatalog, null), ResolveSchema(onlyForSchema, null), onlyForName);
                StoreIndexes(keyZ, new IndexInfo[0]);
            }
            else {
                // The catalog and schema come from the first entry, and the table part always
                // comes from onlyForName, so all entries are stored under that one table's key.
                string key = BuildKey(ResolveCatalog(onlyForCatalog, entries[0].GetCatalogName()),
                               ResolveSchema(onlyForSchema, entries[0].GetSchemaName()),
                               onlyForName);
                StoreIndexes(key, entries);
            }
        }

        /// <summary>
        /// The result is null in several cases: no exact hit when the schema state is not Full, no
        /// pattern matches, or a combination of names that builds no pattern.
        /// </summary>
        public PrimaryKeyInfo[] GetPrimaryKeys(string catalogName, string schemaName, string tableName) {
            if (catalogName == null)
                catalogName = defaultCatalog;
            if (schemaName == null)
                schemaName = defaultSchema;

            // The exact key is tried first. The catalog/schema-less scan below runs only after
            // SetPrimaryKeys has recorded a full, unrestricted load.
            if (tableName != null) {
                string roottKey = BuildKey(catalogName, schemaName, tableName);
                if (primaryKeyCache.ContainsKey(roottKey))
                    return (PrimaryKeyInfo[])primaryKeyCache.J(roottKey).Q;
                // The scan pattern depends on which names are empty. With only a schema it is
                // built from null catalog, schema and table; with neither name it is built from
                // the table alone. Each stored key is then tested with StringUtil.CC.
                if (settings.SchemaState == CacheScope.Full) {
                    // Do a catalog/schema-less lookup
                    string key = null;
                    ItemList2<PrimaryKeyInfo> keys = null;

                    // When both catalog and schema are non-empty, no branch assigns key, so the
                    // scan runs with a null pattern.
                    if (!StringUtil.IsNullOrEmpty(schemaName)) {
                        // Schemas supported
                        if (StringUtil.IsNullOrEmpty(catalogName)) {
                            // Catalogs NOT supported
                            key = BuildKey((string)null, schemaName, tableName);
                            key = StringSlicer.T(key, 1);
                        }
                    }
                    else {
                        // Schemas not supported
                        key = BuildKey((string)null, (string)null, tableName);
                        key = StringSlicer.T(key, 2);
                    }
                    // Matching arrays from every passing key are concatenated, so one table name
                    // found under several schemas returns the keys of all of them.
                    DictionaryEnumerator enu = primaryKeyCache.R();
                    while (enu.XtN()) {
                        string curKey = (string)enu.XtX();
                        if (StringUtil.CC(curKey, key, false)) {
                            if (keys == null)
                                keys = new ItemList2<PrimaryKeyInfo>();
                            foreach (PrimaryKeyInfo entry in (PrimaryKeyInfo[])primaryKeyCache.J(curKey).Q) {
                                keys.Add(entry);
                            }
                        }
                    }

                    if (keys != null)
                        return keys.T();
                    else
                        return null;
                }
            }
            else {
                // With no table name, nothing is returned until the schema state is Full, because
                // a partial load cannot show that all tables are present.
                ItemList2<PrimaryKeyInfo> keys = null;
                // The key root is chosen the same way as in GetColumns, by which of catalog and
                // schema are non-empty.
                if (settings.SchemaState == CacheScope.Full) {
                    string keyRoot;
                    if (!StringUtil.IsNullOrEmpty(catalogName)) {
                        // Catalogs Supported
                        if (!StringUtil.IsNullOrEmpty(schemaName)) {
                            // Catalogs and Schemas supported
                            keyRoot = BuildKey(catalogName, schemaName, (string)null);
                            keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 1);
                        }
                        else {
                            // Catalogs only supported
                            keyRoot = BuildKey(catalogName, (string)null, (string)null);
                            keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 2);
                        }
                    }
                    else {
                        // Catalog and Schemas not supported
                        keyRoot = BuildKey(catalogName, (string)null, (string)null);
                        keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 3);
                    }

                    DictionaryEnumerator enu = primaryKeyCache.R();
                    while (enu.XtN()) {
                        string key = (string)enu.XtX();
                        if (StringUtil.CS(key, keyRoot, false)) {
                            if (keys == null)
                                keys = new ItemList2<PrimaryKeyInfo>();
                            foreach (PrimaryKeyInfo entry in (PrimaryKeyInfo[])primaryKeyCache.J(key).Q) {
                                keys.Add(entry);
                            }
                        }
                    }
                }

                if (keys != null)
                    return keys.T();
                else
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Empty or null input stores an empty array under the requested key. A later exact lookup
        /// then returns an empty array instead of null.
        /// </summary>
        public void SetPrimaryKeys(string onlyForCatalog, string onlyForSchema, string onlyForTable, PrimaryKeyInfo[] entries) {
            if (entries == null || entries.Length == 0) {
                string key = BuildKey(ResolveCatalog(onlyForCatalog, null), ResolveSchema(onlyForSchema, null), onlyForTable);
                StorePrimaryKeys(key, new PrimaryKeyInfo[0]);
            }
            else { 
                // This is true when the fetched rows may belong to more than one table: no table
                // was requested, or the catalog or schema was left open while the connection
                // distinguishes catalogs or schemas. The rows must then be grouped by their own
                // names, not stored under the request key.
                bool canSearchForColumns = ((onlyForTable == null) || (settings.UseCache && onlyForCatalog == null) || (settings.AllowFallback && onlyForSchema == null));
                if (canSearchForColumns) {
                    // Group them manually
                    KeyValueMap<string, ItemList2<PrimaryKeyInfo>> group = new KeyValueMap<string, ItemList2<PrimaryKeyInfo>>();

                    // Rows are grouped under the key of their resolved catalog, schema and own
                    // table name. For example, rows for "A" and "B" in schema "dbo" become two
                    // arrays under "…\0DBO\0A\0" and "…\0DBO\0B\0".
                    for (int i = 0, len = entries.Length; i < len; i++) {
                        PrimaryKeyInfo entry = entries[i];
                        string curCatalog = ResolveCatalog(onlyForCatalog, entry.GetCatalogName());
                        string curSchema = ResolveSchema(onlyForSchema, entry.GetSchemaName());
                        string curTable = entry.GetTableName();
                        
                        ItemList2<PrimaryKeyInfo> current;
                        string key = BuildKey(curCatalog, curSchema, curTable);
                        if (group.ContainsKey(key))
                            current = group.J(key);
                        else {
                            current = new ItemList2<PrimaryKeyInfo>();
                            group.x(key, current);
                        }
                            
                        current.Add(entry);
                    }

                    // Each group is stored separately and stamped separately, so each table's
                    // entry expires and is invalidated on its own.
                    DictionaryEnumerator enu = group.R();
                    while (enu.XtN()) {
                        string key = (string)enu.XtX();
                        ItemList2<PrimaryKeyInfo> current = group.J(key);

                        StorePrimaryKeys(key, current.T());
                    }

                    // Full is recorded only when the load covered every table with no effective
                    // catalog or schema filter. That is the condition GetPrimaryKeys needs before
                    // it trusts a pattern scan.
                    if (onlyForTable == null && (!settings.UseCache || onlyForCatalog == null) && (!settings.AllowFallback || onlyForSchema == null))
                        settings.SchemaState = CacheScope.Full;
                }
                else {
                    // A single exact table was requested, so all rows go under one key that uses
                    // the requested table name and the first row's catalog and schema.
                    string key = BuildKey(ResolveCatalog(onlyForCatalog, entries[0].GetCatalogName()),
                                        ResolveSchema(onlyForSchema, entries[0].GetSchemaName()),
                                        onlyForTable);
                    StorePrimaryKeys(key, entries);
                }
            }
        }

        /// <summary>
        /// fkeyState chooses between the exported and imported maps; any other kind returns null.
        /// The fallback scans depend on TableState for exported keys and on ColumnState for
        /// imported keys, the states that SetForeignKeys raises for types 1 and 2.
        /// </summary>
        public ForeignKeyInfo[] GetForeignKeys(string catalogName, string schemaName, string tableName, MetadataKind fkeyState) {
            if (catalogName == null)
                catalogName = defaultCatalog;
            if (schemaName == null)
                schemaName = defaultSchema;

            if (tableName != null) {
                string rootKey = BuildKey(catalogName, schemaName, tableName);
                // The exported branch works like GetPrimaryKeys: exact key first, then a pattern
                // scan once a full load of type 1 has been recorded.
                if (fkeyState == MetadataKind.ExportedKeys) {
                    if (exportedKeyCache.ContainsKey(rootKey))
                        return (ForeignKeyInfo[])exportedKeyCache.J(rootKey).Q;
                    // As in GetPrimaryKeys, when both catalog and schema are non-empty no pattern
                    // is assigned before the scan.
                    if (settings.TableState == CacheScope.Full) {
                        // Do a catalog/schema-less lookup
                        string key = null;
                        ItemList2<ForeignKeyInfo> keys = null;

                        if (!StringUtil.IsNullOrEmpty(schemaName)) {
                            // Schemas supported
                            if (StringUtil.IsNullOrEmpty(catalogName)) {
                                // Catalogs NOT supported
                                key = BuildKey((string)null, schemaName, tableName);
                                key = StringSlicer.T(key, 1);
                            }
                        }
                        else {
                            // Schemas not supported
                            key = BuildKey((string)null, (string)null, tableName);
                            key = StringSlicer.T(key, 2);
                        }
                        DictionaryEnumerator enu = exportedKeyCache.R();
                        while (enu.XtN()) {
                            string curKey = (string)enu.XtX();
                            if (StringUtil.CC(curKey, key, false)) {
                                if (keys == null)
                                    keys = new ItemList2<ForeignKeyInfo>();
                                foreach (ForeignKeyInfo entry in (ForeignKeyInfo[])exportedKeyCache.J(curKey).Q) {
                                    keys.Add(entry);
                                }
                            }
                        }

                        if (keys != null)
                            return keys.T();
                        else
                            return null;
                    }

                } else  if (fkeyState == MetadataKind.ImportedKeys) {
                    // The imported branch is the same procedure run against importedKeyCache and
                    // gated on ColumnState.
                    if (importedKeyCache.ContainsKey(rootKey))
                        return (ForeignKeyInfo[])importedKeyCache.J(rootKey).Q;
                    // A miss with ColumnState not Full falls out of this block and returns null at
                    // the end of the method.
                    if (settings.ColumnState == CacheScope.Full) {
                        // Do a catalog/schema-less lookup
                        string key = null;
                        ItemList2<ForeignKeyInfo> keys = null;

                        if (!StringUtil.IsNullOrEmpty(schemaName)) {
                            // Schemas supported
                            if (StringUtil.IsNullOrEmpty(catalogName)) {
                                // Catalogs NOT supported
                                key = BuildKey((string)null, schemaName, tableName);
                                key = StringSlicer.T(key, 1);
                            }
                        }
                        else {
                            // Schemas not supported
                            key = BuildKey((string)null, (string)null, tableName);
                            key = StringSlicer.T(key, 2);
                        }
                        DictionaryEnumerator enu = importedKeyCache.R();
                        while (enu.XtN()) {
                            string curKey = (string)enu.XtX();
                            if (StringUtil.CC(curKey, key, false)) {
                                if (keys == null)
                                    keys = new ItemList2<ForeignKeyInfo>();
                                foreach (ForeignKeyInfo entry in (ForeignKeyInfo[])importedKeyCache.J(curKey).Q) {
                                    keys.Add(entry);
                                }
                            }
                        }

                        if (keys != null)
                            return keys.T();
                        else
                            return null;
                    }
                }

            }
            else {
                // With no table name, the key root is built from catalog and schema as in
                // GetColumns and is tested against every stored key of the chosen map.
                ItemList2<ForeignKeyInfo> keys = null;
                string keyRoot;
                if (!StringUtil.IsNullOrEmpty(catalogName)) {
                    // Catalogs Supported
                    if (!StringUtil.IsNullOrEmpty(schemaName)) {
                        // Catalogs and Schemas supported
                        keyRoot = BuildKey(catalogName, schemaName, (string)null);
                        keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 1);
                    }
                    else {
                        // Catalogs only supported
                        keyRoot = BuildKey(catalogName, (string)null, (string)null);
                        keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 2);
                    }
                }
                else {
                    // Catalog and Schemas not supported
                    keyRoot = BuildKey(catalogName, (string)null, (string)null);
                    keyRoot = StringSlicer.T(keyRoot, 0, keyRoot.Length - 3);
                }

                // The scan runs only after an unrestricted type 1 load; otherwise control falls
                // through to the final null.
                if (fkeyState == MetadataKind.ExportedKeys && settings.TableState == CacheScope.Full) {
                    DictionaryEnumerator enu = exportedKeyCache.R();
                    while (enu.XtN()) {
                        string key = (string)enu.XtX();
                        if (StringUtil.CS(key, keyRoot, false)) {
                            if (keys == null)
                                keys = new ItemList2<ForeignKeyInfo>();
                            foreach (ForeignKeyInfo entry in (ForeignKeyInfo[])exportedKeyCache.J(key).Q) {
                                keys.Add(entry);
                            }
                        }
                    }

                    if (keys != null)
                        return keys.T();
                    else
                        return null;
                }
                else if (fkeyState == MetadataKind.ImportedKeys && settings.ColumnState == CacheScope.Full) {
                    // Imported keys are collected from every key that passes StringUtil.CS against
                    // the same root.
                    DictionaryEnumerator enu = importedKeyCache.R();
                    while (enu.XtN()) {
                        string key = (string)enu.XtX();
                        if (StringUtil.CS(key, keyRoot, false)) {
                            if (keys == null)
                                keys = new ItemList2<ForeignKeyInfo>();
                            foreach (ForeignKeyInfo entry in (ForeignKeyInfo[])importedKeyCache.J(key).Q) {
                                keys.Add(entry);
                            }
                        }
                    }

                    if (keys != null)
                        return keys.T();
                    else
                        return null;
                }
            }

            return null;
        }

        /// <summary>
        /// type 1 groups and stores rows by their foreign-key table in the exported map. type 2
        /// uses the primary-key table and the imported map. Any other value groups by the
        /// primary-key side, but StoreForeignKeys then stores nothing.
        /// </summary>
        public void SetForeignKeys(string onlyForCatalog, string onlyForSchema, string onlyForTable, int type, ForeignKeyInfo[] entries) {
            if (entries == null || entries.Length == 0) {
                string key = BuildKey(ResolveCatalog(onlyForCatalog, null), ResolveSchema(onlyForSchema, null), onlyForTable);
                StoreForeignKeys(key, type, new ForeignKeyInfo[0]);
            }
            else {
                // This uses the same multi-table test as SetPrimaryKeys. When it is true, rows are
                // spread across tables by the side that type selects.
                bool canSearchForColumns = ((onlyForTable == null) || (settings.UseCache && onlyForCatalog == null) || (settings.AllowFallback && onlyForSchema == null));
                if (canSearchForColumns) {
                    // Group them manually
                    KeyValueMap<string, ItemList2<ForeignKeyInfo>> group = new KeyValueMap<string, ItemList2<ForeignKeyInfo>>();

                    for (int i = 0; i < entries.Length; i++) {
                        ForeignKeyInfo entry = entries[i];

                        // For type 1 a row's catalog, schema and table come from its foreign-key
                        // side; for any other type they come from its primary-key side.
                        string curCatalog = ResolveCatalog(onlyForCatalog, type == 1 ? entry.GetFkCatalogName() : entry.GetPkCatalogName());
                        string curSchema = ResolveSchema(onlyForSchema, type == 1 ? entry.GetFkSchemaName() : entry.GetPkSchemaName());
                        string curTable = type == 1 ? entry.GetFkTableName() : entry.GetPkTableName();

                        ItemList2<ForeignKeyInfo> current;
                        string key = BuildKey(curCatalog, curSchema, curTable);
                        if (group.ContainsKey(key))
                            current = group.J(key);
                        else {
                            current = new ItemList2<ForeignKeyInfo>();
                            group.x(key, current);
                        }

                        current.Add(entry);

                    }

                    // Each table's group becomes its own stamped entry, so IsLoaded and Invalidate
                    // work on it independently.
                    DictionaryEnumerator enu = group.R();
                    while (enu.XtN()) {
                        string key = (string)enu.XtX();
                        ItemList2<ForeignKeyInfo> current = group.J(key);

                        StoreForeignKeys(key, type, current.T());
                    }

                    // An unrestricted load marks only the state for the map just filled,
                    // TableState for type 1 and ColumnState for type 2, which unlocks the matching
                    // fallback scan in GetForeignKeys.
                    if (onlyForTable == null && (!settings.UseCache || onlyForCatalog == null) && (!settings.AllowFallback || onlyForSchema == null)) {
                        if (type == 1) {
                            settings.TableState = CacheScope.Full;
                        }
                        else if (type == 2) {
                            settings.ColumnState = CacheScope.Full;
                        }
                    }
                }
                else {
                    // For a single requested table, the catalog and schema come from the first row
                    // on the side that type selects.
                    string key = BuildKey(ResolveCatalog(onlyForCatalog, type == 1 ? entries[0].GetFkCatalogName() : entries[0].GetPkCatalogName()),
                                        ResolveSchema(onlyForSchema, type == 1 ? entries[0].GetFkSchemaName() : entries[0].GetPkSchemaName()),
                                        onlyForTable);
                    StoreForeignKeys(key, type, entries);
                }
            }
        }

        /// <summary>
        /// Follows the same empty, grouped and single-key paths as SetPrimaryKeys, but never sets a
        /// CacheScope state. Completeness is recorded through columnsComplete instead.
        /// </summary>
        public void SetColumns(string onlyForCatalog, string onlyForSchema, string onlyForTable, ColumnInfo[] entries) {
            if (entries == null || entries.Length == 0) {
                string key = BuildKey(ResolveCatalog(onlyForCatalog, null), ResolveSchema(onlyForSchema, null), onlyForTable);
                StoreColumns(key, new ColumnInfo[0]);
            }
            else {
                // Rows are grouped only when the request may span tables. A request for one exact
                // table stores every row under that table's key.
                bool canSearchForColumns = ((onlyForTable == null) || (settings.UseCache && onlyForCatalog == null) || (settings.AllowFallback && onlyForSchema == null));
                if (canSearchForColumns) {
                    // Group them manually
                    KeyValueMap<string, ItemList2<ColumnInfo>> group = new KeyValueMap<string, ItemList2<ColumnInfo>>();

                    // entries is already known to be non-empty here, so the null check in the loop
                    // bound never changes len.
                    for (int i = 0, len = (entries == null ? 0 : entries.Length); i < len; i++) {
                        ColumnInfo entry = entries[i];

                        string curCatalog = ResolveCatalog(onlyForCatalog, entry.GetCatalogName());
                        string curSchema = ResolveSchema(onlyForSchema, entry.GetSchemaName());
                        string curTable = entry.GetTableName();

                        ItemList2<ColumnInfo> current;
                        string key = BuildKey(curCatalog, curSchema, curTable);
                        if (group.ContainsKey(key))
                            current = group.J(key);
                        else {
                            current = new ItemList2<ColumnInfo>();
                            group.x(key, current);
                        }

                        current.Add(entry);

                    }

                    DictionaryEnumerator enu = group.R();
                    while (enu.XtN()) {
                        string key = (string)enu.XtX();
                        ItemList2<ColumnInfo> current = group.J(key);

                        StoreColumns(key, current.T());
                    }
                } 
                else {
                    string key = BuildKey(ResolveCatalog(onlyForCatalog, entries[0].GetCatalogName()),
                                        ResolveSchema(onlyForSchema, entries[0].GetSchemaName()),
                                        onlyForTable);
                    StoreColumns(key, entries);
                }
            }

            // This runs on every path, including the empty-input path, whenever the SupportedNames
            // check on "Columns" passes.
            if (StringUtil.IG(settings.SupportedNames, "Columns") > -1) {
                columnsComplete = true;
            }
        }

        /// <summary>
        /// Sets the SpParameterInfo items for given catalog/schema/table
        /// </summary>
        /// <param name="onlyForCatalog">Storage catalog at key level</param>
        /// <param name="onlyForSchema">Storage schema at key level</param>
        /// <param name="onlyForTable">Storage table at key level</param>
        /// <param name="parameters">The SpParameterInfo items</param>
        public void SetProcedureParameters(string onlyForCatalog, string onlyForSchema, string onlyForTable, SpParameterInfo[] parameters) {
            // Empty input stores an empty array, so GetProcedureParameters returns an empty array,
            // not null, for that key.
            if (parameters == null || parameters.Length == 0) {
                string keyZ = BuildKey(ResolveCatalog(onlyForCatalog, null), ResolveSchema(onlyForSchema, null), onlyForTable);
                StoreProcedureParameters(keyZ, new SpParameterInfo[0]);
            }
            else {
                string key = BuildKey(ResolveCatalog(onlyForCatalog, parameters[0].GetCatalogName()),
                               ResolveSchema(onlyForSchema, parameters[0].GetSchemaName()),
                               onlyForTable);
                StoreProcedureParameters(key, parameters);
            }
        }

        /// <summary>
        /// Only catalog, schema, table and procedure lists are forwarded, each to its state helper.
        /// Other kinds are ignored.
        /// </summary>
        public void RefreshCache(MetadataKind type, string catalog, string schema, string[] tableTypes, CacheScope val) {
            if (type == MetadataKind.Catalogs)
                SetCatalogsState(val);
            else if (type == MetadataKind.Schemas)
                SetSchemasState(catalog, val);
            else if (type == MetadataKind.Tables)
                RefreshItems(catalog, schema, tableTypes, val);
            else if (type == MetadataKind.SpInfos)
                SetProceduresState(catalog, schema, val);
        }

        /// <summary>
        /// Returns the result of an IsExpired call on the matching entry or entries, or false when
        /// nothing matches.
        /// </summary>
        public bool IsLoaded(MetadataKind type, string catalog, string schema, string name) {
            // List kinds do not look at names at all; they ask the ConnectionCache about this
            // cache id as a whole.
            if (type == MetadataKind.Catalogs || type == MetadataKind.Schemas || type == MetadataKind.Tables || type == MetadataKind.Types || type == MetadataKind.SpInfos) {
                return cache.IsExpired(cacheId);
            }

            // A name with a catalog checks one exact entry. A name without a catalog, or a missing
            // name, scans every entry whose key matches a pattern.
            if (name != null) {
                if (catalog != null) {
                    // Only the schema is defaulted here; the catalog is not, so a null catalog
                    // takes the scan path below.
                    string sch = schema == null ? defaultSchema : schema;

                    string key = BuildKey(catalog, sch, name);
                    if (type == MetadataKind.Columns) {
                        if (columnCache.ContainsKey(key))
                            return columnCache.J(key).IsExpired(cacheId);
                    }
                    else if (type == MetadataKind.Indexes) {
                        if (indexCache.ContainsKey(key))
                            return indexCache.J(key).IsExpired(cacheId);
                    }
                    else if (type == MetadataKind.SpParameterInfos) {
                        if (procedureParameterCache.ContainsKey(key))
                            return procedureParameterCache.J(key).IsExpired(cacheId);
                    }
                    else if (type == MetadataKind.PrimaryKeys) {
                        if (primaryKeyCache.ContainsKey(key))
                            return primaryKeyCache.J(key).IsExpired(cacheId);
                    }
                    else if (type == MetadataKind.ExportedKeys) {
                        if (exportedKeyCache.ContainsKey(key))
                            return exportedKeyCache.J(key).IsExpired(cacheId);
                    }
                    else if (type == MetadataKind.ImportedKeys) {
                        if (importedKeyCache.ContainsKey(key))
                            return importedKeyCache.J(key).IsExpired(cacheId);
                    }
                }
                else {
                    // With a null schema the pattern is built from the table alone; with a schema
                    // it is built from schema and table. StringUtil.CC then tests each key against
                    // it.
                    string reg;

                    if (schema == null) {
                        reg = BuildKey(null, null, name);
                        reg = StringSlicer.T(reg, 2);
                    }
                    else {
                        reg = BuildKey(null, schema, name);
                        reg = StringSlicer.T(reg, 1);
                    }

                    if (type == MetadataKind.Columns) {
                        DictionaryEnumerator enu = columnCache.R();
                        while (enu.XtN()) {
                            string item = (string)enu.XtX();

                            // The first matching key whose entry reports IsExpired returns true
                            // right away; the remaining keys are not checked.
                            if (StringUtil.CC(item, reg, false)) {
                                if (columnCache.J(item).IsExpired(cacheId))
                                    return true;

                            }
                        }
                    }
                    else if (type == MetadataKind.Indexes) {
                        DictionaryEnumerator enu = indexCache.R();
                        while (enu.XtN()) {
                            string item = (string)enu.XtX();

                            if (StringUtil.CC(item, reg, false)) {
                                if (indexCache.J(item).IsExpired(cacheId))
                                    return true;
                            }
                        }
                    }
                    else if (type == MetadataKind.SpParameterInfos) {
                        DictionaryEnumerator enu = procedureParameterCache.R();
                        while (enu.XtN()) {
                            string item = (string)enu.XtX();

                            if (StringUtil.CC(item, reg, false)) {
                                if (procedureParameterCache.J(item).IsExpired(cacheId))
                                    return true;
                            }
                        }
                    }
                    else if (type == MetadataKind.PrimaryKeys) {
                        DictionaryEnumerator enu = primaryKeyCache.R();
                        while (enu.XtN()) {
                            string item = (string)enu.XtX();

                            if (StringUtil.CC(item, reg, false)) {
                                if (primaryKeyCache.J(item).IsExpired(cacheId))
                                    return true;
                            }
                        }
                    }
                    else if (type == MetadataKind.ExportedKeys) {
                        DictionaryEnumerator enu = exportedKeyCache.R();
                        while (enu.XtN()) {
                            string item = (string)enu.XtX();

                            if (StringUtil.CC(item, reg, false)) {
                                if (exportedKeyCache.J(item).IsExpired(cacheId))
                                    return true;
                            }
                        }
                    }
                    else if (type == MetadataKind.ImportedKeys) {
                        DictionaryEnumerator enu = importedKeyCache.R();
                        while (enu.XtN()) {
                            string item = (string)enu.XtX();

                            if (StringUtil.CC(item, reg, false)) {
                                if (importedKeyCache.J(item).IsExpired(cacheId))
                                    return true;
                            }
                        }
                    }
                }
            } 
            else {
                // With no name, the pattern is a key root made from the given catalog and schema,
                // as in GetColumns. Any expired entry under it makes the result true.
                string reg;
                if (catalog != null) {
                    if (schema != null) {
                        reg = BuildKey(catalog, schema, null);
                        reg = StringSlicer.T(reg, 0, reg.Length - 1);
                    }
                    else {
                        reg = BuildKey(catalog, null, null);
                        reg = StringSlicer.T(reg, 0, reg.Length - 2);
                    }
                }
                else {
                    reg = BuildKey(catalog, null, null);
                    reg = StringSlicer.T(reg, 0, reg.Length - 3);
                }


                if (type == MetadataKind.Columns) {
                    DictionaryEnumerator enu = columnCache.R();
                    while (enu.XtN()) {
                        string item = (string)enu.XtX();

                        if (StringUtil.CS(item, reg, false)) {
                            if (columnCache.J(item).IsExpired(cacheId))
                                return true;
                        }
                    }
                }
                else if (type == MetadataKind.Indexes) {
                    DictionaryEnumerator enu = indexCache.R();
                    while (enu.XtN()) {
                        string item = (string)enu.XtX();

                        if (StringUtil.CS(item, reg, false)) {
                            if (indexCache.J(item).IsExpired(cacheId))
                                return true;
                        }
                    }
                }
                else if (type == MetadataKind.SpParameterInfos) {
                    DictionaryEnumerator enu = procedureParameterCache.R();
                    while (enu.XtN()) {
                        string item = (string)enu.XtX();

                        if (StringUtil.CS(item, reg, false)) {
                            if (procedureParameterCache.J(item).IsExpired(cacheId))
                                return true;
                        }
                    }
                }
                else if (type == MetadataKind.PrimaryKeys) {
                    DictionaryEnumerator enu = primaryKeyCache.R();
                    while (enu.XtN()) {
                        string item = (string)enu.XtX();

                        if (StringUtil.CS(item, reg, false)) {
                            if (primaryKeyCache.J(item).IsExpired(cacheId))
                                return true;
                        }
                    }
                }
                else if (type == MetadataKind.ExportedKeys) {
                    DictionaryEnumerator enu = exportedKeyCache.R();
                    while (enu.XtN()) {
                        string item = (string)enu.XtX();

                        if (StringUtil.CS(item, reg, false)) {
                            if (exportedKeyCache.J(item).IsExpired(cacheId))
                                return true;
                        }
                    }
                }
                else if (type == MetadataKind.ImportedKeys) {
                    DictionaryEnumerator enu = importedKeyCache.R();
                    while (enu.XtN()) {
                        string item = (string)enu.XtX();

                        if (StringUtil.CS(item, reg, false)) {
                            if (importedKeyCache.J(item).IsExpired(cacheId))
                                return true;
                        }
                    }
                }
            }

            // Reached when no entry was found, or when no entry that was found reported IsExpired.
            return false;
        }

        /// <summary>
        /// Names are normalised first, so an Invalidate for Tables drops the table part and a call
        /// with null names targets the default catalog and schema.
        /// </summary>
        public void Invalidate(MetadataKind type, string onlyForCatalog, string onlyForSchema, string onlyForTable) {
            string[] part3 = NormalizeKeyParts(type, onlyForCatalog, onlyForSchema, onlyForTable);

            // The token is the same shared object for every kind and name, so all invalidations
            // across scoped instances are serialised on it.
            object typeLock = GetSyncToken(type, onlyForCatalog, onlyForSchema, onlyForTable);

            switch (type) {
                default: break;

                // 0-3 layer
                case MetadataKind.Catalogs:
                case MetadataKind.Schemas:
                case MetadataKind.Tables:
                case MetadataKind.SpInfos:
                    // Notifying the ConnectionCache and resetting the settings states happen under
                    // one lock, so another holder of the token never sees one without the other.
                    lock (typeLock) {
                        cache.Notify(type, part3[0], part3[1], part3[2]);
                        settings.ResetStates();
                    }
                    break;

                case MetadataKind.Columns: {
                        string key = BuildKey(part3[0], part3[1], part3[2]);

                        // The check outside the lock avoids taking it when the key is absent. The
                        // check inside repeats it because another thread may have removed the key
                        // in between.
                        if (columnCache.ContainsKey(key)) {
                            lock (typeLock) {
                                if (columnCache.ContainsKey(key)) {
                                    // Copy the collection then remove key from the copy
                                    KeyValueMap<string, ExpiringValue> temp = (KeyValueMap<string, ExpiringValue>)columnCache.Clone();
                                    temp.k(key);

                                    // The copy is modified and then published by replacing the
                                    // field, so code still holding the previous map sees it
                                    // unchanged.
                                    columnCache = temp;
                                }
                            }
                        }
                    }
                    break;

                case MetadataKind.Indexes: {
                        string key = BuildKey(part3[0], part3[1], part3[2]);

                        if (indexCache.ContainsKey(key)) {
                            lock (typeLock) {
                                if (indexCache.ContainsKey(key)) {
                                    // Copy the collection then remove key from the copy
                                    KeyValueMap<string, ExpiringValue> temp = (KeyValueMap<string, ExpiringValue>)indexCache.Clone();
                                    temp.k(key);

                                    indexCache = temp;
                                }
                            }
                        }
                    }
                    break;

                case MetadataKind.SpParameterInfos: {
                        string key = BuildKey(part3[0], part3[1], part3[2]);

                        if (procedureParameterCache.ContainsKey(key)) {
                            lock (typeLock) {
                                if (procedureParameterCache.ContainsKey(key)) {
                                    // Copy the collection then remove key from the copy
                                    KeyValueMap<string, ExpiringValue> temp = (KeyValueMap<string, ExpiringValue>)procedureParameterCache.Clone();
                                    temp.k(key);

                                    procedureParameterCache = temp;
                                }
                            }
                        }
                    }
                    break;

                case MetadataKind.PrimaryKeys: {
                        string key = BuildKey(part3[0], part3[1], part3[2]);

                        if (primaryKeyCache.ContainsKey(key)) {
                            lock (typeLock) {
                                if (primaryKeyCache.ContainsKey(key)) {
                                    // Copy the collection then remove key from the copy
                                    KeyValueMap<string, ExpiringValue> temp = (KeyValueMap<string, ExpiringValue>)primaryKeyCache.Clone();
                                    temp.k(key);

                                    primaryKeyCache = temp;
                                }
                            }
                        }
                    }
                    break;

                case MetadataKind.ExportedKeys: {
                        string key = BuildKey(part3[0], part3[1], part3[2]);

                        if (exportedKeyCache.ContainsKey(key)) {
                            lock (typeLock) {
                                if (exportedKeyCache.ContainsKey(key)) {
                                    // Copy the collection then remove key from the copy
                                    KeyValueMap<string, ExpiringValue> temp = (KeyValueMap<string, ExpiringValue>)exportedKeyCache.Clone();
                                    temp.k(key);

                                    exportedKeyCache = temp;
                                }
                            }
                        }
                    }
                    break;


                case MetadataKind.ImportedKeys: {
                        string key = BuildKey(part3[0], part3[1], part3[2]);

                        if (importedKeyCache.ContainsKey(key)) {
                            lock (typeLock) {
                                if (importedKeyCache.ContainsKey(key)) {
                                    // Copy the collection then remove key from the copy
                                    KeyValueMap<string, ExpiringValue> temp = (KeyValueMap<string, ExpiringValue>)importedKeyCache.Clone();
                                    temp.k(key);

                                    importedKeyCache = temp;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        public void ResetStore() {
            cache.ResetTimestamp();
        }

        /// <summary>
        /// Gets an object used as a lock for the specified <paramref name="objectType"/>, <paramref name="onlyForCatalog"/>,
        /// <paramref name="onlyForSchema"/>, and <paramref name="onlyForTable"/>
        /// </summary>
        /// <param name="objectType">Indicates the object type that will be locked</param>
        /// <param name="onlyForCatalog">Storage catalog at key level</param>
        /// <param name="onlyForSchema">Storage schema at key level</param>
        /// <param name="onlyForTable">Storage table at key level</param>
        /// <returns></returns>
        public object GetLockObject(MetadataKind objectType, string onlyForCatalog, string onlyForSchema, string onlyForTable) {
            // Load locking uses one object for all names, shared with scoped copies.
            if (objectType == MetadataKind.LoadMetadataInfo)
            {
                return loadLock;
            }

            string[] part3 = NormalizeKeyParts(objectType, onlyForCatalog, onlyForSchema, onlyForTable);
            string key = BuildKey(part3[0], part3[1], part3[2]);
            // Double-checked creation: the outer check avoids locking when the lock object already
            // exists, and the inner check inside the lock makes two racing callers end up with the
            // same object.
            if (!lockObjects.ContainsKey(key))
            {
                lock (lockObjects)
                {
                    if (!lockObjects.ContainsKey(key))
                    {
                        lockObjects.x(key, new object());
                    }
                }
            }

            // The key does not include the kind, so Columns and Indexes requests for the same
            // table, for example, receive the same lock object.
            return lockObjects.J(key);
        }

        /// <summary>
        /// All arguments are ignored; the same token is returned for every request.
        /// </summary>
        public object GetSyncToken(MetadataKind objectType, string onlyForCatalog, string onlyForSchema, string onlyForTable) {
            return syncToken;
        }

        /// <summary>
        /// Only Tables changes anything, and it sets CatalogState. Other kinds are ignored.
        /// </summary>
        public void SetPolicy(MetadataKind type, CacheScope value) {
            if (type == MetadataKind.Tables) {
                settings.CatalogState = value;
            }
        }

        /// <summary>
        /// BeginScope and EndScope adjust scopeDepth by one each, without bounds checks, so calls
        /// are expected to come in matching pairs.
        /// </summary>
        public void BeginScope() {
            scopeDepth++;
        }

        public void EndScope() {
            scopeDepth--;
        }
        #endregion

        #region "Internal usage functions"

        /// <summary>
        /// Every store builds a new ExpiringValue stamped via Clock.Y(), so each key's age is
        /// measured from its own last store, not from the first load.
        /// </summary>
        void StoreColumns(string key, ColumnInfo[] value) {
            ExpiringValue item = new ExpiringValue();
            item.Q = value;
            item.timestamp = Clock.Y();

            columnCache.x(key, item);
        }

        void StoreIndexes(string key, IndexInfo[] value) {
            ExpiringValue item = new ExpiringValue();
            item.Q = value;
            item.timestamp = Clock.Y();

            indexCache.x(key, item);
        }

        void StoreProcedureParameters(string key, SpParameterInfo[] value) {
            ExpiringValue item = new ExpiringValue();
            item.Q = value;
            item.timestamp = Clock.Y();

            procedureParameterCache.x(key, item);
        }

        void StorePrimaryKeys(string key, PrimaryKeyInfo[] value) {
            ExpiringValue item = new ExpiringValue();
            item.Q = value;
            item.timestamp = Clock.Y();

            primaryKeyCache.x(key, item);
        }

        /// <summary>
        /// type selects the map: 1 for exported keys and 2 for imported keys. Any other value
        /// builds the entry but stores it nowhere.
        /// </summary>
        void StoreForeignKeys(string key, int type, ForeignKeyInfo[] foreignKeys) {

            ExpiringValue item = new ExpiringValue();
            item.Q = foreignKeys;
            item.timestamp = Clock.Y();


            if (type == 1) {
                exportedKeyCache.x(key, item);
            }
            else if (type == 2) {
                importedKeyCache.x(key, item);
            }
        }

        /// <summary>
        /// Once the catalog list is Full it keeps that state; calls with other values are ignored
        /// until something else changes it.
        /// </summary>
        void SetCatalogsState(CacheScope val) {
            if (cache.State != CacheScope.Full) {
                cache.State = val;
            }
        }

        /// <summary>
        /// With a null catalog, every cached catalog gets the same treatment. An unknown named
        /// catalog is skipped quietly.
        /// </summary>
        void SetSchemasState(string catalog, CacheScope val) {
            if (catalog == null) {
                ItemList2<CatalogCache> cats = cache.GetCatalogs();

                for (int i = 0; i < cats.tG(); i++) {
                    CatalogCache rec = cats.yG(i);
                    // Like the catalog list, a catalog whose schema state is already Full is left
                    // as it is.
                    if (rec.State != CacheScope.Full) {
                        rec.State = val;
                    }
                }
            }
            else {
                CatalogCache rec = cache.GetCatalog(catalog);

                if (rec != null && rec.State != CacheScope.Full) {
                    rec.State = val;
                }
            }
        }

        /// <summary>
        /// Unlike the schema and catalog helpers, this forwards the value without checking for
        /// Full; ResetTables decides what to do with it.
        /// </summary>
        public void RefreshItems(string catalog, string schema, string[] tableTypes, CacheScope val) {
            if (catalog == null) {
                ItemList2<CatalogCache> cats = cache.GetCatalogs();

                for (int i = 0; i < cats.tG(); i++) {
                    cats.yG(i).ResetTables(schema, tableTypes, val);
                }
            }
            else {
                CatalogCache rec = cache.GetCatalog(catalog);

                if (rec != null) {
                    rec.ResetTables(schema, tableTypes, val);
                }
            }
        }

        /// <summary>
        /// A null catalog applies the procedure state to every cached catalog; a named catalog
        /// missing from the cache is skipped.
        /// </summary>
        void SetProceduresState(string catalog, string schema, CacheScope val) {
            if (catalog == null) {
                ItemList2<CatalogCache> recs = cache.GetCatalogs();

                for (int i = 0; i < recs.tG(); i++) {
                    recs.yG(i).SetState(schema, val);
                }

            }
            else {

                CatalogCache rec = cache.GetCatalog(catalog);

                if (rec != null) {
                    rec.SetState(schema, val);
                }

            }
        }

        /// <summary>
        /// Precedence is the row's own catalog, then the requested catalog, then the default. For
        /// example (“sales”, "") gives "sales", ("sales","hr") gives "hr", and (null,null) gives
        /// defaultCatalog.
        /// </summary>
        string ResolveCatalog(string onlyForCatalog, string actualCatalog) {
            string curCatalog = actualCatalog;

            if (StringUtil.IsNullOrEmpty(actualCatalog))
                curCatalog = onlyForCatalog;

            if (StringUtil.IsNullOrEmpty(curCatalog))
                curCatalog = defaultCatalog;

            return curCatalog;
        }

        /// <summary>
        /// Same precedence as ResolveCatalog, applied to schemas with defaultSchema as the last
        /// resort.
        /// </summary>
        string ResolveSchema(string onlyForSchema, string actualSchema) {
            string curSchema = actualSchema;

            if (StringUtil.IsNullOrEmpty(actualSchema))
                curSchema = onlyForSchema;

            if (StringUtil.IsNullOrEmpty(curSchema))
                curSchema = defaultSchema;

            return curSchema;
        }

        /// <summary>
        /// Trims names to the depth each kind is keyed at, so lock and invalidation keys line up
        /// with how entries are stored. For example Tables with ("db",null,"T") yields ["db",
        /// defaultSchema, null].
        /// </summary>
        string[] NormalizeKeyParts(MetadataKind objectType, string onlyForCatalog, string onlyForSchema, string onlyForTable) {
            switch (objectType) {
                // 0 layer
                case MetadataKind.Catalogs:
                    onlyForTable = null;
                    onlyForSchema = null;
                    onlyForCatalog = null;
                    break;

                // A Schemas key carries only the catalog, defaulted when null, so all schema work
                // for one catalog shares one key.
                case MetadataKind.Schemas:
                    onlyForCatalog = onlyForCatalog != null ? onlyForCatalog : defaultCatalog;
                    onlyForTable = null;
                    onlyForSchema = null;
                    break;

                // 1 layer
                case MetadataKind.Tables:
                // Table and procedure lists are per catalog and schema; the table part is dropped
                // so that one key covers the whole list.
                case MetadataKind.SpInfos:
                    onlyForCatalog = onlyForCatalog != null ? onlyForCatalog : defaultCatalog;
                    onlyForSchema = onlyForSchema != null ? onlyForSchema : defaultSchema;
                    onlyForTable = null;

                    break;

                // 3 layer
                case MetadataKind.Columns:
                case MetadataKind.Indexes:
                case MetadataKind.PrimaryKeys:
                case MetadataKind.ExportedKeys:
                case MetadataKind.ImportedKeys:
                case MetadataKind.SpParameterInfos:
                // Every other kind, including any not listed, keeps the table name and defaults
                // only null catalog and schema. Empty strings are kept as they are, unlike in
                // ResolveCatalog.
                default:
                    onlyForCatalog = onlyForCatalog != null ? onlyForCatalog : defaultCatalog;
                    onlyForSchema = onlyForSchema != null ? onlyForSchema : defaultSchema;
                    break;
            }

            return new string[] { onlyForCatalog, onlyForSchema, onlyForTable };
        }

        #endregion
    }
}
