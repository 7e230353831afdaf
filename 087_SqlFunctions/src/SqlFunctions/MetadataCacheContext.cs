/*
 * Puts a shared MetaCache in front of a live metadata source, so lookups of catalogs, schemas,
 * tables, columns, indexes, procedures and procedure parameters are served from the cache where
 * possible. Each Get method first checks its per-kind flag, built once in the constructor from
 * connection properties and DbOptions. When that flag is off, the call goes straight to the
 * source. When it is on, the lookup runs up to three stages: an optional unlocked read that can
 * fall back to a Load helper, a read under a per-object lock, and a re-read under the ROOT lock
 * that fetches from the source and inserts the result under an id lock. Connect must run before
 * any cached lookup because it creates the cache, and Close releases it.
 */
using System;
using System.Threading;
using EvdeFen.Sql;
namespace SqlFunctions
{
	/// <summary>
	/// Overrides only the metadata reads; members it does not override are left to the
	/// ProxyIDataAccess base, which receives the same context and source.
	/// </summary>
	internal class MetadataCacheContext : ProxyIDataAccess
	{
		/// <summary>
		/// Supplies options, connection properties, logging and instance creation to every stage.
		/// </summary>
		private IDataContext context;
		/// <summary>
		/// Null until Connect, so Connect must have run before any Get method whose flag is on;
		/// each Get method copies it to a local before use.
		/// </summary>
		private MetaCache metaCache;
		/// <summary>
		/// Live metadata provider, used whenever a cache stage misses; Connect throws
		/// ProviderException when it is null.
		/// </summary>
		private IDataAccess source;
		/// <summary>
		/// Assigned in Connect; while it is null, GetTableTypeCode treats only "TABLE" as a table
		/// type.
		/// </summary>
		private ITableTypeExtension tableTypeExtension;
		/// <summary>
		/// Computed once in the constructor, so option changes made later do not affect this
		/// instance.
		/// </summary>
		private MetadataFlags flags;
		public MetadataCacheContext(IDataContext context, IDataAccess source) : base(context, source)
		{
			this.context = context;
			this.source = source;
			flags = BuildSettings(context);
		}
		/// <summary>
		/// Each stage ends on the first non-null cache result. With the cache flag set, an unlocked
		/// read that throws MetadataException records the CATALOG insert lock and hands over to
		/// LoadCatalogs. Next comes a read under the CATALOG object lock, and last a re-read under
		/// the ROOT lock. A throw at that last read marks the entry expired, and a miss there
		/// fetches from the source and stores the result.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			// With catalog caching off, no cache is touched, so this path works even before
			// Connect.
			if (!flags.ReportsCatalog)
			{
				return source.GetCatalogs();
			}
			MetaCache cache = metaCache;
			CatalogInfo[] catalogs = null;
			object insertLock = null;
			// The unlocked fast path runs only when the flag bit is set in the cache's timeout
			// value.
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					catalogs = cache.GetCatalogs();
				}
				catch (MetadataException)
				{
					// Kept so the insert in the last stage reuses this lock instead of asking for
					// it again.
					insertLock = cache.GetCachedObjectId("CATALOG", null, null, null);
					catalogs = LoadCatalogs();
				}
				if (catalogs != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved catalog from MetaCache Success: {0} results", catalogs.Length), 2, "META", "Schema");
					return catalogs;
				}
			}
			// A plain null is a miss and falls through to the next stage; the exception is ignored
			// here because the ROOT stage repeats the read and records it.
			object readLock = cache.GetCachedObject("CATALOG", null, null, null);
			lock (readLock)
			{
				try
				{
					catalogs = cache.GetCatalogs();
				}
				catch (MetadataException)
				{
				}
			}
			if (catalogs != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved catalog from MetaCache Success: {0} results", catalogs.Length), 2, "META", "Schema");
				return catalogs;
			}
			// Re-checking under ROOT picks up a result that another thread stored while this one
			// waited; ROOT stays locked across the source call and the insert.
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					catalogs = cache.GetCatalogs();
				}
				catch (MetadataException)
				{
					// Records that the cached entry threw, which decides whether ClearCache runs
					// before the insert.
					expired = true;
				}
				if (catalogs != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved catalog from MetaCache Success: {0} results", catalogs.Length), 2, "META", "Schema");
					return catalogs;
				}
				// A null from the source is logged as 0 results and is still handed to
				// SetCatalogs.
				catalogs = source.GetCatalogs();
				context.LogMessage(LocalizedMessages2.Format("Retrieved catalog from LiveServer Success: {0} results", catalogs?.Length ?? 0), 2, "META", "Schema");
				// Still null here unless the fast path threw and recorded it.
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("CATALOG", null, null, null);
				}
				// Taken inside ROOT, so the nesting order is ROOT then the id lock, the same order
				// the Load helpers use.
				lock (insertLock)
				{
					// Only after an expiring read does ClearCache run for these keys with the ROOT
					// and CATALOG level names, before the fresh list is stored.
					if (expired)
					{
						cache.ClearCache(null, null, null, "ROOT", "CATALOG");
					}
					cache.SetCatalogs(catalogs);
					context.LogMessage(LocalizedMessages2.Format("Inserted catalog into MetaCache Success: {0} results", catalogs?.Length ?? 0), 2, "META", "Schema");
				}
			}
			// Reached only after a source fetch; every cache hit has already returned.
			return catalogs;
		}
		/// <summary>
		/// Same three stages as GetCatalogs, keyed by catalog; a null catalog is logged as
		/// &lt;NULL&gt; and still used as a key.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			if (!flags.ReportsSchema)
			{
				return source.GetSchemas(catalog);
			}
			MetaCache cache = metaCache;
			SchemaInfo[] schemas = null;
			object insertLock = null;
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					schemas = cache.GetSchemas(catalog);
				}
				catch (MetadataException)
				{
					insertLock = cache.GetCachedObjectId("SCHEMA", catalog, null, null);
					schemas = LoadSchemas(catalog);
				}
				if (schemas != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog?.ToString() ?? "<NULL>", schemas.Length), 2, "META", "Schema");
					return schemas;
				}
			}
			object readLock = cache.GetCachedObject("SCHEMA", catalog, null, null);
			lock (readLock)
			{
				try
				{
					schemas = cache.GetSchemas(catalog);
				}
				catch (MetadataException)
				{
				}
			}
			if (schemas != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog?.ToString() ?? "<NULL>", schemas.Length), 2, "META", "Schema");
				return schemas;
			}
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					schemas = cache.GetSchemas(catalog);
				}
				catch (MetadataException)
				{
					expired = true;
				}
				if (schemas != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog?.ToString() ?? "<NULL>", schemas.Length), 2, "META", "Schema");
					return schemas;
				}
				schemas = source.GetSchemas(catalog);
				context.LogMessage(LocalizedMessages2.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", catalog?.ToString() ?? "<NULL>", schemas?.Length ?? 0), 2, "META", "Schema");
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("SCHEMA", catalog, null, null);
				}
				lock (insertLock)
				{
					if (expired)
					{
						// On expiry, the cache is cleared for this catalog with the CATALOG and
						// SCHEMA level names before storing.
						cache.ClearCache(catalog, null, null, "CATALOG", "SCHEMA");
					}
					cache.SetSchemas(catalog, schemas);
					context.LogMessage(LocalizedMessages2.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", catalog?.ToString() ?? "<NULL>", schemas?.Length ?? 0), 2, "META", "Schema");
				}
			}
			return schemas;
		}
		/// <summary>
		/// Same stages as GetCatalogs, with two additions. The cache may be read and filled for a
		/// broader set of table types than requested, and the live fetch may drop name filters.
		/// Both widenings are undone before returning, by FilterByTableType and FilterByName.
		/// </summary>
		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			if (!flags.ReportsTable)
			{
				return source.GetTables(catalog, schema, table, tableTypes);
			}
			// The requested array is kept only when it has exactly one entry and Tables and Views
			// are not both full-metadata types; otherwise null, meaning all types. Example:
			// {"TABLE"} stays {"TABLE"}, while {"TABLE","VIEW"} becomes null, so the cache holds
			// every type and the reference check below runs FilterByTableType. A null tableTypes
			// stays null and is never filtered.
			string[] cacheTableTypes = ((tableTypes != null && !(IsFullMetadataType("Tables") && IsFullMetadataType("Views"))) ? ((tableTypes.Length != 1) ? null : tableTypes) : null);
			MetaCache cache = metaCache;
			TableInfo[] tables = null;
			object insertLock = null;
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					tables = cache.GetTables(catalog, schema, table, cacheTableTypes);
				}
				catch (MetadataException)
				{
					insertLock = cache.GetCachedObjectId("TABLE", catalog, schema, table);
					tables = LoadTables(catalog, schema, table, cacheTableTypes);
				}
				if (tables != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table?.ToString() ?? "<NULL>", cacheTableTypes == null ? "<NULL>" : cacheTableTypes[0], tables.Length), 2, "META", "Schema");
					// A reference comparison, true only when cacheTableTypes was widened to null
					// from a non-null request.
					if (cacheTableTypes != tableTypes)
					{
						tables = FilterByTableType(tables, tableTypes);
					}
					return tables;
				}
			}
			object readLock = cache.GetCachedObject("TABLE", catalog, schema, table);
			lock (readLock)
			{
				try
				{
					tables = cache.GetTables(catalog, schema, table, cacheTableTypes);
				}
				catch (MetadataException)
				{
				}
			}
			if (tables != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table?.ToString() ?? "<NULL>", cacheTableTypes == null ? "<NULL>" : cacheTableTypes[0], tables.Length), 2, "META", "Schema");
				if (cacheTableTypes != tableTypes)
				{
					tables = FilterByTableType(tables, tableTypes);
				}
				return tables;
			}
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					tables = cache.GetTables(catalog, schema, table, cacheTableTypes);
				}
				catch (MetadataException)
				{
					expired = true;
				}
				if (tables != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table?.ToString() ?? "<NULL>", cacheTableTypes == null ? "<NULL>" : cacheTableTypes[0], tables.Length), 2, "META", "Schema");
					if (cacheTableTypes != tableTypes)
					{
						tables = FilterByTableType(tables, tableTypes);
					}
					return tables;
				}
				string queryCatalog = catalog;
				string querySchema = schema;
				string queryTable = null;
				// The table name is kept as a source filter only if the source filters table names
				// exactly or a pseudo table provider is configured; otherwise the source returns
				// every table in the catalog and schema.
				bool exactFilter = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, nullValue: false);
				bool hasPseudoTables = ConfigHost.ConfigSource.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
				if (exactFilter | hasPseudoTables)
				{
					queryTable = table;
				}
				// Full-metadata mode for the requested types drops all three keys, so one source
				// call covers everything.
				if (ShouldFetchAll(tableTypes))
				{
					queryCatalog = null;
					querySchema = null;
					queryTable = null;
				}
				// Fetched and later stored under the query keys, which may be broader than the
				// caller's.
				tables = source.GetTables(queryCatalog, querySchema, queryTable, cacheTableTypes);
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("TABLE", catalog, schema, table);
				}
				lock (insertLock)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", table?.ToString() ?? "<NULL>", cacheTableTypes == null ? "<NULL>" : cacheTableTypes[0], tables?.Length ?? 0), 2, "META", "Schema");
					if (expired)
					{
						// On expiry, the cache is cleared with the query keys, matching the keys
						// the insert below uses.
						cache.ClearCache(queryCatalog, querySchema, queryTable, "SCHEMA", "TABLE");
					}
					cache.SetTables(queryCatalog, querySchema, queryTable, cacheTableTypes, tables);
					context.LogMessage(LocalizedMessages2.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table?.ToString() ?? "<NULL>", cacheTableTypes == null ? "<NULL>" : cacheTableTypes[0], tables?.Length ?? 0), 2, "META", "Schema");
				}
				// Narrows only by the keys that were dropped; a key still sent to the source is
				// passed to FilterByName as null so it is not rechecked. Example:
				// GetTables("db","dbo","Orders",null) without exact filtering queries
				// ("db","dbo",null), then calls FilterByName(tables, null, null, "Orders").
				if (queryTable != table || querySchema != schema || queryCatalog != catalog)
				{
					tables = FilterByName(tables, queryCatalog == null ? catalog : null, querySchema == null ? schema : null, queryTable == null ? table : null);
				}
			}
			// Applies to source results too, since they were fetched with cacheTableTypes.
			if (cacheTableTypes != tableTypes)
			{
				tables = FilterByTableType(tables, tableTypes);
			}
			return tables;
		}
		/// <summary>
		/// Same stages as GetCatalogs, gated by flags.ReportsKey, which BuildSettings takes from
		/// the Column kind. When "Columns" is a full-metadata type, the source is queried with all
		/// keys null, and the cache is read again with the caller's keys to return only this
		/// table's columns.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			if (!flags.ReportsKey)
			{
				return source.GetColumns(catalog, schema, table);
			}
			MetaCache cache = metaCache;
			ColumnInfo[] columns = null;
			object insertLock = null;
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					columns = cache.GetColumns(catalog, schema, table);
				}
				catch (MetadataException)
				{
					insertLock = cache.GetCachedObjectId("COLUMNS", catalog, schema, table);
					columns = LoadColumns(catalog, schema, table);
					// LoadColumns may have stored the complete set under null keys, so a second
					// read with the caller's keys narrows it to this table.
					if (IsFullMetadataType("Columns"))
					{
						columns = cache.GetColumns(catalog, schema, table);
					}
				}
				if (columns != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", columns.Length), 2, "META", "Schema");
					return columns;
				}
			}
			object columnsLock = cache.GetCachedObject("COLUMNS", catalog, schema, table);
			// Read once here, then used both to widen the keys and to decide the final re-read.
			bool fetchAll = IsFullMetadataType("Columns");
			object readLock = columnsLock;
			lock (readLock)
			{
				try
				{
					columns = cache.GetColumns(catalog, schema, table);
				}
				catch (MetadataException)
				{
				}
			}
			if (columns != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", columns.Length), 2, "META", "Schema");
				return columns;
			}
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					columns = cache.GetColumns(catalog, schema, table);
				}
				catch (MetadataException)
				{
					expired = true;
				}
				if (columns != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", columns.Length), 2, "META", "Schema");
					return columns;
				}
				string queryCatalog = catalog;
				string querySchema = schema;
				string queryTable = table;
				if (fetchAll)
				{
					queryCatalog = null;
					querySchema = null;
					queryTable = null;
				}
				columns = source.GetColumns(queryCatalog, querySchema, queryTable);
				context.LogMessage(LocalizedMessages2.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", columns?.Length ?? 0), 2, "META", "Schema");
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("COLUMNS", catalog, schema, table);
				}
				lock (insertLock)
				{
					if (expired)
					{
						// On expiry, the cache is cleared with the query keys and the TABLE and
						// COLUMNS level names.
						cache.ClearCache(queryCatalog, querySchema, queryTable, "TABLE", "COLUMNS");
					}
					cache.SetColumns(queryCatalog, querySchema, queryTable, columns);
					context.LogMessage(LocalizedMessages2.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", columns?.Length ?? 0), 2, "META", "Schema");
				}
			}
			// After a widened fetch the local holds every column, so the cache is read with the
			// caller's keys instead.
			if (fetchAll)
			{
				columns = cache.GetColumns(catalog, schema, table);
			}
			return columns;
		}
		/// <summary>
		/// Same stages as GetCatalogs, keyed by catalog, schema and table, with no key widening; on
		/// expiry the cache is cleared with the TABLE and INDEXES level names.
		/// </summary>
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			if (!flags.ReportsIndex)
			{
				return source.GetIndexes(catalog, schema, table);
			}
			MetaCache cache = metaCache;
			IndexInfo[] indexes = null;
			object insertLock = null;
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					indexes = cache.GetIndexes(catalog, schema, table);
				}
				catch (MetadataException)
				{
					insertLock = cache.GetCachedObjectId("INDEXES", catalog, schema, table);
					indexes = LoadIndexes(catalog, schema, table);
				}
				if (indexes != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", indexes.Length), 2, "META", "Schema");
					return indexes;
				}
			}
			object readLock = cache.GetCachedObject("INDEXES", catalog, schema, table);
			lock (readLock)
			{
				try
				{
					indexes = cache.GetIndexes(catalog, schema, table);
				}
				catch (MetadataException)
				{
				}
			}
			if (indexes != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", indexes.Length), 2, "META", "Schema");
				return indexes;
			}
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					indexes = cache.GetIndexes(catalog, schema, table);
				}
				catch (MetadataException)
				{
					expired = true;
				}
				if (indexes != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", indexes.Length), 2, "META", "Schema");
					return indexes;
				}
				indexes = source.GetIndexes(catalog, schema, table);
				context.LogMessage(LocalizedMessages2.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", indexes?.Length ?? 0), 2, "META", "Schema");
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("INDEXES", catalog, schema, table);
				}
				lock (insertLock)
				{
					if (expired)
					{
						cache.ClearCache(catalog, schema, table, "TABLE", "INDEXES");
					}
					cache.SetIndexes(catalog, schema, table, indexes);
					context.LogMessage(LocalizedMessages2.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", table?.ToString() ?? "<NULL>", indexes?.Length ?? 0), 2, "META", "Schema");
				}
			}
			return indexes;
		}
		/// <summary>
		/// Same stages as GetCatalogs, keyed by catalog, schema and procedure name; on expiry the
		/// cache is cleared with the SCHEMA and PROCEDURE level names.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			if (!flags.ReportsProcedure)
			{
				return source.GetProcedures(catalog, schema, procedure);
			}
			MetaCache cache = metaCache;
			SpInfo[] procedures = null;
			object insertLock = null;
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					procedures = cache.GetProcedures(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
					insertLock = cache.GetCachedObjectId("PROCEDURE", catalog, schema, procedure);
					procedures = LoadProcedures(catalog, schema, procedure);
				}
				if (procedures != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", procedures.Length), 2, "META", "Schema");
					return procedures;
				}
			}
			object readLock = cache.GetCachedObject("PROCEDURE", catalog, schema, procedure);
			lock (readLock)
			{
				try
				{
					procedures = cache.GetProcedures(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
				}
			}
			if (procedures != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", procedures.Length), 2, "META", "Schema");
				return procedures;
			}
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					procedures = cache.GetProcedures(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
					expired = true;
				}
				if (procedures != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", procedures.Length), 2, "META", "Schema");
					return procedures;
				}
				procedures = source.GetProcedures(catalog, schema, procedure);
				context.LogMessage(LocalizedMessages2.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", procedures?.Length ?? 0), 2, "META", "Schema");
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("PROCEDURE", catalog, schema, procedure);
				}
				lock (insertLock)
				{
					if (expired)
					{
						cache.ClearCache(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
					}
					cache.SetProcedures(catalog, schema, procedure, procedures);
					context.LogMessage(LocalizedMessages2.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", procedures?.Length ?? 0), 2, "META", "Schema");
				}
			}
			return procedures;
		}
		/// <summary>
		/// Same stages as GetProcedures, keyed by procedure; its fast path falls back to
		/// LoadProcParams, which takes no locks.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			if (!flags.ReportsParameter)
			{
				return source.GetProcedureParameters(catalog, schema, procedure);
			}
			object insertLock = null;
			MetaCache cache = metaCache;
			SpParameterInfo[] parameters = null;
			if (HasCacheFlag(cache, NumericConstants.One))
			{
				try
				{
					parameters = cache.GetProcParams(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
					insertLock = cache.GetCachedObjectId("PARAMETERS", catalog, schema, procedure);
					parameters = LoadProcParams(catalog, schema, procedure);
				}
				if (parameters != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", parameters.Length), 2, "META", "Schema");
					return parameters;
				}
			}
			object readLock = cache.GetCachedObject("PARAMETERS", catalog, schema, procedure);
			lock (readLock)
			{
				try
				{
					parameters = cache.GetProcParams(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
				}
			}
			if (parameters != null)
			{
				context.LogMessage(LocalizedMessages2.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", parameters.Length), 2, "META", "Schema");
				return parameters;
			}
			readLock = cache.GetCachedObject("ROOT", null, null, null);
			lock (readLock)
			{
				bool expired = false;
				try
				{
					parameters = cache.GetProcParams(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
					expired = true;
				}
				if (parameters != null)
				{
					context.LogMessage(LocalizedMessages2.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", parameters.Length), 2, "META", "Schema");
					return parameters;
				}
				parameters = source.GetProcedureParameters(catalog, schema, procedure);
				context.LogMessage(LocalizedMessages2.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", parameters?.Length ?? 0), 2, "META", "Schema");
				if (insertLock == null)
				{
					insertLock = cache.GetCachedObjectId("PARAMETERS", catalog, schema, procedure);
				}
				lock (insertLock)
				{
					if (expired)
					{
						cache.ClearCache(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
					}
					cache.SetProcParams(catalog, schema, procedure, parameters);
					context.LogMessage(LocalizedMessages2.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", procedure?.ToString() ?? "<NULL>", parameters?.Length ?? 0), 1, "META", "Schema");
				}
			}
			return parameters;
		}
		/// <summary>
		/// Checks the source first, so a missing source fails before anything is created. It then
		/// creates the table type extension and the cache from the context and calls ShutdownCache
		/// on the new cache. Any failure is logged at level 1 through the context's logger, if
		/// there is one. The failure is then rethrown as an Exception with the
		/// StringUtil2.GetMessage text and the original exception as its inner exception.
		/// </summary>
		public override void Connect()
		{
			if (source == null)
			{
				throw new ProviderException("MetadataCacheContext", "There is no source DataContext!");
			}
			try
			{
				tableTypeExtension = (ITableTypeExtension)context.CreateInstance(typeof(ITableTypeExtension));
				metaCache = new MetaCacheFactory().Create(context);
				metaCache.ShutdownCache();
			}
			catch (Exception ex)
			{
				ILogger logger = context.GetLogger();
				logger?.Log(1, "MetadataCacheContext", StringUtil2.GetMessage(ex));
				throw new Exception(StringUtil2.GetMessage(ex), ex);
			}
		}
		/// <summary>
		/// Does nothing when Connect never created the cache; the reference is kept, so
		/// GetMetaCache still returns it after Close.
		/// </summary>
		public override void Close()
		{
			if (metaCache != null)
			{
				metaCache.ReleaseCache();
			}
		}
		/// <summary>
		/// Catalog and schema share the Schema switch, and table and column share the Table switch.
		/// ReportsKey, which gates GetColumns, comes from the Column switch. The method is static,
		/// so it needs only a context.
		/// </summary>
		public static MetadataFlags BuildSettings(IDataContext context)
		{
			MetadataFlags settings = new MetadataFlags();
			settings.ReportsCatalog = (settings.ReportsSchema = IsCacheEnabled(CacheMetadataKind.Schema, context));
			settings.ReportsColumn = (settings.ReportsTable = IsCacheEnabled(CacheMetadataKind.Table, context));
			settings.ReportsKey = IsCacheEnabled(CacheMetadataKind.Column, context);
			settings.ReportsProcedure = IsCacheEnabled(CacheMetadataKind.Procedure, context);
			settings.ReportsParameter = IsCacheEnabled(CacheMetadataKind.ProcedureParameter, context);
			settings.ReportsIndex = IsCacheEnabled(CacheMetadataKind.Index, context);
			return settings;
		}
		/// <summary>
		/// Returns null before Connect.
		/// </summary>
		internal MetaCache GetMetaCache()
		{
			return metaCache;
		}
		/// <summary>
		/// Looks the name up in the QueryFullMetadata option, a string array; a null or empty array
		/// means no type is fetched in full. Example: with {"Columns"}, "Columns" gives true and
		/// "Tables" gives false.
		/// </summary>
		protected internal bool IsFullMetadataType(string type)
		{
			string[] array = (string[])context.GetDbOption(DbOptions.QueryFullMetadata);
			if (array != null && array.Length != 0)
			{
				return StringUtil2.IndexOf(array, type) > -1;
			}
			return false;
		}
		/// <summary>
		/// With an extension, a name found in its GetTableTypes list maps to "T" and any other name
		/// to "V". Without an extension, only "TABLE", ignoring case, maps to "T". ShouldFetchAll
		/// uses these codes to test whether all requested types fall into one full-metadata class.
		/// </summary>
		protected internal string GetTableTypeCode(string tableType)
		{
			if (tableTypeExtension != null)
			{
				if (StringUtil2.IndexOf(tableTypeExtension.GetTableTypes(), tableType) <= -1)
				{
					return "V";
				}
				return "T";
			}
			if (!StringUtil2.EqualsIgnoreCase("TABLE", tableType))
			{
				return "V";
			}
			return "T";
		}
		/// <summary>
		/// For Schema, Table and Index, a non-empty singular connection property wins over its
		/// plural form, and either one wins over the DbOption, which defaults to true when unset.
		/// ToBoolean receives the option value as its fallback, and any exception also yields it.
		/// Example: "cachemetadatatable" empty and "cachemetadatatables" set to "false" gives
		/// false.
		/// </summary>
		private static bool IsCacheEnabled(CacheMetadataKind kind, IDataContext context)
		{
			switch (kind)
			{
			case CacheMetadataKind.Catalog:
			case CacheMetadataKind.Schema:
			{
				string schemaProperty = context.GetConnectionProperty("cachemetadataschema");
				string schemasProperty = context.GetConnectionProperty("cachemetadataschemas");
				bool defaultValue = context.GetBoolOptionFor(DbOptions.CacheMetadataSchemas, defaultValue: true);
				try
				{
					if (!StringUtil2.IsNullOrEmpty(schemaProperty))
					{
						return StringUtil2.ToBoolean(schemaProperty, defaultValue);
					}
					if (!StringUtil2.IsNullOrEmpty(schemasProperty))
					{
						return StringUtil2.ToBoolean(schemasProperty, defaultValue);
					}
					return defaultValue;
				}
				catch (Exception)
				{
					return defaultValue;
				}
			}
			case CacheMetadataKind.Table:
			{
				string tableProperty = context.GetConnectionProperty("cachemetadatatable");
				string tablesProperty = context.GetConnectionProperty("cachemetadatatables");
				bool defaultValue2 = context.GetBoolOptionFor(DbOptions.CacheMetadataTables, defaultValue: true);
				try
				{
					if (!StringUtil2.IsNullOrEmpty(tableProperty))
					{
						return StringUtil2.ToBoolean(tableProperty, defaultValue2);
					}
					if (!StringUtil2.IsNullOrEmpty(tablesProperty))
					{
						return StringUtil2.ToBoolean(tablesProperty, defaultValue2);
					}
					return defaultValue2;
				}
				catch (Exception)
				{
					return defaultValue2;
				}
			}
			// These three kinds read one named option each, falling back to their DbOption, which
			// itself defaults to true.
			case CacheMetadataKind.Column:
				return context.GetBoolOption("cachemetadatatablecolumns", context.GetBoolOptionFor(DbOptions.CacheMetadataTableColumns, defaultValue: true));
			case CacheMetadataKind.Procedure:
				return context.GetBoolOption("cachemetadataprocedures", context.GetBoolOptionFor(DbOptions.CacheMetadataProcedures, defaultValue: true));
			case CacheMetadataKind.ProcedureParameter:
				return context.GetBoolOption("cachemetadataprocedureparameters", context.GetBoolOptionFor(DbOptions.CacheMetadataProcedureParameters, defaultValue: true));
			case CacheMetadataKind.Index:
			{
				string indexProperty = context.GetConnectionProperty("cachemetadataindex");
				string indexesProperty = context.GetConnectionProperty("cachemetadataindexes");
				bool defaultValue3 = context.GetBoolOptionFor(DbOptions.CacheMetadataIndex, defaultValue: true);
				try
				{
					if (!StringUtil2.IsNullOrEmpty(indexProperty))
					{
						return StringUtil2.ToBoolean(indexProperty, defaultValue3);
					}
					if (!StringUtil2.IsNullOrEmpty(indexesProperty))
					{
						return StringUtil2.ToBoolean(indexesProperty, defaultValue3);
					}
					return defaultValue3;
				}
				catch (Exception)
				{
					return defaultValue3;
				}
			}
			// Catalog shares the Schema case, so only kinds not listed above reach this branch and
			// are never cached.
			default:
				return false;
			}
		}
		/// <summary>
		/// Treats the GetCacheTimeout value as a bit set and reports whether any bit of flag is in
		/// it; the Get methods use this to choose the unlocked fast path.
		/// </summary>
		private static bool HasCacheFlag(MetaCache cache, long flag)
		{
			if ((cache.GetCacheTimeout() & flag) != 0L)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Fallback after an unlocked read threw. It reads again under the CATALOG object lock and
		/// returns any hit. If that read also throws, it fetches from the source under ROOT, then
		/// clears and stores under the CATALOG id lock and returns the fresh list. A plain null
		/// read returns null, and the caller continues with its locked stages.
		/// </summary>
		private CatalogInfo[] LoadCatalogs()
		{
			MetaCache cache = metaCache;
			try
			{
				object obj = cache.GetCachedObject("CATALOG", null, null, null);
				bool lockTaken = false;
				try
				{
					// Passing lockTaken by ref lets the finally block exit only a lock that was
					// actually entered.
					Monitor.Enter(obj, ref lockTaken);
					CatalogInfo[] array = cache.GetCatalogs();
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			catch (MetadataException)
			{
				object obj2 = cache.GetCachedObject("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(obj2, ref lockTaken2);
					CatalogInfo[] catalogs = source.GetCatalogs();
					lock (cache.GetCachedObjectId("CATALOG", null, null, null))
					{
						cache.ClearCache(null, null, null, "ROOT", "CATALOG");
						cache.SetCatalogs(catalogs);
					}
					return catalogs;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Same pattern as LoadCatalogs, keyed by catalog, with the CATALOG and SCHEMA level names
		/// on clear.
		/// </summary>
		private SchemaInfo[] LoadSchemas(string catalog)
		{
			MetaCache cache = metaCache;
			try
			{
				object obj = cache.GetCachedObject("SCHEMA", catalog, null, null);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					SchemaInfo[] array = cache.GetSchemas(catalog);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			catch (MetadataException)
			{
				object obj2 = cache.GetCachedObject("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(obj2, ref lockTaken2);
					SchemaInfo[] schemas = source.GetSchemas(catalog);
					lock (cache.GetCachedObjectId("SCHEMA", null, null, null))
					{
						cache.ClearCache(catalog, null, null, "CATALOG", "SCHEMA");
						cache.SetSchemas(catalog, schemas);
					}
					return schemas;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Same pattern as LoadCatalogs for columns. When "Columns" is a full-metadata type, the
		/// source call and the stored entry use null keys, which is why GetColumns reads the cache
		/// again afterwards.
		/// </summary>
		private ColumnInfo[] LoadColumns(string catalog, string schema, string table)
		{
			MetaCache cache = metaCache;
			try
			{
				object obj = cache.GetCachedObject("COLUMNS", catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					ColumnInfo[] array = cache.GetColumns(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			catch (MetadataException)
			{
				if (IsFullMetadataType("Columns"))
				{
					catalog = null;
					schema = null;
					table = null;
				}
				object obj2 = cache.GetCachedObject("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(obj2, ref lockTaken2);
					ColumnInfo[] columns = source.GetColumns(catalog, schema, table);
					lock (cache.GetCachedObjectId("TABLE", null, null, null))
					{
						cache.ClearCache(catalog, schema, table, "TABLE", "COLUMNS");
						cache.SetColumns(catalog, schema, table, columns);
					}
					return columns;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Same pattern as LoadCatalogs, keyed by catalog, schema and table, with the TABLE and
		/// INDEXES level names on clear.
		/// </summary>
		private IndexInfo[] LoadIndexes(string catalog, string schema, string table)
		{
			MetaCache cache = metaCache;
			try
			{
				object obj = cache.GetCachedObject("INDEXES", catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					IndexInfo[] array = cache.GetIndexes(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			catch (MetadataException)
			{
				object obj2 = cache.GetCachedObject("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(obj2, ref lockTaken2);
					IndexInfo[] indexes = source.GetIndexes(catalog, schema, table);
					lock (cache.GetCachedObjectId("TABLE", null, null, null))
					{
						cache.ClearCache(catalog, schema, table, "TABLE", "INDEXES");
						cache.SetIndexes(catalog, schema, table, indexes);
					}
					return indexes;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// The table query keys are widened by the same rules as in GetTables, and the result is
		/// narrowed back to the requested names. The source fetch here runs inside the TABLE id
		/// lock as well as ROOT.
		/// </summary>
		private TableInfo[] LoadTables(string catalog, string schema, string table, string[] tableTypes)
		{
			MetaCache cache = metaCache;
			try
			{
				object obj = cache.GetCachedObject("TABLE", catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					TableInfo[] array = cache.GetTables(catalog, schema, table, tableTypes);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			catch (MetadataException)
			{
				string text = catalog;
				string text2 = schema;
				string text3 = null;
				bool flag = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, nullValue: false);
				bool flag2 = ConfigHost.ConfigSource.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
				if (flag || flag2)
				{
					text3 = table;
				}
				if (ShouldFetchAll(tableTypes))
				{
					text = null;
					text2 = null;
					text3 = null;
				}
				object obj2 = cache.GetCachedObject("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(obj2, ref lockTaken2);
					lock (cache.GetCachedObjectId("TABLE", null, null, null))
					{
						TableInfo[] tables = source.GetTables(text, text2, text3, tableTypes);
						cache.ClearCache(text, text2, text3, "SCHEMA", "TABLE");
						cache.SetTables(text, text2, text3, tableTypes, tables);
						// Stores under the widened keys but returns the narrowed list; narrowing
						// by type is left to GetTables, which compares cacheTableTypes with
						// tableTypes.
						return FilterByName(tables, text == null ? catalog : null, text2 == null ? schema : null, text3 == null ? table : null);
					}
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Same pattern as LoadCatalogs, keyed by procedure, with the SCHEMA and PROCEDURE level
		/// names on clear.
		/// </summary>
		private SpInfo[] LoadProcedures(string catalog, string schema, string procedure)
		{
			MetaCache cache = metaCache;
			try
			{
				object obj = cache.GetCachedObject("PROCEDURE", catalog, schema, procedure);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(obj, ref lockTaken);
					SpInfo[] array = cache.GetProcedures(catalog, schema, procedure);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj);
					}
				}
			}
			catch (MetadataException)
			{
				object obj2 = cache.GetCachedObject("ROOT", null, null, null);
				bool lockTaken2 = false;
				try
				{
					Monitor.Enter(obj2, ref lockTaken2);
					SpInfo[] procedures = source.GetProcedures(catalog, schema, procedure);
					lock (cache.GetCachedObjectId("PROCEDURE", null, null, null))
					{
						cache.ClearCache(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
						cache.SetProcedures(catalog, schema, procedure, procedures);
					}
					return procedures;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Takes no locks, unlike the other loaders: a cache hit is returned, a MetadataException
		/// leads to a source fetch that is cleared and stored directly, and a plain null returns
		/// null.
		/// </summary>
		private SpParameterInfo[] LoadProcParams(string catalog, string schema, string procedure)
		{
			MetaCache cache = metaCache;
			try
			{
				SpParameterInfo[] array = cache.GetProcParams(catalog, schema, procedure);
				if (array != null)
				{
					return array;
				}
			}
			catch (MetadataException)
			{
				SpParameterInfo[] procedureParameters = source.GetProcedureParameters(catalog, schema, procedure);
				cache.ClearCache(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
				cache.SetProcParams(catalog, schema, procedure, procedureParameters);
				return procedureParameters;
			}
			return null;
		}
		/// <summary>
		/// Keeps, in input order, the tables whose GetTableType value is in tableTypes. It is only
		/// reached when tableTypes is non-null, because a null request leaves cacheTableTypes equal
		/// to it.
		/// </summary>
		private TableInfo[] FilterByTableType(TableInfo[] tables, string[] tableTypes)
		{
			TableInfoCollection filtered = new TableInfoCollection();
			for (int i = 0; i < tables.Length; i++)
			{
				TableInfo tableInfo = tables[i];
				if (StringUtil2.Contains(tableTypes, tableInfo.GetTableType()))
				{
					filtered.Add(tableInfo);
				}
			}
			return filtered.GetAll();
		}
		/// <summary>
		/// This narrows a widened fetch to the requested names, matched ignoring case; a null name
		/// matches any.
		/// </summary>
		private TableInfo[] FilterByName(TableInfo[] tables, string catalog, string schema, string table)
		{
			if (tables == null)
			{
				return null;
			}
			TableInfoCollection filtered = new TableInfoCollection();
			for (int i = 0; i < tables.Length; i++)
			{
				TableInfo tableInfo = tables[i];
				if ((catalog == null || StringUtil2.EqualsIgnoreCase(catalog, tableInfo.GetCatalogName())) && (schema == null || StringUtil2.EqualsIgnoreCase(schema, tableInfo.GetSchemaName())) && (table == null || StringUtil2.EqualsIgnoreCase(table, tableInfo.GetTableName())))
				{
					filtered.Add(tableInfo);
				}
			}
			return filtered.GetAll();
		}
		/// <summary>
		/// Both Tables and Views being full gives true for any request. With only Tables full, the
		/// result is true when tableTypes is null or every entry maps to "T", and only Views full
		/// works the same way with "V". Example: Tables full, no extension, {"TABLE","VIEW"} gives
		/// false because "VIEW" maps to "V", so the keys are kept.
		/// </summary>
		private bool ShouldFetchAll(string[] tableTypes)
		{
			bool flag = IsFullMetadataType("Tables");
			bool flag2 = IsFullMetadataType("Views");
			if (flag & flag2)
			{
				return true;
			}
			if (flag)
			{
				if (tableTypes == null)
				{
					return true;
				}
				for (int i = 0; i < tableTypes.Length; i++)
				{
					if (!StringUtil2.EqualsIgnoreCase("T", GetTableTypeCode(tableTypes[i])))
					{
						return false;
					}
				}
				return true;
			}
			if (flag2)
			{
				if (tableTypes == null)
				{
					return true;
				}
				for (int j = 0; j < tableTypes.Length; j++)
				{
					if (!StringUtil2.EqualsIgnoreCase("V", GetTableTypeCode(tableTypes[j])))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
}
