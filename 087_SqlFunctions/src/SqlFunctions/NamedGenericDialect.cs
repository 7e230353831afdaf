/*
 * Describes a provider whose name is chosen by the caller, with fixed type names and no change to
 * DbType values or to values themselves. SQL is rebuilt by the builder looked up under the name
 * Sqlite, using this provider's rebuild options, while GetDialect returns null. CloneProvider
 * copies only the provider name.
 */
using System;
using System.Data;

using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class NamedGenericDialect: DataProvider
    {
        /// <summary>
        /// Set once, in the constructor. ProviderName and CloneProvider return it unchanged,
        /// including a null value.
        /// </summary>
        private String providerName;

        public NamedGenericDialect(String dotNetAssemblyName)
        {
            providerName = dotNetAssemblyName;
        }
        public override string ProviderName()
        {
            return providerName;
        }
        public override string TinyIntTypeName()
        {
            return "SMALLINT";
        }
        public override string BitTypeName()
        {
            return "BIT";
        }
        public override string IntTypeName()
        {
            return "INTEGER";
        }
        public override string BigIntTypeName()
        {
            return "BIGINT";
        }
        public override string FloatTypeName()
        {
            return "DOUBLE";
        }
        public override string TimeTypeName()
        {
            return "TIME";
        }
        public override string DateTypeName()
        {
            return "DATE";
        }
        public override string DateTimeTypeName()
        {
            return "TIMESTAMP";
        }
        public override string TextTypeName()
        {
            return "BINARY";
        }
        public override string StringTypeName(bool wideChars, int maxLength)
        {
            // wideChars is not used. The pattern and the length are both handed to StringUtil2.QG.
            return StringUtil2.QG("{0}({1})", new string[]{"BINARY", maxLength.ToString()});
        }
        public override string DecimalTypeName(int precision, int scale)
        {
            // Precision and scale are passed as text to StringUtil2.QG together with the pattern,
            // whatever their values.
            return StringUtil2.QG("{0}({1}, {2})", new string[]{"DECIMAL", precision.ToString(), scale.ToString()});
        }
        public override bool SupportsIdentity()
        {
          return true;
        }
        public override bool IsUnicodeDefault()
        {
          return true;
        }
        public override bool SupportsLastInsertId() {
            return true;
        }
        public override string IdentifierFormat()
        {
            return "[{0}]";
        }
        /// <summary>
        /// Every DbType maps to itself.
        /// </summary>
        public override System.Data.DbType MapDbType(System.Data.DbType kind)
        {
            return kind;
        }
        public override object ConvertValue(Object value,System.Data.DbType type) 
        {
            return value;
        }

        public override string BuildSql(EvdeFen.Sql.SqlParser parser) 
        {
            // The builder is looked up by name rather than through GetDialect, which returns null
            // in this class.
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder("Sqlite");
            sqlBuilder.SetBuildOptions(GetRebuildOptions());
            return sqlBuilder.Build(parser.GetStatement());
        }

        protected internal override DataProvider CloneProvider()
        {
            return new NamedGenericDialect(providerName);
        }

        protected internal override int MaxPrecision()
        {
            return 0;
        }

        /// <summary>
        /// Returning null means no rename statement is offered.
        /// </summary>
        public override string RenameTableSql(string tableName, string newName)
        {
            return null;
        }

        public override Dialect GetDialect()
        {
            return null;
        }
    } // class NamedGenericDialect
} // namespace SqlFunctions
