// ChangeCaptureAccess's members under the readable names DriverDataAccess (CDataODataAccess.cs) and DatabricksDataAccess call,
// each where 087's twins (ReplicationDataAccess, DatabricksDataAccess over RealDbDataAccessBase) call the readable one:
// WrapGetCatalogs (ReadCatalogs, OX), WrapGetSchemas (its sys_schemas read, OZ), WrapGetColumns (ReadEvdeFenColumns: the
// driver's sys_tablecolumns, each row read by the column hook with the driver's fields, CreateColumnInfo(reader, catalog,
// schema, table, keys, extra columns): 087's ReadColumnInfoFromSchema), WrapGetPrimaryKeys (X), ImportForeignKeys (m),
// combineTables (ConcatTables), HasCapability and IsCapabilitySupported (HasDdlCapability and HasDmlCapability over the
// capability list), GetLogSource/GetLogName (the source 087's WriteLog gives the same lines), QualifyTable with
// mNamingContext (TruncateTable with MaxIdentifierLength), EnsureConnection, CreateConnection (the open connection),
// DefaultVerbosity (087's ErrorLogLevel, CreateCacheHandler's default), GetColumn (GetResolvedTable, vR), mRebuildOptions
// and tableRebuildOptions (RebuildOptions), _converter (the query modifier b), logWarning (WriteLog under a log module).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public static readonly int DefaultVerbosity = 1;

        protected internal int mNamingContext { get { return maxIdentifierLength; } }
        protected internal RebuildOptions mRebuildOptions { get { return rebuildOptions; } }
        protected internal RebuildOptions tableRebuildOptions { get { return rebuildOptions; } }
        protected internal SqlNameNormalizer _converter { get { return b; } }

        protected internal CatalogInfo[] WrapGetCatalogs(RowReader reader) { return OX(reader); }

        protected internal SchemaInfo[] WrapGetSchemas(string catalog) { return OZ(catalog); }

        protected internal PrimaryKeyInfo[] WrapGetPrimaryKeys(string catalog, string schema, string table) { return X(catalog, schema, table); }

        protected internal ForeignKeyInfo[] ImportForeignKeys(string catalog, string schema, string table, int type) { return m(catalog, schema, table, type); }

        protected internal static TableInfo[] combineTables(TableInfo[] tables, TableInfo[] views) {
            TableInfo[] all = new TableInfo[tables.Length + views.Length];
            tables.CopyTo(all, 0);
            views.CopyTo(all, tables.Length);
            return all;
        }

        /// <summary>The driver's columns of sys_tablecolumns (catalog, schema and table as parameters, the table name cut to the
        /// longest name); the key columns read first when the fetch flag anq is set and a table is named.</summary>
        protected internal ColumnInfo[] WrapGetColumns(string catalog, string schema, string table) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            string sql = "SELECT * FROM sys_tablecolumns" + SysFilter(parameters, "", catalog, schema, table, null);
            ItemList2<string> keys = (aoe & anq) > 0 && !string.IsNullOrEmpty(table) ? GetPrimaryKeyColumns(catalog, schema, table) : null;
            ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
            RowReader reader = u(sql, parameters);
            try {
                while (reader.Read()) {
                    ColumnInfo column = CreateColumnInfo(reader, catalog, schema, table, keys, null);
                    if (column != null) {
                        columns.Add(column);
                    }
                }
            } finally {
                reader.Close();
            }
            LogQuery("Success getEvdeFenColumnInfos. Count:" + columns.Count, DebugLevel);
            return columns.ToArray();
        }

        /// <summary>Whether the capability list holds each DDL statement asked (1 CREATE, 2 ALTER, 4 DROP; another bit, no).</summary>
        protected internal bool HasCapability(int flags) { return HasStatements(flags, "CREATE", "ALTER", "DROP"); }

        /// <summary>Whether the capability list holds each DML statement asked (1 INSERT, 2 UPDATE, 4 DELETE, 8 UPSERT, 16 MERGE).</summary>
        protected internal bool IsCapabilitySupported(int flags) { return HasStatements(flags, "INSERT", "UPDATE", "DELETE", "UPSERT", "MERGE"); }

        private bool HasStatements(int flags, params string[] statements) {
            string[] list = GetCapabilities().capabilities;
            if (list == null) {
                return true;
            }
            for (int bit = 0; flags > 0; bit++, flags >>= 1) {
                if ((flags & 1) > 0 && (bit >= statements.Length || !Array.Exists(list, s => string.Equals(s, statements[bit], StringComparison.OrdinalIgnoreCase)))) {
                    return false;
                }
            }
            return true;
        }

        protected internal string GetLogSource() { return "[" + MI() + "|Q-Id]\t[SQL |Cache ] "; }

        protected internal string GetLogName() { return GetLogSource(); }

        protected internal void logWarning(int level, ILogModule module, string message) { y(level, module, message); }

        protected internal static SqlTable QualifyTable(SqlTable table, int maxLength) { return vd(table, maxLength); }

        protected internal void EnsureConnection() { EnsureConnected(); }

        protected internal System.Data.Common.DbConnection CreateConnection() { return Connection; }

        protected internal static SqlTable GetColumn(SqlStatement statement, int index) { return vR(statement, index); }
    }
}
