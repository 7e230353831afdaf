/*
 * Keeps database metadata in MetadataContainer objects held in a static dictionary that every
 * instance shares, keyed by an upper-cased string taken from the connection. Each Set method gets
 * or creates the container through GetContainer and stores the array. For list-level kinds it also
 * records a Full or Partial scope, worked out from the filters and the connection options. Each
 * Get method first calls container.j for its kind and throws CacheExpiredException when that
 * returns true; otherwise it returns the stored array, or null. ClearCachedObjects, Pause, Resume
 * and ResetCache act on the shared containers. Column arrays can be split per table through
 * GroupColumnsByTable and IsDifferentTable, which share the lastTableKey field across calls.
 */
using System;
using System.Collections.Generic;
using MelmeTro;
using Array = System.Array;
using StringComparer = System.StringComparer;
using EvdeFen.Sql;

namespace OAuthClient
{
    /// <summary>
    /// Because containers is static, two instances whose connections yield the same key read and
    /// write one MetadataContainer. Locks on the dictionary serialise creation, replacement and
    /// Pause/Resume across those instances.
    /// </summary>
    internal sealed class MemoryMetadataStorage : MetadataStorageBase, ICacheStorage, IRefreshable
    {
        /// <summary>
        /// Filled by GetCacheKey in the constructor. GetContainer reads it again through
        /// GetCacheKey, which rebuilds it only when StringUtil2.Tk answers true for the stored
        /// value.
        /// </summary>
        protected internal string cacheKey;
        /// <summary>
        /// Source of connection properties, DB option flags and the cache key. The cast in the
        /// constructor throws InvalidCastException if the session does not implement IConnection.
        /// </summary>
        protected internal IConnection connection;
        public MemoryMetadataStorage(IDataSession session) : base(session)
        {
            // Assigned first because the next two calls read from connection; reordering them
            // would dereference a null field.
            connection = (IConnection)session;
            // Falls back to 3600 when the 'schemacacheduration' property is missing or cannot be
            // converted; see GetCacheDuration.
            cacheDuration = GetCacheDuration(3600);
            cacheKey = GetCacheKey();
            // logger is set last, so Log calls made before this point are dropped by Log's null
            // check; GetCacheDuration therefore reports through connection instead.
            logger = session.GetLogger();
        }
        /// <summary>
        /// Locks the shared dictionary so ClearCachedObjects or ResetCache cannot replace the entry
        /// between the ContainsKey test and the call. When no container exists for this key,
        /// nothing happens.
        /// </summary>
        public override void Pause()
        {
            lock (containers)
            {
                if (containers.ContainsKey(cacheKey))
                {
                    containers.N(cacheKey).E();
                }
            }
        }
        /// <summary>
        /// Same guarded lookup as Pause, but calls r instead of E on the container. A missing
        /// container is ignored, so calling Resume before anything has been cached does nothing.
        /// </summary>
        public override void Resume()
        {
            lock (containers)
            {
                if (containers.ContainsKey(cacheKey))
                {
                    containers.N(cacheKey).r();
                }
            }
        }
        public override long GetCacheLifetime()
        {
            return CacheDefaults.y;
        }
        /// <summary>
        /// level chooses the scope. 'ROOT' replaces the whole container. 'CATALOG' or 'SCHEMA'
        /// passes the Catalog kind with null names to F and then calls u. TABLE, PROCEDURE and
        /// FUNCTION pass per-object kinds with the given names. ROOT, CATALOG and SCHEMA are
        /// matched by case-sensitive string.Equals, the others through StringHelper.i. Any other
        /// level returns without changes, and a null level throws NullReferenceException at the
        /// first Equals.
        /// </summary>
        public override void ClearCachedObjects(string catalog, string schema, string table, string level, string objectType)
        {
            Log(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", table, objectType, catalog, schema);
            // Fetched before the branches, so a container is created for this key even when the
            // call only clears. This is also why the ROOT branch's ContainsKey test finds an
            // entry, unless ResetCache runs in between.
            MetadataContainer container = GetContainer();
            if (level.Equals("ROOT"))
            {
                lock (containers)
                {
                    if (containers.ContainsKey(cacheKey))
                    {
                        MetadataContainer current = containers.N(cacheKey);
                        // The entry is swapped for the value current.c returns. This happens under
                        // the lock, so GetContainer cannot read the entry between the read and the
                        // write. Callers already holding the old container object keep using it.
                        containers.S(cacheKey, current.c(connection, cacheDuration));
                    }
                }
                return;
            }
            if (level.Equals("CATALOG") || level.Equals("SCHEMA"))
            {
                // The Catalog kind with null names is the same key that every list-level Get
                // method passes to container.j before returning data.
                container.F(ObjectKind.Catalog, null, null, null);
                container.u();
                return;
            }
            if (StringHelper.i(level, "TABLE"))
            {
                // objectType is matched exactly. '*' applies all five per-table kinds for the same
                // names, and an unrecognised type clears nothing.
                switch (objectType)
                {
                    case "COLUMNS":
                        container.F(ObjectKind.Columns, catalog, schema, table);
                        break;
                    case "INDEXES":
                        container.F(ObjectKind.Indexes, catalog, schema, table);
                        break;
                    case "PRIMARYKEYS":
                        container.F(ObjectKind.PrimaryKeys, catalog, schema, table);
                        break;
                    case "IMPORTED_FOREIGNKEYS":
                        container.F(ObjectKind.ImportedForeignKeys, catalog, schema, table);
                        break;
                    case "EXPORTED_FOREIGNKEYS":
                        container.F(ObjectKind.ExportedForeignKeys, catalog, schema, table);
                        break;
                    case "*":
                        container.F(ObjectKind.Columns, catalog, schema, table);
                        container.F(ObjectKind.Indexes, catalog, schema, table);
                        container.F(ObjectKind.PrimaryKeys, catalog, schema, table);
                        container.F(ObjectKind.ImportedForeignKeys, catalog, schema, table);
                        container.F(ObjectKind.ExportedForeignKeys, catalog, schema, table);
                        break;
                }
                return;
            }
            if (StringHelper.i(level, "PROCEDURE"))
            {
                // The table argument carries the procedure name here, and the function name in the
                // next branch.
                container.F(ObjectKind.ProcedureParameters, catalog, schema, table);
                return;
            }
            if (StringHelper.i(level, "FUNCTION"))
            {
                container.F(ObjectKind.FunctionParameters, catalog, schema, table);
                return;
            }
        }
        /// <summary>
        /// Swaps in an empty dictionary, which drops the containers of every connection key, not
        /// only this one. Each instance then builds a fresh container on its next GetContainer
        /// call.
        /// </summary>
        public override void ResetCache()
        {
            lock (containers)
            {
                containers = new VariableDictionary<string, MetadataContainer>();
            }
            Log(2, "MemoryMetadataStorage ", "Reset cached objects.");
        }
        /// <summary>
        /// All five list-level reads (catalogs, schemas, tables, procedures, functions) test
        /// ObjectKind.Catalog with null names, so one result from j on that key makes all five
        /// throw. Per-object reads test their own kind and names instead.
        /// </summary>
        public override CatalogInfo[] GetCatalogs()
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.Catalog, null, null, null))
            {
                throw new CacheExpiredException("Expired", "Catalogs");
            }
            // A null result is logged as failed and returned as is, so callers must treat null as
            // a miss rather than as an empty list.
            CatalogInfo[] array = container.k();
            if (array != null)
            {
                Log(3, "Retrieved cached catalogs, count: {0}.", StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached catalogs failed.", Array.Empty<object>());
            }
            return array;
        }
        public override void SetCatalogs(CatalogInfo[] catalogs)
        {
            MetadataContainer container = GetContainer();
            // The array is stored and Catalog marked Full before the log line. A null array
            // therefore reaches catalogs.Length only after x and B have run, and throws
            // NullReferenceException there.
            container.x(catalogs);
            container.B(ObjectKind.Catalog, null, null, null, CacheScope.Full);
            Log(3, "Cached catalogs, count: {0}.", StringUtil2.TE(catalogs.Length));
        }
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.Catalog, null, null, null))
            {
                throw new CacheExpiredException("Expired", "Schemas");
            }
            SchemaInfo[] array = container.P(catalog);
            if (array != null)
            {
                Log(3, "Retrieved cached schemas for '{0}', cached count: {1}.", catalog, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached schemas for '{0}' failed.", catalog);
            }
            return array;
        }
        public override void SetSchemas(string catalog, SchemaInfo[] schemas)
        {
            MetadataContainer container = GetContainer();
            // An empty result stores nothing and leaves the Catalog scope untouched. The Schema
            // kind for this catalog is still marked Full below, so an empty answer is recorded as
            // complete.
            if (schemas.Length > 0)
            {
                // Defaults to false when the option is missing, which leads to Full on the next
                // call.
                bool multipleCatalogs = connection.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
                // Store the schemas if they are not empty
                container.E(catalog, schemas);
                // Full when no catalog filter was given or the server supports only one catalog.
                // Example: SupportsMultipleCatalogs true with catalog 'sales' gives Partial; the
                // same server with catalog null gives Full.
                container.B(ObjectKind.Catalog, null, null, null, catalog == null || !multipleCatalogs ? CacheScope.Full : CacheScope.Partial);
            }
            container.B(ObjectKind.Schema, catalog, null, null, CacheScope.Full);
            Log(3, "Cached schemas for '{0}', count: {1}.", catalog, StringUtil2.TE(schemas.Length));
        }
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.Catalog, null, null, null))
            {
                throw new CacheExpiredException("Expired", "Tables");
            }
            TableInfo[] array = container.q(catalog, schema, table, tableTypes);
            if (array != null)
            {
                Log(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", catalog, schema, table, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.", catalog, schema, table);
            }
            return array;
        }
        public override void SetTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables)
        {
            MetadataContainer container = GetContainer();
            // Tables are stored and scopes widened only for a non-empty result; the Table kind is
            // marked on the last line either way.
            if (tables.Length > 0)
            {
                // Store non-empty tables.
                container.c(catalog, schema, tables);
                // When StringUtil2.kA returns more than -1 for 'Tables' in the QueryFullMetadata
                // list, catalog and schema are both marked Full with null names. The cast throws
                // InvalidCastException if that option is not a string array.
                if (StringUtil2.kA((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1)
                {
                    container.B(ObjectKind.Catalog, null, null, null, CacheScope.Full);
                    container.B(ObjectKind.Schema, null, null, null, CacheScope.Full);
                }
                else
                {
                    bool multipleCatalogs = connection.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
                    bool multipleSchemas = connection.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false);
                    // Without full metadata, each level is marked Partial only when the server
                    // supports several of it, and Full otherwise.
                    container.B(ObjectKind.Catalog, null, null, null, multipleCatalogs ? CacheScope.Partial : CacheScope.Full);
                    container.B(ObjectKind.Schema, catalog, null, null, multipleSchemas ? CacheScope.Partial : CacheScope.Full);
                    // D with Full on Table runs only when neither catalog nor schema narrows the
                    // set and there is no table name or type filter. Example: on a single-catalog,
                    // multi-schema server with schema 'dbo', the inner schema test fails, so D is
                    // skipped.
                    if (!multipleCatalogs || catalog == null)
                    {
                        if (!multipleSchemas || schema == null)
                        {
                            if (table == null && tableTypes == null)
                            {
                                container.D(ObjectKind.Table, CacheScope.Full);
                            }
                        }
                    }
                }
            }
            // Full only without a table-name filter. Example: table 'orders' gives Partial for
            // that catalog, schema and set of requested types.
            container.B(ObjectKind.Table, catalog, schema, tableTypes, table == null ? CacheScope.Full : CacheScope.Partial);
            Log(3, "Cached tables for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(tables.Length));
        }
        /// <summary>
        /// Adds one table and marks only its own catalog, schema and table type as Partial, so a
        /// single-table lookup is not recorded as the complete table list. A null tableInfo throws
        /// at the first getter.
        /// </summary>
        public override void SetSpecifiedTable(TableInfo tableInfo)
        {
            MetadataContainer container = GetContainer();
            string catalogName = tableInfo.GetCatalogName();
            string schemaName = tableInfo.GetSchemaName();
            container.c(catalogName, schemaName, new TableInfo[] { tableInfo });
            container.B(ObjectKind.Table, catalogName, schemaName, new string[] { tableInfo.GetTableType() }, CacheScope.Partial);
            Log(3, "Cached specified table '{0}.{1}.{2}'.", tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
        }
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.Catalog, null, null, null))
            {
                throw new CacheExpiredException("Expired", "Procedures");
            }
            SpInfo[] array = container.u(catalog, schema, procedure);
            if (array != null)
            {
                Log(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, procedure, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.", catalog, schema, procedure);
            }
            return array;
        }
        public override void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedures)
        {
            MetadataContainer container = GetContainer();
            // Stores the array whatever its length, unlike SetSchemas and SetTables. The scope is
            // Full only when no procedure name filter was given.
            container.M(catalog, schema, procedures);
            container.B(ObjectKind.Procedure, catalog, schema, null, procedure == null ? CacheScope.Full : CacheScope.Partial);
            Log(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedure, StringUtil2.TE(procedures.Length));
        }
        public override SpInfo[] GetFunctions(string catalog, string schema, string function)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.Catalog, null, null, null))
            {
                throw new CacheExpiredException("Expired", "Functions");
            }
            SpInfo[] array = container.o(catalog, schema, function);
            if (array != null)
            {
                Log(3, "Retrieved cached functions for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, function, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached functions for '{0}.{1}.{2}' failed.", catalog, schema, function);
            }
            return array;
        }
        public override void SetFunctions(string catalog, string schema, string function, SpInfo[] functions)
        {
            MetadataContainer container = GetContainer();
            // Same pattern as SetProcedures, using the Function kind.
            container.S(catalog, schema, functions);
            container.B(ObjectKind.Function, catalog, schema, null, function == null ? CacheScope.Full : CacheScope.Partial);
            Log(3, "Cached functions for '{0}.{1}.{2}', count: {3}.", catalog, schema, function, StringUtil2.TE(functions.Length));
        }
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            MetadataContainer container = GetContainer();
            // The test uses this table's names, unlike the list-level reads that test only
            // ObjectKind.Catalog with null names.
            if (container.j(ObjectKind.Columns, catalog, schema, table))
            {
                throw new CacheExpiredException("Expired", "Columns");
            }
            ColumnInfo[] array = container.Y(catalog, schema, table);
            if (array != null)
            {
                Log(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", catalog, schema, table, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.", catalog, schema, table);
            }
            return array;
        }
        public override void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns)
        {
            MetadataContainer container = GetContainer();
            // Columns are split per table when StringUtil2.kA returns more than -1 for 'Columns'
            // in QueryFullMetadata, or when AllowListExtraColumns is set (default false).
            // Otherwise the whole array is stored under the requested names. The filtered array
            // that CacheColumnsByTable returns is not used here.
            bool groupByTable = StringUtil2.kA((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1 || connection.GetDbOptionFlag(DbOptions.AllowListExtraColumns, false);
            if (groupByTable)
            {
                CacheColumnsByTable(columns, container, catalog, schema, table);
            }
            else
            {
                container.N(catalog, schema, table, columns);
            }
            Log(3, "Cached columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(columns.Length));
        }
        public override void SetSpecifiedColumns(SqlTable sqlTable, ColumnInfo[] columns)
        {
            MetadataContainer container = GetContainer();
            // Same grouping decision as SetColumns, with the names taken from the SqlTable instead
            // of from parameters.
            bool groupByTable = StringUtil2.kA((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1 || connection.GetDbOptionFlag(DbOptions.AllowListExtraColumns, false);
            string catalog = sqlTable.GetCatalog();
            string schema = sqlTable.GetSchema();
            string name = sqlTable.GetName();
            if (groupByTable)
            {
                CacheColumnsByTable(columns, container, catalog, schema, name);
            }
            else
            {
                container.N(catalog, schema, name, columns);
            }
            Log(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, name, StringUtil2.TE(columns.Length));
        }
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            MetadataContainer container = GetContainer();
            // Parameter reads test the ProcedureParameters kind with the procedure's names, which
            // is the same kind ClearCachedObjects passes for the PROCEDURE level.
            if (container.j(ObjectKind.ProcedureParameters, catalog, schema, procedure))
            {
                throw new CacheExpiredException("Expired", "Procedures");
            }
            SpParameterInfo[] array = container.W(catalog, schema, procedure);
            if (array != null)
            {
                Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedure, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, procedure);
            }
            return array;
        }
        public override void SetProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters)
        {
            // No scope is recorded for parameters, primary keys, indexes or foreign keys; only the
            // arrays are stored.
            GetContainer().k(catalog, schema, procedure, parameters);
            Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedure, StringUtil2.TE(parameters.Length));
        }
        public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.FunctionParameters, catalog, schema, function))
            {
                throw new CacheExpiredException("Expired", "Functions");
            }
            SpParameterInfo[] array = container.i(catalog, schema, function);
            if (array != null)
            {
                Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, function, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, function);
            }
            return array;
        }
        public override void SetFunctionParameters(string catalog, string schema, string function, SpParameterInfo[] parameters)
        {
            GetContainer().r(catalog, schema, function, parameters);
            Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, function, StringUtil2.TE(parameters.Length));
        }
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.Indexes, catalog, schema, table))
            {
                throw new CacheExpiredException("Expired", "Indexes");
            }
            IndexInfo[] array = container.D(catalog, schema, table);
            if (array != null)
            {
                Log(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.", catalog, schema, table);
            }
            return array;
        }
        public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            MetadataContainer container = GetContainer();
            if (container.j(ObjectKind.PrimaryKeys, catalog, schema, table))
            {
                throw new CacheExpiredException("Expired", "PrimaryKeys");
            }
            PrimaryKeyInfo[] array = container.q(catalog, schema, table);
            if (array != null)
            {
                Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
            }
            return array;
        }
        public override void SetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] primaryKeys)
        {
            GetContainer().l(catalog, schema, table, primaryKeys);
            Log(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(primaryKeys.Length));
        }
        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
        {
            MetadataContainer container = GetContainer();
            // Only direction 1 selects imported keys; any other value, such as 0 or 2, selects
            // exported keys. SetForeignKeys passes the same integer unchanged to the container.
            ObjectKind kind = (direction != 1) ? ObjectKind.ExportedForeignKeys : ObjectKind.ImportedForeignKeys;
            if (container.j(kind, catalog, schema, table))
            {
                throw new CacheExpiredException("Expired", "ForeignKeys");
            }
            ForeignKeyInfo[] array = container.B(catalog, schema, table, kind);
            if (array != null)
            {
                Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(array.Length));
            }
            else
            {
                Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
            }
            return array;
        }
        public override void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes)
        {
            GetContainer().W(catalog, schema, table, indexes);
            Log(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(indexes.Length));
        }
        public override void SetForeignKeys(string catalog, string schema, string table, int direction, ForeignKeyInfo[] foreignKeys)
        {
            GetContainer().q(catalog, schema, table, direction, foreignKeys);
            Log(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, StringUtil2.TE(foreignKeys.Length));
        }
        /// <summary>
        /// Maps upper-case type names to ObjectKind values with case-sensitive string.Equals and
        /// delegates to container.i. A null or unknown type, or a lowercase name like 'table',
        /// returns null. 'PARAMETERS' selects procedure parameters and 'FUNC_PARAMETERS' selects
        /// function parameters.
        /// </summary>
        public override object GetCachedObject(string objectType, string catalog, string schema, string name)
        {
            MetadataContainer container = GetContainer();
            if ("ROOT".Equals(objectType))
            {
                return container.i(ObjectKind.Root, catalog, schema, name);
            }
            if ("CATALOG".Equals(objectType))
            {
                return container.i(ObjectKind.Catalog, catalog, schema, name);
            }
            if ("SCHEMA".Equals(objectType))
            {
                return container.i(ObjectKind.Schema, catalog, schema, name);
            }
            if ("TABLE".Equals(objectType))
            {
                return container.i(ObjectKind.Table, catalog, schema, name);
            }
            if ("VIEW".Equals(objectType))
            {
                return container.i(ObjectKind.View, catalog, schema, name);
            }
            if ("PROCEDURE".Equals(objectType))
            {
                return container.i(ObjectKind.Procedure, catalog, schema, name);
            }
            if ("FUNCTION".Equals(objectType))
            {
                return container.i(ObjectKind.Function, catalog, schema, name);
            }
            if ("COLUMNS".Equals(objectType))
            {
                return container.i(ObjectKind.Columns, catalog, schema, name);
            }
            if ("INDEXES".Equals(objectType))
            {
                return container.i(ObjectKind.Indexes, catalog, schema, name);
            }
            if ("PARAMETERS".Equals(objectType))
            {
                return container.i(ObjectKind.ProcedureParameters, catalog, schema, name);
            }
            if ("FUNC_PARAMETERS".Equals(objectType))
            {
                return container.i(ObjectKind.FunctionParameters, catalog, schema, name);
            }
            if ("PRIMARYKEYS".Equals(objectType))
            {
                return container.i(ObjectKind.PrimaryKeys, catalog, schema, name);
            }
            if ("IMPORTED_FOREIGNKEYS".Equals(objectType))
            {
                return container.i(ObjectKind.ImportedForeignKeys, catalog, schema, name);
            }
            if ("EXPORTED_FOREIGNKEYS".Equals(objectType))
            {
                return container.i(ObjectKind.ExportedForeignKeys, catalog, schema, name);
            }
            return null;
        }
        /// <summary>
        /// Same mapping as GetCachedObject but through container.x. 'ROOT' is not accepted here, so
        /// it falls through to null.
        /// </summary>
        public override object FindCachedObject(string objectType, string catalog, string schema, string name)
        {
            MetadataContainer container = GetContainer();
            if ("CATALOG".Equals(objectType))
            {
                return container.x(ObjectKind.Catalog, catalog, schema, name);
            }
            if ("SCHEMA".Equals(objectType))
            {
                return container.x(ObjectKind.Schema, catalog, schema, name);
            }
            if ("TABLE".Equals(objectType))
            {
                return container.x(ObjectKind.Table, catalog, schema, name);
            }
            if ("VIEW".Equals(objectType))
            {
                return container.x(ObjectKind.View, catalog, schema, name);
            }
            if ("PROCEDURE".Equals(objectType))
            {
                return container.x(ObjectKind.Procedure, catalog, schema, name);
            }
            if ("FUNCTION".Equals(objectType))
            {
                return container.x(ObjectKind.Function, catalog, schema, name);
            }
            if ("COLUMNS".Equals(objectType))
            {
                return container.x(ObjectKind.Columns, catalog, schema, name);
            }
            if ("INDEXES".Equals(objectType))
            {
                return container.x(ObjectKind.Indexes, catalog, schema, name);
            }
            if ("PARAMETERS".Equals(objectType))
            {
                return container.x(ObjectKind.ProcedureParameters, catalog, schema, name);
            }
            if ("FUNC_PARAMETERS".Equals(objectType))
            {
                return container.x(ObjectKind.FunctionParameters, catalog, schema, name);
            }
            if ("PRIMARYKEYS".Equals(objectType))
            {
                return container.x(ObjectKind.PrimaryKeys, catalog, schema, name);
            }
            if ("IMPORTED_FOREIGNKEYS".Equals(objectType))
            {
                return container.x(ObjectKind.ImportedForeignKeys, catalog, schema, name);
            }
            if ("EXPORTED_FOREIGNKEYS".Equals(objectType))
            {
                return container.x(ObjectKind.ExportedForeignKeys, catalog, schema, name);
            }
            return null;
        }
        /// <summary>
        /// Reads the 'schemacacheduration' property. When StringUtil2.Tk answers false for it, the
        /// value goes through StringUtil2.kW with the default as fallback. A MIRORELException from
        /// that call is reported through connection at level 3 in the MetaCache category, and the
        /// default is returned.
        /// </summary>
        private int GetCacheDuration(int defaultValue)
        {
            string connectionProperty = connection.GetConnectionProperty("schemacacheduration");
            if (!StringUtil2.Tk(connectionProperty))
            {
                try
                {
                    return StringUtil2.kW(connectionProperty, defaultValue);
                }
                catch (MIRORELException)
                {
                    connection.ExecuteWithArgs(3, LogCategory.MetaCache, "The QueryCache property requires a numeric value.", Array.Empty<object>());
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Builds the key lazily. The first call, from the constructor, stores it in cacheKey, and
        /// later calls return the stored string unless StringUtil2.Tk answers true for it.
        /// </summary>
        private string GetCacheKey()
        {
            if (StringUtil2.Tk(cacheKey))
            {
                cacheKey = BuildCacheKey();
            }
            return cacheKey;
        }
        private string BuildCacheKey()
        {
            // ToUpper uses the current culture, so values from connection.gn() that differ only in
            // letter case share one container.
            return connection.gn().ToUpper();
        }
        /// <summary>
        /// Double-checked lookup. The unlocked read serves the common case. The locked ContainsKey
        /// test stops two threads that both missed from each creating a container, with one
        /// overwriting the other.
        /// </summary>
        internal MetadataContainer GetContainer()
        {
            string key = GetCacheKey();
            MetadataContainer container = containers.N(key);
            if (container != null)
            {
                return container;
            }
            lock (containers)
            {
                if (containers.ContainsKey(key))
                {
                    return containers.N(key);
                }
                // The new container gets this instance's connection and cacheDuration. Later
                // instances with the same key reuse it with the first instance's values.
                container = new MetadataContainer(connection, cacheDuration);
                containers.S(key, container);
                return container;
            }
        }
        /// <summary>
        /// Stores each per-table group under the names of its first column, then returns only the
        /// groups whose first column passes every filter. A filter is skipped when StringUtil2.Tk
        /// answers true for it; otherwise it must match through StringUtil2.kC. Example: catalog
        /// null, schema 'dbo' and table null keep every group whose schema matches 'dbo' through
        /// kC.
        /// </summary>
        private ColumnInfo[] CacheColumnsByTable(ColumnInfo[] columns, MetadataContainer container, string catalog, string schema, string table)
        {
            ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
            ColumnGroups<string, ItemList<ColumnInfo>> groups = GroupColumnsByTable(columns);
            foreach (string key in groups.Keys)
            {
                ItemList<ColumnInfo> group = groups.bs(key);
                // Both callers in this class pass a container, so this check matters only for a
                // direct call with null.
                if (container != null)
                {
                    container.N(group.bf(0).GetCatalogName(), group.bf(0).GetSchemaName(), group.bf(0).GetTableName(), group.l(typeof(ColumnInfo)));
                }
                if ((StringUtil2.Tk(catalog) || StringUtil2.kC(group.bf(0).GetCatalogName(), catalog)) && (StringUtil2.Tk(schema) || StringUtil2.kC(group.bf(0).GetSchemaName(), schema)) && (StringUtil2.Tk(table) || StringUtil2.kC(group.bf(0).GetTableName(), table)))
                {
                    list.B((ICollection<ColumnInfo>)group);
                }
            }
            // The kept groups are flattened in the order groups.Keys yields them.
            return list.l(typeof(ColumnInfo));
        }
        /// <summary>
        /// Groups are keyed case-insensitively under the current culture, so keys that differ only
        /// in letter case land in one list.
        /// </summary>
        private ColumnGroups<string, ItemList<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] columns)
        {
            ColumnGroups<string, ItemList<ColumnInfo>> groups = new ColumnGroups<string, ItemList<ColumnInfo>>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
            ColumnInfo[] array = columns;
            for (int i = 0; i < array.Length; i++)
            {
                ColumnInfo columnInfo = array[i];
                // lastTableKey survives between calls, so the first column of a new array is
                // compared with the last key of the previous array. A new key string is built only
                // when IsDifferentTable reports a change, so runs of columns from one table reuse
                // one key.
                if (lastTableKey == null)
                {
                    lastTableKey = MetadataContainer.E(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName());
                }
                else if (IsDifferentTable(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName()))
                {
                    lastTableKey = MetadataContainer.E(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName());
                }
                // Columns of one table need not be adjacent; a later run for a table already seen
                // appends to its existing list.
                if (groups.ContainsKey(lastTableKey))
                {
                    groups.bs(lastTableKey).Add(columnInfo);
                    continue;
                }
                ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
                list.Add(columnInfo);
                groups.nL(lastTableKey, list);
            }
            return groups;
        }
        /// <summary>
        /// Compares the names with lastTableKey from the end backwards without building a new key:
        /// table characters first, then schema, then catalog. Each character is upper-cased with
        /// char.ToUpper and matched against the key, skipping '\0' characters in the key. Returns
        /// true on the first mismatch, or when the key runs out before a name does.
        /// </summary>
        private bool IsDifferentTable(string catalog, string schema, string table)
        {
            // Example: key ending in 'ORDERS' and table 'Order'. The last table character 'r'
            // becomes 'R' and is compared with 'S', so the method returns true on the first step.
            int nameIndex = table.Length - 1;
            int keyIndex = lastTableKey.Length - 1;
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char ch = lastTableKey[keyIndex];
                // Skipping a '\0' moves only keyIndex, so those characters in the key never
                // consume a character of the name being checked.
                if (ch == '\0')
                {
                    keyIndex += -1;
                    continue;
                }
                if (ch != char.ToUpper(table[nameIndex]))
                {
                    return true;
                }
                nameIndex += -1;
                keyIndex += -1;
            }
            // When StringUtil2.Tk answers true for the schema, the result depends on the key
            // character left after the table match. Anything other than '\0' at an index above 0
            // counts as a different table.
            if (StringUtil2.Tk(schema))
            {
                if (keyIndex > 0 && lastTableKey[keyIndex] != '\0')
                {
                    return true;
                }
                return false;
            }
            nameIndex = schema.Length - 1;
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char ch = lastTableKey[keyIndex];
                if (ch == '\0')
                {
                    keyIndex += -1;
                    continue;
                }
                if (ch != char.ToUpper(schema[nameIndex]))
                {
                    return true;
                }
                nameIndex += -1;
                keyIndex += -1;
            }
            // The catalog step repeats the schema logic against what remains of the key.
            if (StringUtil2.Tk(catalog))
            {
                if (keyIndex > 0 && lastTableKey[keyIndex] != '\0')
                {
                    return true;
                }
                return false;
            }
            nameIndex = catalog.Length - 1;
            while (nameIndex >= 0)
            {
                if (keyIndex < 0)
                {
                    return true;
                }
                char ch = lastTableKey[keyIndex];
                if (ch == '\0')
                {
                    keyIndex += -1;
                    continue;
                }
                if (ch != char.ToUpper(catalog[nameIndex]))
                {
                    return true;
                }
                nameIndex += -1;
                keyIndex += -1;
            }
            // Even when all three names match, leftover key text other than '\0' at an index above
            // 0 still makes the method report a different table.
            if (keyIndex > 0 && lastTableKey[keyIndex] != '\0')
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes nothing until the constructor has set logger. Every message goes under the
        /// MetaMemoryStore category, labelled with connection.yi().
        /// </summary>
        private void Log(int level, string message, params object[] args)
        {
            if (logger != null)
            {
                logger.Log(level, (ILogModule)LogCategory.MetaMemoryStore.WithLabel(connection.yi()), message, args);
            }
        }
        /// <summary>
        /// Key of the most recent column group, kept across GroupColumnsByTable calls on this
        /// instance; null until the first column is grouped.
        /// </summary>
        private string lastTableKey;
        /// <summary>
        /// Static, so every instance in the process shares it. Writes happen under a lock, but
        /// GetContainer's fast path reads it without one.
        /// </summary>
        private static VariableDictionary<string, MetadataContainer> containers = new VariableDictionary<string, MetadataContainer>();
        /// <summary>
        /// Set once in the constructor and handed to each MetadataContainer this instance creates
        /// in GetContainer or rebuilds in ClearCachedObjects.
        /// </summary>
        private int cacheDuration;
        /// <summary>
        /// Null when the session supplies no logger, in which case Log drops every message.
        /// </summary>
        private ILogger logger;
    }
}
