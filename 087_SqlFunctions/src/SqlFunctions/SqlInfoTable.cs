/*
 * Serves sys_sqlinfo, a NAME/VALUE table that describes what the connection supports. LoadInfo
 * builds its rows on every fetch from connection features, options and ConnectionDefaults.
 * FetchRows then optionally narrows them with one simple condition, as sys_options does.
 * Initialize must run before FetchRows, because CreateRow sizes each row from columns.
 */
using System;

using EvdeFen.Sql; 

namespace SqlFunctions {
  //SqlInfo

  internal sealed class SqlInfoTable : MetadataTable {
    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;
    /// <summary>
    /// AggregateOptionKeys and AggregateFunctionNames are parallel arrays: LoadInfo indexes the
    /// names by the key's position. They must keep the same length and order, or a name will be
    /// paired with the wrong feature or an index will go out of range.
    /// </summary>
    public static readonly string[] AggregateOptionKeys = new string[]{"avg","count","max","min","sum","distinct","countdistinct"};
    public static readonly string[] AggregateFunctionNames = new string[]{"AVG","COUNT","MAX","MIN","SUM","DISTINCT","COUNTDISTINCT"};

    public SqlInfoTable() : base("sys_sqlinfo") {
    }

    public override void Initialize() {
      columnOffset = 2;
      this.customColumns = new ColumnDescriptor[0];
      this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
      this.columns[SqlInfoTable.NameColumn] = this.NumericColumn(SqlInfoTable.NameColumn, "NAME", 255);
      this.columns[SqlInfoTable.ValueColumn] = this.NumericColumn(SqlInfoTable.ValueColumn, "VALUE", 2000);
      base.Initialize();
    }

    /// <summary>
    /// FetchRows returns every row unless the criteria is a single SqlCriteria with a
    /// SqlGeneralColumn on the left, an operator and a right side. Errors during filtering are
    /// rethrown as ProviderException.
    /// </summary>
    public override ItemList<DataRow2> FetchRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)access).GetConnection();
      ItemList<DataRow2> rows = this.LoadInfo(connection);
      SqlConditionNode condition = statement.GetCriteria();
      if (condition is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)condition;
        if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null) {
          try {
            return SqlInfoTable.FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
          } catch (Exception ex) {
            throw new ProviderException("", ProviderException2.GetExceptionMessage(ex), ex);
          }
        }
      }
      return rows;
    }

    private ItemList<DataRow2> LoadInfo(ProviderConnection2 connection) {
      ItemList<DataRow2> rows = new ItemList<DataRow2>();
      // When "aggs" is enabled, the full fixed list is reported and the individual keys are not
      // checked.
      if (connection.IsFeatureEnabled("aggs")) {
        rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
      } else {
        // Otherwise only the names whose feature key is enabled are added, and oS(", ") is called
        // before an item only when aggregates.P() > 0.
        TextBuilder aggregates = new TextBuilder();
        for (int i = 0; i < SqlInfoTable.AggregateOptionKeys.Length; i++) {
          if (connection.IsFeatureEnabled(SqlInfoTable.AggregateOptionKeys[i])) {
            if (aggregates.P() > 0) {
              aggregates.oS(", ");
            }
            aggregates.oS(SqlInfoTable.AggregateFunctionNames[i]);
          }
        }
        rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString()));
      }
      // Most rows below are always added, so the row set is fixed except for DIALECT.
      rows.Add(this.CreateRow("COUNT", connection.IsFeatureEnabled("count") ? "YES" : "NO"));
      rows.Add(this.CreateRow("CREATE_TABLE", connection.IsFeatureEnabled("create") ? "CREATE_TABLE" : "NO"));
      rows.Add(this.CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[")));
      rows.Add(this.CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]")));
      TextBuilder operators = new TextBuilder();
      if (SqlInfoTable.GetSupportedOperators() != null) {
        foreach (string op in SqlInfoTable.GetSupportedOperators()) {
          if (operators.P() > 0) {
            operators.oS(", ");
          }
          operators.oS(op);
        }
      }
      rows.Add(this.CreateRow("SUPPORTED_OPERATORS", operators.ToString()));
      // GROUP_BY is "NO" unless "groupby" is enabled, and then "groupbycollate" is ignored. For
      // example, groupby and groupbycollate enabled without groupbynorelation give "EQUALS_SELECT,
      // SQL_GB_COLLATE".
      string groupBy = "NO";
      if (connection.IsFeatureEnabled("groupby")) {
        if (connection.IsFeatureEnabled("groupbynorelation")) {
          groupBy = "NO_RELATION";
        } else {
          groupBy = "EQUALS_SELECT";
        }
        if (connection.IsFeatureEnabled("groupbycollate")) {
          groupBy += ", SQL_GB_COLLATE";
        }
      }
      rows.Add(this.CreateRow("GROUP_BY", groupBy));
      // "joins" wins over "joinsfull" when both are enabled. With neither enabled, joins stays
      // empty and the next two rows report "NO".
      string joins = "";
      if (connection.IsFeatureEnabled("joins")) {
        joins = "LEFT, RIGHT, FULL, INNER";
      } else if (connection.IsFeatureEnabled("joinsfull")) {
        joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
      }
      rows.Add(this.CreateRow("OJ_CAPABILITIES", connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull") ? joins : "NO"));
      rows.Add(this.CreateRow("OUTER_JOINS", connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull") ? "YES" : "NO"));
      // "subqueriesfull" is checked before "subqueries", so it wins when both are enabled.
      string subqueries = "";
      if (connection.IsFeatureEnabled("subqueriesfull")) {
        subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
      } else if (connection.IsFeatureEnabled("subqueries")) {
        subqueries = "COMPARISON, EXISTS, IN";
      }
      rows.Add(this.CreateRow("SUBQUERIES", StringUtil2.ge(subqueries) ? "NO" : subqueries));
      // Each function list comes from a connection option and falls back to a fixed default list
      // inside its Format method.
      rows.Add(this.CreateRow("STRING_FUNCTIONS", SqlInfoTable.FormatStringFunctions(connection.GetOptionString(EvdeFen.Sql.DbOptions.StringFunctions))));
      rows.Add(this.CreateRow("NUMERIC_FUNCTIONS", SqlInfoTable.FormatNumericFunctions(connection.GetOptionString(EvdeFen.Sql.DbOptions.NumericFunctions))));
      rows.Add(this.CreateRow("TIMEDATE_FUNCTIONS", SqlInfoTable.FormatTimeDateFunctions(connection.GetOptionString(EvdeFen.Sql.DbOptions.TimeDateFunctions))));
      rows.Add(this.CreateRow("REPLICATION_SKIP_TABLES", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationSkipTables, null)));
      rows.Add(this.CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, null)));
      rows.Add(this.CreateRow("IDENTIFIER_PATTERN", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierPattern, null)));
      rows.Add(this.CreateRow("SUPPORT_TRANSACTION", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportTransaction, false) ? "YES" : "NO"));
      // The DIALECT row is added only when the option is set and is not a Dialect object. The
      // value is then cast to string, so any other non-string type throws InvalidCastException.
      object dialect = connection.GetOption(EvdeFen.Sql.DbOptions.Dialect);
      if (dialect != null && !(dialect is EvdeFen.Sql.Dialect)) {
        rows.Add(this.CreateRow("DIALECT", (string)dialect));
      }
      rows.Add(this.CreateRow("KEY_PROPERTIES", connection.GetStringOption(EvdeFen.Sql.DbOptions.KeyProperties, null)));
      rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_CATALOGS", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("DataSyncVersion".ToUpper(), ConnectionDefaults.Q("DataSyncVersion")));
      rows.Add(this.CreateRow("DataSyncCategory".ToUpper(), ConnectionDefaults.Q("DataSyncCategory")));
      rows.Add(this.CreateRow("SUPPORTSENHANCEDSQL", SqlInfoTable.SupportsEnhancedSql(connection) ? "true" : "false"));
      rows.Add(this.CreateRow("SUPPORTS_BATCH_OPERATIONS", connection.IsFeatureEnabled("bulkinsert") || connection.IsFeatureEnabled("bulkupdate") || connection.IsFeatureEnabled("bulkdelete") ? "YES" : "NO"));
      rows.Add(this.CreateRow("SQL_CAP", SqlInfoTable.GetSqlCapabilities()));
      // The GetDbOption result is cast directly to string, so a non-string value throws
      // InvalidCastException.
      rows.Add(this.CreateRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetDbOption(EvdeFen.Sql.DbOptions.PreferredCacheOptions)));
      rows.Add(this.CreateRow("ENABLE_EF_ADVANCED_QUERY", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("PSEUDO_COLUMNS", connection.GetStringOption(EvdeFen.Sql.DbOptions.PseudoColumns, null)));
      rows.Add(this.CreateRow("MERGE_ALWAYS", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.MergeAlways, false) ? "true" : "false"));
      rows.Add(this.CreateRow("REPLICATION_MIN_DATE_QUERY", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null)));
      rows.Add(this.CreateRow("REPLICATION_MIN_FUNCTION", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null)));
      rows.Add(this.CreateRow("REPLICATION_START_DATE", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationStartDate, null)));
      rows.Add(this.CreateRow("REPLICATION_MAX_DATE_QUERY", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMaxDateQuery, null)));
      rows.Add(this.CreateRow("REPLICATION_MAX_FUNCTION", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMaxFunction, null)));
      rows.Add(this.CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GetStringOption(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate, null)));
      rows.Add(this.CreateRow("CHECKCACHE_USE_PARENTID", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CheckCacheUseParentId, false) ? "true" : "false"));
      // A null procedures array gives an empty string instead of null.
      string[] procedures = connection.GetStringArrayOption(EvdeFen.Sql.DbOptions.CreateSchemaProcedures, null);
      rows.Add(this.CreateRow("CREATE_SCHEMA_PROCEDURES", procedures != null ? StringUtil2.Su(",", procedures) : ""));
      rows.Add(this.CreateRow("ALLOW_MULTIPLE_SCHEMAS", connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.AllowMultipleSchemas, false) ? "YES" : "NO"));
      return rows;
    }

    /// <summary>
    /// Same rules as the sys_options filter: rows with a null value in the named column are
    /// dropped, and only LIKE and an exact "=" can match.
    /// </summary>
    private static ItemList<DataRow2> FilterRows(string columnName, string op, string value, ItemList<DataRow2> rows) {
      ItemList<DataRow2> result = new ItemList<DataRow2>();
      using (ItemEnumerator2<DataRow2> enumerator = rows.i()) {
        while (enumerator.MoveNext()) {
          DataRow2 row = enumerator.Current;
          string text = row.GetString(columnName);
          if (text != null) {
            bool matches = false;
            if (StringHelper.n(op, "LIKE")) {
              matches = GlobMatcher.H(text, StringUtil2.gc(value));
            } else if (op.Equals("=")) {
              matches = StringHelper.n(text, value);
            }
            if (matches) {
              result.Add(row);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Each row has two slots, name and value, sized by columns.Length.
    /// </summary>
    private DataRow2 CreateRow(string name, string value) {
      ObjectList values = new ObjectList(this.columns.Length);
      values.Resize(this.columns.Length);
      values.ReplaceAt(SqlInfoTable.NameColumn, name);
      values.ReplaceAt(SqlInfoTable.ValueColumn, value);
      return new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, values, null)), true);
    }

    private static string[] GetSupportedOperators() {
      return ConnectionDefaults.Q();
    }

    /// <summary>
    /// When StringUtil2.ge(functions) is false, each item of StringUtil2.Sc(functions, ',') is
    /// trimmed and upper-cased, and oS(",") is called before every item after the first, so no
    /// space is added, unlike the ", " used for aggregates. Otherwise the fixed default list is
    /// returned.
    /// </summary>
    private static string FormatStringFunctions(string functions) {
      if (!StringUtil2.ge(functions)) {
        TextBuilder builder = new TextBuilder();
        foreach (string item in StringUtil2.Sc(functions, ',')) {
          string name = item.Trim();
          if (builder.P() > 0) {
            builder.oS(",");
          }
          builder.oS(name.ToUpper());
        }
        return builder.ToString();
      }
      return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
    }

    /// <summary>
    /// Same steps as FormatStringFunctions, with a default list of numeric functions.
    /// </summary>
    private static string FormatNumericFunctions(string functions) {
      if (!StringUtil2.ge(functions)) {
        TextBuilder builder = new TextBuilder();
        foreach (string item in StringUtil2.Sc(functions, ',')) {
          string name = item.Trim();
          if (builder.P() > 0) {
            builder.oS(",");
          }
          builder.oS(name.ToUpper());
        }
        return builder.ToString();
      }
      return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
    }

    /// <summary>
    /// Same steps as FormatStringFunctions, with a default list of date and time functions.
    /// </summary>
    private static string FormatTimeDateFunctions(string functions) {
      if (!StringUtil2.ge(functions)) {
        TextBuilder builder = new TextBuilder();
        foreach (string item in StringUtil2.Sc(functions, ',')) {
          string name = item.Trim();
          if (builder.P() > 0) {
            builder.oS(",");
          }
          builder.oS(name.ToUpper());
        }
        return builder.ToString();
      }
      return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
    }

    /// <summary>
    /// The whole GetNext chain is walked, not just until the first ExecModel is found. An exception
    /// from GetNext ends the walk.
    /// </summary>
    private static bool SupportsEnhancedSql(ProviderConnection2 connection) {
      // Returns true when any element of the chain that starts at GetReadAccess is an ExecModel,
      // and false when the read access is null.
      bool found = false;
      IDataAccess access = connection.GetReadAccess();
      while (access != null) {
        if (access is ExecModel) {
          found = true;
        }
        try {
          access = access.GetNext();
        } catch (Exception) {
          access = null;
        }
      }
      return found;
    }

    private static string GetSqlCapabilities() {
      return ConnectionDefaults.f();
    }

  }
}
