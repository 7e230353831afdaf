/*
 * Shared base for the metadata tables: it holds the column layout, builds column descriptors, and
 * pulls filter values out of a SELECT's WHERE tree for the subclasses' QueryRows. A subclass's
 * Initialize sets ColumnOffset to its number of basic columns, loads customized definitions with
 * LoadCustomColumns, sizes Columns to fit both, and fills the basic slots. It then calls base
 * Initialize, which fills the custom slots and builds ColumnIndex. SetOptions must come before
 * Initialize, because column creation and custom definitions read Options. At query time rows are
 * filled by index, and ApplyExtraInfo writes the custom values after the basic ones.
 */
namespace ODataProvider
{
    using System;

    using EvdeFen.Sql;

    /// <summary>
    /// Base class with common features for all supported metadata tables.
    /// </summary>
    ///
    internal abstract class SystemTable
    {
        ///<summary>
        ///Name of the metadata table.
        ///</summary>
        ///
        public readonly string TableName;
        /// <summary>Columns information</summary>
        ///
        protected internal ColumnInfo[] Columns;
        /// <summary>Number of basic columns</summary>
        ///
        protected internal int ColumnOffset;
        /// <summary>Customized columns</summary>
        ///
        protected internal ColumnDefinition[] ColumnDefinitions;
        /// <summary>Column names map</summary>
        ///
        protected internal ArgumentList ColumnIndex;
        /// <summary>Configuration</summary>
        ///
        protected internal MetadataOptions Options;

        /// <summary>
        /// Creates an instance representing a specified metadata table.
        /// </summary>
        /// <param name="name">the name of the metadata table</param>
        ///
        protected internal SystemTable(string name)
        {
            // Options starts as a fresh instance with both switches false, so the Create*Column
            // methods work even if SetOptions is never called.
            TableName = name;
            Options = new MetadataOptions();
        }

        /// <summary>
        /// Fetches the rows of the metadata table that satisfy the criteria of the query.
        /// </summary>
        /// <param name="dataAccess">data access who can provide context</param>
        /// <param name="query">the query holding the criteria</param>
        /// <param name="parameters">query parameters</param>
        ///
        public abstract ItemList2<DataRow2> QueryRows(IDataAccess dataAccess, SqlQueryStatement query, QueryParameterCollection parameters);

        /// <summary>
        /// Returns the columns for the metadata table.
        /// </summary>
        ///
        public virtual ColumnInfo[] ResolveColumns(IDataAccess dataAccess)
        {
            // Returns the Columns array itself, so it holds what Initialize built and is null if
            // Initialize has not run.
            return Columns;
        }

        public void SetOptions(MetadataOptions config)
        {
            // Stores the reference; the factory calls this before Initialize so upper-casing and
            // custom definitions see the connection's options.
            Options = config;
        }

        /// <summary>
        /// Subclasses must size Columns to ColumnOffset plus ColumnDefinitions.Length before
        /// calling this; for example sys_schemas with three custom definitions gets a five-slot
        /// array, and this loop fills slots 2, 3 and 4.
        /// </summary>
        public virtual void Initialize()
        {
            int defBasicColNum = ColumnOffset;
            for (int advIndex = 0; advIndex < ColumnDefinitions.Length; advIndex++)
            {
                Columns[defBasicColNum + advIndex] = ColumnDefinitions[advIndex].A(defBasicColNum + advIndex, TableName);
            }
            // Built last because every slot, basic and custom, must already be filled; a null slot
            // would fail at GetColumnName.
            ColumnIndex = BuildNameIndex(Columns);
        }

        /// <summary>
        /// Load user defined columns from system configuration.
        /// </summary>
        /// <returns>user defined columns or an empty array if no customized
        /// columns defined</returns>
        ///
        protected internal ColumnDefinition[] LoadCustomColumns(DbOptions properties)
        {
            // The configured value for the given option is read once, and its runtime type selects
            // one of the three branches below.
            object customizedSysCols = AppConfig.i.GetConfigAsObject(properties);
            if (customizedSysCols is ColumnDefinition[])
            {
                // Definitions already in object form are returned after K is called on each with
                // the current Options.
                ColumnDefinition[] colInfo = (ColumnDefinition[])customizedSysCols;
                for (int idx = 0; idx < colInfo.Length; idx++)
                {
                    colInfo[idx].K(Options);
                }
                return colInfo;
            }
            else if (customizedSysCols is string[])
            {
                // Each string is a name=type spec split at its first '=', with both halves
                // trimmed: " Owner = varchar " gives name "Owner" and type "varchar", and "a=b=c"
                // gives name "a" and type "b=c".
                String[] columnSpecs = (String[])customizedSysCols;

                ColumnDefinition[] columns = new ColumnDefinition[columnSpecs.Length];
                for (int idx = 0; idx < columnSpecs.Length; idx++)
                {
                    string str = columnSpecs[idx];
                    // Name and type should be separated by "="
                    int spIndex = str.IndexOf('=');
                    if (spIndex > -1)
                    {
                        string name = str.Substring(0, spIndex).Trim();
                        string type = str.Substring(spIndex + 1).Trim();
                        columns[idx] = new ColumnDefinition(name, type);
                        columns[idx].K(Options);
                    }
                    else
                    {
                        // One spec without '=' rejects the whole list, even if the others are
                        // valid.
                        throw new ConnectorException("ParseReference", ErrorFactory.m("CustomizedSysTableOrViewColumns value is invalid."));
                    }
                }
                return columns;
            }
            else
            {
                // Any other value, null included, means no customized columns, so the table has
                // only its basic columns.
                return new ColumnDefinition[0];
            }
        }

        /// <summary>
        /// Writes custom column values starting at ColumnOffset in the order of ColumnDefinitions,
        /// so slot ColumnOffset + i matches definition i; with null ColumnDefinitions nothing is
        /// written.
        /// </summary>
        protected internal void ApplyExtraInfo(ObjectList row, IExtraInfo extraInfo)
        {
            if (ColumnDefinitions != null)
            {
                int offset = ColumnOffset;
                for (int advIndex = 0; advIndex < ColumnDefinitions.Length; advIndex++)
                {
                    ColumnDefinition column = ColumnDefinitions[advIndex];
                    // When extraInfo is null the slot receives the definition's own t() value
                    // instead of a looked-up one.
                    if (extraInfo != null)
                        row.K(offset + advIndex, extraInfo.GetExtraInfo(column.t()));
                    else
                        row.K(offset + advIndex, column.t());
                }
            }
        }

        /// <summary>
        /// Same descriptor as CreateStringColumn, plus an extra-info list marking the column with
        /// IsPseudoColumn = true.
        /// </summary>
        protected internal ColumnInfo CreatePseudoColumn(int ordinal, string cName, int displaySize)
        {
            ItemList2<string> colExtraInfo = new ItemList2<string>(2);
            colExtraInfo.Add("IsPseudoColumn");
            colExtraInfo.Add("true");
            // Every MetaInfo built in this class passes the two fixed names, the table name and
            // the column name, the last two twice each, through StringUtil.Nx when
            // UpperCaseIdentifiers is set. The Create*Column methods differ only in their numeric
            // arguments and the extra-info list.
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 16, 0, displaySize, displaySize, 0, false, false, false, true, true, false, false, null, null, colExtraInfo);
        }

        protected internal ColumnInfo CreateStringColumn(int ordinal, string cName, int displaySize)
        {
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 16, 0, displaySize, displaySize, 0, false, false, false, true, true, false, false, null, null, null);
        }

        protected internal ColumnInfo CreateIntColumn(int ordinal, string cName)
        {
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
        }

        protected internal ColumnInfo CreateSmallIntColumn(int ordinal, string cName)
        {
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
        }

        protected internal ColumnInfo CreateDoubleColumn(int ordinal, string cName)
        {
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
        }

        protected internal ColumnInfo CreateBitColumn(int ordinal, string cName)
        {
            // A bit column is CreateColumn without the pseudo-column marker, so its extra info is
            // null.
            return CreateColumn(ordinal, cName, false);
        }

        protected internal ColumnInfo CreateColumn(int ordinal, string cName, bool pseudoColumn)
        {
            ItemList2<string> colExtraInfo = null;
            // Only pseudo columns carry the IsPseudoColumn/true pair; otherwise extra info is
            // null.
            if (pseudoColumn)
            {
                colExtraInfo = new ItemList2<string>();
                colExtraInfo.Add("IsPseudoColumn");
                colExtraInfo.Add("true");
            }
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, colExtraInfo);
        }

        protected internal ColumnInfo CreateFloatColumn(int ordinal, string cName)
        {
            return new MetaInfo(ordinal, Options.UpperCaseIdentifiers ? StringUtil.Nx("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.Nx("OData") : "OData", Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, Options.UpperCaseIdentifiers ? StringUtil.Nx(cName) : cName, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
        }

        /// <summary>
        /// Builds the map from lower-case column names to their indexes.
        /// </summary>
        ///
        protected internal ArgumentList BuildNameIndex(ColumnInfo[] info)
        {
            // Keys are lower-cased column names mapped to ordinals, e.g. "CatalogName" at slot 0
            // becomes "catalogname" -> 0, so lookups must use lower case.
            ArgumentList map = new ArgumentList();
            for (int i = 0; i < info.Length; i++)
            {
                map.S(info[i].GetColumnName().ToLower(), i);
            }
            return map;
        }

        protected internal FilterValues GetFilterValues(SqlQueryStatement query, string columnName, QueryParameterCollection parameters)
        {
            FilterValues values = new FilterValues();
            // Pattern comes only from a LIKE predicate; when it is present, Value is derived from
            // it.
            values.Pattern = GetFilterValueText(query, columnName, parameters, true);

            SqlStringBuilder builder = new SqlStringBuilder();
            if (values.Pattern == null)
            {
                // With no LIKE pattern, Value is taken from an = or LIKE predicate and Pattern
                // stays null.
                values.Value = GetFilterValue(query, columnName, parameters);
            }
            else
            {
                // With a pattern, Value is the pattern passed through StringUtil.Ts with
                // LikeEscapeChars and '\\', then StringUtil.IG into builder; when IG returns true
                // Value is null, otherwise it is the builder's text.
                values.Value = StringUtil.IG(StringUtil.Ts(values.Pattern, LikeEscapeChars, '\\'), builder) ? null : builder.ToString();
            }

            return values;
        }

        protected internal string GetFilterValue(SqlQueryStatement query, string columnName, QueryParameterCollection parameters)
        {
            // Accepts both = and LIKE predicates, because masks is false.
            return GetFilterValueText(query, columnName, parameters, false);
        }

        protected internal string GetFilterValueText(SqlQueryStatement query, string columnName, QueryParameterCollection parameters, bool masks)
        {
            // Any OR anywhere in the WHERE tree disables single-value filtering and the method
            // returns null, e.g. for WHERE A = 1 OR CatalogName = 'c'.
            if (!UsesOnlyOperator(query.GetCriteria(), SqlLogicalOperator.And))
            {
                return null;
            }
            var name = columnName;
            var alias = columnName;
            // If a select-list item matches columnName by alias or by name, the search uses that
            // item's real column name and alias instead.
            foreach (var i in query.GetColumns())
            {
                if (StringUtil2.f(columnName, i.GetAlias()) || StringUtil2.f(columnName, i.GetColumnName()))
                {
                    name = i.GetColumnName();
                    alias = i.GetAlias();
                    break;
                }
            }
            // The real name is tried first, and the alias only if that finds nothing and differs;
            // for SELECT SchemaName AS s, a miss on SchemaName leads to a search on s.
            var uri = FindFilterValue(query, name, parameters, masks);
            if (uri == null && !StringUtil2.f(name, alias))
                return FindFilterValue(query, alias, parameters, masks);
            return uri;
        }

        protected internal string[] GetParameterValues(SqlQueryStatement query, string columnName, QueryParameterCollection parameters)
        {
            // Unlike GetCriteriaValues, no AND/OR check is made; the values come from HashUtil.f,
            // and a null or empty result gives null.
            SqlExpression[] values = HashUtil.f(query.GetCriteria(), columnName);
            if (values == null || values.Length == 0)
            {
                return null;
            }
            string[] result = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Values for which ExpressionChecker.C holds are resolved by parameter name; a
                // name absent from parameters raises a 400 error naming it.
                if (ExpressionChecker.C(values[i]))
                {
                    QueryParameter param = HashUtil.N(parameters, ((SqlValueExpression)values[i]).GetParameterName());
                    if (param == null)
                    {
                        throw ErrorCodes.j(400, ErrorFactory.m("Parameter {0} was not found in the parameter collection.", ((SqlValueExpression)values[i]).GetParameterName()));
                    }
                    result[i] = param.GetValueAsString();
                }
                else
                {
                    SqlValue value = values[i].Evaluate();
                    if (value.GetValueType() == SqlValueType.NULL)
                    {
                        result[i] = null;
                    }
                    result[i] = value.GetValueAsString(null);
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses how to read several values for columnName. If the column appears in a predicate
        /// reachable through AND nodes only, the values come from the first such predicate.
        /// Otherwise, if the tree uses only OR, every predicate must be on the column and all their
        /// values are collected. For WHERE TableName = 'A' OR TableName = 'B' the result holds A
        /// and B, while adding OR SchemaName = 's' makes it null.
        /// </summary>
        protected internal string[] GetCriteriaValues(SqlQueryStatement query, string columnName, QueryParameterCollection parameters)
        {
            ItemList2<SqlExpression> values = null;
            if (ContainsColumnInAnd(query.GetCriteria(), columnName))
            {
                values = FindFirstValues(query.GetCriteria(), columnName);
            }
            else if (UsesOnlyOperator(query.GetCriteria(), SqlLogicalOperator.Or))
            {
                values = CollectOrValues(query.GetCriteria(), columnName);
            }
            // No matching predicate, or an empty collection, gives null, which CombineValues turns
            // into a single null entry.
            if (values == null || values.Ux() == 0)
            {
                return null;
            }
            string[] result = new string[values.Ux()];
            for (int i = 0; i < values.Ux(); i++)
            {
                // Resolution matches GetParameterValues: parameters are looked up by name with a
                // 400 error if missing, and other expressions are evaluated.
                if (ExpressionChecker.C(values.VI(i)))
                {
                    QueryParameter param = HashUtil.N(parameters, ((SqlValueExpression)values.VI(i)).GetParameterName());
                    if (param == null)
                    {
                        throw ErrorCodes.j(400, ErrorFactory.m("Parameter {0} was not found in the parameter collection.", ((SqlValueExpression)values.VI(i)).GetParameterName()));
                    }
                    result[i] = param.GetValueAsString();
                }
                else
                {
                    SqlValue value = values.VI(i).Evaluate();
                    if (value.GetValueType() == SqlValueType.NULL)
                    {
                        result[i] = null;
                    }
                    result[i] = value.GetValueAsString(null);
                }
            }
            return result;
        }

        /// <summary>
        /// Null or empty inputs become a one-element array holding null, so the result always has
        /// at least one triple and its size is the product of the three lengths. For example,
        /// catalogs null, schemas [s1, s2] and tables [t] give [null, s1, t] and [null, s2, t].
        /// </summary>
        protected internal ItemList2<string[]> CombineValues(string[] catalogs, string[] schemas, string[] tables)
        {
            if ((catalogs == null) || (catalogs.Length == 0))
            {
                catalogs = new string[1];
            }
            if ((schemas == null) || (schemas.Length == 0))
            {
                schemas = new string[1];
            }
            if ((tables == null) || (tables.Length == 0))
            {
                tables = new string[1];
            }
            ItemList2<string[]> ret = new ItemList2<string[]>();
            for (int i = 0; i < catalogs.Length; i++)
            {
                for (int j = 0; j < schemas.Length; j++)
                {
                    for (int k = 0; k < tables.Length; k++)
                    {
                        ret.Add(new string[] { catalogs[i], schemas[j], tables[k] });
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// A true result tells callers to rethrow: always for a ProviderException, and for anything
        /// else when the connection's ReportMetadataExceptions property is on. Otherwise the
        /// exception goes through ExceptionFormatter.N to ExecuteWithArgs with LogModules.vA, and
        /// false lets the caller carry on.
        /// </summary>
        protected internal bool ShouldSuppressError(IDataAccess metadataIDA, Exception ex)
        {
            if (ex is ProviderException)
            {
                return true;
            }
            // Requires metadataIDA to be a MetadataConnection holding an ODataConnection2; for
            // other types the casts throw InvalidCastException.
            ODataConnection2 pse = (ODataConnection2)((MetadataConnection)metadataIDA).GetConnection();
            if (pse.GetBoolProperty("ReportMetadataExceptions", false))
            {
                return true;
            }
            pse.ExecuteWithArgs(1, LogModules.vA, ExceptionFormatter.N(ex));
            return false;
        }

        protected internal int MapToJdbcType(int dataType)
        {
            // Listed codes map one-to-one, except that -99, 13 and 16 share 12 with the default;
            // e.g. 11 gives 4 and an unlisted 99 gives 12.
            switch (dataType)
            {
                case -99:
                    return 12;
                case 3:
                    return -7;
                case 2:
                    return -6;
                case 10:
                    return 5;
                case 11:
                    return 4;
                case 12:
                    return -5;
                case 15:
                    return 7;
                case 8:
                    return 8;
                case 21:
                    return 2;
                case 7:
                    return 3;
                case 1:
                    return -3;
                case 17:
                    return 92;
                case 5:
                    return 91;
                case 6:
                    return 93;
                case 9:
                    return -11;
                case 13:
                    return 12;
                case 16:
                    return 12;
                default:
                    return 12;
            }
        }

        protected internal int MapToDisplayType(int value)
        {
            // Codes 3 and 6 both give 5, codes 4 and 5 shift down to 3 and 4, codes 0 to 2 stay
            // the same, and anything else falls back to 0.
            switch (value)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 4:
                    return 3;
                case 5:
                    return 4;
                case 3:
                case 6:
                    return 5;
                default:
                    return 0;
            }
        }

        private string FindFilterValue(SqlQueryStatement query, string columnName, QueryParameterCollection parameters, bool masks)
        {
            // masks true restricts the search to LIKE, which GetFilterValues uses to detect
            // patterns; false accepts LIKE or =.
            SqlExpression expr = HashUtil.l(query.GetCriteria(), columnName, masks ? new ComparisonType[] { ComparisonType.LIKE } : new ComparisonType[] { ComparisonType.LIKE, ComparisonType.EQUAL });
            if (expr == null)
            {
                return null;
            }
            // A parameter placeholder must exist in parameters; a literal is evaluated, and an SQL
            // NULL gives the same null as an absent predicate, so CatalogName = NULL is treated as
            // no value.
            if (ExpressionChecker.C(expr))
            {
                QueryParameter qp = HashUtil.N(parameters, ((SqlValueExpression)expr).GetParameterName());
                if (qp == null)
                {
                    throw ErrorCodes.j(400, ErrorFactory.m("Parameter {0} was not found in the parameter collection.", ((SqlValueExpression)expr).GetParameterName()));
                }
                return qp.GetValueAsString();
            }
            else
            {
                SqlValue evaluated = expr.Evaluate();
                if (evaluated.GetValueType() == SqlValueType.NULL)
                {
                    return null;
                }
                return evaluated.GetValueAsString(null);
            }
        }

        /// <summary>
        /// Walks the tree through pending, queuing both children of every SqlCondition whatever its
        /// operator. It returns as soon as it meets a predicate whose left side is the column with
        /// IN, = or LIKE; other operators on the column and predicates on other columns are passed
        /// over. For TableName and WHERE CatalogName = 'c' AND TableName IN ('a','b') it returns
        /// the two IN items.
        /// </summary>
        private ItemList2<SqlExpression> FindFirstValues(SqlConditionNode expr, string columnName)
        {
            ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
            pending.Add(expr);

            ItemList2<SqlExpression> values = new ItemList2<SqlExpression>();
            while (pending.y() > 0)
            {
                SqlExpression item = pending.H(0);
                if (item is SqlCriteria)
                {
                    SqlCriteria cri = (SqlCriteria)item;
                    // Only the left side is matched here, while ContainsColumnInAnd also accepts
                    // the column on the right.
                    if ((cri.GetLeft() is SqlGeneralColumn) && StringUtil.TL(columnName, ((SqlGeneralColumn)cri.GetLeft()).GetColumnName()))
                    {
                        if (cri.GetOperator() == ComparisonType.IN)
                        {
                            // IN expects its right side to be an SqlExpressionList and contributes
                            // every element.
                            SqlExpression[] list = ((SqlExpressionList)cri.GetRight()).GetExprList();
                            for (int w = 0; w < list.Length; w++)
                                values.Add(list[w]);
                            return values;
                        }
                        else if (cri.GetOperator() == ComparisonType.EQUAL || cri.GetOperator() == ComparisonType.LIKE)
                        {
                            values.Add(cri.GetRight());
                            return values;
                        }
                    }
                    //we don't care about the other predicates (>, <, !=, etc) for metadata lookup; however this doesn't necessary mean that
                    //we need to return null, it just means that we don't care about this particular condition. Another subsequent expression
                    //may still give us what we need.
                }
                else if (item is SqlCondition)
                {
                    SqlCondition cond = (SqlCondition)item;
                    pending.Add(cond.GetLeft());
                    pending.Add(cond.GetRight());
                }
            }
            // Reached when no usable predicate exists; the result is null, not an empty list.
            return null;
        }

        /// <summary>
        /// Every leaf must be a predicate on columnName using IN, = or LIKE; a predicate on another
        /// column, any other operator, or a node that is neither condition nor predicate ends the
        /// walk with null. Logical operators are not checked here, because GetCriteriaValues calls
        /// this only after UsesOnlyOperator confirmed OR throughout.
        /// </summary>
        private ItemList2<SqlExpression> CollectOrValues(SqlConditionNode expr, string columnName)
        {
            ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
            pending.Add(expr);

            ItemList2<SqlExpression> values = new ItemList2<SqlExpression>();
            while (pending.y() > 0)
            {
                SqlExpression item = pending.H(0);
                if (item is SqlCriteria)
                {
                    SqlCriteria cri = (SqlCriteria)item;
                    if ((cri.GetLeft() is SqlGeneralColumn) && StringUtil.TL(columnName, ((SqlGeneralColumn)cri.GetLeft()).GetColumnName()))
                    {
                        if (cri.GetOperator() == ComparisonType.IN)
                        {
                            SqlExpression[] list = ((SqlExpressionList)cri.GetRight()).GetExprList();
                            for (int w = 0; w < list.Length; w++)
                                values.Add(list[w]);
                        }
                        else if (cri.GetOperator() == ComparisonType.EQUAL || cri.GetOperator() == ComparisonType.LIKE)
                        {
                            values.Add(cri.GetRight());
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (item is SqlCondition)
                {
                    SqlCondition cond = (SqlCondition)item;
                    pending.Add(cond.GetLeft());
                    pending.Add(cond.GetRight());
                }
                else
                {
                    return null;
                }
            }

            return values;
        }

        /// <summary>
        /// Only SqlCondition nodes are examined and predicates are ignored, so a WHERE holding a
        /// single predicate with no AND/OR passes for either operator.
        /// </summary>
        private bool UsesOnlyOperator(SqlConditionNode criteria, SqlLogicalOperator op)
        {
            ItemList<SqlExpression> cons = new ItemList<SqlExpression>();
            cons.Add(criteria);

            while (cons.y() > 0)
            {
                SqlExpression item = cons.H(0);
                if (item is SqlCondition)
                {
                    SqlCondition cond = (SqlCondition)item;
                    if (cond.GetLogicOp() != op)
                        return false;
                    cons.Add(cond.GetLeft());
                    cons.Add(cond.GetRight());
                }
            }

            return true;
        }

        /// <summary>
        /// Characters handed to StringUtil.Ts in GetFilterValues, together with the backslash.
        /// </summary>
        private static char[] LikeEscapeChars = new char[] { '%', '_', '^', '[', ']', '\\' };

        /// <summary>
        /// Recurses only through AND nodes: an OR node gives false for its whole subtree, and a
        /// predicate counts when the column is on either side.
        /// </summary>
        private bool ContainsColumnInAnd(SqlExpression expr, string columnName)
        {
            bool exists = false;
            if (expr is SqlCondition)
            {
                SqlCondition cond = (SqlCondition)expr;
                if (cond.GetLogicOp() != SqlLogicalOperator.And)
                {
                    return exists;
                }
                exists = ContainsColumnInAnd(cond.GetLeft(), columnName);
                if (!exists)
                {
                    exists = ContainsColumnInAnd(cond.GetRight(), columnName);
                }
            }
            else if (expr is SqlCriteria)
            {
                SqlCriteria cri = (SqlCriteria)expr;
                if ((cri.GetLeft() is SqlGeneralColumn) && StringUtil.TL(columnName, ((SqlGeneralColumn)cri.GetLeft()).GetColumnName()))
                {
                    exists = true;
                }
                else if ((cri.GetRight() is SqlGeneralColumn) && StringUtil.TL(columnName, ((SqlGeneralColumn)cri.GetRight()).GetColumnName()))
                {
                    exists = true;
                }
                else
                {
                    exists = false;
                }
            }
            return exists;
        }

        /// <summary>
        /// Pattern holds the raw LIKE text; Value holds an exact value, or null when none could be
        /// derived.
        /// </summary>
        public sealed class FilterValues
        {
            public string Pattern;
            public string Value;
        }
    }
}
