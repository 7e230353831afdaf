using System;
using System.Collections.Generic;

namespace SqlFunctions
{
#pragma warning disable 1591
	/// <summary>
	/// Base for the schema caches. Holds the connection's catalog and schema capabilities and the
	/// table and view type names, and declares the lookup and store operations that each layer
	/// answers or passes on.
	/// </summary>
	internal abstract partial class MetaCache : ISchemaCatalog, ISchemaSink
#pragma warning restore 1591
	{
		/// <summary>
		/// Connection context for reading options, names and the logger. It is set once in the
		/// constructor and never replaced.
		/// </summary>
		protected internal IDataContext m_context;

		/// <summary>
		/// Object for logging
		/// </summary>
		protected internal EvdeFen.Sql.ILogger m_logger;

		/// <summary>
		/// Catalog used when the caller passes none and the connection does not support multiple
		/// catalogs. It stays null until ShutdownCache has run.
		/// </summary>
		protected internal string m_defaultCatalog;

		/// <summary>
		/// Schema used when the caller passes none and the connection does not support multiple
		/// schemas. It stays null until ShutdownCache has run.
		/// </summary>
		protected internal string m_defaultSchema;

		/// <summary>
		/// Whether multiple catalogs are supported by this connection
		/// </summary>
		protected internal bool m_supportsMultipleCatalogs;

		/// <summary>
		/// Whether multiple schemas are supported by this connection
		/// </summary>
		protected internal bool m_supportsMultipleSchemas;

		/// <summary>
		/// Whether only a catalog or schema is supported by this connection
		/// </summary>
		protected internal bool m_supportsOnlyCatalogOrSchema;

		/// <summary>
		/// Type names that count as tables. They come from the table type extension when one
		/// exists, otherwise they are just "TABLE".
		/// </summary>
		protected internal string[] m_tableTypes;

		/// <summary>
		/// Type names that count as views. They come from the table type extension when one exists,
		/// otherwise they are just "VIEW".
		/// </summary>
		protected internal string[] m_viewTypes;

		/// <summary>
		/// A list of all of the possible table types defined by this connection
		/// </summary>
		protected internal ItemList<string> m_allTableTypes;

		/// <summary>
		/// Releases the cached metadata for the next metadata query
		/// </summary>
		public abstract void ReleaseCache();

		/// <summary>
		/// Clears the cached metadata that matches the given restrictions
		/// </summary>
		/// <param name="catalog">Restrict to a particular catalog</param>
		/// <param name="schema">Restrict to a particular schema</param>
		/// <param name="tableName">[Optional] Restrict to a particular table</param>
		/// <param name="objectType">The kind of metadata object</param>
		/// <param name="pattern">The object name pattern</param>
		public abstract void ClearCache(string catalog, string schema, string tableName, string objectType, string pattern);

		/// <summary>
		/// Returns all of the catalogs (databases) in the data source.
		/// </summary>
		/// <returns>List of CatalogInfo objects. Null if there are no catalogs</returns>
		public abstract EvdeFen.Sql.CatalogInfo[] GetCatalogs();

		/// <summary>
		/// Returns the schemas in the data source
		/// </summary>
		/// <param name="catalog">Return only tables within the specified catalog. If the catalog is
		/// NULL, the return set is filtered to only include schemas without a catalog</param>
		/// <returns>List of SchemaInfo objects. Null if there are no schemas</returns>
		public abstract EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog);

		/// <summary>
		/// Returns the tables in the data source
		/// </summary>
		/// <param name="catalog">Return only tables within the specified catalog. If the catalog is
		/// NULL, the return set is filtered to only include tables without a catalog</param>
		/// <param name="schema">Return only tables within the specified schema. If the schema is
		/// NULL, the return set is filtered to only include tables without a schema</param>
		/// <param name="tableName">Can be combined with other conditions to return tables that meet
		/// specific conditions</param>
		/// <param name="tableTypes">The types of tables to be returned</param>
		/// <returns>List of TableInfo objects. Null if there are no tables</returns>
		public abstract EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string tableName, string[] tableTypes);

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
		public abstract EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procName);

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
		public abstract EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName);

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
		public abstract EvdeFen.Sql.SpParameterInfo[] GetProcParams(string catalog, string schema, string procName);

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
		public abstract EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string tableName);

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
		public abstract EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName);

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
		public abstract EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int scope);

		/// <summary>
		/// Cache the list of catalogs returned by this connection
		/// </summary>
		/// <param name="catalogs">The list of catalogs</param>
		public abstract void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs);

		/// <summary>
		/// Cache the list of schemas returned by this connection for a particular query
		/// </summary>
		/// <param name="catalog">The catalog the schema list was queried from</param>
		/// <param name="schemas">The list of schemas</param>
		public abstract void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas);

		/// <summary>
		/// Cache the list of tables returned by this connection for a particular table query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the table list was queried from</param>
		/// <param name="schemaName">[Optional] The schema the table list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="tableTypes">[Optional] The list of valid table types for a query</param>
		/// <param name="tables">The list of table information objects that should be cached for this query</param>
		public abstract void SetTables(string catalog, string schemaName, string tableName, string[] tableTypes, EvdeFen.Sql.TableInfo[] tables);

		/// <summary>
		/// Cache the list procedures returned by this connection
		/// </summary>
		/// <param name="catalogName">The catalog the procedure list was queried from</param>
		/// <param name="schemaName">The schema the procedure list was queried from</param>
		/// <param name="procedureName">The procedure name queried from the data source</param>
		/// <param name="procedures">The list of procedures queried from the data source</param>
		public abstract void SetProcedures(string catalogName, string schemaName, string procedureName, EvdeFen.Sql.SpInfo[] procedures);

		/// <summary>
		/// Cache the list columns returned by this connection a particular column query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the column list was queried from</param>
		/// <param name="schema">[Optional] The schema the column list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="columns">The list of column information objects that should be cached for this query</param>
		public abstract void SetColumns(string catalog, string schema, string tableName, EvdeFen.Sql.ColumnInfo[] columns);

		/// <summary>
		/// Cache the list procedure parameters returned by this connection
		/// </summary>
		/// <param name="catalog">The catalog the procedure list was queried from</param>
		/// <param name="schema">The schema the procedure list was queried from</param>
		/// <param name="procName">The procedure name queried from the data source</param>
		/// <param name="parameters">The list of procedure parameters queried from the data source</param>
		public abstract void SetProcParams(string catalog, string schema, string procName, EvdeFen.Sql.SpParameterInfo[] parameters);

		/// <summary>
		/// Cache the list indexes returned by this connection a particular index query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the index list was queried from</param>
		/// <param name="schema">[Optional] The schema the index list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="indexes">The list of index information objects that should be cached for this query</param>
		public abstract void SetIndexes(string catalog, string schema, string tableName, EvdeFen.Sql.IndexInfo[] indexes);

		/// <summary>
		/// Cache the list primary keys returned by this connection a particular primary key query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the column list was queried from</param>
		/// <param name="schema">[Optional] The schema the column list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="primaryKeys">The list of primary key information objects that should be cached for this query</param>
		public abstract void SetPrimaryKeys(string catalog, string schema, string tableName, EvdeFen.Sql.PrimaryKeyInfo[] primaryKeys);

		/// <summary>
		/// Cache the list foreign keys returned by this connection a particular foreign key query
		/// </summary>
		/// <param name="catalog">[Optional] The catalog the foreign key list was queried from</param>
		/// <param name="schema">[Optional] The schema the foreign key list was queried from</param>
		/// <param name="tableName">[Optional] The name of the table or table pattern queried from the data source</param>
		/// <param name="scope">[Optional] The scope filter used on a foreign key query</param>
		/// <param name="foreignKeys">The list of foreign key information objects that should be cached for this query</param>
		public abstract void SetForeignKeys(string catalog, string schema, string tableName, int scope, EvdeFen.Sql.ForeignKeyInfo[] foreignKeys);

		/// <summary>
		/// Cache the metadata for a particular table
		/// </summary>
		/// <param name="table">The table info object containing table metadata</param>
		public abstract void AcceptTable(EvdeFen.Sql.TableInfo table);

		/// <summary>
		/// Cache the columns of a particular table
		/// </summary>
		/// <param name="table">The table the columns correspond to</param>
		/// <param name="columns">The columns of the table</param>
		public abstract void AcceptColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns);

		/// <summary>
		/// Commits the cached metadata
		/// </summary>
		public abstract void Commit();

		/// <summary>
		/// Object to make the schema cache thread safe
		/// </summary>
		/// <returns>The cache lock</returns>
		public abstract object GetCachedObject(string query, string catalog, string schema, string table);

		/// <summary>
		/// Object to make the parameter cache thread safe
		/// </summary>
		/// <returns>The parameter cache lock</returns>
		public abstract object GetCachedObjectId(string query, string catalog, string schema, string table);

		/// <summary>
		/// Get the last query cache refresh on this object
		/// </summary>
		/// <returns>The last time the metadata cache was refreshed</returns>
		public abstract long GetCacheTimeout();

		/// <summary>
		/// Starts with every capability flag off and no defaults or type names. Only the logger and
		/// the empty type list are filled here, so the query helpers give back their input
		/// unchanged until ShutdownCache reads the connection options.
		/// </summary>
		protected internal MetaCache(IDataContext a)
		{
			this.m_context = a;
			this.m_logger = a.GetLogger();
			this.m_defaultCatalog = null;
			this.m_defaultSchema = null;
			this.m_supportsMultipleCatalogs = false;
			this.m_supportsMultipleSchemas = false;
			this.m_supportsOnlyCatalogOrSchema = false;
			this.m_tableTypes = null;
			this.m_viewTypes = null;
			this.m_allTableTypes = new ItemList<string>();
		}

		/// <summary>
		/// Check the connection to determine which conditions to append to the metadata query: catalog
		/// or schema. Some data sources only support one of these, and the metadata extension exposes
		/// a metadata provider interface to expose these conditions on the metadata provider.
		/// </summary>
		public virtual void ShutdownCache()
		{
			// All three flags default to false when the option is absent. That means a connection
			// that reports nothing is treated as single catalog and single schema, so it picks up
			// defaults below.
			this.m_supportsMultipleCatalogs = this.m_context.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
			this.m_supportsMultipleSchemas = this.m_context.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
			this.m_supportsOnlyCatalogOrSchema = this.m_context.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsOnlyCatalogOrSchema, false);
			// A default catalog is looked up only when there is at most one catalog. With multiple
			// catalogs m_defaultCatalog keeps its previous value, which is null after
			// construction.
			if (!this.m_supportsMultipleCatalogs)
			{
				this.m_defaultCatalog = this.m_context.GetCatalogName();
			}
			if (!this.m_supportsMultipleSchemas)
			{
				this.m_defaultSchema = this.m_context.GetSchemaName();
			}
			// The extension is optional. When CreateInstance gives null, the plain "TABLE" and
			// "VIEW" names are used so the type lists are never null below.
			var ExtensionTableTypes = (EvdeFen.Sql.ITableTypeExtension)this.m_context.CreateInstance(typeof(EvdeFen.Sql.ITableTypeExtension));
			if (ExtensionTableTypes != null)
			{
				this.m_tableTypes = ExtensionTableTypes.GetTableTypes();
				this.m_viewTypes = ExtensionTableTypes.GetViewTypes();
			}
			else
			{
				this.m_tableTypes = new string[] { "TABLE" };
				this.m_viewTypes = new string[] { "VIEW" };
			}
			// m_allTableTypes is appended to, not replaced. Calling this method a second time adds
			// every type again, so the list can hold duplicates.
			foreach (string Type in this.m_tableTypes)
			{
				this.m_allTableTypes.Add(Type);
			}
			foreach (string Type in this.m_viewTypes)
			{
				this.m_allTableTypes.Add(Type);
			}
		}

		/// <summary>
		/// Clears all cached metadata information
		/// </summary>
		public void Rollback()
		{
			// Uses the "ROOT" object type with a "*" pattern and no catalog, schema or table
			// restriction. How far this clears is up to the ClearCache override.
			this.ClearCache(null, null, null, "ROOT", "*");
		}

		/// <summary>
		/// Clears the cached metadata for a specific table
		/// </summary>
		/// <param name="table">The table to clear the cached metadata for</param>
		public void AcceptTarget(EvdeFen.Sql.SqlTable table)
		{
			// Clears only the entries under this table's catalog, schema and name, using the
			// "TABLE" object type and a "*" pattern.
			this.ClearCache(table.GetCatalog(), table.GetSchema(), table.GetName(), "TABLE", "*");
		}

		/// <summary>
		/// Get the catalog to specify within a metadata query.
		/// </summary>
		/// <param name="catalog">The input catalog value</param>
		/// <returns>The modified catalog value</returns>
		protected internal string GetQueryCatalog(string catalog)
		{
			// When the source takes either a catalog or a schema but not both, and schemas are the
			// multi-valued part, the catalog condition is dropped even if the caller gave one.
			if (this.m_supportsMultipleSchemas && this.m_supportsOnlyCatalogOrSchema)
			{
				// Catalogs are not supported by both the driver and the data source. Don't query for
				// tables in a specific catalog.
				return null;
			}
			// Only a missing catalog is swapped for the default. An explicit catalog is passed
			// through even on a single-catalog connection.
			if (catalog == null && !this.m_supportsMultipleCatalogs)
			{
				return this.m_defaultCatalog; // The data source doesn't support catalogs; query in the default
				// catalog.
			}
			return catalog;
		}

		/// <summary>
		/// Get the schema to specify within a metadata query.
		/// </summary>
		/// <param name="schema">The schema within the input catalog</param>
		/// <returns>The modified schema value</returns>
		protected internal string GetQuerySchema(string schema)
		{
			// Mirror of GetQueryCatalog. When catalogs are the multi-valued part on a
			// catalog-or-schema source, the schema condition is dropped.
			if (this.m_supportsMultipleCatalogs && this.m_supportsOnlyCatalogOrSchema)
			{
				// Schemas are not supported by both the driver and the data source. Don't query for
				// tables in a specific schema.
				return null;
			}
			// Only a missing schema is swapped for the default. An explicit schema is passed
			// through unchanged.
			if (schema == null && !this.m_supportsMultipleSchemas)
			{
				return this.m_defaultSchema; // The data source doesn't support schemas; query in the default
				// schema.
			}
			return schema;
		}
	}
}
