/*
 * Wraps another data access and layers locally defined views over it: registered
 * ViewMetadataSource objects supply view names, columns and queries, all placed in one view schema
 * under a default catalog read from connection properties. Metadata calls merge the view catalog,
 * schema, tables and columns with what the next data access reports. SELECTs that touch a view are
 * rewritten by LocalViewRewriter into nested queries and run through QueryExecutor3. Local CREATE,
 * ALTER and DROP VIEW statements are sent to every registered source, and every other path ends in
 * the base class. Sources must be added through RegisterView so they receive the shared schema
 * name.
 */
namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Data access that adds user defined local views on top of the next data access.
    /// </summary>
    /// <remarks>
    /// Views can be listed, described, selected, created, altered and dropped.
    /// </remarks>
    class UserViewDataAccess : ProxyIDataAccess {
        private IConnectionHost host;
        /// <summary>
        /// Sources are consulted in registration order; lookups of a single view stop at the first
        /// source that lists it.
        /// </summary>
        private ItemList2<ViewMetadataSource> viewSources;
        /// <summary>
        /// Filled lazily by GetViewSchemaName and kept once non-empty.
        /// </summary>
        private string viewSchemaName;
        /// <summary>
        /// When set, GetColumns converts the schema and table name with StringUtil.sa before
        /// matching them against the view schema.
        /// </summary>
        private bool metaQueryFilter;

        /// <summary>
        /// Contructor.
        /// </summary>
        public UserViewDataAccess(IConnectionHost dc, IDataAccess underlyingDataAccess) : base(dc, underlyingDataAccess) {
            host = dc;
            viewSources = new ItemList2<ViewMetadataSource>();
            // Read once here, so this instance keeps the value it saw at construction.
            metaQueryFilter = dc.GetBoolOption(DbOptions.SupportMetaQueryFilter, false);
        }

        /// <summary>
        /// Add a user defined table provider.
        /// </summary>
        /// <param name="impl">Schema implementation.</param>
        public void RegisterView(ViewMetadataSource impl) {
            // The schema name is pushed into the source before it is listed, because
            // ViewMetadataSourceBase's GetViewColumns and RewriteTable compare against it; the
            // first registration also triggers reading the UserViewsSchemaName property.
            impl.SetSchemaName(GetViewSchemaName());
            viewSources.Add(impl);
        }

        /// <summary>
        /// Get Catalog information.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            CatalogList map = null;
            // Get catalog info from next API, and append user-defined catalog info.
            if (_next != null) {
                map = new CatalogList(_next.GetCatalogs());
            }
            // Without a next data access the list starts empty, so the result holds only the view
            // catalog, if any.
            if (map == null) {
                map = new CatalogList();
            }
            foreach (CatalogInfo ci in this.GetViewCatalogs()) {
                // A view catalog is passed to map.f only when ContainsKey returns -1 for its name,
                // so a name the next data access already reported is not repeated.
                if (map.ContainsKey(ci.GetCatalogName()) == -1)
                    map.f(ci);
            }
            return map.GetCatalogs();
        }

        /// <summary>
        /// Get Schema information.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        public override SchemaInfo[] GetSchemas(string catalog) {
            SchemaInfoCollection map = null;
            // Get schema info from next API, and append user-defined schema info.
            if (_next != null) {
                map = new SchemaInfoCollection(_next.GetSchemas(catalog));
            }
            // The view schema is merged only for a null catalog or one StringUtil.Iq matches with
            // the default catalog; any other catalog gets the next data access's schemas alone.
            if (map != null) {
                string defaultCatalog = GetDefaultCatalogName();
                if (catalog == null || StringUtil.Iq(catalog, defaultCatalog)) {
                    foreach (SchemaInfo si in this.GetViewSchemas()) {
                        if (map.FindSchemaIndex(si.GetCatalogName(), si.GetSchemaName()) == -1)
                            map.Append(si);
                    }
                }
                // GetCount returns the collected SchemaInfo array.
                return map.GetCount();
            }
            // Without a next data access the catalog check above is skipped, so the view schema,
            // or nothing when no source is available, is returned for any catalog.
            return this.GetViewSchemas();
        }

        /// <summary>
        /// Get Column information.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="columnName">Column name.</param>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName) {
            string defaultCatalog = GetDefaultCatalogName(), defaultSchema = GetViewSchemaName();
            ItemList2<ColumnInfo> colInfo;
            // In case of using metadata filter, the query is converted to upper case. So we need to convert back.
            if (metaQueryFilter) {
                // The converted schema and table name are used only when the converted schema
                // matches the view schema; other requests keep the caller's spelling for the next
                // data access.
                string testSchema = StringUtil.sa(schema);
                if (catalog == null || StringUtil.Iq(catalog, defaultCatalog)) {
                    if (StringUtil.Iq(testSchema, defaultSchema)) {
                        schema = testSchema;
                        tableName = StringUtil.sa(tableName);
                    }
                }
            }
            colInfo = new ItemList2<ColumnInfo>();
            // Views are searched only for a null or default catalog and a null or view schema;
            // other requests go straight to the next data access below.
            if (catalog == null || StringUtil.Iq(catalog, defaultCatalog)) {
                if (schema == null || StringUtil.Iq(schema, defaultSchema)) {
                    string viewName = tableName;
                    // A null or empty table name collects the columns of every view of every
                    // source, passing defaultSchema, which equals the name RegisterView gave each
                    // source.
                    if (StringUtil.IsNullOrEmpty(viewName)) {
                        using (ItemEnumerator<ViewMetadataSource> it = viewSources.i()) {
                            while (it.MoveNext()) {
                                ViewMetadataSource impl = it.Current;
                                foreach (string name in impl.GetViewNames(ViewMetadataSource.ViewsTypeName)) {
                                    colInfo.Y(impl.GetViewColumns(defaultCatalog, defaultSchema, name));
                                }
                            }
                        }
                    }
                    else {
                        // Return metadata if exist
                        ColumnInfo[] cis = null;
                        using (ItemEnumerator<ViewMetadataSource> it = viewSources.i()) {
                            while (it.MoveNext()) {
                                ViewMetadataSource impl = it.Current;
                                string[] names = impl.GetViewNames(ViewMetadataSource.ViewsTypeName);
                                // The first source for which StringUtil.IG gives a non-negative
                                // index wins, and names[index] replaces viewName so the source
                                // receives its own stored spelling.
                                int index = StringUtil.IG(names, viewName);
                                if (index >= 0) {
                                    viewName = names[index];
                                    cis = impl.GetViewColumns(defaultCatalog, defaultSchema, viewName);
                                    break;
                                }
                            }
                        }
                        // A matched view returns its columns alone; for example schema UserViews
                        // and table Orders listed by the first source skip the next data access,
                        // while an unknown table falls through with colInfo still empty.
                        if (cis != null)
                            return cis;
                    }
                }
            }
            // With no gathered view columns the next data access answers alone; otherwise its
            // columns are passed to colInfo.Y after the view columns and T() builds the returned
            // array.
            if (colInfo.tG() == 0)
                return _next.GetColumns(catalog, schema, tableName, columnName);
            else {
                ColumnInfo[] nextCols = _next.GetColumns(catalog, schema, tableName, columnName);
                colInfo.Y(nextCols);
                return colInfo.T();
            }
        }

        /// <summary>
        /// Gets metadata of the table.
        /// </summary>
        /// <param name="catalog">Catalog name. This parameter can be searched even if it is null.</param>
        /// <param name="schema">Schema name. This parameter can be searched even if it is null.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="types">
        /// The types param is an array of Strings indicating table types to return. For example, only return "TABLE" and "VIEW".
        /// If null, table information for all types of tables are returned.
        /// </param>
        public override TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types) {
            TableInfoCollection list = new TableInfoCollection();
            string defaultCatalog = GetDefaultCatalogName(), defaultSchema = GetViewSchemaName();
            // Views are listed only when types is null or StringUtil.Im accepts "VIEW" among them,
            // and only for a null or default catalog and a null or view schema.
            if (types == null || StringUtil.Im(types, "VIEW")) {
                if (catalog == null || StringUtil.Iq(catalog, defaultCatalog)) {
                    if (schema == null || StringUtil.Iq(schema, defaultSchema)) {
                        if (viewSources != null) {
                            for (int i = 0; i < viewSources.tG(); i++) {
                                string[] tableNames = viewSources.yG(i).GetViewNames(ViewMetadataSource.ViewsTypeName);
                                // defaultCatalog and defaultSchema are overwritten when the flag
                                // is set, so later sources and the catalog and schema check after
                                // the loops see the converted values.
                                bool uppercase = host.GetTransactionState().V();
                                if (uppercase) {
                                    defaultCatalog = StringUtil.ax(defaultCatalog);
                                    defaultSchema = StringUtil.ax(defaultSchema);
                                }
                                for (int j = 0; j < tableNames.Length; j++) {
                                    // A null tableName lists every view of the source; otherwise
                                    // only names StringUtil.Iq matches with it.
                                    if (tableName == null || StringUtil.Iq(tableName, tableNames[j])) {
                                        string tab = tableNames[j];
                                        if (uppercase) {
                                            tab = StringUtil.ax(tab);
                                        }
                                        list.f(new TableInfo(defaultCatalog, defaultSchema, tab, "VIEW", null, null, false, null));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The next data access is asked unless both catalog and schema match the defaults, so
            // a request aimed at the view catalog and schema returns views only; for example
            // catalog X always adds the next data access's tables.
            if (!StringUtil.Iq(catalog, defaultCatalog) || !StringUtil.Iq(schema, defaultSchema)) {
                if (_next != null) {
                    list.S(_next.GetTables(catalog, schema, tableName, types));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Query execution.
        /// </summary>
        /// <param name="stmt">Evaluation object.</param>
        /// <param name="parameters">Parameter values.</param>
        /// <param name="queryMode">Query mode.</param>
        public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int queryMode) {
            SQLQuery query = stmt.GetQuery();
            EvdeFen.Sql.SqlParser q = query.GetQuery();
            // Passing false for additionalStatement makes ViewMetadataSourceBase.RewriteTable
            // replace only tables whose schema StringUtil.Iq matches with the source's schema
            // name; Rewrite reports whether any table changed, and a SELECT without views falls
            // through to the base class.
            if (q.GetSelect() != null) {
                // Replace the user defined views with subqueries if need.
                if (new LocalViewRewriter(false, false).Rewrite(viewSources, query.GetQuery())) {
                    // The rewritten query runs on a QueryExecutor3 bound to the host's pool
                    // instead of going to the next data access.
                    QueryExecutor3 driver = new QueryExecutor3();
                    driver.Attach(host.GetPool());
                    driver.SetParser(query.GetQuery());
                    driver.SetMaxRows(1);
                    driver.ResolveTable();
                    return driver.Execute(parameters);
                }
            }
            else if (q.GetCreateView() != null) {
                SqlCreateViewStatement cvs = q.GetCreateView();
                // Only local views are handled here; a plain CREATE VIEW, like the ALTER and DROP
                // cases below, is passed to the base class at the end.
                if (cvs.IsLocalView()) {
                    if (cvs.GetColumns() != null && cvs.GetColumns().Size() > 0) {
                        throw ErrorFactory.Y("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
                    }
                    // Every registered source receives the view and its boolean result is ignored;
                    // for example ReflectedViewMetadata returns false yet the statement still
                    // reports success, and an exception from one source stops the loop before
                    // later sources.
                    using (ItemEnumerator<ViewMetadataSource> it = viewSources.i()) {
                        while (it.MoveNext()) {
                            ViewMetadataSource impl = it.Current;
                            SqlTable table = cvs.GetTable();
                            impl.CreateView(table.GetName(), cvs.GetViewQuery());
                        }
                    }
                    // An empty result set with page size 0 is returned rather than a row count.
                    return new ResultSetBuilder(host, null).SetPageSize(0).GetResultSet();
                }
            }
            else if (q.GetAlterView() != null) {
                 SqlAlterViewStatement avs = q.GetAlterView();
                if (avs.IsLocalView()) {
                    if (avs.GetColumns() != null && avs.GetColumns().Size() > 0) {
                        throw ErrorFactory.Y("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
                    }
                    // As with CREATE, each source is asked in turn and its result is ignored;
                    // JsonViewMetadata throws when the view does not exist.
                    using (ItemEnumerator<ViewMetadataSource> it = viewSources.i()) {
                        while (it.MoveNext()) {
                            ViewMetadataSource impl = it.Current;
                            SqlTable table = avs.GetTable();
                            impl.AlterView(table.GetName(), avs.GetViewQuery());
                        }
                    }
                    return new ResultSetBuilder(host, null).SetPageSize(0).GetResultSet();
                }
            }
            else if (q.GetDrop() != null) {
                SqlDropStatement s = q.GetDrop();
                // Only a drop whose target type StringUtil.Iq matches with LOCAL VIEW is handled
                // here; other drops go to the base class.
                if (StringUtil.Iq(s.DropTargetType(), "LOCAL VIEW")) {
                    if (s.GetColumns() != null && s.GetColumns().Size() > 0) {
                        throw ErrorFactory.Y("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
                    }
                    using (ItemEnumerator<ViewMetadataSource> it = viewSources.i()) {
                        while (it.MoveNext()) {
                            ViewMetadataSource impl = it.Current;
                            SqlTable table = s.GetTable();
                            impl.DropView(table.GetName());
                        }
                    }
                    return new ResultSetBuilder(host, null).SetPageSize(0).GetResultSet();
                }
            }
            return base.ExecuteQuery(stmt, parameters, queryMode);
        }

        /// <summary>
        /// It returns the available catalogs.
        /// The catalog names are specified by connection string properties.
        /// </summary>
        public CatalogInfo[] GetViewCatalogs() {
            // One catalog entry is reported when any source is available, otherwise none, which
            // lets GetCatalogs and GetSchemas hide the view catalog when no views exist.
            if (HasLocalViews()) {
                return new CatalogInfo[]{ new CatalogInfo(GetDefaultCatalogName(), null) };
            }
            return new CatalogInfo[0];
        }

        /// <summary>
        /// It returns the available schemas.
        /// The catalog and schema names are specified by connection string properties.
        /// </summary>
        public SchemaInfo[] GetViewSchemas() {
            if (HasLocalViews()) {
                return new SchemaInfo[]{ new SchemaInfo(GetDefaultCatalogName(), GetViewSchemaName(), null) };
            }
            return new SchemaInfo[0];
        }

        /// <summary>
        /// Whether user-defined view implementations are enabled.
        /// </summary>
        public bool HasLocalViews() {
            // Returns true at the first available source; an empty source list yields false.
            using (ItemEnumerator<ViewMetadataSource> it = viewSources.i()) {
                while (it.MoveNext()) {
                    if (it.Current.IsAvailable()) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// User-defined view schema.
        /// </summary>
        private string GetViewSchemaName() {
            // The property is read only until a non-empty name is stored, with UserViews as the
            // fallback.
            if (StringUtil.IsNullOrEmpty(viewSchemaName)) {
                viewSchemaName = host.GetConnectionProperty("UserViewsSchemaName");
                if (StringUtil.IsNullOrEmpty(viewSchemaName)) {
                    viewSchemaName = "UserViews";
                }
            }
            return viewSchemaName;
        }

        /// <summary>
        /// User defined database.
        /// </summary>
        private string GetDefaultCatalogName() {
            // Unlike the schema name, the catalog name is read from the connection properties on
            // each call, with a fixed literal as the fallback.
            string dbName = host.GetConnectionProperty("CustomizedDefaultCatalogName");
            if (!StringUtil.IsNullOrEmpty(dbName)) {
                return dbName;
            }
            return "CData";
        }
    }
}
