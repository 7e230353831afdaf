// ChangeCaptureAccess's reads of a data source that describes itself in sys_ tables (the MySQL-protocol data access,
// DataAccessBase) and other members of 087's RealDbDataAccessBase, under the short names the cache data accesses call at the
// places where 087's twins (MySqlDataAccess, RedshiftMetadata, OracleDatabase) call the readable ones: OZ the schemas of
// sys_schemas (087's MySqlDataAccess.GetSchemas), X the keys of sys_primarykeys (ReadEvdeFenPrimaryKeys), m those of
// sys_foreignkeys (ReadEvdeFenForeignKeys), ForeignKeyColumn (DataSourceDescriptor as MySqlDataAccess's foreign columns:
// the column v and the catalog d, schema X, table o and column U it references), aoe/C() the connection's fetch flags
// (ConnectionIdNumber/GetConnectionId; anq PrimaryKeyFetchFlag, anr FetchFlag2), ant/anu the READ and WRITE lock flags,
// vI TruncateName, MJ QuerySysConnectionInfo (the catalog and schema properties named by sys_options), the hook that reads
// them (GetKeywords in DataAccessBase, GetCatalogAndSchemaNames in Redshift: 087's GetSysConnectionInfo), B() the open
// connection, dataConnection the data connection, GetDelegateAccess 087's GetParent, aoa (dateTimeSetting) 087's StoreGmtDateTime with i (ReadDateTime) its ReadDateTimeValue, vR GetResolvedTable,
// GetServerVersion (o() as OracleVersion, aon OracleConnector's kept one), j GetColumns, p ReadColumns, bI the type-name
// hook, bL GetTempTableKeyword, OE CreateException, vv/K ToStringOrDefault/ToInt16OrDefault, and L, ExecuteNonQuery with the log level of a failure (aoh, error) and whether it is thrown again.
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public static readonly int anq = 1;
        public static readonly int anr = 2;
        public static readonly int ant = 1;
        public static readonly int anu = 2;
        protected internal static readonly int aoh = 1;

        /// <summary>The fetch flags of this connection (anq: primary keys read with the columns; anr: foreign keys), none unless a subclass sets them.</summary>
        protected internal int aoe;
        /// <summary>Date-times read as UTC (the connection's storegmtdatetime, read on open).</summary>
        protected internal bool aoa;
        private Version serverVersion;

        protected internal bool dateTimeSetting { get { return aoa; } }

        /// <summary>The server version read by OracleConnector.GetVersion, kept once read.</summary>
        protected internal OracleVersion aon;

        public OracleVersion o() { Version version = GetServerVersion(); return new OracleVersion(version.Major, version.Minor); }

        /// <summary>The columns of a table through the hook chain of 087's GetColumns(catalog, schema, table), as Redshift and
        /// OracleConnector call their base at the place where 087's twins call base.GetColumns.</summary>
        protected internal ColumnInfo[] j(string catalog, string schema, string table) { return GetColumns(catalog, schema, table); }

        protected internal ColumnInfo[] p(RowReader reader, ItemList2<string> keys, string catalog, string schema, string table) { return ReadColumns(reader, keys, catalog, schema, table); }

        protected internal int bI(string typeName) { return GetDataTypeCode(typeName); }

        protected internal string bL(bool temporary) { return GetTempTableKeyword(temporary); }

        /// <summary>An error of this data access (087's CreateException: the provider's name and "DataAccess" its source).</summary>
        protected internal ConnectorException OE(string message) { return new ConnectorException(GetProviderName() + "DataAccess", message); }

        public static string vv(object value, string defaultValue) { return value == null || value == DBNull.Value ? defaultValue : Convert.ToString(value); }

        public static short K(object value, short defaultValue) { return value == null || value == DBNull.Value ? defaultValue : Convert.ToInt16(value); }

        public int C() { return aoe; }

        protected internal IDataConnection dataConnection { get { return DataConnection; } }

        /// <summary>The access a call is handed to (087's GetParent): none, the cache database is the end of the chain (GetNext) and no caller sets one.</summary>
        protected internal ChangeCaptureAccess GetDelegateAccess() { return null; }

        protected internal static string vI(string name, int maxLength) { return TruncateIdentifier(name, maxLength); }

        protected internal DbConnection B() { return Connection; }

        protected internal static SqlTable vR(SqlStatement statement, int index) {
            if (statement != null && index < statement.GetColumns().Size()) {
                SqlColumn column = statement.GetColumns().Get(index);
                return statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
            }
            return null;
        }

        protected internal object i(IDataReader reader, int index, bool asUtc) {
            object value = reader.GetValue(index);
            return asUtc && value is DateTime ? new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc) : value;
        }

        protected internal object ReadDateTime(IDataReader reader, int index, bool asUtc) { return i(reader, index, asUtc); }

        /// <summary>The server's version from the open connection's ServerVersion ("12.1.0" gives 12.1), read once.</summary>
        public Version GetServerVersion() {
            if (Connection == null) {
                throw new ConnectorException("RealDBException", "The connection is not open.");
            }
            if (serverVersion == null) {
                string[] parts = (Connection.ServerVersion ?? "").Split('.');
                int major, minor;
                int.TryParse(parts[0], out major);
                int.TryParse(parts.Length > 1 ? parts[1] : "0", out minor);
                serverVersion = new Version(major, minor);
            }
            return serverVersion;
        }

        protected internal void L(SQLQuery query, QueryParameterCollection parameters, int behavior, int failureLevel, bool rethrow) {
            try {
                ExecuteNonQuery(query, parameters, behavior);
            } catch (Exception e) {
                LogQuery("Failed to execute " + query.GetQuery().GetOriginal() + ", " + e.Message + ".", failureLevel);
                if (rethrow) {
                    throw;
                }
            }
        }

        protected internal virtual string[] GetKeywords() { return GetCatalogAndSchemaNames(); }

        /// <summary>The catalog and schema of the connection, none here (087's GetSysConnectionInfo without its capability); the sys_ data accesses read them with MJ.</summary>
        protected internal virtual string[] GetCatalogAndSchemaNames() { return new string[2]; }

        /// <summary>sys_options names the connection properties that hold the catalog and schema ("catalog" and "schema" unless
        /// set); their values in sys_connection_properties, null when not there.</summary>
        protected internal string[] MJ() {
            string catalogProperty = "catalog";
            string schemaProperty = "schema";
            foreach (string[] row in ReadNameValues("select * from sys_options")) {
                if (string.Equals(row[0], "CatalogProperty", StringComparison.OrdinalIgnoreCase)) {
                    catalogProperty = string.IsNullOrEmpty(row[1]) ? catalogProperty : row[1];
                }
                if (string.Equals(row[0], "SchemaProperty", StringComparison.OrdinalIgnoreCase)) {
                    schemaProperty = string.IsNullOrEmpty(row[1]) ? schemaProperty : row[1];
                }
            }
            string[] names = new string[2];
            foreach (string[] row in ReadNameValues("select * from sys_connection_properties")) {
                if (string.Equals(row[0], catalogProperty, StringComparison.OrdinalIgnoreCase)) {
                    names[0] = string.IsNullOrEmpty(row[1]) ? null : row[1];
                } else if (string.Equals(row[0], schemaProperty, StringComparison.OrdinalIgnoreCase)) {
                    names[1] = string.IsNullOrEmpty(row[1]) ? null : row[1];
                }
            }
            return names;
        }

        private System.Collections.Generic.List<string[]> ReadNameValues(string sql) {
            System.Collections.Generic.List<string[]> rows = new System.Collections.Generic.List<string[]>();
            try {
                using (DbCommand command = Connection.CreateCommand()) {
                    command.CommandText = sql;
                    using (DbDataReader reader = command.ExecuteReader()) {
                        while (reader.Read()) {
                            rows.Add(new string[] { reader["Name"].ToString(), reader["Value"].ToString() });
                        }
                    }
                }
            } catch (Exception e) {
                LogQuery("Failed to get the " + sql.Substring(14) + " info, error message: " + e.Message, 3);
                throw;
            }
            return rows;
        }

        protected internal SchemaInfo[] OZ(string catalog) {
            return d(u("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG  FROM sys_schemas", null), catalog);
        }

        protected internal PrimaryKeyInfo[] X(string catalog, string schema, string table) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            string sql = "SELECT CatalogName, SchemaName, TableName, ColumnName, KeySeq, KeyName FROM sys_primarykeys" + SysFilter(parameters, "", catalog, schema, table, null);
            ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();
            RowReader reader = u(sql, parameters);
            try {
                while (reader.Read()) {
                    keys.Add(new PrimaryKeyInfo(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null));
                }
            } finally {
                reader.Close();
            }
            return keys.ToArray();
        }

        /// <summary>Type 1: the keys the table imports (its own names filtered); else those that reference it.</summary>
        protected internal ForeignKeyInfo[] m(string catalog, string schema, string table, int type) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            string sql = "SELECT CatalogName, SchemaName, TableName, ColumnName, PrimaryKeyName, ForeignKeyName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName, KeySeq, ForeignKeyType FROM sys_foreignkeys"
                + SysFilter(parameters, type == 1 ? "" : "Referenced", catalog, schema, table, type == 1 ? "FOREIGNKEY_TYPE_IMPORT" : "FOREIGNKEY_TYPE_EXPORT");
            ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();
            RowReader reader = u(sql, parameters);
            try {
                while (reader.Read()) {
                    keys.Add(new ForeignKeyInfo(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 7, null));
                }
            } finally {
                reader.Close();
            }
            return keys.ToArray();
        }

        private static string SysFilter(QueryParameterCollection parameters, string prefix, string catalog, string schema, string table, string keyType) {
            System.Text.StringBuilder where = new System.Text.StringBuilder();
            string[][] filters = { new[] { "CatalogName", "catalog", catalog }, new[] { "SchemaName", "schema", schema }, new[] { "TableName", "table", table } };
            foreach (string[] filter in filters) {
                if (filter[2] != null) {
                    where.Append(where.Length == 0 ? " WHERE " : " AND ").Append(" ").Append(prefix).Append(filter[0]).Append(" = @").Append(filter[1]);
                    parameters.Add(new QueryParameter(filter[1], filter[2]));
                }
            }
            if (keyType != null) {
                where.Append(where.Length == 0 ? " WHERE " : " AND ").Append(" ForeignKeyType = '").Append(keyType).Append("'");
            }
            return where.ToString();
        }

        internal sealed class ForeignKeyColumn {
            public string v;
            public string d;
            public string X;
            public string o;
            public string U;

            public ForeignKeyColumn(string column, string referencedCatalog, string referencedSchema, string referencedTable, string referencedColumn) {
                v = column;
                d = referencedCatalog;
                X = referencedSchema;
                o = referencedTable;
                U = referencedColumn;
            }
        }
    }

    /// <summary>A server's version (087's ServerVersion): the major number a, which every caller reads, and the minor one.</summary>
    internal sealed class OracleVersion {
        public readonly int a;
        public readonly int Minor;

        public OracleVersion(int major, int minor) {
            a = major;
            Minor = minor;
        }
    }
}
