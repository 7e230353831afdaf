// ChangeCaptureAccess, the base of the cache data accesses that ConnectionPool makes (Redshift, Vertica,
// Oracle, Databricks, Snowflake, MySQL, ...): the driver's twin of 087's RealDbDataAccessBase, written from
// its callers after that readable twin. It is the connection to the cache database (CacheConnection): an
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

        /// <summary>The tables and views of the connection's "Tables" collection, a null type list meaning both; the name is compared without case.</summary>
        public virtual TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            EnsureConnected();
            System.Collections.Generic.List<TableInfo> tables = new System.Collections.Generic.List<TableInfo>();
            foreach (DataRow row in Connection.GetSchema("Tables").Rows) {
                string type = Text(row, "TABLE_TYPE") ?? "TABLE";
                bool isView = type.IndexOf("VIEW", StringComparison.OrdinalIgnoreCase) >= 0;
                string kind = isView ? "VIEW" : "TABLE";
                if ((types == null || Array.Exists(types, t => string.Equals(t, kind, StringComparison.OrdinalIgnoreCase)))
                    && Matches(Text(row, "TABLE_CATALOG"), catalog) && Matches(Text(row, "TABLE_SCHEMA"), schema) && Matches(Text(row, "TABLE_NAME"), table)) {
                    tables.Add(new TableInfo(Text(row, "TABLE_CATALOG"), Text(row, "TABLE_SCHEMA"), Text(row, "TABLE_NAME"), kind, null, null, false, null));
                }
            }
            return tables.ToArray();
        }

        /// <summary>The columns of a table from the connection's "Columns" collection, in their ordinal order; a column named in
        /// the primary key list (GetPrimaryKeyColumns, as 087's GetColumns reads GetPrimaryKeyNames first) is a key.</summary>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            EnsureConnected();
            ItemList2<string> keys = GetPrimaryKeyColumns(catalog, schema, table);
            DataTable rows = Connection.GetSchema("Columns");
            System.Collections.Generic.List<ColumnInfo> columns = new System.Collections.Generic.List<ColumnInfo>();
            foreach (DataRow row in rows.Select("", rows.Columns.Contains("ORDINAL_POSITION") ? "ORDINAL_POSITION" : "")) {
                if (Matches(Text(row, "TABLE_CATALOG"), catalog) && Matches(Text(row, "TABLE_SCHEMA"), schema) && Matches(Text(row, "TABLE_NAME"), table)) {
                    int size, precision, scale;
                    int.TryParse(Text(row, "CHARACTER_MAXIMUM_LENGTH"), out size);
                    int.TryParse(Text(row, "NUMERIC_PRECISION"), out precision);
                    int.TryParse(Text(row, "NUMERIC_SCALE"), out scale);
                    bool nullable = !string.Equals(Text(row, "IS_NULLABLE"), "NO", StringComparison.OrdinalIgnoreCase);
                    columns.Add(new ColumnInfo(columns.Count, Text(row, "TABLE_CATALOG"), Text(row, "TABLE_SCHEMA"), Text(row, "TABLE_NAME"), Text(row, "COLUMN_NAME"),
                        GetDataTypeCode(Text(row, "DATA_TYPE")), size, precision, scale, false, false, false, nullable, false, keys.Contains(Text(row, "COLUMN_NAME")), false, null, null, null));
                }
            }
            return columns.ToArray();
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

        /// <summary>Runs the statement's text with its parameters by name in the open transaction; the rows of a query come back read, else the count of rows it changed.</summary>
        public virtual IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            EnsureConnected();
            CacheStatement cacheStatement = statement as CacheStatement;
            using (DbCommand command = Connection.CreateCommand()) {
                command.CommandText = statement.GetQuery().GetQuery().GetOriginal();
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

        private static string Text(DataRow row, string column) {
            return row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? Convert.ToString(row[column]) : null;
        }

        private static bool Matches(string value, string filter) {
            return StringUtil.IsNullOrEmpty(filter) || string.Equals(value, filter, StringComparison.OrdinalIgnoreCase);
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
