/*
 * Provides the concrete DataProvider dialects SqlServerProvider, MySqlProvider and OracleProvider,
 * plus thin subclasses that change only the provider name or the dialect instance. Each supplies
 * column type names, quoting, value conversion and the merge and rename statements, and the base
 * class caches their flags into RebuildOptions. For SELECT statements, SqlServerProvider
 * normalizes the parsed statement and runs SqlNormalizer over it. SqlNormalizer rewrites charindex
 * arguments, search(...) predicates and literal values. SqlServerProvider wraps the query in
 * ROW_NUMBER() when both limit and offset are set. OracleProvider instead wraps the built
 * statement with ROWNUM bounds.
 */
using System;
using System.Data;

namespace SqlFunctions
{ 
    #region SqlServerProvider
    /// <summary>
    /// Bracket-quoting provider with nvarchar strings, IDENTITY auto-increment, booleans sent as 1
    /// or 0 and a range check on dates; the SQL Server–style subclasses below inherit all of it.
    /// </summary>
    internal class SqlServerProvider : DataProvider
    {
        /// <summary>
        /// Represents default dialect for this provider
        /// </summary>
        private static EvdeFen.Sql.Dialect DefaultDialect = new SqlFunctions.SqlServerDialect2();

        // Minimum and maximum date values permitted by SQL Server.
        public static DateTime MaxDate = new System.DateTime(9999, 12, 31, 23, 59, 59, 0);
        public static DateTime MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Default constructor
        /// </summary>
        public SqlServerProvider() : base()
        {
        }

        public override EvdeFen.Sql.Dialect GetDialect()
        {
            return DefaultDialect;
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
            return "float";
        }

        /// <summary>
        /// this is the maximum precision that we are going to support
        /// for decimal columns
        /// </summary>
        protected internal override int MaxPrecision()
        {
            // Also caps scale, because MaxPrecisionLimit is not overridden here:
            // DecimalTypeName(50, 40) yields "decimal(38, 38)".
            return 38;
        }

        public override string TimeTypeName()
        {
            return "time";
        }

        public override string BigIntTypeName()
        {
            return "bigint";
        }

        public override string IntTypeName()
        {
            return "int";
        }

        public override string TinyIntTypeName()
        {
            return "tinyint";
        }

        public override string BitTypeName()
        {
            return "bit";
        }

        public override string TextTypeName()
        {
            return "nvarchar(max)";
        }

        /// <summary>
        /// Only variable-length strings over 4000 become nvarchar(max): (false, 5000) gives
        /// "nvarchar(max)", while (true, 5000) gives "nvarchar(5000)".
        /// </summary>
        public override string StringTypeName(bool fixedLength, int length)
        {
            if (!fixedLength && length > 4000)
            {
                return "nvarchar(max)";
            }
            return "nvarchar(" + length + ")";
        }

        public override string AutoIncrementSql()
        {
            return " INT IDENTITY(1,1) Primary Key ";
        }

        public override string ProviderName()
        {
            return "System.Data.SqlClient";
        }
        /// <summary>
        /// This and the next two flags are copied into the cached RebuildOptions the first time
        /// GetRebuildOptions runs.
        /// </summary>
        public override bool SupportsIdentity()
        {
            return false;
        }
        public override bool IsUnicodeDefault()
        {
            return true;
        }
        public override bool SupportsLastInsertId()
        {
            return false;
        }
        /// <summary>
        /// QuoteIdentifier below escapes ']' inside the name before filling this format.
        /// </summary>
        public override string IdentifierFormat()
        {
            return "[{0}]";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new SqlServerProvider();
        }

        /// <summary>
        /// Boolean maps to Int32 to match ConvertValue, which turns booleans into 1 or 0;
        /// SqlNormalizer uses both when rebuilding literal values.
        /// </summary>
        public override System.Data.DbType MapDbType(System.Data.DbType dbType)
        {
            if (dbType == System.Data.DbType.Boolean)
            {
                return System.Data.DbType.Int32;
            }
            return dbType;
        }

        /// <summary>
        /// A bool typed as Boolean becomes 1 or 0. For DateTime, Date and DateTimeOffset types, a
        /// DateTime outside MinDate..MaxDate yields null when IsReady() is true and throws
        /// otherwise. Everything else passes through unchanged, including a bool sent with a
        /// non-Boolean type.
        /// </summary>
        public override object ConvertValue(object value, System.Data.DbType dbType)
        {
            object result = value;
            if (dbType != System.Data.DbType.Boolean)
            {
                if ((dbType == System.Data.DbType.DateTime || dbType == System.Data.DbType.Date || 
                    dbType == System.Data.DbType.DateTimeOffset) && 
                    value is System.DateTime)
                {
                    System.DateTime date = (System.DateTime)value;
                    if ((date > SqlServerProvider.MaxDate || date < SqlServerProvider.MinDate))
                    {
                        if (this.IsReady())
                            return null;
                        
                        throw ErrorFactory2.d("SqlException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString() });
                    }
                }
            }
            else if (value is System.Boolean)
            {
                result = ((bool)value) ? 1 : 0;
            }
            return result;
        }


        /// <summary>
        /// Produces "sp_rename old,new" with the names exactly as given, so any quoting is up to
        /// the caller.
        /// </summary>
        public override string RenameTableSql(string oldName, string newName)
        {
            TextBuilder builder = new TextBuilder();
            builder.oS("sp_rename ");
            builder.oS(oldName);
            builder.oS(",");
            builder.oS(newName);
            return builder.ToString();
        }
        /// <summary>
        /// For SELECT statements the parser is first normalized with PredictTrue enabled, then
        /// SqlNormalizer rewrites it in place; other statements go straight to BuildPagedSql.
        /// </summary>
        public override string BuildSql(EvdeFen.Sql.SqlParser parser)
        {
            if (parser.GetStatement() != null && parser.GetStatement() is EvdeFen.Sql.SqlSelectStatement)
            {
                EvdeFen.Sql.NormalizationOptionBuilder options = new EvdeFen.Sql.NormalizationOptionBuilder();
                options.Config(EvdeFen.Sql.NormalizationOptions.PredictTrue, true);
                parser.Normalize(options.Build(), null);
                new SqlNormalizer(this).Modify(parser);
            }
            return BuildPagedSql(parser, this.GetRebuildOptions(), this.GetDialect());
        }

        /// <summary>
        /// Without both a positive limit and a positive offset, the statement is built normally by
        /// the dialect's builder. Otherwise a ROW_NUMBER() subquery is emitted in its place.
        /// </summary>
        internal static string BuildPagedSql(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.RebuildOptions options, EvdeFen.Sql.Dialect dialect)
        {
            EvdeFen.Sql.SqlQueryStatement query = parser.GetSelect();
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);
            if (query != null && query.GetLimit() > 0 && query.GetOffset() > 0)
            {
                // ROW_NUMBER() OVER needs an ORDER BY, so paging a query that has none is rejected
                // with the error from DialectErrors.f.
                if (query.GetOrderBy().Size() <= 0)
                    throw DialectErrors.f(403);
                int offset = query.GetOffset();
                int limit = query.GetLimit();
                query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, 
                    "" + (query.GetLimit() + offset)));
                query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, 
                    "" + limit));
                // Only the columns, the table's full name and the criteria go into the inner
                // query; the WHERE clause is added only when StringUtil2.ge reports false for the
                // built criteria.
                string where = "";
                if (!StringUtil2.ge(builder.BuildCriteria(query.GetCriteria())))
                {
                    where = " WHERE " + builder.BuildCriteria(query.GetCriteria());
                }
                // With offset 20 and limit 10 the outer filter is RowNum >= 21 AND RowNum < 31,
                // which keeps rows 21 to 30 in the ORDER BY order.
                return "SELECT * FROM (SELECT ROW_NUMBER() OVER (" + BuildOrderBy(query, options) + ") AS RowNum, "
                    + builder.BuildColumns(query.GetColumns()) + " FROM " + query.GetTable().GetFullName() 
                    + where + ") AS RowConstrainedResult WHERE RowNum >= " + (offset + 1) + 
                    " AND RowNum < " + (limit + offset + 1) + " ORDER BY RowNum";
            }
            return builder.Build(parser.GetStatement());
        }


        /// <summary>
        /// Columns are quoted by the RebuildOptions and joined with commas, each followed by " ASC
        /// " or " DESC ". Example: name ascending and id descending give "ORDER BY " + quoted name
        /// + " ASC ," + quoted id + " DESC ".
        /// </summary>
        private static string BuildOrderBy(EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.RebuildOptions options)
        {
            string orderBy = "ORDER BY ";
            for (int i = 0; i < query.GetOrderBy().Size(); i++)
            {
                string separator = ",";
                EvdeFen.Sql.SqlOrderSpec spec = query.GetOrderBy().Get(i);
                string column = options.QuoteIdentifier(spec.GetResolvedColumnName());
                bool ascending = spec.GetOrder() == EvdeFen.Sql.SortOrder.Asc;
                if (i == 0)
                {
                    separator = "";
                }
                orderBy = orderBy + separator + column + (ascending ? " ASC " : " DESC ");
            }
            return orderBy;
        }
        /// <summary>
        /// Columns whose positions are listed in keyIndexes form the ON condition, the rest form
        /// the UPDATE SET list, and all of them are inserted. Example: columns id and name with
        /// keyIndexes {0} give ON (A.[id]=B.[id]) and UPDATE SET A.[name]=B.[name].
        /// </summary>
        public override string BuildMergeSql(string target, string source, ItemList<string> columns, int[] keyIndexes)
        {
            TextBuilder keys = new TextBuilder();
            TextBuilder updates = new TextBuilder();
            TextBuilder names = new TextBuilder();
            TextBuilder values = new TextBuilder();
            for (int i = 0; i < columns.CM(); i++)
            {
                string column = columns.hx(i);
                if (names.P() > 0)
                {
                    names.oS(",");
                }
                names.oS(this.FormatIdentifier(column));
                bool isKey = false;
                for (int j = 0; j < keyIndexes.Length; j++)
                {
                    if (keyIndexes[j] == i)
                    {
                        isKey = true;
                        if (keys.P() > 0)
                        {
                            keys.oS(" AND ");
                        }
                        keys.oS("A.").oS(this.FormatIdentifier(column)).oS("=B.").oS(this.FormatIdentifier(column));
                    }
                }
                if (!isKey)
                {
                    if (updates.P() > 0)
                    {
                        updates.oS(",");
                    }
                    updates.oS("A.").oS(this.FormatIdentifier(column)).oS("=B.").oS(this.FormatIdentifier(column));
                }
                if (values.P() > 0)
                {
                    values.oS(",");
                }
                values.oS("B.").oS(this.FormatIdentifier(column));
            }
            // When every column is a key the UPDATE list is empty and the WHEN MATCHED clause is
            // left out; the statement ends with the semicolon that MERGE requires here.
            return "MERGE " + target + " AS A USING " + source + " AS B ON (" + keys.ToString() +
                ")" + (updates.P() > 0 ? (" WHEN MATCHED THEN UPDATE SET " + updates.ToString()) : "") +
                " WHEN NOT MATCHED THEN INSERT (" + names.ToString() + ") VALUES (" + 
                values.ToString() + ");";
        }

        public override string MinimumVersion()
        {
            return "10.0.0";
        }

        /// <summary>
        /// When StringUtil2.ge reports false and the name contains ']', the name is passed to
        /// StringUtil2.oT with "]" and "]]" before the bracket format is applied.
        /// </summary>
        public override string QuoteIdentifier(string identifier)
        {
            if (!StringUtil2.ge(identifier) && identifier.IndexOf(']') != -1)
            {
                identifier = StringUtil2.oT(identifier, "]", "]]");
            }
            return System.String.Format(this.IdentifierFormat(), identifier);
        }

        /// <summary>
        /// Tree rewriter run by BuildSql on SELECT statements; it reads MapDbType and ConvertValue
        /// from the provider it was built with.
        /// </summary>
        internal sealed class SqlNormalizer : EvdeFen.Sql.SqlModifier
        {
            private SqlFunctions.DataProvider provider;

            public SqlNormalizer(SqlFunctions.DataProvider dataProvider)
            {
                provider = dataProvider;
            }

            /// <summary>
            /// For a formula named charindex the first two parameters are swapped, so charindex(a,
            /// b) is rebuilt as charindex(b, a) with the same alias.
            /// </summary>
            protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
            {
                if (column is EvdeFen.Sql.SqlFormulaColumn)
                {
                    EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
                    if (StringUtil2.cF(formula.GetColumnName(), "charindex"))
                    {
                        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
                        EvdeFen.Sql.SqlExpression first = parameters.Get(0);
                        EvdeFen.Sql.SqlExpression second = parameters.Get(1);
                        parameters.Set(0, second);
                        parameters.Set(1, first);
                        return new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), 
                            formula.GetAlias(), parameters);
                    }
                }
                return column;
            }

            /// <summary>
            /// A criteria node replaced by RewriteCriteria is returned as is; any other node, or
            /// one left unchanged, goes to the base visitor so its children are still visited.
            /// </summary>
            protected override EvdeFen.Sql.SqlConditionNode Visit(
                EvdeFen.Sql.SqlConditionNode node)
            {
                EvdeFen.Sql.SqlConditionNode rewritten =  null;
                if (node is EvdeFen.Sql.SqlCriteria)
                {
                    rewritten = this.RewriteCriteria((EvdeFen.Sql.SqlCriteria)node);
                }
                if (rewritten != null && rewritten != node)
                {
                    return rewritten;
                }
                return base.Visit(node);
            }

            /// <summary>
            /// Evaluatable non-parameter literals whose mapped type and data type match the tested
            /// codes are read as bool, passed through the provider's ConvertValue and rebuilt with
            /// the mapped type; for SqlServerProvider a true literal thus becomes 1 typed as Int32.
            /// </summary>
            protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression)
            {
                EvdeFen.Sql.SqlExpression current = expression;
                if (current is EvdeFen.Sql.SqlValueExpression)
                {
                    EvdeFen.Sql.SqlValueExpression valueExpression = (EvdeFen.Sql.SqlValueExpression)current;
                    if (valueExpression.IsEvaluatable() && !valueExpression.IsParameter())
                    {
                        object boolValue = null;
                        EvdeFen.Sql.SqlValue evaluated = valueExpression.Evaluate();
                        System.Data.DbType dbType = provider.MapDbType(QueryRewriter.m(evaluated.GetDataType()));
                        if ((dbType == QueryRewriter.m(11)) && (evaluated.GetDataType()) == 3)
                        {
                            boolValue = evaluated.GetValueAsBool(false);
                            object converted = provider.ConvertValue(boolValue, QueryRewriter.m(evaluated.GetDataType()));
                            return new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(
                                (int)dbType, converted, (EvdeFen.Sql.SourceDataTimeFormats)null));
                        }
                    }
                }
                return base.Visit(expression);
            }

            /// <summary>
            /// Turns a formula named search into CONTAINS, keeping its alias and OVER clause, and
            /// returns null for any other formula so the caller knows nothing was rewritten.
            /// </summary>
            private EvdeFen.Sql.SqlFormulaColumn ToContains(EvdeFen.Sql.SqlFormulaColumn formula)
            {
                if (StringUtil2.cF(formula.GetColumnName(), "search"))
                {
                    if (formula.HasAlias())
                    {
                        return new EvdeFen.Sql.SqlFormulaColumn("CONTAINS", formula.GetAlias(),
                            GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
                    }
                    return new EvdeFen.Sql.SqlFormulaColumn("CONTAINS", GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
                }
                return null;
            }

            /// <summary>
            /// With more than two parameters, all but the last are grouped into one
            /// SqlExpressionList and the last stays second: search(a, b, 'x') becomes CONTAINS over
            /// the list (a, b) and 'x'. Two or fewer are returned unchanged.
            /// </summary>
            private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> GroupSearchParameters(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters)
            {
                if (parameters != null && parameters.Size() > 2)
                {
                    int count = parameters.Size();
                    EvdeFen.Sql.SqlExpression[] columns = new EvdeFen.Sql.SqlExpression[count - 1];
                    for (int i = 0; i < count - 1; i++)
                    {
                        columns[i] = parameters.Get(i);
                    }
                    return new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>() { new 
                        EvdeFen.Sql.SqlExpressionList(columns), parameters.Get(count - 1) };
                }
                return parameters;
            }

            /// <summary>
            /// A side that is a search formula becomes CONTAINS. When the other side is a boolean
            /// literal, the operator becomes "PREDICT TRUE", and a false literal wraps the result
            /// in NOT. Example: search(col, 'x') = false becomes NOT over the CONTAINS criteria.
            /// </summary>
            private EvdeFen.Sql.SqlConditionNode RewriteCriteria(EvdeFen.Sql.SqlCriteria criteria)
            {
                EvdeFen.Sql.SqlCriteria original = criteria;
                EvdeFen.Sql.SqlExpression right = criteria.GetRight();
                EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
                bool rightRewritten = false;
                bool leftRewritten = false;
                bool negate = false;
                string customOp = original.GetCustomOp();
                if (right is EvdeFen.Sql.SqlFormulaColumn)
                {
                    right = this.ToContains((EvdeFen.Sql.SqlFormulaColumn)right);
                    rightRewritten = right != null;
                    if (rightRewritten && left is EvdeFen.Sql.SqlValueExpression)
                    {
                        EvdeFen.Sql.SqlValue leftValue = left.Evaluate();
                        if (leftValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN)
                        {
                            customOp = "PREDICT TRUE";
                            negate = !leftValue.GetValueAsBool(false);
                        }
                    }
                }
                if (left is EvdeFen.Sql.SqlFormulaColumn)
                {
                    left = this.ToContains((EvdeFen.Sql.SqlFormulaColumn)left);
                    leftRewritten = left != null;
                    if (leftRewritten && right is EvdeFen.Sql.SqlValueExpression)
                    {
                        EvdeFen.Sql.SqlValue rightValue = right.Evaluate();
                        if (rightValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN)
                        {
                            customOp = "PREDICT TRUE";
                            negate = !rightValue.GetValueAsBool(false);
                        }
                    }
                }
                // ToContains sets a side to null when it did not rewrite it, so the untouched side
                // is taken again from the original criteria.
                EvdeFen.Sql.SqlConditionNode rewritten = null;
                if (rightRewritten & leftRewritten)
                {
                    rewritten = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), customOp, right, criteria.GetEscape());
                }
                else if (rightRewritten)
                {
                    rewritten = new EvdeFen.Sql.SqlCriteria(criteria.GetLeft(), criteria.GetOperator(), customOp, right, criteria.GetEscape());
                }
                else if (leftRewritten)
                {
                    rewritten = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), customOp, criteria.GetRight(), criteria.GetEscape());
                }
                if (negate && rewritten != null)
                {
                    return new EvdeFen.Sql.SqlConditionNot(rewritten);
                }
                else if (negate)
                {
                    return new EvdeFen.Sql.SqlConditionNot(criteria);
                }
                else 
                {
                    if (rewritten != null)
                    {
                        return rewritten;
                    }
                    return criteria;
                }
            }
        }
    }
    #endregion SqlServerProvider

    #region MicrosoftSqlClientProvider
    /// <summary>
    /// SQL Server–style provider that differs only in name; the constructor presets providerName so
    /// resolution starts from "Microsoft.Data.SqlClient".
    /// </summary>
    internal sealed class MicrosoftSqlClientProvider : SqlFunctions.SqlServerProvider
    {
        public MicrosoftSqlClientProvider()
        {
            SetProviderName("Microsoft.Data.SqlClient");
        }

        public override string ProviderName()
        {
            return "Microsoft.Data.SqlClient";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new MicrosoftSqlClientProvider();
        }
    }
    #endregion MicrosoftSqlClientProvider

    #region OdbcProvider
    /// <summary>
    /// SQL Server–style provider resolved through "System.Data.Odbc", holding its own
    /// SqlServerDialect2 instance.
    /// </summary>
    internal sealed class OdbcProvider : SqlFunctions.SqlServerProvider
    {
        /// <summary>
        /// Represents default dialect for this provider
        /// </summary>
        private static EvdeFen.Sql.Dialect DefaultDialect = new SqlServerDialect2();


        public OdbcProvider()
        {
            SetProviderName("System.Data.Odbc");
        }

        public override EvdeFen.Sql.Dialect GetDialect()
        {
            return DefaultDialect;
        }

        public override string ProviderName()
        {
            return "System.Data.Odbc";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new OdbcProvider();
        }

    }
    #endregion OdbcProvider

    #region OdbcConnectionProvider
    /// <summary>
    /// Named dialect for "System.Data.Odbc"; everything else comes from ConfiguredNamedDialect.
    /// </summary>
    internal sealed class OdbcConnectionProvider : SqlFunctions.ConfiguredNamedDialect
    {
        public OdbcConnectionProvider()
            : base("System.Data.Odbc")
        {
        }

        public override string ProviderName()
        {
            return "System.Data.Odbc";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new OdbcConnectionProvider();
        }
    }
    #endregion OdbcConnectionProvider

    #region OdbcLegacyProvider
    /// <summary>
    /// Same shape as OdbcConnectionProvider, resolved through "System.Data.Odbc".
    /// </summary>
    internal sealed class OdbcLegacyProvider : SqlFunctions.ConfiguredNamedDialect
    {
        public OdbcLegacyProvider()
            : base("System.Data.Odbc")
        {
        }

        public override string ProviderName()
        {
            return "System.Data.Odbc";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new OdbcLegacyProvider();
        }

    }
    #endregion OdbcLegacyProvider

    #region CDataSqlProvider
    /// <summary>
    /// SQL Server–style provider registered under "System.Data.CData.SQL", with providerName preset
    /// to that name.
    /// </summary>
    internal sealed class CDataSqlProvider : SqlServerProvider
    {
        public CDataSqlProvider() : base()
        {
            SetProviderName("System.Data.CData.SQL");
        }

        public override string ProviderName()
        {
            return "System.Data.CData.SQL";
        }

        protected internal override SqlFunctions.DataProvider CloneProvider()
        {
            return new SqlFunctions.CDataSqlProvider();
        }
    }
    #endregion CDataSqlProvider

    #region CDataMySqlProvider
    /// <summary>
    /// MySqlProvider with a different provider name; CloneProvider keeps the subclass so clones
    /// resolve the same name.
    /// </summary>
    internal sealed class CDataMySqlProvider : MySqlProvider
    {
        private static object syncRoot = new object();
        private static int instanceCount = 0;

        public CDataMySqlProvider()
            : base()
        {
        }

        public override string ProviderName()
        {
            return "System.Data.CData.MySQL";
        }

        protected internal override DataProvider CloneProvider()
        {
            return new CDataMySqlProvider();
        }
    }
    #endregion CDataMySqlProvider

    #region MySqlProvider
    /// <summary>
    /// Backtick-quoting provider with longtext for long strings, AUTO_INCREMENT keys,
    /// last-insert-id support and an ON DUPLICATE KEY upsert.
    /// </summary>
    internal class MySqlProvider : DataProvider
    {
        /// <summary>
        /// Represents default dialect for this provider
        /// </summary>
        public static EvdeFen.Sql.Dialect MySqlDialect = new EvdeFen.Sql.MySQLDialect();

        /// <summary>
        /// Default constructor
        /// </summary>
        public MySqlProvider()
            : base()
        {
        }

        public override string ProviderName()
        {
            return "MySql.Data.MySqlClient";
        }

        public override EvdeFen.Sql.Dialect GetDialect()
        {
            return MySqlDialect;
        }

        public override string AutoIncrementSql()
        {
            return " INTEGER PRIMARY KEY AUTO_INCREMENT ";
        }

        public override string DateTypeName()
        {
            return "date";
        }

        public override string DateTimeTypeName()
        {
            return "datetime";
        }

        public override string TimeTypeName()
        {
            return "time";
        }

        public override string FloatTypeName()
        {
            return "double";
        }

        protected internal override int MaxPrecision()
        {
            return 65;
        }

        /// <summary>
        /// Decimal scale, max 30
        /// </summary>
        protected internal override int MaxPrecisionLimit()
        {
            // Scale cap below the precision cap: DecimalTypeName(60, 40) yields "decimal(60, 30)".
            return 30;
        } 

        public override string BigIntTypeName()
        {
            return "bigint";
        }

        public override string IntTypeName()
        {
            return "int";
        }

        public override string TinyIntTypeName()
        {
            return "tinyint";
        }

        public override string BitTypeName()
        {
            return "bit";
        }

        public override string TextTypeName()
        {
            return "longtext";
        }

        /// <summary>
        /// Variable-length strings over 255 become longtext: (false, 300) gives "longtext", while
        /// (true, 300) gives "varchar(300)".
        /// </summary>
        public override string StringTypeName(bool fixedLength, int length)
        {
            if (!fixedLength && length > 255)
            {
                return "longtext";
            }
            return "varchar(" + length + ")";
        }

        public override string IdentifierFormat()
        {
            return "`{0}`";
        }

        /// <summary>
        /// Produces "ALTER TABLE old RENAME new" with the names inserted as given.
        /// </summary>
        public override string RenameTableSql(string oldName, string newName)
        {
            TextBuilder builder = new TextBuilder();
            builder.oS("ALTER TABLE ");
            builder.oS(oldName);
            builder.oS(" RENAME ");
            builder.oS(newName);
            return builder.ToString();
        }

        protected internal override DataProvider CloneProvider()
        {
            return new MySqlProvider();
        }

        public override bool SupportsIdentity()
        {
            return true;
        }

        public override bool IsUnicodeDefault()
        {
            return false;
        }

        public override bool SupportsLastInsertId()
        {
            return true;
        }

        /// <summary>
        /// Rows are matched by the target table's own primary or unique keys, as ON DUPLICATE KEY
        /// UPDATE does; every column, keys included, is assigned from B. SELECT * means the source
        /// columns must line up with the target's column order.
        /// </summary>
        public override string BuildMergeSql(string target, string source, 
            ItemList<string> columns, int[] keyIndexes)
        {
            TextBuilder updates = new TextBuilder();
            for (int i = 0; i < columns.CM(); i++)
            {
                string column = columns.hx(i);
                if (updates.P() > 0)
                {
                    updates.oS(",");
                }
                updates.oS(this.FormatIdentifier(column)).oS("=").oS("B.").oS(this.FormatIdentifier(column));
            }
            return "INSERT INTO " + target + " SELECT * FROM " + source + " AS B ON DUPLICATE KEY UPDATE " + updates.ToString();
        }

        public override string MinimumVersion()
        {
            return "4.1.0";
        }

        /// <summary>
        /// When StringUtil2.ge reports false and the name contains a backtick, the name goes
        /// through StringUtil2.oT with "`" and "``" before the backtick format is applied.
        /// </summary>
        public override string QuoteIdentifier(string identifier)
        {
            if (!StringUtil2.ge(identifier) && identifier.IndexOf('`') != -1)
            {
                identifier = StringUtil2.oT(identifier, "`", "``");
            }
            return System.String.Format(this.IdentifierFormat(), identifier);
        }
    }
    #endregion MySqlProvider

    #region OracleClientProvider
    /// <summary>
    /// OracleProvider that reports "System.Data.OracleClient" as its name through an override.
    /// </summary>
    internal sealed class OracleClientProvider : SqlFunctions.OracleProvider
    {
        public override string ProviderName()
        {
            return "System.Data.OracleClient";
        }

        protected internal override SqlFunctions.DataProvider CloneProvider()
        {
            return new SqlFunctions.OracleClientProvider();
        }

        public OracleClientProvider()
        {
        }
    }
    #endregion OracleClientProvider

    #region OracleProvider
    /// <summary>
    /// Provider with colon parameters, Number for all integer and bit types, CLOB for long text,
    /// booleans sent as 1 or 0, ROWNUM paging and a MERGE upsert; CanRebuild returns false.
    /// </summary>
    internal class OracleProvider : SqlFunctions.DataProvider
    {
        /// <summary>
        /// Represents default dialect for this provider
        /// </summary>
        public static EvdeFen.Sql.Dialect OracleDialect = new EvdeFen.Sql.OracleDialect();

        /// <summary>
        ///  The namespace used with managed provider
        /// </summary>
		private string clientNamespace;

        /// <summary>
        /// The namespace is returned by ProviderName, so it is what connection resolution looks up.
        /// </summary>
        public OracleProvider(string providerNamespace)
        {
            clientNamespace = providerNamespace;
        }
        public OracleProvider()
            : this("Oracle.DataAccess.Client")
        {
        }

        public override EvdeFen.Sql.Dialect GetDialect()
        {
            return OracleDialect;
        }

        public override string DateTypeName()
        {
            return "DATE";
        }

        public override string DateTimeTypeName()
        {
            return "TIMESTAMP";
        }

        public override string TimeTypeName()
        {
            return "TIMESTAMP";
        }

        public override string FloatTypeName()
        {
            return "Number";
        }

        /// <summary>
        /// this will define the appropriate size for decimal columns
        /// </summary>
        protected internal override int MaxPrecision()
        {
            return 31;
        }

        public override string BigIntTypeName()
        {
            return "Number";
        }

        public override string IntTypeName()
        {
            return "Number";
        }

        public override string TinyIntTypeName()
        {
            return "Number";
        }

        public override string BitTypeName()
        {
            return "Number";
        }

        public override string TextTypeName()
        {
            return "CLOB";
        }

        /// <summary>
        /// Variable-length strings over 4000 become CLOB; others are sized in characters, for
        /// example "VARCHAR2(100 CHAR)".
        /// </summary>
        public override string StringTypeName(bool fixedLength, int length)
        {
            if (!fixedLength && length > 4000)
            {
                return "CLOB";
            }
            return "VARCHAR2(" + length + " CHAR)";
        }

        /// <summary>
        /// Parameters are written as :name; UsesColonParameters tells RebuildOptions the same.
        /// </summary>
        public override string ParameterFormat()
        {
            return ":{0}";
        }

        public override bool UsesColonParameters()
        {
            return true;
        }

        public override bool SupportsIdentity()
        {
            return false;
        }

        public override bool IsUnicodeDefault()
        {
            return false;
        }

        public override bool SupportsLastInsertId()
        {
            return false;
        }

        /// <summary>
        /// Any bool becomes 1 or 0 whatever dbType says, matching MapDbType's Boolean to Int32.
        /// </summary>
        public override object ConvertValue(object value, System.Data.DbType dbType)
        {
            if (value is System.Boolean)
            {
                return ((bool)value) ? 1 : 0;
            }
            return base.ConvertValue(value, dbType);
        }

        public override System.Data.DbType MapDbType(System.Data.DbType dbType)
        {
            if (dbType == System.Data.DbType.Boolean)
            {
                return System.Data.DbType.Int32;
            }
            return dbType;
        }

        /// <summary>
        /// Passes the namespace on so a clone resolves the same client.
        /// </summary>
        protected internal override SqlFunctions.DataProvider CloneProvider()
        {
            return new OracleProvider(clientNamespace);
        }

        public override string BuildSql(EvdeFen.Sql.SqlParser parser)
        {
            return BuildOraclePagedSql(parser, this.GetRebuildOptions(), this.GetDialect());
        }

        /// <summary>
        /// Rename text comes from SqliteCsharpDialect.BuildRenameSql, shared with that dialect.
        /// </summary>
        public override string RenameTableSql(string oldName, string newName)
        {
            return SqlFunctions.SqliteCsharpDialect.BuildRenameSql(oldName, newName);
        }

        public override bool CanRebuild()
        {
            return false;
        }

        /// <summary>
        /// The fully built statement is wrapped and filtered on ROWNUM; the built statement and a
        /// range string go to StringUtil2.QG with the template's {0} and {1} slots. Offset 20 and
        /// limit 10 give the range &gt; 20 and "ROW_NUMBER" &lt;= 30; offset alone gives "&gt;
        /// offset", limit alone "&lt;= limit", and neither leaves the statement unwrapped.
        /// </summary>
        internal static string BuildOraclePagedSql(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.RebuildOptions options, EvdeFen.Sql.Dialect dialect)
        {
            EvdeFen.Sql.SqlQueryStatement query = parser.GetSelect();
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);
            if (query != null)
            {
                string template = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";
                if (query.GetLimit() > 0 && query.GetOffset() > 0)
                {
                    string range = "> " + query.GetOffset() + " and \"ROW_NUMBER\" <= " + (query.GetLimit() + query.GetOffset());
                    template = StringUtil2.QG(template, builder.Build(parser.GetStatement()), range);
                    return template;
                }
                else if (query.GetLimit() > 0 || query.GetOffset() > 0)
                {
                    if (query.GetOffset() > 0)
                    {
                        string offsetRange = "> " + query.GetOffset();
                        template = StringUtil2.QG(template, builder.Build(parser.GetStatement()), offsetRange);
                        return template;
                    }
                    if (query.GetLimit() > 0)
                    {
                        string limitRange = "<= " + query.GetLimit();
                        template = StringUtil2.QG(template, builder.Build(parser.GetStatement()), limitRange);
                        return template;
                    }
                }
            }
            return builder.Build(parser.GetStatement());
        }

        public override string ProviderName()
        {
            return clientNamespace;
        }

        /// <summary>
        /// Same layout as SqlServerProvider.BuildMergeSql but with MERGE INTO, aliases without AS
        /// and no trailing semicolon; the inner loop stops at the first matching key position.
        /// FormatIdentifier upper-cases the quoted names here.
        /// </summary>
        public override string BuildMergeSql(string target, string source,
            ItemList<string> columns, int[] keyIndexes)
        {
            TextBuilder keys = new TextBuilder();
            TextBuilder updates = new TextBuilder();
            TextBuilder names = new TextBuilder();
            TextBuilder values = new TextBuilder();
            for (int i = 0; i < columns.CM(); i++)
            {
                string column = columns.hx(i);
                if (names.P() > 0)
                {
                    names.oS(",");
                }
                names.oS(this.FormatIdentifier(column));
                bool isKey = false;
                for (int j = 0; j < keyIndexes.Length; j++)
                {
                    if (keyIndexes[j] == i)
                    {
                        isKey = true;
                        if (keys.P() > 0)
                        {
                            keys.oS(" AND ");
                        }
                        keys.oS("A.").oS(this.FormatIdentifier(column)).oS("=B.").oS(this.FormatIdentifier(column));
                        break;
                    }
                }
                if (!isKey)
                {
                    if (updates.P() > 0)
                    {
                        updates.oS(",");
                    }
                    updates.oS("A.").oS(this.FormatIdentifier(column)).oS("=B.").oS(this.FormatIdentifier(column));
                }
                if (values.P() > 0)
                {
                    values.oS(",");
                }
                values.oS("B.").oS(this.FormatIdentifier(column));
            }
            return "MERGE INTO " + target + " A USING " + source + " B ON (" + keys.ToString() +
                ")" + (updates.P() > 0 ? (" WHEN MATCHED THEN UPDATE SET " + updates.ToString()) : "") +
                " WHEN NOT MATCHED THEN INSERT (" + names.ToString() + ") VALUES (" +
                values.ToString() + ")";
        }

        public override string MinimumVersion()
        {
            return "9.0.0";
        }

        /// <summary>
        /// When StringUtil2.ge reports false, the name is first passed through StringUtil2.gs, then
        /// wrapped in double quotes; FormatIdentifier upper-cases the result afterwards.
        /// </summary>
        public override string QuoteIdentifier(string identifier)
        {
            if (!StringUtil2.ge(identifier))
            {
                identifier = StringUtil2.gs(identifier);
            }
            return System.String.Format(this.IdentifierFormat(), identifier);
        }

        public override string AutoIncrementSql()
        {
            return " INTEGER Primary Key";
        }
    }
    #endregion OracleProvider
}
