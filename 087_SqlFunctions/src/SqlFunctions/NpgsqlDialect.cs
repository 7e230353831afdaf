/*
 * Maps logical types to PostgreSQL names and builds SQL for the Npgsql provider through one static
 * PostgreSQLDialect. ConvertValue turns non-bool values for Boolean columns into a comparison with
 * 1 before the base conversion can see them. QuoteIdentifier escapes embedded double quotes before
 * wrapping the name. BuildMergeSql writes an INSERT ... SELECT with an ON CONFLICT clause on the
 * key columns that updates every column from the conflicting row.
 */
using System;
using System.Data;

using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// PostgreSQL data types
    /// </summary>
    internal class NpgsqlDialect : DataProvider
    {
        /// <summary>
        /// 
        /// Initializes this object.
        /// 
        /// </summary>
        public NpgsqlDialect()
        {
            // The stored name starts empty while ProviderName always returns Npgsql. Some derived
            // classes call SetProviderName again with their own name.
            SetProviderName("");
        }
        /// <summary>
        /// The .NET assembly name.
        /// </summary>
        public override string ProviderName()
        {
            return "Npgsql";
        }

        public override Dialect GetDialect()
        {
            // postgreSqlDialect is declared static at the end of the class, so every instance and
            // clone shares one dialect object.
            return postgreSqlDialect;
        }

        public override string ParameterFormat()
        {
            return "@{0}";
        }
        public override string DateTypeName()
        {
          return "date";
        }
        public override string DateTimeTypeName()
        {
          return "timestamp";
        }
        public override string TimeTypeName()
        {
          return "time";
        }
        public override string FloatTypeName()
        {
          return "float";
        }
        protected internal override int MaxPrecision()
        {
            return 31;  
        }
        public override string BigIntTypeName()
        {
          return "bigint";
        }
        public override string IntTypeName()
        {
          return "integer";
        }
        public override string TinyIntTypeName()
        {
          return "smallint";
        }
        public override string BitTypeName()
        {
          return "boolean";
        }
        public override string TextTypeName()
        {
          return "text";
        }
        public override string StringTypeName(bool wideChars, int maxLength)
        {
          return "varchar(" + maxLength + ")";
        }
        public override string AutoIncrementSql()
        {
            // The text includes PRIMARY KEY, so an auto-increment column defined this way also
            // becomes the table's key.
            return " SERIAL Primary Key";
        }
        public override string IdentifierFormat()
        {
            return "\"{0}\"";
        }
        public override string RenameTableSql(string tableName, string newName)
        {
            // Both names are inserted as given, with no quoting, so callers must pass
            // already-quoted names. For example, a and b give ALTER TABLE a RENAME TO b.
            TextBuilder builder = new TextBuilder();
            RebuildOptions opts = GetRebuildOptions();
            builder.oS("ALTER TABLE ");
            builder.oS(tableName);
            builder.oS(" RENAME TO ");
            builder.oS(newName);

            return builder.ToString();
        }
        protected internal override DataProvider CloneProvider()
        {
            return new NpgsqlDialect();
        }

        /// <summary>
        /// 
        /// Converts a value to another type.
        /// 
        /// </summary>
        /// <param name="value">
        /// 
        /// The value to convert.
        /// 
        /// </param>
        /// <param name="dbType">
        /// 
        /// The data type to convert the value to.
        /// 
        /// </param>
        /// <returns>
        /// 
        /// The converted value.
        /// 
        /// </returns>

        public override object ConvertValue(object value, DbType dbType)
        {
            // Null passes straight through and is never handed to the base conversion.
            if (value == null)
            {
                return null;
            }

            // Non-bool input for a Boolean column becomes true only when Equals(1) holds. A boxed
            // int 1 gives true, while a long 1 or the string "1" gives false. Bool input falls
            // through to the base conversion.
            if (dbType == DbType.Boolean && !(value is Boolean))
            {
                return value.Equals(1);
            }
            return base.ConvertValue(value, dbType);
        }

        public override string BuildSql(SqlParser parser)
        {
            RebuildOptions opts = GetRebuildOptions();
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(GetDialect());
            // The builder is bound to the shared PostgreSQL dialect, and the options are set
            // before Build so they apply to this statement.
            sqlBuilder.SetBuildOptions(opts);

            return sqlBuilder.Build(parser.GetStatement());
        }

        public override bool SupportsIdentity()
        {
            return true;
        }

        public override bool IsUnicodeDefault() {
            return false;
        }

        public override bool SupportsLastInsertId()
        {
            return true;
        }

        public override string BuildMergeSql(string fullDestName, string fullSourceName,
                        ItemList<string> columns, int[] keyColumnIndices)
        {

            TextBuilder buffer1 = new TextBuilder();
            TextBuilder buffer2 = new TextBuilder();
            // Build the "constraint (col1, col2, ... colk)" phrase.
            for (int i = 0; i < keyColumnIndices.Length; i++) {
                if (buffer1.P() > 0) {
                    buffer1.oS(",");
                }
                buffer1.oS(FormatIdentifier(columns.hx(keyColumnIndices[i])));
            }

            // Build the update set phrase.
            for (int i = 0; i < columns.CM(); i++) {
                string columnName = columns.hx(i);
                if (buffer2.P() > 0) {
                    buffer2.oS(",");
                }
                buffer2.oS(FormatIdentifier(columnName)).oS("=")
                    .oS("excluded.").oS(FormatIdentifier(columnName));
            }
            // For example, columns id,name with key index 0 give INSERT INTO dest SELECT * FROM
            // src ON CONFLICT (id) DO UPDATE SET id=excluded.id,name=excluded.name, with the names
            // as FormatIdentifier renders them. SELECT * requires the source columns to line up
            // with the destination columns in order.
            return "INSERT INTO " + fullDestName + " SELECT * FROM " + fullSourceName
                    + " ON CONFLICT "
                    + "(" + buffer1 + ")"
                    + " DO UPDATE SET " + buffer2.ToString();
        }

        public override string MinimumVersion()
        {
            return "9.5.0";
        }

        public override string QuoteIdentifier(string schemaName)
        {
            if( ! StringUtil2.ge(schemaName) )
            {
                // Only names containing a double quote are passed through StringUtil2.oT with the
                // quote and a doubled quote. Every name, including a null or empty one, is then
                // placed into IdentifierFormat.
                if( schemaName.IndexOf( '"' ) != -1 )
                {
                    schemaName = StringUtil2.oT( schemaName, "\"", "\"\"" );
                }
            }
            return String.Format(IdentifierFormat(), schemaName);
        }

        private static Dialect postgreSqlDialect = new PostgreSQLDialect();
    } // class NpgsqlDialect
} // namespace SqlFunctions
