using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Front layer that keeps table and column lookups in memory under its own lock. Every other
	/// kind of lookup, and all writes, go straight to m_store.
	/// </summary>
	internal sealed class LayeredMetaCache : MetaCache
	{
		/// <summary>
		/// The underlying metadata cache. Used to relay data to the next cache level if the cache
		/// doesn't contain the appropriate information.
		/// </summary>
		private ISchemaCatalog m_store;

		/// <summary>
		/// The table cache object to store table metadata on a per-query basis.
		/// </summary>
		private TypedHashtable<string, EvdeFen.Sql.TableInfo[]> m_tables;

		/// <summary>
		/// Column lists keyed by the catalog, schema and table key. Unlike the table cache, no type
		/// suffix is added.
		/// </summary>
		private TypedHashtable<string, EvdeFen.Sql.ColumnInfo[]> m_columns;

		/// <summary>
		/// One lock guards both local tables. It is also handed out by GetCachedObject and
		/// GetCachedObjectId when the store cannot supply its own.
		/// </summary>
		private object m_lock = new object();

		public LayeredMetaCache(ISchemaCatalog MCache, IDataContext AContext) : base(AContext)
		{
			this.m_store = MCache;
			this.m_tables = new TypedHashtable<string, EvdeFen.Sql.TableInfo[]>();
			this.m_columns = new TypedHashtable<string, EvdeFen.Sql.ColumnInfo[]>();
		}

		/// <summary>
		/// Check the connection to determine which conditions to append to the metadata query: catalog
		/// or schema. Some data sources only support one of these, and the metadata extension exposes
		/// a metadata provider interface to expose these conditions on the metadata provider.
		/// </summary>
		public override void ShutdownCache()
		{
			if (this.m_store is MetaCache Cache)
			{
				Cache.ShutdownCache();
			}
		}

		/// <summary>
		/// Releases the cached metadata for the next metadata query
		/// </summary>
		public override void ReleaseCache()
		{
			// Only the column cache is emptied. Table entries survive a release and stay until
			// this object is dropped.
			lock (m_lock)
			{
				this.m_columns.Clear();
				// The store is forwarded the release only when it is also a MetaCache; a plain
				// ISchemaCatalog has no release step.
				if (this.m_store is MetaCache Cache)
				{
					Cache.ReleaseCache();
				}
			}
		}

		/// <summary>
		/// Clears the cached metadata that matches the given restrictions
		/// </summary>
		/// <param name="catalog">Restrict to a particular catalog</param>
		/// <param name="schema">Restrict to a particular schema</param>
		/// <param name="tableName">[Optional] Restrict to a particular table</param>
		/// <param name="objectType">The kind of metadata object</param>
		/// <param name="pattern">The object name pattern</param>
		public override void ClearCache(string catalog, string schema, string tableName, string objectType, string pattern)
		{
			if (this.m_store is MetaCache Cache)
			{
				Cache.ClearCache(catalog, schema, tableName, objectType, pattern);
			}
		}

		/// <summary>
		/// Commits the underlying metadata cache
		/// </summary>
		public override void Commit()
		{
			if (this.m_store is MetaCache Cache)
			{
				Cache.Commit();
			}
		}

		/// <summary>
		/// Returns all of the catalogs (databases) in the data source.
		/// </summary>
		/// <returns>List of CatalogInfo objects. Null if there are no catalogs</returns>
		public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			return this.m_store.GetCatalogs();
		}

		/// <summary>
		/// Returns the schemas in the data source
		/// </summary>
		/// <param name="catalog">Return only tables within the specified catalog. If the catalog is
		/// NULL, the return set is filtered to only include schemas without a catalog</param>
		/// <returns>List of SchemaInfo objects. Null if there are no schemas</returns>
		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			return this.m_store.GetSchemas(catalog);
		}

		/// <summary>
		/// Returns the tables on the data source with the specified schema.
		/// </summary>
		/// <param name="catalog">Restrict the search criteria to a specific catalog. Wildcard
		/// characters (%) can be used to match any string of characters, and the underscore character
		/// (_) can be used to match any single character.</param>
		/// <param name="schema">Restrict the search criteria to a specific schema. Wildcard
		/// characters (%) can be used to match any string of characters, and the underscore character
		/// (_) can be used to match any single character.</param>
		/// <param name="tableName">Restrict the returned tables to a specific name. Wildcard
		/// characters (%) can be used to match any string of characters, and the underscore character
		/// (_) can be used to match any single character.</param>
		/// <param name="tableTypes">The types of tables to be returned</param>
		/// <returns>List of TableInfo objects. Null if there are no tables</returns>
		public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string tableName, string[] tableTypes)
		{
			// The lookup and the fill happen under one lock, so two threads missing on the same
			// key make a single store call. Every table lookup, even on different keys, waits on
			// this lock.
			EvdeFen.Sql.TableInfo[] Res = null;
			lock (m_lock)
			{
				Res = this.FindTables(catalog, schema, tableName, tableTypes);
				// A null result is never stored (see StoreTables), so a query whose answer is null
				// goes to the store every time. An empty array is stored and served from then on.
				if (Res == null)
				{
					Res = this.m_store.GetTables(catalog, schema, tableName, tableTypes);
					this.StoreTables(catalog, schema, tableName, tableTypes, Res);
				}
			}
			return Res;
		}

		/// <summary>
		/// Returns the stored procedures available on the data source with the specified catalog,
		/// schema and procedure name. Wildcard characters (%) can be used to match any string of
		/// characters, and the underscore character (_) can be used to match any single character.
		/// </summary>
		/// <param name="catalog">Restrict the possible result set to a set of procedures in a
		/// particular catalog, or NULL for all catalogs</param>
		/// <param name="schema">Restrict the possible result set to procedures in a particular
		/// schema, or NULL to clear schema restrictions</param>
		/// <param name="procName">Restrict the possible result set to procedures with a particular
		/// name, or NULL to clear name restrictions</param>
		/// <returns>List of SpInfo objects. Null when there are no procedures</returns>
		public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procName)
		{
			return this.m_store.GetProcedures(catalog, schema, procName);
		}

		/// <summary>
		/// Returns the columns available on the data source with the specified catalog,
		/// schema and table name. Wildcard characters (%) can be used to match any string of
		/// characters, and the underscore character (_) can be used to match any single character.
		/// </summary>
		/// <param name="catalog">Restrict the possible result set to a set of tables in a
		/// particular catalog, or NULL for all catalogs</param>
		/// <param name="schema">Restrict the possible result set to tables in a particular
		/// schema, or NULL to clear schema restrictions</param>
		/// <param name="tableName">Restrict the possible result set to tables with a particular
		/// name, or NULL to clear name restrictions</param>
		/// <returns>List of ColumnInfo objects. Null when there are no columns</returns>
		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
		{
			EvdeFen.Sql.ColumnInfo[] Res = null;
			lock (m_lock)
			{
				Res = this.FindColumns(catalog, schema, tableName);
				// An empty cached array also counts as a miss, so tables with no columns are
				// fetched from the store on every call. This differs from GetTables.
				if (Res == null || Res.Length == 0)
				{
					Res = this.m_store.GetColumns(catalog, schema, tableName);
					this.StoreColumns(catalog, schema, tableName, Res);
				}
			}
			return Res;
		}

		/// <summary>
		/// Returns the stored procedure parameters available on the data source with the specified catalog,
		/// schema and procedure name. Wildcards characters (%) can be used to match any string of
		/// characters, and the underscore character (_) can be used to match any single character.
		/// </summary>
		/// <param name="catalog">[Required] Restrict the possible result set to procedures in a
		/// particular catalog, or NULL for all catalogs</param>
		/// <param name="schema">[Required] Restrict the possible result set to procedures in a
		/// particular schema, or NULL to clear schema restrictions</param>
		/// <param name="procName">[Required] Restrict the possible result set to procedure with a
		/// particular name, or NULL to clear name restrictions</param>
		/// <returns>List of SpParameterInfo objects. Null if there are no procedure parameters</returns>
		public override EvdeFen.Sql.SpParameterInfo[] GetProcParams(string catalog, string schema, string procName)
		{
			return this.m_store.GetProcParams(catalog, schema, procName);
		}

		/// <summary>
		/// Returns the indexes available on the data source with the specified catalog,
		/// schema and table name. Wildcard characters (%) can be used to match any string of
		/// characters, and the underscore character (_) can be used to match any single character.
		/// </summary>
		/// <param name="catalog">Restrict the possible result set to a set of tables with indexes
		/// on them in a particular catalog, or NULL for all catalogs</param>
		/// <param name="schema">Restrict the possible result set to tables in a particular
		/// schema, or NULL to clear schema restrictions</param>
		/// <param name="tableName">Restrict the possible result set to tables with a particular
		/// name, or NULL to clear name restrictions</param>
		/// <returns>List of IndexInfo objects. Null when there are no indexes</returns>
		public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
		{
			return this.m_store.GetIndexes(catalog, schema, tableName);
		}

		/// <summary>
		/// Returns the primary keys available on the data source with the specified catalog,
		/// schema and table. Wildcard characters (%) can be used to match any string of characters,
		/// and the underscore character (_) can be used to match any single character.
		/// </summary>
		/// <param name="catalog">Restrict the possible result set to a set of tables with primary key
		/// columns in a particular catalog, or NULL for all catalogs</param>
		/// <param name="schema">Restrict the possible result set to tables in a particular
		/// schema, or NULL to clear schema restrictions</param>
		/// <param name="tableName">Restrict the possible result set to tables with a particular
		/// name, or NULL to clear name restrictions</param>
		/// <returns>List of PrimaryKeyInfo objects. Null when there are no primary keys</returns>
		public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName)
		{
			return this.m_store.GetPrimaryKeys(catalog, schema, tableName);
		}

		/// <summary>
		/// Returns the foreign keys available on the data source based on the criteria provided.
		/// Wildcard characters (%) can be used to match any string of characters, and the underscore
		/// character (_) can be used to match any single character.
		/// </summary>
		/// <param name="catalog">Restrict the returned foreign keys to tables in this parent
		/// catalog, or NULL</param>
		/// <param name="schema">Restrict the returned foreign keys to tables in this parent
		/// schema, or NULL to clear schema restrictions</param>
		/// <param name="tableName">Restrict the returned foreign keys to tables with this
		/// parent name, or NULL to clear name restrictions</param>
		/// <param name="scope">Filter the result set to only include foreign keys with particular
		/// scope</param>
		/// <returns>List of ForeignKeyInfo objects. Null when there are no foreign keys</returns>
		public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int scope)
		{
			return this.m_store.GetForeignKeys(catalog, schema, tableName, scope);
		}

		/// <summary>
		/// Cache the list of catalogs returned by this connection
		/// </summary>
		/// <param name="catalogs">The list of catalogs</param>
		public override void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs)
		{
			this.m_store.SetCatalogs(catalogs);
		}

		/// <summary>
		/// Cache the list of schemas returned by this connection for a particular query
		/// </summary>
		/// <param name="catalog">The catalog the schema list was queried from</param>
		/// <param name="schemas">The list of schemas</param>
		public override void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas)
		{
			this.m_store.SetSchemas(catalog, schemas);
		}

		/// <summary>
		/// Cache the list of tables returned by this connection for a particular table query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the table list was queried from</param>
		/// <param name="schemaName">[Optional] The schema the table list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="tableTypes">[Optional] The list of valid table types for a query</param>
		/// <param name="data">The list of table information objects that should be cached for this query</param>
		public override void SetTables(string catalog, string schemaName, string tableName, string[] tableTypes, EvdeFen.Sql.TableInfo[] data)
		{
			this.m_store.SetTables(catalog, schemaName, tableName, tableTypes, data);
		}

		/// <summary>
		/// Cache the list procedures returned by this connection
		/// </summary>
		/// <param name="catalogName">The catalog the procedure list was queried from</param>
		/// <param name="schemaName">The schema the procedure list was queried from</param>
		/// <param name="procedureName">The procedure name queried from the data source</param>
		/// <param name="procedures">The list of procedures queried from the data source</param>
		public override void SetProcedures(string catalogName, string schemaName, string procedureName, EvdeFen.Sql.SpInfo[] procedures)
		{
			this.m_store.SetProcedures(catalogName, schemaName, procedureName, procedures);
		}

		/// <summary>
		/// Cache the list columns returned by this connection a particular column query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the column list was queried from</param>
		/// <param name="schema">[Optional] The schema the column list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="columns">The list of column information objects that should be cached for this query</param>
		public override void SetColumns(string catalog, string schema, string tableName, EvdeFen.Sql.ColumnInfo[] columns)
		{
			this.m_store.SetColumns(catalog, schema, tableName, columns);
		}

		/// <summary>
		/// Cache the list procedure parameters returned by this connection
		/// </summary>
		/// <param name="catalog">The catalog the procedure list was queried from</param>
		/// <param name="schema">The schema the procedure list was queried from</param>
		/// <param name="procName">The procedure name queried from the data source</param>
		/// <param name="parameters">The list of procedure parameters queried from the data source</param>
		public override void SetProcParams(string catalog, string schema, string procName, EvdeFen.Sql.SpParameterInfo[] parameters)
		{
			this.m_store.SetProcParams(catalog, schema, procName, parameters);
		}

		/// <summary>
		/// Cache the list indexes returned by this connection a particular index query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the index list was queried from</param>
		/// <param name="schema">[Optional] The schema the index list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="indexes">The list of index information objects that should be cached for this query</param>
		public override void SetIndexes(string catalog, string schema, string tableName, EvdeFen.Sql.IndexInfo[] indexes)
		{
			this.m_store.SetIndexes(catalog, schema, tableName, indexes);
		}

		/// <summary>
		/// Cache the list primary keys returned by this connection a particular primary key query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the column list was queried from</param>
		/// <param name="schema">[Optional] The schema the column list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="primaryKeys">The list of primary key information objects that should be cached for this query</param>
		public override void SetPrimaryKeys(string catalog, string schema, string tableName, EvdeFen.Sql.PrimaryKeyInfo[] primaryKeys)
		{
			this.m_store.SetPrimaryKeys(catalog, schema, tableName, primaryKeys);
		}

		/// <summary>
		/// Cache the list foreign keys returned by this connection a particular foreign key query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the foreign key list was queried from</param>
		/// <param name="schema">[Optional] The schema the foreign key list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="scope">[Optional] The scope filter used on a foreign key query</param>
		/// <param name="foreignKeys">The list of foreign key information objects that should be cached for this query</param>
		public override void SetForeignKeys(string catalog, string schema, string tableName, int scope, EvdeFen.Sql.ForeignKeyInfo[] foreignKeys)
		{
			this.m_store.SetForeignKeys(catalog, schema, tableName, scope, foreignKeys);
		}

		/// <summary>
		/// Cache the metadata for a particular table
		/// </summary>
		/// <param name="table">The table info object containing table metadata</param>
		public override void AcceptTable(EvdeFen.Sql.TableInfo table)
		{
			// The key must match what FindTables builds, or accepted tables will never be found. A
			// single type is appended bare here, while FindTables joins types with "\0"; a
			// one-element type list joins to the type alone, so the two keys agree.
			string key = SchemaMetadataCache.BuildCacheKey(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());

			// When the table type is empty, the key carries no suffix. That entry then matches
			// only type-less queries.
			if (!StringUtil2.ge(table.GetTableType())) { key += table.GetTableType(); }
			// Stored as a one-element array. A later FindTables on this exact name therefore
			// returns only this table, not the full result of an earlier pattern query on the same
			// key.
			lock (m_lock)
			{
				this.m_tables.Put(key, new EvdeFen.Sql.TableInfo[] { table });
			}
			if (this.m_store is MetaCache Cache)
			{
				Cache.AcceptTable(table);
			}
		}

		/// <summary>
		/// Cache the columns of a particular table
		/// </summary>
		/// <param name="table">The table the columns correspond to</param>
		/// <param name="columns">The columns of the table</param>
		public override void AcceptColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			// The columns are cached locally and then passed on to the store, so both layers hold
			// the same array.
			string key = SchemaMetadataCache.BuildCacheKey(table.GetCatalog(), table.GetSchema(), table.GetName());

			lock (m_lock)
			{
				this.m_columns.Put(key, columns);
			}
			if (this.m_store is MetaCache Cache)
			{
				Cache.AcceptColumns(table, columns);
			}
		}

		/// <summary>
		/// Object to make the schema cache thread safe
		/// </summary>
		/// <returns>The cache lock</returns>
		public override object GetCachedObject(string query, string catalog, string schema, string table)
		{
			if (this.m_store is MetaCache Cache)
			{
				return Cache.GetCachedObject(query, catalog, schema, table);
			}
			return m_lock;
		}

		/// <summary>
		/// Object to make the parameter cache thread safe
		/// </summary>
		/// <returns>The parameter cache lock</returns>
		public override object GetCachedObjectId(string query, string catalog, string schema, string table)
		{
			// Only a DbMetadataStorage store supplies its own id. Any other store, including a
			// MetaCache that is not one, falls back to this layer's lock.
			if (this.m_store is DbMetadataStorage Cache)
			{
				return Cache.GetCachedObjectId(query, catalog, schema, table);
			}
			return m_lock;
		}

		/// <summary>
		/// Get the last query cache refresh on this object
		/// </summary>
		/// <returns>The last time the metadata cache was refreshed</returns>
		public override long GetCacheTimeout()
		{
			if (this.m_store is MetaCache CacheImpl)
			{
				return CacheImpl.GetCacheTimeout();
			}
			// Zero means the store is not a MetaCache and so cannot report a value.
			return 0;
		}

		/// <summary>
		/// Cache the list of tables returned by this connection for a particular table query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the table list was queried from</param>
		/// <param name="schemaName">[Optional] The schema the table list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="tableTypes">[Optional] The list of valid table types for a query</param>
		/// <param name="tables">The list of table information objects that should be cached for this query</param>
		private void StoreTables(string catalog, string schemaName, string tableName, string[] tableTypes, EvdeFen.Sql.TableInfo[] tables)
		{
			lock (m_lock)
			{
				if (tables != null)
				{
					// Key layout: the catalog, schema and table key, then the table types joined
					// by "\0" when any are given. A null type list and an empty one produce the
					// same key.
					string key = SchemaMetadataCache.BuildCacheKey(catalog, schemaName, tableName);
					if (tableTypes != null && tableTypes.Length != 0)
					{
						key += StringUtil2.Su("\0", tableTypes);
					}
					this.m_tables.Put(key, tables);
				}
			}
		}

		/// <summary>
		/// Cache the list columns returned by this connection a particular column query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the column list was queried from</param>
		/// <param name="schema">[Optional] The schema the column list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="columns">The list of column information objects that should be cached for this query</param>
		private void StoreColumns(string catalog, string schema, string tableName, EvdeFen.Sql.ColumnInfo[] columns)
		{
			lock (m_lock)
			{
				if (columns != null)
				{
					string key = SchemaMetadataCache.BuildCacheKey(catalog, schema, tableName);
					this.m_columns.Put(key, columns);
				}
			}
		}

		/// <summary>
		/// Get the valid table info objects for a particular query with the specified parameters.
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the table list was queried from</param>
		/// <param name="schemaName">[Optional] The schema the table list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="tableTypes">[Optional] The list of valid table types for a query</param>
		/// <returns>The list of cached tables for a particular query</returns>
		private EvdeFen.Sql.TableInfo[] FindTables(string catalog, string schemaName, string tableName, string[] tableTypes)
		{
			// Built exactly like the key in StoreTables. The two must stay in step or stored
			// results will never be hit.
			string key = SchemaMetadataCache.BuildCacheKey(catalog, schemaName, tableName);
			if (tableTypes != null && tableTypes.Length != 0)
			{
				key += StringUtil2.Su("\0", tableTypes);
			}
			// ContainsKey and Get are separate calls. This stays consistent only because every
			// caller holds m_lock.
			if (this.m_tables.ContainsKey(key))
			{
				var queryResults = this.m_tables.Get(key);
				return queryResults;
			}
			return null;
		}

		/// <summary>
		/// Get the valid column info objects for a particular query with the specified parameters.
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the column list was queried from</param>
		/// <param name="schema">[Optional] The schema the column list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <returns>The list of cached columns for a particular query</returns>
		private EvdeFen.Sql.ColumnInfo[] FindColumns(string catalog, string schema, string tableName)
		{
			string key = SchemaMetadataCache.BuildCacheKey(catalog, schema, tableName);
			if (this.m_columns.ContainsKey(key))
			{
				var queryResults = this.m_columns.Get(key);
				return queryResults;
			}
			return null;
		}
	}
}
