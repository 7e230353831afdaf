// The store of cached metadata that CachedMetadataProxy reads before the live source and fills
// after it; its implementation is MetadataCache (whose overrides name and define each
// member), and CachedMetadataProxy calls the members by short names; each short name is
// the member that the call's arguments and the kind it locks settle (bq: the lock of an item, bc:
// the lock of its list, OOF/Ora: catalogs, OOz/IY: schemas, bO/VO: tables, Jc/bG: columns,
// JL/bM: indexes, JJ/bV: procedures, Je/bb: their parameters, Jq/bU: functions, Jh/bF: their
// parameters, Va: clear, OOM: what the store holds, OOU/OOG: a connection takes and leaves the
// store, which MetadataCache counts in ReleaseCache/RefreshCache). VisitEnd and VisitTable, which MetadataCache
// leaves to its base, forget the connection's store and a table's entries. DbMetadataStorage, which names the same
// members otherwise (InsertCatalogs, GetCached, PutCached, ...), overrides them under its names (src/ODataProvider/DbMetadataStorage.Names.cs).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class MetadataCacheBase : ITableVisitor {
        protected MetadataCacheBase(IDataConnection2 connection) {
            i = connection as ODataConnection2;
            m = connection == null ? null : connection.GetLogger();
        }

        public abstract void ReleaseCache();
        public abstract void RefreshCache();
        /// <summary>The kinds of metadata the store holds, one bit each.</summary>
        public abstract long GetCacheDuration();
        public abstract void ClearCachedObjects(string catalog, string schema, string name, string containerType, string objectType);
        public abstract void VisitStart();
        public abstract CatalogInfo[] GetCatalogs();
        public abstract void SetCatalogs(CatalogInfo[] catalogs);
        public abstract SchemaInfo[] GetSchemas(string catalog);
        public abstract void SetSchemas(string catalog, SchemaInfo[] schemas);
        public abstract TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes);
        public abstract void SetTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables);
        public abstract void VisitTableInfo(TableInfo tableInfo);
        public abstract SpInfo[] GetProcedures(string catalog, string schema, string procedure);
        public abstract void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedures);
        public abstract SpInfo[] GetProcedureColumns(string catalog, string schema, string function);
        public abstract void SetProcedureList(string catalog, string schema, string function, SpInfo[] functions);
        public abstract ColumnInfo[] GetColumns(string catalog, string schema, string table);
        public abstract void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);
        public abstract void VisitTableColumns(SqlTable sqlTable, ColumnInfo[] columns);
        public abstract SpParameterInfo[] GetParameters(string catalog, string schema, string procedure);
        public abstract void SetParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters);
        public abstract SpParameterInfo[] GetParameterInfos(string catalog, string schema, string function);
        public abstract void SetParameterInfos(string catalog, string schema, string function, SpParameterInfo[] parameters);
        public abstract IndexInfo[] GetIndexes(string catalog, string schema, string table);
        public abstract PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
        public abstract void SetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] primaryKeys);
        public abstract ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction);
        public abstract void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes);
        public abstract void SetForeignKeys(string catalog, string schema, string table, int direction, ForeignKeyInfo[] foreignKeys);
        /// <summary>The monitor of one cached item (ROOT: of the whole store).</summary>
        public abstract object GetCachedMetadata(string objectType, string catalog, string schema, string name);
        /// <summary>The monitor of a list of cached items.</summary>
        public abstract object GetCachedMetadataList(string objectType, string catalog, string schema, string name);

        /// <summary>Forgets the metadata cached for this connection: its store is replaced by a fresh fork (RESET of the connection's schema cache).</summary>
        public virtual void VisitEnd() {
            ClearCachedObjects(null, null, null, "ROOT", null);
        }

        /// <summary>Forgets what is cached about one table (its columns, indexes and keys).</summary>
        public virtual void VisitTable(SqlTable table) {
            ClearCachedObjects(table.GetCatalog(), table.GetSchema(), table.GetName(), "TABLE", "*");
        }

        public object bq(string objectType, string catalog, string schema, string name) { return GetCachedMetadata(objectType, catalog, schema, name); }
        public object bc(string objectType, string catalog, string schema, string name) { return GetCachedMetadataList(objectType, catalog, schema, name); }
        public void Va(string catalog, string schema, string name, string containerType, string objectType) { ClearCachedObjects(catalog, schema, name, containerType, objectType); }
        /// <summary>A connection starts using the store (CachedMetadataProxy.Connect).</summary>
        public void OOU() { ReleaseCache(); }
        /// <summary>The connection is done with the store (CachedMetadataProxy.Close).</summary>
        public void OOG() { RefreshCache(); }
        public long OOM() { return GetCacheDuration(); }
        public CatalogInfo[] OOF() { return GetCatalogs(); }
        public void Ora(CatalogInfo[] catalogs) { SetCatalogs(catalogs); }
        public SchemaInfo[] OOz(string catalog) { return GetSchemas(catalog); }
        public void IY(string catalog, SchemaInfo[] schemas) { SetSchemas(catalog, schemas); }
        public TableInfo[] bO(string catalog, string schema, string table, string[] tableTypes) { return GetTables(catalog, schema, table, tableTypes); }
        public void VO(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables) { SetTables(catalog, schema, table, tableTypes, tables); }
        public ColumnInfo[] Jc(string catalog, string schema, string table) { return GetColumns(catalog, schema, table); }
        public void bG(string catalog, string schema, string table, ColumnInfo[] columns) { SetColumns(catalog, schema, table, columns); }
        public IndexInfo[] JL(string catalog, string schema, string table) { return GetIndexes(catalog, schema, table); }
        public void bM(string catalog, string schema, string table, IndexInfo[] indexes) { SetIndexes(catalog, schema, table, indexes); }
        public SpInfo[] JJ(string catalog, string schema, string procedure) { return GetProcedures(catalog, schema, procedure); }
        public void bV(string catalog, string schema, string procedure, SpInfo[] procedures) { SetProcedures(catalog, schema, procedure, procedures); }
        public SpParameterInfo[] Je(string catalog, string schema, string procedure) { return GetParameters(catalog, schema, procedure); }
        public void bb(string catalog, string schema, string procedure, SpParameterInfo[] parameters) { SetParameters(catalog, schema, procedure, parameters); }
        public SpInfo[] Jq(string catalog, string schema, string function) { return GetProcedureColumns(catalog, schema, function); }
        public void bU(string catalog, string schema, string function, SpInfo[] functions) { SetProcedureList(catalog, schema, function, functions); }
        public SpParameterInfo[] Jh(string catalog, string schema, string function) { return GetParameterInfos(catalog, schema, function); }
        public void bF(string catalog, string schema, string function, SpParameterInfo[] parameters) { SetParameterInfos(catalog, schema, function, parameters); }
    }
}
