/*
 * Serves database schema metadata (catalogs, schemas, tables, procedures, columns, indexes, keys
 * and procedure parameters) from an in-memory SchemaCache2 that is shared by every instance whose
 * upper-cased connection string matches. Each operation first resolves its container through
 * GetContainer, which lazily creates one per key in the static caches map under cachesLock. Get
 * methods throw MetadataException when the container's IsLoaded check reports true for the
 * relevant kind; otherwise they return the stored array or null. Set and Load methods store
 * results and record how complete they are with CacheScope.Complete or Partial, while LoadObjects
 * and LoadIndexes discard cached data.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Resources;

namespace DataAccess
{
    /// <summary>
    /// Caching layer over a SchemaMetadataProvider; all cached data lives in SchemaCache2
    /// containers, so the fields here hold only configuration, the key that selects a container,
    /// and grouping state.
    /// </summary>
    sealed class SqlMetadataCache : SchemaMetadataProvider, ICacheStore, IMetadataLoader
    {
        /// <summary>
        /// Duration passed to every SchemaCache2 this instance creates; it is read once in the
        /// constructor from the schemacacheduration property, with 3600 as the fallback.
        /// </summary>
        int cacheDuration;
        /// <summary>
        /// Key of the table most recently seen by GroupColumnsByTable; it persists across calls and
        /// is never reset, so the first column of a later batch is compared against the previous
        /// batch's last table.
        /// </summary>
        string currentTableKey;

        /// <summary>
        /// May be null, in which case Log does nothing.
        /// </summary>
        ILogger logger;
        protected internal ProviderConnection connection;
        protected internal string cacheKey;

        /// <summary>
        /// Shared by every instance in the process, so two connections with the same key read and
        /// write the same container. GetContainer reads it without the lock on its fast path, and
        /// LoadIndexes replaces the whole map.
        /// </summary>
        static KeyValueMap<String, SchemaCache2> caches = new KeyValueMap<string, SchemaCache2>();
        // Every write to caches locks on this object, since caches itself is replaced.
        static readonly Object cachesLock = new Object();

        /// <summary>
        /// The host must be a ProviderConnection, or the cast throws InvalidCastException. The
        /// connection field is assigned first because GetCacheDuration and GetCacheKey both read
        /// it.
        /// </summary>
        public SqlMetadataCache(IConnectionHost cache)
            : base(cache)
        {
            connection = (ProviderConnection) cache;
            cacheDuration = GetCacheDuration(3600);
            cacheKey = GetCacheKey();
            logger = cache.GetLogger();
        }
        
       /// <summary>
       /// Calls BeginScope on the container for this key only if one exists; if there is none,
       /// nothing happens and no container is created.
       /// </summary>
       public override void LoadCapabilities()
       {
            lock (cachesLock) {
                 if (caches.ContainsKey(cacheKey)) caches.J(cacheKey).BeginScope();
            } 
       }
        
       /// <summary>
       /// Calls EndScope on the container for this key under the same conditions as
       /// LoadCapabilities: it does nothing when no container exists.
       /// </summary>
       public override void Reset() 
       {
            lock (cachesLock) {
                 if (caches.ContainsKey(cacheKey)) caches.J(cacheKey).EndScope();
            } 
       }

        /// <summary>
        /// Returns the same constant on every call, regardless of what the cache holds.
        /// </summary>
        public override long GetCacheStamp()
        {
            return IntegerLimits.MaximumValue;
        }

        /// <summary>
        /// Drops cached metadata at the level named by ownership. The comparisons are
        /// case-sensitive, and a null ownership throws NullReferenceException at the first Equals.
        /// Unrecognised ownership or objectType values leave the cache untouched.
        /// </summary>
        public override void LoadObjects(string catalogName, string schemaName,
            string tableName, string ownership, string objectType)
        {
            Log(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", tableName, objectType, catalogName, schemaName);

            // GetContainer adds an entry for cacheKey if none existed, so the ROOT branch below
            // finds one unless caches was replaced in between.
            SchemaCache2 cache = GetContainer();
            if (ownership .Equals("ROOT")) {
                lock (cachesLock) {
                    if (caches.ContainsKey(cacheKey)) {
                        SchemaCache2 newScz = caches.J(cacheKey);
                        //create new cache to use, don't clear current one because might be in use
                        caches.x(cacheKey, newScz.CreateScoped(connection, cacheDuration));
                    }
                }
            } else if (ownership .Equals("CATALOG") ||
                ownership.Equals("SCHEMA")) {
                // CATALOG and SCHEMA both invalidate the catalog kind with null names and then
                // reset the whole store; the passed names are not used.
                cache.Invalidate(MetadataKind.Catalog, null, null, null);
                cache.ResetStore();
            } else if (StringSlicer.o(ownership, "TABLE")) {
                if (objectType.Equals("COLUMNS")) {
                    cache.Invalidate(MetadataKind.Column, catalogName, schemaName, tableName);
                } else if (objectType.Equals("INDEXES")) {
                    cache.Invalidate(MetadataKind.Index, catalogName, schemaName, tableName);
                } else if (objectType.Equals("PRIMARYKEYS")) {
                    cache.Invalidate(MetadataKind.PrimaryKey, catalogName, schemaName, tableName);
                } else if (objectType.Equals("IMPORTED_FOREIGNKEYS")) {
                    cache.Invalidate(MetadataKind.ImportedForeignKey, catalogName, schemaName, tableName);
                } else if (objectType.Equals("EXPORTED_FOREIGNKEYS")) {
                    cache.Invalidate(MetadataKind.ExportedForeignKey, catalogName, schemaName, tableName);
                } else if (objectType.Equals("*")) {
                    // "*" invalidates all five table-level kinds for the named table, which is the
                    // same as issuing each single-kind request in turn.
                    cache.Invalidate(MetadataKind.Column, catalogName, schemaName, tableName);
                    cache.Invalidate(MetadataKind.Index, catalogName, schemaName, tableName);
                    cache.Invalidate(MetadataKind.PrimaryKey, catalogName, schemaName, tableName);
                    cache.Invalidate(MetadataKind.ImportedForeignKey, catalogName, schemaName, tableName);
                    cache.Invalidate(MetadataKind.ExportedForeignKey, catalogName, schemaName, tableName);
                }
            } else if (StringSlicer.o(ownership, "PROCEDURE"))
            {
                // For procedures, tableName carries the procedure name.
                cache.Invalidate(MetadataKind.Parameter, catalogName, schemaName, tableName);
            }
        }

        /// <summary>
        /// Replaces the map for every key, not just this connection's, so all instances start over
        /// with new containers on their next GetContainer call. A container a caller already holds
        /// stays usable by that caller but is no longer reachable through caches.
        /// </summary>
        public override void LoadIndexes()
        {
            lock (cachesLock) {
                caches = new KeyValueMap<string, SchemaCache2>();
            }
            Log(2, "MemoryMetadataStorage ", "Reset cached objects.");
        }

       /// <summary>
       /// Catalogs, schemas, tables and procedures all gate on the catalog kind with null names
       /// rather than on their own kind. A null result is logged as a failure and returned as null,
       /// not as an empty array.
       /// </summary>
       public override CatalogInfo[] GetCatalogs()
       {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Catalog, null, null, null)) {
                throw new MetadataException("Expired", "Catalogs");
            }
            CatalogInfo[] catalogs = cache.GetCatalogs();
            if (catalogs != null)
                Log(3, "Retrieved cached catalogs, count: {0}.", StringUtil.ay(catalogs.Length));
            else
                Log(3, "Retrieved cached catalogs failed.");
            return catalogs;
        }

        /// <summary>
        /// Marks the catalog list as complete after storing it. A null array throws at
        /// schemas.Length in the log call, after the store has already happened.
        /// </summary>
        public override void SetCatalogs(CatalogInfo[] schemas) 
        {
            SchemaCache2 cache = GetContainer();
            cache.AddCatalogs(schemas);
            cache.RefreshCache(MetadataKind.Catalog, null, null, null, CacheScope.Complete);
            Log(3, "Cached catalogs, count: {0}.", StringUtil.ay(schemas.Length));
        }

        public override SchemaInfo[] GetSchemas(string catalogName)
        {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Catalog, null, null, null)) {
                throw new MetadataException("Expired", "Schemas");
            }
            SchemaInfo[] schemas = cache.GetSchemas(catalogName);
            if (schemas != null)
                Log(3, "Retrieved cached schemas for '{0}', cached count: {1}.", catalogName, StringUtil.ay(schemas.Length));
            else
                Log(3, "Retrieved cached schemas for '{0}' failed.", catalogName);
            return schemas;
        }

        /// <summary>
        /// The schema list for catalogName is always marked complete, even when result is empty.
        /// The catalog list is touched only when schemas were found: with catalogName "main" on a
        /// server that supports multiple catalogs it becomes Partial, and with a null catalogName
        /// or no catalog support it becomes Complete.
        /// </summary>
        public override void SetSchemas(string catalogName, SchemaInfo[] result) 
        {
            SchemaCache2 cache = GetContainer();
            if (result.Length > 0) {
                bool supportsCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
                cache.AddSchemas(catalogName, result);
                cache.RefreshCache(MetadataKind.Catalog, null, null, null, catalogName == null || !supportsCatalogs ? CacheScope.Complete : CacheScope.Partial);
            }
            cache.RefreshCache(MetadataKind.Schema, catalogName, null, null, CacheScope.Complete);
            Log(3, "Cached schemas for '{0}', count: {1}.", catalogName, StringUtil.ay(result.Length));
        }

        public override TableInfo[] GetTables(String catalogName, String schemaName, String tableName, String[] tableTypes) 
        {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Catalog, null, null, null)) {
                throw new MetadataException("Expired", "Tables");
            }
            TableInfo[] tables = cache.GetTables(catalogName, schemaName, tableName, tableTypes);
            if (tables != null)
                Log(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(tables.Length));
            else
                Log(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.", catalogName, schemaName, tableName);
            return tables;
        }

        /// <summary>
        /// Non-empty results also update the catalog and schema scopes. Example: no multiple
        /// catalogs, multiple schemas supported, schemaName "dbo", tableName null. The catalog
        /// scope becomes Complete and schema "dbo" becomes Partial. SetPolicy is skipped because a
        /// schema was named, and the table entry is marked Complete because tableName is null.
        /// </summary>
        public override void SetTables(String catalogName, String schemaName,
            String tableName, String[] tableTypes, TableInfo[] result) 
        {
            SchemaCache2 cache = GetContainer();
            if (result.Length > 0) {
                cache.AddTables(catalogName, schemaName, result);
                // When StringUtil.IG returns above -1 for "Tables" within the QueryFullMetadata
                // option, both the catalog and schema scopes are marked complete outright, and
                // capability flags are not consulted.
                if (StringUtil.IG((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1) {
                    cache.RefreshCache(MetadataKind.Catalog, null, null, null, CacheScope.Complete);
                    cache.RefreshCache(MetadataKind.Schema, null, null, null, CacheScope.Complete);
                } else {
                    bool supportsCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
                    bool supportsSchemas = connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
                    cache.RefreshCache(MetadataKind.Catalog, null, null, null, supportsCatalogs ? CacheScope.Partial : CacheScope.Complete);
                    cache.RefreshCache(MetadataKind.Schema, catalogName, null, null, supportsSchemas ? CacheScope.Partial : CacheScope.Complete);
                    // The table policy becomes Complete only when no narrower filter applies:
                    // neither catalog nor schema is restricted (either unsupported or null), and
                    // there is no name or type filter.
                    if (!supportsCatalogs || catalogName == null) {
                        if (!supportsSchemas || schemaName == null) {
                            if (tableName == null && tableTypes == null) {
                                cache.SetPolicy(MetadataKind.Table, CacheScope.Complete);
                            }
                        }
                    }
                }
            }
            // Runs even for an empty result, so an empty lookup is still recorded. A name filter
            // makes the entry Partial.
            cache.RefreshCache(MetadataKind.Table, catalogName, schemaName, tableTypes, tableName == null ? CacheScope.Complete : CacheScope.Partial);
            Log(3, "Cached tables for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(result.Length));
        }

        /// <summary>
        /// Adds a single table and records it as a Partial entry keyed by its own table type, so it
        /// never claims the full table list is cached.
        /// </summary>
        public override void LoadTable(TableInfo tableInfo)
        {
            SchemaCache2 cache = GetContainer();
            string catalogName = tableInfo.GetCatalogName();
            string schemaName = tableInfo.GetSchemaName();
            cache.AddTables(catalogName, schemaName, new TableInfo[] { tableInfo });
            cache.RefreshCache(MetadataKind.Table, catalogName, schemaName, new string[] { tableInfo.GetTableType() }, CacheScope.Partial);
            Log(3, "Cached specified table '{0}.{1}.{2}'.", tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
        }

       public override SpInfo[] GetProcedures(string catalogName, string schemaName,
       string procedureName) 
       {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Catalog, null, null, null)) {
                throw new MetadataException("Expired", "Procedures");
            }
            SpInfo[] procedures = cache.GetProcedures(catalogName, schemaName, procedureName);
            if (procedures != null)
                Log(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", catalogName, schemaName, procedureName, StringUtil.ay(procedures.Length));
            else
                Log(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.", catalogName, schemaName, procedureName);
            return procedures;
        }

        /// <summary>
        /// Unlike SetTables, this stores the procedures without checking whether result is empty,
        /// and it leaves the catalog and schema scopes untouched.
        /// </summary>
        public override void SetProcedures(string catalogName, string schemaName,
            string procedureName, SpInfo[] result) 
        {
            SchemaCache2 cache = GetContainer();
            cache.AddProcedures(catalogName, schemaName, result);
            cache.RefreshCache(MetadataKind.Procedure, catalogName, schemaName, null, procedureName == null ? CacheScope.Complete : CacheScope.Partial);
            Log(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, procedureName, StringUtil.ay(result.Length));

        }

        public override ColumnInfo[] GetColumns(string catalogName, string schemaName,
            string tableName) 
        {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Column, catalogName, schemaName, tableName)) {
                throw new MetadataException("Expired", "Columns");
            }
            ColumnInfo[] columns = cache.GetColumns(catalogName, schemaName, tableName);
            if (columns != null)
                Log(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(columns.Length));
            else
                Log(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.", catalogName, schemaName, tableName);
            return columns;
        }

        /// <summary>
        /// Columns are split by table when StringUtil.IG returns above -1 for "Columns" in
        /// QueryFullMetadata, or otherwise when AllowListExtraColumns is true. Splitting stores an
        /// entry for every table found in the array. Without splitting, the whole array is stored
        /// under the given names.
        /// </summary>
        public override void SetColumns(string catalogName, string schemaName,
            string tableName, ColumnInfo[] columns) 
        {
            SchemaCache2 cache = GetContainer();
            bool parseColumns;
            if (StringUtil.IG((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
                parseColumns = true;
            } else {
                parseColumns = connection.GetBoolOption(DbOptions.AllowListExtraColumns, false);
            }
            if (parseColumns) {
                SplitColumnsByTable(columns, cache, catalogName, schemaName, tableName);
            } else {
                cache.SetColumns(catalogName, schemaName, tableName, columns);
            }
            Log(3, "Cached columns for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(columns.Length));
        }

        /// <summary>
        /// Uses the same split rule as SetColumns, but takes the catalog, schema and name from the
        /// SqlTable rather than from parameters.
        /// </summary>
        public override void LoadColumns(SqlTable table, ColumnInfo[] columns) 
        {
            SchemaCache2 cache = GetContainer();
            bool parseColumns;
            if (StringUtil.IG((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
                parseColumns = true;
            } else {
                parseColumns = connection.GetBoolOption(DbOptions.AllowListExtraColumns, false);
            }
            String catalogName = table.GetCatalog();
            String schemaName = table.GetSchema();
            String tableName = table.GetName();

            if (parseColumns) {
                SplitColumnsByTable(columns, cache, catalogName, schemaName, tableName);
            } else {
                cache.SetColumns(catalogName, schemaName, tableName, columns);
            }
            Log(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(columns.Length));
        }

        /// <summary>
        /// Gated on the parameter kind, but the exception carries the label "Procedures".
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(String catalogName, String schemaName, String procedureName) 
        {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Parameter, catalogName, schemaName, procedureName)) {
                throw new MetadataException("Expired", "Procedures");
            }
            SpParameterInfo[] parameters = cache.GetProcedureParameters(catalogName, schemaName, procedureName);
            if (parameters != null)
                Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, procedureName, StringUtil.ay(parameters.Length));
            else
                Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalogName, schemaName, procedureName);
            return parameters;
        }

        /// <summary>
        /// Primary keys, indexes, foreign keys and procedure parameters are stored directly,
        /// without a RefreshCache call, unlike tables and procedures.
        /// </summary>
        public override void SetProcedureParameters(String catalogName, String schemaName,
            String procedureName, SpParameterInfo[] parameters) 
        {
            SchemaCache2 cache = GetContainer();
            cache.SetProcedureParameters(catalogName, schemaName, procedureName, parameters);
            Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, procedureName, StringUtil.ay(parameters.Length));
        }

        public override IndexInfo[] GetIndexes(String catalogName, String schemaName,
            String tableName) 
        {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.Index, catalogName, schemaName, tableName)) {
                throw new MetadataException("Expired", "Indexes");
            }
            IndexInfo[] indexes = cache.GetIndexes(catalogName, schemaName, tableName);
            if (indexes != null)
                Log(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(indexes.Length));
            else
                Log(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.", catalogName, schemaName, tableName);
            return indexes;
        }

        public override PrimaryKeyInfo[] GetPrimaryKeys(String catalogName,
            String schemaName, String tableName) 
        {
            SchemaCache2 cache = GetContainer();
            if (cache.IsLoaded(MetadataKind.PrimaryKey, catalogName, schemaName, tableName)) {
                throw new MetadataException("Expired", "PrimaryKeys");
            }
            PrimaryKeyInfo[] pk = cache.GetPrimaryKeys(catalogName, schemaName, tableName);
            if (pk != null)
                Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(pk.Length));
            else
                Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", catalogName, schemaName, tableName);
            return pk;
        }

        public override void SetPrimaryKeys(String catalogName, String schemaName,
            String tableName, PrimaryKeyInfo[] result) 
        {
            SchemaCache2 cache = GetContainer();
            cache.SetPrimaryKeys(catalogName, schemaName, tableName, result);
            Log(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(result.Length));
        }

        public override ForeignKeyInfo[] GetForeignKeys(String catalogName,
            String schemaName, String tableName, int fkType) 
        {
            SchemaCache2 cache = GetContainer();
            // An fkType of 1 selects imported keys and every other value selects exported keys.
            // SetForeignKeys passes the raw fkType through to the container instead of mapping it
            // here.
            MetadataKind objectType = (fkType == 1) ? MetadataKind.ImportedForeignKey : MetadataKind.ExportedForeignKey;
            if (cache.IsLoaded(objectType, catalogName, schemaName, tableName)) {
                throw new MetadataException("Expired", "ForeignKeys");
            }
            ForeignKeyInfo[] fk = cache.GetForeignKeys(catalogName, schemaName, tableName,
                objectType);
            if (fk != null)
                Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(fk.Length));
            else
                Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", catalogName, schemaName, tableName);
            return fk;
        }

       public override void SetIndexes(String catalogName, String schemaName,
       String tableName, IndexInfo[] result) 
       {
            SchemaCache2 cache = GetContainer();
            cache.SetIndexes(catalogName, schemaName, tableName, result);
            Log(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(result.Length));
        }

        public override void SetForeignKeys(String catalogName, String schemaName,
            String tableName, int fkType, ForeignKeyInfo[] result) 
        {
            SchemaCache2 cache = GetContainer();
            cache.SetForeignKeys(catalogName, schemaName, tableName, fkType, result);
            Log(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalogName, schemaName, tableName, StringUtil.ay(result.Length));
        }

        /// <summary>
        /// Maps an ownership string to a lock object from the container. The matches are exact and
        /// case-sensitive, unknown strings return null, and ROOT is accepted here but not by
        /// LookupObject.
        /// </summary>
        public override object LookupEntry(String ownership, String catalogName, String schemaName,
            String tableName) 
        {
            SchemaCache2 cache = GetContainer();
            if ("ROOT".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Root, catalogName, schemaName, tableName);
            if ("CATALOG".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Catalog, catalogName, schemaName, tableName);
            if ("SCHEMA".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Schema, catalogName, schemaName, tableName);
            if ("TABLE".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Table, catalogName, schemaName, tableName);
            if ("VIEW".Equals(ownership))
                return cache.GetLockObject(MetadataKind.View, catalogName, schemaName, tableName);
            if ("PROCEDURE".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Procedure, catalogName, schemaName, tableName);
            if ("COLUMNS".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Column, catalogName, schemaName, tableName);
            if ("INDEXES".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Index, catalogName, schemaName, tableName);
            if ("PARAMETERS".Equals(ownership))
                return cache.GetLockObject(MetadataKind.Parameter, catalogName, schemaName, tableName);
            if ("PRIMARYKEYS".Equals(ownership))
                return cache.GetLockObject(MetadataKind.PrimaryKey, catalogName, schemaName, tableName);
            if ("IMPORTED_FOREIGNKEYS".Equals(ownership))
                return cache.GetLockObject(MetadataKind.ImportedForeignKey, catalogName, schemaName, tableName);
            if ("EXPORTED_FOREIGNKEYS".Equals(ownership))
                return cache.GetLockObject(MetadataKind.ExportedForeignKey, catalogName, schemaName, tableName);
            return null;
        }

        /// <summary>
        /// Follows the same mapping as LookupEntry but returns GetSyncToken results; ROOT and
        /// unknown strings yield null.
        /// </summary>
        public override object LookupObject(String ownership, String catalogName,
            String schemaName, String tableName) 
        {
            SchemaCache2 cache = GetContainer();
            if ("CATALOG".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Catalog, catalogName, schemaName, tableName);
            if ("SCHEMA".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Schema, catalogName, schemaName, tableName);
            if ("TABLE".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Table, catalogName, schemaName, tableName);
            if ("VIEW".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.View, catalogName, schemaName, tableName);
            if ("PROCEDURE".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Procedure, catalogName, schemaName, tableName);
            if ("COLUMNS".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Column, catalogName, schemaName, tableName);
            if ("INDEXES".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Index, catalogName, schemaName, tableName);
            if ("PARAMETERS".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.Parameter, catalogName, schemaName, tableName);
            if ("PRIMARYKEYS".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.PrimaryKey, catalogName, schemaName, tableName);
            if ("IMPORTED_FOREIGNKEYS".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.ImportedForeignKey, catalogName, schemaName, tableName);
            if ("EXPORTED_FOREIGNKEYS".Equals(ownership))
                return cache.GetSyncToken(MetadataKind.ExportedForeignKey, catalogName, schemaName, tableName);
            return null;
        }

        /// <summary>
        /// Returns i when the property is empty or when StringUtil.Kh throws ProviderException,
        /// which is logged at level 3. Other exception types propagate to the constructor.
        /// </summary>
        int GetCacheDuration(int i)
        {
            string schemaCacheDuration = connection.GetConnectionProperty("schemacacheduration");
            if (!StringUtil.IsNullOrEmpty(schemaCacheDuration)) {
                try {
                    return StringUtil.Kh(schemaCacheDuration, i);
                } catch (ProviderException) {
                    connection.LogEvent(3, LogEntry2.MetaCache, "The QueryCache property requires a numeric value.", new object[0]);
                }
            }
            return i;
        }
        
        /// <summary>
        /// Builds the key once and stores it in cacheKey; after that, the stored value is returned
        /// without rebuilding.
        /// </summary>
        string GetCacheKey()
        {
            if (StringUtil.IsNullOrEmpty(cacheKey)) {
                cacheKey = BuildCacheKey();
            }
            return cacheKey;
        }
        
        string BuildCacheKey()
        {
            // Upper-casing makes connection strings that differ only in letter case share one
            // container.
            return connection.GetOAuthConnectionString().ToUpper();
        }

        /// <summary>
        /// The fast path reads the map without taking the lock. On a miss, it locks, checks again
        /// so that two racing callers end up with the same container, and only then creates one.
        /// The new container is bound to this instance's connection and duration, and later
        /// instances with the same key reuse it.
        /// </summary>
        internal SchemaCache2 GetContainer()
        {
            String dbkey = GetCacheKey();
            SchemaCache2 cache = caches.J(dbkey);
            if (cache != null)
                return cache;
            lock (cachesLock) {
                if (caches.ContainsKey(dbkey))
                    return caches.J(dbkey);

                cache = new SchemaCache2(connection, cacheDuration);
                caches.x(dbkey, cache);
                return cache;
            }
        }
       
        /// <summary>
        /// Groups the columns by table and, when cache is not null, stores each group under its
        /// first column's catalog, schema and table. It then returns the groups that pass every
        /// non-empty filter, where each filter is checked with StringUtil.Iq against the first
        /// column's value.
        /// </summary>
        ColumnInfo[] SplitColumnsByTable(ColumnInfo[] fields, SchemaCache2 cache, String catalogName,
            String schemaName, String tableName) 
        {
            ItemList2<ColumnInfo> list =
                new ItemList2<ColumnInfo>();

            GroupedDictionary<String, ItemList2<ColumnInfo>> tablesMap = GroupColumnsByTable(fields);
            foreach (string key in tablesMap.Keys) {
                ItemList2<ColumnInfo> columns = tablesMap.yj(key);
                if (cache != null) {
                    cache.SetColumns(columns.yG(0).GetCatalogName(),
                        columns.yG(0).GetSchemaName(),
                        columns.yG(0).GetTableName(),
                        columns.T(typeof(ColumnInfo)));
                }

                if (StringUtil.IsNullOrEmpty(catalogName) ||
                    StringUtil.Iq(columns.yG(0).GetCatalogName(), catalogName)) {
                    if (StringUtil.IsNullOrEmpty(schemaName) ||
                        StringUtil.Iq(columns.yG(0).GetSchemaName(), schemaName)) {
                        if (StringUtil.IsNullOrEmpty(tableName) ||
                            StringUtil.Iq(columns.yG(0).GetTableName(), tableName)) {
                            list.Y(columns);
                        }
                    }
                }
            }
            return list.T(typeof(ColumnInfo));
        }

        /// <summary>
        /// The map compares keys with the current culture ignoring case. Only a change of table
        /// between consecutive columns rebuilds currentTableKey, so a run of columns from one table
        /// costs a single BuildKey call.
        /// </summary>
        GroupedDictionary<string, ItemList2<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] fields)
        {
            GroupedDictionary<String, ItemList2<ColumnInfo>> tablesMap = 
                new GroupedDictionary<String, ItemList2<ColumnInfo>>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
            foreach (ColumnInfo column in fields) {
                if (this.currentTableKey == null) {
                    this.currentTableKey = SchemaCache2.BuildKey(
                        column.GetCatalogName(),
                        column.GetSchemaName(),
                        column.GetTableName());
                } else if (IsDifferentTable(column.GetCatalogName(),
                    column.GetSchemaName(),
                    column.GetTableName())) {
                    this.currentTableKey = SchemaCache2.BuildKey(
                        column.GetCatalogName(),
                        column.GetSchemaName(),
                        column.GetTableName());
                }

                if (tablesMap.ContainsKey(this.currentTableKey)) {
                    tablesMap.yj(this.currentTableKey).Add(column);
                } else {
                    ItemList2<ColumnInfo> list =
                        new ItemList2<ColumnInfo>();
                    list.Add(column);
                    tablesMap.XB(this.currentTableKey, list);
                }
            }
            return tablesMap;
        }

        /// <summary>
        /// Compares the name parts against currentTableKey from the end backwards: table first,
        /// then schema, then catalog. Each key character must equal the upper-cased name character,
        /// and '\0' characters in the key are skipped. Example: with a key ending "ORDERS" and
        /// table "orders", all six characters match and the scan moves on.
        /// </summary>
        bool IsDifferentTable(String catalog, String schema, String table) 
        {
            int i = table.Length - 1;
            int j = this.currentTableKey.Length - 1;

            // Running out of key characters before the name is exhausted means the key is shorter
            // than the name, which counts as a different table.
            while (i >= 0) {
                if (j < 0)
                    return true;
                char c = this.currentTableKey[j];
                if (c == '\0') {
                    j--;
                } else if (c != Char.ToUpper(table[i])) {
                    return true;
                } else {
                    i--;
                    j--;
                }
            }

            // With no schema, the tables match only when the key holds nothing but the table, or
            // the next key character is a '\0' separator (or j is at most 0).
            if (StringUtil.IsNullOrEmpty(schema)) {
                if (j > 0 && this.currentTableKey[j] != '\0')
                    return true;

                return false;
            }

            i = schema.Length - 1;

            while (i >= 0) {
                if (j < 0)
                    return true;
                char c = this.currentTableKey[j];
                if (c == '\0') {
                    j--;
                } else if (c != Char.ToUpper(schema[i])) {
                    return true;
                } else {
                    i--;
                    j--;
                }
            }

            // Applies the same end check as for the schema, for a key that carries no catalog
            // part.
            if (StringUtil.IsNullOrEmpty(catalog)) {
                if (j > 0 && this.currentTableKey[j] != '\0')
                    return true;

                return false;
            }

            i = catalog.Length - 1;

            while (i >= 0) {
                if (j < 0)
                    return true;
                char c = this.currentTableKey[j];
                if (c == '\0') {
                    j--;
                } else if (c != Char.ToUpper(catalog[i])) {
                    return true;
                } else {
                    i--;
                    j--;
                }
            }

            // Characters left in the key beyond the catalog, other than a separator, mean the key
            // names a different table.
            if (j > 0 && this.currentTableKey[j] != '\0')
                return true;

            return false;
        }

        /// <summary>
        /// Writes through the connection-scoped MetaMemoryStore channel and drops the message when
        /// no logger was supplied.
        /// </summary>
        private void Log(int level, string pattern, params object[] parameters) {
            if (logger != null) {
                logger.Log(level, (ILogModule)LogEntry2.MetaMemoryStore.WithChannel(connection.ii()), pattern, parameters);
            } 
        }
    }
}
