// SqlRebuildBase, the ODBC cache data access that ConnectionPool makes for "System.Data.Odbc" (in its CACHE_AUTRES_PILOTES
// branch) and SqlRebuildConfig refines, whose readable twin is 087's OdbcDialect (088's OdbcProvider): no catalogs
// or schemas of its own, tables and views from the ODBC schema collections, paging written as OFFSET/FETCH after the built
// SELECT, "?" parameters. Procedures and type names keep ChangeCaptureAccess's defaults.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class SqlRebuildBase : ChangeCaptureAccess {
        // 087's OdbcDialect(connection)
        public SqlRebuildBase(IDataConnection connection) : base(connection) {
        }

        // 087's OdbcDialect.CreateException: the provider is ODBC's (case ignored), never an empty name
        public static bool IsSupportedProvider(string providerName) {
            return !string.IsNullOrEmpty(providerName) && string.Equals(providerName, "System.Data.Odbc", System.StringComparison.OrdinalIgnoreCase);
        }

        // 087's OdbcDialect.GetCatalogs
        public override CatalogInfo[] GetCatalogs() { return new CatalogInfo[0]; }

        // 087's OdbcDialect.GetSchemas
        public override SchemaInfo[] GetSchemas(string catalog) { return new SchemaInfo[0]; }

        // 087's OdbcDialect.ReadTableInfos: the Tables or Views collection, any name
        protected internal override TableInfo[] GetTableInfos(string catalog, string schema, bool isTable) {
            return ReadTables(new RowReader(Connection.GetSchema(isTable ? "Tables" : "Views", new string[] { catalog, schema, null })), catalog, schema, isTable);
        }

        // 087's OdbcDialect.GetCatalogName2
        protected internal override string ReadCatalogName(RowReader reader) { return reader.GetString("TABLE_CAT"); }

        // 087's OdbcDialect.GetSchemaName2
        protected internal override string ReadSchemaName(RowReader reader) { return reader.GetString("TABLE_SCHEM"); }

        // 087's OdbcDialect.BuildStatementText: limit 10 and offset 20 give "... OFFSET 20 ROWS FETCH FIRST 10 ROWS ONLY"
        public override string BuildSqlText(SqlStatement statement) {
            SqlSelectStatement select = statement as SqlSelectStatement;
            if (select == null) {
                return base.BuildSqlText(statement);
            }
            SqlBuilder builder = aox == null ? SqlBuilder.CreateBuilder() : SqlBuilder.CreateBuilder(aox.GetDialect());
            builder.SetBuildOptions(rebuildOptions);
            string text = builder.Build(select);
            if (select.GetOffsetExpr() != null) {
                text += " OFFSET " + select.GetOffset() + " ROWS";
            }
            if (select.GetLimitExpr() != null) {
                text += " FETCH FIRST " + select.GetLimit() + " ROWS ONLY";
            }
            return text;
        }

        // 087's OdbcDialect.CreateRebuildOptions: "?" parameters, no LIMIT or OFFSET (BuildSqlText pages itself)
        public override RebuildOptions CreateRebuildOptions() {
            RebuildOptions options = base.CreateRebuildOptions();
            options.SetParaNamePattern("?");
            options.SetUseLimit(false);
            options.SetUseOffset(false);
            return options;
        }

        // 087's OdbcDialect.GetProviderName
        public override string GetProviderName() { return "ODBC"; }

        // 087's OdbcDialect.ConvertValue: the value as read
        public override object ConvertValue(object value, int dataType, int length) { return value; }
    }

    internal partial class SqlRebuildConfig {
        // 087's BacktickSqlDialect(connection): the connection passed on to the ODBC access
        public SqlRebuildConfig(IDataConnection connection) : base(connection) {
        }
    }
}
