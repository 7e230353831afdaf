// ProviderResult, the cache database's dialect that ChangeCaptureAccess asks its subclass for (aox), like 087's
// DataProvider: its abstract members in 087's order under the names SqlAnywhereInfo overrides (ProviderName, TinyInt-,
// Bit-, Int-, BigInt-, FloatTypeName, MaxPrecision, Time-, DateTime-, TextTypeName, StringTypeName, SupportsIdentity,
// IsUnicodeDefault, SupportsLastInsertId, RenameTableSql, CloneProvider), GetDialect and GetRebuildOptions (Je), and
// GetProvider under the four names its callers use. 087's registered dialects (SQL Server, SQLite, MySQL, Oracle, ...)
// have no twin in 089, so every name takes the two fallbacks of 087's GetProvider: NamedGenericDialect for
// System.Data.CData.* names, else ConfiguredNamedDialect.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ProviderResult {
        private RebuildOptions rebuildOptions;

        public abstract string GetProviderName();
        public abstract string GetOpenQuote();
        public abstract string GetCloseQuote();
        public abstract string GetCatalogSeparator();
        public abstract string GetSchemaSeparator();
        public abstract string GetIdentifierEscape();
        protected internal abstract int GetMaxIdentifierLength();
        public abstract string GetTableAliasPrefix();
        public abstract string GetProcedurePrefix();
        public abstract string GetCommentPrefix();
        public abstract string FormatTypeName(bool flag, int size);
        public abstract bool SupportsCatalogs();
        public abstract bool SupportsSchemas();
        public abstract bool SupportsProcedures();
        public abstract string QualifyName(string schema, string name);
        protected internal abstract ProviderResult CreateCopy();

        /// <summary>The identifier quoting (087's IdentifierFormat); parameters are "@{0}", neither colon parameters nor sequences.</summary>
        protected virtual string IdentifierFormat() { return "\"{0}\""; }

        public virtual Dialect GetDialect() { return null; }

        /// <summary>Built once, on first use, from the members above.</summary>
        public virtual RebuildOptions GetRebuildOptions() {
            if (rebuildOptions == null) {
                rebuildOptions = new RebuildOptions(IdentifierFormat(), "@{0}", SupportsCatalogs(), SupportsSchemas(), SupportsProcedures(), false, false, false);
            }
            return rebuildOptions;
        }

        public RebuildOptions Je() { return GetRebuildOptions(); }

        public static ProviderResult GetProvider(string name) {
            return name.StartsWith("System.Data.CData.") ? new NamedGeneric(name) : new ConfiguredNamed(name);
        }

        public static ProviderResult o(string name) { return GetProvider(name); }
        public static ProviderResult Create(string name) { return GetProvider(name); }
        public static ProviderResult CreateAnsi(string name) { return GetProvider(name); }
        public static ProviderResult FromProvider(string name) { return GetProvider(name); }

        /// <summary>087's NamedGenericDialect: [ ] quotes, no dialect of its own.</summary>
        private sealed class NamedGeneric : ProviderResult {
            private readonly string providerName;
            public NamedGeneric(string name) { providerName = name; }
            public override string GetProviderName() { return providerName; }
            public override string GetOpenQuote() { return "SMALLINT"; }
            public override string GetCloseQuote() { return "BIT"; }
            public override string GetCatalogSeparator() { return "INTEGER"; }
            public override string GetSchemaSeparator() { return "BIGINT"; }
            public override string GetIdentifierEscape() { return "DOUBLE"; }
            protected internal override int GetMaxIdentifierLength() { return 0; }
            public override string GetTableAliasPrefix() { return "TIME"; }
            public override string GetProcedurePrefix() { return "TIMESTAMP"; }
            public override string GetCommentPrefix() { return "BINARY"; }
            public override string FormatTypeName(bool flag, int size) { return "BINARY(" + size + ")"; }
            public override bool SupportsCatalogs() { return true; }
            public override bool SupportsSchemas() { return true; }
            public override bool SupportsProcedures() { return true; }
            public override string QualifyName(string schema, string name) { return null; }
            protected internal override ProviderResult CreateCopy() { return new NamedGeneric(providerName); }
            protected override string IdentifierFormat() { return "[{0}]"; }
        }

        /// <summary>087's ConfiguredNamedDialect: " " quotes (its SqlStandardDialect, which 089 does not hold, is not given).</summary>
        private sealed class ConfiguredNamed : ProviderResult {
            private readonly string providerName;
            public ConfiguredNamed(string name) { providerName = name; }
            public override string GetProviderName() { return providerName; }
            public override string GetOpenQuote() { return "SMALLINT"; }
            public override string GetCloseQuote() { return "BOOLEAN"; }
            public override string GetCatalogSeparator() { return "INTEGER"; }
            public override string GetSchemaSeparator() { return "BIGINT"; }
            public override string GetIdentifierEscape() { return "DOUBLE PRECISION"; }
            protected internal override int GetMaxIdentifierLength() { return 255; }
            public override string GetTableAliasPrefix() { return "TIME"; }
            public override string GetProcedurePrefix() { return "TIMESTAMP"; }
            public override string GetCommentPrefix() { return "CLOB(4294967295)"; }
            public override string FormatTypeName(bool flag, int size) { return "VARCHAR(" + size + ")"; }
            public override bool SupportsCatalogs() { return true; }
            public override bool SupportsSchemas() { return false; }
            public override bool SupportsProcedures() { return true; }
            public override string QualifyName(string schema, string name) { return null; }
            protected internal override ProviderResult CreateCopy() { return new ConfiguredNamed(providerName); }
        }
    }
}
