/*
 * Translates a parsed SQL query into OData request parts: a select list, a filter, an order by, an
 * expand list, an $apply chain, a count option and a key segment for the URL. Callers set flags
 * and formats through the setters, call Build with the statement, then read the getters,
 * BuildApplyClause and BuildUrl. BuildSelectClause and BuildFilterClause fill the shared
 * expansionState that BuildExpand reads last, and BuildFilterClause fills the keyFilter that
 * BuildUrl turns into a key segment. Any WHERE or HAVING part that cannot be expressed is recorded
 * in operationLog and clears fullyTranslated.
 */
namespace ODataProvider {
    /// <summary>
    /// Holds per-query state. The expansionState lists, keyFilter, fullyTranslated, operationLog,
    /// countMode and the clause strings change during Build, BuildFilterClause and TryBuildFilter,
    /// and no method in this class resets them, so one instance fits one statement. Call the
    /// setters before Build, because BuildSelectClause, BuildExpressionNode and BuildExpand read
    /// the flags while they run.
    /// </summary>
    internal class ODataQueryBuilder {
        // Nested Types
        private enum CountMode {
            /// <summary>
            /// DetectCountMode picks one of these values and GetCountOption turns it into a string.
            /// CountOnly means every select column is a count formula. InlineCount means count
            /// formulas sit beside other columns.
            /// </summary>
            None = 0,
            CountOnly = 1,
            InlineCount = 2
        }
        
        /// <summary>
        /// Holds one side of a comparison in BuildExpressionNode. The J, iss, ist and isu members
        /// it uses are inherited from POS. This class adds IsCollection, read from the column's
        /// 'other:iscollection' info, and DataType, taken from 'other:internaldatatype' or from
        /// GetFormulaType. CreateColumnOperand, CreateFormulaOperand or HashUtil build the operand,
        /// and BuildExpressionNode then rewrites J in place with navigation prefixes and formatted
        /// literals.
        /// </summary>
        public sealed class ComparisonOperand : POS {
            // Fields
            public bool IsCollection;
            /// <summary>
            /// Starts empty so that ResolveDataType can fall through to the other side's type and
            /// then to FormatInteger(8) or FormatInteger(16).
            /// </summary>
            public string DataType = "";
            
            // Constructors
            public ComparisonOperand() {
            }
        }
        
        /// <summary>
        /// Four parallel lists with one entry per navigation property: index i of NavigationNames
        /// pairs with SelectClauses[i], FilterClauses[i] and SelectedFlags[i], and each add site in
        /// BuildSelectClause appends to all four. BuildSelectClause and AppendColumnWithNavigation
        /// fill the select builders, and the version 4 passes of BuildFilterClause fill the filter
        /// builders. BuildExpand turns each entry into one $expand item. SelectedFlags starts true
        /// for the entityPrefix entry and false for navigation entries, until a column of that
        /// navigation is selected.
        /// </summary>
        protected internal sealed class ExpansionState {
            // Fields
            public ItemList<bool> SelectedFlags = new ItemList<bool>();
            public ItemList<string> NavigationNames = new ItemList<string>();
            public ItemList<SqlStringBuilder> SelectClauses = new ItemList<SqlStringBuilder>();
            public ItemList<SqlStringBuilder> FilterClauses = new ItemList<SqlStringBuilder>();
            
            // Constructors
            public ExpansionState() {
            }
        }
        
        /// <summary>
        /// Holds type facts for one operand of an expr(op, left, right) formula and is made by
        /// CreateArithmeticOperand. AlignOperandTypes and GetArithmeticType use IsColumnOperand to
        /// let the column side's TypeName win when the two sides disagree.
        /// </summary>
        internal sealed class ArithmeticOperand {
            // Fields
            public string TypeName;
            public bool IsColumnOperand;
            
            // Constructors
            public ArithmeticOperand() {
            }
        }
        
        /// <summary>
        /// Holds the pieces of the $apply chain that BuildApplyClause joins. EntitySetName receives
        /// the comma-joined aggregate list from BuildAggregateClause and ComputeClause the 'formula
        /// as alias' list. FilterClause holds the WHERE text and GroupByClause the parenthesised
        /// group list. AggregateClause holds the HAVING text, which goes out as the trailing filter
        /// step.
        /// </summary>
        protected internal sealed class QueryOptions {
            // Fields
            public string EntitySetName;
            public string ComputeClause;
            public string FilterClause;
            public string GroupByClause;
            public string AggregateClause;
            
            // Constructors
            public QueryOptions() {
            }
            
            // Methods
            public bool IsEmpty() {
                // EntitySetName is left out of this test. During Build, BuildOrderBy passes this
                // result as noApply to ResolveOrderColumn before FilterClause and GroupByClause
                // are assigned for the current call, so at that point those two still hold the
                // values of an earlier Build, or null.
                return ComputeClause == null && FilterClause == null && GroupByClause == null && AggregateClause == null;
            }
        }
        
        /// <summary>
        /// The outcome of BuildExpressionNode for one node. Only Full criteria reach the filter
        /// text. Partial drops the criteria without logging it and without clearing
        /// fullyTranslated. Unsupported drops it, clears fullyTranslated and records the expression
        /// in operationLog under OperationRank.Where.
        /// </summary>
        protected internal enum FilterResult {
            Partial = 0,
            Full = 1,
            Unsupported = 2
        }
        
        /// <summary>
        /// Collects key-equals-literal comparisons found while the WHERE clause is translated, so
        /// that BuildUrl can address one entity through a key segment. BuildExpressionNode adds one
        /// KeyValues entry per key equality and sets KeyValues to null for anything else: Or, Not,
        /// formulas, non-key or repeated comparisons, and caught errors. Nothing in this class
        /// assigns a new map, so once KeyValues is null it stays null. Example: for WHERE Id = 1
        /// AND Id = 2, the first equality is stored and the second finds Id already present, which
        /// nulls KeyValues.
        /// </summary>
        public sealed class KeyFilterBuilder {
            // Fields
            public int KeyCount;
            /// <summary>
            /// MatchedKeyCount counts the stored equalities and KeyCount the key columns found by
            /// CountKeyColumns. BuildKeyPredicate needs both to equal KeyValues.B(), so a WHERE
            /// that names only some of the key columns yields no predicate.
            /// </summary>
            public int MatchedKeyCount;
            public KeyValueMap<EvdeFen.Sql.ColumnInfo, string> KeyValues = new KeyValueMap<EvdeFen.Sql.ColumnInfo, string>();
            
            // Constructors
            public KeyFilterBuilder() {
            }
            
            // Methods
            public void CountKeyColumns(EvdeFen.Sql.ColumnInfo[] columns) {
                // Counting runs only once, while KeyCount is still 0, so repeated filter builds do
                // not double it. Key columns whose internal name starts with "EvdeFen." are left
                // out because they cannot appear in the key segment.
                if (KeyCount == 0) {
                    foreach (EvdeFen.Sql.ColumnInfo column in columns) {
                        if (column.GetIsKey()) {
                            if (StringUtil.Nm(column.GetExtraInfo("other:internalcolumnname")) || !column.GetExtraInfo("other:internalcolumnname").StartsWith("EvdeFen.")) {
                                KeyCount++;
                            }
                        }
                    }
                }
            }
            
            /// <summary>
            /// Returns an empty string unless KeyValues is non-null, KeyValues.B() is above 0 and
            /// equals KeyCount, and KeyCount equals MatchedKeyCount. Otherwise the pieces written
            /// are resourcePath, '(', the key part and ')'. Each literal goes through
            /// ApplyDateUpdateFormat and then ODataFormatter.FormatLiteralWithFormats with the
            /// given version, timezone flag and formats. BuildUrl passes its emitBooleanFormula
            /// field in as sortKeys.
            /// </summary>
            public string BuildKeyPredicate(string baseUrl, string entitySet, string resourcePath, string dateTimeStyle, double version, bool ignoreTimezone, string dateFormat, string dateTimeFormat, string timeFormat, bool sortKeys) {
                // With no resourcePath, the path is built from baseUrl and entitySet, adding '/'
                // only when baseUrl does not end with one: 'svc' and 'People' give 'svc/People',
                // and 'svc/' gives the same result.
                if (StringUtil.Nm(resourcePath)) {
                    resourcePath = baseUrl + (baseUrl.EndsWith("/") ? "" : "/") + entitySet;
                }
                SqlStringBuilder predicate = new SqlStringBuilder();
                if (KeyValues != null && KeyValues.B() > 0 && KeyValues.B() == KeyCount && KeyCount == MatchedKeyCount) {
                    string[] parts = null;
                    // parts exists only for sorted output. It is sized by KeyValues.B() and filled
                    // only on the branch for more than one key.
                    if (sortKeys) {
                        parts = new string[KeyValues.B()];
                    }
                    int index = 0;
                    predicate.OGI(resourcePath).OGI("(");
                    KeyEnumerator keys = KeyValues.v();
                    bool first = true;
                    while (keys.OUI()) {
                        EvdeFen.Sql.ColumnInfo column = (EvdeFen.Sql.ColumnInfo)keys.OUL();
                        // The internal extra info supplies the name and type when present.
                        // Otherwise they fall back to the column name and to
                        // EdmTypeMapper2.GetEdmTypeName of the column's data type.
                        string dataType = column.GetExtraInfo("other:internaldatatype");
                        string name = column.GetExtraInfo("other:internalcolumnname");
                        if (StringUtil.Nm(name)) {
                            name = column.GetColumnName();
                        }
                        if (StringUtil.Nm(dataType)) {
                            dataType = EdmTypeMapper2.GetEdmTypeName(column.GetDataType());
                        }
                        // With more than one key, the key part is name=literal pairs separated by
                        // ','. With one key it is the bare literal. Examples with formatted
                        // literals L1 and L2: 'svc/Orders(OrderID=L1,ProductID=L2)' against
                        // 'svc/People(L1)'.
                        if (KeyValues.B() > 1) {
                            if (!sortKeys) {
                                predicate.OGI(first ? "" : ",").OGI(name).OGI("=").OGI(ODataFormatter.FormatLiteralWithFormats(dataType, ODataQueryBuilder.ApplyDateUpdateFormat(KeyValues.N(column), dataType, column), version, "", ignoreTimezone, dateFormat, dateTimeFormat, timeFormat, dateTimeStyle, true));
                            } else {
                                // In sorted mode the pair is stored instead of written, with the
                                // name passed through StringUtil.Nw, and it is written after the
                                // loop.
                                parts[index++] = StringUtil.Nw(name) + "=" + ODataFormatter.FormatLiteralWithFormats(dataType, ODataQueryBuilder.ApplyDateUpdateFormat(KeyValues.N(column), dataType, column), version, "", ignoreTimezone, dateFormat, dateTimeFormat, timeFormat, dateTimeStyle, true);
                            }
                        } else {
                            predicate.OGI(ODataFormatter.FormatLiteralWithFormats(dataType, ODataQueryBuilder.ApplyDateUpdateFormat(KeyValues.N(column), dataType, column), version, "", ignoreTimezone, dateFormat, dateTimeFormat, timeFormat, dateTimeStyle, true));
                        }
                        first = false;
                    }
                    if (sortKeys) {
                        // An ordinal sort orders the pair strings by character codes, so
                        // 'ProductID=L2' and 'OrderID=L1' always come out as
                        // 'OrderID=L1,ProductID=L2', whatever order KeyValues enumerates them in.
                        // With a single key the bare literal is already written and parts stays
                        // all null, so the null check keeps the loop below from adding anything.
                        System.Array.Sort<string>(parts, System.StringComparer.Ordinal);
                        for (int i = 0; i < parts.Length; i++) {
                            if (parts[i] != null) {
                                predicate.OGI(i > 0 ? "," : "").OGI(parts[i]);
                            }
                        }
                    }
                    predicate.OGI(")");
                }
                return predicate.ToString();
            }
        }
        
        // Fields
        private CountMode countMode;
        private bool stripTypeNamespace;
        /// <summary>
        /// Holds the column metadata of the target entity set. Almost every method reads it,
        /// through HashUtil.H or its y, u, t, S and N members, so SetEntityTable has to come before
        /// Build and before the filter methods.
        /// </summary>
        protected internal ColumnSet entityTable;
        private ItemList2<string> functionComparisonColumns;
        protected internal string dateTimeStyle;
        protected internal bool aggregationEnabled;
        protected internal bool includeAliasedFormulas;
        protected internal bool ignoreTimezone;
        protected internal bool expandNavigation;
        protected internal bool useLowercaseNames;
        protected internal bool throwOnUnsupported;
        protected internal bool allowFormulaFilters;
        protected internal bool emitBooleanFormula;
        protected internal bool treatTrueAsFormula;
        protected internal bool includeUnresolvedColumns;
        /// <summary>
        /// Defaults to 3 and is replaced through SetNamespace. Below 4 the code writes navigation
        /// paths as 'nav/name' and uses substringof and edm.datetime arguments. At 4 and above it
        /// writes nested $select and $filter inside $expand, uses contains and edm.datetimeoffset,
        /// and runs the per-navigation filter passes. Navigation filters need a value above 2
        /// unless navigationMode is 'navigation_single'.
        /// </summary>
        private double odataVersion = 3d;
        /// <summary>
        /// The lambda operator for collection comparisons, written as 'Col/any(x: x eq L)'. The
        /// value 'none' makes every collection comparison unsupported. SetCollectionOperator keeps
        /// the current value when the new one fails the Nm check.
        /// </summary>
        private string collectionOperator = "any";
        /// <summary>
        /// These formats are handed to ODataFormatter for literals. dateTimeFormat and timeFormat
        /// go to both FormatLiteralWithFormats and FormatLiteralCore, while timeOfDayFormat goes
        /// only to FormatLiteralCore.
        /// </summary>
        private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
        private string timeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        private string timeOfDayFormat = "HH:mm:ss";
        /// <summary>
        /// BuildSelectClause checks for the values 'ExpandAll' and 'UseStar'. Any other value, the
        /// empty default included, takes neither special branch.
        /// </summary>
        protected internal string selectMode = "";
        private string selectClause = "";
        private string filterClause = "";
        private string orderByClause = "";
        private string expandClause = "";
        protected internal ExpansionState expansionState = new ExpansionState();
        private string[] aggregateFunctions = ConnectionPropertyMapper.AggregateFunctionNames;
        private QueryOptions queryOptions = new QueryOptions();
        private KeyFilterBuilder keyFilter = new KeyFilterBuilder();
        /// <summary>
        /// Starts true and is set false whenever a WHERE or HAVING node is dropped or cut by
        /// maxLength. No method sets it back to true, so TryBuildFilter keeps returning false after
        /// any earlier loss in the same builder.
        /// </summary>
        private bool fullyTranslated = true;
        /// <summary>
        /// A character budget for the filter text, where -1 means no limit. BuildExpressionNode
        /// reads it when joining the sides of a condition, and FormatInOperand reads it for IN
        /// lists. GetTopLimit and SetTopLimit read and write this field.
        /// </summary>
        protected internal int maxLength = -1;
        /// <summary>
        /// The navigation prefix of the current entity. FormatColumnPath writes it before column
        /// names as 'prefix/name', AppendColumn passes it as the navigation property, and
        /// BuildExpression uses it as the navigation for the main filter pass.
        /// </summary>
        protected internal string entityPrefix = "";
        /// <summary>
        /// When HasEntityKey is true, selected names use raw column names, an empty select becomes
        /// 'id', and a single expansion is written as '$select=id;$expand=' followed by this name.
        /// </summary>
        protected internal string entityKeyName = "";
        /// <summary>
        /// Compared with 'navigation_set'. Under that value, filters on navigation columns are
        /// wrapped as 'nav/any(nav: ...)', and ResolveOrderColumn drops ordering when queryOptions
        /// has no apply parts.
        /// </summary>
        protected internal string navigationAlias = "";
        /// <summary>
        /// The value 'navigation_single' lets navigation filters through when odataVersion is 2 or
        /// lower.
        /// </summary>
        protected internal string navigationMode = "";
        /// <summary>
        /// Gates LIKE translation: when false, every LIKE criteria is unsupported and clears
        /// fullyTranslated.
        /// </summary>
        protected internal bool collectionFilters = true;
        /// <summary>
        /// When false, DetectCountMode forces CountMode.None even if the query has count columns.
        /// </summary>
        protected internal bool includeDefaults = true;
        protected internal bool allowNavigationFilter = true;
        /// <summary>
        /// When false, BuildUrl returns an empty string instead of a key predicate.
        /// </summary>
        protected internal bool buildFilters = true;
        /// <summary>
        /// Holds the expressions that could not be sent, grouped by OperationRank. RecordOperation
        /// adds to it and GetOperationLog hands out this same map.
        /// </summary>
        protected internal KeyValueMap<EvdeFen.Sql.OperationRank, ItemList2<object>> operationLog = new KeyValueMap<EvdeFen.Sql.OperationRank, ItemList2<object>>();
        /// <summary>
        /// The names NormalizeFunctionName accepts. A formula name outside this list makes
        /// FormatFormula throw, and IsUnresolvedFormula counts it only through an aggregate's first
        /// argument. MapFunctionName rewrites several SQL spellings listed here, such as CHARINDEX,
        /// LEN, LOWER and UPPER.
        /// </summary>
        public static string[] functionCatalog = new string[]{"CAST", "CEILING", "CHARINDEX", "CONCAT", "CONTAINS", "COUNT", "DATE", "DAY", "ENDSWITH", "EXPR", "FLOOR", "FRACTIONALSECONDS", "GEO.DISTANCE", "GEO.INTERSECTS", "GEO.LENGTH", "HOUR", "INDEXOF", "ISOF", "LEN", "LENGTH", "LOWER", "MAXDATETIME", "MINDATETIME", "MINUTE", "MONTH", "NOW", "REPLACE", "ROUND", "SECOND", "STARTSWITH", "SUBSTRING", "SUBSTRINGOF", "TIME", "TRIM", "TOLOWER", "TOTALOFFSETMINUTES", "TOTALSECONDS", "TOUPPER", "UPPER", "YEAR"};
        /// <summary>
        /// This field is static, so SetDateFormat changes it for every builder. The static
        /// ApplyDateUpdateFormat reads it, and BuildKeyPredicate and FormatValue pass it to the
        /// literal formatters.
        /// </summary>
        private static string dateFormat = "yyyy-MM-dd";
        
        // Constructors
        public ODataQueryBuilder() {
        }
        
        // Methods
        public virtual void Build(EvdeFen.Sql.SqlQueryStatement statement) {
            // When aggregation is enabled and an aggregate column exists, an aggregate list in
            // queryOptions.EntitySetName takes the place of the select list. The count mode is not
            // detected on this path.
            if (aggregationEnabled && HasAggregateColumns(statement.GetColumns())) {
                BuildAggregateClause(statement.GetColumns());
            } else if (StringUtil.Nm(selectClause)) {
                // The select list and count mode are built only while selectClause passes the Nm
                // check, so a second Build on the same instance keeps the first select list.
                DetectCountMode(statement);
                string select = BuildSelectClause(statement);
                selectClause = select;
            }
            // The filter is built before HAVING, order by and expand. It fills the per-navigation
            // filter builders that BuildExpand reads at the end, and it sets the keyFilter state
            // that BuildUrl uses afterwards.
            filterClause = BuildFilterClause(statement);
            // The HAVING text goes into AggregateClause before BuildOrderBy runs, so
            // queryOptions.IsEmpty already sees it there.
            queryOptions.AggregateClause = BuildHavingClause(statement);
            orderByClause = BuildOrderBy(statement);
            queryOptions.FilterClause = filterClause;
            // GroupByClause is null when no GROUP BY item is a column known to entityTable, and
            // BuildApplyClause then leaves the groupby step out.
            queryOptions.GroupByClause = BuildGroupBy(statement.GetGroupBy(), entityTable, false, entityPrefix);
            // Runs last because BuildSelectClause and BuildFilterClause fill expansionState.
            expandClause = BuildExpand();
        }
        
        public string GetSelectList() {
            return selectClause;
        }
        
        public string GetOrderByClause() {
            return orderByClause;
        }
        
        /// <summary>
        /// Returns filterClause, the WHERE text built by Build. The select list comes from
        /// GetSelectList.
        /// </summary>
        public string GetSelectClause() {
            return filterClause;
        }
        
        public string GetExpandClause() {
            return expandClause;
        }
        
        /// <summary>
        /// Forwards the builder's format settings to keyFilter.BuildKeyPredicate. KeyCount and the
        /// matched keys are set only by the filter methods, so this produces text only after
        /// BuildFilterClause, TryBuildFilter or Build has run.
        /// </summary>
        public virtual string BuildUrl(string baseUrl, string entitySet, string resourcePath) {
            if (buildFilters) {
                return keyFilter.BuildKeyPredicate(baseUrl, entitySet, resourcePath, dateTimeStyle, odataVersion, ignoreTimezone, dateFormat, dateTimeFormat, timeFormat, emitBooleanFormula);
            }
            return "";
        }
        
        public virtual string GetCountOption() {
            if (countMode == CountMode.InlineCount) {
                return "InlineCount";
            }
            if (countMode == CountMode.CountOnly) {
                return "CountOnly";
            }
            return "None";
        }
        
        public int GetTopLimit() {
            return maxLength;
        }
        
        public void SetTopLimit(int value) {
            maxLength = value;
        }
        
        /// <summary>
        /// The text is passed to StringUtil.TN with the current odataVersion as the second
        /// argument, and the result becomes odataVersion, which drives every version check in the
        /// class.
        /// </summary>
        public void SetNamespace(string version) {
            odataVersion = StringUtil.TN(version, odataVersion);
        }
        
        public void SetEntityTable(ColumnSet table) {
            entityTable = table;
        }
        
        public void SetAggregationEnabled(bool value) {
            aggregationEnabled = value;
        }
        
        public void SetIncludeAliasedFormulas(bool value) {
            includeAliasedFormulas = value;
        }
        
        public void SetDateTimeFormat(string format) {
            dateTimeFormat = format;
        }
        
        public void SetTimeFormat(string format) {
            timeFormat = format;
        }
        
        public void SetDateFormat(string format) {
            dateFormat = format;
        }
        
        public void SetCollectionOperator(string value) {
            if (!StringUtil.Nm(value)) {
                collectionOperator = value;
            }
        }
        
        public void SetIgnoreTimezone(bool value) {
            ignoreTimezone = value;
        }
        
        public void SetDateTimeStyle(string value) {
            dateTimeStyle = value;
        }
        
        public void SetExpandNavigation(bool value) {
            expandNavigation = value;
        }
        
        public void SetLowercaseNames(bool value) {
            useLowercaseNames = value;
        }
        
        public void SetNavigationAlias(string value) {
            navigationAlias = value;
        }
        
        public void SetEntityPrefix(string value) {
            entityPrefix = value;
        }
        
        public void SetSelectMode(string value) {
            selectMode = value;
        }
        
        public void SetEmitBooleanFormula(bool value) {
            emitBooleanFormula = value;
        }
        
        public void SetCollectionFilters(bool value) {
            collectionFilters = value;
        }
        
        public void SetAllowFormulaFilters(bool value) {
            allowFormulaFilters = value;
        }
        
        public void SetIncludeDefaults(bool value) {
            includeDefaults = value;
        }
        
        public bool IsFullyTranslated() {
            return fullyTranslated;
        }
        
        public void SetNavigationMode(string value) {
            navigationMode = value;
        }
        
        public void SetBuildFilters(bool value) {
            buildFilters = value;
        }
        
        public string GetSelectMode() {
            return selectMode;
        }
        
        public void SetIncludeUnresolved(bool value) {
            includeUnresolvedColumns = value;
        }
        
        /// <summary>
        /// Returns null when the compute, aggregate list, group by and HAVING parts all pass the Nm
        /// check, so WHERE text alone never starts an $apply chain. Otherwise AppendTransformation
        /// writes each step as name(argument), joined by '/', in this order: compute, filter,
        /// groupby, aggregate, and the HAVING filter. Example: 'compute(tolower(Name) as
        /// n)/filter(F)/groupby((Country),aggregate(A))/filter(H)'.
        /// </summary>
        public string BuildApplyClause() {
            if (StringUtil.Nm(queryOptions.ComputeClause) && StringUtil.Nm(queryOptions.EntitySetName) && StringUtil.Nm(queryOptions.GroupByClause) && StringUtil.Nm(queryOptions.AggregateClause)) {
                return null;
            }
            SqlStringBuilder apply = new SqlStringBuilder();
            AppendTransformation(apply, "compute", queryOptions.ComputeClause);
            if (!StringUtil.Nm(queryOptions.FilterClause)) {
                AppendTransformation(apply, "filter", StringUtil.Nw(queryOptions.FilterClause));
            }
            // When both group by and aggregates exist, the aggregate step is nested inside
            // groupby, as in 'groupby((Country),aggregate(A))'. When only one of them exists it
            // becomes its own step, and AppendTransformation skips the missing argument.
            if (queryOptions.GroupByClause != null && queryOptions.EntitySetName != null) {
                AppendTransformation(apply, "groupby", queryOptions.GroupByClause + ",aggregate(" + StringUtil.Nw(queryOptions.EntitySetName) + ")");
            } else {
                AppendTransformation(apply, "groupby", queryOptions.GroupByClause);
                if (queryOptions.EntitySetName != null) {
                    AppendTransformation(apply, "aggregate", StringUtil.Nw(queryOptions.EntitySetName));
                }
            }
            // HAVING comes after groupby and aggregate, so it tests the aggregated rows, which
            // BuildHavingClause refers to by their aliases.
            if (!StringUtil.Nm(queryOptions.AggregateClause)) {
                AppendTransformation(apply, "filter", StringUtil.Nw(queryOptions.AggregateClause));
            }
            return apply.ToString();
        }
        
        /// <summary>
        /// A list per rank is created on first use: when operationLog.N(rank) yields null, a new
        /// list is stored with N(rank, items) before the item is added, so all items of one rank
        /// share a list.
        /// </summary>
        protected internal void RecordOperation(EvdeFen.Sql.OperationRank rank, object item) {
            ItemList2<object> items = operationLog.N(rank);
            if (items == null) {
                items = new ItemList2<object>();
                operationLog.N(rank, items);
            }
            items.Add(item);
        }
        
        public KeyValueMap<EvdeFen.Sql.OperationRank, ItemList2<object>> GetOperationLog() {
            return operationLog;
        }
        
        /// <summary>
        /// Sorts every select column into count formulas and others. SELECT COUNT(*) gives
        /// CountOnly and SELECT Name, COUNT(*) gives InlineCount. With no count formula, countMode
        /// keeps its earlier value, which starts as None. Build calls this only on the select path.
        /// </summary>
        private void DetectCountMode(EvdeFen.Sql.SqlQueryStatement statement) {
            bool hasCount = false;
            bool hasOther = false;
            foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns()) {
                if (column is EvdeFen.Sql.SqlFormulaColumn && StringUtil.TL(column.GetColumnName(), "count")) {
                    hasCount = true;
                } else {
                    hasOther = true;
                }
            }
            // A false includeDefaults overrides the scan, whatever columns were found.
            if (!includeDefaults) {
                countMode = CountMode.None;
                return;
            }
            if (hasCount && !hasOther) {
                countMode = CountMode.CountOnly;
                return;
            }
            if (hasCount) {
                countMode = CountMode.InlineCount;
            }
        }
        
        /// <summary>
        /// Returns true on the first formula column that IsAggregateFormula accepts against
        /// aggregateFunctions. General columns never count.
        /// </summary>
        private bool HasAggregateColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
            bool found = false;
            foreach (EvdeFen.Sql.SqlColumn column in columns) {
                if (column is EvdeFen.Sql.SqlFormulaColumn && IsAggregateFormula((EvdeFen.Sql.SqlFormulaColumn)column, aggregateFunctions)) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        
        /// <summary>
        /// remaining starts with every visible property of entityTable, and AppendGeneralColumn
        /// removes each one the query names, so the later remaining.Ux() checks depend on which
        /// columns the query named. Columns go into select, or into an expansionState select
        /// builder for version 4 navigation. Aliased catalog formulas collect into ComputeClause.
        /// The branches after the loop then choose between '*', the full column list, a single
        /// fallback column and the collected list.
        /// </summary>
        protected internal virtual string BuildSelectClause(EvdeFen.Sql.SqlQueryStatement statement) {
            ItemList2<string> selected = new ItemList2<string>();
            ItemList2<string> remaining = new ItemList2<string>();
            SqlStringBuilder select = new SqlStringBuilder();
            SqlStringBuilder compute = new SqlStringBuilder();
            bool hasNavigation = false;
            // With expandNavigation the current entity is itself an expansion. Entry 0 is added
            // for entityPrefix and marked selected, and BuildExpand writes every entry while
            // expandNavigation is on.
            if (expandNavigation) {
                expansionState.NavigationNames.Add(entityPrefix);
                expansionState.SelectClauses.Add(new SqlStringBuilder());
                expansionState.FilterClauses.Add(new SqlStringBuilder());
                expansionState.SelectedFlags.Add(true);
            }
            for (int i = 0; i < entityTable.t(); i++) {
                EvdeFen.Sql.ColumnInfo column = entityTable.S(i);
                // With an entity key, raw column names are used. Otherwise the name comes from
                // ODataRequestBuilder.GetPropertyName, the same routine ResolveColumnName uses in
                // AppendGeneralColumn, so the later Remove sees the same string.
                string name = this.HasEntityKey() ? column.GetColumnName() : ODataRequestBuilder.GetPropertyName(column);
                if (!IsHiddenColumn(column.GetColumnName()) && !remaining.Contains(name)) {
                    remaining.Add(name);
                }
                bool isNavigation = StringUtil.Tx(column.GetExtraInfo("other:isnavigation"), false);
                bool supportsSelect = StringUtil.Tx(column.GetExtraInfo("other:supportsselect"), true);
                string navProperty = column.GetExtraInfo("other:navproperty");
                // Each selectable navigation property gets one expansionState entry, added as not
                // selected. The Contains check keeps it to one entry per property even when
                // several columns share that property.
                if (!expandNavigation & isNavigation & supportsSelect && !expansionState.NavigationNames.Contains(navProperty)) {
                    hasNavigation = true;
                    expansionState.NavigationNames.Add(navProperty);
                    expansionState.SelectClauses.Add(new SqlStringBuilder());
                    expansionState.FilterClauses.Add(new SqlStringBuilder());
                    expansionState.SelectedFlags.Add(false);
                }
            }
            bool hasWildcard = false;
            // The scan stops at the first wildcard, so columns after it are never looked at.
            // select.C(0) is called before hasWildcard is set.
            foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns()) {
                if (column is EvdeFen.Sql.SqlWildcardColumn) {
                    select.C(0);
                    hasWildcard = true;
                    break;
                }
                if (column is EvdeFen.Sql.SqlGeneralColumn) {
                    this.AppendGeneralColumn(statement, (EvdeFen.Sql.SqlGeneralColumn)column, selected, remaining, select);
                } else if (column is EvdeFen.Sql.SqlFormulaColumn) {
                    AppendFormulaColumns(statement, (EvdeFen.Sql.SqlFormulaColumn)column, selected, remaining, select);
                    // An aliased formula whose name is in functionCatalog, or an aggregate over
                    // such a formula, is added to compute as 'formula as alias', with ', ' between
                    // entries. LOWER(Name) AS n becomes 'tolower(Name) as n' when entityPrefix
                    // passes Nm.
                    if (includeAliasedFormulas && IsUnresolvedFormula((EvdeFen.Sql.SqlFormulaColumn)column, aggregateFunctions)) {
                        compute.OGI(compute.W() > 0 ? ", " : "").OGI(FormatFormula((EvdeFen.Sql.SqlFormulaColumn)column)).OGI(" as ").OGI(column.GetAlias());
                    }
                }
            }
            if (compute.W() > 0) {
                queryOptions.ComputeClause = compute.ToString();
            }
            bool selectAll = false;
            // When selectMode is not ExpandAll and remaining.Ux() is 0, select goes through C(0).
            // UseStar then writes '*', and any other mode empties the per-navigation select
            // builders.
            if (!selectMode.Equals("ExpandAll") && remaining.Ux() == 0) {
                select.C(0);
                if (selectMode.Equals("UseStar")) {
                    select.OGI("*");
                    selectAll = true;
                } else {
                    expansionState.SelectClauses.Clear();
                }
            } else if (hasWildcard && selectMode.Equals("ExpandAll")) {
                // A wildcard under ExpandAll starts remaining over and runs AppendAllColumns,
                // which walks every selectable column and navigation property of entityTable.
                remaining.Clear();
                AppendAllColumns(remaining, select, selected);
                selectAll = true;
            } else if (!hasWildcard && expandNavigation && remaining.Ux() > 0 && (odataVersion < 4d && select.y("/") == -1 || odataVersion >= 4d && expansionState.SelectClauses.y() > 0)) {
                // This is the fallback for expandNavigation. Below version 4, where select.y("/")
                // is -1, or at version 4 when expansion select builders exist, the first column
                // that is not navigation, not hidden and is selectable gets appended, and only
                // when no entity key is set. At version 4 it goes into expansion entry 0 when that
                // builder's W() is 0.
                SqlStringBuilder target = select;
                if (odataVersion >= 4d && expansionState.SelectClauses.C(0).W() == 0) {
                    target = expansionState.SelectClauses.C(0);
                }
                for (int i = 0; i < entityTable.t(); i++) {
                    EvdeFen.Sql.ColumnInfo column = entityTable.S(i);
                    if (!ODataRequestBuilder.IsNavigationColumn(column) && !IsHiddenColumn(column.GetColumnName()) && !this.HasEntityKey() && StringUtil.Tx(column.GetExtraInfo("other:supportsselect"), true)) {
                        this.AppendColumn(column, ResolveColumnName(column.GetColumnName(), entityTable), target, selected);
                        break;
                    }
                }
            } else if (hasWildcard || remaining.Ux() == 0) {
                selectAll = true;
            }
            // Navigation is expanded only when the whole entity is selected and navigation
            // properties exist. ExpandAll adds every column first, and then
            // ExpandNavigationColumns adds each navigation column and flags its entry.
            if (selectAll & hasNavigation) {
                if (selectMode.Equals("ExpandAll")) {
                    AppendAllColumns(remaining, select, selected);
                }
                ExpandNavigationColumns(select, odataVersion, entityTable, expansionState);
            }
            // A query with an entity key and an empty select falls back to 'id'.
            if (this.HasEntityKey() && select.W() == 0) {
                select.OGI("id");
            }
            return select.ToString();
        }
        
        /// <summary>
        /// processed also serves as the list of resolved names already handled. Navigation columns
        /// whose property has no expansionState entry go through AppendColumnWithNavigation. Other
        /// columns are appended under their name after StringUtil2.d with the index of the first
        /// '.', the same cut that AppendGeneralColumn makes.
        /// </summary>
        private void AppendAllColumns(ItemList2<string> processed, SqlStringBuilder select, ItemList2<string> selected) {
            for (int i = 0; i < entityTable.t(); i++) {
                EvdeFen.Sql.ColumnInfo column = entityTable.S(i);
                string name = ResolveColumnName(column.GetColumnName(), entityTable);
                if (!IsHiddenColumn(column.GetColumnName()) && !processed.Contains(name)) {
                    processed.Add(name);
                    bool isNavigation = StringUtil.Tx(column.GetExtraInfo("other:isnavigation"), false);
                    if (StringUtil.Tx(column.GetExtraInfo("other:supportsselect"), true)) {
                        string navProperty = column.GetExtraInfo("other:navproperty");
                        if (!expandNavigation & isNavigation && !expansionState.NavigationNames.Contains(navProperty)) {
                            AppendColumnWithNavigation(column, column.GetColumnName(), select, selected, navProperty, true, odataVersion, expansionState);
                            for (int j = 0; j < expansionState.NavigationNames.y(); j++) {
                                if (navProperty.Equals(expansionState.NavigationNames.C(j))) {
                                    expansionState.SelectedFlags.m(true, j);
                                    break;
                                }
                            }
                        } else {
                            name = name.IndexOf('.') > 0 ? StringUtil2.d(name, 0, name.IndexOf('.')) : name;
                            this.AppendColumn(column, name, select, selected);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Static, so it works only on what is passed in. Each selectable navigation column is
        /// appended with a fresh selected list, so duplicates are caught only by
        /// ODataRequestBuilder.AppendUnique against select, and its entry in state is flagged. A
        /// '*' is written first while select.W() is 0.
        /// </summary>
        private static void ExpandNavigationColumns(SqlStringBuilder select, double version, ColumnSet table, ExpansionState state) {
            for (int i = 0; i < table.t(); i++) {
                EvdeFen.Sql.ColumnInfo column = table.S(i);
                bool isNavigation = StringUtil.Tx(column.GetExtraInfo("other:isnavigation"), false);
                bool supportsSelect = StringUtil.Tx(column.GetExtraInfo("other:supportsselect"), true);
                string navProperty = column.GetExtraInfo("other:navproperty");
                if (isNavigation & supportsSelect) {
                    if (select.W() == 0) {
                        select.OGI("*");
                    }
                    AppendColumnWithNavigation(column, ResolveColumnName(column.GetColumnName(), table), select, new ItemList2<string>(), navProperty, true, version, state);
                    for (int j = 0; j < state.NavigationNames.y(); j++) {
                        if (!StringUtil.Nm(navProperty) && navProperty.Equals(state.NavigationNames.C(j))) {
                            state.SelectedFlags.m(true, j);
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Resolves one select column or formula argument against entityTable and routes it.
        /// Unknown columns go through AppendUnresolvedColumn, but only with
        /// includeUnresolvedColumns. Plain selectable columns of the main table are appended and
        /// removed from remaining. Selectable navigation columns go to their expansion. Other
        /// main-table columns are only removed from remaining.
        /// </summary>
        protected internal virtual void AppendGeneralColumn(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.SqlGeneralColumn column, ItemList2<string> selected, ItemList2<string> remaining, SqlStringBuilder select) {
            EvdeFen.Sql.SqlTable table = statement.GetResolvedTable(column.GetTableName());
            if (!entityTable.y(column.GetColumnName())) {
                if (includeUnresolvedColumns) {
                    this.AppendUnresolvedColumn(select, column, selected);
                }
                return;
            }
            EvdeFen.Sql.ColumnInfo info = entityTable.u(column.GetColumnName());
            bool isPseudo = StringUtil.Tx(info.GetExtraInfo("IsPseudoColumn"), false);
            bool isNavigation = StringUtil.Tx(info.GetExtraInfo("other:isnavigation"), false);
            bool supportsSelect = StringUtil.Tx(info.GetExtraInfo("other:supportsselect"), true);
            if ((!isPseudo && !isNavigation) & supportsSelect) {
                // A null table and a table named like the statement's own table are both treated
                // as the main entity.
                if (table == null || table.GetName().Equals(statement.GetTableName())) {
                    string name = this.HasEntityKey() ? column.GetColumnName() : ResolveColumnName(column.GetColumnName(), entityTable);
                    if (IsHiddenColumn(column.GetColumnName())) {
                        return;
                    }
                    string internalType = info.GetExtraInfo("other:internaldatatype");
                    if (remaining.Contains(name)) {
                        remaining.Remove(name);
                    }
                    // A '|' in the internal data type is the same test that CreateColumnOperand
                    // and FormatColumnPath use before turning dots into slashes. Here the name
                    // goes through StringUtil2.d up to the index of its first '.'.
                    if (!StringUtil.Nm(internalType) && internalType.Contains("|")) {
                        name = name.IndexOf('.') > 0 ? StringUtil2.d(name, 0, name.IndexOf('.')) : name;
                    }
                    this.AppendColumn(info, name, select, selected);
                    return;
                }
            }
            // Navigation columns are selected through their navigation property whatever their
            // table. The matching expansion entry is then flagged, so BuildExpand writes it even
            // without nested options.
            if (isNavigation & supportsSelect) {
                string name = ResolveColumnName(column.GetColumnName(), entityTable);
                string navProperty = info.GetExtraInfo("other:navproperty");
                AppendColumnWithNavigation(info, name, select, selected, navProperty, true, odataVersion, expansionState);
                for (int i = 0; i < expansionState.NavigationNames.y(); i++) {
                    if (navProperty.Equals(expansionState.NavigationNames.C(i))) {
                        expansionState.SelectedFlags.m(true, i);
                        break;
                    }
                }
                return;
            }
            // Pseudo or non-selectable columns of the main table are removed from remaining
            // without being selected.
            if (table.GetName().Equals(statement.GetTableName())) {
                string name = ResolveColumnName(column.GetColumnName(), entityTable);
                if (remaining.Contains(name)) {
                    remaining.Remove(name);
                }
            }
        }
        
        /// <summary>
        /// A ColumnInfo is built from the column's name and alias so that the column can take the
        /// same AppendColumn path as known columns.
        /// </summary>
        private void AppendUnresolvedColumn(SqlStringBuilder select, EvdeFen.Sql.SqlGeneralColumn column, ItemList2<string> selected) {
            this.AppendColumn(new EvdeFen.Sql.ColumnInfo(column.GetColumnName(), column.GetAlias()), column.GetColumnName(), select, selected);
        }
        
        /// <summary>
        /// Runs instead of BuildSelectClause when aggregation is on and an aggregate column exists.
        /// General columns are skipped here; GROUP BY columns reach $apply through BuildGroupBy.
        /// Each aggregate formula produces one piece of text in current, and these are joined by
        /// ',' into EntitySetName. Aliased catalog formulas go to ComputeClause, as in
        /// BuildSelectClause.
        /// </summary>
        private void BuildAggregateClause(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
            SqlStringBuilder current = new SqlStringBuilder();
            SqlStringBuilder aggregates = new SqlStringBuilder();
            SqlStringBuilder compute = new SqlStringBuilder();
            foreach (EvdeFen.Sql.SqlColumn column in columns) {
                // current.C(0) runs for each column, and current joins aggregates only when its
                // W() is above 0.
                current.C(0);
                if (!(column is EvdeFen.Sql.SqlGeneralColumn)) {
                    if (column is EvdeFen.Sql.SqlFormulaColumn && IsAggregateFormula((EvdeFen.Sql.SqlFormulaColumn)column, aggregateFunctions)) {
                        AppendAggregate((EvdeFen.Sql.SqlFormulaColumn)column, null, current);
                    } else if (column is EvdeFen.Sql.SqlFormulaColumn && includeAliasedFormulas && IsUnresolvedFormula((EvdeFen.Sql.SqlFormulaColumn)column, aggregateFunctions)) {
                        compute.OGI(compute.W() > 0 ? ", " : "").OGI(FormatFormula((EvdeFen.Sql.SqlFormulaColumn)column)).OGI(" as ").OGI(column.GetAlias());
                    }
                    if (current.W() > 0) {
                        aggregates.OGI(aggregates.W() > 0 ? "," : "").OGI(current);
                    }
                }
            }
            if (aggregates.W() > 0) {
                queryOptions.EntitySetName = aggregates.ToString();
            }
            if (compute.W() > 0) {
                queryOptions.ComputeClause = compute.ToString();
            }
        }
        
        /// <summary>
        /// Writes one aggregate. GetAggregateName supplies 'average', '$count', 'countdistinct' or
        /// the lower-cased name. $count is written as '$count as alias'. Other names in
        /// aggregateFunctions get ' with name as alias', followed by each parameter: nested
        /// formulas recurse with this formula as parent, columns go to InsertColumnPath and values
        /// to InsertValue, and both use nz at index 0. A name outside the list is passed to nz at
        /// index 0 as FormatFormula text.
        /// </summary>
        private void AppendAggregate(EvdeFen.Sql.SqlFormulaColumn formula, EvdeFen.Sql.SqlFormulaColumn parent, SqlStringBuilder builder) {
            string name = GetAggregateName(formula, parent);
            if (ContainsName(name, aggregateFunctions)) {
                // For COUNT(DISTINCT(Col)), the outer call recurses into the distinct formula with
                // count as the parent. There GetAggregateName also gives countdistinct, but the
                // formula's own name fails the TL test against count. So the ' with countdistinct
                // as alias' text is written with the distinct formula's alias, and its Col
                // argument is added.
                if (name.Equals("countdistinct") && StringUtil.TL(formula.GetColumnName(), "count") && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlFormulaColumn) {
                    AppendAggregate((EvdeFen.Sql.SqlFormulaColumn)formula.GetParameters().Get(0), formula, builder);
                    return;
                }
                if (!name.Equals("$count")) {
                    builder.OGI(" with " + name + " as " + formula.GetAlias());
                    if (!name.Equals("$count")) {
                        foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters()) {
                            if (parameter is EvdeFen.Sql.SqlFormulaColumn) {
                                AppendAggregate((EvdeFen.Sql.SqlFormulaColumn)parameter, formula, builder);
                            } else if (!(parameter is EvdeFen.Sql.SqlWildcardColumn)) {
                                if (parameter is EvdeFen.Sql.SqlGeneralColumn) {
                                    InsertColumnPath((EvdeFen.Sql.SqlGeneralColumn)parameter, builder);
                                } else if (parameter is EvdeFen.Sql.SqlValueExpression) {
                                    InsertValue((EvdeFen.Sql.SqlValueExpression)parameter, builder);
                                }
                            }
                        }
                    }
                } else {
                    builder.OGI("$count as " + formula.GetAlias());
                    return;
                }
            } else {
                builder.nz(0, FormatFormula(formula));
            }
        }
        
        /// <summary>
        /// The path is added only when builder.W() is above 0. With a prefix it reads 'prefix/Col',
        /// as built by FormatColumnPath.
        /// </summary>
        private void InsertColumnPath(EvdeFen.Sql.SqlGeneralColumn column, SqlStringBuilder builder) {
            string path = FormatColumnPath(column, entityTable, entityPrefix);
            if (builder.W() > 0) {
                builder.nz(0, path);
            }
        }
        
        /// <summary>
        /// Text that StringUtil.NN accepts goes in unquoted. Other text is wrapped in single quotes
        /// with inner quotes doubled, so O'Brien becomes 'O''Brien'. A null text concatenates as
        /// empty and gives ''.
        /// </summary>
        private void InsertValue(EvdeFen.Sql.SqlValueExpression value, SqlStringBuilder builder) {
            string text = value.GetParameterValueAsString();
            if (StringUtil.NN(text)) {
                builder.nz(0, text);
                return;
            }
            if (text != null) {
                text = text.Replace("'", "''");
            }
            builder.nz(0, "'" + text + "'");
        }
        
        /// <summary>
        /// Walks a formula's arguments depth first and hands every column it reaches to
        /// AppendGeneralColumn, so SELECT UPPER(Name) still selects Name and removes it from
        /// remaining. Values and wildcards are ignored.
        /// </summary>
        protected internal virtual void AppendFormulaColumns(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.SqlFormulaColumn formula, ItemList2<string> selected, ItemList2<string> remaining, SqlStringBuilder select) {
            foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters()) {
                if (parameter is EvdeFen.Sql.SqlFormulaColumn) {
                    AppendFormulaColumns(statement, (EvdeFen.Sql.SqlFormulaColumn)parameter, selected, remaining, select);
                } else if (!(parameter is EvdeFen.Sql.SqlWildcardColumn) && parameter is EvdeFen.Sql.SqlGeneralColumn) {
                    this.AppendGeneralColumn(statement, (EvdeFen.Sql.SqlGeneralColumn)parameter, selected, remaining, select);
                }
            }
        }
        
        /// <summary>
        /// Looks up GetAggregateName of the formula in functions through ContainsName. The second
        /// test also accepts COUNT(DISTINCT(x)) when functions holds countdistinct under TL.
        /// </summary>
        public static bool IsAggregateFormula(EvdeFen.Sql.SqlFormulaColumn formula, string[] functions) {
            bool result = ContainsName(GetAggregateName(formula, null), functions);
            if (!result && StringUtil.TL("count", formula.GetColumnName()) && formula.GetParameters().Size() == 1 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlFormulaColumn && StringUtil.TL("distinct", ((EvdeFen.Sql.SqlFormulaColumn)formula.GetParameters().Get(0)).GetColumnName())) {
                foreach (string function in functions) {
                    if (StringUtil.TL(function, "countdistinct")) {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// A linear scan with StringUtil.TL per candidate, returning false for an empty array.
        /// </summary>
        private static bool ContainsName(string name, string[] names) {
            bool found = false;
            foreach (string candidate in names) {
                if (StringUtil.TL(name, candidate)) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        
        /// <summary>
        /// Calls NormalizeFunctionName without throwing; it returns '' for names outside
        /// functionCatalog. Any exception there is swallowed and leaves name null. The result is
        /// true when the name passes the !Nm test. For an aggregate name, the result is that of the
        /// first argument when that argument is a formula, and false otherwise.
        /// </summary>
        public static bool IsUnresolvedFormula(EvdeFen.Sql.SqlFormulaColumn formula, string[] functions) {
            bool result = false;
            string name = null;
            try {
                name = NormalizeFunctionName(formula.GetColumnName(), false);
            } catch (System.Exception) {
            }
            if (!StringUtil.Nm(name)) {
                result = true;
            } else if (ContainsName(GetAggregateName(formula, null), functions)) {
                if (formula.GetParameters().Size() > 0 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlFormulaColumn) {
                    result = IsUnresolvedFormula((EvdeFen.Sql.SqlFormulaColumn)formula.GetParameters().Get(0), functions);
                } else {
                    result = false;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Root-entity columns take the shared static routine with entityPrefix as the navigation
        /// property and expandNavigation as the switch. With expandNavigation on, they land in the
        /// expansion entry named entityPrefix at version 4, or as 'prefix/name' below 4.
        /// </summary>
        protected internal virtual void AppendColumn(EvdeFen.Sql.ColumnInfo column, string name, SqlStringBuilder select, ItemList2<string> selected) {
            AppendColumnWithNavigation(column, name, select, selected, entityPrefix, expandNavigation, odataVersion, expansionState);
        }
        
        /// <summary>
        /// With useNavigation and a navigation property, there are three routes. A navigation
        /// column itself is written by name. Below version 4, 'nav/name' goes into select, so
        /// Orders and Amount give 'Orders/Amount'. At version 4, the name goes into the
        /// SelectClauses entry named navProperty, or nowhere if no entry has that name. With
        /// useNavigation but no property, only non-navigation columns are written. Without
        /// useNavigation, a column is written unless its 'other:isnavigation' info is true.
        /// </summary>
        protected internal static void AppendColumnWithNavigation(EvdeFen.Sql.ColumnInfo column, string name, SqlStringBuilder select, ItemList2<string> selected, string navProperty, bool useNavigation, double version, ExpansionState state) {
            if (useNavigation) {
                if (!StringUtil.Nm(navProperty)) {
                    if (ODataRequestBuilder.IsNavigationColumn(column)) {
                        ODataRequestBuilder.AppendUnique(name, select, selected);
                        return;
                    }
                    if (version < 4d) {
                        ODataRequestBuilder.AppendUnique(navProperty + "/" + name, select, selected);
                        return;
                    }
                    for (int i = 0; i < state.NavigationNames.y(); i++) {
                        if (navProperty.Equals(state.NavigationNames.C(i))) {
                            ODataRequestBuilder.AppendUnique(name, state.SelectClauses.C(i), selected);
                            return;
                        }
                    }
                    return;
                }
                if (!ODataRequestBuilder.IsNavigationColumn(column)) {
                    ODataRequestBuilder.AppendUnique(name, select, selected);
                    return;
                }
            } else if (!StringUtil.Tx(column.GetExtraInfo("other:isnavigation"), false)) {
                ODataRequestBuilder.AppendUnique(name, select, selected);
            }
        }
        
        /// <summary>
        /// Each ORDER BY item is resolved by ResolveOrderColumn and written with ' desc' for
        /// SortOrder.Desc. Items that fail to resolve are dropped without logging. Aggregate items
        /// resolve only when aggregationEnabled has built the alias map: ORDER BY SUM(Amount) DESC
        /// with SELECT SUM(Amount) AS Total gives 'Total desc'.
        /// </summary>
        protected internal virtual string BuildOrderBy(EvdeFen.Sql.SqlQueryStatement statement) {
            SqlStringBuilder orderBy = new SqlStringBuilder();
            KeyValueMap<string, string> aliases = null;
            if (aggregationEnabled) {
                aliases = BuildFormulaAliasMap(statement.GetColumns(), aggregateFunctions);
            }
            foreach (EvdeFen.Sql.SqlOrderSpec spec in statement.GetOrderBy()) {
                string name = ResolveOrderColumn(spec, entityTable, entityPrefix, navigationAlias, queryOptions.IsEmpty(), aggregateFunctions, aliases);
                if (!StringUtil.Nm(name)) {
                    ODataRequestBuilder.AppendUnique(name + (spec.GetOrder() == EvdeFen.Sql.SortOrder.Desc ? " desc" : ""), orderBy, null);
                }
            }
            return orderBy.ToString();
        }
        
        /// <summary>
        /// A plain column is ordered by its FormatColumnPath path unless it is a collection, a
        /// navigation column, or has 'other:supportsorderby' set to false. An aggregate formula is
        /// turned into the same key that BuildFormulaAliasMap uses, such as 'SUM_Amount', and
        /// replaced by its SELECT alias. Anything else returns null.
        /// </summary>
        public static string ResolveOrderColumn(EvdeFen.Sql.SqlOrderSpec spec, ColumnSet table, string prefix, string navigationAlias, bool noApply, string[] functions, KeyValueMap<string, string> aliases) {
            string name = null;
            if (spec.GetExpr() is EvdeFen.Sql.SqlGeneralColumn) {
                EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn)spec.GetExpr();
                EvdeFen.Sql.ColumnInfo info = HashUtil.H(column.GetColumnName(), table);
                if (!StringUtil.Tx(info.GetExtraInfo("other:iscollection"), false) && !StringUtil.Tx(info.GetExtraInfo("other:isnavigation"), false) && StringUtil.Tx(info.GetExtraInfo("other:supportsorderby"), true)) {
                    string path = FormatColumnPath(column, table, prefix);
                    // Ordering is skipped for EvdeFen pseudo paths. It is also skipped for
                    // navigation_set aliases when no apply clause is used.
                    if ((!noApply || !StringUtil.TL("navigation_set", navigationAlias)) && !path.StartsWith("EvdeFen/")) {
                        name = path;
                    }
                }
            } else if (spec.GetExpr() is EvdeFen.Sql.SqlFormulaColumn && IsAggregateFormula((EvdeFen.Sql.SqlFormulaColumn)spec.GetExpr(), functions)) {
                SqlStringBuilder key = new SqlStringBuilder();
                AppendColumnPath((EvdeFen.Sql.SqlFormulaColumn)spec.GetExpr(), key);
                if (aliases != null && aliases.ContainsKey(key.ToString())) {
                    name = aliases.N(key.ToString());
                }
            }
            return name;
        }
        
        /// <summary>
        /// Writes one item per expansionState entry, joined by ','. The entry's select builder
        /// gives '$select=...' and its filter builder gives '$filter=...', joined by ';' inside
        /// parentheses. Example: entry Orders with select 'Amount' and filter 'Amount gt L' gives
        /// 'Orders($select=Amount;$filter=Amount gt L)'. The name is written when expandNavigation
        /// is on, when options exist, or when the entry is flagged.
        /// </summary>
        private string BuildExpand() {
            SqlStringBuilder expand = new SqlStringBuilder();
            if (expansionState.NavigationNames.y() > 0) {
                for (int i = 0; i < expansionState.NavigationNames.y(); i++) {
                    SqlStringBuilder options = new SqlStringBuilder();
                    if (expansionState.SelectClauses.y() > i) {
                        SqlStringBuilder select = expansionState.SelectClauses.C(i);
                        if (select.W() > 0) {
                            options.OGI("$select=" + select);
                        }
                    }
                    if (expansionState.FilterClauses.y() > 0) {
                        SqlStringBuilder filter = expansionState.FilterClauses.C(i);
                        if (filter.W() > 0) {
                            options.OGI((options.W() > 0 ? ";" : "") + "$filter=" + filter);
                        }
                    }
                    if (expandNavigation || options.W() > 0 || expansionState.SelectedFlags.C(i)) {
                        expand.OGI(expand.W() > 0 ? "," : "").OGI(expansionState.NavigationNames.C(i));
                    }
                    if (options.W() > 0) {
                        expand.OGI("(");
                        // With a single entry and an entity key, the options move one level
                        // deeper, as '$select=id;$expand=KEY(options)'. Without options, the same
                        // wrapper holds only '$select=id;$expand=KEY'.
                        if (expansionState.NavigationNames.y() == 1 && this.HasEntityKey()) {
                            expand.OGI("$select=id;$expand=").OGI(entityKeyName).OGI("(").OGI(options.ToString()).OGI("))");
                        } else {
                            expand.OGI(options.ToString()).OGI(")");
                        }
                    } else if (expansionState.NavigationNames.y() == 1 && this.HasEntityKey()) {
                        expand.OGI("($select=id;$expand=").OGI(entityKeyName).OGI(")");
                    }
                }
            }
            return expand.ToString();
        }
        
        /// <summary>
        /// Prepares keyFilter first. At version 4 it runs one pass per expansionState entry with
        /// navigationPass on, which writes the criteria on that navigation into its FilterClauses
        /// builder for $expand. It then runs the main pass into filter. All passes go through
        /// BuildExpressionNode, so each can change keyFilter, fullyTranslated and operationLog. A
        /// pass-through value captured in rawFilter replaces the built text.
        /// </summary>
        public virtual string BuildFilterClause(EvdeFen.Sql.SqlQueryStatement statement) {
            SqlStringBuilder filter = new SqlStringBuilder();
            SqlStringBuilder rawFilter = new SqlStringBuilder();
            // With expandNavigation no key predicate is made at all. Otherwise the key columns are
            // counted, which happens only once per builder.
            if (expandNavigation) {
                keyFilter.KeyValues = null;
            } else {
                keyFilter.CountKeyColumns(entityTable.N());
            }
            if (statement.GetCriteria() != null) {
                if (odataVersion >= 4d) {
                    for (int i = 0; i < expansionState.NavigationNames.y(); i++) {
                        this.BuildExpressionNode(expansionState.FilterClauses.C(i), null, statement.GetCriteria(), true, null, expansionState.NavigationNames.C(i));
                    }
                }
                this.BuildExpression(filter, rawFilter, statement.GetCriteria(), false, null);
            }
            if (rawFilter.W() > 0) {
                return rawFilter.ToString();
            }
            return filter.ToString();
        }
        
        /// <summary>
        /// Runs the same passes as BuildFilterClause but discards the text and reports whether
        /// everything was translated. fullyTranslated never goes back to true, so a node dropped by
        /// an earlier Build or filter pass also makes this return false.
        /// </summary>
        public bool TryBuildFilter(EvdeFen.Sql.SqlQueryStatement statement) {
            SqlStringBuilder filter = new SqlStringBuilder();
            SqlStringBuilder rawFilter = new SqlStringBuilder();
            if (expandNavigation) {
                keyFilter.KeyValues = null;
            } else {
                keyFilter.CountKeyColumns(entityTable.N());
            }
            FilterResult result = FilterResult.Full;
            if (statement.GetCriteria() != null) {
                if (odataVersion >= 4d) {
                    for (int i = 0; i < expansionState.NavigationNames.y(); i++) {
                        this.BuildExpressionNode(expansionState.FilterClauses.C(i), null, statement.GetCriteria(), true, null, expansionState.NavigationNames.C(i));
                    }
                }
                result = this.BuildExpression(filter, rawFilter, statement.GetCriteria(), false, null);
            }
            if (result == FilterResult.Unsupported || !fullyTranslated) {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The entry point for the root entity. It delegates with entityPrefix as the navigation,
        /// so with expandNavigation on, root columns can become 'prefix/name'.
        /// </summary>
        protected internal virtual FilterResult BuildExpression(SqlStringBuilder filter, SqlStringBuilder rawFilter, EvdeFen.Sql.SqlExpression expression, bool navigationPass, KeyValueMap<string, string> aliases) {
            return this.BuildExpressionNode(filter, rawFilter, expression, navigationPass, aliases, entityPrefix);
        }
        
        /// <summary>
        /// The recursive translator for one WHERE or HAVING node: an And or Or condition, a Not, a
        /// formula used as a predicate, or a comparison. Text reaches filter only when the node
        /// translates, and a pass-through value goes to rawFilter. keyFilter, fullyTranslated and
        /// operationLog are updated as side effects. navigationPass and navigation decide whether
        /// column paths get a prefix and which criteria belong to an expansion filter.
        /// </summary>
        protected internal virtual FilterResult BuildExpressionNode(SqlStringBuilder filter, SqlStringBuilder rawFilter, EvdeFen.Sql.SqlExpression expression, bool navigationPass, KeyValueMap<string, string> aliases, string navigation) {
            FilterResult result = FilterResult.Full;
            if (expression is EvdeFen.Sql.SqlCondition) {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
                // CanEmitCondition is an override point that returns true in the base class. A
                // refused condition is logged as a whole, and its children are never visited.
                if (!CanEmitCondition(condition)) {
                    this.RecordOperation(EvdeFen.Sql.OperationRank.Where, expression);
                    fullyTranslated = false;
                    return FilterResult.Unsupported;
                }
                // Each side is built into its own builder, so the combination can be checked
                // against maxLength before anything reaches filter.
                SqlStringBuilder left = new SqlStringBuilder();
                FilterResult leftResult = this.BuildExpressionNode(left, rawFilter, condition.GetLeft(), navigationPass, aliases, navigation);
                EvdeFen.Sql.SqlLogicalOperator logicOp = condition.GetLogicOp();
                string joiner = "";
                // The joiner is set only when the left side's W() is above 1. An Or also nulls
                // KeyValues, so WHERE A = 1 OR B = 2 on a two-part key never becomes a key
                // segment.
                if (logicOp == EvdeFen.Sql.SqlLogicalOperator.And && left.W() > 1) {
                    joiner = " and ";
                } else if (logicOp == EvdeFen.Sql.SqlLogicalOperator.Or && left.W() > 1) {
                    joiner = " or ";
                    keyFilter.KeyValues = null;
                }
                SqlStringBuilder right = new SqlStringBuilder();
                FilterResult rightResult = this.BuildExpressionNode(right, rawFilter, condition.GetRight(), navigationPass, aliases, navigation);
                SqlStringBuilder combined = new SqlStringBuilder();
                // A side joins combined only while combined.W() plus the side's W() stays strictly
                // below maxLength, and -1 turns the check off. A side that fails the check is
                // marked Unsupported, and fullyTranslated is cleared.
                if (leftResult != FilterResult.Unsupported && left.W() > 0) {
                    if (maxLength == -1 || combined.W() + left.W() < maxLength) {
                        combined.OGI(left);
                    } else {
                        leftResult = FilterResult.Unsupported;
                        fullyTranslated = false;
                    }
                }
                if (rightResult != FilterResult.Unsupported && right.W() > 0) {
                    if (maxLength == -1 || combined.W() + right.W() < maxLength) {
                        if (combined.W() > 0) {
                            combined.OGI(joiner);
                        }
                        combined.OGI(right);
                    } else {
                        rightResult = FilterResult.Unsupported;
                        fullyTranslated = false;
                    }
                }
                // Under Or, an untranslated side sends combined through C(0). A server filter
                // holding only one half of an Or would exclude the rows that only the other half
                // matches.
                if (leftResult == FilterResult.Unsupported || rightResult == FilterResult.Unsupported) {
                    if (logicOp == EvdeFen.Sql.SqlLogicalOperator.Or) {
                        combined.C(0);
                    }
                }
                if (leftResult == FilterResult.Unsupported || rightResult == FilterResult.Unsupported) {
                    if (logicOp == EvdeFen.Sql.SqlLogicalOperator.And && filter.j("not ") == filter.W() - 4) {
                        combined.C(filter.W() - 4);
                    }
                }
                // An Or pair is wrapped in parentheses, so WHERE a = 1 AND (b = 2 OR c = 3) gives
                // 'a eq L1 and (b eq L2 or c eq L3)'. When combined is empty, for example because
                // both sides were Partial, or too long for the remaining budget, the whole node
                // becomes Unsupported.
                if (combined.W() > 0 && (combined.W() + filter.W() <= maxLength || maxLength == -1)) {
                    filter.OGI((logicOp == EvdeFen.Sql.SqlLogicalOperator.Or ? "(" : "") + combined.ToString() + (logicOp == EvdeFen.Sql.SqlLogicalOperator.Or ? ")" : ""));
                } else {
                    result = FilterResult.Unsupported;
                    fullyTranslated = false;
                }
            } else if (expression is EvdeFen.Sql.SqlConditionNot) {
                // A Not rules out a key segment. 'not ' is written into filter before the inner
                // node is built. If the inner node fails, filter.H is called over its last 4
                // positions, 4 being the length of 'not '; a failing inner node has written
                // nothing of its own.
                keyFilter.KeyValues = null;
                filter.OGI("not ");
                result = this.BuildExpressionNode(filter, rawFilter, ((EvdeFen.Sql.SqlConditionNot)expression).GetCondition(), navigationPass, aliases, navigation);
                if (result == FilterResult.Unsupported) {
                    filter.H(filter.W() - 4, filter.W());
                }
            } else if (expression is EvdeFen.Sql.SqlFormulaColumn) {
                // A formula standing alone as a predicate, such as startswith(Name, L), is written
                // through CreateFormulaOperand only when allowFormulaFilters is set, and it rules
                // out a key segment. Without that flag the node is Unsupported.
                if (allowFormulaFilters) {
                    keyFilter.KeyValues = null;
                    ComparisonOperand operand = CreateFormulaOperand((EvdeFen.Sql.SqlFormulaColumn)expression, aliases);
                    if (!StringUtil.Nm(operand.J)) {
                        filter.OGI(operand.J);
                    }
                } else {
                    result = FilterResult.Unsupported;
                }
            } else if (expression is EvdeFen.Sql.SqlCriteria) {
                // Each side becomes a ComparisonOperand according to its expression type: columns
                // through CreateColumnOperand, values through HashUtil.i, lists through
                // HashUtil.t, and formulas through CreateFormulaOperand. A left formula is also
                // accepted when aliases is non-null with B() above 0, which happens only for
                // HAVING from BuildHavingClause. A right formula needs allowFormulaFilters, and a
                // subquery on the right is never translated.
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
                ComparisonOperand left = new ComparisonOperand();
                ComparisonOperand right = new ComparisonOperand();
                string leftColumn = "";
                string rightColumn = "";
                try {
                    if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
                        left = CreateColumnOperand((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft());
                        leftColumn = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
                    } else if (criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression) {
                        left = (ComparisonOperand)HashUtil.i((EvdeFen.Sql.SqlValueExpression)criteria.GetLeft(), new ComparisonOperand());
                    } else if (criteria.GetLeft() is EvdeFen.Sql.SqlFormulaColumn) {
                        if (allowFormulaFilters || aliases != null && aliases.B() > 0) {
                            left = CreateFormulaOperand((EvdeFen.Sql.SqlFormulaColumn)criteria.GetLeft(), aliases);
                        } else {
                            result = FilterResult.Unsupported;
                        }
                    }
                    if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn) {
                        right = CreateColumnOperand((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight());
                        rightColumn = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
                    } else if (criteria.GetRight() is EvdeFen.Sql.SqlValueExpression) {
                        right = (ComparisonOperand)HashUtil.i((EvdeFen.Sql.SqlValueExpression)criteria.GetRight(), new ComparisonOperand());
                    } else if (criteria.GetRight() is EvdeFen.Sql.SqlFormulaColumn) {
                        if (allowFormulaFilters) {
                            right = CreateFormulaOperand((EvdeFen.Sql.SqlFormulaColumn)criteria.GetRight(), aliases);
                        } else {
                            result = FilterResult.Unsupported;
                        }
                    } else if (criteria.GetRight() is EvdeFen.Sql.SqlExpressionList) {
                        right = (ComparisonOperand)HashUtil.t((EvdeFen.Sql.SqlExpressionList)criteria.GetRight(), new ComparisonOperand());
                    } else if (criteria.GetRight() is EvdeFen.Sql.SqlSubQueryExpression) {
                        result = FilterResult.Unsupported;
                    }
                } catch (ConnectorException ex) {
                    // A ConnectorException whose source code is 'SQL Exception' makes the criteria
                    // Unsupported. FormatFormulaInto and NormalizeFunctionName pass that same
                    // first argument to LocalizedMessages.CreateError. Any other
                    // ConnectorException propagates, and either way the key predicate is dropped.
                    keyFilter.KeyValues = null;
                    if (ex.GetSourceCode().Equals("SQL Exception")) {
                        result = FilterResult.Unsupported;
                    } else {
                        throw;
                    }
                }
                // Only 'keyColumn = literal' or 'literal = keyColumn' on a non-pseudo key column
                // seen for the first time feeds the key predicate. The literal side's J is stored
                // and MatchedKeyCount goes up. Every other criteria nulls KeyValues, so a single
                // range or non-key comparison anywhere in the WHERE rules out a key segment.
                if (keyFilter.KeyValues != null && criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && left.ist != null && left.ist.GetIsKey() && left.iss != HashUtil.HL.PseudoColumn && criteria.GetRight() is EvdeFen.Sql.SqlValueExpression && !keyFilter.KeyValues.ContainsKey(left.ist)) {
                    keyFilter.KeyValues.N(left.ist, right.J);
                    keyFilter.MatchedKeyCount += 1;
                } else if (keyFilter.KeyValues != null && criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn && right.ist != null && right.ist.GetIsKey() && right.iss != HashUtil.HL.PseudoColumn && criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression && !keyFilter.KeyValues.ContainsKey(right.ist)) {
                    keyFilter.KeyValues.N(right.ist, left.J);
                    keyFilter.MatchedKeyCount += 1;
                } else {
                    keyFilter.KeyValues = null;
                }
                // The checks run in order and the first match wins. A column with
                // 'other:supportsfilter' set to false, or a collection side while
                // collectionOperator is 'none', makes the criteria Unsupported. IN and NOT IN need
                // right.isu non-null with Ux() not 0. Any other operator with such an isu is
                // Unsupported.
                if (left.ist != null && !StringUtil.Tx(left.ist.GetExtraInfo("other:supportsfilter"), true) || (right.ist != null && !StringUtil.Tx(right.ist.GetExtraInfo("other:supportsfilter"), true) || (right.IsCollection || left.IsCollection) && collectionOperator.Equals("none"))) {
                    result = FilterResult.Unsupported;
                } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.IN || criteria.GetOperator() == EvdeFen.Sql.ComparisonType.NOT_IN) {
                    if (right.isu == null || right.isu.Ux() == 0) {
                        result = FilterResult.Unsupported;
                    }
                } else if (right.isu != null && right.isu.Ux() > 0) {
                    result = FilterResult.Unsupported;
                } else if (!navigationPass && criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && (left.iss == HashUtil.HL.PseudoColumn && StringUtil.TL("EvdeFen.Filter", left.J) && right.iss == HashUtil.HL.String || right.iss == HashUtil.HL.PseudoColumn && StringUtil.TL("EvdeFen.Filter", right.J) && left.iss == HashUtil.HL.String)) {
                    // On the main pass, WHERE EvdeFen.Filter = 'text' is a pass-through. Once
                    // StringUtil2.f accepts the pseudo name, rawFilter goes through C(0) and
                    // receives the string side's J, and BuildFilterClause returns rawFilter in
                    // place of the built filter. Other pseudo columns make the criteria Partial,
                    // which drops it without logging.
                    string pseudoName;
                    string value;
                    if (left.iss == HashUtil.HL.PseudoColumn) {
                        pseudoName = left.J;
                        value = right.J;
                    } else {
                        pseudoName = right.J;
                        value = left.J;
                    }
                    if (StringUtil2.f(pseudoName, "EvdeFen.Filter")) {
                        rawFilter.C(0);
                        rawFilter.OGI(value);
                    }
                } else if (left.iss == HashUtil.HL.PseudoColumn || right.iss == HashUtil.HL.PseudoColumn) {
                    result = FilterResult.Partial;
                }
                // A 'skipcriteria' result from GetODataOperator, such as IS with a value other
                // than null or TRUE, makes the criteria Unsupported.
                string op = GetODataOperator(criteria, left, right);
                if (op.Equals("skipcriteria")) {
                    result = FilterResult.Unsupported;
                } else if (functionComparisonColumns != null) {
                    if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && functionComparisonColumns.Contains(((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName().ToLower()) || criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn && functionComparisonColumns.Contains(((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName().ToLower())) {
                        result = IsFunctionComparison(criteria.GetLeft(), criteria.GetOperator(), criteria.GetRight()) ? FilterResult.Partial : FilterResult.Unsupported;
                    }
                }
                // Navigation handling, which runs only with expandNavigation or a navigation name.
                // A column of the current navigation, or any non-navigation column under
                // expandNavigation, counts as navigated. On the main pass its J gets 'nav/' in
                // front, so Orders and Amount give 'Orders/Amount'. On a navigation pass it stays
                // bare, for use inside $expand. This needs allowNavigationFilter and either a
                // version above 2 or navigationMode 'navigation_single'; otherwise the criteria is
                // Unsupported.
                bool hasNavigation = !StringUtil.Nm(navigation);
                bool navigated = false;
                bool isNavigationColumn = false;
                if (expandNavigation | hasNavigation) {
                    if (left.iss == HashUtil.HL.Column) {
                        EvdeFen.Sql.ColumnInfo info = entityTable.u(leftColumn);
                        bool isNavigation = StringUtil.Tx(info.GetExtraInfo("other:isnavigation"), false);
                        bool supportsSelect = StringUtil.Tx(info.GetExtraInfo("other:supportsselect"), true);
                        string navProperty = info.GetExtraInfo("other:navproperty");
                        isNavigationColumn = ODataRequestBuilder.IsNavigationColumn(info);
                        if ((expandNavigation && !isNavigationColumn) & hasNavigation || hasNavigation & isNavigation & supportsSelect && navigation.Equals(navProperty)) {
                            if (allowNavigationFilter && (odataVersion > 2d || navigationMode.Equals("navigation_single"))) {
                                navigated = true;
                                if (!navigationPass) {
                                    left.J = navigation + "/" + left.J;
                                }
                            } else {
                                result = FilterResult.Unsupported;
                            }
                        } else if (isNavigationColumn && !hasNavigation) {
                            // A left navigation column with no navigation context becomes Partial,
                            // so the criteria is dropped without logging.
                            result = FilterResult.Partial;
                        }
                    }
                    if (right.iss == HashUtil.HL.Column) {
                        EvdeFen.Sql.ColumnInfo info = entityTable.u(rightColumn);
                        bool isNavigation = StringUtil.Tx(info.GetExtraInfo("other:isnavigation"), false);
                        bool supportsSelect = StringUtil.Tx(info.GetExtraInfo("other:supportsselect"), true);
                        string navProperty = info.GetExtraInfo("other:navproperty");
                        isNavigationColumn = ODataRequestBuilder.IsNavigationColumn(info);
                        if ((expandNavigation && !isNavigationColumn) & hasNavigation || hasNavigation & isNavigation & supportsSelect && navigation.Equals(navProperty)) {
                            if (allowNavigationFilter && (odataVersion > 2d || navigationMode.Equals("navigation_single"))) {
                                navigated = true;
                                if (!navigationPass) {
                                    right.J = navigation + "/" + right.J;
                                }
                            } else {
                                result = FilterResult.Unsupported;
                            }
                        } else if (isNavigationColumn && !hasNavigation) {
                            // On the right, the same case sets navigationPass, and the next check
                            // turns that into Partial, which matches the left-side outcome.
                            navigationPass = true;
                        }
                    }
                }
                // On a navigation pass, only criteria on that navigation are kept. Criteria on
                // other columns become Partial and stay out of that $expand filter, because the
                // main pass handles root columns.
                if (navigationPass && !navigated) {
                    result = FilterResult.Partial;
                }
                if (result == FilterResult.Full) {
                    // The type used for literal formatting comes from the left DataType, then the
                    // right, then FormatInteger(8) when either side is HL.DateTime, and
                    // FormatInteger(16) otherwise.
                    string dataType = ResolveDataType(left, right);
                    string enumType = "";
                    // For an enumeration column whose DataType contains '.Edm.', enumType is cut
                    // from DataType through StringUtil2.d: first from just after its last '|',
                    // then up to '.Edm.'. FormatOperand applies it only to HL.String operands.
                    if (left.iss == HashUtil.HL.Column && left.ist != null && StringUtil.Tx(left.ist.GetExtraInfo("other:isenumeration"), false) && left.DataType.IndexOf(".Edm.") > -1) {
                        enumType = left.DataType;
                        if (enumType.IndexOf('|') > -1) {
                            enumType = StringUtil2.d(enumType, enumType.LastIndexOf('|') + 1);
                        }
                        enumType = StringUtil2.d(enumType, 0, enumType.IndexOf(".Edm."));
                    } else if (right.iss == HashUtil.HL.Column && right.ist != null && StringUtil.Tx(right.ist.GetExtraInfo("other:isenumeration"), false) && right.DataType.IndexOf(".Edm.") > -1) {
                        enumType = right.DataType;
                        if (enumType.IndexOf('|') > -1) {
                            enumType = StringUtil2.d(enumType, enumType.LastIndexOf('|') + 1);
                        }
                        enumType = StringUtil2.d(enumType, 0, enumType.IndexOf(".Edm."));
                    }
                    string clause = "";
                    // A column operand with an empty J yields no clause, and ShouldEmitCriteria
                    // then sees ''.
                    if (left.iss != HashUtil.HL.Column || !left.J.Equals("")) {
                        if (right.iss != HashUtil.HL.Column || !right.J.Equals("")) {
                            // IN lists become an or-chain. Status IN ('A','B') gives '(Status eq
                            // LA or Status eq LB)', and NOT IN gives 'not(...)', where LA and LB
                            // are the formatted literals. A chain that is too long comes back as
                            // '' and makes the criteria Unsupported.
                            if (right.isu != null && right.isu.Ux() > 0) {
                                clause = FormatInOperand(left, right, dataType, enumType, rightColumn, leftColumn, criteria);
                                if (StringUtil.Nm(clause)) {
                                    result = FilterResult.Unsupported;
                                }
                            } else if (left.IsCollection || right.IsCollection) {
                                // Collection comparisons need an Edm primitive or an enum element
                                // type. Other element types are Unsupported, or throw a
                                // ConnectorException with code '500' when throwOnUnsupported is
                                // set.
                                if (dataType.IndexOf("Edm.") == -1 && StringUtil.Nm(enumType)) {
                                    result = FilterResult.Unsupported;
                                    if (this.throwOnUnsupported) {
                                        throw new ConnectorException("500", "Unable to support filtering on collections of complex types.");
                                    }
                                } else {
                                    if (left.iss != HashUtil.HL.Column) {
                                        // A collection predicate needs the column on the left, as
                                        // in col/any(x: x op value). When the literal is on the
                                        // left the operands are swapped, and the operator is
                                        // mirrored (gt to lt, ge to le, and so on).
                                        ComparisonOperand swap = right;
                                        right = left;
                                        left = swap;
                                        if (op.Equals("gt")) {
                                            op = "lt";
                                        } else if (op.Equals("ge")) {
                                            op = "le";
                                        } else if (op.Equals("lt")) {
                                            op = "gt";
                                        } else if (op.Equals("le")) {
                                            op = "ge";
                                        }
                                    }
                                    if (op.Equals("like")) {
                                        result = FilterResult.Unsupported;
                                    }
                                    // With collectionOperator 'any', Tags = 'x' gives 'Tags/any(x:
                                    // x eq L)'. 5 < Scores is first swapped to Scores gt 5 and
                                    // gives 'Scores/any(x: x gt L)'.
                                    clause = left.J + "/" + collectionOperator + "(x: x " + op + " " + FormatOperand(right, dataType, enumType, leftColumn) + ")";
                                }
                            } else if (op.Equals("like")) {
                                // LIKE becomes a string function only when collectionFilters is on
                                // and NormalizeEdmTypeName gives 'edm.string'. Otherwise it is
                                // Unsupported and fullyTranslated is cleared. A literal on the
                                // left is formatted first, then BuildStringFunction picks the
                                // function from the pattern.
                                if (collectionFilters && ODataFormatter.NormalizeEdmTypeName(dataType).Equals("edm.string")) {
                                    if (left.iss == HashUtil.HL.String || left.iss == HashUtil.HL.DateTime || left.iss == HashUtil.HL.Boolean || left.iss == HashUtil.HL.Other || left.iss == HashUtil.HL.Numeric) {
                                        left.J = FormatOperand(left, dataType, enumType, rightColumn);
                                    }
                                    clause = BuildStringFunction(left.J, right.J);
                                    result = StringUtil.Nm(clause) ? FilterResult.Unsupported : result;
                                } else {
                                    result = FilterResult.Unsupported;
                                    fullyTranslated = false;
                                }
                            } else if (op.Equals("booleanformula")) {
                                // This branch handles IS TRUE and CONTAINS. An empty right J
                                // leaves the left formula as the whole clause, and so does 'TRUE'
                                // when treatTrueAsFormula is set. Any other right side is
                                // formatted and gives 'left eq right'.
                                if (right.J.Equals("")) {
                                    clause = left.J;
                                } else if (right.J.Equals("TRUE") && treatTrueAsFormula) {
                                    clause = left.J;
                                } else {
                                    if (right.iss == HashUtil.HL.String || right.iss == HashUtil.HL.DateTime || right.iss == HashUtil.HL.Boolean || right.iss == HashUtil.HL.Other || right.iss == HashUtil.HL.Numeric) {
                                        right.J = FormatOperand(right, dataType, enumType, leftColumn);
                                    }
                                    clause = left.J + " eq " + right.J;
                                }
                            } else {
                                // Plain comparisons. Each literal side is formatted against the
                                // other side's column metadata, then FormatComparison joins them,
                                // so Price > 5 gives 'Price gt L'.
                                if (left.iss == HashUtil.HL.String || left.iss == HashUtil.HL.DateTime || left.iss == HashUtil.HL.Boolean || left.iss == HashUtil.HL.Other || left.iss == HashUtil.HL.Numeric) {
                                    left.J = FormatOperand(left, dataType, enumType, rightColumn);
                                }
                                if (right.iss == HashUtil.HL.String || right.iss == HashUtil.HL.DateTime || right.iss == HashUtil.HL.Boolean || right.iss == HashUtil.HL.Other || right.iss == HashUtil.HL.Numeric) {
                                    right.J = FormatOperand(right, dataType, enumType, leftColumn);
                                }
                                clause = FormatComparison(left.J, op, right.J, left.DataType);
                            }
                        }
                    }
                    // Under navigation_set, the main-pass clause becomes a lambda over the
                    // navigation. 'Orders/Amount gt L' becomes 'Orders/any(Orders: Orders/Amount
                    // gt L)'.
                    if (hasNavigation && !navigationPass && navigationAlias.Equals("navigation_set") && !isNavigationColumn) {
                        clause = navigation + "/any(" + navigation + ": " + clause + ")";
                    }
                    // ShouldEmitCriteria is an override point that returns true in the base class.
                    // Refusing a clause makes the criteria Unsupported.
                    if (ShouldEmitCriteria(clause, criteria)) {
                        filter.OGI(clause);
                    } else {
                        result = FilterResult.Unsupported;
                    }
                }
            } else {
                // Any other node type is not translated. fullyTranslated is cleared, but the
                // result stays Full and nothing is logged.
                fullyTranslated = false;
            }
            // Every Unsupported outcome of this node ends here and is logged once under
            // OperationRank.Where. A parent condition that also fails logs itself separately.
            if (result == FilterResult.Unsupported) {
                fullyTranslated = false;
                this.RecordOperation(EvdeFen.Sql.OperationRank.Where, expression);
            }
            return result;
        }
        
        /// <summary>
        /// An override point for comparison text. The base joins the parts with single spaces, so
        /// 'Price', 'gt' and 'L' give 'Price gt L'.
        /// </summary>
        protected internal virtual string FormatComparison(string left, string op, string right, string dataType) {
            return left + " " + op + " " + right;
        }
        
        /// <summary>
        /// The left side is formatted when it is a literal, then the or-chain is wrapped in
        /// parentheses, or in 'not(...)' for NOT_IN. The method returns '' when the chain's W() is
        /// 0 or exceeds maxLength, with -1 meaning no limit, and BuildExpressionNode treats '' as
        /// Unsupported.
        /// </summary>
        protected internal virtual string FormatInOperand(ComparisonOperand left, ComparisonOperand right, string dataType, string enumType, string rightColumn, string leftColumn, EvdeFen.Sql.SqlCriteria criteria) {
            SqlStringBuilder builder = new SqlStringBuilder();
            if (left.iss == HashUtil.HL.String || left.iss == HashUtil.HL.DateTime || left.iss == HashUtil.HL.Boolean || left.iss == HashUtil.HL.Other || left.iss == HashUtil.HL.Numeric) {
                left.J = FormatOperand(left, dataType, enumType, rightColumn);
            }
            this.FormatInValues(builder, left, right, dataType, leftColumn, enumType, criteria.GetOperator());
            if (builder.W() > 0) {
                if (builder.W() <= maxLength || maxLength == -1) {
                    if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.NOT_IN) {
                        return "not(" + builder.ToString() + ")";
                    }
                    return "(" + builder.ToString() + ")";
                }
            }
            return "";
        }
        
        /// <summary>
        /// Each entry of values.isu, read through its A() enumerator, becomes 'column eq value',
        /// and the terms are joined by ' or '. enumType is passed only when the list side's iss is
        /// HL.String.
        /// </summary>
        protected internal virtual void FormatInValues(SqlStringBuilder builder, ComparisonOperand column, ComparisonOperand values, string dataType, string columnName, string enumType, EvdeFen.Sql.ComparisonType op) {
            using (ItemEnumerator<string> items = values.isu.A()) {
                while (items.MoveNext()) {
                    string value = items.Current;
                    string formatted = FormatValue(value, dataType, values.iss == HashUtil.HL.String ? enumType : "", columnName);
                    builder.OGI((builder.W() > 0 ? " or " : "") + column.J + " eq " + formatted);
                }
            }
        }
        
        /// <summary>
        /// Looks up the procedure by name in the connection's catalog and schema and takes the
        /// first match. Its parameters are indexed by lower-cased name for
        /// CheckParameterDirections.
        /// </summary>
        protected internal virtual bool CheckProcedureParameters(EvdeFen.Sql.SqlExpression expression, ODataConnection2 connection, string procedure) {
            EvdeFen.Sql.SpInfo[] procedures = connection.GetProcedures(connection.GetCatalogName(), connection.GetSchemaName(), procedure);
            EvdeFen.Sql.SpParameterInfo[] parameters = HashUtil.B(connection, procedures[0].GetProcedureName());
            KeyValueMap<string, EvdeFen.Sql.SpParameterInfo> byName = new KeyValueMap<string, EvdeFen.Sql.SpParameterInfo>();
            foreach (EvdeFen.Sql.SpParameterInfo parameter in parameters) {
                byName.N(parameter.GetParameterName().ToLower(), parameter);
            }
            return CheckParameterDirections(expression, byName);
        }
        
        /// <summary>
        /// A WHERE against a procedure is accepted only when every criteria names a parameter whose
        /// 'direction' info matches 'IN' under TL. Each failing criteria is logged under
        /// OperationRank.Where. Because the '&amp;' does not short-circuit, both sides of a
        /// condition are always checked and every failure is logged.
        /// </summary>
        protected internal virtual bool CheckParameterDirections(EvdeFen.Sql.SqlExpression expression, KeyValueMap<string, EvdeFen.Sql.SpParameterInfo> parameters) {
            if (expression is EvdeFen.Sql.SqlCondition) {
                bool leftOk = CheckParameterDirections(((EvdeFen.Sql.SqlCondition)expression).GetLeft(), parameters);
                bool rightOk = CheckParameterDirections(((EvdeFen.Sql.SqlCondition)expression).GetRight(), parameters);
                return leftOk & rightOk;
            }
            if (expression is EvdeFen.Sql.SqlConditionNot) {
                return CheckParameterDirections(((EvdeFen.Sql.SqlConditionNot)expression).GetCondition(), parameters);
            }
            if (expression is EvdeFen.Sql.SqlCriteria) {
                bool isInput = false;
                string name;
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
                // The parameter name comes from the left column, or otherwise from the right side
                // cast to a column.
                if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
                    name = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
                } else {
                    name = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
                }
                EvdeFen.Sql.SpParameterInfo parameter = parameters.N(name.ToLower());
                if (parameter != null && StringUtil.TL(parameter.GetExtraInfo("direction"), "IN")) {
                    isInput = true;
                }
                if (!isInput) {
                    this.RecordOperation(EvdeFen.Sql.OperationRank.Where, expression);
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// An override point. BuildExpressionNode calls it only for columns listed in
        /// functionComparisonColumns, where true gives Partial and the base answer false gives
        /// Unsupported.
        /// </summary>
        protected internal virtual bool IsFunctionComparison(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.ComparisonType op, EvdeFen.Sql.SqlExpression right) {
            return false;
        }
        
        /// <summary>
        /// An override point for the last check before a clause is written. The base accepts every
        /// clause.
        /// </summary>
        protected internal virtual bool ShouldEmitCriteria(string clause, EvdeFen.Sql.SqlCriteria criteria) {
            return true;
        }
        
        /// <summary>
        /// An override point checked before a condition's sides are visited. The base accepts every
        /// condition.
        /// </summary>
        protected internal virtual bool CanEmitCondition(EvdeFen.Sql.SqlCondition condition) {
            return true;
        }
        
        /// <summary>
        /// Turns a LIKE pattern into an OData string function. Pij.f classifies the pattern, inner
        /// single quotes are doubled (O'B becomes O''B), and StringUtil2.d trims the value with
        /// bounds that differ per kind. Contains gives contains(col,'v') above version 3 and
        /// substringof('v',col) otherwise. StartsWith gives startswith(col, 'v'), EndsWith gives
        /// endswith(col, 'v') and Exact gives col eq 'v'. Any other kind returns '', which the
        /// caller treats as Unsupported.
        /// </summary>
        protected internal virtual string BuildStringFunction(string column, string pattern) {
            string clause = "";
            string value = pattern;
            Pij.HF kind = Pij.f(value);
            if (value != null) {
                value = value.Replace("'", "''");
            }
            if (kind.Equals(Pij.HF.Contains)) {
                value = StringUtil2.d(value, 1, value.Length - 1);
                if (odataVersion > 3d) {
                    clause = "contains(" + column + ",'" + value + "')";
                } else {
                    clause = "substringof('" + value + "'," + column + ")";
                }
            } else if (kind.Equals(Pij.HF.StartsWith)) {
                value = StringUtil2.d(value, 0, value.Length - 1);
                clause = "startswith(" + column + ", '" + value + "')";
            } else if (kind.Equals(Pij.HF.EndsWith)) {
                value = StringUtil2.d(value, 1);
                clause = "endswith(" + column + ", '" + value + "')";
            } else if (kind.Equals(Pij.HF.Exact)) {
                clause = column + " eq '" + value + "'";
            }
            return clause;
        }
        
        /// <summary>
        /// The left DataType is preferred. The right one is used only when the left fails Nm, and
        /// the FormatInteger values are used only when both are missing.
        /// </summary>
        protected internal string ResolveDataType(ComparisonOperand left, ComparisonOperand right) {
            string dataType = left.DataType;
            if (StringUtil.Nm(dataType)) {
                dataType = right.DataType;
            }
            if (StringUtil.Nm(dataType)) {
                dataType = right.DataType;
            }
            if (StringUtil.Nm(dataType)) {
                if (right.iss == HashUtil.HL.DateTime || left.iss == HashUtil.HL.DateTime) {
                    dataType = ODataRequestBuilder.FormatInteger(8);
                } else {
                    dataType = ODataRequestBuilder.FormatInteger(16);
                }
            }
            return dataType;
        }
        
        /// <summary>
        /// Maps an operator for a bare value by placing it in a new operand's J, so IS and IS NOT
        /// get the same null and TRUE handling without a left operand.
        /// </summary>
        protected internal virtual string GetOperatorName(EvdeFen.Sql.SqlCriteria criteria, string value) {
            ComparisonOperand operand = new ComparisonOperand();
            operand.J = value;
            return GetODataOperator(criteria, null, operand);
        }
        
        /// <summary>
        /// Maps the SQL comparison to an OData operator or to a marker: 'booleanformula' for IS
        /// TRUE and CONTAINS, 'like', 'in', or 'skipcriteria'. IS with a null J gives eq and IS NOT
        /// with a null J gives ne. IS with any value other than 'TRUE', IS NOT with any non-null
        /// value, and every unlisted operator give skipcriteria.
        /// </summary>
        protected internal virtual string GetODataOperator(EvdeFen.Sql.SqlCriteria criteria, ComparisonOperand left, ComparisonOperand right) {
            string value = right.J;
            string op = "";
            if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL) {
                op = "eq";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.NOT_EQUAL) {
                op = "ne";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.BIGGER) {
                op = "gt";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.BIGGER_EQUAL) {
                op = "ge";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.SMALLER) {
                op = "lt";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.SMALLER_EQUAL) {
                op = "le";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.IS) {
                if (value == null) {
                    op = "eq";
                } else if (value.Equals("TRUE")) {
                    op = "booleanformula";
                } else {
                    op = "skipcriteria";
                }
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.IS_NOT) {
                if (value != null) {
                    op = "skipcriteria";
                } else {
                    op = "ne";
                }
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.LIKE) {
                op = "like";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.CONTAINS) {
                op = "booleanformula";
            } else if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.IN || criteria.GetOperator() == EvdeFen.Sql.ComparisonType.NOT_IN) {
                op = "in";
            } else {
                op = "skipcriteria";
            }
            return op;
        }
        
        /// <summary>
        /// Builds the operand for a column. iss starts as HL.Column and ist is the HashUtil.H match
        /// in entityTable. IsCollection and DataType come from extra info, and J is the internal
        /// column name, or the column name when no internal name is set.
        /// </summary>
        private ComparisonOperand CreateColumnOperand(EvdeFen.Sql.SqlGeneralColumn column) {
            ComparisonOperand operand = new ComparisonOperand();
            operand.iss = HashUtil.HL.Column;
            EvdeFen.Sql.ColumnInfo info = HashUtil.H(column.GetColumnName(), entityTable);
            operand.ist = info;
            operand.IsCollection = StringUtil.Tx(info.GetExtraInfo("other:iscollection"), operand.IsCollection);
            operand.DataType = info.GetExtraInfo("other:internaldatatype");
            string name = info.GetExtraInfo("other:internalcolumnname");
            if (StringUtil.Nm(name)) {
                name = info.GetColumnName();
            }
            // Internal names starting with "EvdeFen." are pseudo columns; dotted names of complex
            // types become slash paths.
            if (name.StartsWith("EvdeFen.")) {
                operand.iss = HashUtil.HL.PseudoColumn;
            } else if (name.IndexOf('.') > -1 && !StringUtil.Nm(operand.DataType) && operand.DataType.Contains("|")) {
                name = name.Replace('.', '/');
            }
            operand.J = name;
            // A column flagged 'IsPseudoColumn' in entityTable is also a pseudo column, whatever
            // its name.
            if (IsPseudoColumn(column.GetColumnName())) {
                operand.iss = HashUtil.HL.PseudoColumn;
            }
            return operand;
        }
        
        /// <summary>
        /// A non-aggregate formula is written out in full by FormatFormula. An aggregate can only
        /// be referred to by its SELECT alias: its AppendColumnPath key, such as 'SUM_Amount', must
        /// be in aliases, or a ConnectorException with code '500' names the HAVING element.
        /// DataType comes from GetFormulaType.
        /// </summary>
        private ComparisonOperand CreateFormulaOperand(EvdeFen.Sql.SqlFormulaColumn formula, KeyValueMap<string, string> aliases) {
            ComparisonOperand operand = new ComparisonOperand();
            operand.iss = HashUtil.HL.Formula;
            if (!IsAggregateFormula(formula, aggregateFunctions)) {
                operand.J = FormatFormula(formula);
            } else {
                SqlStringBuilder key = new SqlStringBuilder();
                AppendColumnPath(formula, key);
                if (aliases.ContainsKey(key.ToString())) {
                    operand.J = aliases.N(key.ToString());
                } else {
                    throw new ConnectorException("500", "Unable to resolve a match for the Having element " + formula.GetAlias() + ". Value must also be specified in SELECT.");
                }
            }
            operand.DataType = GetFormulaType(formula);
            return operand;
        }
        
        /// <summary>
        /// Non-column expressions and columns not found in table are skipped. The rest are joined
        /// by ',' after StringUtil.Nw and wrapped in parentheses, in the form '(A,B)'. When nothing
        /// is left the method returns null, and BuildApplyClause then writes no groupby step.
        /// </summary>
        private static string BuildGroupBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> expressions, ColumnSet table, bool useAlias, string prefix) {
            SqlStringBuilder groupBy = new SqlStringBuilder();
            foreach (EvdeFen.Sql.SqlExpression expression in expressions) {
                string name = ResolveExpressionName(expression, table, useAlias, prefix);
                if (!StringUtil.Nm(name)) {
                    groupBy.OGI(groupBy.W() > 0 ? "," : "").OGI(StringUtil.Nw(name));
                }
            }
            if (groupBy.W() > 0) {
                return "(" + groupBy.ToString() + ")";
            }
            return null;
        }
        
        /// <summary>
        /// Only SqlGeneralColumn expressions known to table resolve, through FormatColumnPath,
        /// falling back to the raw column name when that returns null. Everything else gives null.
        /// </summary>
        public static string ResolveExpressionName(EvdeFen.Sql.SqlExpression expression, ColumnSet table, bool useAlias, string prefix) {
            string name = null;
            if (expression is EvdeFen.Sql.SqlGeneralColumn && table.y(((EvdeFen.Sql.SqlGeneralColumn)expression).GetColumnName())) {
                string path = FormatColumnPath((EvdeFen.Sql.SqlGeneralColumn)expression, table, prefix);
                if (path == null) {
                    path = ((EvdeFen.Sql.SqlGeneralColumn)expression).GetColumnName();
                }
                return path;
            }
            return name;
        }
        
        /// <summary>
        /// HAVING is translated only with aggregationEnabled, and in that case the statement must
        /// be a SqlSelectStatement for the cast to succeed. Aggregates inside it resolve to their
        /// SELECT aliases through the alias map, and the text becomes the final filter step of
        /// $apply. rawFilter here is a throwaway builder, so an EvdeFen.Filter pass-through has no
        /// effect.
        /// </summary>
        private string BuildHavingClause(EvdeFen.Sql.SqlQueryStatement statement) {
            if (!aggregationEnabled || ((EvdeFen.Sql.SqlSelectStatement)statement).GetHavingClause() == null) {
                return null;
            }
            KeyValueMap<string, string> aliases = BuildFormulaAliasMap(statement.GetColumns(), aggregateFunctions);
            SqlStringBuilder key = new SqlStringBuilder();
            foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns()) {
                if (column is EvdeFen.Sql.SqlFormulaColumn && IsAggregateFormula((EvdeFen.Sql.SqlFormulaColumn)column, aggregateFunctions)) {
                    AppendColumnPath(column, key);
                    aliases.N(key.ToString(), column.GetAlias());
                    key.C(0);
                }
            }
            SqlStringBuilder having = new SqlStringBuilder();
            this.BuildExpression(having, new SqlStringBuilder(), ((EvdeFen.Sql.SqlSelectStatement)statement).GetHavingClause(), false, aliases);
            return having.ToString();
        }
        
        /// <summary>
        /// Maps the AppendColumnPath key of each aggregate SELECT column to its alias, calling
        /// key.C(0) between columns. SELECT SUM(Amount) AS Total, COUNT(Id) AS N gives 'SUM_Amount'
        /// for Total and 'COUNT_Id' for N.
        /// </summary>
        public static KeyValueMap<string, string> BuildFormulaAliasMap(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string[] functions) {
            KeyValueMap<string, string> aliases = new KeyValueMap<string, string>();
            SqlStringBuilder key = new SqlStringBuilder();
            foreach (EvdeFen.Sql.SqlColumn column in columns) {
                if (column is EvdeFen.Sql.SqlFormulaColumn && IsAggregateFormula((EvdeFen.Sql.SqlFormulaColumn)column, functions)) {
                    AppendColumnPath(column, key);
                    aliases.N(key.ToString(), column.GetAlias());
                    key.C(0);
                }
            }
            return aliases;
        }
        
        /// <summary>
        /// Builds the lookup key: the column name, then for formulas '_' followed by each
        /// argument's key or value text, depth first. ROUND(SUM(Price),2) gives
        /// 'ROUND_SUM_Price_2'. Argument kinds other than columns and values add only the '_'.
        /// </summary>
        public static void AppendColumnPath(EvdeFen.Sql.SqlColumn column, SqlStringBuilder builder) {
            builder.OGI(column.GetColumnName());
            if (column is EvdeFen.Sql.SqlFormulaColumn) {
                foreach (EvdeFen.Sql.SqlExpression parameter in ((EvdeFen.Sql.SqlFormulaColumn)column).GetParameters()) {
                    builder.OGI("_");
                    if (parameter is EvdeFen.Sql.SqlColumn) {
                        AppendColumnPath((EvdeFen.Sql.SqlColumn)parameter, builder);
                    } else if (parameter is EvdeFen.Sql.SqlValueExpression) {
                        builder.OGI(((EvdeFen.Sql.SqlValueExpression)parameter).GetParameterValueAsString());
                    }
                }
            }
        }
        
        private string FormatFormula(EvdeFen.Sql.SqlFormulaColumn formula) {
            return FormatFormulaInto(new SqlStringBuilder(), formula);
        }
        
        /// <summary>
        /// Writes name(args) using the OData name from MapFunctionName. For 'expr' no name is
        /// written, which leaves only the parenthesised arithmetic. More arguments than
        /// GetArgumentTypes lists throws a 'SQL Exception' error, except COUNT with one argument,
        /// which becomes 'count()'. LEN(Name) gives 'length(Name)'.
        /// </summary>
        private string FormatFormulaInto(SqlStringBuilder builder, EvdeFen.Sql.SqlFormulaColumn formula) {
            string name = MapFunctionName(formula.GetColumnName());
            string[] argumentTypes = GetArgumentTypes(name);
            if (formula.GetParameters().Size() > argumentTypes.Length) {
                if (StringUtil.TL(name, "count") && formula.GetParameters().Size() == 1) {
                    builder.OGI(!name.Equals("expr") ? name : "").OGI("(");
                    builder.OGI(")");
                    return builder.ToString();
                }
                throw LocalizedMessages.CreateError("SQL Exception", "The function {0} has too many inputs. Input a maximum of {1} inputs.", new object[]{formula.GetColumnName(), argumentTypes.Length});
            }
            builder.OGI(!name.Equals("expr") ? name : "").OGI("(");
            // contains and substringof take their arguments in opposite orders. When
            // MapFunctionName has turned one into the other, the two arguments are swapped, so
            // CONTAINS(Name,'ab') under version 3 gives 'substringof(L, Name)'.
            if (formula.GetParameters().Size() == 2 && (name.Equals("contains") && StringUtil.TL("substringof", formula.GetColumnName()) || name.Equals("substringof") && StringUtil.TL("contains", formula.GetColumnName()))) {
                AppendFunctionArgument(formula.GetParameters().Get(1), argumentTypes[1], builder);
                builder.OGI(", ");
                AppendFunctionArgument(formula.GetParameters().Get(0), argumentTypes[0], builder);
            } else if (formula.GetParameters().Size() == 3 && name.Equals("expr")) {
                // expr keeps its operator in the first argument, and AppendArithmetic writes 'left
                // op right', so expr('+', Price, 2) gives '(Price add L)'.
                AppendArithmetic(builder, formula, formula.GetParameters().Get(1), formula.GetParameters().Get(0), formula.GetParameters().Get(2));
            } else {
                for (int i = 0; i < formula.GetParameters().Size(); i++) {
                    if (i > 0) {
                        builder.OGI(", ");
                    }
                    AppendFunctionArgument(formula.GetParameters().Get(i), argumentTypes[i], builder);
                }
            }
            builder.OGI(")");
            return builder.ToString();
        }
        
        /// <summary>
        /// A 'datatype' argument, the second argument of cast and isof, is mapped through
        /// EdmTypeMapper2.GetEdmTypeForName and written as is. Other values are formatted as
        /// literals of argumentType. A criteria argument is translated by BuildExpression with no
        /// rawFilter, which can also change fullyTranslated and keyFilter.
        /// </summary>
        private void AppendFunctionArgument(EvdeFen.Sql.SqlExpression expression, string argumentType, SqlStringBuilder builder) {
            if (expression is EvdeFen.Sql.SqlFormulaColumn) {
                builder.OGI(FormatFormula((EvdeFen.Sql.SqlFormulaColumn)expression));
                return;
            }
            if (expression is EvdeFen.Sql.SqlGeneralColumn) {
                builder.OGI(FormatColumnPath((EvdeFen.Sql.SqlGeneralColumn)expression, entityTable, entityPrefix));
                return;
            }
            if (expression is EvdeFen.Sql.SqlValueExpression) {
                string value = ((EvdeFen.Sql.SqlValueExpression)expression).GetParameterValueAsString();
                if (argumentType.Equals("datatype")) {
                    value = EdmTypeMapper2.GetEdmTypeForName(value);
                    builder.OGI(value);
                    return;
                }
                builder.OGI(FormatLiteral(value, argumentType, ""));
                return;
            }
            if (expression is EvdeFen.Sql.SqlCriteria) {
                this.BuildExpression(builder, null, expression, false, null);
            }
        }
        
        /// <summary>
        /// Renames SQL aggregates to their $apply names. AVG becomes average. A top-level COUNT
        /// with no argument, one column or one value becomes $count. DISTINCT under a COUNT parent,
        /// and COUNT over a DISTINCT formula, become countdistinct. Other names pass through, and
        /// the result is lower-cased, so SUM gives 'sum'.
        /// </summary>
        private static string GetAggregateName(EvdeFen.Sql.SqlFormulaColumn formula, EvdeFen.Sql.SqlFormulaColumn parent) {
            string name = formula.GetColumnName();
            if (StringUtil.TL(formula.GetColumnName(), "avg")) {
                name = "average";
            } else if (parent == null && StringUtil.TL(formula.GetColumnName(), "count") && (formula.GetParameters().Size() == 0 || (formula.GetParameters().Size() == 1 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlGeneralColumn || formula.GetParameters().Size() == 1 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlValueExpression))) {
                name = "$count";
            } else if (StringUtil.TL(formula.GetColumnName(), "distinct") && parent != null && StringUtil.TL("count", parent.GetColumnName())) {
                name = "countdistinct";
            } else if (StringUtil.TL("count", formula.GetColumnName()) && formula.GetParameters().Size() == 1 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlFormulaColumn && StringUtil.TL("distinct", ((EvdeFen.Sql.SqlFormulaColumn)formula.GetParameters().Get(0)).GetColumnName())) {
                name = "countdistinct";
            }
            return name.ToLower();
        }
        
        /// <summary>
        /// Checks the name against functionCatalog and throws for unknown names, then maps SQL
        /// spellings to OData ones: contains and substringof by version, charindex to indexof, len
        /// to length, lower to tolower and upper to toupper. LOWER under version 4 gives 'tolower'.
        /// </summary>
        private string MapFunctionName(string name) {
            name = NormalizeFunctionName(name, true);
            if (odataVersion < 4d) {
                if (name.Equals("contains")) {
                    name = "substringof";
                }
            } else if (name.Equals("substringof")) {
                name = "contains";
            }
            if (name.Equals("charindex")) {
                name = "indexof";
            } else if (name.Equals("len")) {
                name = "length";
            } else if (name.Equals("lower")) {
                name = "tolower";
            } else if (name.Equals("upper")) {
                name = "toupper";
            }
            return name;
        }
        
        /// <summary>
        /// Lower-cases the name and looks for it in functionCatalog through TL. An unknown name
        /// throws a 'SQL Exception' error when throwIfUnknown is set and returns '' otherwise.
        /// </summary>
        private static string NormalizeFunctionName(string name, bool throwIfUnknown) {
            name = name.ToLower();
            bool known = false;
            foreach (string function in functionCatalog) {
                if (StringUtil.TL(function, name)) {
                    known = true;
                    break;
                }
            }
            if (!known & throwIfUnknown) {
                throw LocalizedMessages.CreateError("SQL Exception", "The function {0} is not a recognized OData function.", new object[]{name});
            }
            if (!known) {
                return "";
            }
            return name;
        }
        
        /// <summary>
        /// Gives the expected literal type for each argument position. FormatFormulaInto uses it
        /// both to format literals and as the argument limit. now, maxdatetime, mindatetime and any
        /// unlisted name, count included, get an empty array and so accept no arguments. Date-part
        /// functions take edm.datetimeoffset at version 4 and above, and edm.datetime below.
        /// </summary>
        private string[] GetArgumentTypes(string name) {
            string[] types = new string[0];
            name = name.ToLower();
            if (!name.Equals("now") && !name.Equals("maxdatetime") && !name.Equals("mindatetime")) {
                if (name.Equals("length") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("len")) {
                    types = new string[]{"edm.string"};
                } else if (name.Equals("substringof") || name.Equals("startswith") || name.Equals("indexof") || name.Equals("endswith") || name.Equals("contains") || name.Equals("concat") || name.Equals("charindex")) {
                    types = new string[]{"edm.string", "edm.string"};
                } else if (name.Equals("replace")) {
                    types = new string[]{"edm.string", "edm.string", "edm.string"};
                } else if (name.Equals("substring")) {
                    types = new string[]{"edm.string", "edm.int", "edm.int"};
                } else if (name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("fractionalseconds") || name.Equals("totaloffsetminutes") || name.Equals("date") || name.Equals("time")) {
                    if (odataVersion >= 4d) {
                        types = new string[]{"edm.datetimeoffset"};
                    } else {
                        types = new string[]{"edm.datetime"};
                    }
                } else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
                    types = new string[]{"edm.double"};
                } else if (name.Equals("isof") || name.Equals("cast")) {
                    types = new string[]{"expression", "datatype"};
                } else if (name.Equals("totalseconds")) {
                    types = new string[]{"edm.duration"};
                } else if (name.Equals("geo.distance") || name.Equals("geo.intersects")) {
                    types = new string[]{"edm.geometrypoint", "edm.geometrypoint"};
                } else if (name.Equals("geo.length")) {
                    types = new string[]{"edm.geometrylinestring"};
                } else if (name.Equals("expr")) {
                    types = new string[]{"edm.double", "edm.string", "edm.double"};
                }
            }
            return types;
        }
        
        /// <summary>
        /// Gives a formula's result type from its raw lower-cased name; this type becomes the
        /// operand DataType used for literal formatting. Unlisted names default to edm.string.
        /// round, floor and ceiling keep an argument type of double or decimal and otherwise become
        /// edm.double, so ROUND over an Edm.Int32 column gives 'edm.double'. cast takes the type
        /// named by its second argument.
        /// </summary>
        private string GetFormulaType(EvdeFen.Sql.SqlFormulaColumn formula) {
            string name = formula.GetColumnName();
            name = name.ToLower();
            string type = "edm.string";
            if (name.Equals("substringof") || name.Equals("endswith") || name.Equals("startswith") || name.Equals("isof") || name.Equals("contains") || name.Equals("geo.intersects")) {
                type = "edm.boolean";
            } else if (name.Equals("length") || name.Equals("indexof") || name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("totaloffsetminutes") || name.Equals("charindex") || name.Equals("len")) {
                type = "edm.int";
            } else if (name.Equals("replace") || name.Equals("substring") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("concat")) {
                type = "edm.string";
            } else if (name.Equals("totalseconds") || name.Equals("fractionalseconds")) {
                type = "edm.decimal";
            } else if (name.Equals("geo.distance") || name.Equals("geo.length")) {
                type = "edm.double";
            } else if (name.Equals("date")) {
                type = "edm.date";
            } else if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime")) {
                type = "edm.datetimeoffset";
            } else if (name.Equals("time")) {
                type = "edm.timeofday";
            } else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
                if (formula.GetParameters().Size() > 0 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlGeneralColumn) {
                    type = GetColumnDataType(((EvdeFen.Sql.SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName());
                } else if (formula.GetParameters().Size() > 0 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlFormulaColumn) {
                    type = GetFormulaType((EvdeFen.Sql.SqlFormulaColumn)formula.GetParameters().Get(0));
                }
                type = type.ToLower();
                if (!type.Equals("edm.double") && !type.Equals("edm.decimal")) {
                    type = "edm.double";
                }
            } else if (name.Equals("expr")) {
                type = GetExpressionType(formula);
            } else if (name.Equals("avg") || name.Equals("min") || name.Equals("max") || name.Equals("sum") || name.Equals("count")) {
                type = GetAggregateType(formula);
            } else if (name.Equals("cast") && formula.GetParameters().Size() == 2 && formula.GetParameters().Get(1) is EvdeFen.Sql.SqlValueExpression) {
                type = EdmTypeMapper2.GetEdmTypeForName(((EvdeFen.Sql.SqlValueExpression)formula.GetParameters().Get(1)).GetParameterValueAsString());
                type = type.ToLower();
            }
            return type;
        }
        
        /// <summary>
        /// COUNT is edm.int. MIN, MAX, SUM and AVG start from their first argument's type. SUM of
        /// anything other than double or decimal becomes edm.int64, so SUM(Quantity) over an
        /// Edm.Int32 column is edm.int64. AVG of such a type becomes edm.double.
        /// </summary>
        private string GetAggregateType(EvdeFen.Sql.SqlFormulaColumn formula) {
            string type = "edm.int";
            if (!StringUtil.TL(formula.GetColumnName(), "count")) {
                if (StringUtil.TL("min", formula.GetColumnName()) || StringUtil.TL("max", formula.GetColumnName()) || StringUtil.TL("sum", formula.GetColumnName()) || StringUtil.TL("avg", formula.GetColumnName())) {
                    if (formula.GetParameters().Size() > 0) {
                        EvdeFen.Sql.SqlExpression parameter = formula.GetParameters().Get(0);
                        if (parameter is EvdeFen.Sql.SqlFormulaColumn) {
                            type = GetFormulaType((EvdeFen.Sql.SqlFormulaColumn)parameter);
                        } else if (parameter is EvdeFen.Sql.SqlGeneralColumn) {
                            type = GetColumnDataType(((EvdeFen.Sql.SqlGeneralColumn)parameter).GetColumnName());
                        } else if (parameter is EvdeFen.Sql.SqlValueExpression) {
                            type = EdmTypeMapper2.GetEdmTypeName(((EvdeFen.Sql.SqlValueExpression)parameter).GetParameterDataType());
                        }
                    }
                    if (StringUtil.TL("sum", formula.GetColumnName())) {
                        if (!StringUtil.TL(type, "edm.double") && !StringUtil.TL(type, "edm.decimal")) {
                            type = "edm.int64";
                        }
                    } else if (StringUtil.TL("avg", formula.GetColumnName()) && !StringUtil.TL(type, "edm.double") && !StringUtil.TL(type, "edm.decimal")) {
                        type = "edm.double";
                    }
                }
            }
            return type;
        }
        
        /// <summary>
        /// Formats a value without column metadata.
        /// </summary>
        protected internal virtual string FormatLiteral(string value, string dataType, string enumType) {
            return FormatValue(value, dataType, enumType, "");
        }
        
        /// <summary>
        /// enumType applies only to HL.String operands, so a numeric literal compared with an enum
        /// column is formatted with no enum type.
        /// </summary>
        protected internal virtual string FormatOperand(ComparisonOperand operand, string dataType, string enumType, string columnName) {
            enumType = operand.iss == HashUtil.HL.String ? enumType : "";
            return FormatValue(operand.J, dataType, enumType, columnName);
        }
        
        /// <summary>
        /// With a column name, the value first goes through GetColumnMetadata, which reformats
        /// Edm.Date values of 'UpdateDateTime' columns. The enum type then goes through
        /// StripNavigationPrefix, and ODataFormatter.FormatLiteralCore formats the value with the
        /// builder's version, timezone flag, formats and useLowercaseNames.
        /// </summary>
        protected internal virtual string FormatValue(string value, string dataType, string enumType, string columnName) {
            value = !StringUtil.Nm(columnName) ? this.GetColumnMetadata(value, dataType, columnName) : value;
            enumType = StripNavigationPrefix(enumType);
            return ODataFormatter.FormatLiteralCore(dataType, value, odataVersion, enumType, ignoreTimezone, dateFormat, dateTimeFormat, timeFormat, dateTimeStyle, timeOfDayFormat, false, useLowercaseNames);
        }
        
        protected internal virtual string GetColumnMetadata(string value, string dataType, string columnName) {
            EvdeFen.Sql.ColumnInfo column = !StringUtil.Nm(columnName) ? entityTable.u(columnName) : null;
            return ApplyDateUpdateFormat(value, dataType, column);
        }
        
        /// <summary>
        /// Only Edm.Date values of columns whose 'UpdateDateTime' info is true are changed: the
        /// value goes through DateTimeParts.d and then A with the static dateFormat. Both
        /// ColumnMetadata and ColumnInfo carry that flag, so the column parameter is taken as
        /// object.
        /// </summary>
        protected internal static string ApplyDateUpdateFormat(string value, string dataType, object column) {
            dataType = ODataFormatter.NormalizeEdmTypeName(dataType);
            if (dataType.Equals("edm.date") && column != null) {
                bool updateDateTime = false;
                if (column is ColumnMetadata) {
                    updateDateTime = StringUtil.Tx(((ColumnMetadata)column).ExtraInfo.N("UpdateDateTime"), false);
                } else if (column is EvdeFen.Sql.ColumnInfo) {
                    updateDateTime = StringUtil.Tx(((EvdeFen.Sql.ColumnInfo)column).GetExtraInfo("UpdateDateTime"), false);
                }
                if (updateDateTime) {
                    value = DateTimeParts.d(value, false).A(dateFormat, false);
                }
            }
            return value;
        }
        
        /// <summary>
        /// When stripTypeNamespace is set, the version is 4 or above and the name contains '.', the
        /// name goes through StringUtil2.d from the index just after its last '.'.
        /// </summary>
        public virtual string StripNavigationPrefix(string name) {
            if (stripTypeNamespace && odataVersion >= 4d && name.LastIndexOf(".") != -1) {
                return StringUtil2.d(name, name.LastIndexOf(".") + 1);
            }
            return name;
        }
        
        /// <summary>
        /// Reads the 'IsPseudoColumn' info and returns false for columns not in entityTable.
        /// </summary>
        private bool IsPseudoColumn(string name) {
            bool result = false;
            if (entityTable.y(name)) {
                result = StringUtil.Tx(entityTable.u(name).GetExtraInfo("IsPseudoColumn"), result);
            }
            return result;
        }
        
        /// <summary>
        /// A column is hidden when its resolved property name starts with 'EvdeFen.' or its
        /// 'ispseudocolumn' info is true. Hidden columns never enter remaining and are never
        /// selected.
        /// </summary>
        protected internal virtual bool IsHiddenColumn(string name) {
            bool hidden = false;
            if (ResolveColumnName(name, entityTable).StartsWith("EvdeFen.")) {
                hidden = true;
            } else if (entityTable.y(name) && StringUtil.Tx(entityTable.u(name).GetExtraInfo("ispseudocolumn"), false)) {
                hidden = true;
            }
            return hidden;
        }
        
        public bool HasEntityKey() {
            return !StringUtil.Nm(entityKeyName);
        }
        
        private string GetColumnDataType(string name) {
            string type = "";
            EvdeFen.Sql.ColumnInfo column = HashUtil.H(name, entityTable);
            if (column != null) {
                type = GetInternalDataType(column);
            }
            return type;
        }
        
        private string GetInternalDataType(EvdeFen.Sql.ColumnInfo column) {
            string type = "";
            if (column != null) {
                type = column.GetExtraInfo("other:internaldatatype");
            }
            return type;
        }
        
        /// <summary>
        /// A known column is named by ODataRequestBuilder.GetPropertyName. An unknown name comes
        /// back unchanged, so it still reaches the query text.
        /// </summary>
        protected internal static string ResolveColumnName(string name, ColumnSet table) {
            string resolved = name;
            EvdeFen.Sql.ColumnInfo column = HashUtil.H(name, table);
            if (column != null) {
                resolved = ODataRequestBuilder.GetPropertyName(column);
            }
            return resolved;
        }
        
        /// <summary>
        /// Builds the path used in group by, order by and formula arguments. With a prefix,
        /// non-navigation columns become 'prefix/name', so Orders and Amount give 'Orders/Amount'.
        /// A '|' in the internal data type turns dots into slashes, so Address.City gives
        /// 'Address/City'.
        /// </summary>
        private static string FormatColumnPath(EvdeFen.Sql.SqlGeneralColumn column, ColumnSet table, string prefix) {
            string path = null;
            EvdeFen.Sql.ColumnInfo info = HashUtil.H(column.GetColumnName(), table);
            if (StringUtil.Nm(prefix)) {
                path = ResolveColumnName(column.GetColumnName(), table);
            } else if (ODataRequestBuilder.IsNavigationColumn(info)) {
                path = ResolveColumnName(column.GetColumnName(), table);
            } else {
                path = prefix + "/" + ResolveColumnName(column.GetColumnName(), table);
            }
            if (info != null && !StringUtil.Nm(info.GetExtraInfo("other:internaldatatype")) && info.GetExtraInfo("other:internaldatatype").Contains("|")) {
                return path.Replace('.', '/');
            }
            return path;
        }
        
        /// <summary>
        /// Skips an argument that fails Nm. Otherwise it writes name(argument), preceded by '/'
        /// when builder.W() is above 0.
        /// </summary>
        private static void AppendTransformation(SqlStringBuilder builder, string name, string argument) {
            if (!StringUtil.Nm(argument)) {
                builder.OGI(builder.W() > 0 ? "/" : "").OGI(name).OGI("(").OGI(argument).OGI(")");
            }
        }
        
        /// <summary>
        /// Both operands start from an edm.double default. AlignOperandTypes then gives the
        /// non-column side the type that GetWidestType returns for both sides, so a literal next to
        /// a decimal column is formatted with that type rather than its own.
        /// </summary>
        private void AppendArithmetic(SqlStringBuilder builder, EvdeFen.Sql.SqlFormulaColumn formula, EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression op, EvdeFen.Sql.SqlExpression right) {
            string operatorName = GetArithmeticOperator(op);
            ArithmeticOperand leftOperand = CreateArithmeticOperand(left, "edm.double");
            ArithmeticOperand rightOperand = CreateArithmeticOperand(right, "edm.double");
            AlignOperandTypes(leftOperand, rightOperand);
            AppendFunctionArgument(left, leftOperand.TypeName, builder);
            builder.OGI(" ").OGI(operatorName).OGI(" ");
            AppendFunctionArgument(right, rightOperand.TypeName, builder);
        }
        
        /// <summary>
        /// Only the non-column side changes, and only when exactly one side is a column operand.
        /// Two columns, or two non-columns, keep their own types.
        /// </summary>
        private void AlignOperandTypes(ArithmeticOperand left, ArithmeticOperand right) {
            if (!left.IsColumnOperand && right.IsColumnOperand) {
                left.TypeName = EdmTypeMapper2.GetWidestType(left.TypeName, right.TypeName);
                return;
            }
            if (left.IsColumnOperand && !right.IsColumnOperand) {
                right.TypeName = EdmTypeMapper2.GetWidestType(left.TypeName, right.TypeName);
            }
        }
        
        /// <summary>
        /// round, floor, ceiling and expr count as non-column formulas, so the other side decides
        /// the type. Every other formula counts as a column.
        /// </summary>
        private static bool IsColumnFormula(EvdeFen.Sql.SqlFormulaColumn formula) {
            bool result = true;
            if (StringUtil.TL(formula.GetColumnName(), "round") || StringUtil.TL(formula.GetColumnName(), "floor") || StringUtil.TL(formula.GetColumnName(), "ceiling") || StringUtil.TL(formula.GetColumnName(), "expr")) {
                result = false;
            }
            return result;
        }
        
        /// <summary>
        /// Reads expr's arguments as operator, left and right. Any that are missing stay null, and
        /// GetArithmeticType then returns its Edm.Double default.
        /// </summary>
        private string GetExpressionType(EvdeFen.Sql.SqlFormulaColumn formula) {
            ArithmeticOperand left = null;
            string op = null;
            ArithmeticOperand right = null;
            if (formula.GetParameters().Size() >= 1) {
                op = GetArithmeticOperator(formula.GetParameters().Get(0));
            }
            if (formula.GetParameters().Size() >= 2) {
                left = CreateArithmeticOperand(formula.GetParameters().Get(1), "edm.double");
            }
            if (formula.GetParameters().Size() >= 3) {
                right = CreateArithmeticOperand(formula.GetParameters().Get(2), "edm.double");
            }
            return GetArithmeticType(left, op, right);
        }
        
        /// <summary>
        /// For add and sub, equal types are kept; otherwise the column side's type wins, with the
        /// left side preferred. For mul, a Decimal column times an Int32 literal matches no
        /// assignment and stays Edm.Double. For div, two Int32 sides give Edm.Double. For mod, a
        /// double or decimal left side gives Edm.Int32, and any other left type is kept.
        /// </summary>
        private string GetArithmeticType(ArithmeticOperand left, string op, ArithmeticOperand right) {
            string type = "Edm.Double";
            if (left != null && right != null && op != null) {
                if (op.Equals("add") || op.Equals("sub")) {
                    if (StringUtil.TL(left.TypeName, right.TypeName)) {
                        type = left.TypeName;
                    } else if (left.IsColumnOperand) {
                        type = left.TypeName;
                    } else {
                        type = right.TypeName;
                    }
                } else if (op.Equals("mul")) {
                    if (StringUtil.TL(left.TypeName, "Edm.Double") || StringUtil.TL(left.TypeName, "Edm.Decimal")) {
                        if (StringUtil.TL(left.TypeName, right.TypeName)) {
                            type = left.TypeName;
                        } else if (StringUtil.TL(right.TypeName, "Edm.Double") || StringUtil.TL(right.TypeName, "Edm.Decimal")) {
                            if (left.IsColumnOperand) {
                                type = left.TypeName;
                            } else if (right.IsColumnOperand) {
                                type = right.TypeName;
                            } else {
                                type = "Edm.Double";
                            }
                        }
                    } else if (StringUtil.TL(right.TypeName, "Edm.Double") || StringUtil.TL(right.TypeName, "Edm.Decimal")) {
                        type = right.TypeName;
                    } else {
                        type = EdmTypeMapper2.GetWidestType(left.TypeName, right.TypeName);
                    }
                } else if (op.Equals("div")) {
                    if (StringUtil.TL(left.TypeName, "Edm.Double") || StringUtil.TL(left.TypeName, "Edm.Decimal")) {
                        if (StringUtil.TL(left.TypeName, right.TypeName)) {
                            type = left.TypeName;
                        } else if (StringUtil.TL(right.TypeName, "Edm.Double") || StringUtil.TL(right.TypeName, "Edm.Decimal")) {
                            if (left.IsColumnOperand) {
                                type = left.TypeName;
                            } else if (right.IsColumnOperand) {
                                type = right.TypeName;
                            } else {
                                type = "Edm.Double";
                            }
                        }
                    } else if (StringUtil.TL(right.TypeName, "Edm.Double") || StringUtil.TL(right.TypeName, "Edm.Decimal")) {
                        type = right.TypeName;
                    } else {
                        type = "Edm.Double";
                    }
                } else if (op.Equals("mod")) {
                    if (StringUtil.TL(left.TypeName, "Edm.Double") || StringUtil.TL(left.TypeName, "Edm.Decimal")) {
                        type = "Edm.Int32";
                    } else {
                        type = left.TypeName;
                    }
                }
            }
            return type;
        }
        
        /// <summary>
        /// Maps '*', '/', '%', '+' and '-' to mul, div, mod, add and sub. Any other symbol, or an
        /// expression that is not a value, gives null.
        /// </summary>
        private string GetArithmeticOperator(EvdeFen.Sql.SqlExpression expression) {
            string op = null;
            if (expression is EvdeFen.Sql.SqlValueExpression) {
                string symbol = ((EvdeFen.Sql.SqlValueExpression)expression).GetParameterValueAsString();
                if (symbol.Equals("*")) {
                    op = "mul";
                } else if (symbol.Equals("/")) {
                    op = "div";
                } else if (symbol.Equals("%")) {
                    op = "mod";
                } else if (symbol.Equals("+")) {
                    op = "add";
                } else if (symbol.Equals("-")) {
                    op = "sub";
                }
            }
            return op;
        }
        
        /// <summary>
        /// A formula takes its type from GetFormulaType and its column flag from IsColumnFormula. A
        /// plain column takes its internal data type and counts as a column. A value takes the Edm
        /// type of its parameter data type. Other expressions, a wildcard among them, give null.
        /// </summary>
        private ArithmeticOperand CreateArithmeticOperand(EvdeFen.Sql.SqlExpression expression, string defaultType) {
            ArithmeticOperand operand = null;
            if (expression is EvdeFen.Sql.SqlFormulaColumn) {
                operand = new ArithmeticOperand();
                operand.TypeName = GetFormulaType((EvdeFen.Sql.SqlFormulaColumn)expression);
                operand.IsColumnOperand = IsColumnFormula((EvdeFen.Sql.SqlFormulaColumn)expression);
            } else if (expression is EvdeFen.Sql.SqlGeneralColumn && !(expression is EvdeFen.Sql.SqlWildcardColumn)) {
                operand = new ArithmeticOperand();
                operand.TypeName = GetColumnDataType(((EvdeFen.Sql.SqlGeneralColumn)expression).GetColumnName());
                operand.IsColumnOperand = true;
            } else if (expression is EvdeFen.Sql.SqlValueExpression) {
                operand = new ArithmeticOperand();
                operand.TypeName = EdmTypeMapper2.GetEdmTypeName(((EvdeFen.Sql.SqlValueExpression)expression).GetParameterDataType());
                operand.IsColumnOperand = false;
            }
            return operand;
        }
    }
}
