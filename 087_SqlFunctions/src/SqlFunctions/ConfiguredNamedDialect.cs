/*
 * Describes a provider whose name is supplied at construction, mapping logical types to standard
 * SQL names such as TIMESTAMP, DOUBLE PRECISION, BOOLEAN and CLOB, and quoting identifiers with
 * the double-quote format. GetDialect creates a SqlStandardDialect on first use, sets this
 * provider's rebuild options on it at that moment, and then keeps returning the same object.
 * CloneProvider builds a fresh instance with the same resolved name, so the copy creates its own
 * dialect when first asked.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// 
    /// this class is responsible for Apache DERBY specific data type metadata.
    /// 
    /// </summary>
    internal class ConfiguredNamedDialect : DataProvider
    {
        /// <summary>
        /// Null until the first GetDialect call. SetRebuildOptions is applied only once, when the
        /// dialect is created.
        /// </summary>
        private EvdeFen.Sql.Dialect dialect;
        /// <summary>
        /// 
        /// Create the DataTypeInfo for use with the Derby driver.
        /// 
        /// </summary>
        /// <param name="dotNetAssemblyName">
        /// 
        /// The provider name.
        /// 
        /// </param>
        public ConfiguredNamedDialect(String dotNetAssemblyName)
        {
            SetProviderName(dotNetAssemblyName);
        }

        public override bool SupportsIdentity()
        {
            return true;
        }
        public override bool IsUnicodeDefault()
        {
            return false;
        }
        public override bool SupportsLastInsertId() {
            return true;
        }
        public override string IdentifierFormat()
        {
            return "\"{0}\"";
        }
        public override string QuoteIdentifier(string schemaName)
        {
            string sqlidentifQuote = IdentifierFormat();
            // The open and close quotes are the first and last characters of the format, both a
            // double quote here. The name is passed through QuoteHelper.d with that pair and then
            // placed into the format.
            String openQuote = sqlidentifQuote[0].ToString();
            String closeQuote = sqlidentifQuote[sqlidentifQuote.Length-1].ToString();
            string quoted = QuoteHelper.d(schemaName, openQuote, closeQuote);
            return String.Format(sqlidentifQuote, quoted);
        }

        public override Dialect GetDialect()
        {
            if (dialect == null)
            {
                SqlStandardDialect standardDialect = new SqlStandardDialect();
                standardDialect.SetRebuildOptions(GetRebuildOptions());
                dialect = standardDialect;
            }
            return dialect;
        }
        public override string ProviderName()
        {
            return ResolvedProviderName();
        }
        public override string DateTimeTypeName() {
          return "TIMESTAMP";
        }
        public override string TimeTypeName() {
          return "TIME";
        }

        public override string FloatTypeName() {
          return "DOUBLE PRECISION";
        }

        public override string BigIntTypeName() {
          return "BIGINT";
        }

        public override string IntTypeName() {
          return "INTEGER";
        }

        public override string TinyIntTypeName() {
          return "SMALLINT";
        }

        public override string BitTypeName() {
          return "BOOLEAN";
        }

        public override string TextTypeName() {
          return "CLOB(4294967295)";
        }

        /// <summary>
        /// wideChars is ignored and maxLength is written as given; for example, 50 gives
        /// VARCHAR(50).
        /// </summary>
        public override string StringTypeName(bool wideChars, int maxLength) {
          return "VARCHAR(" + maxLength + ")";
        }

        /// <summary>
        /// Returning null rather than SQL text means this provider offers no rename statement.
        /// </summary>
        public override string RenameTableSql(string tableName, string newName)
        {
            return null;
        }

        protected internal override int MaxPrecision()
        {
            return 255;
        }

        protected internal override DataProvider CloneProvider()
        {
            return new ConfiguredNamedDialect(ResolvedProviderName());
        }
    } // class ConfiguredNamedDialect
} // namespace SqlFunctions
