namespace DataAccess {
    using EvdeFen.Sql;
    
    /// <summary>
    /// Supports defining views with a JSON format file which is located on the machine
    /// where the data context runs.
    /// </summary>
    /// <remarks>
    /// A file located on your file system is read as a set of views.<br/>
    /// This is suited for cases where you frequently reference the same table using a complex SQL.
    /// </remarks>
    sealed class JsonViewMetadata : ViewMetadataSourceBase, ITicket {
        /// <summary>
        /// Path of the view definition file.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Whether the view definition file exists.
        /// </summary>
        private bool available;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static JsonViewMetadata GetOrCreate(ProviderConnection driver, string viewDefinitionFilePath) {
            // One instance is kept per connection under "JSONViewsInstance". After that, later
            // path arguments are ignored.
            IHandlerRegistry session = driver.GetFileUtilities();
            JsonViewMetadata impl = (JsonViewMetadata) session.FindHandler("JSONViewsInstance");
            if (impl != null)
                return impl;
            impl = new JsonViewMetadata(driver, viewDefinitionFilePath);
            session.RegisterHandler("JSONViewsInstance", impl);
            return impl;
        }
        /// <summary>
        /// Contructor.
        /// </summary>
        public JsonViewMetadata(ProviderConnection dc, string viewDefinitionFile) : base(dc) {
            filePath = viewDefinitionFile;
            // Availability is fixed when the object is built. A file created later does not make
            // the source available.
            if (StringUtil.C(viewDefinitionFile)) {
                available = true;
            }
            else {
                available = false;
            }
        }

        /// <summary>
        /// Whether the provider is available.
        /// </summary>
        public override bool IsAvailable() {
            return available;
        }

        /// <summary>
        /// Initialize local cache fields.
        /// Retrieve the JSON objects in the specified file, then assign to memory for reuse.
        /// </summary>
        protected internal override void EnsureLoaded() {
            // A non-null viewNames means the data is loaded. ClearCache sets it to null to force a
            // reload.
            if (viewNames != null) {
                return;
            }
            if (StringUtil.C(filePath)) {
                UserViewReader reader = new UserViewReader(filePath, context.GetLogger());
                reader.GetFile();
                ItemList2<string> list = new ItemList2<string>();
                ItemList2<string> queries = new ItemList2<string>();
                while (reader.MoveNext()) {
                    list.Add(reader.CurrentName());
                    queries.Add(reader.CurrentQuery());
                }
                viewNames = list.T(typeof(string));
                viewQueries = queries.T(typeof(string));
            }
            else {
                viewNames = new string[0];
                viewQueries = new string[0];
            }
        }

        /// <summary>
        /// Save the all view definitions into the specified file in the JSON format,
        /// the file is located in the file system that the driver runs on.
        /// </summary>
        protected internal override bool ApplyChange(int type, string name, SqlQueryStatement viewQuery) {
            EnsureLoaded();
            // Lookup ignores case. The validation below throws before the file is touched.
            int index = IndexOfView(name);
            if (type == ViewMetadataSourceBase.CreateAction) {
                if(index != -1) {
                    // View already exists.
                    throw ErrorFactory.Y("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", name);
                }
            }
            else if (type == ViewMetadataSourceBase.AlterAction) {
                if(index == -1) {
                    // View doesn't exists.
                    throw ErrorFactory.Y("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", name);
                }
            }
            else if (type == ViewMetadataSourceBase.DropAction) {
                if (index == -1) {
                    // View doesn't exists.
                    throw ErrorFactory.Y("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", name);
                }
            }

            UserViewWriter writer = null;
            try {
                string SQL = null;
                if(viewQuery != null) {
                    // The query is rebuilt as SQL text. A null query writes a null definition.
                    SQL = EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(viewQuery);
                }
                writer = new UserViewWriter(filePath, context.GetLogger());
                writer.Begin();

                // The whole file is rewritten with every view. At the position of the altered
                // view, the new SQL replaces the old one; a dropped view is skipped.
                for (int i = 0; i < viewNames.Length; i++) {
                    if (index == i) {
                        // A dropped view is not written back.
                        if (type == ViewMetadataSourceBase.AlterAction) {
                            writer.WriteView(viewNames[i], SQL);
                        }
                    }
                    else {
                        writer.WriteView(viewNames[i], viewQueries[i]);
                    }
                }
                if (type == ViewMetadataSourceBase.CreateAction) {
                    // A new view is appended at the end.
                    writer.WriteView(name, SQL);
                }
            } finally {
                if (writer != null) {
                    // End is called even when a write fails, so the file is always closed.
                    writer.End();
                }
            }
            // The cache is cleared so the next read loads the file again.
            ClearCache();
            return true;
        }

        /// <summary>
        /// Return the index of the specified viewName in the view name array.
        /// </summary>
        private int IndexOfView(string viewName) {
            if (viewNames != null) {
                for (int i = 0; i < viewNames.Length; i++) {
                    if (StringUtil.Iq(viewName, viewNames[i])) {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Clear the all cache fields.
        /// </summary>
        private void ClearCache() {
            viewNames = null;
            viewQueries = null;
            columnCache = null;
        }
    }
}
