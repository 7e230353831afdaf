/*
 * Keeps database schema metadata (catalogs, schemas, tables, procedures, parameters, columns,
 * indexes, primary and foreign keys) in a static in-memory map. Storage instances whose
 * connections give the same upper-cased connection string share one SchemaMetadataCache. Each Get
 * and Set method first fetches that shared cache through GetOrCreateCache, which creates it on
 * demand, and then hands storage and scope bookkeeping to it. Set methods record Complete or
 * Partial scope from connection options. Get methods throw MetadataException when IsCached reports
 * true for the requested entry and otherwise return the cached array, which may be null.
 */
using SqlFunctions;
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Metadata read and written here lives in the static caches map; an instance only carries the
	/// key, connection, logger, duration and the grouping state in lastTableKey.
	/// </summary>
	sealed internal class MemoryMetadataStorage : MetaCache, ISchemaCatalog, ISchemaSink
	{
		/// <summary>
		/// Logger levels: 2 is used only for the cache-wide events in ClearCache and Commit, and 3
		/// for every individual store or lookup.
		/// </summary>
		private const int LogDebug = 2;
		private const int LogTrace = 3;

		/// <summary>
		/// Read once in the constructor. It only takes effect when this instance is the one that
		/// creates the shared cache in GetOrCreateCache, so a later instance with another duration
		/// leaves an existing cache unchanged.
		/// </summary>
		private int cacheDuration = 0;
		/// <summary>
		/// Key of the table whose columns were grouped last. It survives between calls, so the
		/// first column of a later SetColumns or AcceptColumns call is compared against the last
		/// table of the previous call.
		/// </summary>
		private String lastTableKey;
		private EvdeFen.Sql.ILogger logger = null;
		/// <summary>
		/// Static, so every storage instance whose cache key is equal reads and writes the same
		/// SchemaMetadataCache. Every write to the map happens under lock on cachesLock.
		/// </summary>
		private static TypedHashtable<String , SchemaMetadataCache> caches = new TypedHashtable<string, SchemaMetadataCache>();
		/// <summary>
		/// Guards the check-then-act sequences (ContainsKey with Get, Put or Take) on the shared
		/// map and the map replacement in Commit; the first lookup in GetOrCreateCache runs outside
		/// it.
		/// </summary>
		private static readonly Object cachesLock = new Object();
		/// <summary>
		/// Upper-cased connection string, so two connections whose strings differ only in letter
		/// case share one cache.
		/// </summary>
		protected internal String cacheKey = null;
		protected internal ProviderConnection2 connection = null;

		/// <summary>
		/// The cast throws InvalidCastException unless conn is a ProviderConnection2. connection
		/// must be assigned first because ReadCacheDuration and GetCacheKey both read it; the
		/// logger is assigned last, and Log drops messages while it is still null.
		/// </summary>
		public MemoryMetadataStorage(IDataContext conn) : base(conn) {
			this.connection = (ProviderConnection2)conn;
			this.cacheDuration = ReadCacheDuration(3600);
			this.cacheKey = GetCacheKey();
			this.logger = conn.GetLogger();
		}

		/// <summary>
		/// Increments the use count of this key's shared cache only if one already exists; no cache
		/// is created here.
		/// </summary>
		public override void ShutdownCache() {
			lock (cachesLock)
			{
				if (caches.ContainsKey(this.cacheKey))
				{
					caches.Get(this.cacheKey).IncrementUse();
				}
			}
		}

		/// <summary>
		/// Counterpart of ShutdownCache: decrements the use count only if a cache already exists
		/// for the key.
		/// </summary>
		public override void ReleaseCache() {
			lock (cachesLock)
			{
				if (caches.ContainsKey(this.cacheKey))
				{
					caches.Get(this.cacheKey).DecrementUse();
				}
			}
		}

		/// <summary>
		/// Returns NumericConstants.MaxUInt32 for every instance, independent of cacheDuration.
		/// </summary>
		public override long GetCacheTimeout() {
			return NumericConstants.MaxUInt32;
		}

		/// <summary>
		/// Dispatches on schemaName. ROOT drops this key's whole cache from the shared map, and
		/// CATALOG or SCHEMA clear the catalog entry and the store. When StringHelper.n(schemaName,
		/// "TABLE") holds, one or all five table-level kinds are removed, chosen by metadataType. A
		/// PROCEDURE match removes parameters. schemaName.Equals throws NullReferenceException on a
		/// null schemaName, as does metadataType.Equals in the table branch; unmatched values do
		/// nothing.
		/// </summary>
		public override void ClearCache(string catalog, string schema, string table, string schemaName, string metadataType)
		{
			// The arguments are ordered table, metadataType, catalog, schema to fit the
			// placeholders.
			Log(LogDebug, "MemoryMetadataStorage ", "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", new string[] { table, metadataType, catalog, schema });
			// Runs before the dispatch, so a ROOT clear for a key with no cache first creates one
			// and then removes it.
			SchemaMetadataCache cache = GetOrCreateCache();
			if (schemaName.Equals("ROOT"))
			{
				lock (cachesLock)
				{
					if (caches.ContainsKey(this.cacheKey))
					{
						caches.Take(this.cacheKey);
					}
				}
			}
			else if (schemaName.Equals("CATALOG") || schemaName.Equals("SCHEMA"))
			{
				cache.RemoveCached(CacheMetadataKind.Catalog, null, null, null);
				cache.ClearStore();
			}
			else if (StringHelper.n(schemaName, "TABLE"))
			{
				if (metadataType.Equals("COLUMNS"))
				{
					cache.RemoveCached(CacheMetadataKind.Column, catalog, schema, table);
				}
				else if (metadataType.Equals("INDEXES"))
				{
					cache.RemoveCached(CacheMetadataKind.Index, catalog, schema, table);
				}
				else if (metadataType.Equals("PRIMARYKEYS"))
				{
					cache.RemoveCached(CacheMetadataKind.PrimaryKey, catalog, schema, table);
				}
				else if (metadataType.Equals("IMPORTED_FOREIGNKEYS"))
				{
					cache.RemoveCached(CacheMetadataKind.ImportedForeignKey, catalog, schema, table);
				}
				else if (metadataType.Equals("EXPORTED_FOREIGNKEYS"))
				{
					cache.RemoveCached(CacheMetadataKind.ExportedForeignKey, catalog, schema, table);
				}
				else if (metadataType.Equals("*"))
				{
					cache.RemoveCached(CacheMetadataKind.Column, catalog, schema, table);
					cache.RemoveCached(CacheMetadataKind.Index, catalog, schema, table);
					cache.RemoveCached(CacheMetadataKind.PrimaryKey, catalog, schema, table);
					cache.RemoveCached(CacheMetadataKind.ImportedForeignKey, catalog, schema, table);
					cache.RemoveCached(CacheMetadataKind.ExportedForeignKey, catalog, schema, table);
				}
			}
			else if (StringHelper.n(schemaName, "PROCEDURE"))
			{
				// Only the parameter kind is removed; the procedure listing recorded by
				// SetProcedures is left in place.
				cache.RemoveCached(CacheMetadataKind.Parameter, catalog, schema, table);
			}
		}

		/// <summary>
		/// Replaces the map instead of clearing one entry, so caches for every key are dropped for
		/// all instances, not just this one's. The next access for each key creates a new cache
		/// with the calling instance's duration.
		/// </summary>
		public override void Commit() {
			lock (cachesLock)
			{
				caches = new TypedHashtable<string, SchemaMetadataCache>();
			}
			Log(LogDebug, "MemoryMetadataStorage ", "Reset cached objects.");
		}

		/// <summary>
		/// Lookup pattern shared by the Get methods. A true IsCached for the checked entry throws
		/// MetadataException. Otherwise the cached array is returned as is, and null is passed to
		/// the caller and logged as a failed retrieval.
		/// </summary>
		public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Catalog, null, null, null))
			{
				throw new MetadataException("Expired", "Catalogs");
			}
			else
			{
				EvdeFen.Sql.CatalogInfo[] catalogs = cache.GetCachedCatalogs();
				if (catalogs != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached catalogs, count: {0}.", new string[] { StringUtil2.gN(catalogs.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached catalogs failed.");
				}
				return catalogs;
			}
		}

		/// <summary>
		/// Stores the catalogs and marks the catalog list Complete however many were given.
		/// </summary>
		public override void SetCatalogs(EvdeFen.Sql.CatalogInfo[] cats)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			cache.CacheCatalogs(cats);
			cache.SetStatus(CacheMetadataKind.Catalog, null, null, null, CacheScope.Complete);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached catalogs, count: {0}.", new string[] { StringUtil2.gN(cats.Length) });
		}

		/// <summary>
		/// Checks the catalog-kind entry rather than a schema entry before reading the schemas for
		/// the given catalog.
		/// </summary>
		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Catalog, null, null, null))
			{
				throw new MetadataException("Expired", "Schemas");
			}
			else
			{
				EvdeFen.Sql.SchemaInfo[] schemas = cache.GetCachedSchemas(catalog);
				if (schemas != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached schemas for '{0}', cached count: {1}.", new string[] { catalog, StringUtil2.gN(schemas.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached schemas for '{0}' failed.", new string[] { catalog });
				}
				return schemas;
			}
		}

		/// <summary>
		/// An empty result stores nothing and leaves catalog status alone. It still marks this
		/// catalog's schema list Complete, so an empty listing is recorded too.
		/// </summary>
		public override void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (schemas.Length != 0)
			{
				bool multipleCatalogs = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
				cache.CacheSchemas(catalog, schemas);
				// Catalog scope is Complete when no catalog was named or the server does not
				// report multiple catalogs. For example, catalog "sales" with
				// SupportsMultipleCatalogs true gives Partial.
				cache.SetStatus(CacheMetadataKind.Catalog, null, null, null, (catalog == null || !multipleCatalogs) ? CacheScope.Complete : CacheScope.Partial);
			}
			cache.SetStatus(CacheMetadataKind.Schema, catalog, null, null, CacheScope.Complete);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached schemas for '{0}', count: {1}.", new string[] { catalog, StringUtil2.gN(schemas.Length) });
		}

		/// <summary>
		/// Gated on the catalog-kind entry, like GetSchemas and GetProcedures.
		/// </summary>
		public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Catalog, null, null, null))
			{
				throw new MetadataException("Expired", "Tables");
			}
			else
			{
				EvdeFen.Sql.TableInfo[] tables = cache.GetCachedTables(catalog, schema, table, types);
				if (tables != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(tables.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached tables for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, table });
				}
				return tables;
			}
		}

		/// <summary>
		/// An empty result skips storing and the catalog, schema and whole-table status updates,
		/// but the per-listing table status below is still set.
		/// </summary>
		public override void SetTables(string catalog, string schema, string table, string[] types, EvdeFen.Sql.TableInfo[] tables)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (tables.Length != 0)
			{
				cache.CacheTables(catalog, schema, tables);
				// When StringUtil2.ck returns a value above -1 for "Tables" in the
				// QueryFullMetadata option, catalog and schema scopes are both marked Complete
				// with null qualifiers. The option is cast to string[], which throws
				// InvalidCastException for any other non-null type.
				if (StringUtil2.ck((string[])connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Tables") > -1)
				{
					cache.SetStatus(CacheMetadataKind.Catalog, null, null, null, CacheScope.Complete);
					cache.SetStatus(CacheMetadataKind.Schema, null, null, null, CacheScope.Complete);
				}
				else
				{
					bool multipleCatalogs = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
					bool multipleSchemas = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
					cache.SetStatus(CacheMetadataKind.Catalog, null, null, null, multipleCatalogs ? CacheScope.Partial : CacheScope.Complete);
					cache.SetStatus(CacheMetadataKind.Schema, catalog, null, null, multipleSchemas ? CacheScope.Partial : CacheScope.Complete);
					// The whole table set becomes Complete only when the listing was not narrowed:
					// the catalog was absent or not supported, likewise the schema, and no table
					// name or types were given. Example: multipleCatalogs false, multipleSchemas
					// true, schema "DBO": the second test fails, so only the per-listing status
					// below is set.
					if (!(multipleCatalogs && catalog != null))
					{
						if (!(multipleSchemas && schema != null))
						{
							if (table == null && types == null)
							{
								cache.SetTableStatus(CacheMetadataKind.Table, CacheScope.Complete);
							}
						}
					}
				}
			}
			// Set even for an empty result, so a listing that found no tables is still recorded.
			// The scope is Partial whenever a table name was given.
			cache.SetStatus(CacheMetadataKind.Table, catalog, schema, types, (table == null) ? CacheScope.Complete : CacheScope.Partial);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached tables for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(tables.Length) });
		}

		/// <summary>
		/// Adds one table under its own catalog and schema and marks the listing for its table type
		/// Partial, never Complete.
		/// </summary>
		public override void AcceptTable(EvdeFen.Sql.TableInfo table)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			string catalogName = table.GetCatalogName();
			string schemaName = table.GetSchemaName();
			cache.CacheTables(catalogName, schemaName, new EvdeFen.Sql.TableInfo[] { table });
			cache.SetStatus(CacheMetadataKind.Table, catalogName, schemaName, new string[] { table.GetTableType() }, CacheScope.Partial);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached specified table '{0}.{1}.{2}'.", new string[] { table.GetCatalogName(), table.GetSchemaName(), table.GetTableName() });
		}

		public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string proc)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Catalog, null, null, null))
			{
				throw new MetadataException("Expired", "Procedures");
			}
			else
			{
				EvdeFen.Sql.SpInfo[] procedures = cache.GetCachedProcedures(catalog, schema, proc);
				if (procedures != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", new string[] { catalog, schema, proc, StringUtil2.gN(procedures.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached procedures for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, proc });
				}
				return procedures;
			}
		}

		/// <summary>
		/// Unlike SetTables, this stores and sets status even for an empty array. It is Complete
		/// only when no procedure name narrowed the listing.
		/// </summary>
		public override void SetProcedures(string catalog, string schema, string proc, EvdeFen.Sql.SpInfo[] procs)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			cache.CacheProcedures(catalog, schema, procs);
			cache.SetStatus(CacheMetadataKind.Procedure, catalog, schema, null, (proc == null) ? CacheScope.Complete : CacheScope.Partial);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached procedures for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, proc, StringUtil2.gN(procs.Length) });
		}

		/// <summary>
		/// Gated on the column entry for this exact catalog, schema and table, not on the catalog
		/// entry.
		/// </summary>
		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Column, catalog, schema, table))
			{
				throw new MetadataException("Expired", "Columns");
			}
			else
			{
				EvdeFen.Sql.ColumnInfo[] columns = cache.GetCachedColumns(catalog, schema, table);
				if (columns != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(columns.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached columns for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, table });
				}
				return columns;
			}
		}

		/// <summary>
		/// Columns are split per table when "Columns" is in QueryFullMetadata or
		/// AllowListExtraColumns is set, so each table found among the columns gets its own entry.
		/// Otherwise the whole array is stored under the requested names.
		/// </summary>
		public override void SetColumns(string catalog, string schema, string table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			bool groupByTable;
			if (StringUtil2.ck((string[])connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1)
			{
				groupByTable = true;
			}
			else
			{
				groupByTable = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.AllowListExtraColumns, false);
			}
			if (groupByTable)
			{
				CacheGroupedColumns(columns, cache, catalog, schema, table);
			}
			else
			{
				cache.CacheColumns(catalog, schema, table, columns);
			}
			Log(LogTrace, "MemoryMetadataStorage ", "Cached columns for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(columns.Length) });
		}

		/// <summary>
		/// Makes the same grouping decision as SetColumns, but takes the names from the SqlTable
		/// instead of from the arguments.
		/// </summary>
		public override void AcceptColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			bool groupByTable;
			if (StringUtil2.ck((string[])connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1)
			{
				groupByTable = true;
			}
			else
			{
				groupByTable = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.AllowListExtraColumns, false);
			}
			string catalogName = table.GetCatalog();
			string schemaName = table.GetSchema();
			string tableName = table.GetName();
			if (groupByTable)
			{
				CacheGroupedColumns(columns, cache, catalogName, schemaName, tableName);
			}
			else
			{
				cache.CacheColumns(catalogName, schemaName, tableName, columns);
			}
			Log(LogTrace, "MemoryMetadataStorage ", "Cached specified columns for '{0}.{1}.{2}', count: {3}.", new string[] { catalogName, schemaName, tableName, StringUtil2.gN(columns.Length) });
		}

		/// <summary>
		/// Gated on the parameter entry for this procedure.
		/// </summary>
		public override EvdeFen.Sql.SpParameterInfo[] GetProcParams(string catalog, string schema, string proc)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Parameter, catalog, schema, proc))
			{
				throw new MetadataException("Expired", "Procedures");
			}
			else
			{
				EvdeFen.Sql.SpParameterInfo[] parameters = cache.GetCachedProcedureParameters(catalog, schema, proc);
				if (parameters != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, proc, StringUtil2.gN(parameters.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, proc });
				}
				return parameters;
			}
		}

		/// <summary>
		/// Stores the parameters without setting any scope status; SetPrimaryKeys, SetIndexes and
		/// SetForeignKeys do the same.
		/// </summary>
		public override void SetProcParams(string catalog, string schema, string proc, EvdeFen.Sql.SpParameterInfo[] parms)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			cache.CacheProcedureParameters(catalog, schema, proc, parms);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, proc, StringUtil2.gN(parms.Length) });
		}

		public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.Index, catalog, schema, table))
			{
				throw new MetadataException("Expired", "Indexes");
			}
			else
			{
				EvdeFen.Sql.IndexInfo[] indexes = cache.GetCachedIndexes(catalog, schema, table);
				if (indexes != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(indexes.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached indexes for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, table });
				}
				return indexes;
			}
		}

		public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if (cache.IsCached(CacheMetadataKind.PrimaryKey, catalog, schema, table))
			{
				throw new MetadataException("Expired", "PrimaryKeys");
			}
			else
			{
				EvdeFen.Sql.PrimaryKeyInfo[] primaryKeys = cache.GetCachedPrimaryKeys(catalog, schema, table);
				if (primaryKeys != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(primaryKeys.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, table });
				}
				return primaryKeys;
			}
		}

		public override void SetPrimaryKeys(string catalog, string schema, string table, EvdeFen.Sql.PrimaryKeyInfo[] pks)
		{
			GetOrCreateCache().CachePrimaryKeys(catalog, schema, table, pks);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached primary keys for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(pks.Length) });
		}

		public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int type)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			// Type 1 selects imported keys; every other value, including out-of-range ones,
			// selects exported keys.
			CacheMetadataKind kind = (type == 1) ? CacheMetadataKind.ImportedForeignKey : CacheMetadataKind.ExportedForeignKey;
			if (cache.IsCached(kind, catalog, schema, table))
			{
				throw new MetadataException("Expired", "ForeignKeys");
			}
			else
			{
				EvdeFen.Sql.ForeignKeyInfo[] foreignKeys = cache.GetCachedForeignKeys(catalog, schema, table, kind);
				if (foreignKeys != null)
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(foreignKeys.Length) });
				}
				else
				{
					Log(LogTrace, "MemoryMetadataStorage ", "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", new string[] { catalog, schema, table });
				}
				return foreignKeys;
			}
		}

		public override void SetIndexes(string catalog, string schema, string table, EvdeFen.Sql.IndexInfo[] indexes)
		{
			GetOrCreateCache().CacheIndexes(catalog, schema, table, indexes);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached indexes for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(indexes.Length) });
		}

		/// <summary>
		/// type is passed through unchanged, so its mapping to imported or exported happens inside
		/// CacheForeignKeys.
		/// </summary>
		public override void SetForeignKeys(string catalog, string schema, string table, int type, EvdeFen.Sql.ForeignKeyInfo[] foreignKeys)
		{
			GetOrCreateCache().CacheForeignKeys(catalog, schema, table, type, foreignKeys);
			Log(LogTrace, "MemoryMetadataStorage ", "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", new string[] { catalog, schema, table, StringUtil2.gN(foreignKeys.Length) });
		}

		/// <summary>
		/// Maps an upper-case object type name, compared case-sensitively, to a kind and returns
		/// the cache's sync lock for it. Unknown or null names return null without throwing,
		/// because the literal is the receiver of Equals.
		/// </summary>
		public override Object GetCachedObject(string tableType, string catalog, string schema, string table)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if ("ROOT".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Root, catalog, schema, table);
			}
			else if ("CATALOG".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Catalog, catalog, schema, table);
			}
			else if ("SCHEMA".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Schema, catalog, schema, table);
			}
			else if ("TABLE".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Table, catalog, schema, table);
			}
			else if ("VIEW".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.View, catalog, schema, table);
			}
			else if ("PROCEDURE".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Procedure, catalog, schema, table);
			}
			else if ("COLUMNS".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Column, catalog, schema, table);
			}
			else if ("INDEXES".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Index, catalog, schema, table);
			}
			else if ("PARAMETERS".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.Parameter, catalog, schema, table);
			}
			else if ("PRIMARYKEYS".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.PrimaryKey, catalog, schema, table);
			}
			else if ("IMPORTED_FOREIGNKEYS".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.ImportedForeignKey, catalog, schema, table);
			}
			else if ("EXPORTED_FOREIGNKEYS".Equals(tableType))
			{
				return cache.GetSyncLock(CacheMetadataKind.ExportedForeignKey, catalog, schema, table);
			}
			return null;
		}

		/// <summary>
		/// Uses the same mapping as GetCachedObject but returns GetLockTarget. It has no ROOT
		/// branch, so ROOT returns null here.
		/// </summary>
		public override Object GetCachedObjectId(string tableType, string catalog, string schema, string table)
		{
			SchemaMetadataCache cache = GetOrCreateCache();
			if ("CATALOG".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Catalog, catalog, schema, table);
			}
			else if ("SCHEMA".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Schema, catalog, schema, table);
			}
			else if ("TABLE".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Table, catalog, schema, table);
			}
			else if ("VIEW".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.View, catalog, schema, table);
			}
			else if ("PROCEDURE".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Procedure, catalog, schema, table);
			}
			else if ("COLUMNS".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Column, catalog, schema, table);
			}
			else if ("INDEXES".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Index, catalog, schema, table);
			}
			else if ("PARAMETERS".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.Parameter, catalog, schema, table);
			}
			else if ("PRIMARYKEYS".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.PrimaryKey, catalog, schema, table);
			}
			else if ("IMPORTED_FOREIGNKEYS".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.ImportedForeignKey, catalog, schema, table);
			}
			else if ("EXPORTED_FOREIGNKEYS".Equals(tableType))
			{
				return cache.GetLockTarget(CacheMetadataKind.ExportedForeignKey, catalog, schema, table);
			}
			return null;
		}

		/// <summary>
		/// Reads the schemacacheduration connection property. When StringUtil2.ge holds for it, the
		/// default is returned without parsing. A ProviderException from StringUtil2.z is logged
		/// and also yields the default, which the constructor sets to 3600.
		/// </summary>
		private int ReadCacheDuration(int defaultValue)
		{
			string value = connection.GetConnectionProperty("schemacacheduration");
			if (!StringUtil2.ge(value))
			{
				try
				{
					return StringUtil2.z(value, defaultValue);
				}
				catch (ProviderException)
				{
					connection.LogMessage("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Computes the key only while StringUtil2.ge holds for the field and then reuses it. The
		/// constructor's call fills it, so later calls return the stored value.
		/// </summary>
		private String GetCacheKey()
		{
			if (StringUtil2.ge(this.cacheKey))
			{
				cacheKey = ComputeCacheKey();
			}
			return cacheKey;
		}

		private String ComputeCacheKey()
		{
			// ToUpper uses the current culture, so the key for non-ASCII characters can depend on
			// it.
			return connection.GetOAuthConnectionString().ToUpper();
		}
		
		/// <summary>
		/// Double-checked creation. A lookup without the lock returns an existing cache at once.
		/// Otherwise the check repeats under cachesLock, so two instances racing on a new key get
		/// one cache, and the creator's cacheDuration is the one used.
		/// </summary>
		internal SchemaMetadataCache GetOrCreateCache()
		{
			String key = GetCacheKey();
			SchemaMetadataCache cache = caches.Get(key);
			if (cache != null)
			{
				return cache;
			}
			else
			{
				lock (cachesLock)
				{
					if (caches.ContainsKey(key))
					{
						return caches.Get(key);
					}
					else
					{
						cache = new SchemaMetadataCache(connection, cacheDuration);
						caches.Put(key, cache);
						return cache;
					}
				}
			}
		}

		/// <summary>
		/// When m is not null, each table group is stored under the names of its first column, not
		/// the requested names. Returns the columns of groups whose first column passes the
		/// catalog, schema and table filters. A filter for which StringUtil2.ge holds is skipped;
		/// the others are tested with StringUtil2.ch.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo[] CacheGroupedColumns(EvdeFen.Sql.ColumnInfo[] columns, SchemaMetadataCache m, String catalog, String schema, String table)
		{
			ItemList<EvdeFen.Sql.ColumnInfo> results = new ItemList<EvdeFen.Sql.ColumnInfo>();
			FunctionTable<String, ItemList<EvdeFen.Sql.ColumnInfo>> columnsByTable = GroupColumnsByTable(columns);
			foreach (String key in columnsByTable.Keys) {
				 ItemList<EvdeFen.Sql.ColumnInfo> columnList = columnsByTable.hM(key);
				if (m != null)
				{
					// Each group is stored in full, including groups that the filters below
					// exclude.
					m.CacheColumns(columnList.hx(0).GetCatalogName(), columnList.hx(0).GetSchemaName(), columnList.hx(0).GetTableName(), columnList.f<EvdeFen.Sql.ColumnInfo>(typeof(EvdeFen.Sql.ColumnInfo)));
				}
				if (StringUtil2.ge(catalog) || StringUtil2.ch(columnList.hx(0).GetCatalogName(), catalog))
				{
					if (StringUtil2.ge(schema) || StringUtil2.ch(columnList.hx(0).GetSchemaName(), schema))
					{
						if (StringUtil2.ge(table) || StringUtil2.ch(columnList.hx(0).GetTableName(), table))
						{
							results.H(columnList);
						}
					}
				}
			}
			return results.f<EvdeFen.Sql.ColumnInfo>(typeof(EvdeFen.Sql.ColumnInfo));
		}

		/// <summary>
		/// The grouping key is rebuilt only when IsDifferentTable reports that a column belongs to
		/// a table other than lastTableKey, so a run of columns from one table builds it once. The
		/// map compares keys case-insensitively under the current culture, and a table that
		/// reappears later joins its earlier group.
		/// </summary>
		private FunctionTable<String, ItemList<EvdeFen.Sql.ColumnInfo>> GroupColumnsByTable(EvdeFen.Sql.ColumnInfo[] columns)
		{
			FunctionTable<String, ItemList<EvdeFen.Sql.ColumnInfo>> grouped = new FunctionTable<String, ItemList<EvdeFen.Sql.ColumnInfo>>((IComparer<string>)StringComparer.CurrentCultureIgnoreCase);
			foreach (var c in columns)
			{
				// Only the first column this instance ever sees takes this branch; after that,
				// lastTableKey stays set across calls.
				if (lastTableKey == null)
				{
					lastTableKey = SchemaMetadataCache.BuildCacheKey(c.GetCatalogName(), c.GetSchemaName(), c.GetTableName());
				}
				else if (IsDifferentTable(c.GetCatalogName(), c.GetSchemaName(), c.GetTableName()))
				{
					lastTableKey = SchemaMetadataCache.BuildCacheKey(c.GetCatalogName(), c.GetSchemaName(), c.GetTableName());
				}
				if (grouped.ContainsKey(lastTableKey))
				{
					grouped.hM(lastTableKey).Add(c);
				}
				else
				{
					ItemList<EvdeFen.Sql.ColumnInfo> tableColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
					tableColumns.Add(c);
					grouped.Jy(lastTableKey, tableColumns);
				}
			}
			return grouped;
		}

		/// <summary>
		/// Walks lastTableKey from its end, matching the table name, then the schema, then the
		/// catalog, each from its last character, against char.ToUpper of the input. Zero
		/// characters in the key are skipped, and the key's own characters are not upper-cased. A
		/// mismatch, or running out of key first, means different. A null table name throws
		/// NullReferenceException.
		/// </summary>
		private bool IsDifferentTable(string c, string d, string i)
		{
			// Example: with a key holding SALES, zero, DBO, zero, ORDERS, the call ("sales",
			// "dbo", "orders") matches ORDERS, skips the zero, matches DBO, skips, matches SALES
			// and ends with l at -1, returning false. With table "items", the final S matches,
			// then M against R returns true.
			int k = i.Length - 1;
			int l = lastTableKey.Length - 1;
			while (k >= 0)
			{
				if (l < 0)
				{
					return true;
				}
				char m = lastTableKey[l];
				if (m == 0)
				{
					l--;
					continue;
				}

				if (m != char.ToUpper(i[k]))
				{
					return true;
				}
				else
				{
					k--;
					l--;
				}
			}

			// With no schema, the names match only if the key has nothing left at this position
			// other than a zero character.
			if (StringUtil2.ge(d))
			{
				if (l >= 0 && lastTableKey[l] != 0)
				{
					return true;
				}
				return false;
			}
			k = d.Length - 1;
			while (k >= 0)
			{
				if (l < 0)
				{
					return true;
				}
				char n = lastTableKey[l];
				if (n == 0)
				{
					l--;
					continue;
				}

				if (n != char.ToUpper(d[k]))
				{
					return true;
				}
				else
				{
					k--;
					l--;
				}
			}

			// With no catalog, any non-zero key character still left means the key holds a catalog
			// that this column lacks.
			if (StringUtil2.ge(c))
			{
				if (l >= 0 && lastTableKey[l] != 0)
				{
					return true;
				}
				return false;
			}
			k = c.Length - 1;
			while (k >= 0)
			{
				if (l < 0)
				{
					return true;
				}
				char o = lastTableKey[l];
				if (o == 0)
				{
					l--;
					continue;
				}

				if (o != char.ToUpper(c[k]))
				{
					return true;
				}
				else
				{
					k--;
					l--;
				}
			}

			// Once all three names have matched, any remaining non-zero key characters mean the
			// key's catalog part is longer than the column's.
			if (l >= 0 && lastTableKey[l] != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Messages are dropped while logger is null, which covers calls made before the
		/// constructor assigns it.
		/// </summary>
		private void Log(int lvl, string cat, string lm)
		{
			if (logger != null)
			{
				logger.Log(lvl, cat, lm);
			}
		}

		private void Log(int lvl, string cat, string lm, string[] stringArg)
		{
			if (logger != null)
			{
				logger.Log(lvl, cat, lm, stringArg);
			}
		}
	}
}
