// ChangeCaptureAccess's SQL dialect and rebuild options, like 087's RealDbDataAccessBase (SqlDialect, CreateDialect,
// CreateRebuildOptions, GetConnectionProperty, BuildTableName, QuoteIdentifier, MaxIdentifierLength, TruncateName, TruncateTable,
// CreateTypeMappings): aox, the dialect
// that Connect asks the subclass for (its hook, CreateDialect in 087, has six names in the subclasses: each maps to the
// next in one line); rebuildOptions, the dialect's options with the two identifier case flags of the connection, set
// once the connection is open (GetRebuildOptions as Oracle and Vertica name the hook, CreateRebuildOptions as Redshift
// does, Mr as the bulk writers call it); maxIdentifierLength, the longest table name, none (-1) until a subclass sets it,
// and the names cut to it (TruncateIdentifier, TruncateTableName); typeMappings, the cache database's types; b, the
// query modifier that may rewrite a statement before it is built (087's QueryModifier, made by CreateQueryModifier on
// connect: its hook has five names in the subclasses (CreateTableFilter SQL Anywhere's), each maps to the next, none without one).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal ProviderResult aox;
        protected internal ObjectList typeMappings;
        protected internal RebuildOptions rebuildOptions;
        protected internal int maxIdentifierLength = -1;
        protected internal SqlNameNormalizer b;

        protected internal virtual SqlNameNormalizer CreateMetadataReader() { return CreateSqlDialect(); }
        protected internal virtual SqlNameNormalizer CreateSqlDialect() { return CreateQueryRewriter(); }
        protected internal virtual SqlNameNormalizer CreateQueryRewriter() { return CreateQueryVisitor(); }
        protected internal virtual SqlNameNormalizer CreateQueryVisitor() { return CreateTableFilter(); }
        protected internal virtual SqlNameNormalizer CreateTableFilter() { return null; }

        protected internal virtual ProviderResult GetConnectionInfo(string providerName, string connectionString, KeyValueMap<string, string> properties) { return GetSettings(providerName, connectionString, properties); }
        protected internal virtual ProviderResult GetSettings(string providerName, string connectionString, KeyValueMap<string, string> properties) { return ParseObjectName(providerName, connectionString, properties); }
        protected internal virtual ProviderResult ParseObjectName(string providerName, string connectionString, KeyValueMap<string, string> properties) { return GetConnectionFactory(providerName, connectionString, properties); }
        protected internal virtual ProviderResult GetConnectionFactory(string providerName, string connectionString, KeyValueMap<string, string> properties) { return CreateDataSource(providerName, connectionString, properties); }
        protected internal virtual ProviderResult CreateDataSource(string providerName, string connectionString, KeyValueMap<string, string> properties) { return GetProviderFactory(providerName, connectionString, properties); }
        protected internal virtual ProviderResult GetProviderFactory(string providerName, string connectionString, KeyValueMap<string, string> properties) { return ProviderResult.o(providerName); }

        /// <summary>The cache database's types (TypeMapping rows), made once the connection is open; the subclasses name the hook four ways, each maps to the next. The default is 087's list.</summary>
        protected internal virtual ObjectList CreateTypeMappings() { return GetTypeMappings(); }
        protected internal virtual ObjectList GetTypeMappings() { return GetDataTypeMappings(); }
        protected internal virtual ObjectList GetDataTypeMappings() { return CreateDataTypeMap(); }
        protected internal virtual ObjectList CreateDataTypeMap() {
            ObjectList mappings = new ObjectList();
            mappings.Add(new TypeMapping { D = "VARCHAR", V = 16, U = 4000, W = "VARCHAR", J = null, H = "VARCHAR", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "BIT", V = 3, U = 1, W = "BIT", J = null, H = "BIT", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "BINARY", V = 1, U = int.MaxValue, W = "BINARY({0})", J = "length", H = "BINARY", A = false, Q = true });
            mappings.Add(new TypeMapping { D = "BIGINT", V = 12, U = 19, W = "BIGINT", J = null, H = "BIGINT", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "INTEGER", V = 11, U = 10, W = "INTEGER", J = null, H = "INTEGER", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "SMALLINT", V = 10, U = 5, W = "SMALLINT", J = null, H = "SMALLINT", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "FLOAT", V = 15, U = 24, W = "FLOAT", J = null, H = "FLOAT", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "DOUBLE", V = 8, U = 53, W = "DOUBLE", J = null, H = "DOUBLE", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "DECIMAL", V = 7, U = 38, W = "DECIMAL({0},{1})", J = "precision, scale", H = "DECIMAL", A = true, Q = false, C = "38", l = "0" });
            mappings.Add(new TypeMapping { D = "DATE", V = 5, U = 3, W = "DATE", J = null, H = "DATE", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "TIME", V = 17, U = 5, W = "TIME", J = null, H = "TIME", A = true, Q = true });
            mappings.Add(new TypeMapping { D = "TIMESTAMP", V = 6, U = 8, W = "TIMESTAMP", J = null, H = "TIMESTAMP", A = true, Q = true });
            return mappings;
        }

        /// <summary>The dialect's rebuild options, the case in which the cache stores identifiers read from the connection's properties (both false unless set).</summary>
        public virtual RebuildOptions GetRebuildOptions() {
            RebuildOptions options = aox.GetRebuildOptions();
            options.SetStoresLowercaseIdentifiers(StringUtil.ToBool(GetConnectionProperty("storeslowercaseidentifiers"), false));
            options.SetStoresUpperCaseIdentifiers(StringUtil.ToBool(GetConnectionProperty("storesuppercaseidentifiers"), false));
            return options;
        }

        public virtual RebuildOptions CreateRebuildOptions() { return GetRebuildOptions(); }

        public RebuildOptions Mr() { return CreateRebuildOptions(); }

        protected internal string GetConnectionProperty(string name) {
            return DataConnection == null ? null : DataConnection.GetConnectionProperty(name);
        }

        protected internal string OK(string name) { return GetConnectionProperty(name); }

        /// <summary>The table's name as the cache database writes it, after the connection is open.</summary>
        protected internal virtual string BuildTableName(SqlTable table) {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(rebuildOptions);
            return builder.BuildTable(table);
        }

        /// <summary>A name quoted with the rebuild options, after the connection is open.</summary>
        protected internal string QuoteIdentifier(string identifier) {
            return rebuildOptions.QuoteIdentifierWithDot(SqlFunctions.QuoteHelper.FormatIdentifier(identifier, rebuildOptions));
        }

        protected internal string CheckAndApplyStartEndQuotes(string identifier) { return QuoteIdentifier(identifier); }

        /// <summary>A name longer than maxLength (when above 0) cut and given "_" and 4 hex digits of its hash modulo 65535 (087's TruncateName).</summary>
        protected internal static string TruncateIdentifier(string name, int maxLength) {
            string result = name;
            if (maxLength > 0 && result.Length > maxLength) {
                string suffix = "_" + ((uint)result.GetHashCode() % 65535u).ToString("X4");
                result = result.Substring(0, Math.Max(0, maxLength - suffix.Length)) + suffix;
            }
            return result;
        }

        /// <summary>The table with its name cut by TruncateIdentifier, its other parts kept (087's TruncateTable).</summary>
        protected internal static SqlTable TruncateTableName(SqlTable table, int maxLength) {
            string name = table.GetName();
            if (name.Length > maxLength) {
                name = TruncateIdentifier(name, maxLength);
                return new SqlTable(table.GetCatalog(), table.GetSchema(), name, table.HasAlias() ? table.GetAlias() : null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
            }
            return table;
        }
    }
}
