/*
 * Puts a shared metadata cache in front of a live IDataAccess source, so lookups for catalogs,
 * schemas, tables, columns, indexes, procedures and procedure parameters are answered from a
 * SchemaMetadataProvider when it can, and fetched from the source only on a miss. Connect must run
 * before any cached lookup, because it creates the provider and table-type extension those paths
 * dereference; Close resets the provider. Each Get method climbs the same ladder: pass straight to
 * the source when its cache switch is off; try an unlocked read when the provider's cache stamp
 * has the IntegerLimits.UnitValue bit; read again under the entry's monitor; then re-read under
 * the ROOT monitor and, if still empty, fetch live and store under the node object's lock. The
 * per-kind switches are read once, in the constructor, by LoadCacheFlags.
 */
using System;
using System.Data;
using System.Threading;
using EvdeFen.Sql;
using DataAccess;

namespace DataAccess
{
	/// <summary>
	/// Holds one connection's host, live source, cache provider and switches. metadataProvider
	/// stays null until Connect, so every cached path depends on Connect having run.
	/// </summary>
	internal class MetadataCacheProxy : ProxyIDataAccess
	{
		/// <summary>
		/// Switches are computed once here, so later changes to host properties or options are not
		/// seen by this instance.
		/// </summary>
		public MetadataCacheProxy(IConnectionHost host, IDataAccess source) : base(host, source)
		{
			this.connectionHost = host;
			this.source = source;
			this.cacheFlags = MetadataCacheProxy.LoadCacheFlags(host);
		}

		/// <summary>
		/// The catalog switch, UseCache, is driven by the Schemas setting in LoadCacheFlags. A
		/// cache miss or read failure ends in at most one live call, whose result is then stored.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			if (!this.cacheFlags.UseCache)
			{
				return this.source.GetCatalogs();
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			CatalogInfo[] array = null;
			// Fast path, used only when the provider's cache stamp has the UnitValue bit set. The
			// first read holds no lock, and a MetadataException hands the work to LoadCatalogs,
			// which locks and may fill the cache from the source.
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array = sorage.GetCatalogs();
				}
				catch (MetadataException)
				{
					array = this.LoadCatalogs();
				}
				// A null here is not final: it comes from a miss without error, or from
				// LoadCatalogs returning null, and control drops to the locked steps below.
				if (array != null)
				{
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
					{
						array.Length
					}), Array.Empty<object>());
					return array;
				}
			}
			// Second step: read again while holding the CATALOG entry's monitor. MetadataException
			// is swallowed here because the ROOT step re-reads and records the failure.
			object syncRoot = sorage.LookupEntry("CATALOG", null, null, null);
			bool flag = false;
			CatalogInfo[] array2;
			try
			{
				// Enter is called with a ref flag so the finally block exits only a monitor that
				// was actually acquired, even if Enter itself is interrupted.
				Monitor.Enter(syncRoot, ref flag);
				try
				{
					array = sorage.GetCatalogs();
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
				{
					array.Length
				}), Array.Empty<object>());
				array2 = array;
			}
			else
			{
				// The miss path runs under the ROOT entry's monitor. The re-read straight after
				// entering picks up a result stored by another holder of that monitor since the
				// check above.
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					// Set only when the re-read throws MetadataException; only then is LoadObjects
					// called before SetCatalogs.
					bool flag2 = false;
					try
					{
						array = sorage.GetCatalogs();
					}
					catch (MetadataException)
					{
						flag2 = true;
					}
					if (array != null)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
						{
							array.Length
						}), Array.Empty<object>());
						return array;
					}
					// Live fetch while ROOT is still held. A null result is logged as 0 results
					// and is still passed to SetCatalogs.
					array = this.source.GetCatalogs();
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved catalog from LiveServer Success: {0} results", new object[]
					{
						(array == null) ? 0 : array.Length
					}), Array.Empty<object>());
					// The store runs under the CATALOG node object's lock, nested inside the ROOT
					// monitor; the other Get methods nest the two locks in this same order.
					object cacheNodeSync = sorage.LookupObject("CATALOG", null, null, null);
					lock (cacheNodeSync)
					{
						if (flag2)
						{
							// Parent level "ROOT", child level "CATALOG". The other methods pass
							// their own pair, such as "SCHEMA","TABLE" for tables.
							sorage.LoadObjects(null, null, null, "ROOT", "CATALOG");
						}
						sorage.SetCatalogs(array);
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted catalog into MetaCache Success: {0} results", new object[]
						{
							(array == null) ? 0 : array.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
				array2 = array;
			}
			return array2;
		}

		/// <summary>
		/// Same ladder as GetCatalogs, keyed by catalog and switched by IsSorted, which
		/// LoadCacheFlags also takes from the Schemas setting. A null catalog is passed to the
		/// provider unchanged and logged as "&lt;NULL&gt;".
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			if (!this.cacheFlags.IsSorted)
			{
				return this.source.GetSchemas(catalog);
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			SchemaInfo[] array = null;
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array = sorage.GetSchemas(catalog);
				}
				catch (MetadataException)
				{
					// LoadSchemas runs only after the unlocked read threw; it returns null on a
					// plain miss, so the locked steps below still run.
					array = this.LoadSchemas(catalog);
				}
				if (array != null)
				{
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(catalog == null) ? "<NULL>" : catalog,
						array.Length
					}), Array.Empty<object>());
					return array;
				}
			}
			object syncRoot = sorage.LookupEntry("SCHEMA", catalog, null, null);
			bool flag = false;
			SchemaInfo[] array2;
			try
			{
				Monitor.Enter(syncRoot, ref flag);
				try
				{
					array = sorage.GetSchemas(catalog);
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(catalog == null) ? "<NULL>" : catalog,
					array.Length
				}), Array.Empty<object>());
				array2 = array;
			}
			else
			{
				// From here on, concurrent schema misses that reach this ROOT entry wait for each
				// other, because the live call below runs while ROOT is held.
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					bool flag2 = false;
					try
					{
						array = sorage.GetSchemas(catalog);
					}
					catch (MetadataException)
					{
						// Recorded so that LoadObjects with parent "CATALOG" and child "SCHEMA"
						// runs before SetSchemas stores the fetched list.
						flag2 = true;
					}
					if (array != null)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(catalog == null) ? "<NULL>" : catalog,
							array.Length
						}), Array.Empty<object>());
						return array;
					}
					// The live result is stored under the catalog the caller gave, so the next
					// call for that catalog can be served by the cache read above.
					array = this.source.GetSchemas(catalog);
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[]
					{
						(catalog == null) ? "<NULL>" : catalog,
						(array == null) ? 0 : array.Length
					}), Array.Empty<object>());
					object cacheNodeSync = sorage.LookupObject("SCHEMA", catalog, null, null);
					lock (cacheNodeSync)
					{
						if (flag2)
						{
							sorage.LoadObjects(catalog, null, null, "CATALOG", "SCHEMA");
						}
						sorage.SetSchemas(catalog, array);
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[]
						{
							(catalog == null) ? "<NULL>" : catalog,
							(array == null) ? 0 : array.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
				array2 = array;
			}
			return array2;
		}

		/// <summary>
		/// Normalises the type filter before touching the cache, reads or fetches a broader set
		/// when needed, and then cuts the result back to the requested types. Switched by
		/// IsFiltered, which comes from the Tables setting.
		/// </summary>
		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tabletypes)
		{
			if (!this.cacheFlags.IsFiltered)
			{
				return this.source.GetTables(catalog, schema, table, tabletypes);
			}
			string[] array;
			// Builds the type filter used for cache keys. It is null when no filter was given or
			// when full metadata covers both Tables and Views, the caller's own array when it has
			// one entry, and null when it has several. Example: {"TABLE","VIEW"} becomes null, so
			// all types are read and later reduced by FilterTablesByType.
			if (tabletypes == null || (this.IsFullMetadataRequested("Tables") && this.IsFullMetadataRequested("Views")))
			{
				array = null;
			}
			else
			{
				// An empty tabletypes array also falls to the null branch. That is why a non-null
				// normalised filter always has exactly one element, and the array[0] in the log
				// lines is always in range.
				if (tabletypes.Length == 1)
				{
					array = tabletypes;
				}
				else
				{
					array = null;
				}
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			TableInfo[] array2 = null;
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array2 = sorage.GetTables(catalog, schema, table, array);
				}
				catch (MetadataException)
				{
					array2 = this.LoadTables(catalog, schema, table, array);
				}
				if (array2 != null)
				{
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
					{
						(table == null) ? "<NULL>" : table,
						(array == null) ? "<NULL>" : array[0],
						array2.Length
					}), Array.Empty<object>());
					// Reference comparison: it is true only when a multi-entry filter was widened
					// to null. A null or single-entry filter is the same reference and needs no
					// further filtering.
					if (array != tabletypes)
					{
						array2 = this.FilterTablesByType(array2, tabletypes);
					}
					return array2;
				}
			}
			// The entry lock is keyed by the caller's catalog, schema and table name.
			object syncRoot = sorage.LookupEntry("TABLE", catalog, schema, table);
			bool flag = false;
			TableInfo[] array3;
			try
			{
				Monitor.Enter(syncRoot, ref flag);
				try
				{
					array2 = sorage.GetTables(catalog, schema, table, array);
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array2 != null)
			{
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
				{
					(table == null) ? "<NULL>" : table,
					(array == null) ? "<NULL>" : array[0],
					array2.Length
				}), Array.Empty<object>());
				if (array != tabletypes)
				{
					array2 = this.FilterTablesByType(array2, tabletypes);
				}
				array3 = array2;
			}
			else
			{
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					bool flag2 = false;
					try
					{
						// Re-read under ROOT with the normalised filter. A MetadataException here
						// sets flag2, so LoadObjects with parent "SCHEMA" and child "TABLE" runs
						// before the store.
						array2 = sorage.GetTables(catalog, schema, table, array);
					}
					catch (MetadataException)
					{
						flag2 = true;
					}
					if (array2 != null)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
						{
							(table == null) ? "<NULL>" : table,
							(array == null) ? "<NULL>" : array[0],
							array2.Length
						}), Array.Empty<object>());
						if (array != tabletypes)
						{
							array2 = this.FilterTablesByType(array2, tabletypes);
						}
						return array2;
					}
					// Live query keys start as the caller's catalog and schema. The table name is
					// passed only when SupportsMetadataTableExactFilter is true or a
					// PseudoTableProvider is configured; otherwise text stays null and the whole
					// schema is fetched.
					string catalog2 = catalog;
					string schema2 = schema;
					string text = null;
					bool configAsBoolean = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false);
					bool flag3 = AppConfig.l.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
					if (configAsBoolean || flag3)
					{
						text = table;
					}
					// When full metadata covers the requested types, all three keys become null,
					// so everything is fetched and cached at once. See IsFullMetadataForTypes for
					// how the types decide this.
					if (this.IsFullMetadataForTypes(tabletypes))
					{
						catalog2 = null;
						schema2 = null;
						text = null;
					}
					array2 = this.source.GetTables(catalog2, schema2, text, array);
					// The node lock uses the caller's names, while the store below uses the
					// possibly widened keys catalog2, schema2 and text.
					object cacheNodeSync = sorage.LookupObject("TABLE", catalog, schema, table);
					lock (cacheNodeSync)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
						{
							(table == null) ? "<NULL>" : table,
							(array == null) ? "<NULL>" : array[0],
							(array2 == null) ? 0 : array2.Length
						}), Array.Empty<object>());
						if (flag2)
						{
							sorage.LoadObjects(catalog2, schema2, text, "SCHEMA", "TABLE");
						}
						// Stored under the keys actually queried and the normalised filter, not
						// under the caller's table name.
						sorage.SetTables(catalog2, schema2, text, array, array2);
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
						{
							(table == null) ? "<NULL>" : table,
							(array == null) ? "<NULL>" : array[0],
							(array2 == null) ? 0 : array2.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
				// A null live result skips filtering, since FilterTablesByType walks the array
				// element by element.
				if (array != tabletypes && array2 != null)
				{
					array2 = this.FilterTablesByType(array2, tabletypes);
				}
				array3 = array2;
			}
			return array3;
		}

		/// <summary>
		/// Cache reads always cover a whole table; the columns argument only narrows the result
		/// through FilterColumns. Switched by IsStrict, which comes from the Columns setting.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string columns)
		{
			if (!this.cacheFlags.IsStrict)
			{
				return this.source.GetColumns(catalog, schema, table, columns);
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			ColumnInfo[] array = null;
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array = sorage.GetColumns(catalog, schema, table);
				}
				catch (MetadataException)
				{
					// LoadColumns applies the same column narrowing itself, so its result is
					// returned as-is when non-null.
					array = this.LoadColumns(catalog, schema, table, columns);
				}
				if (array != null)
				{
					if (!StringUtil.IsNullOrEmpty(columns))
					{
						array = this.FilterColumns(array, columns);
					}
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(table == null) ? "<NULL>" : table,
						array.Length
					}), Array.Empty<object>());
					return array;
				}
			}
			object cacheNodeSync = sorage.LookupEntry("COLUMNS", catalog, schema, table);
			// Read once here. It decides both whether the live query is widened to null keys and
			// whether the result is cached and re-read afterwards.
			bool flag = this.IsFullMetadataRequested("Columns");
			object syncRoot = cacheNodeSync;
			bool flag2 = false;
			ColumnInfo[] array2;
			try
			{
				Monitor.Enter(syncRoot, ref flag2);
				try
				{
					array = sorage.GetColumns(catalog, schema, table);
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				if (!StringUtil.IsNullOrEmpty(columns))
				{
					array = this.FilterColumns(array, columns);
				}
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(table == null) ? "<NULL>" : table,
					array.Length
				}), Array.Empty<object>());
				array2 = array;
			}
			else
			{
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag2 = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag2);
					bool flag3 = false;
					try
					{
						array = sorage.GetColumns(catalog, schema, table);
					}
					catch (MetadataException)
					{
						flag3 = true;
					}
					if (array != null)
					{
						if (!StringUtil.IsNullOrEmpty(columns))
						{
							array = this.FilterColumns(array, columns);
						}
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(table == null) ? "<NULL>" : table,
							array.Length
						}), Array.Empty<object>());
						return array;
					}
					// Without full metadata the live query uses the caller's catalog, schema and
					// table. With it, all three become null and every column the source returns is
					// fetched.
					string catalog2 = catalog;
					string schema2 = schema;
					string text = table;
					if (flag)
					{
						catalog2 = null;
						schema2 = null;
						text = null;
					}
					array = this.source.GetColumns(catalog2, schema2, text, columns);
					// Outside full-metadata mode, a query for named columns returns straight from
					// the source and is never cached. The finally block still releases ROOT on
					// this return.
					if (!flag && !StringUtil.IsNullOrEmpty(columns))
					{
						return array;
					}
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results", new object[]
					{
						(table == null) ? "<NULL>" : table,
						(array == null) ? 0 : array.Length
					}), Array.Empty<object>());
					object cacheNodeSync2 = sorage.LookupObject("COLUMNS", catalog, schema, table);
					lock (cacheNodeSync2)
					{
						if (flag3)
						{
							sorage.LoadObjects(catalog2, schema2, text, "TABLE", "COLUMNS");
						}
						// In full mode the keys are null, so the stored entry covers more than
						// this table. The read after the locks then picks out the caller's table.
						sorage.SetColumns(catalog2, schema2, text, array);
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results", new object[]
						{
							(catalog2 == null) ? "<NULL>" : catalog2,
							(array == null) ? 0 : array.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag2)
					{
						Monitor.Exit(syncRoot);
					}
				}
				// Full mode re-reads with the caller's names after ROOT has been released, then
				// narrows to the requested columns. This read is not wrapped, so a
				// MetadataException from it reaches the caller.
				if (flag)
				{
					array = sorage.GetColumns(catalog, schema, table);
					if (!StringUtil.IsNullOrEmpty(columns))
					{
						array = this.FilterColumns(array, columns);
					}
				}
				array2 = array;
			}
			return array2;
		}

		/// <summary>
		/// Index ladder keyed by catalog, schema and table, switched by IsVerbose, which comes from
		/// the Indexes setting. Live results are stored under the caller's names, with "TABLE" as
		/// the parent level.
		/// </summary>
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			if (!this.cacheFlags.IsVerbose)
			{
				return this.source.GetIndexes(catalog, schema, table);
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			IndexInfo[] array = null;
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array = sorage.GetIndexes(catalog, schema, table);
				}
				catch (MetadataException)
				{
					// LoadIndexes returns null on a plain cache miss, which sends control on to
					// the entry-locked read below.
					array = this.LoadIndexes(catalog, schema, table);
				}
				if (array != null)
				{
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(table == null) ? "<NULL>" : table,
						array.Length
					}), Array.Empty<object>());
					return array;
				}
			}
			object syncRoot = sorage.LookupEntry("INDEXES", catalog, schema, table);
			bool flag = false;
			IndexInfo[] array2;
			try
			{
				Monitor.Enter(syncRoot, ref flag);
				try
				{
					array = sorage.GetIndexes(catalog, schema, table);
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(table == null) ? "<NULL>" : table,
					array.Length
				}), Array.Empty<object>());
				array2 = array;
			}
			else
			{
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					bool flag2 = false;
					try
					{
						array = sorage.GetIndexes(catalog, schema, table);
					}
					catch (MetadataException)
					{
						flag2 = true;
					}
					if (array != null)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(table == null) ? "<NULL>" : table,
							array.Length
						}), Array.Empty<object>());
						return array;
					}
					// Live fetch under ROOT. A null result is still stored by SetIndexes and
					// logged as 0 results.
					array = this.source.GetIndexes(catalog, schema, table);
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", new object[]
					{
						(table == null) ? "<NULL>" : table,
						(array == null) ? 0 : array.Length
					}), Array.Empty<object>());
					object cacheNodeSync = sorage.LookupObject("INDEXES", catalog, schema, table);
					lock (cacheNodeSync)
					{
						if (flag2)
						{
							sorage.LoadObjects(catalog, schema, table, "TABLE", "INDEXES");
						}
						sorage.SetIndexes(catalog, schema, table, array);
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", new object[]
						{
							(table == null) ? "<NULL>" : table,
							(array == null) ? 0 : array.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
				array2 = array;
			}
			return array2;
		}

		/// <summary>
		/// Procedure ladder keyed by catalog, schema and procedure name, switched by IsReadOnly,
		/// which comes from the Procedures setting. A fetched list is stored with "SCHEMA" as the
		/// parent level.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			if (!this.cacheFlags.IsReadOnly)
			{
				return this.source.GetProcedures(catalog, schema, procedure);
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			SpInfo[] array = null;
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array = sorage.GetProcedures(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
					array = this.LoadProcedures(catalog, schema, procedure);
				}
				if (array != null)
				{
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(procedure == null) ? "<NULL>" : procedure,
						array.Length
					}), Array.Empty<object>());
					return array;
				}
			}
			object syncRoot = sorage.LookupEntry("PROCEDURE", catalog, schema, procedure);
			bool flag = false;
			SpInfo[] array2;
			try
			{
				Monitor.Enter(syncRoot, ref flag);
				try
				{
					array = sorage.GetProcedures(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(procedure == null) ? "<NULL>" : procedure,
					array.Length
				}), Array.Empty<object>());
				array2 = array;
			}
			else
			{
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					bool flag2 = false;
					try
					{
						array = sorage.GetProcedures(catalog, schema, procedure);
					}
					catch (MetadataException)
					{
						flag2 = true;
					}
					if (array != null)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(procedure == null) ? "<NULL>" : procedure,
							array.Length
						}), Array.Empty<object>());
						return array;
					}
					// Live fetch with the caller's names unchanged; unlike tables and columns,
					// there is no widening of keys.
					array = this.source.GetProcedures(catalog, schema, procedure);
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", new object[]
					{
						(procedure == null) ? "<NULL>" : procedure,
						(array == null) ? 0 : array.Length
					}), Array.Empty<object>());
					object cacheNodeSync = sorage.LookupObject("PROCEDURE", catalog, schema, procedure);
					lock (cacheNodeSync)
					{
						if (flag2)
						{
							sorage.LoadObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
						}
						sorage.SetProcedures(catalog, schema, procedure, array);
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", new object[]
						{
							(procedure == null) ? "<NULL>" : procedure,
							(array == null) ? 0 : array.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
				array2 = array;
			}
			return array2;
		}

		/// <summary>
		/// Parameter ladder for one procedure, switched by IsRecursive, which comes from the
		/// ProcedureParameters setting. A fetched list is stored with "PROCEDURE" as the parent
		/// level.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			if (!this.cacheFlags.IsRecursive)
			{
				return this.source.GetProcedureParameters(catalog, schema, procedure);
			}
			SchemaMetadataProvider sorage = this.metadataProvider;
			SpParameterInfo[] array = null;
			if (MetadataCacheProxy.HasCacheFlag(sorage, IntegerLimits.UnitValue))
			{
				try
				{
					array = sorage.GetProcedureParameters(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
					array = this.LoadProcedureParameters(catalog, schema, procedure);
				}
				if (array != null)
				{
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(procedure == null) ? "<NULL>" : procedure,
						array.Length
					}), Array.Empty<object>());
					return array;
				}
			}
			object syncRoot = sorage.LookupEntry("PARAMETERS", catalog, schema, procedure);
			bool flag = false;
			SpParameterInfo[] array2;
			try
			{
				Monitor.Enter(syncRoot, ref flag);
				try
				{
					array = sorage.GetProcedureParameters(catalog, schema, procedure);
				}
				catch (MetadataException)
				{
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
				{
					(procedure == null) ? "<NULL>" : procedure,
					array.Length
				}), Array.Empty<object>());
				array2 = array;
			}
			else
			{
				syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					bool flag2 = false;
					try
					{
						array = sorage.GetProcedureParameters(catalog, schema, procedure);
					}
					catch (MetadataException)
					{
						flag2 = true;
					}
					if (array != null)
					{
						this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(procedure == null) ? "<NULL>" : procedure,
							array.Length
						}), Array.Empty<object>());
						return array;
					}
					// Live fetch under ROOT. The insert log below uses level 1, while every other
					// message in this class uses level 2.
					array = this.source.GetProcedureParameters(catalog, schema, procedure);
					this.connectionHost.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
					{
						(procedure == null) ? "<NULL>" : procedure,
						(array == null) ? 0 : array.Length
					}), Array.Empty<object>());
					object cacheNodeSync = sorage.LookupObject("PARAMETERS", catalog, schema, procedure);
					lock (cacheNodeSync)
					{
						if (flag2)
						{
							sorage.LoadObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
						}
						sorage.SetProcedureParameters(catalog, schema, procedure, array);
						this.connectionHost.LogEvent(1, LogEntry2.MetaSchema, MessageCatalog.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
						{
							(procedure == null) ? "<NULL>" : procedure,
							(array == null) ? 0 : array.Length
						}), Array.Empty<object>());
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
				array2 = array;
			}
			return array2;
		}

		/// <summary>
		/// Must run before any cached lookup. It fails at once without a source, and it creates the
		/// table-type extension and the provider, then loads the provider's capabilities.
		/// </summary>
		public override void Connect()
		{
			if (this.source == null)
			{
				throw new ProviderException("MetadataCacheContext", "There is no source DataContext!");
			}
			try
			{
				// The cast result may be null; ResolveTableKind handles a null extension by
				// comparing against "TABLE" instead.
				this.tableTypeExtension = (ITableTypeExtension)this.connectionHost.CreateInstance(typeof(ITableTypeExtension));
				this.metadataProvider = new MetadataProviderFactory().CreateProvider(this.connectionHost);
				this.metadataProvider.LoadCapabilities();
			}
			catch (Exception ex)
			{
				ILogger logger = this.connectionHost.GetLogger();
				if (logger != null)
				{
					// Any failure is logged through the host's logger when one exists, then
					// rethrown as a plain Exception with the original as its inner exception.
					logger.Log(1, LogEntry2.MetaCache.WithPayload("MetadataCacheContext"), StringUtil.sw(ex), Array.Empty<object>());
				}
				throw new Exception(StringUtil.sw(ex), ex);
			}
		}

		/// <summary>
		/// Resets the provider but keeps the reference, so Get calls after Close still reach the
		/// same provider object. Before Connect there is nothing to reset.
		/// </summary>
		public override void Close()
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			if (sorage == null)
			{
				return;
			}
			sorage.Reset();
		}

		/// <summary>
		/// Maps each metadata kind's setting onto the switches the Get methods read. Schemas drives
		/// both UseCache (catalogs) and IsSorted (schemas); Tables drives IsEnabled and IsFiltered;
		/// Columns, Procedures, ProcedureParameters and Indexes drive IsStrict, IsReadOnly,
		/// IsRecursive and IsVerbose.
		/// </summary>
		public static TableOptionFlags LoadCacheFlags(IConnectionHost host)
		{
			TableOptionFlags flags = new TableOptionFlags();
			bool flag;
			flags.UseCache = (flag = MetadataCacheProxy.IsCacheEnabled(MetadataKind.Schemas, host));
			flags.IsSorted = flag;
			bool flag2;
			flags.IsEnabled = (flag2 = MetadataCacheProxy.IsCacheEnabled(MetadataKind.Tables, host));
			flags.IsFiltered = flag2;
			flags.IsStrict = MetadataCacheProxy.IsCacheEnabled(MetadataKind.Columns, host);
			flags.IsReadOnly = MetadataCacheProxy.IsCacheEnabled(MetadataKind.Procedures, host);
			flags.IsRecursive = MetadataCacheProxy.IsCacheEnabled(MetadataKind.ProcedureParameters, host);
			flags.IsVerbose = MetadataCacheProxy.IsCacheEnabled(MetadataKind.Indexes, host);
			return flags;
		}

		/// <summary>
		/// Exposes the shared provider, which is null until Connect has run.
		/// </summary>
		internal SchemaMetadataProvider GetMetaCache()
		{
			return this.metadataProvider;
		}

		/// <summary>
		/// True only when the host's QueryFullMetadata option is a non-empty string array in which
		/// StringUtil.Is finds metadataType at an index above -1. A null or empty option means no
		/// full metadata.
		/// </summary>
		protected internal bool IsFullMetadataRequested(string metadataType)
		{
			string[] configAsObject = (string[])this.connectionHost.GetDbOption(DbOptions.QueryFullMetadata);
			return configAsObject != null && configAsObject.Length != 0 && StringUtil.Is(configAsObject, metadataType) > -1;
		}

		/// <summary>
		/// Returns "T" or "V". With an extension, "T" is returned when StringUtil.Is finds the type
		/// in the extension's GetTableTypes list. Without one, "T" is returned only when
		/// StringUtil.Iq accepts "TABLE" against the type.
		/// </summary>
		protected internal string ResolveTableKind(string tableType)
		{
			if (this.tableTypeExtension != null)
			{
				if (StringUtil.Is(this.tableTypeExtension.GetTableTypes(), tableType) > -1)
				{
					return "T";
				}
				return "V";
			}
			else
			{
				if (StringUtil.Iq("TABLE", tableType))
				{
					return "T";
				}
				return "V";
			}
		}

		/// <summary>
		/// For Catalogs/Schemas, Tables and Indexes, the singular connection property wins over the
		/// plural one. Each is read through StringUtil.Id, with the host's bool option (requested
		/// with true as its second argument) as fallback. Example: if both "cachemetadatatable" and
		/// "cachemetadatatables" are set, only the first is used.
		/// </summary>
		private static bool IsCacheEnabled(MetadataKind kind, IConnectionHost host)
		{
			switch (kind)
			{
			case MetadataKind.Catalogs:
			case MetadataKind.Schemas:
			{
				string connectionProperty = host.GetConnectionProperty("cachemetadataschema");
				string connectionProperty2 = host.GetConnectionProperty("cachemetadataschemas");
				bool flag = host.GetBoolOption(DbOptions.CacheMetadataSchemas, true);
				bool result;
				try
				{
					if (!StringUtil.IsNullOrEmpty(connectionProperty))
					{
						result = StringUtil.Id(connectionProperty, flag);
					}
					else
					{
						if (!StringUtil.IsNullOrEmpty(connectionProperty2))
						{
							result = StringUtil.Id(connectionProperty2, flag);
						}
						else
						{
							result = flag;
						}
					}
				}
				catch (Exception)
				{
					result = flag;
				}
				return result;
			}
			case MetadataKind.Tables:
			{
				string connectionProperty3 = host.GetConnectionProperty("cachemetadatatable");
				string connectionProperty4 = host.GetConnectionProperty("cachemetadatatables");
				bool flag2 = host.GetBoolOption(DbOptions.CacheMetadataTables, true);
				bool result;
				try
				{
					if (!StringUtil.IsNullOrEmpty(connectionProperty3))
					{
						result = StringUtil.Id(connectionProperty3, flag2);
					}
					else
					{
						if (!StringUtil.IsNullOrEmpty(connectionProperty4))
						{
							result = StringUtil.Id(connectionProperty4, flag2);
						}
						else
						{
							result = flag2;
						}
					}
				}
				catch (Exception)
				{
					result = flag2;
				}
				return result;
			}
			case MetadataKind.Columns:
				// Columns, procedures and parameters use GetBoolSetting with one key, passing the
				// option value as its second argument.
				return host.GetBoolSetting("cachemetadatatablecolumns", host.GetBoolOption(DbOptions.CacheMetadataTableColumns, true));
			case MetadataKind.Procedures:
				return host.GetBoolSetting("cachemetadataprocedures", host.GetBoolOption(DbOptions.CacheMetadataProcedures, true));
			case MetadataKind.ProcedureParameters:
				return host.GetBoolSetting("cachemetadataprocedureparameters", host.GetBoolOption(DbOptions.CacheMetadataProcedureParameters, true));
			case MetadataKind.Indexes:
			{
				string connectionProperty5 = host.GetConnectionProperty("cachemetadataindex");
				string connectionProperty6 = host.GetConnectionProperty("cachemetadataindexes");
				bool flag3 = host.GetBoolOption(DbOptions.CacheMetadataIndex, true);
				bool result;
				try
				{
					if (!StringUtil.IsNullOrEmpty(connectionProperty5))
					{
						result = StringUtil.Id(connectionProperty5, flag3);
					}
					else
					{
						if (!StringUtil.IsNullOrEmpty(connectionProperty6))
						{
							result = StringUtil.Id(connectionProperty6, flag3);
						}
						else
						{
							result = flag3;
						}
					}
				}
				catch (Exception)
				{
					result = flag3;
				}
				return result;
			}
			}
			// Kinds without a case are reported as not cached.
			return false;
		}

		/// <summary>
		/// ANDs the provider's current cache stamp with the given mask; any non-zero result counts
		/// as set. The stamp is read again on every call.
		/// </summary>
		private static bool HasCacheFlag(SchemaMetadataProvider provider, long flag)
		{
			return (provider.GetCacheStamp() & flag) != 0L;
		}

		/// <summary>
		/// Called from the fast path after the unlocked read threw. It retries under the CATALOG
		/// entry's lock; only if that retry throws does it fetch from the source under ROOT and
		/// store. A plain null from the retry returns null, and the caller continues its ladder.
		/// </summary>
		private CatalogInfo[] LoadCatalogs()
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				object syncRoot = sorage.LookupEntry("CATALOG", null, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					CatalogInfo[] array = sorage.GetCatalogs();
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (MetadataException)
			{
				// By the time this catch runs, the inner finally has already released the CATALOG
				// monitor, so ROOT is taken without holding the entry lock.
				object syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					CatalogInfo[] array = this.source.GetCatalogs();
					object cacheNodeSync = sorage.LookupObject("CATALOG", null, null, null);
					lock (cacheNodeSync)
					{
						// LoadObjects is always called here, since reaching this catch means the
						// provider read threw.
						sorage.LoadObjects(null, null, null, "ROOT", "CATALOG");
						sorage.SetCatalogs(array);
					}
					return array;
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same pattern as LoadCatalogs for one catalog: an entry-locked retry first, then a live
		/// fetch and store under ROOT only when the retry throws.
		/// </summary>
		private SchemaInfo[] LoadSchemas(string catalog)
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				object syncRoot = sorage.LookupEntry("SCHEMA", catalog, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					SchemaInfo[] array = sorage.GetSchemas(catalog);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (MetadataException)
			{
				object syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					SchemaInfo[] array = this.source.GetSchemas(catalog);
					object cacheNodeSync = sorage.LookupObject("SCHEMA", null, null, null);
					lock (cacheNodeSync)
					{
						sorage.LoadObjects(catalog, null, null, "CATALOG", "SCHEMA");
						sorage.SetSchemas(catalog, array);
					}
					return array;
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Like LoadCatalogs, but it narrows cached results by columns and, in full-metadata mode,
		/// widens the live query and store to null keys.
		/// </summary>
		private ColumnInfo[] LoadColumns(string catalog, string schema, string table, string columns)
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				object syncRoot = sorage.LookupEntry("COLUMNS", catalog, schema, table);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					ColumnInfo[] array = sorage.GetColumns(catalog, schema, table);
					if (array != null)
					{
						if (!StringUtil.IsNullOrEmpty(columns))
						{
							array = this.FilterColumns(array, columns);
						}
						return array;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (MetadataException)
			{
				// Widening happens before ROOT is taken, so the live query, LoadObjects and
				// SetColumns all use the null keys in full mode.
				bool flag2 = this.IsFullMetadataRequested("Columns");
				if (flag2)
				{
					catalog = null;
					schema = null;
					table = null;
				}
				object syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				bool flag3 = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag3);
					ColumnInfo[] array = this.source.GetColumns(catalog, schema, table, columns);
					// A named-column query outside full mode is filtered and returned without
					// being cached.
					if (!flag2 && !StringUtil.IsNullOrEmpty(columns))
					{
						array = this.FilterColumns(array, columns);
						return array;
					}
					object cacheNodeSync = sorage.LookupObject("TABLE", null, null, null);
					lock (cacheNodeSync)
					{
						sorage.LoadObjects(catalog, schema, table, "TABLE", "COLUMNS");
						sorage.SetColumns(catalog, schema, table, array);
					}
					// In full mode the whole fetched set is cached first, and only the returned
					// copy is narrowed to the requested columns.
					if (flag2 && !StringUtil.IsNullOrEmpty(columns))
					{
						array = this.FilterColumns(array, columns);
					}
					return array;
				}
				finally
				{
					if (flag3)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same pattern as LoadCatalogs for one table's indexes. A live result is stored with
		/// "TABLE" as the parent level under the "TABLE" node lock.
		/// </summary>
		private IndexInfo[] LoadIndexes(string catalog, string schema, string table)
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				object syncRoot = sorage.LookupEntry("INDEXES", catalog, schema, table);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					IndexInfo[] array = sorage.GetIndexes(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (MetadataException)
			{
				object syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					IndexInfo[] array = this.source.GetIndexes(catalog, schema, table);
					object cacheNodeSync = sorage.LookupObject("TABLE", null, null, null);
					lock (cacheNodeSync)
					{
						sorage.LoadObjects(catalog, schema, table, "TABLE", "INDEXES");
						sorage.SetIndexes(catalog, schema, table, array);
					}
					return array;
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Applies the same live-key rules as GetTables: the table name is kept only with
		/// exact-filter support or a pseudo-table provider, and all keys are null when full
		/// metadata covers the types.
		/// </summary>
		private TableInfo[] LoadTables(string catalog, string schema, string table, string[] tableTypes)
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				object syncRoot = sorage.LookupEntry("TABLE", catalog, schema, table);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					TableInfo[] array = sorage.GetTables(catalog, schema, table, tableTypes);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (MetadataException)
			{
				string text = catalog;
				string text2 = schema;
				string text3 = null;
				bool configAsBoolean = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false);
				bool flag2 = AppConfig.l.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
				if (configAsBoolean || flag2)
				{
					text3 = table;
				}
				if (this.IsFullMetadataForTypes(tableTypes))
				{
					text = null;
					text2 = null;
					text3 = null;
				}
				object syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				bool flag3 = false;
				TableInfo[] result;
				try
				{
					Monitor.Enter(syncRoot, ref flag3);
					object cacheNodeSync = sorage.LookupObject("TABLE", null, null, null);
					lock (cacheNodeSync)
					{
						// Here the live fetch runs inside the node lock as well as ROOT, so
						// readers of that node wait for the source call to finish.
						TableInfo[] array = this.source.GetTables(text, text2, text3, tableTypes);
						sorage.LoadObjects(text, text2, text3, "SCHEMA", "TABLE");
						sorage.SetTables(text, text2, text3, tableTypes, array);
						result = array;
					}
				}
				finally
				{
					if (flag3)
					{
						Monitor.Exit(syncRoot);
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Same pattern as LoadCatalogs for procedures, with "SCHEMA" as the parent level in
		/// LoadObjects.
		/// </summary>
		private SpInfo[] LoadProcedures(string catalog, string schema, string procedure)
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				object syncRoot = sorage.LookupEntry("PROCEDURE", catalog, schema, procedure);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					SpInfo[] array = sorage.GetProcedures(catalog, schema, procedure);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (MetadataException)
			{
				object syncRoot = sorage.LookupEntry("ROOT", null, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag);
					SpInfo[] array = this.source.GetProcedures(catalog, schema, procedure);
					object cacheNodeSync = sorage.LookupObject("PROCEDURE", null, null, null);
					lock (cacheNodeSync)
					{
						sorage.LoadObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
						sorage.SetProcedures(catalog, schema, procedure, array);
					}
					return array;
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Takes no monitor of its own. It reads the provider directly and, on MetadataException,
		/// fetches from the source, calls LoadObjects and stores the result.
		/// </summary>
		private SpParameterInfo[] LoadProcedureParameters(string catalog, string schema, string procedure)
		{
			SchemaMetadataProvider sorage = this.metadataProvider;
			try
			{
				SpParameterInfo[] array = sorage.GetProcedureParameters(catalog, schema, procedure);
				if (array != null)
				{
					return array;
				}
			}
			catch (MetadataException)
			{
				SpParameterInfo[] array = this.source.GetProcedureParameters(catalog, schema, procedure);
				sorage.LoadObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
				sorage.SetProcedureParameters(catalog, schema, procedure, array);
				return array;
			}
			return null;
		}

		/// <summary>
		/// Returns a new array holding the entries whose GetTableType StringUtil.Im accepts against
		/// the requested types. The input array is not changed.
		/// </summary>
		private TableInfo[] FilterTablesByType(TableInfo[] aoTableInfo, string[] tableTypes)
		{
			TableInfoCollection tables = new TableInfoCollection();
			for (int i = 0; i < aoTableInfo.Length; i++)
			{
				TableInfo tableInfo = aoTableInfo[i];
				if (StringUtil.Im(tableTypes, tableInfo.GetTableType()))
				{
					tables.f(tableInfo);
				}
			}
			return tables.ToArray();
		}

		/// <summary>
		/// Collects the entries whose GetColumnName StringUtil.Iq accepts against the columns
		/// argument.
		/// </summary>
		private ColumnInfo[] FilterColumns(ColumnInfo[] aoColumnInfo, string columns)
		{
			ColumnInfoCollection she = new ColumnInfoCollection();
			for (int i = 0; i < aoColumnInfo.Length; i++)
			{
				ColumnInfo columnInfo = aoColumnInfo[i];
				if (StringUtil.Iq(columns, columnInfo.GetColumnName()))
				{
					she.f(columnInfo);
				}
			}
			return she.GetCount();
		}

		/// <summary>
		/// True when both Tables and Views are requested. With only Tables requested, it is true
		/// when tableTypes is null or every type resolves to "T"; with only Views, when every type
		/// resolves to "V". Example: only "Tables" requested and types {"TABLE","VIEW"} with no
		/// extension: "VIEW" resolves to "V", so the result is false.
		/// </summary>
		private bool IsFullMetadataForTypes(string[] tableTypes)
		{
			bool flag = this.IsFullMetadataRequested("Tables");
			bool flag2 = this.IsFullMetadataRequested("Views");
			bool result;
			if (flag && flag2)
			{
				result = true;
			}
			else
			{
				if (flag)
				{
					if (tableTypes == null)
					{
						result = true;
					}
					else
					{
						for (int i = 0; i < tableTypes.Length; i++)
						{
							if (!StringUtil.Iq("T", this.ResolveTableKind(tableTypes[i])))
							{
								return false;
							}
						}
						result = true;
					}
				}
				else
				{
					if (flag2)
					{
						if (tableTypes == null)
						{
							result = true;
						}
						else
						{
							for (int i = 0; i < tableTypes.Length; i++)
							{
								if (!StringUtil.Iq("V", this.ResolveTableKind(tableTypes[i])))
								{
									return false;
								}
							}
							result = true;
						}
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Host used for options, logging, creating the extension and building the provider.
		/// </summary>
		private IConnectionHost connectionHost;

		/// <summary>
		/// Shared cache provider, set by Connect and reset by Close.
		/// </summary>
		private SchemaMetadataProvider metadataProvider;

		/// <summary>
		/// Live data access that answers every pass-through call and every cache miss.
		/// </summary>
		private IDataAccess source;

		/// <summary>
		/// Optional source of table-type names for ResolveTableKind, set by Connect.
		/// </summary>
		private ITableTypeExtension tableTypeExtension;

		/// <summary>
		/// Per-kind cache switches, fixed at construction by LoadCacheFlags.
		/// </summary>
		private TableOptionFlags cacheFlags;
	}
}
