// What src/ODataProvider/DbMetadataStorage.cs (the metadata cache kept in SQL tables of the cache database) needs of its
// base and its connections. Its overrides name the members of MetadataCacheBase otherwise than MetadataCache
// does; each pair matches by the signature, the place in the list and what both do (087's MetaCache and its
// DbMetadataStorage, the readable twins): CreateTables is the store's start when a connection takes it (ReleaseCache; 087's
// ShutdownCache, whose base part CreateTables keeps here), CloseConnections its end (RefreshCache; 087's ReleaseCache),
// DeleteMetadata ClearCachedObjects, ClearAll VisitStart (087's Commit: all of ROOT cleared), GetCacheTimestamp
// GetCacheDuration, GetCached and PutCached the two lock objects (GetCachedMetadata/GetCachedMetadataList, the same order
// of arguments: "ROOT" first), CacheTable/CacheColumns VisitTableInfo/VisitTableColumns, GetFunctions/InsertRoutines the
// functions (GetProcedureColumns/SetProcedureList), Get/InsertProcedureParameters and Get/InsertFunctionParameters the
// parameters (GetParameters/SetParameters, GetParameterInfos/SetParameterInfos), Insert* the Set* of the same kind.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class MetadataCacheBase {
        /// <summary>The connection of the store (087's MetaCache m_context, DbMetadataStorage's base.conn).</summary>
        protected internal ODataConnection2 i;
        /// <summary>The connection's logger (087's m_logger, DbMetadataStorage's base.log).</summary>
        protected internal ILogger m;
        /// <summary>The table and view types of the connection (087's m_allTableTypes, read by CreateTables).</summary>
        protected internal ItemList2<string> DefaultTableTypes = new ItemList2<string>();
        private string defaultCatalog;
        private string defaultSchema;
        private bool supportsMultipleCatalogs;
        private bool supportsMultipleSchemas;
        private bool supportsOnlyCatalogOrSchema;

        /// <summary>Reads what the connection supports: one catalog or schema gives the default one, and the table and
        /// view types of the connection are kept (087's MetaCache.ShutdownCache, which its DbMetadataStorage calls first at
        /// the same place; the type extension is the connection's GetTableTypeExtension, "TABLE"/"VIEW" without it).</summary>
        public virtual void CreateTables() {
            supportsMultipleCatalogs = i.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
            supportsMultipleSchemas = i.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
            supportsOnlyCatalogOrSchema = i.GetBoolOption(DbOptions.SupportsOnlyCatalogOrSchema, false);
            if (!supportsMultipleCatalogs) {
                defaultCatalog = i.GetCatalogName();
            }
            if (!supportsMultipleSchemas) {
                defaultSchema = i.GetSchemaName();
            }
            ITableTypeExtension extension = i.GetTableTypeExtension();
            string[] tableTypes = extension != null ? extension.GetTableTypes() : new string[] { "TABLE" };
            string[] viewTypes = extension != null ? extension.GetViewTypes() : new string[] { "VIEW" };
            foreach (string type in tableTypes) {
                DefaultTableTypes.Add(type);
            }
            foreach (string type in viewTypes) {
                DefaultTableTypes.Add(type);
            }
        }

        /// <summary>The catalog of a metadata query: none when only schemas count, the default one for a missing catalog
        /// of a one-catalog source (087's MetaCache.GetQueryCatalog).</summary>
        protected internal string N(string catalog) {
            if (supportsMultipleSchemas && supportsOnlyCatalogOrSchema) {
                return null;
            }
            if (catalog == null && !supportsMultipleCatalogs) {
                return defaultCatalog;
            }
            return catalog;
        }

        /// <summary>The schema of a metadata query (087's MetaCache.GetQuerySchema, the mirror of N).</summary>
        protected internal string C(string schema) {
            if (supportsMultipleCatalogs && supportsOnlyCatalogOrSchema) {
                return null;
            }
            if (schema == null && !supportsMultipleSchemas) {
                return defaultSchema;
            }
            return schema;
        }

        // DbMetadataStorage's names of the members below (see the head of this file).
        public virtual void CloseConnections() { RefreshCache(); }
        public virtual void DeleteMetadata(string catalog, string schema, string name, string type, string subType) { ClearCachedObjects(catalog, schema, name, type, subType); }
        public virtual void ClearAll() { VisitStart(); }
        public virtual long GetCacheTimestamp() { return GetCacheDuration(); }
        public virtual object GetCached(string objectType, string catalog, string schema, string name) { return GetCachedMetadata(objectType, catalog, schema, name); }
        public virtual object PutCached(string objectType, string catalog, string schema, string name) { return GetCachedMetadataList(objectType, catalog, schema, name); }
        public virtual void CacheTable(TableInfo table) { VisitTableInfo(table); }
        public virtual void CacheColumns(SqlTable table, ColumnInfo[] columns) { VisitTableColumns(table, columns); }
        public virtual SpInfo[] GetFunctions(string catalog, string schema, string function) { return GetProcedureColumns(catalog, schema, function); }
        public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) { return GetParameters(catalog, schema, procedure); }
        public virtual SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) { return GetParameterInfos(catalog, schema, function); }
        public virtual void InsertCatalogs(CatalogInfo[] catalogs) { SetCatalogs(catalogs); }
        public virtual void InsertSchemas(string catalog, SchemaInfo[] schemas) { SetSchemas(catalog, schemas); }
        public virtual void InsertTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables) { SetTables(catalog, schema, table, tableTypes, tables); }
        public virtual void InsertProcedures(string catalog, string schema, string procedure, SpInfo[] procedures) { SetProcedures(catalog, schema, procedure, procedures); }
        public virtual void InsertRoutines(string catalog, string schema, string function, SpInfo[] functions) { SetProcedureList(catalog, schema, function, functions); }
        public virtual void InsertColumns(string catalog, string schema, string table, ColumnInfo[] columns) { SetColumns(catalog, schema, table, columns); }
        public virtual void InsertProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters) { SetParameters(catalog, schema, procedure, parameters); }
        public virtual void InsertFunctionParameters(string catalog, string schema, string function, SpParameterInfo[] parameters) { SetParameterInfos(catalog, schema, function, parameters); }
        public virtual void InsertIndexes(string catalog, string schema, string table, IndexInfo[] indexes) { SetIndexes(catalog, schema, table, indexes); }
        public virtual void InsertPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] primaryKeys) { SetPrimaryKeys(catalog, schema, table, primaryKeys); }
        public virtual void InsertForeignKeys(string catalog, string schema, string table, int direction, ForeignKeyInfo[] foreignKeys) { SetForeignKeys(catalog, schema, table, direction, foreignKeys); }
    }

    internal sealed partial class DbMetadataStorage {
        // The base's members under DbMetadataStorage's names (see the head of this file).
        public override void ReleaseCache() { CreateTables(); }
        public override void RefreshCache() { CloseConnections(); }
        public override long GetCacheDuration() { return GetCacheTimestamp(); }
        public override void ClearCachedObjects(string catalog, string schema, string name, string containerType, string objectType) { DeleteMetadata(catalog, schema, name, containerType, objectType); }
        public override void VisitStart() { ClearAll(); }
        public override void SetCatalogs(CatalogInfo[] catalogs) { InsertCatalogs(catalogs); }
        public override void SetSchemas(string catalog, SchemaInfo[] schemas) { InsertSchemas(catalog, schemas); }
        public override void SetTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables) { InsertTables(catalog, schema, table, tableTypes, tables); }
        public override void VisitTableInfo(TableInfo tableInfo) { CacheTable(tableInfo); }
        public override void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedures) { InsertProcedures(catalog, schema, procedure, procedures); }
        public override SpInfo[] GetProcedureColumns(string catalog, string schema, string function) { return GetFunctions(catalog, schema, function); }
        public override void SetProcedureList(string catalog, string schema, string function, SpInfo[] functions) { InsertRoutines(catalog, schema, function, functions); }
        public override void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns) { InsertColumns(catalog, schema, table, columns); }
        public override void VisitTableColumns(SqlTable sqlTable, ColumnInfo[] columns) { CacheColumns(sqlTable, columns); }
        public override SpParameterInfo[] GetParameters(string catalog, string schema, string procedure) { return GetProcedureParameters(catalog, schema, procedure); }
        public override void SetParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters) { InsertProcedureParameters(catalog, schema, procedure, parameters); }
        public override SpParameterInfo[] GetParameterInfos(string catalog, string schema, string function) { return GetFunctionParameters(catalog, schema, function); }
        public override void SetParameterInfos(string catalog, string schema, string function, SpParameterInfo[] parameters) { InsertFunctionParameters(catalog, schema, function, parameters); }
        public override void SetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] primaryKeys) { InsertPrimaryKeys(catalog, schema, table, primaryKeys); }
        public override void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes) { InsertIndexes(catalog, schema, table, indexes); }
        public override void SetForeignKeys(string catalog, string schema, string table, int direction, ForeignKeyInfo[] foreignKeys) { InsertForeignKeys(catalog, schema, table, direction, foreignKeys); }
        public override object GetCachedMetadata(string objectType, string catalog, string schema, string name) { return GetCached(objectType, catalog, schema, name); }
        public override object GetCachedMetadataList(string objectType, string catalog, string schema, string name) { return PutCached(objectType, catalog, schema, name); }
    }

    internal partial interface CacheConnection {
        /// <summary>The connection's fetch flags set (bz; ChangeCaptureAccess.bz).</summary>
        void bz(int flags);
        /// <summary>The bulk copier of the cache database, null when none (ChangeCaptureAccess.FO).</summary>
        BulkCopyWriter FO(CacheOptions options);
        /// <summary>The open transaction (ChangeCaptureAccess.Mh).</summary>
        System.Data.Common.DbTransaction Mh();
    }

    internal abstract partial class BulkCopyWriter {
        /// <summary>The copier's release after its rows (088's ITableBuilder.ClearTable, after LoadTable at the same place).</summary>
        public abstract void qO();
    }

    internal abstract partial class ChangeCaptureAccess {
        /// <summary>No fetch flag: what a pooled read connection of the metadata store is given (088's RealDbDataAccess.flagZero,
        /// which 088's DbMetadataStorage gives its pooled session at the same place).</summary>
        public static readonly int anp = 0;

        /// <summary>The connection's fetch flags (aoe) set, on the access a call is handed to when there is one (088's
        /// RealDbDataAccess.SetTimeout, which stores its value as the connection number).</summary>
        public void bz(int flags) {
            ChangeCaptureAccess parent = GetDelegateAccess();
            if (parent != null) {
                parent.bz(flags);
                return;
            }
            aoe = flags;
        }

        /// <summary>The tables locked (087's LockTables, which 087's DbMetadataStorage calls at the same places).</summary>
        public void rp(ItemList2<SqlTable> tables, int lockMode) { LockTables(tables, lockMode); }

        /// <summary>The tables unlocked (087's UnlockTables).</summary>
        public void Me() { UnlockTables(); }
    }
}
