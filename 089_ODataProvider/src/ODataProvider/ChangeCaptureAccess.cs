// ChangeCaptureAccess, the base of the cache data accesses that ConnectionPool makes (Redshift, Vertica,
// Oracle, Databricks, Snowflake, MySQL, ...): the driver's twin of 087's readable
// RealDbDataAccessBase. It is the connection to the cache database (CacheConnection): an
// ADO.NET connection of the provider named by "providername" (else "cacheprovider") over "connectionstring"
// (else "cacheconnection"), opened by Connect, with its transactions, its tables and columns read through
// the connection's GetSchema collections, and its statements run as commands whose rows are read into an
// InMemoryResultSet; MI, the connection id of the log lines, and Mh, the open transaction. The subclasses' own
// hooks, named otherwise in each of them, lead to one another (ChangeCaptureAccess.Rebuild.cs).
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess : CacheConnection {
        protected internal IDataConnection DataConnection;
        public DbConnection Connection;
        /// <summary>aop: the connection is this access's own (087's IsDefaultConnection, true when it opened it, as no cache
        /// settings hand one in here); aoz: the connection, as the subclasses read it after the open.</summary>
        protected internal bool aop;
        protected internal DbConnection aoz { get { return Connection; } }
        protected internal bool AutoCommit;
        private DbTransaction transaction;
        private int isolationLevel = -1;
        private int commandTimeout = 30;
        private string originalProviderName;

        protected internal ChangeCaptureAccess(IDataConnection connection) {
            DataConnection = connection;
        }

        /// <summary>The provider name of a "pooling://provider/..." connection string, before the pool's provider took its place.</summary>
        public void SetOriginalProviderName(string providerName) {
            originalProviderName = providerName;
        }

        /// <summary>The code of a SQL type name (087's GetTypeCodeByTypeName): unknown names, CHAR and TEXT among them, are strings; unsigned integers are the signed code plus 1000.</summary>
        public static int GetDataType(string typeName) {
            switch ((typeName ?? "").Trim().ToUpperInvariant()) {
                case "BINARY": return ColumnInfo.DATA_TYPE_BINARY;
                case "BIT": return ColumnInfo.DATA_TYPE_BOOLEAN;
                case "DATE": return ColumnInfo.DATA_TYPE_DATE;
                case "TIMESTAMP": return ColumnInfo.DATA_TYPE_TIMESTAMP;
                case "TIME": return ColumnInfo.DATA_TYPE_TIME;
                case "DECIMAL": return ColumnInfo.DATA_TYPE_DECIMAL;
                case "DOUBLE": return ColumnInfo.DATA_TYPE_DOUBLE;
                case "SMALLINT": return ColumnInfo.DATA_TYPE_SMALLINT;
                case "INTEGER": return ColumnInfo.DATA_TYPE_INTEGER;
                case "BIGINT": return ColumnInfo.DATA_TYPE_BIGINT;
                case "FLOAT": return ColumnInfo.DATA_TYPE_FLOAT;
                case "UUID": return ColumnInfo.DATA_TYPE_UUID;
                case "UNSIGNED TINYINT": return 1000 + ColumnInfo.DATA_TYPE_TINYINT;
                case "UNSIGNED SMALLINT": return 1000 + ColumnInfo.DATA_TYPE_SMALLINT;
                case "UNSIGNED INTEGER": return 1000 + ColumnInfo.DATA_TYPE_INTEGER;
                case "UNSIGNED BIGINT": return 1000 + ColumnInfo.DATA_TYPE_BIGINT;
                default: return ColumnInfo.DATA_TYPE_VARCHAR;
            }
        }

        /// <summary>The type code of a .NET type, the inverse of GetTypeName (an unknown type is an object).</summary>
        protected internal static int GetDataType(Type type) {
            foreach (int code in new int[] { ColumnInfo.DATA_TYPE_VARCHAR, ColumnInfo.DATA_TYPE_BINARY, ColumnInfo.DATA_TYPE_TINYINT, ColumnInfo.DATA_TYPE_BOOLEAN,
                ColumnInfo.DATA_TYPE_TIMESTAMP, ColumnInfo.DATA_TYPE_DECIMAL, ColumnInfo.DATA_TYPE_DOUBLE, ColumnInfo.DATA_TYPE_FLOAT, ColumnInfo.DATA_TYPE_SMALLINT,
                ColumnInfo.DATA_TYPE_INTEGER, ColumnInfo.DATA_TYPE_BIGINT, ColumnInfo.DATA_TYPE_TIME, ColumnInfo.DATA_TYPE_UUID }) {
                if (type != null && GetTypeName(code) == type.FullName) {
                    return code;
                }
            }
            return ColumnInfo.DATA_TYPE_OBJECT;
        }

        /// <summary>The cache database is the end of the chain.</summary>
        public IDataAccess GetNext() {
            return null;
        }

        /// <summary>Opens the connection of the provider named in the connection's properties; on failure an opened connection is closed again, so that a later Connect may retry.</summary>
        public virtual void Connect() {
            if (Connection != null) {
                return;
            }
            Initialize(true);
        }

        /// <summary>The open, 087's OpenConnection, a hook the subclasses name five ways (each calls its base first, then reads
        /// the open connection): each name leads to the next, the last opens.</summary>
        protected internal virtual void Initialize(bool connect) { InitializeSettings(connect); }
        protected internal virtual void InitializeSettings(bool connect) { InitializeSession(connect); }
        protected internal virtual void InitializeSession(bool connect) { OnOpen(connect); }
        protected internal virtual void OnOpen(bool connect) { OnConnectionOpened(connect); }
        protected internal virtual void OnConnectionOpened(bool connect) { Open(); }

        private void Open() {
            string providerName = Property("providername", "cacheprovider");
            string connectionString = Property("connectionstring", "cacheconnection");
            if (StringUtil.IsNullOrEmpty(providerName)) {
                throw new ConnectorException("ChangeCaptureAccess", "No cache provider is given.");
            }
            int timeout;
            if (int.TryParse(DataConnection.GetConnectionProperty("commandtimeout"), out timeout)) {
                commandTimeout = timeout;
            }
            aox = GetConnectionInfo(providerName, connectionString, null);
            DbConnection connection = DbProviderFactories.GetFactory(providerName).CreateConnection();
            try {
                connection.ConnectionString = connectionString;
                if (connection.State == ConnectionState.Closed) {
                    connection.Open();
                }
            } catch {
                connection.Dispose();
                throw;
            }
            Connection = connection;
            aop = true;
            AutoCommit = true;
            aoa = StringUtil.ToBool(DataConnection.GetConnectionProperty("storegmtdatetime"), false);
            b = CreateMetadataReader();
            rebuildOptions = CreateRebuildOptions();
            typeMappings = CreateTypeMappings();
        }

        /// <summary>A pending transaction is committed when AutoCommit is on and rolled back otherwise, before the connection is closed.</summary>
        public virtual void Disconnect() {
            if (transaction != null) {
                if (AutoCommit) {
                    transaction.Commit();
                } else {
                    transaction.Rollback();
                }
                transaction = null;
            }
            if (Connection != null) {
                try {
                    Connection.Close();
                    Connection.Dispose();
                } finally {
                    Connection = null;
                }
            }
        }

        public void TestConnection() {
            bool wasOpen = Connection != null;
            Connect();
            if (!wasOpen) {
                Disconnect();
            }
        }

        public void Reset() {
        }

        public bool GetAutoCommit() {
            return AutoCommit && transaction == null;
        }

        public void SetAutoCommit(bool autoCommit) {
            EnsureConnected();
            AutoCommit = autoCommit;
        }

        public void BeginTransaction() {
            EnsureConnected();
            transaction = isolationLevel == -1 ? Connection.BeginTransaction() : Connection.BeginTransaction((IsolationLevel)isolationLevel);
        }

        public void CommitTransaction() {
            EnsureConnected();
            if (transaction != null) {
                transaction.Commit();
                transaction = null;
            }
        }

        public void RollbackTransaction() {
            EnsureConnected();
            if (transaction != null) {
                transaction.Rollback();
                transaction = null;
            }
        }

        public int GetIsolationLevel() {
            EnsureConnected();
            return transaction == null ? isolationLevel : (int)transaction.IsolationLevel;
        }

        public void SetIsolationLevel(int level) {
            EnsureConnected();
            isolationLevel = level;
        }

        public virtual CatalogInfo[] GetCatalogs() {
            EnsureConnected();
            return new CatalogInfo[] { new CatalogInfo(Connection.Database, null) };
        }

        public virtual SchemaInfo[] GetSchemas(string catalog) {
            EnsureConnected();
            System.Collections.Generic.List<SchemaInfo> schemas = new System.Collections.Generic.List<SchemaInfo>();
            foreach (TableInfo table in GetTables(catalog, null, null, null)) {
                if (!schemas.Exists(s => string.Equals(s.GetSchemaName(), table.GetSchemaName(), StringComparison.OrdinalIgnoreCase))) {
                    schemas.Add(new SchemaInfo(table.GetCatalogName(), table.GetSchemaName(), null));
                }
            }
            return schemas.ToArray();
        }

        /// <summary>The tables and views (a null type list meaning both) read by the three-argument hook, tables first (087's
        /// GetTables); a name given keeps only the first of that name, compared without case.</summary>
        public virtual TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            EnsureConnected();
            LogQuery("Invoking getTables(" + catalog + ", " + schema + ")", DebugLevel);
            TableInfo[] tables = new TableInfo[0];
            TableInfo[] views = new TableInfo[0];
            foreach (string type in types ?? new string[] { "TABLE", "VIEW" }) {
                if (string.Equals(type, "TABLE", StringComparison.OrdinalIgnoreCase)) {
                    tables = GetTables(catalog, schema, true);
                }
                if (string.Equals(type, "VIEW", StringComparison.OrdinalIgnoreCase)) {
                    views = GetTables(catalog, schema, false);
                }
            }
            TableInfo[] all = new TableInfo[tables.Length + views.Length];
            tables.CopyTo(all, 0);
            views.CopyTo(all, tables.Length);
            if (!StringUtil.IsNullOrEmpty(table)) {
                TableInfo found = Array.Find(all, t => string.Equals(t.GetTableName(), table, StringComparison.OrdinalIgnoreCase));
                return found == null ? new TableInfo[0] : new TableInfo[] { found };
            }
            return all;
        }

        /// <summary>The columns of a table from the connection's "Columns" collection (087's GetColumns); the primary key list
        /// (GetPrimaryKeyColumns, read first, as 087 reads GetPrimaryKeyNames) marks the key columns.</summary>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            EnsureConnected();
            LogQuery("Invoking getColumns(" + catalog + ", " + schema + ", " + table + ")", DebugLevel);
            ItemList2<string> keys = GetPrimaryKeyColumns(catalog, schema, table);
            return ReadColumns(new RowReader(Connection.GetSchema("Columns", new string[] { catalog, schema, table })), keys, catalog, schema, table);
        }

        /// <summary>The columns of a table, only the named one when a column is given (the later form of IDataAccess that the cache data accesses override).</summary>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
            ColumnInfo[] columns = GetColumns(catalog, schema, table);
            return column == null ? columns : Array.FindAll(columns, c => string.Equals(c.GetColumnName(), column, StringComparison.OrdinalIgnoreCase));
        }

        public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            return new PrimaryKeyInfo[0];
        }

        public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
            return new ForeignKeyInfo[0];
        }

        public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            return new IndexInfo[0];
        }

        public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            return new SpInfo[0];
        }

        public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            return new SpParameterInfo[0];
        }

        public IDataStatement CreateStatement(SQLQuery query) {
            return new CacheStatement(DataConnection, query, commandTimeout);
        }

        /// <summary>Runs a statement whose output is not needed; its result and statement are closed (087's RealDbDataAccessBase.ExecuteNonQuery).</summary>
        protected internal void ExecuteNonQuery(SQLQuery query, QueryParameterCollection parameters, int behaviorType) {
            IDataStatement statement = null;
            IResultSet result = null;
            try {
                statement = CreateStatement(query);
                result = ExecuteQuery(statement, parameters, behaviorType);
            }
            finally {
                if (result != null) {
                    result.Close();
                }
                if (statement != null) {
                    statement.Close();
                }
            }
        }

        public virtual PreparedResult PrepareQuery(IDataStatement statement) {
            return null;
        }

        /// <summary>Runs the statement's text (BuildCommandText) with its parameters by name in the open transaction; the rows of a query come back read, else the count of rows it changed.</summary>
        public virtual IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            EnsureConnected();
            CacheStatement cacheStatement = statement as CacheStatement;
            using (DbCommand command = Connection.CreateCommand()) {
                command.CommandText = BuildCommandText(statement.GetQuery(), parameters ?? statement.GetQueryParameters());
                command.CommandTimeout = statement.GetTimeout();
                command.Transaction = transaction;
                if (statement.GetQuery().GetCommandType() == 4) {
                    command.CommandType = CommandType.StoredProcedure;
                }
                foreach (QueryParameter parameter in parameters ?? statement.GetQueryParameters() ?? QueryParameterCollection.Empty) {
                    if (parameter == null) {
                        continue;
                    }
                    DbParameter dbParameter = command.CreateParameter();
                    dbParameter.ParameterName = parameter.GetName();
                    dbParameter.Value = parameter.GetOriginalValue() ?? DBNull.Value;
                    command.Parameters.Add(dbParameter);
                }
                if (cacheStatement != null) {
                    cacheStatement.Command = command;
                }
                try {
                    using (DbDataReader reader = command.ExecuteReader()) {
                        if (reader.FieldCount == 0) {
                            return new RowsAffectedResultSet(reader.RecordsAffected);
                        }
                        ColumnInfo[] columns = new ColumnInfo[reader.FieldCount];
                        for (int i = 0; i < columns.Length; i++) {
                            columns[i] = new ColumnInfo(reader.GetName(i), GetDataType(reader.GetFieldType(i)), 0);
                        }
                        InMemoryResultSet result = new InMemoryResultSet(columns);
                        while (reader.Read()) {
                            object[] values = new object[columns.Length];
                            reader.GetValues(values);
                            for (int i = 0; i < values.Length; i++) {
                                if (values[i] is DBNull) {
                                    values[i] = null;
                                }
                            }
                            result.AddRow(values);
                        }
                        return result;
                    }
                } finally {
                    if (cacheStatement != null) {
                        cacheStatement.Command = null;
                    }
                }
            }
        }

        /// <summary>The text sent, in 087's order (ExecuteQuery, BuildQueryText): with QueryPassthrough the original text; else each
        /// statement of the text built by the statement text hook (BuildStatement, whose names lead to the dialect's build), a text
        /// that does not parse sent as written, joined by ";"; a procedure call (command type 4) by its text as written, passed
        /// to the procedure call hook WrapCallStatement (087's RewriteStoredProcedureText: the text as it is, unless overridden).</summary>
        private string BuildCommandText(SQLQuery query, QueryParameterCollection parameters) {
            SqlParser parser = query.GetQuery();
            if (StringUtil.ToBool(GetConnectionProperty("QueryPassthrough"), false)) {
                if (StringUtil.IsNullOrEmpty(parser.GetOriginal())) {
                    throw new ConnectorException(GetProviderName(), "The query string is empty.");
                }
                return parser.GetOriginal();
            }
            if (query.GetCommandType() == 4) {
                return WrapCallStatement(parser.GetOriginal(), parameters);
            }
            SqlParser[] parsers = parser.GetStatement() != null ? new SqlParser[] { parser } : SqlParser.ParseAll(parser.GetOriginal());
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < parsers.Length; i++) {
                text.Append(i == 0 ? "" : ";");
                text.Append(parsers[i].GetFailedParseException() == null && parsers[i].GetStatement() != null ? BuildStatement(parsers[i].GetStatement()) : parsers[i].GetOriginal());
            }
            LogQuery("Success build query string. SQL:" + text, DebugLevel);
            return text.ToString();
        }

        protected internal virtual string WrapCallStatement(string procedure, QueryParameterCollection parameters) { return procedure; }

        public virtual void CancelQuery(IDataStatement statement) {
            CacheStatement cacheStatement = statement as CacheStatement;
            if (cacheStatement != null && cacheStatement.Command != null) {
                cacheStatement.Command.Cancel();
            }
        }

        /// <summary>The connection id that the cache's log lines name (087's twin: Mt, GetUserConnectionId): the connection's userconnectionid, else empty.</summary>
        public string MI() {
            string id = DataConnection == null ? null : DataConnection.GetConnectionProperty("userconnectionid");
            return id ?? "";
        }

        /// <summary>The open transaction, null when none (087's GetTransaction): the writers begin one only when none is open.</summary>
        public DbTransaction Mh() {
            return transaction;
        }

        public void EnsureConnected() {
            if (Connection == null) {
                Connect();
            }
        }

        private string Property(string name, string fallback) {
            string value = DataConnection.GetConnectionProperty(name);
            return StringUtil.IsNullOrEmpty(value) ? DataConnection.GetConnectionProperty(fallback) : value;
        }

        /// <summary>A statement on the cache database: its query, parameters and time-out, and the command while it runs, for CancelQuery.</summary>
        private sealed class CacheStatement : IDataStatement {
            private IDataConnection connection;
            private SQLQuery query;
            private QueryParameterCollection parameters;
            private int timeout;
            private bool passThrough;
            private bool disableThreading;
            internal DbCommand Command;

            public CacheStatement(IDataConnection connection, SQLQuery query, int timeout) {
                this.connection = connection;
                this.query = query;
                this.timeout = timeout;
            }

            public IDataConnection GetConnection() { return connection; }
            public string GetUserStatementId() { return query == null ? null : query.GetQueryId(); }
            public int GetTimeout() { return timeout; }
            public void SetTimeout(int timeout) { this.timeout = timeout; }
            public bool GetQueryPassThrough() { return passThrough; }
            public void SetQueryPassThrough(bool passThrough) { this.passThrough = passThrough; }
            public SQLQuery GetQuery() { return query; }
            public void SetQuery(SQLQuery query) { this.query = query; }
            public QueryParameterCollection GetQueryParameters() { return parameters; }
            public void SetQueryParameters(QueryParameterCollection parameters) { this.parameters = parameters; }
            public void Close() { Command = null; }
            public void SetDisableThreading(bool disableThreading) { this.disableThreading = disableThreading; }
            public bool GetDisableThreading() { return disableThreading; }
        }
    }
}
