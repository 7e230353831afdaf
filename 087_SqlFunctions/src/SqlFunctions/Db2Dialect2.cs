/*
 * Maps logical column types to DB2 type names and builds SQL through one static Db2Dialect shared
 * by every instance and clone. BuildSql hands the parsed statement to a builder for that dialect
 * together with this provider's rebuild options. BuildMergeSql writes a single MERGE statement
 * that matches destination rows to source rows on the key columns. It updates the remaining
 * columns on a match and inserts every column otherwise.
 */
using System;
using System.Data;

using EvdeFen.Sql;
namespace SqlFunctions
{
    /// <summary>
    /// 
    /// This class is responsible for IBM DB2 data types.
    /// 
    /// </summary>
    internal class Db2Dialect2 : DataProvider
    {
        /// <summary>
        /// Static and readonly, so all instances and every clone made by CloneProvider use the same
        /// dialect object.
        /// </summary>
        private static readonly Dialect db2Dialect = new Db2Dialect();


        public override Dialect GetDialect()
        {
            return db2Dialect;
        }

        public override string BigIntTypeName()
        {
            return "DOUBLE";
        }
        public override string DateTimeTypeName()
        {
            return "DATETIME";
        }
        public override string DecimalTypeName(int precision, int scale)
        {
            return "DECIMAL";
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
            return "INT";
        }
        public override string TinyIntTypeName()
        {
            return "SMALLINT";
        }
        public override string BitTypeName()
        {
            return "BIT";
        }
        public override string TextTypeName()
        {
            return "CLOB";
        }
        public override string StringTypeName(bool wideChars, int maxLength)
        {
            return "VARCHAR(" + maxLength + ")";
        }
        public override string TimeTypeName()
        {
            return "DATETIME";
        }
        public override string ProviderName()
        {
            return "IBM.Data.DB2";
        }
        public override string IdentifierFormat()
        {
            return "\"{0}\"";
        }
        protected internal override DataProvider CloneProvider()
        {
            return new Db2Dialect2();
        }
        public override object ConvertValue(object value, DbType dbType)
        {
            // Values are passed through unchanged for every DbType.
            return value;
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
            return false;
        }
        public override string RenameTableSql(String tableName, String newName)
        {
            // Renaming always throws the error built by DialectErrors.f instead of returning SQL.
            throw DialectErrors.f(404);
        }
        public override string BuildSql(SqlParser parser)
        {
            // The builder is bound to the shared DB2 dialect, and the options are set before Build
            // is called so they apply to this statement.
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(GetDialect());
            sqlBuilder.SetBuildOptions(GetRebuildOptions());
            return sqlBuilder.Build(parser.GetStatement());
        }
        public override string MinimumVersion()
        {
            return "9.7.0";
        }
        public override string BuildMergeSql(String fullDestName, 
                String fullSourceName,  ItemList<string> columns, int[] keyColumnIndices)
        {
            // Matching column index.        
            TextBuilder buffer1 = new TextBuilder();
            // On update set phrase.
            TextBuilder buffer2 = new TextBuilder();
            // Insert Phrase.
            TextBuilder buffer3 = new TextBuilder();
            // Insert value phrase.
            TextBuilder buffer4 = new TextBuilder();
            // One pass over the columns fills four lists at once: key equalities for ON, non-key
            // assignments for UPDATE SET, the insert column list, and the B-prefixed value list.
            for (int i = 0; i < columns.CM(); i++) 
            {  
                string columnName = columns.hx(i);
                if (buffer3.P() > 0) {
                    buffer3.oS(",");
                }
                buffer3.oS(FormatIdentifier(columnName));
            
                bool isKeyColumn = false;
                // A column counts as a key when its index appears anywhere in keyColumnIndices. A
                // repeated index adds the same equality twice.
                for (int j = 0; j < keyColumnIndices.Length; ++j) {
                    if (keyColumnIndices[j] == i) {
                        isKeyColumn = true;
                        if (buffer1.P() > 0) {
                            buffer1.oS(" AND ");
                        }
                        buffer1.oS("A.").oS(FormatIdentifier(columnName))
                            .oS("=B.").oS(FormatIdentifier(columnName));
                    }
                }
                // Key columns are left out of UPDATE SET because they already match through the ON
                // condition.
                if (!isKeyColumn)
                {
                    if (buffer2.P() > 0) {
                        buffer2.oS(",");
                    }
                    buffer2.oS("A.").oS(FormatIdentifier(columnName))
                        .oS("=B.").oS(FormatIdentifier(columnName));
                }
                if (buffer4.P() > 0) {
                    buffer4.oS(",");
                }
                buffer4.oS("B.").oS(FormatIdentifier(columnName));
            }

            // For example, columns id,name with key index 0 give: MERGE INTO dest AS A USING src
            // AS B ON (A.id=B.id) WHEN MATCHED THEN UPDATE SET A.name=B.name WHEN NOT MATCHED THEN
            // INSERT (id,name) VALUES (B.id,B.name); with the names as FormatIdentifier renders
            // them. When every column is a key, the WHEN MATCHED clause is dropped. An empty key
            // array leaves ON ().
            return "MERGE INTO " + fullDestName +
                " AS A USING " + fullSourceName +
                " AS B ON " + "(" + buffer1.ToString() + ")" +
                (buffer2.P() > 0 ? " WHEN MATCHED THEN UPDATE SET " + buffer2.ToString() : "") + 
                " WHEN NOT MATCHED THEN INSERT (" + buffer3.ToString() + ") VALUES (" + buffer4.ToString() + ");" ;
        }
    } // class Db2Dialect2
} // namespace SqlFunctions
