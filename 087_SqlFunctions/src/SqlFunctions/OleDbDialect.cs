/*
 * Maps logical types to the type names of an Access-style OLE DB source and quotes identifiers
 * with square brackets. Integers of every size become LONG, decimals become CURRENCY, and narrow
 * strings longer than 255 characters become LONGTEXT. ConvertValue screens out DateTime values
 * before year 1753. SQL generation is handed to SqlServerProvider.BuildPagedSql with this
 * provider's rebuild options and dialect.
 */
using System;
using System.Data;
using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// 
    /// OLE DB data types for MSAccess ODBCDirect Driver.
    /// 
    /// </summary>
    internal class OleDbDialect : DataProvider
    {
        public override string BigIntTypeName()
        {
            return "DOUBLE";
        }
        public override string DateTypeName()
        {
            return "DATE";
        }
        public override string DateTimeTypeName()
        {
            return "DATETIME";
        }
        public override string DecimalTypeName(int precision, int scale)
        {
            // Every decimal becomes CURRENCY, whatever the precision and scale.
            return "CURRENCY";
        }
        protected internal override int MaxPrecision()
        {
            return 31;  
        }
        public override string FloatTypeName()
        {
            return "DOUBLE";
        }
        public override string IntTypeName()
        {
            return "LONG";
        }
        public override string TinyIntTypeName()
        {
            return "LONG";
        }
        public override string BitTypeName()
        {
            return "BIT";
        }
        public override string TextTypeName()
        {
            return "LONGTEXT";
        }
        public override string StringTypeName(bool wideChars, int maxLength)
        {
            // Short strings and every wide-character request get VARCHAR; only narrow strings over
            // 255 characters become LONGTEXT. For example, (false, 300) gives LONGTEXT, (true,
            // 300) gives VARCHAR(300), and (false, 255) gives VARCHAR(255).
            if (maxLength <= 255 || wideChars) {
                return "VARCHAR(" + maxLength + ")";
            }
            return "LONGTEXT";
        }
        public override string TimeTypeName()
        {
            return "DATETIME";
        }
        public override string ProviderName()
        {
            return "System.Data.OleDb";
        }
        public override string IdentifierFormat()
        {
            return "[{0}]";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new OleDbDialect();
        }
        public override object ConvertValue(object value, DbType type)
        {
            if (value is DateTime)
            {
                DateTime dtValue = (DateTime)value;
                // A date such as year 1700 is not passed on. It becomes null when IsReady() is
                // true and otherwise raises an SQLException that names the value. Dates from 1753
                // onward and all non-DateTime values are returned unchanged.
                if (dtValue.Year < 1753)
                {
                    if (IsReady())
                    {
                        return null;
                    }
                    throw ErrorFactory2.d("SQLException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString() });
                }
            }
            return value; 
        }
        public override bool SupportsIdentity()
        {
            return false;
        }
        public override bool IsUnicodeDefault()
        {
            return true;
        }
        public override bool SupportsLastInsertId() {
            return false;
        }
        public override string RenameTableSql(string tableName, string newName)
        {
            // Renaming always throws the error built by DialectErrors.f.
            throw DialectErrors.f(404);
        }
        public override string BuildSql(SqlParser parser)
        {
            return SqlServerProvider.BuildPagedSql(parser, GetRebuildOptions(), GetDialect());
        }
    } // class OleDbDialect
} // namespace SqlFunctions
