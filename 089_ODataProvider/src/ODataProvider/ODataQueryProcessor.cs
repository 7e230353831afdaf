/*
 * Decides, for each SQL statement, which clauses can be pushed to the OData service and which stay
 * local. ExecuteStatement runs first: it caches the table, its metadata and schema, and
 * connection-driven flags, and collects join and column information; then it calls
 * base.ExecuteStatement and replays the filter builder's operation log into W. The CanPush
 * overrides and ze read those cached fields and return false whenever a FeedURL is set. All of
 * them except CanPushWildcard also return false after a metadata failure. CanExecute, locked on
 * the instance, rethrows a column error that CanPushColumn stored in pendingError.
 */
using System;
using System.Resources;
using EvdeFen.Sql;
using System.Security;

namespace ODataProvider {
  internal class ODataQueryProcessor : QueryExecutorBase {
    #region Protected Instance Fields

    /// <summary>
    /// Passed unchanged to SetCollectionOperator in ConfigureRemoteSession.
    /// </summary>
    protected internal String filterMode = "any";
    protected internal SqlTable? sourceTable;
    protected internal SqlQueryStatement? sourceStatement;
    protected internal bool useUrlFilter;
    /// <summary>
    /// Reset to true by each ExecuteStatement. The formula, wildcard and condition checks clear it,
    /// and ze hands its current value to ResolveOrderColumn.
    /// </summary>
    protected internal bool canPushFilter = true;
    /// <summary>
    /// Starts from the table's SupportsOffset extra info and is then forced off by
    /// UseClientSidePaging.
    /// </summary>
    protected internal bool supportsOffset = true;
    protected internal bool useClientFiltering;
    protected internal bool useFormulaEvaluation;
    protected internal bool supportsFormulas;
    protected internal bool supportsLike = true;
    /// <summary>
    /// Set when metadata loading fails. Nothing in this class clears it, so later statements on the
    /// same instance are also declined.
    /// </summary>
    protected internal bool hasError;
    protected internal ColumnSet? tableSchema;
    protected internal TableInfo? tableInfo;
    /// <summary>
    /// Receives its settings from ConfigureRemoteSession. ExecuteStatement reads its operation log
    /// after the base call.
    /// </summary>
    protected internal ODataQueryBuilder filterBuilder = new ODataQueryBuilder();
    /// <summary>
    /// Maps selected columns to the result of schema.y for their table. A column missing from the
    /// map counts as known.
    /// </summary>
    protected internal KeyValueMap<SqlColumn, bool> columnVisibility = new KeyValueMap<SqlColumn, bool>();
    private String? tableKind;
    private String? tableHref;
    private String[]? aggregateFormulas;
    /// <summary>
    /// Cleared in each ExecuteStatement and built lazily by ze only when client filtering is on.
    /// </summary>
    private KeyValueMap<String, String>? formulaAliases;
    protected internal String? resourcePath;
    protected internal bool hasParentFilter;
    /// <summary>
    /// Nothing in this class resets it, so once set, every later CanExecute on this instance throws
    /// it.
    /// </summary>
    protected internal ConnectorException? pendingError;
    protected internal bool hasJoins;
    /// <summary>
    /// Keyed by lowercased table name, holding the open-type flag. It is created once and kept
    /// across statements.
    /// </summary>
    protected internal KeyValueMap<String, bool>? joinedTableFlags;

    #endregion

    #region Public Instance Methods

    /// <summary>
    /// The stored error is thrown only after the base evaluation returns, so a missing column
    /// aborts the query instead of being evaluated locally.
    /// </summary>
    public override IQueryEvaluationResult CanExecute(SQLQuery query) {
      lock (this) {
        IQueryEvaluationResult result = base.CanExecute(query);
        if (pendingError != null) {
          throw pendingError;
        }
        return result;
      }
    }

    #endregion

    #region Protected Instance Methods

    protected internal override IQueryEvaluationResult ExecuteStatement(SqlQueryStatement statement) {
      sourceTable = statement.GetTable();
      sourceStatement = statement;
      // Per-statement state is reset here; tableInfo and joinedTableFlags deliberately are not.
      canPushFilter = true;
      formulaAliases = null;
      try {
        supportsFormulas = StringUtil.Tx(iyn.GetConnectionProperty("SupportsFormulas"), supportsFormulas);
        // Loaded only when absent, then reused for later statements on this instance.
        if (tableInfo == null) {
          tableInfo = HashUtil.K(iyn, sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), true, false);
        }
        tableKind = StringUtil.Tf(tableInfo.GetExtraInfo("other:TableKind"), "");
        tableHref = StringUtil.Tf(tableInfo.GetExtraInfo("other:TableHref"), "");
        supportsOffset = StringUtil.Tx(tableInfo.GetExtraInfo("other:SupportsOffset"), supportsOffset);
        // Offset pushdown needs both the table flag and UseClientSidePaging off. For example,
        // SupportsOffset true with UseClientSidePaging true ends as false.
        if (supportsOffset)
          supportsOffset = !StringUtil.Tx(iyn.GetConnectionProperty("UseClientSidePaging"), false);
        tableSchema = HashUtil.E(iyn, statement.GetTable().GetCatalog(), statement.GetTable().GetSchema(), statement.GetTable().GetName());
      } catch (Exception) {
        tableKind = null;
        tableSchema = null;
        hasError = true;
      }
      useUrlFilter = ConnectionPropertyMapper.ResolveTransformFlagW(iyn, iyn.GetConnectionProperty("Url"));
      useClientFiltering = ConnectionPropertyMapper.ResolveTransformFlagS(iyn, iyn.GetConnectionProperty("Url"));
      useFormulaEvaluation = ConnectionPropertyMapper.ResolveTransformFlagE(iyn, iyn.GetConnectionProperty("Url"));
      aggregateFormulas = ConnectionPropertyMapper.GetAggregationFormulas(iyn);
      // Under client filtering, ResultInfo.Complete is passed to Orh before the base execution.
      if (useClientFiltering)
        Orh(ResultInfo.Complete);
      CollectJoinInfo(statement);
      IQueryEvaluationResult result = base.ExecuteStatement(statement);
      // Every logged item, grouped by rank, goes to W. For IN-subquery criteria and for items that
      // are keys in H()'s map, only the criteria's right side is passed.
      KeyEnumerator ranks = filterBuilder.GetOperationLog().v();
      while (ranks.OUI()) {
        OperationRank rank = (OperationRank)ranks.OUL();
        using (ItemEnumerator<object> items = filterBuilder.GetOperationLog().N(rank).A()) {
          while (items.MoveNext()) {
            object item = items.Current;
            if ((H() != null && H().ContainsKey(item)) || IsSubqueryCriteria(item)) {
              W(((SqlCriteria)item).GetRight(), rank);
            }
            else {
              W(item, rank);
            }
          }
        }
      }
      return result;
    }

    public virtual bool IsSubqueryCriteria(Object value) {
      return value is SqlCriteria && IsSubqueryCriteria((SqlCriteria)value);
    }

    public virtual bool IsSubqueryCriteria(SqlCriteria criteria) {
      // True only for an IN operator whose criteria object is a SqlConditionInSelect.
      return criteria.GetOperator() == ComparisonType.IN && criteria is SqlConditionInSelect;
    }

    /// <summary>
    /// Navigation sets marked executeAsSP are checked as procedure parameters. Every other table
    /// configures the builder and tries to build a filter from the whole cached statement, so in
    /// that branch the expression argument does not affect the answer. Any exception means no
    /// pushdown.
    /// </summary>
    protected internal override bool CanPushExpression(SqlExpression expression) {
      if (HasFeedUrl()) {
        return false;
      }
      if (hasError) {
        return false;
      }
      if (tableSchema == null) {
        return false;
      }
      bool canPush = true;
      try {
        if (tableInfo == null) {
          // Fallback lookup by table name only, with null catalog and schema, for when
          // ExecuteStatement did not load tableInfo.
          tableInfo = HashUtil.K(iyn, null, null, sourceTable.GetName(), true, false);
        }
        String kind = tableInfo.GetExtraInfo("other:TableKind");
        if (!(StringUtil.Nm(kind)) && kind.Equals("navigation_set") && StringUtil.Tx(tableInfo.GetExtraInfo("other:executeAsSP"), false)) {
          canPush = filterBuilder.CheckProcedureParameters(expression, ((ODataConnection2)iyn), sourceTable.GetName());
        }
        else {
          ConfigureRemoteSession();
          canPush = SupportsFilter() && filterBuilder.TryBuildFilter(sourceStatement);
        }
      } catch (Exception) {
        canPush = false;
      }
      return canPush;
    }

    /// <summary>
    /// Copies connection and table settings into filterBuilder before each filter build. It needs
    /// tableInfo and tableSchema to be non-null, which CanPushExpression ensures before calling it.
    /// </summary>
    protected internal virtual void ConfigureRemoteSession() {
      filterBuilder.SetNavigationMode(tableInfo.GetExtraInfo("other:TableKind"));
      filterBuilder.SetAllowFormulaFilters(supportsFormulas);
      filterBuilder.SetCollectionFilters(StringUtil.Tx(iyn.GetConnectionProperty("SupportsLike"), supportsLike));
      bool isNavigation = StringUtil.TL(tableKind, "navigation_set") || StringUtil.TL(tableKind, "navigation_single");
      filterBuilder.SetExpandNavigation(isNavigation);
      filterBuilder.SetEntityTable(tableSchema);
      filterBuilder.SetNamespace(ODataRequestBuilder.ResolveODataVersion(resourcePath, iyn));
      filterBuilder.SetCollectionOperator(filterMode);
      if (!(StringUtil.Nm(iyn.GetConnectionProperty("ServerTimeZone")))) {
        filterBuilder.SetDateTimeStyle(iyn.GetConnectionProperty("ServerTimeZone"));
      }
      // hasParentFilter is recomputed on every call. Together with a navigation table kind, it
      // decides whether the builder gets an entity prefix.
      hasParentFilter = ODataRequestBuilder.RequiresExpand(tableSchema.N(), iyn, sourceStatement, StringUtil.Tx(tableInfo.GetExtraInfo("other:ParentIsSingle"), false));
      if (isNavigation && hasParentFilter) {
        // The prefix starts just after the last '/' in tableHref. When tableHref has no '/', the
        // start index is -1 + 1 = 0.
        filterBuilder.SetEntityPrefix(StringUtil2.d(tableHref, tableHref.LastIndexOf('/') + 1));
      }
      // MaxFilterLength falls back to the builder's current top limit when the property gives
      // nothing.
      filterBuilder.SetTopLimit(((ODataConnection2)iyn).GetIntProperty("MaxFilterLength", filterBuilder.GetTopLimit()));
      if (IsJoinTrackingEnabled()) {
        filterBuilder.SetIncludeUnresolved(IsOpenTypeTable(tableInfo.GetTableName()));
      }
    }

    /// <summary>
    /// Starts from iyk and declines when the test with StringUtil.Nm accepts the resolved order
    /// column, or when resolution throws. canPushFilter is passed to ResolveOrderColumn, so formula
    /// or wildcard decisions made earlier for the same statement can change the outcome.
    /// </summary>
    protected internal override bool ze(SqlOrderSpec orderSpec) {
      if (HasFeedUrl()) {
        return false;
      }
      if (hasError) {
        return false;
      }
      bool canPush = iyk;
      if (useClientFiltering && formulaAliases == null) {
        formulaAliases = ODataQueryBuilder.BuildFormulaAliasMap(sourceStatement.GetColumns(), aggregateFormulas);
      }
      try {
        if (StringUtil.Nm(ODataQueryBuilder.ResolveOrderColumn(orderSpec, tableSchema, "", tableKind, canPushFilter, aggregateFormulas, formulaAliases))) {
          canPush = false;
        }
      } catch (Exception) {
        canPush = false;
      }
      return canPush;
    }

    protected internal override bool CanPushColumn(SqlColumn column) {
      if (HasFeedUrl()) {
        return false;
      }
      if (hasError) {
        return false;
      }
      bool canPush = base.CanPushColumn(column);
      // In flexible-schema mode, a named non-wildcard column is checked against its own table, or
      // against the source table when it has none. If that table is not open type and the column
      // is not known, an error is stored in pendingError, but the base answer is still returned.
      if (IsJoinTrackingEnabled() && !((column is SqlWildcardColumn)) && column is SqlGeneralColumn) {
        bool notFound;
        if (!(BelongsToSourceTable(column))) {
          notFound = !(IsColumnTableOpenType(column)) && !(IsColumnKnown(column));
        }
        else {
          notFound = !(IsOpenTypeTable(sourceTable.GetName())) && !(IsColumnKnown(column));
        }
        if (notFound) {
          pendingError = LocalizedMessages.CreateError("500", "The column '{0}' was not found.", column.GetColumnName());
        }
      }
      else if (column is SqlFormulaColumn) {
        // Formula columns are examined only under client filtering, under formula evaluation, for
        // a count formula, or when StringUtil.Nm accepts the Url property.
        if (useClientFiltering || useFormulaEvaluation || StringUtil.TL("count", column.GetColumnName()) || StringUtil.Nm(iyn.GetConnectionProperty("Url"))) {
          SqlFormulaColumn formula = (SqlFormulaColumn)column;
          if (useClientFiltering) {
            canPush = ODataQueryBuilder.IsAggregateFormula(formula, aggregateFormulas);
            // Client filtering, and formula evaluation when it is consulted, turn off filter
            // pushdown for the rest of the statement.
            canPushFilter = false;
          }
          if (!canPush && useFormulaEvaluation) {
            canPush = ODataQueryBuilder.IsUnresolvedFormula(formula, aggregateFormulas);
            canPushFilter = false;
          }
          // With SupportsCount false, a count formula is never pushed.
          if (StringUtil.TL(formula.GetColumnName(), "count") && !SupportsCount()) {
            return false;
          }
          // A count with no parameters or with one plain column is pushed even when nothing else
          // allowed it. This early return skips the navigation_set check below.
          if (!canPush && StringUtil.TL(formula.GetColumnName(), "count")) {
            if ((formula.GetParameters().Size() == 0) || (formula.GetParameters().Size() == 1 && formula.GetParameters().Get(0) is SqlGeneralColumn)) {
              canPush = true;
              return canPush;
            }
          }
          // A count that was already pushable is declined for navigation_set tables.
          if (canPush && StringUtil.TL(formula.GetColumnName(), "count") && tableKind.Equals("navigation_set")) {
            canPush = false;
          }
        }
      }

      return canPush;
    }

    protected internal override bool CanPushWildcard(SqlExpression expression) {
      if (HasFeedUrl()) {
        return false;
      }
      // Only useUrlFilter can allow this. While it is on and name resolution does not throw,
      // canPushFilter is cleared even when the name resolves to null.
      bool canPush = useUrlFilter;
      try {
        if (canPush) {
          canPush = ODataQueryBuilder.ResolveExpressionName(expression, tableSchema, true, "") != null;
          canPushFilter = false;
        }
      } catch (Exception) {
        canPush = false;
      }
      return canPush;
    }

    protected internal override bool CanPushCondition(SqlConditionNode condition) {
      if (HasFeedUrl()) {
        return false;
      }
      if (hasError) {
        return false;
      }
      // For a non-null condition the answer equals useClientFiltering and canPushFilter becomes
      // its opposite. For example, with client filtering off this returns false and leaves
      // canPushFilter true. A null condition is accepted.
      if (condition != null) {
        canPushFilter = !useClientFiltering;
        return !canPushFilter;
      }
      return true;
    }

    protected internal override bool CanPushOffset(SqlExpression expression) {
      if (HasFeedUrl()) {
        return false;
      }
      if (hasError) {
        return false;
      }
      return supportsOffset;
    }

    protected internal override bool CanPushOrder(SqlExpression expression) {
      if (HasFeedUrl() || !SupportsFilter()) {
        return false;
      }
      if (hasError) {
        return false;
      }
      // Starts from b. Exceptions are swallowed, keeping whatever value was reached.
      bool canPush = b;
      try {
        if (canPush) {
          canPush = !(StringUtil.Tx(iyn.GetConnectionProperty("UseClientSidePaging"), false));
        }
        if (canPush) {
          // Ordering is never pushed for navigation set or single-navigation tables.
          if ("navigation_set".Equals(tableKind) || "navigation_single".Equals(tableKind)) {
            canPush = false;
          }
        }
      } catch (Exception) {
      }
      return canPush;
    }

    #endregion

    #region Private Instance Methods

    /// <summary>
    /// Every pushdown check in this class calls this first, so a FeedURL that StringUtil.Nm rejects
    /// disables all of them.
    /// </summary>
    private bool HasFeedUrl() {
      if (!(StringUtil.Nm(iyn.GetConnectionProperty("FeedURL")))) {
        return true;
      }
      return false;
    }

    protected internal virtual bool SupportsCount() {
      // true is passed as the fallback value, as it is in SupportsFilter.
      return ((ODataConnection2)iyn).GetBoolProperty("SupportsCount", true);
    }

    protected internal virtual bool SupportsFilter() {
      return ((ODataConnection2)iyn).GetBoolProperty("SupportsFilter", true);
    }

    private bool IsColumnKnown(SqlColumn column) {
      // Columns never recorded by RecordColumnVisibility are treated as known.
      return !columnVisibility.ContainsKey(column) || columnVisibility.N(column);
    }

    private bool BelongsToSourceTable(SqlColumn column) {
      return BelongsToTable(sourceTable, column);
    }

    /// <summary>
    /// A column with no table belongs to any table. Without multiple-schema support only names are
    /// compared, and with no joins every column belongs. With schemas but no catalogs, schema and
    /// name must match; otherwise catalog, schema and name all must match.
    /// </summary>
    private bool BelongsToTable(SqlTable table, SqlColumn column) {
      if (column.GetTable() == null) {
        return true;
      }
      string tableName = column.GetTableName();
      string schema = column.GetTable().GetSchema();
      string catalog = column.GetTable().GetCatalog();
      if (!(((ODataConnection2)iyn).GetBoolOption(DbOptions.SupportsMultipleSchemas, false))) {
        return !hasJoins || NameMatches(table.GetName(), tableName);
      }
      if (!(((ODataConnection2)iyn).GetBoolOption(DbOptions.SupportsMultipleCatalogs, false))) {
        return !hasJoins || (SchemaMatches(table.GetSchema(), schema) && NameMatches(table.GetName(), tableName));
      }
      return CatalogMatches(table.GetCatalog(), catalog) && SchemaMatches(table.GetSchema(), schema) && NameMatches(table.GetName(), tableName);
    }

    /// <summary>
    /// Runs only in flexible-schema mode and when no metadata error occurred. Each joined table is
    /// looked up once per instance by lowercased name. A failed lookup is ignored and not cached,
    /// so it is tried again for the next statement. The source table's flag and column visibility
    /// are recorded after the joins.
    /// </summary>
    private void CollectJoinInfo(SqlQueryStatement statement) {
      if (!IsJoinTrackingEnabled() || hasError) {
        return;
      }
      SqlCollection<SqlJoin> joins = statement.GetJoins();
      hasJoins = joins != null && joins.Size() > 0;
      if (joinedTableFlags == null) {
        joinedTableFlags = new KeyValueMap<string, bool>();
      }
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      if (joins != null)
      foreach (SqlJoin join in joins) {
        string joinName = join.GetTableName();
        SqlTable joinTable = join.GetTable();
        if (!(joinedTableFlags.ContainsKey(joinName.ToLower()))) {
          try {
            TableInfo joinInfo = HashUtil.K(iyn, joinTable.GetCatalog(), joinTable.GetSchema(), joinTable.GetName(), true, false);
            ColumnSet joinSchema = HashUtil.E(iyn, joinTable.GetCatalog(), joinTable.GetSchema(), joinTable.GetName());
            bool hasOpenType = ODataFormatter.HasOpenTypeColumns(iyn, joinInfo, joinTable, joinSchema);
            joinedTableFlags.N(joinName.ToLower(), hasOpenType);
            RecordColumnVisibility(columns, joinSchema, joinTable);
          } catch (Exception) {
          }
        }
      }
      if (!(joinedTableFlags.ContainsKey(sourceTable.GetName().ToLower()))) {
        joinedTableFlags.N(sourceTable.GetName().ToLower(), ODataFormatter.HasOpenTypeColumns(iyn, tableInfo, sourceTable, tableSchema));
      }
      RecordColumnVisibility(columns, tableSchema, sourceTable);
    }

    private void RecordColumnVisibility(SqlCollection<SqlColumn> columns, ColumnSet schema, SqlTable table) {
      foreach (SqlColumn column in columns) {
        if (BelongsToTable(table, column)) {
          columnVisibility.N(column, schema.y(column.GetColumnName()));
        }
      }
    }

    private bool IsColumnTableOpenType(SqlColumn column) {
      if (column.GetTable() == null) {
        return false;
      }
      return IsOpenTypeTable(column.GetTableName());
    }

    /// <summary>
    /// Relies on CollectJoinInfo having created joinedTableFlags. Names that were never recorded
    /// count as not open type.
    /// </summary>
    private bool IsOpenTypeTable(string tableName) {
      string key = tableName.ToLower();
      return joinedTableFlags.ContainsKey(key) && joinedTableFlags.N(key);
    }

    private bool SchemaMatches(string left, string right) {
      return StringUtil.TL(left, right);
    }

    private bool CatalogMatches(string left, string right) {
      return StringUtil.TL(left, right);
    }

    private bool NameMatches(string left, string right) {
      return StringUtil.TL(left, right);
    }

    public virtual bool IsJoinTrackingEnabled() {
      return ODataFormatter.IsFlexibleSchema((ODataConnection2)iyn);
    }

    #endregion
  }
}
