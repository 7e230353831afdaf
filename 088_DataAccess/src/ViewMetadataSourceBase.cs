namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// It's an base class to support defining the specified tables as views.
    /// </summary>
    abstract class ViewMetadataSourceBase : ViewMetadataSource {
        /// <summary>
        /// Modification types for views.
        /// </summary>
        protected internal static readonly int CreateAction = 0;
        /// <summary>
        /// These action codes are passed to ApplyChange, which decides how each view is rewritten.
        /// </summary>
        protected internal static readonly int AlterAction = 1;
        protected internal static readonly int DropAction = 2;
        
        /// <summary>
        /// View names.
        /// </summary>
        protected internal string[] viewNames;
        
        /// <summary>
        /// Views' definitions.
        /// The defined query may be a "select from select" query.
        /// </summary>
        protected internal string[] viewQueries;
        
        /// <summary>
        /// Cache field for meta infos.
        /// </summary>
        protected internal ColumnInfo[][] columnCache;
        
        /// <summary>
        /// Connection used to run view queries and read metadata settings.
        /// </summary>
        protected internal ProviderConnection context;
        
        /// <summary>
        /// View schema.
        /// </summary>
        protected internal string schemaName;
        
        /// <summary>
        /// Whether the provider is available.
        /// </summary>
        protected internal bool isAvailable;

        /// <summary>
        /// Protected constructor.
        /// </summary>
        /// <param name="dc">DataContext.</param>
        public ViewMetadataSourceBase(ProviderConnection dc) {
            context = dc;
        }

        /// <summary>
        /// Loads the view names and queries if not loaded yet.
        /// </summary>
        protected internal abstract void EnsureLoaded();

        /// <summary>
        /// Creates, alters or drops a view.
        /// </summary>
        protected internal abstract bool ApplyChange(int type, string name, SqlQueryStatement viewQuery);

        /// <summary>
        /// It sets the view schema.
        /// </summary>
        public override void SetSchemaName(string viewSchema) {
            schemaName = viewSchema;
        }

        /// <summary>
        /// It returns view names.
        /// Specify additional tables if required.
        /// </summary>
        /// <param name="schemaType">Schema type.</param>
        /// <return>View names.</return>
        public override string[] GetViewNames(string schemaType) {
            // The schemaType argument is ignored. Views are always returned.
            EnsureLoaded();
            return viewNames;
        }

        /// <summary>
        /// Return an column array if the specified viewName is a view of this source.
        /// </summary>
        public override ColumnInfo[] GetViewColumns(string viewCatalog, string viewSchema, string viewName) {
            EnsureLoaded();
            if (StringUtil.IsNullOrEmpty(viewName)) {
                return null;
            }
            // A view is matched only inside this source's schema. A view name from any other
            // schema returns null.
            if (!StringUtil.Iq(viewSchema, schemaName)) {
                return null;
            }
            int index = StringUtil.IG(viewNames, viewName);
            if (index < 0) return null;
            // The cache is sized to the loaded views and must be cleared whenever viewNames
            // changes, otherwise the indexes would point at the wrong views.
            if (columnCache == null)
                columnCache = new ColumnInfo[viewNames.Length][];
            ColumnInfo[] cis = columnCache[index];
            if (cis == null) {
                // The column list is found by running the view query once, and the result is then
                // cached per view.
                ColumnInfo[] infos = GetQueryColumns(viewQueries[index]);
                cis = new ColumnInfo[infos.Length];
                bool uppercase = context.metadataSettings.g;
                if (uppercase) {
                    viewCatalog = StringUtil.ax(viewCatalog);
                    viewSchema = StringUtil.ax(viewSchema);
                    viewName = StringUtil.ax(viewName);
                }
                for (int i = 0; i < infos.Length; i++) {
                    ColumnInfo ci = infos[i];
                    string colName = ci.GetColumnAlias();
                    if (uppercase) {
                        colName = StringUtil.ax(colName);
                    }
                    // Each column's name is its alias in the view query, so "SELECT a AS x" gives
                    // a column named x.
                    cis[i] = ColumnInfo.CreateFrom(ci, ci.GetOrdinal(), viewCatalog, viewSchema, viewName, viewName, colName, colName,
                        ci.GetDataType(), ci.GetBinaryDataType(), ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(),
                        ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(),
                        ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(), ci.GetIsAutoIncrement(),
                        ci.GetDescription(), ci.GetReference());
                }
                columnCache[index] = cis;
            }
            return cis;
        }

        /// <summary>
        /// Replace a table name with the view query if the specified table is a view.
        /// </summary>
        public override SqlTable RewriteTable(SqlTable table, bool additionalStatement) {
            EnsureLoaded();
            // With additionalStatement set to true, a view matches in any schema.
            if (!additionalStatement) {
                if (!StringUtil.Iq(table.GetSchema(), schemaName))
                    return table;
            }
            int index = StringUtil.IG(viewNames, table.GetName());
            if (index < 0)
                return table;
            string viewQuery = viewQueries[index];
            SqlParser q = ParseViewQuery(viewQuery);
            // The name is given the "NESTED_QUERY" prefix and a parsed SELECT is attached, so
            // later visitors treat the table as a nested query.
            return new SqlTable(table.GetCatalog(), table.GetSchema(), "NESTED_QUERY" + table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(),
                q.GetSelect(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
        }

        /// <summary>
        /// Whether the view is available.
        /// </summary>
        public override bool IsAvailable() {
            return isAvailable;
        }

        /// <summary>
        /// Create a new view.
        /// </summary>
        /// <param name="viewName">View name.</param>
        /// <param name="viewQuery">View query.</param>
        /// <remarks>The query may be null in case the original query contains invalid query parts.</remarks>
        /// <return>true, if handled, otherwise false.</return>
        public override bool CreateView(string viewName, SqlQueryStatement viewQuery) {
            return ApplyChange(CreateAction, viewName, viewQuery);
        }

        /// <summary>
        /// Alter a view.
        /// </summary>
        /// <param name="viewName">View name.</param>
        /// <param name="viewQuery">View query.</param>
        /// <remarks>The query may be null in case the original query contains invalid query parts.</remarks>
        /// <return>true, if handled, otherwise false.</return>
        public override bool AlterView(string viewName, SqlQueryStatement viewQuery) {
            return ApplyChange(AlterAction, viewName, viewQuery);
        }

        /// <summary>
        /// Remove the view.
        /// </summary>
        /// <param name="viewName">View name.</param>
        /// <return>true, if handled, otherwise false.</return>
        public override bool DropView(string viewName) {
            return ApplyChange(DropAction, viewName, null);
        }

        public void Cancel() {
        }

        /// <summary>
        /// It returns a column list for the specified view definition's query.
        /// </summary>
        private ColumnInfo[] GetQueryColumns(string viewDefinition) {
            IResultSet reader = null;
            QueryExecutor3 driver = null;
            SqlParser expr = ParseViewQuery(viewDefinition);
            ItemList2<ViewMetadataSource> list = new ItemList2<ViewMetadataSource>();
            // Only this source is checked, to reject views that refer to other views here.
            list.Add(this);
            LocalViewRewriter modifier = new LocalViewRewriter(true, false);
            modifier.Rewrite(list, expr);
            if (modifier.ContainsUserViews()) {
                throw ErrorFactory.Y("CustomizedSchemaDataContext", "The query \"{0}\" is an invalid user defined view's query. The query contains other user defined views.", viewDefinition);
            }
            try {
                driver = new QueryExecutor3();
                driver.Attach(context);
                driver.SetParser(expr);
                driver.SetMaxRows(1);
                driver.ResolveTable();
                // A short timeout and a single row keep this metadata probe cheap. Only the column
                // metadata is used.
                driver.SetTimeout(2);
                reader = driver.Execute(new QueryParameterCollection());
                return reader.GetMetadata();
            }
            catch(ProviderException e) {
                // Only ProviderException is wrapped. Other exceptions propagate unchanged.
                throw ErrorFactory.Y("CustomizedSchemaDataContext", "Retrieving view columns failed.", e);
            }
            finally {
                if (reader != null) {
                    reader.Close();
                }
                if (driver != null) {
                    driver.Close();
                }
            }
        }

        /// <summary>
        /// It parses the specified query and verifies whether it's a select query.
        /// </summary>
        private SqlParser ParseViewQuery(string query) {
            // A null, unparsable or non-SELECT query is rejected with an error.
            if (query == null) {
                throw ErrorFactory.Y("ViewDefinition", "The defined query is null.");
            }
            SqlParser p = SqlParser.Parse(query);
            if (p.failedParseException != null) {
                throw ErrorFactory.Y("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", p.GetOriginal(), StringUtil.sw(p.failedParseException));
            }
            if (p.GetSelect() == null) {
                throw ErrorFactory.Y("ViewDefinition", "The view query must be a select query. Query:{0}.", p.GetOriginal());
            }
            return p;
        }
    }
}
