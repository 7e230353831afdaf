/*
 * Describes SQLite as a provider: type names with integer and text affinities, booleans stored as
 * integers, and SQL rebuilt through one static NativeSqliteDialect. Every build goes through
 * BuildStatement. It can rewrite DATEPART select columns into strftime calls for the integrated
 * cache, and it converts a single auto-increment key column in CREATE TABLE into an inline PRIMARY
 * KEY AUTOINCREMENT. It then runs BooleanFolder over the parse tree before building. MapDbType and
 * ConvertValue work together so that boolean constants and parameter values reach SQLite as 1 or
 * 0.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// SQLite data types.
    /// 
    /// See http://www.sqlite.org/datatype3.html, using int and text affinity.
    /// </summary>
    internal class SqliteCsharpDialect : DataProvider
    {
        public override string ProviderName()
        {
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        public override Dialect GetDialect()
        {
            return sqliteDialect;
        }

        public override DbType MapDbType(DbType kind)
        {
            // Only Boolean is remapped, to Int32; every other DbType is unchanged. BooleanFolder
            // compares its values against this mapping.
            switch (kind) {
                case DbType.Boolean:
                    return DbType.Int32;
                default:
                    return kind;
            }
        }

        /// <summary>
        /// Convert value to another, handling nulls (which may be
        /// DBNull or null depending on the .NET provider) which default types
        /// wouldn't handle.
        /// </summary>
        public override object ConvertValue(object value, DbType dbType)
        {
            // Null returns at once, before any DbType check or base conversion.
            if (value == null) {
                return null;
            }

            // Time values are sent as their string form without base conversion. For example, a
            // TimeSpan of one hour thirty minutes becomes "01:30:00".
            if (dbType == DbType.Time) {
                return value.ToString();
            }
            else if (dbType == DbType.Boolean && value is bool) {
                // true becomes 1 and false becomes 0, and the base conversion then runs on that
                // integer. Non-bool values for Boolean columns go to the base conversion
                // unchanged.
                value = ((bool)value) ? 1 : 0;
            }
            return base.ConvertValue(value, dbType);
        }

        public override string TimeTypeName()
        {
            return "datetime";
        }

        public override string DateTypeName()
        {
            return "date";
        }

        public override string DateTimeTypeName()
        {
            return "datetime";
        }

        public override string FloatTypeName()
        {
            return "double";
        }

        public override bool SupportsBatchInsert() {
            return false;
        }

        public override string DecimalTypeName(int precision, int scale)
        {
            return "decimal";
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
            return "tinyint";
        }

        /// <summary>
        /// Bits use tinyint, which matches the integer storage of booleans elsewhere in this class.
        /// </summary>
        public override string BitTypeName()
        {
            return "tinyint";
        }

        public override string TextTypeName()
        {
            return "TEXT";
        }

        public override string StringTypeName(bool wideChars, int maxLength)
        {
            // wideChars is ignored; for example, maxLength 40 gives nvarchar(40).
            return "nvarchar(" + maxLength + ")";
        }

        public override string IdentifierFormat()
        {
            return "[{0}]";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new SqliteCsharpDialect();
        }

        /// <summary>
        /// Static and readonly, so every instance, subclass and clone shares the same dialect
        /// object.
        /// </summary>
        private static readonly Dialect sqliteDialect = new NativeSqliteDialect();

        protected internal string BuildStatement(SqlParser parser, bool integratedCache)
        {
            // The statement is set now and set again after BooleanFolder has run, so the final
            // Build uses the statement as it is after modification.
            var sqlBuilder = SqlBuilder.CreateBuilder(GetDialect());
            sqlBuilder.SetBuildOptions(GetRebuildOptions());
            sqlBuilder.SetStatement(parser.GetStatement());
            SqlCollection<SqlColumn> columns = null;
            // The DATEPART rewrite runs only when integratedCache is true and the statement has a
            // SELECT. The rewritten list goes to the builder through SetColumns; the parser's own
            // column collection is not changed.
            if (integratedCache && parser.GetSelect() != null)
            {
                columns = new SqlCollection<SqlColumn>();
                // DATEPART has to be converted for integrated cache
                foreach (SqlColumn col in parser.GetSelect().GetColumns())
                {
                    if (col is SqlFormulaColumn)
                    {
                        columns.Add((SqlColumn)RewriteDatePart((SqlFormulaColumn)col));
                    }
                    else
                    {
                        columns.Add(col);
                    }
                }
            }

            // CREATE TABLE definitions are checked one by one. An auto-increment column must be a
            // key, must be the only auto-increment column, and must have an integer type; each
            // rule that fails throws its own DialectErrors error.
            if (parser.GetCreateTable() != null)
            {
                // transform AUTO INCREMENT column for SQLite.
                var autoincOption = "INTEGER";
                SqlColumnDefinition autoncrementcolumn = null;
                // keycount includes every key column, the auto-increment one among them.
                var keycount = 0;
                var enumerator = parser.GetCreateTable().GetColumnDefinitions().GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    // A null or empty AutoIncrement means the column is not auto-increment.
                    if (current.AutoIncrement != null && current.AutoIncrement.Length > 0)
                    {
                        if (!current.IsKey)
                        {
                            throw DialectErrors.f(406);
                        }

                        if (autoncrementcolumn != null)
                        {
                            // ERR: Only one AUTO INCREMENT column is
                            // allowed for a table.
                            throw DialectErrors.f(407);
                        }
                        var datatype = current.DataType;
                        // The type is compared through StringHelper.n with INTEGER and with its
                        // first three letters, INT, so both names are accepted.
                        if (!StringHelper.n(datatype, autoincOption) && !StringHelper.n(datatype, autoincOption.Substring(0, 3)))
                        {
                            // ERR: Invalid Data Type: AUTO INCREMENT column
                            // should be Integer type. Actual type is: {0}
                            throw DialectErrors.f(408);
                        }
                        autoncrementcolumn = current;
                    }

                    if (current.IsKey)
                    {
                        keycount++;
                    }
                }
                if (autoncrementcolumn != null)
                {
                    // AUTOINCREMENT cannot be combined with a composite key. One auto-increment
                    // key column alone passes; adding any second key column throws.
                    if (keycount > 1)
                    {
                        // ERR: Too many Primary Key columns. The PRIMARY
                        // KEY constraint must defined on only one column to
                        // use with AUTOINCREMENT.
                        throw DialectErrors.f(409);
                    }
                    // IsKey is cleared because the key now lives in the AutoIncrement text, and
                    // the type is forced to IntTypeName so the column is written as integer
                    // PRIMARY KEY AUTOINCREMENT.
                    autoncrementcolumn.IsKey = false;
                    autoncrementcolumn.AutoIncrement = "PRIMARY KEY AUTOINCREMENT";
                    autoncrementcolumn.DataType = IntTypeName();
                }
            }

            // BooleanFolder runs on every statement, after the CREATE TABLE changes, whether or
            // not the cache path was taken.
            var modifier = new BooleanFolder(this);
            modifier.Modify(parser);

            sqlBuilder.SetStatement(parser.GetStatement());
            if (columns != null) {
              sqlBuilder.SetColumns(columns);
            }
            
            return sqlBuilder.Build();
        }

        /// <summary>
        /// 
        /// Convert parsed SQL into valid SQL for querying the data source.
        /// 
        /// </summary>
        /// <param name="parser">
        /// 
        /// The SqlParser containing the parsed SQL.
        /// 
        /// </param>
        /// <returns>
        /// 
        /// Valid SQL for querying the data source.
        /// 
        /// </returns>
        public override string BuildSql(SqlParser parser)
        {
            return BuildStatement(parser, false);
        }

        /// <summary>
        /// Rewrites constant values in the parse tree, before the SQL is built, when their type
        /// maps to the DbType this class stores in place of booleans. Such a value is read as a
        /// bool and passed through the owner's ConvertValue with the DbType derived from its
        /// original type code. It is then wrapped in a new SqlValue typed with the mapped DbType.
        /// Every other expression goes to the base visitor.
        /// </summary>
        internal sealed class BooleanFolder : SqlModifier
        {
            /// <summary>
            /// Held so that MapDbType and ConvertValue are called on the owning instance, which
            /// means overrides in subclasses take effect during folding.
            /// </summary>
            private SqliteCsharpDialect owner;

            public BooleanFolder(SqliteCsharpDialect dialect)
            {
                owner = dialect;
            }

            protected override SqlExpression Visit(SqlExpression expression)
            {
                if (expression is SqlValueExpression)
                {
                    SqlValueExpression expr = (SqlValueExpression)expression;
                    // Parameters and expressions that cannot be evaluated have no fixed value at
                    // build time, so they are left untouched.
                    if (expr.IsEvaluatable() && !expr.IsParameter())
                    {
                        object val = null;
                        var value = expr.Evaluate();
                        var dataType = owner.MapDbType(QueryRewriter.m(value.GetDataType()));
                        if (dataType == QueryRewriter.m(11) && value.GetDataType() == 3)
                        {
                            val = value.GetValueAsBool(false);
                            var convertedval = owner.ConvertValue(val, QueryRewriter.m(value.GetDataType()));
                            return new SqlValueExpression(new SqlValue((int)dataType, convertedval, null));
                        }
                    }
                }
                return base.Visit(expression);
            }
        }

        private SqlFormulaColumn RewriteDatePart(SqlFormulaColumn column)
        {
            // The name is upper-cased before the check, so datepart and DatePart are matched too;
            // any other formula column is returned as it is.
            if (column.GetColumnName().ToUpper().Equals("DATEPART"))
            { // DATEPART
                return DatePartToStrftime(column);
            }
            return column;
        }

        private SqlFormulaColumn DatePartToStrftime(SqlFormulaColumn column)
        {
            // Calls without exactly two arguments are returned unchanged.
            if (column.GetParameters().Size() != 2)
            {
                return column;
            }

            // first argument
            String unit = column.GetParameters().Get(0).ToString().ToLower();

            // second argument
            SqlExpression date = column.GetParameters().Get(1);

            String strftimeArg = "";

            // The unit comes from the first argument's text, lower-cased, and is matched against
            // SQL Server style unit names. For example, DATEPART(mm, d) becomes strftime('%m', d)
            // and keeps the original alias.
            if (unit.Equals("year") || unit.Equals("yy") || unit.Equals("yyyy"))
            {
                strftimeArg = "%Y";
            }
            else if (unit.Equals("month") || unit.Equals("mm") || unit.Equals("m"))
            {
                strftimeArg = "%m";
            }
            else if (unit.Equals("day") || unit.Equals("dd") || unit.Equals("d"))
            {
                strftimeArg = "%d";
            }
            else if (unit.Equals("hour") || unit.Equals("hh"))
            {
                strftimeArg = "%H";
            }
            else if (unit.Equals("minute") || unit.Equals("mi") || unit.Equals("n"))
            {
                strftimeArg = "%M";
            }
            else if (unit.Equals("second") || unit.Equals("ss") || unit.Equals("s"))
            {
                strftimeArg = "%S";
            }
            else if (unit.Equals("week") || unit.Equals("wk") || unit.Equals("ww"))
            {
                strftimeArg = "%W";
            }
            else if (unit.Equals("weekday") || unit.Equals("dw"))
            {
                strftimeArg = "%w";
            }

            // An unrecognised unit leaves the column unchanged instead of raising an error.
            if (strftimeArg.Equals(""))
            {
                // unknown unit
                return column;
            }

            SqlCollection<SqlExpression> param = new SqlCollection<SqlExpression>();
            param.Add(new SqlValueExpression(SqlValueType.STRING, strftimeArg));
            param.Add(date);

            // SQLite's strftime returns text, so the rewritten column yields a string such as '07'
            // rather than the number 7.
            return new SqlFormulaColumn("strftime", column.GetAlias(), param);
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

        public override bool SupportsNamedParameters()
        {
            return false;
        }

        public override bool SupportsSelectLimit()
        {
            return true;
        }

        /// <summary>
        /// 
        /// Gets the sql text to rename a table.
        /// 
        /// </summary>
        /// <param name="tableName">
        /// 
        /// The destination table name to be renamed to.
        /// 
        /// </param>
        /// <param name="newName">
        /// 
        /// The new name of the table.
        /// 
        /// </param>
        /// <returns>
        /// 
        /// The sql text to rename the table.
        /// 
        /// </returns>
        public override string RenameTableSql(string tableName, string newName)
        {
            // The rename SQL comes from the static BuildRenameSql helper.
            return BuildRenameSql(tableName, newName);
        }

        /// <summary>
        /// Both names are inserted verbatim, for example ALTER TABLE t1 RENAME TO t2, so callers
        /// supply any quoting.
        /// </summary>
        internal static string BuildRenameSql(string tableName, string newName){
            TextBuilder sb = new TextBuilder();
            sb.oS("ALTER TABLE ");
            sb.oS(tableName);
            sb.oS(" RENAME TO ");
            sb.oS(newName);
            return sb.ToString();
        }

        public override string QuoteIdentifier(string schemaName)
        {
            if (!StringUtil2.ge(schemaName))
            {
                // A name containing either bracket cannot be placed inside the bracket format. It
                // is passed through StringUtil2.oT with a quote and a doubled quote and wrapped in
                // double quotes instead. Other names, including a null or empty one, go into
                // [{0}].
                if (schemaName.IndexOf('[') != -1 || schemaName.IndexOf(']') != -1)
                {
                    schemaName = StringUtil2.oT(schemaName, "\"", "\"\"");
                    return "\"" + schemaName + "\"";
                }
            }

            return String.Format(IdentifierFormat(), schemaName);
        }
    } // class SqliteCsharpDialect
} // namespace SqlFunctions
