using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class SqliteDialect : SqliteDatabaseProvider {
        public SqliteDialect(EvdeFen.Sql.IDataConnection connection) : base(connection) {
        }
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            EnsureConnected();
            LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccessBase.DebugLogLevel);
            string sql = "PRAGMA table_info('" + (table == null ? null : table.Replace("'", "''")) + "')";
            DataRowCursor cursor = ExecuteSimpleQuery(sql, (EvdeFen.Sql.QueryParameterCollection)null);
            // An empty key list is passed in, so no key names are supplied from here.
            return this.ReadColumns2(cursor, new ItemList<string>(), catalog, schema, table);
        }
        protected internal override string GetProviderName() {
            return "DotNetCoreSqlite";
        }
        protected internal override EvdeFen.Sql.TableInfo[] ReadTableInfos(string catalog, string schema, bool includeViews) {
            EnsureConnected();
            LogQuery(StringUtil2.QG("Invoking getTables({0}, {1})", new string[]{catalog, schema}), RealDbDataAccessBase.DebugLogLevel);
            // Only rows of type 'table' are selected, so views are not listed by this query.
            // includeViews is passed on to ReadTables unchanged.
            string sql = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
            DataRowCursor cursor = ExecuteSimpleQuery(sql, (EvdeFen.Sql.QueryParameterCollection)null);
            return ReadTables(cursor, catalog, schema, includeViews);
        }
        public static bool IsSqliteProvider(string providerName) {
            return !StringUtil2.ge(providerName) && (StringUtil2.cF(providerName, "sqlite") || StringUtil2.cF(providerName, "Microsoft.Data.Sqlite"));
        }
        protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties) {
            // The provider is looked up by name, whatever arguments are given.
            return DataProvider.GetProvider("Microsoft.Data.Sqlite");
        }
    }
}
