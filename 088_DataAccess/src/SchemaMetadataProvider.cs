/*
 * Base for schema metadata providers. It holds the connection, its logger and the catalog and
 * schema capability flags, and leaves lookups (Get methods), cache writes (Set methods), loading
 * and resetting to subclasses. LoadCapabilities must run before ResolveCatalog and ResolveSchema
 * can supply defaults; before that, flags are false and a null name resolves to null. LoadKeys and
 * LoadRelations both pass through the abstract LoadObjects.
 */
namespace DataAccess {
	using System;
	using EvdeFen.Sql;

internal abstract class SchemaMetadataProvider : ICacheStore, IMetadataLoader {
		protected internal IConnectionHost connection;

		protected internal ILogger Logger;

		protected internal String schemaName;

		protected internal String catalogName;

		protected internal bool MultipleCatalogsSupported;

		protected internal bool MultipleSchemasSupported;

		protected internal bool CatalogOrSchemaOnly;

		protected internal String[] TableTypes;

		protected internal String[] ViewTypes;

		protected internal ItemList2<String> AllowedTypes;

		/// <summary>
		/// Every capability flag starts false and the catalog and schema names start null; they get
		/// real values only when LoadCapabilities runs.
		/// </summary>
		protected internal SchemaMetadataProvider(IConnectionHost con) {
			connection = con;
			Logger = con.GetLogger();

			catalogName = null;
			schemaName = null;

			MultipleCatalogsSupported = false;
			MultipleSchemasSupported = false;
			CatalogOrSchemaOnly = false;

			TableTypes = null;
			ViewTypes = null;

			AllowedTypes = new ItemList2<String>();
		}

		public virtual void LoadCapabilities() {
			MultipleCatalogsSupported = this.connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
			MultipleSchemasSupported = this.connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);


			CatalogOrSchemaOnly = this.connection.GetBoolOption(DbOptions.SupportsOnlyCatalogOrSchema, false);
			// With a single catalog, or a single schema, the connection's current one is kept so
			// that ResolveCatalog or ResolveSchema can fill it in for a null argument.
			if (!MultipleCatalogsSupported) {
				catalogName = connection.GetCatalogName();
			}
			if (!MultipleSchemasSupported) {
				schemaName = connection.GetSchemaName();
			}

			// A table-type extension created by the connection supplies the table and view type
			// names; without one the defaults are "TABLE" and "VIEW".
			ITableTypeExtension tableTypes = (ITableTypeExtension)connection.CreateInstance(typeof(ITableTypeExtension));
			if (tableTypes != null) {
				TableTypes = tableTypes.GetTableTypes();
				ViewTypes = tableTypes.GetViewTypes();
			} else {
				TableTypes = new String[] {"TABLE"};
				ViewTypes = new String[] {"VIEW"};
			}

			// Table types are appended to AllowedTypes first, then view types; the list is not
			// cleared beforehand.
			foreach (String s in TableTypes) {
				this.AllowedTypes.Add(s);
			}

			foreach (String s in ViewTypes) {
				this.AllowedTypes.Add(s);
			}
		}

		/// <summary>
		/// Both load methods delegate to the abstract LoadObjects, so what gets loaded for "ROOT"
		/// or "TABLE" depends on the subclass.
		/// </summary>
		public void LoadKeys() {
			LoadObjects(null, null, null, "ROOT", "*");
		}

		public void LoadRelations(SqlTable databaseObject) {
			LoadObjects(databaseObject.GetCatalog(), databaseObject.GetSchema(), databaseObject.GetName(), "TABLE", "*");
		}

		public abstract void Reset();

		public abstract void LoadObjects(String catalogName, String schemaName, String tableName, String resourceTypes, String queryFilter);
		
		public abstract CatalogInfo[] GetCatalogs();

		public abstract SchemaInfo[] GetSchemas(String resourceId);

		public abstract TableInfo[] GetTables(String catalog, String schema, String table, String[] tableTypes);

		public abstract SpInfo[] GetProcedures(String catalog, String schema, String procedure);

		public abstract ColumnInfo[] GetColumns(String catalog, String schema, String table);

		public abstract SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure);

		public abstract IndexInfo[] GetIndexes(String catalog, String schema, String table);

		public abstract PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table);

		public abstract ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int keyType);

		protected internal String ResolveCatalog(String catalog) {
			// When the source has several schemas but uses only one of catalog or schema, the
			// catalog is dropped. Otherwise a null catalog on a single-catalog source becomes the
			// connection's catalog. Example: with a single catalog "main", ResolveCatalog(null)
			// gives "main" and ResolveCatalog("x") gives "x".
			if (MultipleSchemasSupported && CatalogOrSchemaOnly) {
				return null;
			}
			if (catalog == null && !MultipleCatalogsSupported) {
				return catalogName;
			}
			return catalog;
		}
		
		protected internal String ResolveSchema(String schema) {
			// Mirror of ResolveCatalog. With several catalogs and catalog-or-schema-only, the
			// schema is dropped; a null schema on a single-schema source becomes the connection's
			// schema.
			if (MultipleCatalogsSupported && CatalogOrSchemaOnly) {
				return null;
			}
			if (schema == null && !MultipleSchemasSupported) {
				return schemaName;
			}
			return schema;
		}

		/// <summary>
		/// Each Set method takes the same key arguments as the matching Get method, plus the array
		/// for that key.
		/// </summary>
		public abstract void SetCatalogs(CatalogInfo[] catalogs);

		public abstract void SetSchemas(String catalog, SchemaInfo[] schemas);

		public abstract void SetTables(String catalog, String schema, String table, String[] tableTypes, TableInfo[] tables);

		public abstract void SetProcedures(String catalog, String schema, String procedure, SpInfo[] procedures);

		public abstract void SetColumns(String catalog, String schema, String table, ColumnInfo[] columns);

		public abstract void SetProcedureParameters(String catalog, String schema, String procedure, SpParameterInfo[] parameters);

		public abstract void SetIndexes(String catalog, String schema, String table, IndexInfo[] indexes);

		public abstract void SetPrimaryKeys(String catalog, String schema, String table, PrimaryKeyInfo[] primaryKeys);

		public abstract void SetForeignKeys(String catalog, String schema, String table, int keyType, ForeignKeyInfo[] foreignKeys);

		public abstract void LoadTable(TableInfo table);

		public abstract void LoadColumns(SqlTable table, ColumnInfo[] columns);

		public abstract object LookupEntry(String catalog, String schema, String table, String name);

		public abstract object LookupObject(String catalog, String schema, String table, String type);

		public abstract long GetCacheStamp();

		public abstract void LoadIndexes();
	}
}
