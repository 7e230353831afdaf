using System;

namespace SqlFunctions
{
	/// <summary>
	/// Data access layer that answers metadata calls from a shared per-connection cache and passes
	/// misses, and all non-metadata calls, on to m_next.
	/// </summary>
	internal partial class MetadataTableCache : EvdeFen.Sql.IDataAccess, EvdeFen.Sql.ISupportClose
	{
		/// <summary>
		/// The metadata query timeout to use on this connection
		/// </summary>
		private int m_cacheTimeout;

		/// <summary>
		/// The data access object to query if the cache doesn't contain the proper data
		/// </summary>
		private EvdeFen.Sql.IDataAccess m_next;

		/// <summary>
		/// The cache configuration for this connection
		/// </summary>
		private MetadataCacheConfig m_config;

		/// <summary>
		/// The query cache identifier for this particular connection
		/// </summary>
		protected internal string m_cacheId;

		/// <summary>
		/// The connection associated with this data access object
		/// </summary>
		protected internal ProviderConnection2 m_connection;

		/// <summary>
		/// Key of the table whose columns were last grouped. It is kept between calls so that
		/// consecutive columns of one table skip rebuilding the key.
		/// </summary>
		private string m_lastKey;

		private static bool s_debug = false;

		/// <summary>
		/// Process-wide map from cache id to cache. Connections with the same upper-cased
		/// connection string share one cache and its contents.
		/// </summary>
		private static TypedHashtable<string, SchemaMetadataCache> s_caches = new TypedHashtable<string, SchemaMetadataCache>();

		public MetadataTableCache(EvdeFen.Sql.IDataConnection NextConn, EvdeFen.Sql.IDataAccess Next)
		{
			this.m_next = Next;
			this.m_connection = (ProviderConnection2)NextConn;
			this.m_config = GetCacheConfig(this.m_connection);
			// 3600 is the fallback when "schemacacheduration" is absent or not numeric.
			this.m_cacheTimeout = GetCacheDuration(3600);
			this.m_cacheId = this.GetCacheId();
			// A cache that already exists gains one user. A new one is only created later by
			// GetCache, and this constructor does not count a use on it.
			lock (s_caches)
			{
				if (s_caches.ContainsKey(this.m_cacheId))
				{
					s_caches.Get(this.m_cacheId).IncrementUse();
				}
			}
		}

		/// <summary>
		/// Get the metadata cache for this particular connection
		/// </summary>
		/// <returns>The cache to store metadata for this connection</returns>
		internal SchemaMetadataCache GetCache()
		{
			string Key = this.GetCacheId();
			// First read without the lock for the common hit. The lock and the second check below
			// make sure that two threads racing on a miss still create only one cache.
			SchemaMetadataCache QueryItem = s_caches.Get(Key);
			if (QueryItem != null)
			{
				return QueryItem;
			}
			lock (s_caches)
			{
				if (s_caches.ContainsKey(Key))
				{
					return s_caches.Get(Key);
				}
				else
				{
					QueryItem = new SchemaMetadataCache(this.m_connection, this.m_cacheTimeout);
					s_caches.Put(Key, QueryItem);
					return QueryItem;
				}
			}
		}

		private static bool IsCacheEnabled(CacheMetadataKind kind, ProviderConnection2 connection)
		{
			string md_local_class;
			string md_local_classList;
			bool cur_local;

			switch (kind)
			{
				case CacheMetadataKind.Catalogs:
				case CacheMetadataKind.Schemas:
					md_local_class = connection.GetConnectionProperty(
					  "cachemetadataschema");
					md_local_classList = connection.GetConnectionProperty(
					  "cachemetadataschemas");
					cur_local = connection.GetBoolOptionFor(
					  EvdeFen.Sql.DbOptions.CacheMetadataSchemas, true);

					// A property that cannot be parsed falls back to the connection option. The
					// singular name is checked before the plural, and the plural is read only when
					// the singular is empty.
					try
					{
						if (!StringUtil2.ge(md_local_class))
						{
							return StringUtil2.cS(md_local_class, cur_local);
						}
						else if (!StringUtil2.ge(md_local_classList))
						{
							return StringUtil2.cS(md_local_classList, cur_local);
						}
						return cur_local;
					}
					catch (System.Exception)
					{
						return cur_local;
					}
				case CacheMetadataKind.Tables:
					md_local_class = connection.GetConnectionProperty(
					  "cachemetadatatable");
					md_local_classList = connection.GetConnectionProperty(
					  "cachemetadatatables");
					cur_local = connection.GetBoolOptionFor(
					  EvdeFen.Sql.DbOptions.CacheMetadataTables, true);

					try
					{
						if (!StringUtil2.ge(md_local_class))
						{
							return StringUtil2.cS(md_local_class, cur_local);
						}
						else if (!StringUtil2.ge(md_local_classList))
						{
							return StringUtil2.cS(md_local_classList, cur_local);
						}
						return cur_local;
					}
					catch (System.Exception)
					{
						return cur_local;
					}
				case CacheMetadataKind.Columns:
					// These kinds read only one connection property. The database option value is
					// used as the default.
					return connection.GetBoolOption(
					  "cachemetadatatablecolumns", connection.GetBoolOptionFor(
						EvdeFen.Sql.DbOptions.CacheMetadataTableColumns, true));
				case CacheMetadataKind.Procedures:
					return connection.GetBoolOption(
					  "cachemetadataprocedures", connection.GetBoolOptionFor(
						EvdeFen.Sql.DbOptions.CacheMetadataProcedures, true));
				case CacheMetadataKind.ProcedureParameters:
					return connection.GetBoolOption(
					  "cachemetadataprocedureparameters", connection.GetBoolOptionFor(
						EvdeFen.Sql.DbOptions.CacheMetadataProcedureParameters, true));
				case CacheMetadataKind.Indexes:
					md_local_class = connection.GetConnectionProperty(
					  "cachemetadataindex");
					md_local_classList = connection.GetConnectionProperty(
					  "cachemetadataindexes");
					cur_local = connection.GetBoolOptionFor(
					  EvdeFen.Sql.DbOptions.CacheMetadataIndex, true);

					try
					{
						if (!StringUtil2.ge(md_local_class))
						{
							return StringUtil2.cS(md_local_class, cur_local);
						}
						else if (!StringUtil2.ge(md_local_classList))
						{
							return StringUtil2.cS(md_local_classList, cur_local);
						}
						return cur_local;
					}
					catch (System.Exception)
					{
						return cur_local;
					}
				default:
					// Every kind without a case here, foreign keys included, reports caching as
					// off.
					return false;
			}
		}

		/// <summary>
		/// Get the next (base) DataAccess object for this connection.
		/// </summary>
		/// <returns>The next data access object in the stack</returns>
		public EvdeFen.Sql.IDataAccess GetNext()
		{
			return this.m_next;
		}

		/// <summary>
		/// Get the isolation level for this connection.
		/// </summary>
		/// <returns>The current isolation level as an integer value</returns>
		public int GetIsolationLevel()
		{
			if (this.m_next != null)
			{
				return this.m_next.GetIsolationLevel();
			}
			return 0;
		}

		/// <summary>
		/// Determine whether auto commit mode is on or off for this connection.
		/// </summary>
		/// <returns>True if auto commit is on for this connection, false otherwise.</returns>
		public bool GetAutoCommit()
		{
			if (this.m_next != null)
			{
				return this.m_next.GetAutoCommit();
			}
			return false;
		}

		/// <summary>
		/// Get the list of catalogs on the connection.
		/// </summary>
		/// <returns>An array of CatalogInfo objects</returns>
		public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			if (this.m_next == null)
			{
				return new EvdeFen.Sql.CatalogInfo[0];
			}
			if (this.m_config.Catalogs)
			{
				SchemaMetadataCache Cache = this.GetCache();
				// This call is made before every cached lookup. The cache itself decides whether
				// the configured duration has run out.
				Cache.ResetCaches();
				EvdeFen.Sql.CatalogInfo[] catalogs = Cache.GetCachedCatalogs();
				if (catalogs != null)
				{
					return catalogs;
				}
				// Double-checked fill. The second read under the per-kind sync lock lets only one
				// thread call m_next on a miss, while the others wait and then read the cached
				// result.
				lock (Cache.GetSyncLock(CacheMetadataKind.Catalogs, null, null, null))
				{
					catalogs = Cache.GetCachedCatalogs();
					if (catalogs != null)
					{
						return catalogs;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(
						  "MetadataQuery: calling next getCatalogs");
					}
					catalogs = this.m_next.GetCatalogs();
					// Writes take a separate lock target from the sync lock, so readers checking
					// other keys are not held up by the slow m_next call.
					lock (Cache.GetLockTarget(CacheMetadataKind.Catalogs, null, null, null))
					{
						Cache.CacheCatalogs(catalogs);
						Cache.SetStatus(CacheMetadataKind.Catalogs, null, null, null,
							CacheScope.Complete);
					}
					return catalogs;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(
					  "MetadataQuery: calling next getCatalogs");
				}
			}

			EvdeFen.Sql.CatalogInfo[] N = this.m_next.GetCatalogs();
			return N;
		}

		/// <summary>
		/// Get the list of schemas on the connection
		/// </summary>
		/// <param name="catalog">The catalog to query schemas in</param>
		/// <returns>An array of SchemaInfo objects</returns>
		public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			if (this.m_next == null)
			{
				return new
				  EvdeFen.Sql.SchemaInfo[0];
			}
			if (this.m_config.Schemas)
			{
				SchemaMetadataCache Cache = this.GetCache();
				Cache.ResetCaches();
				EvdeFen.Sql.SchemaInfo[] schemas = Cache
				  .GetCachedSchemas(catalog);
				if (schemas != null)
				{
					return schemas;
				}
				lock (Cache.GetSyncLock(CacheMetadataKind.Schemas,
					catalog, null, null))
				{
					schemas = Cache.GetCachedSchemas(catalog);
					if (schemas != null)
					{
						return schemas;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(StringUtil2.QG(
						  "MetadataQuery: calling next getSchemas({0})",
						  new String[] { catalog }));
					}
					schemas = this.m_next.GetSchemas(catalog);
					lock (Cache.GetLockTarget(
						CacheMetadataKind.Schemas, catalog,
						null, null))
					{
						// When the list is empty, the catalog status is left alone and only this
						// catalog's schemas are marked complete. This relies on m_next never
						// giving null.
						if (schemas.Length != 0)
						{
							bool md_local_multiCatalog =
							  this.m_connection.GetBoolOptionFor(
								EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);

							Cache.CacheSchemas(catalog, schemas);
							Cache.SetStatus(CacheMetadataKind.Catalogs,
							  null, null, null,
							  (catalog == null || !md_local_multiCatalog) ?
								CacheScope.Complete : CacheScope.Partial);
						}
						Cache.SetStatus(CacheMetadataKind.Schemas,
						  catalog, null, null,
						  CacheScope.Complete);
					}
					return schemas;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(StringUtil2.QG(
					  "MetadataQuery: calling next getSchemas({0})",
					  new String[] { catalog }));
				}
			}

			EvdeFen.Sql.SchemaInfo[] N = this.m_next.GetSchemas(catalog);
			return N;
		}

		/// <summary>
		/// Get the list of tables on the connection with a specific schema.
		/// </summary>
		/// <param name="catalog">Restrict the result set to a specific catalog</param>
		/// <param name="schemaName">Restrict the result set to a specific schema</param>
		/// <param name="tableName">Restrict the result set to a specific table</param>
		/// <param name="tableTypes">The types of tables to be returned</param>
		/// <returns>An array of TableInfo objects</returns>
		public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schemaName, string tableName, string[] tableTypes)
		{
			if (this.m_next == null)
			{
				return new
				  EvdeFen.Sql.TableInfo[0];
			}
			if (this.m_config.Tables)
			{
				SchemaMetadataCache Cache = this.GetCache();
				Cache.ResetCaches();
				EvdeFen.Sql.TableInfo[] tables = Cache
				  .GetCachedTables(catalog, schemaName, tableName, tableTypes);
				if (tables != null)
				{
					return tables;
				}
				lock (Cache.GetSyncLock(CacheMetadataKind.Tables, catalog,
					schemaName, tableName))
				{
					tables = Cache.GetCachedTables(catalog, schemaName,
					  tableName, tableTypes);
					if (tables != null)
					{
						return tables;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(StringUtil2.QG(
						  "MetadataQuery: calling next getTables({0}, {1}, {2})",
						  new String[] { catalog, schemaName,
										 tableName }));
					}
					tables = this.m_next.GetTables(catalog,
					  schemaName, tableName, tableTypes);
					lock (Cache.GetLockTarget(CacheMetadataKind.Tables, catalog,
						schemaName, tableName))
					{
						// When the result is non-empty, the parent catalog and schema entries are
						// marked too. Full metadata mode marks both complete. Otherwise they are
						// partial only when the source supports many of them.
						if (tables.Length != 0)
						{
							Cache.CacheTables(catalog,
							  schemaName, tables);
							if (StringUtil2.ck(
								(string[])this.m_connection.GetDbOption(
								  EvdeFen.Sql.DbOptions.QueryFullMetadata),
								  "Tables") > -1)
							{
								Cache.SetStatus(CacheMetadataKind.Catalogs,
								  null, null, null,
								  CacheScope.Complete);
								Cache.SetStatus(CacheMetadataKind.Schemas, null, null, null,
								  CacheScope.Complete);
							}
							else
							{
								bool md_local_multiCatalog =
								  this.m_connection.GetBoolOptionFor(
									EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
								bool md_local_multiSchema =
								  this.m_connection.GetBoolOptionFor(
									EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
								Cache.SetStatus(CacheMetadataKind.Catalogs,
								  null, null, null,
								  (md_local_multiCatalog) ?
									CacheScope.Partial : CacheScope.Complete);
								Cache.SetStatus(CacheMetadataKind.Schemas, catalog,
								  null, null,
								  (md_local_multiSchema) ?
									CacheScope.Partial : CacheScope.Complete);
							}
						}
						Cache.SetStatus(CacheMetadataKind.Tables, catalog,
						  schemaName, tableTypes,
						  (tableName == null) ? CacheScope.Complete : CacheScope.Partial);
					}
					return tables;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(StringUtil2.QG(
					  "MetadataQuery: calling next getTables({0}, {1}, {2})",
					  new String[] { catalog, schemaName, tableName }));
				}
			}

			EvdeFen.Sql.TableInfo[] N = this.m_next.GetTables(catalog,
			  schemaName, tableName, tableTypes);
			return N;
		}

		/// <summary>
		/// Returns a list of stored procedures on this connection with the specified argument values.
		/// Wildcards (%, _) can be used in the procedure and schema names to expand the search
		/// criteria.
		/// </summary>
		/// <param name="catalog">Restrict the result set to a specific catalog</param>
		/// <param name="schema">Restrict the result set to a specific schema</param>
		/// <param name="procName">Restrict the returned stored procedure name to a wildcard
		/// pattern</param>
		/// <returns>An array of SpInfo objects</returns>
		public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog,
												string schema, string procName)
		{
			if (this.m_next == null)
			{
				return new
				  EvdeFen.Sql.SpInfo[0];
			}
			if (this.m_config.Procedures)
			{
				SchemaMetadataCache Cache = this.GetCache();
				Cache.ResetCaches();
				EvdeFen.Sql.SpInfo[] procedures = Cache
				  .GetCachedProcedures(catalog, schema, procName);
				if (procedures != null)
				{
					return procedures;
				}
				lock (Cache.GetSyncLock(CacheMetadataKind.Procedures, catalog,
					schema, procName))
				{
					procedures = Cache.GetCachedProcedures(catalog, schema,
					  procName);
					if (procedures != null)
					{
						return procedures;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(StringUtil2.QG(
						  "MetadataQuery: calling next getProcedures({0}, {1}, {2})",
						  new String[] { catalog, schema,
										 procName }));
					}
					procedures = this.m_next.GetProcedures(catalog,
					  schema, procName);
					lock (Cache.GetLockTarget(CacheMetadataKind.Procedures, catalog,
						schema, procName))
					{
						Cache.CacheProcedures(catalog, schema,
						  procedures);
						Cache.SetStatus(CacheMetadataKind.Procedures, catalog,
						  schema, null,
						  (procName == null) ? CacheScope.Complete : CacheScope.Partial);
					}
					return procedures;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(StringUtil2.QG(
					  "MetadataQuery: calling next getProcedures({0}, {1}, {2})",
					  new String[] { catalog, schema, procName }));
				}
			}

			EvdeFen.Sql.SpInfo[] N = this.m_next.GetProcedures(catalog,
			  schema, procName);
			return N;
		}

		/// <summary>
		/// Returns a list of columns on this connection with the specified argument values. Wildcards
		/// (%, _) can be used in the column and table names to expand the search criteria.
		/// </summary>
		/// <param name="catalog">Restrict the result set to a specific catalog</param>
		/// <param name="schemaName">Restrict the result set to a specific schema</param>
		/// <param name="tableName">Restrict the result set to a specific table</param>
		/// <returns>An array of ColumnInfo objects</returns>
		public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog,
											   string schemaName, string tableName)
		{
			if (this.m_next == null)
			{
				return new
				  EvdeFen.Sql.ColumnInfo[0];
			}
			if (this.m_config.Columns)
			{
				SchemaMetadataCache Cache = this.GetCache();
				Cache.ResetCaches();
				EvdeFen.Sql.ColumnInfo[] columns = Cache
				  .GetCachedColumns(catalog, schemaName, tableName);
				if (columns != null)
				{
					return columns;
				}
				lock (Cache.GetSyncLock(CacheMetadataKind.Columns, catalog,
					schemaName, tableName))
				{
					columns = Cache.GetCachedColumns(catalog, schemaName,
					  tableName);
					if (columns != null)
					{
						return columns;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(StringUtil2.QG(
						  "MetadataQuery: calling next getColumns({0}, {1}, {2})",
						  new String[] { catalog, schemaName,
										 tableName }));
					}
					bool md_local_class;
					// In full metadata mode every column on the source is fetched once and split
					// per table. It is filtered below so the caller still gets only the requested
					// table.
					if (StringUtil2.ck(
						(string[])this.m_connection.GetDbOption(
						  EvdeFen.Sql.DbOptions.QueryFullMetadata),
						  "Columns") > -1)
					{
						columns = this.m_next.GetColumns(null, null, null);
						md_local_class = true;
					}
					else
					{
						columns = this.m_next.GetColumns(catalog,
						  schemaName, tableName);
						md_local_class = this.m_connection.GetBoolOptionFor(
						  EvdeFen.Sql.DbOptions.AllowListExtraColumns, false);
					}
					lock (Cache.GetLockTarget(CacheMetadataKind.Columns, catalog,
						schemaName, tableName))
					{
						// When the result may contain columns of other tables, it is grouped and
						// cached per table instead of under the query key.
						if (md_local_class)
						{
							columns = this.FilterColumns(columns, Cache,
							  catalog, schemaName, tableName);
						}
						else
						{
							Cache.CacheColumns(catalog, schemaName,
							  tableName, columns);
						}
					}
					return columns;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(StringUtil2.QG(
					  "MetadataQuery: calling next getColumns({0}, {1}, {2})",
					  new String[] { catalog, schemaName, tableName }));
				}
			}

			EvdeFen.Sql.ColumnInfo[] N = this.m_next.GetColumns(catalog,
			  schemaName, tableName);
			// The uncached path still filters extra columns, without storing them, so callers see
			// the same shape with or without the cache.
			if (this.m_connection.GetBoolOptionFor(
				  EvdeFen.Sql.DbOptions.AllowListExtraColumns, false))
			{
				N = this.FilterColumns(N, null, catalog, schemaName, tableName);
			}
			return N;
		}

		/// <summary>
		/// Returns a list of primary keys on this connection with the specified argument values.
		/// </summary>
		/// <param name="catalog">Restrict the result set to a specific catalog</param>
		/// <param name="schemaName">Restrict the result set to a specific schema</param>
		/// <param name="tableName">Restrict the result set to a specific table</param>
		/// <returns>An array of PrimaryKeys objects</returns>
		public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog,
													   string schemaName, string tableName)
		{
			if (this.m_next != null)
			{
				return this.m_next.GetPrimaryKeys(catalog,
				  schemaName, tableName);
			}
			return null;
		}

		/// <summary>
		/// Returns a list of foreign keys defined on this connection with the specified argument
		/// values.
		/// Wildcards (%, _) can be used in the column and table names to expand the search criteria.
		/// </summary>
		/// <param name="catalog">Restrict the results to tables within a particular catalog</param>
		/// <param name="schemaName">Restrict the results to tables within a particular schema</param>
		/// <param name="tableName">Restrict the results to keys with a primary key column that has a
		/// particular table name.</param>
		/// <param name="scope">Restrict the results to specific foreign keys with a particular
		/// scope.</param>
		/// <returns>An array of ForeignKeys objects</returns>
		public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog,
													   string schemaName, string tableName,
													   int scope)
		{
			if (this.m_next != null)
			{
				return this.m_next.GetForeignKeys(catalog,
				  schemaName, tableName, scope);
			}
			return null;
		}

		/// <summary>
		/// Returns a list of indexes on this connection with the specified argument values.
		/// </summary>
		/// <param name="catalog">Restrict the result set to a specific catalog</param>
		/// <param name="schemaName">Restrict the result set to a specific schema</param>
		/// <param name="tableName">Restrict the result set to a specific table</param>
		/// <returns>An array of IndexInfo objects</returns>
		public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog,
											  string schemaName, string tableName)
		{
			if (this.m_next == null)
			{
				return new
				  EvdeFen.Sql.IndexInfo[0];
			}
			if (this.m_config.Indexes)
			{
				SchemaMetadataCache Cache = this.GetCache();
				Cache.ResetCaches();
				EvdeFen.Sql.IndexInfo[] indexes = Cache
				  .GetCachedIndexes(catalog, schemaName, tableName);
				if (indexes != null)
				{
					return indexes;
				}
				lock (Cache.GetSyncLock(CacheMetadataKind.Indexes, catalog,
					schemaName, tableName))
				{
					indexes = Cache.GetCachedIndexes(catalog, schemaName,
					  tableName);
					if (indexes != null)
					{
						return indexes;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(StringUtil2.QG(
						  "MetadataQuery: calling next getIndexes({0}, {1}, {2})",
						  new String[] { catalog, schemaName,
										 tableName }));
					}
					indexes = this.m_next.GetIndexes(catalog,
					  schemaName, tableName);
					lock (Cache.GetLockTarget(CacheMetadataKind.Indexes, catalog,
						schemaName, tableName))
					{
						Cache.CacheIndexes(catalog, schemaName,
						  tableName, indexes);
					}
					return indexes;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(StringUtil2.QG(
					  "MetadataQuery: calling next getIndexes({0}, {1}, {2})",
					  new String[] { catalog, schemaName, tableName }));
				}
			}

			EvdeFen.Sql.IndexInfo[] N = this.m_next.GetIndexes(catalog,
			  schemaName, tableName);
			return N;
		}

		/// <summary>
		/// Returns a list of stored procedure parameters on this connection with the specified
		/// argument values.
		/// </summary>
		/// <param name="catalog">Restrict the result set to a specific catalog</param>
		/// <param name="schema">Restrict the result set to a specific schema</param>
		/// <param name="procName">Restrict the result set to a specific procedure</param>
		/// <returns>An array of SpParameterInfo objects</returns>
		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog,
																string schema, string procName)
		{
			if (this.m_next == null)
			{
				return new
				  EvdeFen.Sql.SpParameterInfo[0];
			}
			if (this.m_config.ProcedureParameters)
			{
				SchemaMetadataCache Cache = this.GetCache();
				Cache.ResetCaches();
				EvdeFen.Sql.SpParameterInfo[] parameters = Cache
				  .GetCachedProcedureParameters(catalog, schema, procName);
				if (parameters != null)
				{
					return parameters;
				}
				lock (Cache.GetSyncLock(CacheMetadataKind.ProcedureParameters, catalog,
					schema, procName))
				{
					parameters = Cache.GetCachedProcedureParameters(catalog, schema,
					  procName);
					if (parameters != null)
					{
						return parameters;
					}
					if (s_debug)
					{
						Console.Out.WriteLine(StringUtil2.QG(
						  "MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})",
						  new String[] { catalog, schema,
										 procName }));
					}
					parameters = this.m_next.GetProcedureParameters(catalog,
					  schema, procName);
					lock (Cache.GetLockTarget(CacheMetadataKind.ProcedureParameters, catalog,
						schema, procName))
					{
						Cache.CacheProcedureParameters(catalog, schema,
						  procName, parameters);
					}
					return parameters;
				}
			}
			else
			{
				if (s_debug)
				{
					Console.Out.WriteLine(StringUtil2.QG(
					  "MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})",
					  new String[] { catalog, schema, procName }));
				}
			}

			EvdeFen.Sql.SpParameterInfo[] N = this.m_next.GetProcedureParameters(catalog,
			  schema, procName);
			return N;
		}

		/// <summary>
		/// Creates a statement for use in a query against the data source.
		/// </summary>
		/// <param name="q">The query string</param>
		/// <returns>The data statement object</returns>
		public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery q)
		{
			if (this.m_next != null)
			{
				return this.m_next.CreateStatement(q);
			}
			return null;
		}

		/// <summary>
		/// Prepares a query for execution in the data source.
		/// </summary>
		/// <param name="stmt">The data statement with the SQL to prepare</param>
		/// <returns>The PreparedResult containing the details of the query execution</returns>
		public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement stmt)
		{
			if (this.m_next != null)
			{
				return this.m_next.PrepareQuery(stmt);
			}
			return null;
		}

		/// <summary>
		/// Executes the given query on the data source.
		/// </summary>
		/// <param name="stmt">The data statement with the SQL to execute</param>
		/// <param name="QueryParameters">List of parameter values to be included in the query</param>
		/// <param name="DateTimeKind">The date time kind information</param>
		/// <returns>The IResultSet based on the records resulting from the query</returns>
		public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement stmt,
			EvdeFen.Sql.QueryParameterCollection QueryParameters,
			int DateTimeKind)
		{
			if (this.m_next != null)
			{
				return this.m_next.ExecuteQuery(stmt, QueryParameters,
				  DateTimeKind);
			}
			return null;
		}

		/// <summary>
		/// Tests the connection to the data source.
		/// </summary>
		public void TestConnection()
		{
			if (this.m_next != null)
			{
				this.m_next.TestConnection();
			}
		}

		/// <summary>
		/// Connects to the data source. If the connection is already open on this object, does
		/// nothing.
		/// </summary>
		public void Connect()
		{
			if (this.m_next != null)
			{
				this.m_next.Connect();
			}
		}

		/// <summary>
		/// Disconnects from the data source.
		/// </summary>
		public void Disconnect()
		{
			if (this.m_next != null)
			{
				this.m_next.Disconnect();
			}
		}

		/// <summary>
		/// Resets the parameters on the connection. This essentially rebuilds the connection,
		/// reinitializing metadata cache, logging, and connection settings.
		/// </summary>
		public void Reset()
		{
			if (this.m_next != null)
			{
				this.m_next.Reset();
			}
		}

		/// <summary>
		/// Sets whether the connection should automatically commit its transaction after each query.
		/// </summary>
		/// <param name="autoCommit">Whether to set autocommit to off (false) or on (true)</param>
		public void SetAutoCommit(bool autoCommit)
		{
			if (this.m_next != null)
			{
				this.m_next.SetAutoCommit(autoCommit);
			}
		}

		/// <summary>
		/// Begins a new transaction immediately if auto commit mode is off.
		/// </summary>
		public void BeginTransaction()
		{
			if (this.m_next != null)
			{
				this.m_next.BeginTransaction();
			}
		}

		/// <summary>
		/// Commits the current pending transaction immediately.
		/// </summary>
		public void CommitTransaction()
		{
			if (this.m_next != null)
			{
				this.m_next.CommitTransaction();
			}
		}

		/// <summary>
		/// Rolls back the current pending transaction.
		/// </summary>
		public void RollbackTransaction()
		{
			if (this.m_next != null)
			{
				this.m_next.RollbackTransaction();
			}
		}

		/// <summary>
		/// Sets the isolation level to use on the connection.
		/// </summary>
		/// <param name="ILevel">The isolation level to set on the data source.</param>
		public void SetIsolationLevel(int ILevel)
		{
			if (this.m_next != null)
			{
				this.m_next.SetIsolationLevel(ILevel);
			}
		}

		/// <summary>
		/// Cancels the current executing query on this connection.
		/// </summary>
		/// <param name="stmt">The query to attempt to cancel</param>
		public void CancelQuery(EvdeFen.Sql.IDataStatement stmt)
		{
		}

		/// <summary>
		/// Clear all of the metadata caching information associated with a particular connection.
		/// </summary>
		public void ClearConnectionCache()
		{
			lock (s_caches)
			{
				string Key = this.GetCacheId();
				if (s_caches.ContainsKey(Key))
				{
					// The cache is removed for every connection that shares this id, not only this
					// one.
					s_caches.Take(Key);
				}
			}
		}

		/// <summary>
		/// Clear the metadata information for a specific entry in the cache
		/// </summary>
		/// <param name="queryType">The cache query type</param>
		/// <param name="catalog">The catalog to clear the cache for</param>
		/// <param name="schemaName">The schema to clear cache for</param>
		/// <param name="tableName">The table to clear the cache for</param>
		public void RemoveCacheEntry(CacheMetadataKind queryType,
						string catalog, string schemaName, string tableName)
		{
			SchemaMetadataCache QueryItem = this.GetCache();
			QueryItem.RemoveCached(queryType, catalog,
			  schemaName, tableName);
		}

		/// <summary>
		/// Releases this connection's use of the shared metadata cache.
		/// </summary>
		public void Close()
		{
			lock (s_caches)
			{
				if (s_caches.ContainsKey(this.m_cacheId))
				{
					// Balances the increment made in the constructor. The entry stays in s_caches
					// even when its count falls to zero.
					s_caches.Get(this.m_cacheId).DecrementUse();
				}
			}
		}

		/// <summary>
		/// Get the cache config for this connection.
		/// </summary>
		/// <param name="connection">The input connection for the data access object</param>
		/// <returns>The cache configuration for this connection</returns>
		public static MetadataCacheConfig GetCacheConfig(ProviderConnection2 connection)
		{
			MetadataCacheConfig config = new MetadataCacheConfig();
			// Catalogs and schemas share one switch, and so do the two table flags. config.ForeignKeys is
			// set for foreign keys, but IsCacheEnabled always gives false for them.
			config.Catalogs = config.Schemas = IsCacheEnabled(CacheMetadataKind.Schemas, connection);
			config.q = config.Tables = IsCacheEnabled(CacheMetadataKind.Tables, connection);
			config.Columns = IsCacheEnabled(CacheMetadataKind.Columns, connection);
			config.Procedures = IsCacheEnabled(CacheMetadataKind.Procedures, connection);
			config.ProcedureParameters = IsCacheEnabled(CacheMetadataKind.ProcedureParameters, connection);
			config.Indexes = IsCacheEnabled(CacheMetadataKind.Indexes, connection);
			config.ForeignKeys = IsCacheEnabled(CacheMetadataKind.ForeignKeys, connection);
			return config;
		}

		private EvdeFen.Sql.ColumnInfo[] FilterColumns(EvdeFen.Sql.ColumnInfo[] Data,
			SchemaMetadataCache Cache,
			string catalog, string schemaName, string tableName)
		{
			ItemList<EvdeFen.Sql.ColumnInfo> List =
			  new ItemList<EvdeFen.Sql.ColumnInfo>();
			FunctionTable<string,
			  ItemList<EvdeFen.Sql.ColumnInfo>> cols =
				this.GroupByTable(Data);
			// Each group is cached under its own table's key before filtering. The whole fetch is
			// therefore stored even when the caller asked for a single table.
			foreach (string tableKey in cols.Keys)
			{
				ItemList<EvdeFen.Sql.ColumnInfo> tmpCols =
				  cols.hM(tableKey);
				if (Cache != null)
				{
					Cache.CacheColumns(tmpCols.hx(0).GetCatalogName(),
					  tmpCols.hx(0).GetSchemaName(), tmpCols.hx(0).GetTableName(),
					  tmpCols.f(typeof(EvdeFen.Sql.ColumnInfo)));
				}
				// An empty restriction matches everything. Otherwise the group's catalog, schema
				// and table must each match the one asked for.
				if (StringUtil2.ge(catalog) || StringUtil2.ch(
					tmpCols.hx(0).GetCatalogName(), catalog))
				{
					if (StringUtil2.ge(schemaName) || StringUtil2.ch(
						tmpCols.hx(0).GetSchemaName(), schemaName))
					{
						if (StringUtil2.ge(tableName) || StringUtil2.ch(
							tmpCols.hx(0).GetTableName(), tableName))
						{
							List.H(tmpCols);
						}
					}
				}
			}
			return List.f(typeof(EvdeFen.Sql.ColumnInfo));
		}

		/// <summary>
		/// Build the query cache identifier for this particular connection
		/// </summary>
		/// <returns>The query cache identifier</returns>
		private string BuildCacheId()
		{
			// The upper-cased connection string is the sharing key. Two connection strings that
			// differ only in case share one cache.
			return this.m_connection.GetOAuthConnectionString().ToUpper();
		}

		/// <summary>
		/// Get the metadata timeout value from the connection settings.
		/// </summary>
		/// <param name="Max">The default maximum metadata timeout value.</param>
		/// <returns>The maximum timeout from the connection properties</returns>
		private int GetCacheDuration(int Max)
		{
			string md_local_query = this.m_connection.GetConnectionProperty(
			  "schemacacheduration");
			if (!StringUtil2.ge(md_local_query))
			{
				try
				{
					return StringUtil2.z(md_local_query, Max);
				}
				catch (ProviderException)
				{
					this.m_connection.LogMessage(
					  "The QueryCache property requires a numeric value.", 3,
					  "META", "Cache ");
				}
			}
			return Max;
		}

		/// <summary>
		/// Get the query cache item identifier for this particular connection
		/// </summary>
		/// <returns>The query cache identifier for this connection</returns>
		private string GetCacheId()
		{
			// Built lazily and then reused. The connection string is read only the first time.
			if (StringUtil2.ge(this.m_cacheId))
			{
				this.m_cacheId = this.BuildCacheId();
			}
			return this.m_cacheId;
		}

		/// <summary>
		/// Check whether a table differs from the table of the last cache key.
		/// </summary>
		/// <param name="catalog">The catalog of the table</param>
		/// <param name="schema">The schema of the table</param>
		/// <param name="table">The name of the table</param>
		/// <returns>True if the table differs, false otherwise</returns>
		private bool IsDifferentTable(string catalog, string schema, string table)
		{
			// Compares the name against m_lastKey from the end backwards, skipping "\0" separators
			// and upper-casing each character. It expects the key to end with the table name, then
			// the schema, then the catalog.
			int Length = table.Length - 1;

			int Offset = this.m_lastKey.Length - 1;

			while (Length >= 0)
			{
				if (Offset < 0)
				{
					return true;
				}
				switch (this.m_lastKey[Offset])
				{
					case '\0':
						Offset--;
						break;

					default:
						if (this.m_lastKey[Offset] !=
							char.ToUpper(table[Length]))
						{
							return true;
						}
						Length--;
						Offset--;
						break;
				}
			}

			// With no schema, what is left of the key must start at a separator or be used up, or
			// the key belongs to a different table.
			if (StringUtil2.ge(schema))
			{
				if (Offset >= 0)
				{
					switch (this.m_lastKey[Offset])
					{
						case '\0':
							break;
						default:
							return true;
					}
				}

				return false;
			}

			Length = schema.Length - 1;
			while (Length >= 0)
			{
				if (Offset < 0)
				{
					return true;
				}
				switch (this.m_lastKey[Offset])
				{
					case '\0':
						Offset--;
						break;
					default:
						if (this.m_lastKey[Offset] !=
							char.ToUpper(schema[Length]))
						{
							return true;
						}
						Length--;
						Offset--;
						break;
				}
			}

			if (StringUtil2.ge(catalog))
			{
				if (Offset >= 0)
				{
					switch (this.m_lastKey[Offset])
					{
						case '\0':
							break;
						default:
							return true;
					}
				}

				return false;
			}

			Length = catalog.Length - 1;
			while (Length >= 0)
			{
				if (Offset < 0)
				{
					return true;
				}
				switch (this.m_lastKey[Offset])
				{
					case '\0':
						Offset--;
						break;
					default:
						if (this.m_lastKey[Offset] !=
							char.ToUpper(catalog[Length]))
						{
							return true;
						}
						Length--;
						Offset--;
						break;
				}
			}

			if (Offset >= 0)
			{
				switch (this.m_lastKey[Offset])
				{
					case '\0':
						break;
					default:
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Groups the columns by the table they belong to.
		/// </summary>
		/// <param name="Data">The list of column information objects</param>
		/// <returns>The columns grouped by table key</returns>
		private FunctionTable<string, ItemList<EvdeFen.Sql.ColumnInfo>> GroupByTable(
		  EvdeFen.Sql.ColumnInfo[] Data)
		{
			FunctionTable<string, ItemList<EvdeFen.Sql.ColumnInfo>> N =
			  new FunctionTable<string, ItemList<EvdeFen.Sql.ColumnInfo>>(
				StringComparer.CurrentCultureIgnoreCase);
			// Columns of one table usually arrive next to each other. The reverse compare lets
			// those skip building a new key, and each column is added to the group of the last
			// built key.
			foreach (EvdeFen.Sql.ColumnInfo skey in Data)
			{
				if (this.m_lastKey == null)
				{
					this.m_lastKey = SchemaMetadataCache.BuildCacheKey(skey.GetCatalogName(),
					  skey.GetSchemaName(), skey.GetTableName());
				}
				else if (this.IsDifferentTable(skey.GetCatalogName(), skey.GetSchemaName(),
					skey.GetTableName()))
				{
					this.m_lastKey = SchemaMetadataCache.BuildCacheKey(skey.GetCatalogName(), skey.GetSchemaName(),
					  skey.GetTableName());
				}
				if (N.ContainsKey(this.m_lastKey))
				{
					N.hM(this.m_lastKey).Add(skey);
				}
				else
				{
					ItemList<EvdeFen.Sql.ColumnInfo> group =
					  new ItemList<EvdeFen.Sql.ColumnInfo>();
					group.Add(skey);
					N.Jy(this.m_lastKey, group);
				}
			}
			return N;
		}
	}
}
