/*
 * Serves a set of system tables whose rows are built in memory on each query rather than read from
 * storage: SQL capabilities, query statistics, replication status, per-record results of the last
 * write, global options, provider information, schema files and connection hierarchy definitions.
 * Every class fills jbt in InitializeColumns, one entry per column index constant, and only then
 * calls base.InitializeColumns. Most GetData methods build rows as ItemList2 values placed at
 * those same indexes, while SyncStatusTable sets attributes by column name instead. SqlInfoTable
 * and OptionsTable narrow their rows with a single name/value condition from the statement's
 * criteria, whereas QueryStatsTable, SyncStatusTable, SchemaFilesTable and
 * ConnectionHierarchyTable read named values through t.
 */
namespace OAuthClient
{
    using System;

    using MelmeTro;
    using EvdeFen.Sql;

    /// <summary>
    /// Exposes the connection's SQL capabilities under sys_sqlinfo as NAME/VALUE pairs, one row per
    /// capability, rebuilt from the connection on every GetData call.
    /// </summary>
    internal sealed class SqlInfoTable : VirtualTableBase
    {
        /// <summary>
        /// These indexes place both the ColumnInfo entries in jbt and the values in each row's
        /// ItemList2, so they must stay distinct and below jbu.
        /// </summary>
        public static readonly int NameColumn = 0;
        public static readonly int ValueColumn = 1;
        /// <summary>
        /// AggregateKeys and AggregateFunctionNames are parallel arrays: BuildInfoRows reads index
        /// i from both, so they must keep the same length and order, or the name lookup throws
        /// IndexOutOfRangeException or pairs a key with the wrong name.
        /// </summary>
        public static readonly string[] AggregateKeys = new string[] { "avg", "count", "max", "min", "sum", "distinct", "countdistinct" };
        public static readonly string[] AggregateFunctionNames = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT", "COUNTDISTINCT" };

        public SqlInfoTable() : base("sys_sqlinfo") { }

        /// <summary>
        /// Because y is set to an empty array, jbt gets exactly jbu slots, here two. Both slots are
        /// filled before base.InitializeColumns runs; adding a column means raising jbu, adding an
        /// index constant and filling its slot here.
        /// </summary>
        override public void InitializeColumns()
        {
            jbu = 2;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[NameColumn] = this.g(NameColumn, "NAME", 255);
            jbt[ValueColumn] = this.g(ValueColumn, "VALUE", 2000);

            base.InitializeColumns();
        }

        /// <summary>
        /// Precondition: access must be a DataAccessWrapper whose connection is an IConnection,
        /// since either cast throws InvalidCastException otherwise. Every row is built first and
        /// only then narrowed, so a filter never saves the capability lookups.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            IConnection connection = (IConnection)((DataAccessWrapper)access).GetConnection();
            connection.Uf();

            // First, build all of the info rows.
            ItemList<MIRORELItem> rows = BuildInfoRows(connection);

            // Then apply a simple filter on a single column, if one was given.
            SqlConditionNode condition = statement.GetCriteria();

            // Filtering happens only when the whole criteria is one SqlCriteria with a column on
            // the left, a non-null operator and a non-null right side. Any other condition node
            // type, or no criteria at all, returns every row unchanged.
            if (condition is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)condition;
                if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null)
                {
                    try
                    {
                        // The right-hand side is evaluated to a string once and used for every
                        // row. Any failure during evaluation or filtering surfaces as an
                        // MIRORELException that carries the original exception.
                        return FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
                    }
                    catch (Exception ex)
                    {
                        throw new MIRORELException("", ErrorText.H(ex), ex);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Rows are added in a fixed order, one per capability, so the row count stays the same
        /// between calls except for DIALECT, which appears only under the condition checked below.
        /// Several values mix spellings: most flags read "YES"/"NO", but SUPPORTSENHANCEDSQL,
        /// MERGE_ALWAYS and CHECKCACHE_USE_PARENTID read "true"/"false", so readers must match each
        /// row's own spelling.
        /// </summary>
        private ItemList<MIRORELItem> BuildInfoRows(IConnection connection)
        {
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            // Add the Aggregate Functions that are supported.
            if (connection.LU("aggs"))
            {
                // When "aggs" passes connection.LU, the full fixed list is reported and the
                // per-key checks below are skipped entirely.
                rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
            }
            else
            {
                TextBuilder2 aggregates = new TextBuilder2();

                // Each key that passes connection.LU adds its matching upper-case name, with ", "
                // passed to nwd first once aggregates.t() is above zero. Example: if only "count"
                // and "sum" pass, nwd receives "COUNT", then ", ", then "SUM", in AggregateKeys
                // order.
                for (int i = 0; i < AggregateKeys.Length; i++)
                {
                    if (connection.LU(AggregateKeys[i]))
                    {
                        if (aggregates.t() > 0)
                        {
                            aggregates.nwd(", ");
                        }
                        aggregates.nwd(AggregateFunctionNames[i]);
                    }
                }

                // The row is added even when no key passes, so AGGREGATE_FUNCTIONS is always
                // present in the result.
                rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString()));
            }

            // Add Count features
            rows.Add(this.CreateRow("COUNT", connection.LU("count") ? "YES" : "NO"));

            // Add Create Table features
            rows.Add(this.CreateRow("CREATE_TABLE", connection.LU("create") ? "CREATE_TABLE" : "NO"));

            // Setup the IdentifierQuotes character if exists
            rows.Add(this.CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.by(DbOptions.IdentifierOpenQuote, "[")));
            rows.Add(this.CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.by(DbOptions.IdentifierCloseQuote, "]")));

            // Include the set of operators that are supported by this provider.
            TextBuilder2 operators = new TextBuilder2();
            // When GetExtraKeys returns null the loop is skipped, but the SUPPORTED_OPERATORS row
            // is still added. Operators are separated by ", " in the order GetExtraKeys returns
            // them.
            if (GetSupportedOperators() != null)
            {
                foreach (string op in GetSupportedOperators())
                {
                    if (operators.t() > 0)
                    {
                        operators.nwd(", ");
                    }
                    operators.nwd(op);
                }
            }
            rows.Add(this.CreateRow("SUPPORTED_OPERATORS", operators.ToString()));

            // Include the group by capabilities.
            string groupBy = "NO";
            // The value is "NO" unless "groupby" passes; only then are "groupbynorelation" and
            // "groupbycollate" consulted. Example: groupby and groupbycollate true with
            // groupbynorelation false gives "EQUALS_SELECT, SQL_GB_COLLATE".
            if (connection.LU("groupby"))
            {
                groupBy = "";
                if (connection.LU("groupbynorelation"))
                {
                    groupBy = "NO_RELATION";
                }
                else
                {
                    groupBy = "EQUALS_SELECT";
                }

                if (connection.LU("groupbycollate"))
                {
                    groupBy = groupBy + ", SQL_GB_COLLATE";
                }
            }
            rows.Add(this.CreateRow("GROUP_BY", groupBy));

            // Setup the OJ_CAPABILITIES
            string joinCapabilities = "";
            // "joins" is checked first, so when both flags pass, the shorter LEFT, RIGHT, FULL,
            // INNER list wins over the "joinsfull" list.
            if (connection.LU("joins"))
            {
                joinCapabilities = "LEFT, RIGHT, FULL, INNER";
            }
            else if (connection.LU("joinsfull"))
            {
                joinCapabilities = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
            }
            // The same two flags decide both OJ_CAPABILITIES and OUTER_JOINS, so when neither
            // passes both rows read "NO".
            rows.Add(this.CreateRow("OJ_CAPABILITIES", (connection.LU("joins") || connection.LU("joinsfull")) ? joinCapabilities : "NO"));

            // Setup the OuterJoin types that are supported
            rows.Add(this.CreateRow("OUTER_JOINS", (connection.LU("joins") || connection.LU("joinsfull")) ? "YES" : "NO"));


            // Setup the SUBQUERIES
            string subqueries = "";
            // "subqueriesfull" takes precedence over "subqueries"; when neither passes, subqueries
            // keeps its initial text and the row below reports "NO" if StringUtil2.Tk is true for
            // it.
            if (connection.LU("subqueriesfull"))
            {
                subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            }
            else if (connection.LU("subqueries"))
            {
                subqueries = "COMPARISON, EXISTS, IN";
            }
            rows.Add(this.CreateRow("SUBQUERIES", StringUtil2.Tk(subqueries) ? "NO" : subqueries));

            // Setup Function lists
            rows.Add(this.CreateRow("STRING_FUNCTIONS", FormatStringFunctions(connection.Sc(DbOptions.StringFunctions))));
            // Each of the three function lists comes from connection.Sc for its own DbOptions key
            // and goes through the matching Format method, which substitutes a fixed default list
            // when StringUtil2.Tk is true for the configured text.
            rows.Add(this.CreateRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.Sc(DbOptions.NumericFunctions))));
            rows.Add(this.CreateRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.Sc(DbOptions.TimeDateFunctions))));

            // Replication options
            // skip tables
            rows.Add(this.CreateRow("REPLICATION_SKIP_TABLES", connection.by(DbOptions.ReplicationSkipTables, null)));
            // timecheck columns
            rows.Add(this.CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.by(DbOptions.ReplicationTimeCheckColumns, null)));

            // Setup remaining options
            rows.Add(this.CreateRow("IDENTIFIER_PATTERN", connection.by(DbOptions.IdentifierPattern, null)));
            // The second argument to bJ here is false, and the result is turned into "YES" or "NO"
            // rather than a boolean string.
            rows.Add(this.CreateRow("SUPPORT_TRANSACTION", connection.bJ(DbOptions.SupportTransaction, false) ? "YES" : "NO"));
            Object dialect = connection.LL(DbOptions.Dialect);
            // DIALECT is added only for a non-null value that is not a Dialect instance. Such a
            // value must be a string, since the cast below throws InvalidCastException for any
            // other type.
            if (dialect != null && !(dialect is Dialect))
            {
                rows.Add(this.CreateRow("DIALECT", (string)dialect));
            }
            rows.Add(this.CreateRow("KEY_PROPERTIES", connection.by(DbOptions.KeyProperties, null)));
            rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.bJ(DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
            rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_CATALOGS", connection.bJ(DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));

            // The property is read under its mixed-case key, but the row name is upper-cased,
            // giving "DATASYNCVERSION"; the same applies to "DATASYNCCATEGORY" and "REALDB" below.
            rows.Add(this.CreateRow("DataSyncVersion".ToUpper(), ProviderInfo.GetProviderProperty("DataSyncVersion")));
            rows.Add(this.CreateRow("DataSyncCategory".ToUpper(), ProviderInfo.GetProviderProperty("DataSyncCategory")));
            rows.Add(this.CreateRow("SUPPORTSENHANCEDSQL", SupportsEnhancedSQL(connection) ? "true" : "false"));

            // Batch operations are reported as "YES" if any one of the bulk insert, update or
            // delete keys passes connection.LU.
            rows.Add(this.CreateRow("SUPPORTS_BATCH_OPERATIONS", connection.LU("bulkinsert") || connection.LU("bulkupdate") || connection.LU("bulkdelete") ? "YES" : "NO"));
            rows.Add(this.CreateRow("SQL_CAP", GetSqlCapabilities()));
            rows.Add(this.CreateRow("APP_CFG", ProviderInfo.GetProviderProperty("AppCfg")));
            // GetDbOption returns an object that is cast straight to string, so this option must
            // hold a string or null, or the cast throws InvalidCastException.
            rows.Add(this.CreateRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetDbOption(DbOptions.PreferredCacheOptions)));
            rows.Add(this.CreateRow("ENABLE_EF_ADVANCED_QUERY", connection.bJ(DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
            rows.Add(this.CreateRow("PSEUDO_COLUMNS", connection.by(DbOptions.PseudoColumns, null)));
            rows.Add(this.CreateRow("MERGE_ALWAYS", connection.bJ(DbOptions.MergeAlways, false) ? "true" : "false"));
            rows.Add(this.CreateRow("REPLICATION_MIN_DATE_QUERY", connection.by(DbOptions.ReplicationMinDateQuery, null)));
            rows.Add(this.CreateRow("REPLICATION_MIN_FUNCTION", connection.by(DbOptions.ReplicationMinFunction, null)));
            rows.Add(this.CreateRow("REPLICATION_START_DATE", connection.by(DbOptions.ReplicationStartDate, null)));
            rows.Add(this.CreateRow("REPLICATION_MAX_DATE_QUERY", connection.by(DbOptions.ReplicationMaxDateQuery, null)));
            rows.Add(this.CreateRow("REPLICATION_MAX_FUNCTION", connection.by(DbOptions.ReplicationMaxFunction, null)));
            rows.Add(this.CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.by(DbOptions.IgnoreIntervalsOnInitialReplicate, null)));
            rows.Add(this.CreateRow("CHECKCACHE_USE_PARENTID", connection.bJ(DbOptions.CheckCacheUseParentId, false) ? "true" : "false"));

            // A null array from bw yields an empty VALUE; otherwise the names go through
            // StringUtil2.Lx with "," as its first argument.
            string[] procedures = connection.bw(DbOptions.CreateSchemaProcedures, null);
            rows.Add(this.CreateRow("CREATE_SCHEMA_PROCEDURES", procedures != null ? StringUtil2.Lx(",", procedures) : ""));
            rows.Add(this.CreateRow("ALLOW_MULTIPLE_SCHEMAS", connection.bJ(DbOptions.AllowMultipleSchemas, false) ? "YES" : "NO"));
            rows.Add(this.CreateRow("RealDB".ToUpper(), ProviderInfo.GetProviderProperty("RealDB")));

            return rows;
        }

        /// <summary>
        /// Returns a new list holding only the rows whose named attribute satisfies the operator;
        /// source is read but not changed. Rows whose attribute is null are always dropped.
        /// Example: NAME = 'COUNT' keeps the COUNT row when StringHelper.i matches its NAME against
        /// "COUNT".
        /// </summary>
        private static ItemList<MIRORELItem> FilterRows(string column, string op, string value, ItemList<MIRORELItem> source)
        {
            ItemList<MIRORELItem> result = new ItemList<MIRORELItem>();
            using (ItemEnumerator<MIRORELItem> enumerator = source.a()) {
                while (enumerator.MoveNext()) {
                    MIRORELItem item = enumerator.Current;
                    string attr = item.GetAttr(column);
                    if (attr != null)
                    {
                        bool matches = false;
                        // Only two operators are handled: "LIKE", checked through StringHelper.i,
                        // and exactly "=", checked with an ordinal Equals. Any other operator,
                        // such as "<>", leaves matches false for every row, so the result is
                        // empty.
                        if (StringHelper.i(op, "LIKE"))
                        {
                            matches = GlobMatcher.IsMatchIgnoreCase(attr, StringUtil2.nk(value));
                        }
                        else if (op.Equals("="))
                        {
                            matches = StringHelper.i(attr, value);
                        }

                        if (matches)
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Relies on jbt already being sized by InitializeColumns: the ItemList2 gets jbt.Length
        /// slots and only the NAME and VALUE indexes are then given values.
        /// </summary>
        private MIRORELItem CreateRow(string name, string value)
        {
            ItemList2 values = new ItemList2(jbt.Length);
            values.H(jbt.Length);
            values.S(NameColumn, (object)name);
            values.S(ValueColumn, (object)value);
            return new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
        }

        /// <summary>
        /// The operator names shown in SUPPORTED_OPERATORS come from ProviderInfo.GetExtraKeys, and
        /// a null result from it is allowed.
        /// </summary>
        private static string[] GetSupportedOperators()
        {
            return ProviderInfo.GetExtraKeys();
        }

        /// <summary>
        /// When StringUtil2.Tk is false for the configured text, each piece from StringUtil2.LP is
        /// trimmed, upper-cased with the current culture and joined with "," and no space, unlike
        /// the ", " used for aggregates. Otherwise the fixed default list below is returned.
        /// </summary>
        private static string FormatStringFunctions(string functions)
        {
            if (!StringUtil2.Tk(functions))
            {
                TextBuilder2 builder = new TextBuilder2();
                // Example: if LP yields "left " and " rtrim", the returned text is "LEFT,RTRIM".
                string[] parts = StringUtil2.LP(functions, ',');
                for (int i = 0; i < parts.Length; i++) {
                    string part = parts[i].Trim();
                    if (builder.t() > 0)
                    {
                        builder.nwd(",");
                    }
                    builder.nwd(part.ToUpper());
                }

                return builder.ToString();
            }

            return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
        }

        /// <summary>
        /// Follows the same trim, upper-case and "," steps as FormatStringFunctions, but falls back
        /// to its own numeric default list.
        /// </summary>
        private static string FormatNumericFunctions(string functions)
        {
            if (!StringUtil2.Tk(functions))
            {
                TextBuilder2 builder = new TextBuilder2();
                string[] parts = StringUtil2.LP(functions, ',');
                for (int i = 0; i < parts.Length; i++) {
                    string part = parts[i].Trim();
                    if (builder.t() > 0)
                    {
                        builder.nwd(",");
                    }
                    builder.nwd(part.ToUpper());
                }

                return builder.ToString();
            }

            return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
        }

        /// <summary>
        /// Follows the same steps as FormatStringFunctions, but falls back to the date and time
        /// default list.
        /// </summary>
        private static string FormatTimeDateFunctions(string functions)
        {
            if (!StringUtil2.Tk(functions))
            {
                TextBuilder2 builder = new TextBuilder2();
                string[] parts = StringUtil2.LP(functions, ',');
                for (int i = 0; i < parts.Length; i++) {
                    string part = parts[i].Trim();
                    if (builder.t() > 0)
                    {
                        builder.nwd(",");
                    }
                    builder.nwd(part.ToUpper());
                }

                return builder.ToString();
            }

            return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
        }

        /// <summary>
        /// Walks the chain of IDataAccess objects that starts at conn.Uf() and follows GetNext
        /// until it gets null. The result is true if any link in the chain is an
        /// EnhancedQueryAccess, and the walk continues to the end even after a match.
        /// </summary>
        private static bool SupportsEnhancedSQL(IConnection conn)
        {
            bool result = false;
            IDataAccess access = conn.Uf();

            while (access != null)
            {
                if (access is EnhancedQueryAccess)
                {
                    result = true;
                }

                // An exception from GetNext ends the walk without failing the call, so any match
                // found before the failure still counts.
                try
                {
                    access = access.GetNext();
                }
                catch (Exception) { access = null; }
            }

            return result;
        }
        /// <summary>
        /// Provides the SQL_CAP row value straight from ProviderInfo.GetAuthProperties, with no
        /// reformatting.
        /// </summary>
        private static string GetSqlCapabilities()
        {
            return ProviderInfo.GetAuthProperties();
        }
    }

    /// <summary>
    /// Lists query statistics under sys_querystats as one row per QueryStatRecord, narrowed by
    /// optional Id and ConnectionId values.
    /// </summary>
    internal sealed class QueryStatsTable : VirtualTableBase
    {
        public static readonly int IdColumn = 0;
        public static readonly int SqlColumn = 1;
        public static readonly int StartTimeColumn = 2;
        public static readonly int IsRunningColumn = 3;
        public static readonly int AffectedRowsColumn = 4;

        public QueryStatsTable() : base("sys_querystats") { }

        /// <summary>
        /// The StartTime, IsRunning and AffectedRows slots are created through H, P and c instead
        /// of g, but the five slots are still filled before the base call.
        /// </summary>
        override public void InitializeColumns()
        {
            jbu = 5;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[IdColumn] = g(IdColumn, "Id", 255);
            jbt[SqlColumn] = g(SqlColumn, "Sql", 255);
            jbt[StartTimeColumn] = H(StartTimeColumn, "StartTime");
            jbt[IsRunningColumn] = P(IsRunningColumn, "IsRunning");
            jbt[AffectedRowsColumn] = c(AffectedRowsColumn, "AffectedRows");

            base.InitializeColumns();
        }


        /// <summary>
        /// Both values are read by name through t and handed to GetStats in (connectionId, id)
        /// order, which is the reverse of the order they are read here.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            // Retrieve any filter criteria for this entity - they are attached to the query statement.
            string id = t(statement, "Id", parameters);
            string connectionId = t(statement, "ConnectionId", parameters);

            return GetStats(connectionId, id);
        }

        private ItemList<MIRORELItem> GetStats(string connectionId, string id)
        {
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            // One row is produced per record returned by QueryStatsSource.j, keeping the order of
            // that array.
            QueryStatRecord[] stats = QueryStatsSource.j(connectionId, id);
            for (int i = 0; i < stats.Length; i++)
            {
                QueryStatRecord stat = stats[i];
                rows.Add(this.CreateRow(stat));
            }

            return rows;
        }

        /// <summary>
        /// Every value is stored as a string: StartTime through nQp with a "yyyy-MM-dd HH:mm:ss"
        /// pattern, or null when jds is null; IsRunning as "true" or "false"; and AffectedRows
        /// through string concatenation, so 7 becomes "7".
        /// </summary>
        private MIRORELItem CreateRow(QueryStatRecord stat)
        {
            ItemList2 values = new ItemList2(jbt.Length);
            values.H(jbt.Length);
            values.S(IdColumn, (object)stat.n);
            values.S(SqlColumn, (object)stat.V);
            values.S(StartTimeColumn, (object)(stat.jds == null ? null : stat.jds.nQp("yyyy-MM-dd HH:mm:ss")));
            values.S(IsRunningColumn, (object)(stat.w ? "true" : "false"));
            values.S(AffectedRowsColumn, (object)("" + stat.L));
            return new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
        }
    }

    /// <summary>
    /// Lists replication status under sys_syncstatus, one row for each entry that ReplicateReader
    /// yields.
    /// </summary>
    internal sealed class SyncStatusTable : VirtualTableBase
    {
        public static readonly int ReplicateIdColumn = 0;
        public static readonly int SourceColumn = 1;
        public static readonly int DestinationColumn = 2;
        public static readonly int QueryColumn = 3;
        public static readonly int LastModTimeColumn = 4;
        public static readonly int LastRunTimeColumn = 5;
        public static readonly int StatusColumn = 6;
        public static readonly int InfoColumn = 7;
        public static readonly int AffectedRowsColumn = 8;
        public static readonly int OtherColumn = 9;

        public SyncStatusTable() : base("sys_syncstatus") { }

        override public void InitializeColumns()
        {
            jbu = 10;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[ReplicateIdColumn] = g(ReplicateIdColumn, "ReplicateId", 255);
            jbt[SourceColumn] = g(SourceColumn, "Source", 4000);
            jbt[DestinationColumn] = g(DestinationColumn, "Destination", 4000);
            jbt[QueryColumn] = g(QueryColumn, "Query", 4000);
            jbt[LastModTimeColumn] = H(LastModTimeColumn, "LastModTime");
            jbt[LastRunTimeColumn] = H(LastRunTimeColumn, "LastRunTime");
            jbt[StatusColumn] = g(StatusColumn, "Status", 255);
            jbt[InfoColumn] = g(InfoColumn, "Info", 255);
            jbt[AffectedRowsColumn] = c(AffectedRowsColumn, "AffectedRows");
            jbt[OtherColumn] = g(OtherColumn, "Other", 4000);

            base.InitializeColumns();
        }


        /// <summary>
        /// Precondition: access must be a DataAccessWrapper that holds an IConnection. The optional
        /// Query value, read through t, limits which replications are listed.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            // Retrieve any filter criteria for this entity - they are attached to the query statement.
            IConnection connection = (IConnection)((DataAccessWrapper)access).GetConnection();
            string query = t(statement, "Query", parameters);
            return LoadSyncStatus(query, connection);
        }

        private ItemList<MIRORELItem> LoadSyncStatus(string query, IConnection connection)
        {
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();
            SqlReplicateStatement replicate = null;
            // Query text for which StringUtil2.Tk is false is parsed into a SqlReplicateStatement;
            // otherwise null is passed to reader.P. Parse errors are not caught here and reach the
            // caller unchanged.
            if (!StringUtil2.Tk(query))
            {
                replicate = EvdeFen.Sql.SqlParser.Parse(query).GetReplicate();
            }
            ReplicateReader reader = ReplicateReader.t(connection, connection.ft());
            reader.P(replicate);

            while(reader.q())
            {
                // Unlike the other tables, rows are built with SetAttr by name, so these attribute
                // names must stay identical to the column names given in InitializeColumns.
                MIRORELItem item = ItemFactory.CreateEmptyItem();
                item.SetAttr("ReplicateId", reader.F());
                item.SetAttr("Source", reader.k());
                item.SetAttr("Destination", reader.P());
                item.SetAttr("Query", reader.r());
                // Times use the "yyyy-MM-dd'T'HH:mm:ssZ" pattern, which differs from the one used
                // by QueryStatsTable, and a null time is stored as null.
                if (reader.Y() != null)
                {
                    item.SetAttr("LastModTime", reader.Y().nQp("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                else
                {
                    item.SetAttr("LastModTime", null);
                }
                if (reader.H() != null)
                {
                    item.SetAttr("LastRunTime", reader.H().nQp("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                else
                {
                    item.SetAttr("LastRunTime", null);
                }
                item.SetAttr("Status", reader.E());
                item.SetAttr("Info", reader.x());
                // The count is turned into a string by concatenation, so 12 becomes "12".
                item.SetAttr("AffectedRows", "" + reader.W());
                item.SetAttr("Other", reader.o());

                rows.Add(item);
            }

            return rows;
        }
    }

    /// <summary>
    /// Reports per-record outcomes of the last write under sys_identity: one row per affected
    /// record, giving its key value, the batch text, the operation type and any error message.
    /// </summary>
    internal sealed class IdentityTable : VirtualTableBase
    {
        public static readonly int IdColumn = 0;
        public static readonly int BatchColumn = 1;
        public static readonly int OperationColumn = 2;
        public static readonly int MessageColumn = 3;

        public IdentityTable() : base("sys_identity") { }

        override public void InitializeColumns()
        {
            jbu = 4;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[IdColumn] = g(IdColumn, "Id", 255);
            jbt[BatchColumn] = g(BatchColumn, "Batch", 255);
            jbt[OperationColumn] = g(OperationColumn, "Operation", 255);
            jbt[MessageColumn] = g(MessageColumn, "Message", 255);

            base.InitializeColumns();
        }


        /// <summary>
        /// Everything comes from the QueryResultState returned by connection.Up(). When that state
        /// is null, the empty list is returned and nothing else is read.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            IConnection connection = (IConnection)((DataAccessWrapper)access).GetConnection();

            QueryResultState state = connection.Up();


            // Create a new row list.
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            if (state != null)
            {

                // Key values are read from the first key column of the result table, as found by
                // GetKeyColumnName.
                string keyColumn = GetKeyColumnName(state.GetResultTable(), connection);
                ItemList<MIRORELItem> items = state.GetItems();
                string batch = state.GetQueryText();
                SqlParser parser = state.GetParser();

                // The operation stays "UNKNOWN" when there is no parser or when the statement type
                // is not INSERT, UPDATE, DELETE or UPSERT.
                String operation = "UNKNOWN";

                if (parser != null)
                {
                    if (parser.GetStatementType() == StatementType.INSERT)
                    {
                        operation = "INSERTED";
                    }
                    else if (parser.GetStatementType() == StatementType.UPDATE)
                    {
                        operation = "UPDATED";
                    }
                    else if (parser.GetStatementType() == StatementType.DELETE)
                    {
                        operation = "DELETED";
                    }
                    else if (parser.GetStatementType() == StatementType.UPSERT)
                    {
                        operation = "UPSERTED";
                    }
                }

                // Records held in the state are used when present; only when items is null are the
                // outcomes read back from the LastResultInfo table instead.
                if (items != null)
                {
                    // Build one row per returned record, keyed on the key column of the table.

                    using (ItemEnumerator<MIRORELItem> enumerator = items.a()) {
                        while (enumerator.MoveNext()) {
                            MIRORELItem item = enumerator.Current;
                            ItemList2 values = new ItemList2(jbt.Length);
                            values.H(jbt.Length);
                            // When StringUtil2.Tk is true for keyColumn, the "Id" attribute is
                            // read instead of a key column.
                            values.S(IdColumn, (object)item.GetAttr(StringUtil2.Tk(keyColumn) ? "Id" : keyColumn));
                            values.S(BatchColumn, (object)batch);
                            values.S(OperationColumn, (object)operation);

                            // A message is written only for a record whose Success attribute makes
                            // StringUtil2.kd return false and whose ErrorMessage is non-empty per
                            // Tk; otherwise MessageColumn keeps whatever values.H put there.
                            if (!StringUtil2.kd(item.GetAttr("Success"), false))
                            {
                                string errorMessage = item.GetAttr("ErrorMessage");
                                string errorStatusCode = item.GetAttr("ErrorStatusCode");
                                if (!StringUtil2.Tk(errorMessage))
                                {
                                    // The conditional binds looser than the concatenation, so the
                                    // result is either "FAILED" or the whole status:message
                                    // string. Example: status "400" with message "Bad Request"
                                    // gives "400:Bad Request".
                                    String message = StringUtil2.Tk(errorStatusCode) ? "FAILED" : (String)errorStatusCode + ":" + errorMessage;
                                    values.S(MessageColumn, (object)message);
                                }
                            }
                            MIRORELItem row = new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
                            rows.Add(row);
                        }
                    }
                }
                else
                {
                    // Otherwise the Ids and errors are read from the LastResultInfo table.
                    BulkRowsManager manager = connection.Tb();
                    // These are declared outside the try so that the catch can close whatever was
                    // already opened before a failure.
                    IDataStatement selectStatement = null;
                    IResultSet resultSet = null;
                    ColumnInfoCollection columns;
                    try
                    {
                        SqlTable table = SqlTable.CreateBuilder("LastResultInfo").Build();
                        selectStatement = manager.CreateSelectStatement(table);
                        resultSet = manager.GetTableAccess(table).ExecuteQuery(selectStatement, null, 0);

                        columns = new ColumnInfoCollection(resultSet.GetMetadata());
                    }
                    catch (Exception)
                    {
                        // Any failure while opening LastResultInfo closes what was opened and
                        // returns the empty list, so the caller sees no rows rather than an error.
                        if (resultSet != null)
                        {
                            resultSet.Close();
                        }
                        if (selectStatement != null)
                        {
                            selectStatement.Close();
                        }
                        return rows;
                    }

                    try
                    {
                        int successIndex = columns.IndexOfColumn("Success", null);
                        int statusCodeIndex = columns.IndexOfColumn("ErrorStatusCode", null);
                        int messageIndex = columns.IndexOfColumn("ErrorMessage", null);

                        // With no key column, keyIndex is -1 and the Id slot of every row is left
                        // as values.H set it.
                        int keyIndex = StringUtil2.Tk(keyColumn) ? -1 : columns.IndexOfColumn(keyColumn, null);

                        while (resultSet.Next())
                        {
                            ItemList2 values = new ItemList2(jbt.Length);
                            values.H(jbt.Length);

                            if (keyIndex > -1)
                            {
                                values.S(IdColumn, (object)(string)resultSet.GetValue(keyIndex, 16));
                            }

                            values.S(BatchColumn, (object)batch);
                            values.S(OperationColumn, (object)operation);

                            // The Success, ErrorMessage and ErrorStatusCode values are read by
                            // their indexes in the result metadata, and the message is built by
                            // the same rules as in the in-memory branch above.
                            if (!((bool)resultSet.GetValue(successIndex, 3)))
                            {
                                string errorMessage = (string)resultSet.GetValue(messageIndex, 16);
                                String errorStatusCode = (string)resultSet.GetValue(statusCodeIndex, 16);
                                if (!StringUtil2.Tk(errorMessage))
                                {
                                    String message = StringUtil2.Tk(errorStatusCode) ? "FAILED" : (String)errorStatusCode + ":" + errorMessage;
                                    values.S(MessageColumn, (object)message);
                                }
                            }
                            MIRORELItem row = new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
                            rows.Add(row);
                        }

                    }
                    finally
                    {
                        // Close runs whether or not reading the rows succeeded, and any exception
                        // from Close is swallowed so it cannot hide the outcome of the read.
                        try
                        {
                            resultSet.Close();
                        }
                        catch (System.Exception) { }
                    }
                }
            }


            return rows;
        }
        /// <summary>
        /// Returns the name of the first column, in GetColumns order, whose GetIsKey is true. The
        /// result is "" when table is null, when no column is a key, or when any exception occurs,
        /// since exceptions are swallowed. For a key made of several columns, only the first is
        /// returned.
        /// </summary>
        public static string GetKeyColumnName(SqlTable table, EvdeFen.Sql.IDataConnection connection)
        {
            string keyColumn = "";
            try
            {

                if (table != null)
                {
                    foreach (EvdeFen.Sql.ColumnInfo column in connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()))
                    {
                        if (column.GetIsKey())
                        {
                            keyColumn = column.GetColumnName();
                            break;
                        }
                    }
                }
            }
            catch (Exception) { }

            return keyColumn;
        }
    }

    /// <summary>
    /// Lists the global configuration under sys_options, one Name/Value row per DbOptions member
    /// that has a value, without reading from any connection.
    /// </summary>
    internal sealed class OptionsTable : VirtualTableBase
    {
        public static readonly int NameColumn = 0;
        public static readonly int ValueColumn = 1;

        public OptionsTable() : base("sys_options") { }

        override public void InitializeColumns()
        {
            jbu = 2;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[NameColumn] = g(NameColumn, "Name", 255);
            jbt[ValueColumn] = g(ValueColumn, "Value", 2000);

            base.InitializeColumns();
        }

        /// <summary>
        /// access and parameters are not read; the rows depend only on
        /// DataAccessFactory.GlobalConfig, narrowed by the same single-condition filter that
        /// SqlInfoTable applies.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            // First, build the set of Options
            ItemList<MIRORELItem> rows = BuildOptionRows();

            // Then apply a simple filter on a single column, if one was given.
            SqlConditionNode condition = statement.GetCriteria();

            if (condition is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)condition;
                if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null)
                {
                    try
                    {
                        return FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
                    }
                    catch (Exception ex)
                    {
                        throw new MIRORELException("", ErrorText.H(ex), ex);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Applies the same rules as SqlInfoTable.FilterRows: null attributes are dropped, only
        /// "LIKE" and "=" can match, and any other operator gives an empty result.
        /// </summary>
        private static ItemList<MIRORELItem> FilterRows(string column, string op, string value, ItemList<MIRORELItem> source)
        {
            ItemList<MIRORELItem> result = new ItemList<MIRORELItem>();
            using (ItemEnumerator<MIRORELItem> enumerator = source.a()) {
                while (enumerator.MoveNext()) {
                    MIRORELItem item = enumerator.Current;
                    string attr = item.GetAttr(column);
                    if (attr != null)
                    {
                        bool matches = false;
                        if (StringHelper.i(op, "LIKE"))
                        {
                            matches = GlobMatcher.IsMatchIgnoreCase(attr, StringUtil2.nk(value));
                        }
                        else if (op.Equals("="))
                        {
                            matches = StringHelper.i(attr, value);
                        }

                        if (matches)
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        private MIRORELItem CreateRow(string name, string value)
        {
            ItemList2 values = new ItemList2(jbt.Length);
            values.H(jbt.Length);
            values.S(NameColumn, (object)name);
            values.S(ValueColumn, (object)value);
            return new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
        }

        /// <summary>
        /// Walks every value of the DbOptions enum in the order Enum.GetValues returns it, asks
        /// GlobalConfig for each, and uses the enum member's name as the row Name.
        /// </summary>
        private ItemList<MIRORELItem> BuildOptionRows()
        {
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            Array options = System.Enum.GetValues(typeof(EvdeFen.Sql.DbOptions));
            if (options != null)
            {
                for (int i = 0; i < options.Length; i++)
                {
                    EvdeFen.Sql.DbOptions option = (EvdeFen.Sql.DbOptions)options.GetValue(i);
                    object value = DataAccessFactory.GlobalConfig.GetConfigAsObject(option);
                    if (value != null)
                    {
                        // Only string, bool and int values become rows through ToString, so a bool
                        // reads "True" or "False". Null values and values of any other type
                        // besides string[] are skipped without a row.
                        if (value is string || value is bool || value is int)
                        {
                            rows.Add(CreateRow(System.Enum.GetName(typeof(EvdeFen.Sql.DbOptions), option), value.ToString()));
                        }
                        else if (value is string[])
                        {
                            // Array parts are joined with "," and no space, so {"a", "b"} becomes
                            // "a,b". An empty array still adds a row.
                            TextBuilder2 builder = new TextBuilder2();
                            string[] parts = (string[])value;
                            for (int j = 0; j < parts.Length; j++)
                            {
                                if (j != 0)
                                {
                                    builder.nwd(",");
                                }
                                builder.nwd(parts[j]);
                            }
                            rows.Add(CreateRow(System.Enum.GetName(typeof(EvdeFen.Sql.DbOptions), option), builder.ToString()));
                        }
                    }
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// Publishes provider properties under sys_information as exactly one row whose ten columns
    /// each come from ProviderInfo.GetProviderProperty.
    /// </summary>
    internal sealed class InformationTable : VirtualTableBase
    {
        public static readonly int ProductColumn = 0;
        public static readonly int VersionColumn = 1;
        public static readonly int DatasourceColumn = 2;
        public static readonly int NodeIdColumn = 3;
        public static readonly int HelpUrlColumn = 4;
        public static readonly int LicenseColumn = 5;
        public static readonly int LocationColumn = 6;
        public static readonly int EnvironmentColumn = 7;
        public static readonly int DataSyncVersionColumn = 8;
        public static readonly int DataSyncCategoryColumn = 9;

        public InformationTable() : base("sys_information") { }

        override public void InitializeColumns()
        {
            jbu = 10;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[ProductColumn] = g(ProductColumn, "Product", 255);
            jbt[VersionColumn] = g(VersionColumn, "Version", 2000);
            jbt[DatasourceColumn] = g(DatasourceColumn, "Datasource", 255);
            jbt[NodeIdColumn] = g(NodeIdColumn, "NodeId", 2000);
            jbt[HelpUrlColumn] = g(HelpUrlColumn, "HelpURL", 2000);
            jbt[LicenseColumn] = g(LicenseColumn, "License", 255);
            jbt[LocationColumn] = g(LocationColumn, "Location", 4096);
            jbt[EnvironmentColumn] = g(EnvironmentColumn, "Environment", 255);
            jbt[DataSyncVersionColumn] = g(DataSyncVersionColumn, "DataSyncVersion", 255);
            jbt[DataSyncCategoryColumn] = g(DataSyncCategoryColumn, "DataSyncCategory", 255);

            base.InitializeColumns();
        }


        /// <summary>
        /// The statement, parameters and access are not read, so every query gets the same single
        /// row regardless of its criteria.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            // Create a new row list.
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            ItemList2 values = new ItemList2(jbt.Length);
            values.H(jbt.Length);
            values.S(ProductColumn, (object)ProviderInfo.GetProviderProperty("Product"));
            values.S(VersionColumn, (object)ProviderInfo.GetProviderProperty("Version"));
            values.S(DatasourceColumn, (object)ProviderInfo.GetProviderProperty("Datasource"));
            values.S(NodeIdColumn, (object)ProviderInfo.GetProviderProperty("NodeId"));
            values.S(HelpUrlColumn, (object)ProviderInfo.GetProviderProperty("HelpURL"));
            values.S(LicenseColumn, (object)ProviderInfo.GetProviderProperty("License"));
            values.S(LocationColumn, (object)ProviderInfo.GetProviderProperty("Location"));
            values.S(EnvironmentColumn, (object)ProviderInfo.GetProviderProperty("Environment"));
            values.S(DataSyncVersionColumn, (object)ProviderInfo.GetProviderProperty("DataSyncVersion"));
            values.S(DataSyncCategoryColumn, (object)ProviderInfo.GetProviderProperty("DataSyncCategory"));
            rows.Add(new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true));
            return rows;
        }
    }

    /// <summary>
    /// Lists tables that have a file location under sys_schema_files, filtered by optional
    /// CatalogName, SchemaName and Name values read through t.
    /// </summary>
    internal sealed class SchemaFilesTable : VirtualTableBase
    {
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int NameColumn = 2;
        public static readonly int TypeColumn = 3;
        public static readonly int LocationColumn = 4;

        public SchemaFilesTable() : base("sys_schema_files") { }

        override public void InitializeColumns()
        {
            jbu = 5;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[CatalogNameColumn] = g(CatalogNameColumn, "CatalogName", 255);
            jbt[SchemaNameColumn] = g(SchemaNameColumn, "SchemaName", 255);
            jbt[NameColumn] = g(NameColumn, "Name", 255);
            jbt[TypeColumn] = g(TypeColumn, "Type", 255);
            jbt[LocationColumn] = g(LocationColumn, "Location", 2000);

            base.InitializeColumns();
        }

        /// <summary>
        /// Precondition: access must be a DataAccessWrapper holding an IConnection. The three
        /// filter values are passed unchanged into the connection's table lookup.
        /// </summary>
        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            // Retrieve any filter criteria for this entity - they are attached to the query statement.
            IConnection connection = (IConnection)((DataAccessWrapper)access).GetConnection();

            string catalog = t(statement, "CatalogName", parameters);
            string schema = t(statement, "SchemaName", parameters);
            string name = t(statement, "Name", parameters);

            // Specify the search options
            TableFetchOptions options = new TableFetchOptions();

            // ExpandCatalogSchemas is read from the connection while SortTables is read from
            // global configuration, and both use true as their second argument.
            options.m = connection.bJ(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
            options.g = false;
            options.R = true;
            options.F = true;
            options.j = DataAccessFactory.GlobalConfig.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortTables, true);

            EvdeFen.Sql.TableInfo[] tables;

            // Retrieve all of the tables.
            try
            {
                tables = connection.S(catalog, schema, name, null, options);
            }
            catch (Exception ex)
            {
                // Lookup failures are rethrown as MIRORELException, keeping the original exception as
                // the cause.
                throw new MIRORELException("", StringUtil2.wZ(ex), ex);
            }
            // A null lookup result is answered with an empty list rather than an error.
            if (tables == null)
            {
                return new ItemList<MIRORELItem>();
            }

            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            for (int i = 0; i < tables.Length; i++)
            {
                EvdeFen.Sql.TableInfo table = tables[i];
                string location = table.GetExtraInfo("Location");

                // Tables whose "Location" extra info makes StringUtil2.Tk true are skipped, so the
                // result can hold fewer rows than the lookup returned.
                if (!StringUtil2.Tk(location))
                {
                    ItemList2 values = new ItemList2(jbt.Length);
                    values.H(jbt.Length);
                    values.S(CatalogNameColumn, (object)table.GetCatalogName());
                    values.S(SchemaNameColumn, (object)table.GetSchemaName());
                    values.S(NameColumn, (object)table.GetTableName());
                    values.S(TypeColumn, (object)table.GetTableType());
                    values.S(LocationColumn, (object)location);
                    MIRORELItem row = new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }
    }

    /// <summary>
    /// Returns connection hierarchy definitions under sys_connection_hierarchy, one row per entry
    /// of ProviderInfo.syncSuffixes, each read from the "HierarchyData" resources.
    /// </summary>
    internal sealed class ConnectionHierarchyTable : VirtualTableBase
    {
        public static readonly int ContextColumn = 0;
        public static readonly int DefinitionColumn = 1;
        /// <summary>
        /// This copies the array reference once, when the type is initialized, so the rows follow
        /// the order and contents of that shared array.
        /// </summary>
        public static readonly string[] ResourceNames = ProviderInfo.syncSuffixes;

        public ConnectionHierarchyTable() : base("sys_connection_hierarchy") { }

        override public void InitializeColumns()
        {
            jbu = 2;
            y = new ColumnGroup[0];

            // Build the columns for this entity type.
            jbt = new ColumnInfo[jbu + y.Length]; 

            jbt[ContextColumn] = g(ContextColumn, "Context", 255);
            jbt[DefinitionColumn] = g(DefinitionColumn, "Definition", 20000);

            base.InitializeColumns();
        }

        public override ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            string context = t(statement, "Context", parameters);
            ItemList<MIRORELItem> rows = new ItemList<MIRORELItem>();

            for (int i = 0; i < ResourceNames.Length; i++)
            {
                string resource = ResourceNames[i];
                // A null Context returns every resource; otherwise only the entries for which
                // StringUtil2.kC(context, resource) holds are returned.
                if (context == null || StringUtil2.kC(context, resource))
                {

                    // The lookup drops the first character of the entry, while the Context column
                    // below stores the full entry.
                    string resourceName = resource.Substring(1);
                    String definition;
                    try
                    {
                        definition = (String)StringUtil2.EV("HierarchyData", resourceName);
                    }
                    catch (Exception ex)
                    {
                        // A failed read is rethrown through ErrorFactory.q with the shortened
                        // resource name and the original exception, and no further rows are built.
                        throw ErrorFactory.q("Core", "Error reading the resource file : '{0}'", ex, resourceName);
                    }

                    // Create our row item.
                    ItemList2 values = new ItemList2(jbt.Length);
                    values.H(jbt.Length);
                    values.S(ContextColumn, (object)resource);
                    values.S(DefinitionColumn, (object)definition);
                    MIRORELItem row = new ItemWrapper(new Item("", new AttributeBag(false, jbv, values, (ItemList2)null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }
    }
}
