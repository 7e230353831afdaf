/*
 * Provides the shared part of an IDataAccess implementation that subclasses complete with catalog,
 * table, procedure and query members, and adds optional generation of .rsd schema files. Connect
 * generates files for every table and view when StringUtil.IL accepts "OnStart" for the
 * GenerateSchemaFiles property. GetColumns generates a file for the requested table when it
 * accepts "OnUse". Both paths end in GenerateSchemaFile, which builds a parameter row and runs the
 * CreateSchema.mirorel script through a lazily created EngineContext. Errors during generation are
 * logged under MetaCache rather than thrown.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
    internal abstract partial class DataAccessBase2 : IDataAccess {
        /// <summary>
        /// Set while a generation pass runs, so a nested GetColumns or Connect on the same instance
        /// skips generation instead of starting another pass.
        /// </summary>
        private bool generating = false;
        /// <summary>
        /// Created on first use by GenerateSchemaFile from the connection and this instance, then
        /// reused for later files.
        /// </summary>
        private EngineContext engine;
        private ProviderConnection connection;

        /// <summary>
        /// Only a ProviderConnection is stored; any other IDataConnection leaves the current
        /// connection unchanged.
        /// </summary>
        public virtual void SetConnection(IDataConnection ic) {
            if(ic is ProviderConnection) {
                this.connection = (ProviderConnection)ic;
            }
        }

        public abstract CatalogInfo[] GetCatalogs();

        public abstract SchemaInfo[] GetSchemas(string catalog);

        public abstract TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types);

        /// <summary>
        /// Always returns an empty array; its only effect is the optional schema-file generation
        /// for the requested table.
        /// </summary>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName) {
            if(!this.generating) {
                bool flag = false;
                try {
                    this.generating = true;
                    string generateMode = this.connection.GetConnectionProperty("GenerateSchemaFiles");
                    // The ignore switch is read here with GetBoolSetting, while Connect parses the
                    // connection property with StringUtil.Id.
                    bool ignore = this.connection.GetBoolSetting("_ignore_generateschemafiles", false);
                    if(StringUtil.IL("OnUse", generateMode) && !ignore) {
                        // DefaultSchemaLocation.f is called only when U returns non-null, and flag
                        // records that fact so E is called in the finally block only in that case.
                        if(DataAccessBase.DefaultSchemaLocation.U() != null) {
                            DataAccessBase.DefaultSchemaLocation.f();
                            flag = true;
                        }
                        // The table type is not known on this path, so "UNKNOWN" is passed.
                        this.GenerateSchemaFile(catalog, schema, tableName, "UNKNOWN");
                    }
                }
                finally {
                    if(flag) {
                        DataAccessBase.DefaultSchemaLocation.E();
                    }
                    // Cleared in finally so that an exception during generation does not make
                    // later calls skip generation.
                    this.generating = false;
                }
            }
            return new ColumnInfo[0];
        }

        /// <summary>
        /// No key information is reported at this level; primary and foreign keys come back as
        /// null, not as empty arrays.
        /// </summary>
        public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName) {
            return null;
        }

        public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int scope) {
            return null;
        }

        public abstract SpInfo[] GetProcedures(string catalog, string schema, string spName);

        public abstract SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string spName);

        public virtual IndexInfo[] GetIndexes(string catalog, string schema, string tableName) {
            return new IndexInfo[0];
        }

        public abstract IDataStatement CreateStatement(SQLQuery query);

        public abstract PreparedResult PrepareQuery(IDataStatement query);

        public abstract IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int timeout);

        public abstract void TestConnection();

        public virtual void Connect() {
            if(!this.generating) {
                bool flag = false;
                try {
                    this.generating = true;
                    string generateMode = this.connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignore = StringUtil.Id(this.connection.GetConnectionProperty("_ignore_generateschemafiles"), false);
                    if(StringUtil.IL("OnStart", generateMode) && !ignore) {
                        if(DataAccessBase.DefaultSchemaLocation.U() != null) {
                            DataAccessBase.DefaultSchemaLocation.f();
                            flag = true;
                        }
                        // With multiple-schema support, each schema of the connection's catalog
                        // gets its own pass. Otherwise only the connection's own catalog and
                        // schema are processed.
                        if(this.connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false)) {
                            foreach(SchemaInfo schemaInfo in this.GetSchemas(this.connection.GetCatalogName())) {
                                this.GenerateSchemaFiles(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName());
                            }
                        }
                        else {
                            this.GenerateSchemaFiles(this.connection.GetCatalogName(), this.connection.GetSchemaName());
                        }
                    }
                }
                finally {
                    if(flag) {
                        DataAccessBase.DefaultSchemaLocation.E();
                    }
                    this.generating = false;
                }
            }
        }

        public abstract void Disconnect();

        /// <summary>
        /// These transaction and control members report fixed values: auto-commit is false and
        /// isolation is 0. The begin, commit, rollback, setter, Reset and CancelQuery members do
        /// nothing.
        /// </summary>
        public bool GetAutoCommit() {
            return false;
        }

        public void SetAutoCommit(bool val) { }

        public void BeginTransaction() { }

        public void CommitTransaction() { }

        public void RollbackTransaction() { }

        public int GetIsolationLevel() {
            return 0;
        }

        public void SetIsolationLevel(int val) { }

        public abstract IDataAccess GetNext();

        public void Reset() { }

        public void CancelQuery(IDataStatement stmt) { }

        private void GenerateSchemaFile(string pCatalog, string pSchema, string pTableName, string pTableType) {
            if(this.engine == null) {
                this.engine = new EngineContext(this.connection, this);
            }
            // Schema files are named after the table, so table Orders gives Orders.rsd.
            string schemaFile = pTableName + ".rsd";
            try {
                // When the check on the catalog path yields SchemaCheckResult 2, no file is
                // generated. If the check throws, the error is logged and generation goes ahead.
                if(TypeNames.b(this.connection.GetCatalogPath(), this.engine.GetScriptManager(), pTableName) == (SchemaCheckResult)2) {
                    return;
                }
            }
            catch(Exception e) {
                this.connection.LogEvent(0, LogEntry2.MetaCache, StringUtil.sw(e), new object[0]);
            }

            // The row carries the target file name plus each name that is non-null.
            // RunSchemaScript turns every entry into a query parameter.
            ColumnIndex keyValueList = new ColumnIndex();
            string key = "FileName";
            keyValueList.Y(key, StringUtil.o(this.connection.GetCatalogPath(), schemaFile));
            if(pCatalog != null) {
                keyValueList.Y("CatalogName", pCatalog);
            }
            if(pSchema != null) {
                keyValueList.Y("SchemaName", pSchema);
            }
            if(pTableName != null) {
                keyValueList.Y("TableName", pTableName);
            }
            if(pTableType != null) {
                keyValueList.Y("TableType", pTableType);
            }
            try {
                // Script failures are logged, so one table cannot stop the rest of a Connect pass.
                this.RunSchemaScript(DataAccessBase2.CreateSchemaScript + ".mirorel", keyValueList);
            }
            catch(Exception e) {
                this.connection.LogEvent(0, LogEntry2.MetaCache, StringUtil.sw(e), new object[0]);
            }
        }

        /// <summary>
        /// Tables and views are fetched in separate calls. A failed call is logged and leaves its
        /// array null, which the loops below treat as empty.
        /// </summary>
        private void GenerateSchemaFiles(string pCatalog, string pSchema) {
            TableInfo[] array = null;
            TableInfo[] views = null;
            try {
                array = this.GetTables(pCatalog, pSchema, null, new string[] { "TABLE" });
            }
            catch(Exception e) {
                this.connection.LogEvent(0, LogEntry2.MetaCache, StringUtil.sw(e), new object[0]);
            }
            try {
                views = this.GetTables(pCatalog, pSchema, null, new string[] { "VIEW" });
            }
            catch(Exception e) {
                this.connection.LogEvent(0, LogEntry2.MetaCache, StringUtil.sw(e), new object[0]);
            }
            for(int i = 0; array != null && i < array.Length; i++) {
                TableInfo tableInfo = array[i];
                // Only entries whose reported type StringUtil.IL accepts as the requested type are
                // processed.
                if(StringUtil.IL("TABLE", tableInfo.GetTableType())) {
                    this.GenerateSchemaFile(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName(), "TABLE");
                }
            }
            for(int i = 0; views != null && i < views.Length; i++) {
                TableInfo tableInfo = views[i];
                if(StringUtil.IL("VIEW", tableInfo.GetTableType())) {
                    this.GenerateSchemaFile(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName(), "VIEW");
                }
            }
        }

        private static readonly string CreateSchemaScript = "CreateSchema";

        /// <summary>
        /// Runs an .mirorel script with each key/value of the row as a query parameter and returns the
        /// records it produced; a ProviderException yields whatever was collected so far.
        /// </summary>
        private ItemList2<ConnectionProperties2> RunSchemaScript(string pTableName, ColumnIndex row) {
            // Each key of the row becomes a query parameter, with its value cast to string.
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();

            DictionaryEnumerator enumerator = row.C();
            while(enumerator.XtN()) {
                string keyName = (string)enumerator.XtX();
                string keyValue = (string)row.T(keyName);
                queryParameterCollection.Add(new QueryParameter(keyName, keyValue));
            }
            // The script name travels in the request together with the parameters and the row
            // itself.
            StatementRequest key = new StatementRequest(null, null, queryParameterCollection, 0, pTableName, 1, 0, row);

            // The collector receives the records the script produces. Its items are returned
            // whether the script completes or stops with a ProviderException.
            ItemCollector producer = new ItemCollector();
            CacheContext srp = this.engine.BuildCommand(key, producer);

            try {
                string pRdb = StringUtil.@as(this.connection.GetCatalogPath(), false);
                string str = StringUtil.Y(srp, pTableName);
                string str2 = StringUtil.h(srp, pTableName);
                string s = this.engine.GetScriptManager().f(str);

                // Empty script text from the script manager means the object is unknown. The name,
                // prefixed with the profile schema when one is set, is logged at level 2 and an
                // empty list is returned.
                if(StringUtil.IsNullOrEmpty(s)) {
                    string str3 = str2;
                    string name = this.connection.GetProfileSchema();
                    if(name != null && 0 < name.Length) {
                        str3 = name + "." + str3;
                    }
                    this.connection.LogEvent(2, LogEntry2.MetaCache, MessageCatalog.Format("Invalid object name '{0}'", new object[]{
                        str3
                    }), new object[0]);
                    return new ItemList2<ConnectionProperties2>();
                }

                ExecutionContext context = ((ListenerHost)srp).Y();

                MirorelScriptRunner runner = new MirorelScriptRunner((string)null);
                context.pp().jqk = true;
                context.pp().G = this.connection.GetLocationPath();

                // The script is parsed before BindRecord runs it against the execution context
                // prepared above.
                runner.ParseScript(pRdb, str, s, null, null);

                runner.BindRecord(context);
            }
            catch(ProviderException) {
            }
            return producer.GetItems();
        }
    }
}
