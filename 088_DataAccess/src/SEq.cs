using System;
using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// sys_sqlinfo (MetadataDataAccess.cs's system table lookup makes it as SEq): the SQL capabilities of the connection, one NAME and
  /// VALUE row each, filtered by a single NAME or VALUE condition. It follows 087's SqlInfoTable in the names of 088's
  /// MetadataTable and ProviderConnection (GetStringOption, GetBoolOption, GetDbOptionStringArray, IsFeatureEnabled).
  /// </summary>
  internal sealed class SEq : MetadataTable {
    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;
    /// <summary>
    /// This array is parallel to AggregateFunctionNames, and index i in one must correspond to
    /// index i in the other.
    /// </summary>
    public static readonly string[] AggregateOptionKeys = new string[]{"avg","count","max","min","sum","distinct","countdistinct"};
    public static readonly string[] AggregateFunctionNames = new string[]{"AVG","COUNT","MAX","MIN","SUM","DISTINCT","COUNTDISTINCT"};

    public SEq() : base("sys_sqlinfo") {
    }

    public override void InitializeColumns() {
      ColumnOffset = 2;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[SEq.NameColumn] = CreateStringColumn(SEq.NameColumn, "NAME", 255);
      Columns[SEq.ValueColumn] = CreateStringColumn(SEq.ValueColumn, "VALUE", 2000);
      base.InitializeColumns();
    }

    public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
      ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)access).GetConnection();
      ItemList2<ConnectionProperties2> rows = this.LoadInfo(connection);
      SqlConditionNode condition = statement.GetCriteria();
      if (condition is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)condition;
        if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetOperatorAsString() != null && criteria.GetRight() != null) {
          try {
            return SEq.FilterRows(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), rows);
          } catch (Exception ex) {
            throw new ProviderException("", StringUtil.GetMessage(ex), ex);
          }
        }
      }
      return rows;
    }

    private ItemList2<ConnectionProperties2> LoadInfo(ProviderConnection connection) {
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      // The "aggs" feature lists every aggregate at once. Otherwise the list is built from each
      // enabled individual feature, joined with ", ", and may be empty.
      if (connection.IsFeatureEnabled("aggs")) {
        rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
      } else {
        TextBuffer aggregates = new TextBuffer();
        for (int i = 0; i < SEq.AggregateOptionKeys.Length; i++) {
          if (connection.IsFeatureEnabled(SEq.AggregateOptionKeys[i])) {
            if (aggregates.GetLength() > 0) {
              aggregates.Append(", ");
            }
            aggregates.Append(SEq.AggregateFunctionNames[i]);
          }
        }
        rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString()));
      }
      rows.Add(this.CreateRow("COUNT", connection.IsFeatureEnabled("count") ? "YES" : "NO"));
      rows.Add(this.CreateRow("CREATE_TABLE", connection.IsFeatureEnabled("create") ? "CREATE_TABLE" : "NO"));
      rows.Add(this.CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[")));
      rows.Add(this.CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]")));
      TextBuffer operators = new TextBuffer();
      if (SEq.GetSupportedOperators() != null) {
        foreach (string op in SEq.GetSupportedOperators()) {
          if (operators.GetLength() > 0) {
            operators.Append(", ");
          }
          operators.Append(op);
        }
      }
      rows.Add(this.CreateRow("SUPPORTED_OPERATORS", operators.ToString()));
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
      string joins = "";
      if (connection.IsFeatureEnabled("joins")) {
        joins = "LEFT, RIGHT, FULL, INNER";
      } else if (connection.IsFeatureEnabled("joinsfull")) {
        joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
      }
      // "joins" is checked first, so when both join features are on, the shorter list is reported.
      rows.Add(this.CreateRow("OJ_CAPABILITIES", connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull") ? joins : "NO"));
      rows.Add(this.CreateRow("OUTER_JOINS", connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull") ? "YES" : "NO"));
      string subqueries = "";
      // "subqueriesfull" takes precedence over "subqueries". If neither is on, the value is "NO".
      if (connection.IsFeatureEnabled("subqueriesfull")) {
        subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
      } else if (connection.IsFeatureEnabled("subqueries")) {
        subqueries = "COMPARISON, EXISTS, IN";
      }
      rows.Add(this.CreateRow("SUBQUERIES", StringUtil.IsNullOrEmpty(subqueries) ? "NO" : subqueries));
      rows.Add(this.CreateRow("STRING_FUNCTIONS", SEq.FormatStringFunctions(connection.GetStringOption(EvdeFen.Sql.DbOptions.StringFunctions, null))));
      rows.Add(this.CreateRow("NUMERIC_FUNCTIONS", SEq.FormatNumericFunctions(connection.GetStringOption(EvdeFen.Sql.DbOptions.NumericFunctions, null))));
      rows.Add(this.CreateRow("TIMEDATE_FUNCTIONS", SEq.FormatTimeDateFunctions(connection.GetStringOption(EvdeFen.Sql.DbOptions.TimeDateFunctions, null))));
      rows.Add(this.CreateRow("REPLICATION_SKIP_TABLES", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationSkipTables, null)));
      rows.Add(this.CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, null)));
      rows.Add(this.CreateRow("IDENTIFIER_PATTERN", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierPattern, null)));
      rows.Add(this.CreateRow("SUPPORT_TRANSACTION", connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportTransaction, false) ? "YES" : "NO"));
      object dialect = connection.GetOption(EvdeFen.Sql.DbOptions.Dialect);
      // A Dialect object is not turned into a row, and only non-Dialect values are cast to string.
      // A non-string, non-Dialect value would throw here.
      if (dialect != null && !(dialect is EvdeFen.Sql.Dialect)) {
        rows.Add(this.CreateRow("DIALECT", (string)dialect));
      }
      rows.Add(this.CreateRow("KEY_PROPERTIES", connection.GetStringOption(EvdeFen.Sql.DbOptions.KeyProperties, null)));
      rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_CATALOGS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("DataSyncVersion".ToUpper(), ProviderSettings.GetPropertyValue("DataSyncVersion")));
      rows.Add(this.CreateRow("DataSyncCategory".ToUpper(), ProviderSettings.GetPropertyValue("DataSyncCategory")));
      rows.Add(this.CreateRow("SUPPORTSENHANCEDSQL", SEq.SupportsEnhancedSql(connection) ? "true" : "false"));
      rows.Add(this.CreateRow("SUPPORTS_BATCH_OPERATIONS", connection.IsFeatureEnabled("bulkinsert") || connection.IsFeatureEnabled("bulkupdate") || connection.IsFeatureEnabled("bulkdelete") ? "YES" : "NO"));
      rows.Add(this.CreateRow("SQL_CAP", SEq.GetSqlCapabilities()));
      rows.Add(this.CreateRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetDbOption(EvdeFen.Sql.DbOptions.PreferredCacheOptions)));
      rows.Add(this.CreateRow("ENABLE_EF_ADVANCED_QUERY", connection.GetBoolOption(EvdeFen.Sql.DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("PSEUDO_COLUMNS", connection.GetStringOption(EvdeFen.Sql.DbOptions.PseudoColumns, null)));
      rows.Add(this.CreateRow("MERGE_ALWAYS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.MergeAlways, false) ? "true" : "false"));
      rows.Add(this.CreateRow("REPLICATION_MIN_DATE_QUERY", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null)));
      rows.Add(this.CreateRow("REPLICATION_MIN_FUNCTION", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null)));
      rows.Add(this.CreateRow("REPLICATION_START_DATE", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationStartDate, null)));
      rows.Add(this.CreateRow("REPLICATION_MAX_DATE_QUERY", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMaxDateQuery, null)));
      rows.Add(this.CreateRow("REPLICATION_MAX_FUNCTION", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMaxFunction, null)));
      rows.Add(this.CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GetStringOption(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate, null)));
      rows.Add(this.CreateRow("CHECKCACHE_USE_PARENTID", connection.GetBoolOption(EvdeFen.Sql.DbOptions.CheckCacheUseParentId, false) ? "true" : "false"));
      string[] procedures = connection.GetDbOptionStringArray(EvdeFen.Sql.DbOptions.CreateSchemaProcedures);
      // A missing array gives an empty string rather than null.
      rows.Add(this.CreateRow("CREATE_SCHEMA_PROCEDURES", procedures != null ? string.Join(",", procedures) : ""));
      rows.Add(this.CreateRow("ALLOW_MULTIPLE_SCHEMAS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowMultipleSchemas, false) ? "YES" : "NO"));
      return rows;
    }

    private static ItemList2<ConnectionProperties2> FilterRows(string columnName, string op, string value, ItemList2<ConnectionProperties2> rows) {
      ItemList2<ConnectionProperties2> result = new ItemList2<ConnectionProperties2>();
      using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i()) {
        while (enumerator.MoveNext()) {
          ConnectionProperties2 row = enumerator.Current;
          string text = row.Get(columnName);
          if (text != null) {
            bool matches = false;
            if (StringUtil.EqualsIgnoreCase(op, "LIKE")) {
              matches = StringUtil.IsLike(text, value);
            } else if (op.Equals("=")) {
              matches = StringUtil.EqualsIgnoreCase(text, value);
            }
            if (matches) {
              result.Add(row);
            }
          }
        }
      }
      return result;
    }

    private ConnectionProperties2 CreateRow(string name, string value) {
      ObjectList values = new ObjectList(Columns.Length);
      values.D(Columns.Length);
      values.S(SEq.NameColumn, name);
      values.S(SEq.ValueColumn, value);
      return new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true);
    }

    // 087's ConnectionDefaults.Q(): the driver names no operators of its own
    private static string[] GetSupportedOperators() {
      return new string[0];
    }

    /// <summary>
    /// Configured names are trimmed, upper-cased and comma-joined, so " left, right" becomes
    /// "LEFT,RIGHT". An empty or missing option gives the built-in default list.
    /// </summary>
    private static string FormatStringFunctions(string functions) {
      if (!StringUtil.IsNullOrEmpty(functions)) {
        TextBuffer builder = new TextBuffer();
        foreach (string item in functions.Split(',')) {
          string name = item.Trim();
          if (builder.GetLength() > 0) {
            builder.Append(",");
          }
          builder.Append(name.ToUpper());
        }
        return builder.ToString();
      }
      return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
    }

    private static string FormatNumericFunctions(string functions) {
      if (!StringUtil.IsNullOrEmpty(functions)) {
        TextBuffer builder = new TextBuffer();
        foreach (string item in functions.Split(',')) {
          string name = item.Trim();
          if (builder.GetLength() > 0) {
            builder.Append(",");
          }
          builder.Append(name.ToUpper());
        }
        return builder.ToString();
      }
      return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
    }

    private static string FormatTimeDateFunctions(string functions) {
      if (!StringUtil.IsNullOrEmpty(functions)) {
        TextBuffer builder = new TextBuffer();
        foreach (string item in functions.Split(',')) {
          string name = item.Trim();
          if (builder.GetLength() > 0) {
            builder.Append(",");
          }
          builder.Append(name.ToUpper());
        }
        return builder.ToString();
      }
      return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
    }

    /// <summary>
    /// The whole GetNext chain is walked, not just until the first ExecModel is found. An exception
    /// from GetNext is swallowed and ends the walk.
    /// </summary>
    private static bool SupportsEnhancedSql(ProviderConnection connection) {
      bool found = false;
      IDataAccess access = connection.GetPrimaryAccess();
      while (access != null) {
        if (access is DataAccessBase3) {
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

    // 087's ConnectionDefaults.f(): the driver declares no SQL capability text of its own
    private static string GetSqlCapabilities() {
      return "";
    }

  }

}
