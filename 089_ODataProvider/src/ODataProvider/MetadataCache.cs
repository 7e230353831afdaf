/*
 * Caches database metadata for an OData connection: catalogs, schemas, tables, procedures,
 * functions, columns, indexes, keys and parameters. It keeps this data in MetadataCache2 stores
 * that every instance shares through a static map keyed by the upper-cased OAuth connection
 * string. Every getter and setter first resolves its store through GetStore, which creates and
 * registers a store on first use. Setters add results, and for catalogs, schemas, tables,
 * procedures and functions they also record through SetEntryState whether a listing is Full or
 * Partial. Getters throw MetadataException("Expired", …) when HasValidEntry returns true and
 * otherwise return the store's array, which may be null. ClearCachedObjects and VisitStart drop
 * cached data at different scopes.
 */
using System;
using System.Data;
using EvdeFen.Sql;
namespace ODataProvider {
	internal sealed class MetadataCache : MetadataCacheBase, ISchemaProvider, ITableVisitor {
		/// <summary>
		/// Set once from the "schemacacheduration" property, defaulting to 3600. It is handed to
		/// each MetadataCache2 this instance creates or forks, not returned by GetCacheDuration.
		/// </summary>
		private int cacheDuration;
		/// <summary>
		/// Key of the table whose columns GroupColumnsByTable saw last. It lives on the instance,
		/// so it carries over from one call to the next: a call that starts with the same table as
		/// the previous one reuses the old key without rebuilding it.
		/// </summary>
		private String lastTableKey;
		/// <summary>
		/// Computed once from the connection and used to find this connection's store in the shared
		/// caches map.
		/// </summary>
		protected internal string cacheKey;
		protected internal ODataConnection2 connection;
		private ILogger logger;
		/// <summary>
		/// Static, so every MetadataCache shares it. Stores are keyed by the upper-cased connection
		/// string, which means connections whose strings differ only in case share one store. Every
		/// write to the map happens under lock on cachesLock.
		/// </summary>
		private static KeyValueMap<String, MetadataCache2> caches = new KeyValueMap<String, MetadataCache2>();
		private static readonly Object cachesLock = new Object();
		/// <summary>
		/// The order matters: connection must be set before ReadCacheDuration and GetCacheKey,
		/// since both read it. The cast throws InvalidCastException if dataConnection is not an
		/// ODataConnection2. The logger is assigned last, so any LogMessage call made before that
		/// point does nothing.
		/// </summary>
		public MetadataCache(IDataConnection2 dataConnection) : base(dataConnection) {
			this.connection = (ODataConnection2) dataConnection;
			this.cacheDuration = this.ReadCacheDuration(3600);
			this.cacheKey = this.GetCacheKey();
			this.logger = dataConnection.GetLogger();
		}
		/// <summary>
		/// Under cachesLock, calls AddRef on the store registered for this key. Nothing happens
		/// when no store is registered yet.
		/// </summary>
		public override void ReleaseCache() {
			{
				lock (cachesLock) {
					if (caches.ContainsKey(this.cacheKey)) {
						caches.N(this.cacheKey).AddRef();
					}
				}
			}
		}
		/// <summary>
		/// Under cachesLock, calls ReleaseRef on the store registered for this key, if there is
		/// one.
		/// </summary>
		public override void RefreshCache() {
			{
				lock (cachesLock) {
					if (caches.ContainsKey(this.cacheKey)) {
						caches.N(this.cacheKey).ReleaseRef();
					}
				}
			}
		}
		/// <summary>
		/// Reports Bounds.MaxUnsigned32 whatever cacheDuration was configured.
		/// </summary>
		public override long GetCacheDuration() {
			return Bounds.MaxUnsigned32;
		}
		/// <summary>
		/// Chooses how much to drop from containerType. ROOT swaps the whole shared store for a
		/// fork. CATALOG or SCHEMA invalidate the catalog entry and then empty the store. TABLE,
		/// PROCEDURE and FUNCTION invalidate single entries for catalog.schema.name. Any other
		/// containerType does nothing.
		/// </summary>
		public override void ClearCachedObjects(String catalog, String schema, String name, String containerType, String objectType) {
			this.LogMessage(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", (Object) name, (Object) objectType, (Object) catalog, (Object) schema);
			// Runs before the branches, so a store is registered for this key even on the ROOT
			// path. That registration is why the ROOT branch normally finds one to fork.
			MetadataCache2 store = this.GetStore();
			if (containerType.Equals("ROOT")) {
				{
					lock (cachesLock) {
						if (caches.ContainsKey(this.cacheKey)) {
							MetadataCache2 current = caches.N(this.cacheKey);
							// Replaces the map entry with current.ForkWith(...). Callers that
							// already hold the old store keep using it, while later GetStore calls
							// see the fork.
							caches.N(this.cacheKey, current.ForkWith(this.connection, this.cacheDuration));
						}
					}
				}
			}
			else if (containerType.Equals("CATALOG") || containerType.Equals("SCHEMA")) {
				// Invalidation comes before ClearAll, so the catalog-level state is already marked
				// invalid when the data is emptied.
				store.InvalidateEntries(CacheKind.Catalog, (String) null, (String) null, (String) null);
				store.ClearAll();
			}
			else if (StringUtil2.f(containerType, "TABLE")) {
				if (objectType.Equals("COLUMNS")) {
					store.InvalidateEntries(CacheKind.Columns, catalog, schema, name);
				}
				else if (objectType.Equals("INDEXES")) {
					store.InvalidateEntries(CacheKind.Indexes, catalog, schema, name);
				}
				else if (objectType.Equals("PRIMARYKEYS")) {
					store.InvalidateEntries(CacheKind.PrimaryKeys, catalog, schema, name);
				}
				else if (objectType.Equals("IMPORTED_FOREIGNKEYS")) {
					store.InvalidateEntries(CacheKind.ImportedForeignKeys, catalog, schema, name);
				}
				else if (objectType.Equals("EXPORTED_FOREIGNKEYS")) {
					store.InvalidateEntries(CacheKind.ExportedForeignKeys, catalog, schema, name);
				}
				else if (objectType.Equals("*")) {
					store.InvalidateEntries(CacheKind.Columns, catalog, schema, name);
					store.InvalidateEntries(CacheKind.Indexes, catalog, schema, name);
					store.InvalidateEntries(CacheKind.PrimaryKeys, catalog, schema, name);
					store.InvalidateEntries(CacheKind.ImportedForeignKeys, catalog, schema, name);
					store.InvalidateEntries(CacheKind.ExportedForeignKeys, catalog, schema, name);
				}
			}
			else if (StringUtil2.f(containerType, "PROCEDURE")) {
				store.InvalidateEntries(CacheKind.Parameters, catalog, schema, name);
			}
			else if (StringUtil2.f(containerType, "FUNCTION")) {
				store.InvalidateEntries(CacheKind.FunctionParameters, catalog, schema, name);
			}
		}
		/// <summary>
		/// Swaps the static map for a new, empty one, which affects every MetadataCache in the
		/// process and not just this connection. Each instance's next GetStore call then builds a
		/// fresh store.
		/// </summary>
		public override void VisitStart() {
			{
				lock (cachesLock) {
					caches = new KeyValueMap<String, MetadataCache2>();
				}
			}
			this.LogMessage(2, "MemoryMetadataStorage ", "Reset cached objects.");
		}
		/// <summary>
		/// The gate checks the connection-wide Catalog entry with all-null keys. GetSchemas,
		/// GetTables, GetProcedures and GetProcedureColumns use the same entry rather than an entry
		/// of their own kind.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Catalog, (String) null, (String) null, (String) null)) {
				throw new MetadataException("Expired", "Catalogs");
			}
			CatalogInfo[] catalogs = store.GetCatalogs();
			if (catalogs != null) {
				this.LogMessage(3, "Retrieved cached catalogs, count: {0}.", (Object) catalogs.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached catalogs failed.");
			}
			return catalogs;
		}
		/// <summary>
		/// Marks the Catalog entry Full whatever the array holds. A null catalogs array would fail
		/// at the log line after the store has already been updated.
		/// </summary>
		public override void SetCatalogs(CatalogInfo[] catalogs) {
			MetadataCache2 store = this.GetStore();
			store.AddCatalogs(catalogs);
			store.SetEntryState(CacheKind.Catalog, (String) null, (String) null, (String[]) null, CacheScope.Full);
			this.LogMessage(3, "Cached catalogs, count: {0}.", (Object) catalogs.Length);
		}
		public override SchemaInfo[] GetSchemas(String catalog) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Catalog, (String) null, (String) null, (String) null)) {
				throw new MetadataException("Expired", "Schemas");
			}
			SchemaInfo[] schemas = store.GetSchemas(catalog);
			if (schemas != null) {
				this.LogMessage(3, "Retrieved cached schemas for '{0}', cached count: {1}.", (Object) catalog, (Object) schemas.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached schemas for '{0}' failed.", (Object) catalog);
			}
			return schemas;
		}
		public override void SetSchemas(String catalog, SchemaInfo[] schemas) {
			MetadataCache2 store = this.GetStore();
			// An empty result leaves catalog state alone, but the Schema entry for this catalog is
			// still marked Full, so "no schemas" is recorded as a complete answer.
			if (schemas.Length != 0) {
				bool multipleCatalogs = this.connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
				store.AddSchemas(catalog, schemas);
				// Full when no catalog filter applies or the source has a single catalog, Partial
				// otherwise. For example, catalog "A" with SupportsMultipleCatalogs true gives
				// Partial.
				store.SetEntryState(CacheKind.Catalog, (String) null, (String) null, (String[]) null, catalog == null || !multipleCatalogs ? CacheScope.Full : CacheScope.Partial);
			}
			store.SetEntryState(CacheKind.Schema, catalog, (String) null, (String[]) null, CacheScope.Full);
			this.LogMessage(3, "Cached schemas for '{0}', count: {1}.", (Object) catalog, (Object) schemas.Length);
		}
		public override TableInfo[] GetTables(String catalog, String schema, String table, String[] tableTypes) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Catalog, (String) null, (String) null, (String) null)) {
				throw new MetadataException("Expired", "Tables");
			}
			TableInfo[] tables = store.GetTables(catalog, schema, table, tableTypes);
			if (tables != null) {
				this.LogMessage(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) tables.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) table);
			}
			return tables;
		}
		public override void SetTables(String catalog, String schema, String table, String[] tableTypes, TableInfo[] tables) {
			MetadataCache2 store = this.GetStore();
			if (tables.Length != 0) {
				store.AddTables(catalog, schema, tables);
				// When the QueryFullMetadata option lookup for "Tables" returns more than -1, the
				// Catalog and Schema entries are both marked Full. Otherwise their scope depends
				// on the multiple-catalog and multiple-schema options.
				if (StringUtil.TE((String[]) this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1) {
					store.SetEntryState(CacheKind.Catalog, (String) null, (String) null, (String[]) null, CacheScope.Full);
					store.SetEntryState(CacheKind.Schema, (String) null, (String) null, (String[]) null, CacheScope.Full);
				}
				else {
					bool multipleCatalogs = this.connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
					bool multipleSchemas = this.connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
					store.SetEntryState(CacheKind.Catalog, (String) null, (String) null, (String[]) null, multipleCatalogs ? CacheScope.Partial : CacheScope.Full);
					store.SetEntryState(CacheKind.Schema, catalog, (String) null, (String[]) null, multipleSchemas ? CacheScope.Partial : CacheScope.Full);
					// The table data source is marked Full only when the call listed everything.
					// That needs no effective catalog filter, no effective schema filter, no table
					// name and no type filter. For example, single catalog, multiple schemas and
					// schema "dbo" leave it unmarked.
					if ((!multipleCatalogs || catalog == null) && (!multipleSchemas || schema == null) && table == null && tableTypes == null) {
						store.SetDataSource(CacheKind.Table, CacheScope.Full);
					}
				}
			}
			// Runs even for an empty result, so an empty listing is cached. Full when no table
			// name was given, Partial for a name lookup.
			store.SetEntryState(CacheKind.Table, catalog, schema, tableTypes, table == null ? CacheScope.Full : CacheScope.Partial);
			this.LogMessage(3, "Cached tables for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) tables.Length);
		}
		/// <summary>
		/// Caches one table that arrives through the visitor. Because it is a single known object,
		/// its entry is always marked Partial, keyed by the table's own type.
		/// </summary>
		public override void VisitTableInfo(TableInfo tableInfo) {
			MetadataCache2 store = this.GetStore();
			String catalog = tableInfo.GetCatalogName();
			String schema = tableInfo.GetSchemaName();
			store.AddTables(catalog, schema, new TableInfo[] {
				tableInfo
			});
			store.SetEntryState(CacheKind.Table, catalog, schema, new String[] {
				tableInfo.GetTableType()
			}, CacheScope.Partial);
			this.LogMessage(3, "Cached specified table '{0}.{1}.{2}'.", (Object) tableInfo.GetCatalogName(), (Object) tableInfo.GetSchemaName(), (Object) tableInfo.GetTableName());
		}
		public override SpInfo[] GetProcedures(String catalog, String schema, String procedure) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Catalog, (String) null, (String) null, (String) null)) {
				throw new MetadataException("Expired", "Procedures");
			}
			SpInfo[] procedures = store.GetProcedures(catalog, schema, procedure);
			if (procedures != null) {
				this.LogMessage(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", (Object) catalog, (Object) schema, (Object) procedure, (Object) procedures.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) procedure);
			}
			return procedures;
		}
		public override void SetProcedures(String catalog, String schema, String procedure, SpInfo[] procedures) {
			MetadataCache2 store = this.GetStore();
			// A null procedure filter means the whole list for catalog.schema was fetched, so the
			// scope is Full. A named procedure gives Partial.
			store.AddProcedures(catalog, schema, procedures);
			store.SetEntryState(CacheKind.Procedure, catalog, schema, (String[]) null, procedure == null ? CacheScope.Full : CacheScope.Partial);
			this.LogMessage(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) procedure, (Object) procedures.Length);
		}
		/// <summary>
		/// Despite its name, reads the Function data written by SetProcedureList.
		/// </summary>
		public override SpInfo[] GetProcedureColumns(String catalog, String schema, String function) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Catalog, (String) null, (String) null, (String) null)) {
				throw new MetadataException("Expired", "Functions");
			}
			SpInfo[] functions = store.GetFunctions(catalog, schema, function);
			if (functions != null) {
				this.LogMessage(3, "Retrieved cached functions for '{0}.{1}.{2}, result count: {3}.'", (Object) catalog, (Object) schema, (Object) function, (Object) functions.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached functions for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) function);
			}
			return functions;
		}
		/// <summary>
		/// Writes the functions that GetProcedureColumns reads, marking scope Full only when no
		/// function name was given.
		/// </summary>
		public override void SetProcedureList(String catalog, String schema, String function, SpInfo[] functions) {
			MetadataCache2 store = this.GetStore();
			store.AddFunctions(catalog, schema, functions);
			store.SetEntryState(CacheKind.Function, catalog, schema, (String[]) null, function == null ? CacheScope.Full : CacheScope.Partial);
			this.LogMessage(3, "Cached functions for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) function, (Object) functions.Length);
		}
		public override ColumnInfo[] GetColumns(String catalog, String schema, String table) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Columns, catalog, schema, table)) {
				throw new MetadataException("Expired", "Columns");
			}
			ColumnInfo[] columns = store.GetColumns(catalog, schema, table);
			if (columns != null) {
				this.LogMessage(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) columns.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) table);
			}
			return columns;
		}
		/// <summary>
		/// Whether columns are split per table depends on two options. It happens when the
		/// QueryFullMetadata lookup for "Columns" returns more than -1, or else when
		/// AllowListExtraColumns is set (default false). Unlike the table and procedure setters, no
		/// entry state is recorded here.
		/// </summary>
		public override void SetColumns(String catalog, String schema, String table, ColumnInfo[] columns) {
			MetadataCache2 store = this.GetStore();
			bool groupByTable;
			if (StringUtil.TE((String[]) this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
				groupByTable = true;
			}
			else {
				groupByTable = this.connection.GetBoolOption(DbOptions.AllowListExtraColumns, false);
			}
			if (groupByTable) {
				// Each table's columns are stored under that table's own names, so a result
				// spanning several tables fills several entries. The filtered array
				// CacheColumnsByTable returns is not used here.
				this.CacheColumnsByTable(columns, store, catalog, schema, table);
			}
			else {
				store.AddColumns(catalog, schema, table, columns);
			}
			this.LogMessage(3, "Cached columns for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) columns.Length);
		}
		/// <summary>
		/// Applies the same column grouping rule as SetColumns, but takes catalog, schema and table
		/// from the visited SqlTable.
		/// </summary>
		public override void VisitTableColumns(SqlTable sqlTable, ColumnInfo[] columns) {
			MetadataCache2 store = this.GetStore();
			bool groupByTable;
			if (StringUtil.TE((String[]) this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
				groupByTable = true;
			}
			else {
				groupByTable = this.connection.GetBoolOption(DbOptions.AllowListExtraColumns, false);
			}
			String catalog = sqlTable.GetCatalog();
			String schema = sqlTable.GetSchema();
			String table = sqlTable.GetName();
			if (groupByTable) {
				this.CacheColumnsByTable(columns, store, catalog, schema, table);
			}
			else {
				store.AddColumns(catalog, schema, table, columns);
			}
			this.LogMessage(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) columns.Length);
		}
		public override SpParameterInfo[] GetParameters(String catalog, String schema, String procedure) {
			MetadataCache2 store = this.GetStore();
			// Checked against this procedure's own Parameters entry, not the catalog-wide one.
			if (store.HasValidEntry(CacheKind.Parameters, catalog, schema, procedure)) {
				throw new MetadataException("Expired", "Procedures");
			}
			SpParameterInfo[] parameters = store.GetProcedureParameters(catalog, schema, procedure);
			if (parameters != null) {
				this.LogMessage(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) procedure, (Object) parameters.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) procedure);
			}
			return parameters;
		}
		/// <summary>
		/// Stores the parameters without any SetEntryState call. The same holds for
		/// SetParameterInfos, SetPrimaryKeys, SetIndexes and SetForeignKeys.
		/// </summary>
		public override void SetParameters(String catalog, String schema, String procedure, SpParameterInfo[] parameters) {
			MetadataCache2 store = this.GetStore();
			store.AddProcedureParameters(catalog, schema, procedure, parameters);
			this.LogMessage(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) procedure, (Object) parameters.Length);
		}
		public override SpParameterInfo[] GetParameterInfos(String catalog, String schema, String function) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.FunctionParameters, catalog, schema, function)) {
				throw new MetadataException("Expired", "Functions");
			}
			SpParameterInfo[] parameters = store.GetFunctionParameters(catalog, schema, function);
			if (parameters != null) {
				this.LogMessage(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) function, (Object) parameters.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) function);
			}
			return parameters;
		}
		public override void SetParameterInfos(String catalog, String schema, String function, SpParameterInfo[] parameters) {
			MetadataCache2 store = this.GetStore();
			store.AddFunctionParameters(catalog, schema, function, parameters);
			this.LogMessage(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) function, (Object) parameters.Length);
		}
		public override IndexInfo[] GetIndexes(String catalog, String schema, String table) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.Indexes, catalog, schema, table)) {
				throw new MetadataException("Expired", "Indexes");
			}
			IndexInfo[] indexes = store.GetIndexes(catalog, schema, table);
			if (indexes != null) {
				this.LogMessage(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) indexes.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) table);
			}
			return indexes;
		}
		public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table) {
			MetadataCache2 store = this.GetStore();
			if (store.HasValidEntry(CacheKind.PrimaryKeys, catalog, schema, table)) {
				throw new MetadataException("Expired", "PrimaryKeys");
			}
			PrimaryKeyInfo[] primaryKeys = store.GetPrimaryKeys(catalog, schema, table);
			if (primaryKeys != null) {
				this.LogMessage(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) primaryKeys.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) table);
			}
			return primaryKeys;
		}
		public override void SetPrimaryKeys(String catalog, String schema, String table, PrimaryKeyInfo[] primaryKeys) {
			MetadataCache2 store = this.GetStore();
			store.AddPrimaryKeys(catalog, schema, table, primaryKeys);
			this.LogMessage(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) primaryKeys.Length);
		}
		public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int direction) {
			MetadataCache2 store = this.GetStore();
			// A direction of 1 selects imported foreign keys; any other value selects exported
			// ones.
			CacheKind kind = direction == 1 ? CacheKind.ImportedForeignKeys : CacheKind.ExportedForeignKeys;
			if (store.HasValidEntry(kind, catalog, schema, table)) {
				throw new MetadataException("Expired", "ForeignKeys");
			}
			ForeignKeyInfo[] foreignKeys = store.GetForeignKeys(catalog, schema, table, kind);
			if (foreignKeys != null) {
				this.LogMessage(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) foreignKeys.Length);
			}
			else {
				this.LogMessage(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", (Object) catalog, (Object) schema, (Object) table);
			}
			return foreignKeys;
		}
		public override void SetIndexes(String catalog, String schema, String table, IndexInfo[] indexes) {
			MetadataCache2 store = this.GetStore();
			store.AddIndexes(catalog, schema, table, indexes);
			this.LogMessage(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) indexes.Length);
		}
		public override void SetForeignKeys(String catalog, String schema, String table, int direction, ForeignKeyInfo[] foreignKeys) {
			MetadataCache2 store = this.GetStore();
			// The raw direction value is passed to the store, while GetForeignKeys maps it to a
			// CacheKind first.
			store.AddForeignKeys(catalog, schema, table, direction, foreignKeys);
			this.LogMessage(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", (Object) catalog, (Object) schema, (Object) table, (Object) foreignKeys.Length);
		}
		/// <summary>
		/// Maps an object-type string to a CacheKind and returns the store's GetEntryLock result.
		/// Matching uses String.Equals, which is ordinal and case-sensitive, and an unrecognised
		/// type returns null.
		/// </summary>
		public override Object GetCachedMetadata(String objectType, String catalog, String schema, String name) {
			MetadataCache2 store = this.GetStore();
			if ("ROOT".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Root, catalog, schema, name);
			}
			if ("CATALOG".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Catalog, catalog, schema, name);
			}
			if ("SCHEMA".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Schema, catalog, schema, name);
			}
			if ("TABLE".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Table, catalog, schema, name);
			}
			if ("VIEW".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.View, catalog, schema, name);
			}
			if ("PROCEDURE".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Procedure, catalog, schema, name);
			}
			if ("FUNCTION".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Function, catalog, schema, name);
			}
			if ("COLUMNS".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Columns, catalog, schema, name);
			}
			if ("INDEXES".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Indexes, catalog, schema, name);
			}
			if ("PARAMETERS".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.Parameters, catalog, schema, name);
			}
			if ("FUNC_PARAMETERS".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.FunctionParameters, catalog, schema, name);
			}
			if ("PRIMARYKEYS".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.PrimaryKeys, catalog, schema, name);
			}
			if ("IMPORTED_FOREIGNKEYS".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.ImportedForeignKeys, catalog, schema, name);
			}
			if ("EXPORTED_FOREIGNKEYS".Equals(objectType)) {
				return store.GetEntryLock(CacheKind.ExportedForeignKeys, catalog, schema, name);
			}
			return null;
		}
		/// <summary>
		/// Works like GetCachedMetadata but returns GetSharedLock results, and it has no ROOT case,
		/// so "ROOT" returns null here.
		/// </summary>
		public override Object GetCachedMetadataList(String objectType, String catalog, String schema, String name) {
			MetadataCache2 store = this.GetStore();
			if ("CATALOG".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Catalog, catalog, schema, name);
			}
			if ("SCHEMA".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Schema, catalog, schema, name);
			}
			if ("TABLE".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Table, catalog, schema, name);
			}
			if ("VIEW".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.View, catalog, schema, name);
			}
			if ("PROCEDURE".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Procedure, catalog, schema, name);
			}
			if ("FUNCTION".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Function, catalog, schema, name);
			}
			if ("COLUMNS".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Columns, catalog, schema, name);
			}
			if ("INDEXES".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Indexes, catalog, schema, name);
			}
			if ("PARAMETERS".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.Parameters, catalog, schema, name);
			}
			if ("FUNC_PARAMETERS".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.FunctionParameters, catalog, schema, name);
			}
			if ("PRIMARYKEYS".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.PrimaryKeys, catalog, schema, name);
			}
			if ("IMPORTED_FOREIGNKEYS".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.ImportedForeignKeys, catalog, schema, name);
			}
			if ("EXPORTED_FOREIGNKEYS".Equals(objectType)) {
				return store.GetSharedLock(CacheKind.ExportedForeignKeys, catalog, schema, name);
			}
			return null;
		}
		/// <summary>
		/// An unset property, or a value that makes StringUtil.Tk throw ConnectorException, yields
		/// defaultDuration. The exception path also writes a log entry through the connection.
		/// </summary>
		private int ReadCacheDuration(int defaultDuration) {
			String value = this.connection.GetConnectionProperty("schemacacheduration");
			if (!StringUtil.Nm(value)) {
				try {
					return StringUtil.Tk(value, defaultDuration);
				}
				catch (ConnectorException) {
					this.connection.ExecuteWithArgs(3, LogModules.vS, "The QueryCache property requires a numeric value.", new Object[0]);
				}
			}
			return defaultDuration;
		}
		/// <summary>
		/// Computes the key on first use and caches it in the field, so later changes to the
		/// connection string do not change which store this instance uses.
		/// </summary>
		private String GetCacheKey() {
			if (StringUtil.Nm(this.cacheKey)) {
				this.cacheKey = this.ComputeCacheKey();
			}
			return this.cacheKey;
		}
		private String ComputeCacheKey() {
			// Upper-casing is what makes connection strings that differ only in case share one
			// store.
			return this.connection.GetOAuthConnectionString().ToUpper();
		}
		/// <summary>
		/// The first read of caches.N(key) happens without the lock and returns any non-null result
		/// directly. Otherwise it checks ContainsKey again under cachesLock, so two racing callers
		/// register only one new MetadataCache2 for a key.
		/// </summary>
		internal MetadataCache2 GetStore() {
			String key = this.GetCacheKey();
			MetadataCache2 store = caches.N(key);
			if (store != null) {
				return store;
			}
			{
				lock (cachesLock) {
					if (caches.ContainsKey(key)) {
						return caches.N(key);
					}
					store = new MetadataCache2(this.connection, this.cacheDuration);
					caches.N(key, store);
					return store;
				}
			}
		}
		/// <summary>
		/// Groups columns by table, adds each group to the store under its first column's catalog,
		/// schema and table names, and collects the groups that pass the filters. When
		/// StringUtil.Nm reports a filter argument, that filter is skipped; otherwise the group's
		/// name is compared with StringUtil.TL.
		/// </summary>
		private ColumnInfo[] CacheColumnsByTable(ColumnInfo[] columns, MetadataCache2 store, String catalog, String schema, String table) {
			ItemList2<ColumnInfo> matches = new ItemList2<ColumnInfo>();
			FunctionMap<String, ItemList2<ColumnInfo>> groups = this.GroupColumnsByTable(columns);
			foreach (String key in groups.Keys) {
				ItemList2<ColumnInfo> group = groups.VL(key);
				if (store != null) {
					// Passing a null store skips the writes and leaves only the filtering.
					store.AddColumns(group.VI(0).GetCatalogName(), group.VI(0).GetSchemaName(), group.VI(0).GetTableName(), group.K(typeof (ColumnInfo)));
				}
				if ((StringUtil.Nm(catalog) || StringUtil.TL(group.VI(0).GetCatalogName(), catalog)) && (StringUtil.Nm(schema) || StringUtil.TL(group.VI(0).GetSchemaName(), schema))) {
					if (StringUtil.Nm(table) || StringUtil.TL(group.VI(0).GetTableName(), table)) {
						matches.W(group);
					}
				}
			}
			return matches.K(typeof (ColumnInfo));
		}
		/// <summary>
		/// The map uses CurrentCultureIgnoreCase, so keys that differ only in case land in the same
		/// group. A table whose columns come back after another table's rebuilds the same key and
		/// is appended to its existing group.
		/// </summary>
		private FunctionMap<String, ItemList2<ColumnInfo>> GroupColumnsByTable(ColumnInfo[] columns) {
			FunctionMap<String, ItemList2<ColumnInfo>> groups = new FunctionMap<String, ItemList2<ColumnInfo>>(System.StringComparer.CurrentCultureIgnoreCase);
			for (int i = 0; i < columns.Length; i++) {
				// The key is rebuilt only on the first column ever seen or when IsDifferentTable
				// reports a change, so a run of columns from one table costs one comparison each.
				if (this.lastTableKey == null) {
					this.lastTableKey = MetadataCache2.BuildCacheKey(columns[i].GetCatalogName(), columns[i].GetSchemaName(), columns[i].GetTableName());
				}
				else if (this.IsDifferentTable(columns[i].GetCatalogName(), columns[i].GetSchemaName(), columns[i].GetTableName())) {
					this.lastTableKey = MetadataCache2.BuildCacheKey(columns[i].GetCatalogName(), columns[i].GetSchemaName(), columns[i].GetTableName());
				}
				if (groups.ContainsKey(this.lastTableKey)) {
					groups.VL(this.lastTableKey).Add(columns[i]);
				}
				else {
					ItemList2<ColumnInfo> group = new ItemList2<ColumnInfo>();
					group.Add(columns[i]);
					groups.OF(this.lastTableKey, group);
				}
			}
			return groups;
		}
		/// <summary>
		/// Compares the names with lastTableKey from the end: first the table, then the schema,
		/// then the catalog. Each key character is matched against the upper-cased name character,
		/// and NUL characters in the key are skipped. For example, with key "S\0T", table "t" and
		/// schema "s", the 't' matches 'T', the NUL is skipped, and the 's' matches 'S'.
		/// </summary>
		private bool IsDifferentTable(String catalog, String schema, String table) {
			int pos = table.Length - 1;
			int keyPos = this.lastTableKey.Length - 1;
			// The key running out before the name does means the key is shorter than the name, so
			// the table counts as different.
			while (pos >= 0) {
				if (keyPos < 0) {
					return true;
				}
				char c1 = this.lastTableKey[keyPos];
				if (c1 == '\u0000') {
					keyPos--;
					continue;
				}
				if (c1 == char.ToUpper(table[pos])) {
					pos--;
					keyPos--;
				}
				else {
					return true;
				}
			}
			// With no schema to compare, any remaining non-NUL key character means the key holds
			// more than this table name.
			if (StringUtil.Nm(schema)) {
				if (keyPos > 0 && this.lastTableKey[keyPos] != '\u0000') {
					return true;
				}
				return false;
			}
			pos = schema.Length - 1;
			while (pos >= 0) {
				if (keyPos < 0) {
					return true;
				}
				char c2 = this.lastTableKey[keyPos];
				if (c2 == '\u0000') {
					keyPos--;
					continue;
				}
				if (c2 == char.ToUpper(schema[pos])) {
					pos--;
					keyPos--;
				}
				else {
					return true;
				}
			}
			// Handles the missing catalog the same way as the missing schema above.
			if (StringUtil.Nm(catalog)) {
				if (keyPos > 0 && this.lastTableKey[keyPos] != '\u0000') {
					return true;
				}
				return false;
			}
			pos = catalog.Length - 1;
			while (pos >= 0) {
				if (keyPos < 0) {
					return true;
				}
				char c3 = this.lastTableKey[keyPos];
				if (c3 == '\u0000') {
					keyPos--;
					continue;
				}
				if (c3 == char.ToUpper(catalog[pos])) {
					pos--;
					keyPos--;
				}
				else {
					return true;
				}
			}
			if (keyPos > 0 && this.lastTableKey[keyPos] != '\u0000') {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Writes nothing until the logger is set, and returns at once if GetLogger returned null.
		/// Levels 2 and 3 are used in this class: 2 for clearing, 3 for cache hits and writes.
		/// </summary>
		private void LogMessage(int level, String message, params Object[] args) {
			if (this.logger != null) {
				this.logger.Log(level, LogModules.vR.H(this.connection.GetUserConnectionId()), message, args);
			}
		}
	}
}
