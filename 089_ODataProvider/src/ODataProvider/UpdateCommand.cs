/*
 * Runs SQL UPDATE statements. During binding, GetModeForStatement picks one of three paths from
 * connection options, the query evaluation, the shape of the SET list and the WHERE clause.
 * ExecuteStatement then either returns the base class result (mode 0) or first selects the key
 * values of the matching rows. Those key rows go either to a staging table that a single UPDATE
 * reads from (mode 1), or to one parameterized UPDATE per row keyed on them (mode 2). When a SET
 * value is a column reference or formula, the key query also selects those values, so each row's
 * new values and keys travel together. The hasColumnValueExpressions flag set during mode
 * selection decides which query and which executor run later, and keyColumns caches the key
 * columns between calls.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
/// <summary>
/// Builds on InsertCommand and uses its inherited members, such as ExecuteSingle,
/// ExecuteStagedBatch, Parser, Table, Parameters and ExecutionMode, to run the statements it
/// builds.
/// </summary>
internal class UpdateCommand : InsertCommand {
	/// <summary>
	/// Set to true in GetModeForStatement as soon as one SET value is a SqlGeneralColumn or
	/// SqlFormulaColumn; nothing in this class sets it back to false. ExecuteStatement reads it to
	/// choose between the key-only and the key-plus-source routes.
	/// </summary>
	private bool hasColumnValueExpressions;
	/// <summary>
	/// Lazily filled by GetKeyColumns and reused for the life of the command; null until the first
	/// call.
	/// </summary>
	private SqlCollection<SqlColumn> keyColumns;
	public UpdateCommand() {
		      // ExecuteStaticBatch later reads the option named by Options3 and compares it with
		      // "BULK" to decide whether a single matched row still goes through the staging
		      // table.
		      this.Options3 = DbOptions.UpdateOptimizationBehavior;
    }
	/// <summary>
	/// ExecutionMode comes from binding: 0 hands off to the base class, 1 stages all key rows for
	/// one bulk UPDATE, and any other value updates row by row. In modes 1 and 2, the key result
	/// set is opened here and consumed by the executor it is passed to.
	/// </summary>
	protected internal override IResultSet ExecuteStatement() {
		      if (this.ExecutionMode == 0) {
        		// In mode 0 no key rows are queried and no per-row statements are built here.
        		return base.GetParameters2();
    		}
        // Declared outside the try block so the finally block can close the result set no matter
        // which branch opened it or whether the executor throws.
        IResultSet keyRows = null;
        try {
            if (this.hasColumnValueExpressions) {
                // Column or formula SET values need per-row data, so the query selects those
                // values ahead of the key columns in the same rows.
                keyRows = this.QueryKeyAndSourceRows();
                if (this.ExecutionMode == 1) {
                    return this.ExecuteDynamicBatch(keyRows);
                }
                // Null means there is no row already read ahead; UpdateRowsWithValuesByKey reads
                // every row from keyRows itself.
                return this.UpdateRowsWithValuesByKey(keyRows, null);
            }
            else {
                keyRows = this.QueryKeyRows();
                if (this.ExecutionMode == 1) {
                    return this.ExecuteStaticBatch(keyRows);
                }
                // Literal SET values only: one UPDATE per key row, with the literal assignments
                // repeated and the key values in the WHERE clause.
                return this.UpdateRowsByKey(keyRows, null);
            }
        }
        finally {
            if (keyRows != null) {
                keyRows.Close();
            }
        }
    }
	/// <summary>
	/// Runs the base checks first. It then rejects an UPDATE when the command is initialized and
	/// the connection's HasPermission returns false for ProviderFeature.S.
	/// </summary>
	protected internal override void OnPreValidate() {
		      base.OnPreValidate();
        if (this.IsInitialized && !this.ParentConnection.HasPermission(ProviderFeature.S) && this.Parser.GetUpdate() != null) {
            throw ErrorFactory.N("UpdateStatement", "The provider does not allow the \"{0}\" operation.", "UPDATE");
        }
    }
	/// <summary>
	/// Binding order matters here. The rebind and rewrites come first because a rewrite replaces
	/// Table with the source table, and every later check and the mode choice use that table. With
	/// query passthrough enabled, none of this runs.
	/// </summary>
	protected internal override void BindAndResolve() {
		      if (this.ParentConnection.IsQueryPassthroughEnabled()) {
        		return;
    		}
    		this.RebindIfNeeded();
    		if (this.ApplyRewrites()) {
    		    this.Table = this.GetSourceTable();
    		}
    		// The second argument supplies a fallback list holding only "ReadOnly".
    		// ValidateUpdateColumns recognizes "ReadOnly", "Nullable" and "NotExists"; other
    		// entries have no effect there.
    		string[] columns = this.ParentConnection.GetStringOptions(DbOptions.ValidateUpdateColumns, new string[]
    		{
    		    "ReadOnly"
    		});
    		// This and the next two checks are skipped when GetCommandState().j() returns true.
    		// ResolvedSources must be filled by GetResolvedSources before the validator reads it.
    		if (!this.ParentConnection.GetCommandState().j() && columns != null && columns.Length != 0) {
    		    this.GetResolvedSources();
    		    UpdateCommand.ValidateUpdateColumns(this.ParentConnection, this.Parser.GetUpdate(), this.ResolvedSources, columns);
    		}
    		if (!this.ParentConnection.GetCommandState().j() && this.TrackPerformance) {
    		    this.IsCancelRequested();
    		}
    		// Value types are checked against column metadata only when a Parameters collection
    		// exists and is empty, that is, when the SET values are literals in the SQL text.
    		if (!this.ParentConnection.GetCommandState().j() && this.ParentConnection.GetBoolOption(DbOptions.ValidateColumnType, false) && this.Parameters != null && this.Parameters.Size() == 0) {
    		    InsertCommand.ValidateValueTypes(this.Parser.GetUpdate(), this.GetColumnInfo(this.GetMetadata()));
    		}
    		// When non-key WHERE columns are disallowed, the WHERE clause is filtered and the
    		// parser replaced if that changed it. The method then returns before ExecutionMode is
    		// assigned, so ExecutionMode keeps its earlier value.
    		if (!this.ParentConnection.GetBoolProperty("AllowNonKeyColumnInWhereClause", true)) {
    		    this.GetResolvedSources();
    		    WhereColumnFilter whereColumnFilter = new WhereColumnFilter(this.ResolvedSources, this.GetSourceTable(), true);
    		    if (whereColumnFilter.Modify(this.Parser)) {
    		        this.ReplaceParser(this.Parser);
    		    }
    		    return;
    		}
    		this.ExecutionMode = this.ResolveInsertMode();
	}
	public override bool ApplyRewrites() {
		      return base.ApplyRewrites();
    }
	public override void NormalizeParser(SqlParser sqlParser) {
		      base.NormalizeParser(sqlParser);
    }
	/// <summary>
	/// For an UPDATE, this is true when the statement takes its values from a SELECT (UPDATE ...
	/// SELECT form), mirroring the insert-from-select case of the base class.
	/// </summary>
	protected internal override bool IsInsertFromSelect() {
		      return this.Parser != null && this.Parser.GetUpdate() != null && this.Parser.GetUpdate().GetSelect() != null;
    }
	/// <summary>
	/// Returns the table of the UPDATE's SELECT source, or null when the statement has no such
	/// SELECT.
	/// </summary>
	protected internal override SqlTable GetSelectTable() {
		      if (this.Parser != null && this.Parser.GetUpdate() != null && this.Parser.GetUpdate().GetSelect() != null) {
        		return this.Parser.GetUpdate().GetSelect().GetTable();
    		}
    		return null;
    }
	/// <summary>
	/// True when the BatchOperationMode option passes StringUtil.TL against "General", or the bulk
	/// operation modes for this statement pass StringUtil.TA against "BULK_UPDATE".
	/// GetModeForStatement checks "General" separately before calling this.
	/// </summary>
	protected internal override bool UsesBatchMode() {
		      return StringUtil.TL("General", this.ParentConnection.GetDbOptionString(DbOptions.BatchOperationMode)) || StringUtil.TA(this.ParentConnection.GetBulkOperationModes(this.Parser.GetStatement()), "BULK_UPDATE");
    }
	/// <summary>
	/// Produces "UPDATE &lt;table&gt; (&lt;list&gt;) (SELECT &lt;list&gt; FROM &lt;staging
	/// table&gt;)". The same list text appears in both places, so each target column lines up with
	/// the staging column of the same name. The list is the SET columns as built by SqlBuilder,
	/// followed by each parameter column in brackets. For SET Name with key Id, the list ends in ",
	/// [Id]".
	/// </summary>
	protected internal override string BuildInsertFromTemp(SqlCollection<SqlColumn> columns, ColumnInfo[] parameterColumns) {
		      SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        string text = sqlBuilder.BuildColumns(columns);
        SqlStringBuilder sqlStringBuilder = new SqlStringBuilder(text);
        foreach (ColumnInfo columnInfo in parameterColumns)
        {
            sqlStringBuilder.OGI(", [");
            // A column's alias is used unless StringUtil.Nm holds for it; otherwise the column
            // name is used. The same choice is made for key entries in FillStaticParameters, so
            // the staged column names match.
            sqlStringBuilder.OGI((!StringUtil.Nm(columnInfo.GetColumnAlias())) ? columnInfo.GetColumnAlias() : columnInfo.GetColumnName());
            sqlStringBuilder.OGI("]");
        }
        text = sqlStringBuilder.ToString();
        sqlStringBuilder.C(0);
        string tableText = sqlBuilder.BuildTable(this.Table);
        // The staging table name comes from SqlUtilities.BuildTempTable applied to the same Table
        // that ExecuteStaticBatch and ExecuteDynamicBatch passed to CreateTable.
        sqlStringBuilder.OGI("UPDATE ").OGI(tableText).OGI(" (").OGI(text).OGI(") (SELECT ").OGI(text).OGI(" FROM ").OGI(sqlBuilder.BuildTable(SqlUtilities.BuildTempTable(this.Table))).OGI(")");
        return sqlStringBuilder.ToString();
    }
	/// <summary>
	/// Returns 0 (no key lookup here), 1 (staged bulk update) or 2 (one keyed UPDATE per row). The
	/// checks run in order, and the first that returns decides the mode.
	/// </summary>
	protected internal override int GetModeForStatement(IDataMetadata mdm, SqlStatement parsedStatement) {
		      // A missing table or a table name that fails the StringUtil.Nm test gives mode 0.
		      if (this.Table == null || StringUtil.Nm(this.Table.GetName())) {
        		return 0;
    		}
    		// When updates without a key are allowed, mode 0 is chosen unless the WHERE clause
    		// contains an IN comparison and "in" is not a reserved keyword. Only then does an IN
    		// filter still go through key selection.
    		if (this.ParentConnection.GetBoolOption(DbOptions.AllowUpdatesWithoutKey, false)) {
    		    if (this.ParentConnection.IsReservedKeyword("in") || !this.ContainsInCriteria(parsedStatement.GetCriteria())) {
    		        return 0;
    		    }
    		}
    		// If the connection's query evaluation reports result info 0 for this
    		// create/update/delete statement, mode 0 is chosen.
    		IQueryEvaluationResult queryEvaluationResult = this.ParentConnection.GetQueryEvaluation().CanExecuteCUD(new SQLQuery(this.Parser, this.Options, null, null));
    		if (queryEvaluationResult.GetResultInfo() == 0) {
    		    return 0;
    		}
    		SqlUpdateStatement update = this.Parser.GetUpdate();
    		if (update != null) {
    		    SqlCollection<SqlColumn> columns = update.GetColumns();
    		    if (columns != null) {
    		        // Scans the SET list. Column and formula values set the flag and the scan goes
    		        // on. A subquery value ends the method with mode 0, even if the flag was
    		        // already set by an earlier column.
    		        for (int i = 0; i < columns.Size(); i++) {
    		            SqlExpression valueExpr = columns.Get(i).GetValueExpr();
    		            if (valueExpr is SqlGeneralColumn || valueExpr is SqlFormulaColumn) {
    		                this.hasColumnValueExpressions = true;
    		                continue;
    		            }
    		            if (valueExpr is SqlSubQueryExpression) {
    		                return 0;
    		            }
    		        }
    		    }
    		}
    		// Columns whose extra info under ValidInWhereName passes StringUtil.Tx are collected
    		// as extra WHERE columns allowed next to the keys.
    		SqlCollection<SqlColumn> keys = this.GetKeyColumns();
    		SqlCollection<SqlColumn> whereColumns = new SqlCollection<SqlColumn>();
    		foreach (ColumnInfo columnInfo in this.GetColumnInfo(mdm)) {
    		    string columnName = columnInfo.GetColumnName();
    		    if (StringUtil.Tx(columnInfo.GetExtraInfo(UpdateCommand.ValidInWhereName), false)) {
    		        whereColumns.Add(new SqlGeneralColumn(columnName, columnName));
    		    }
    		}
    		SqlConditionNode criteria = parsedStatement.GetCriteria();
    		// Literal SET values with a WHERE made only of AND-joined equalities on every key
    		// (plus allowed extra columns) can run as written. The key criteria are validated and
    		// mode 0 is returned. Example: keys {Id} and WHERE Id = 5 gives 0; WHERE Name = 'x'
    		// falls through.
    		if (!this.hasColumnValueExpressions && this.IsKeyOnlyCriteria(criteria, keys, whereColumns)) {
    		    this.GetResolvedSources();
    		    UpdateCommand.ValidateKeyCriteria(this.Parser.GetUpdate(), this.ResolvedSources);
    		    return 0;
    		}
    		// "General" batch mode gives per-row mode 2, even though UsesBatchMode would also
    		// report true for it.
    		if (StringUtil.TL("General", this.ParentConnection.GetDbOptionString(DbOptions.BatchOperationMode))) {
    		    return 2;
    		}
    		// Only a "BULK_UPDATE" bulk mode reaches staged mode 1; everything else ends in mode
    		// 2.
    		if (this.UsesBatchMode()) {
    		    return 1;
    		}
    		return 2;
    }
	/// <summary>
	/// Zero means the limit has not been resolved yet. If the resolved value is itself 0, it is
	/// resolved again on the next call.
	/// </summary>
	protected internal override int GetCachedLimit() {
		      if (this.BatchLimit == 0) {
        		this.BatchLimit = BatchWriteValidator.ResolveNullFlags(this.ParentConnection, 2);
    		}
    		return this.BatchLimit;
    }
	/// <summary>
	/// The IColumnCollector comes from the session's type registry and receives the metadata and
	/// this command. Its answer is cached in keyColumns, so later calls do not see metadata
	/// changes.
	/// </summary>
	protected internal virtual SqlCollection<SqlColumn> GetKeyColumns() {
		      if (this.keyColumns == null) {
        		IColumnCollector columnCollector = (IColumnCollector)this.Session.GetTypeValue(typeof(IColumnCollector));
        		this.keyColumns = columnCollector.CollectColumns(this.GetMetadata(), this);
    		}
    		return this.keyColumns;
    }
	/// <summary>
	/// The given columns become the SET list of the parser's UPDATE, and the criteria are cleared.
	/// Callers append their own " WHERE ..." for each key row.
	/// </summary>
	protected internal virtual string BuildUpdateSql(SqlCollection<SqlColumn> keyColumns) {
		      SqlUpdateStatement update = this.GetParser().GetUpdate();
        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        sqlBuilder.SetUpdateStatement(update);
        sqlBuilder.SetUpdateColumns(keyColumns);
        sqlBuilder.SetCriteria(null);
        return sqlBuilder.Build();
    }
	/// <summary>
	/// Builds "SELECT &lt;columns&gt; FROM &lt;source&gt; [WHERE &lt;original criteria&gt;]". The
	/// source is the UPDATE's FROM clause when it has entries, else Table. The original WHERE is
	/// reused as is, so the statement's own parameters still bind. An empty column list throws
	/// because no key exists to address rows.
	/// </summary>
	protected internal virtual string BuildKeySelectSql(SqlCollection<SqlColumn> columns) {
		      if (columns.Size() == 0) {
        		throw new Exception("This update, delete or upsert operation requires a primary key.");
    		}
    		SqlConditionNode criteria = this.GetParser().GetStatement().GetCriteria();
    		SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
    		sqlSelectStatement.SetColumns(columns);
    		SqlUpdateStatement update = this.Parser.GetUpdate();
    		if (update != null && update.GetFromClause() != null && update.GetFromClause().Size() > 0) {
    		    sqlSelectStatement.SetTables(update.GetFromClause());
    		}
    		else {
    		    sqlSelectStatement.SetTable(this.Table);
    		}
    		if (criteria != null) {
    		    sqlSelectStatement.SetCriteria(criteria);
    		}
    		SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
    		sqlBuilder.SetStatement(sqlSelectStatement);
    		return sqlBuilder.Build();
    }
	/// <summary>
	/// Walks the condition tree depth-first through both sides of each SqlCondition. It is true as
	/// soon as any SqlCriteria leaf uses the IN operator.
	/// </summary>
	private bool ContainsInCriteria(SqlExpression expression) {
		      if (expression is SqlCondition) {
        		SqlCondition sqlCondition = (SqlCondition)expression;
        		if (this.ContainsInCriteria(sqlCondition.GetLeft()))
            		return true;
        		if (this.ContainsInCriteria(sqlCondition.GetRight()))
            		return true;
    		} else if (expression is SqlCriteria && ((SqlCriteria)expression).GetOperator() == ComparisonType.IN) {
        		return true;
    		}
    		return false;
    }
	/// <summary>
	/// Runs the key-only selection built by BuildKeyQuery, which may take the key values straight
	/// from an IN list or subquery.
	/// </summary>
	private IResultSet QueryKeyRows() {
		      UpdateCommand.ParsedQuery parsedQuery = this.BuildKeyQuery();
        return this.ExecuteSingle(parsedQuery.Parser(), parsedQuery.Parameters());
    }
	/// <summary>
	/// The select list holds the column and formula SET values in SET order, then every key column
	/// qualified with its table. UpdateRowsWithValuesByKey and ExecuteDynamicBatch rely on this
	/// order: the leading values fill SET placeholders and the trailing ones become key conditions.
	/// </summary>
	private IResultSet QueryKeyAndSourceRows() {
		      SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
        SqlCollection<SqlColumn> columns = this.Parser.GetStatement().GetColumns();
        for (int i = 0; i < columns.Size(); i++) {
            SqlExpression valueExpr = columns.Get(i).GetValueExpr();
            if (valueExpr is SqlGeneralColumn) {
                selectColumns.Add((SqlGeneralColumn)valueExpr);
            }
            else if (valueExpr is SqlFormulaColumn) {
                selectColumns.Add((SqlFormulaColumn)valueExpr);
            }
        }
        foreach (ColumnInfo columnInfo in this.GetColumnInfo(this.GetMetadata()))
        {
            string columnName = columnInfo.GetColumnName();
            if (columnInfo.GetIsKey()) {
                SqlTable sqlTable = this.FindTableForColumn(columnInfo);
                // A key column whose table cannot be found among the statement's tables cannot be
                // qualified, so the query is refused.
                if (sqlTable == null) {
                    throw ErrorFactory.N("Update", "The table [{0}] does not exist.", columnInfo.GetTableName());
                }
                selectColumns.Add(new SqlGeneralColumn(sqlTable, columnName, columnName));
            }
        }
        string sql = this.BuildKeySelectSql(selectColumns);
        return this.ExecuteSingle(SqlParser.Parse(sql), this.Parameters);
    }
	/// <summary>
	/// Searches every FROM entry in order when the UPDATE has a FROM clause, and returns the first
	/// match. Otherwise it searches only Table.
	/// </summary>
	private SqlTable FindTableForColumn(ColumnInfo fkCol) {
		      SqlCollection<SqlTable> fromClause = this.Parser.GetUpdate().GetFromClause();
        if (fromClause != null && fromClause.Size() > 0) {
            for (int i = 0; i < fromClause.Size(); i++) {
                SqlTable sqlTable = this.FindTable(fromClause.Get(i), fkCol);
                if (sqlTable != null)
                    return sqlTable;
            }
        }
        else {
            return this.FindTable(this.Table, fkCol);
        }
        return null;
    }
	/// <summary>
	/// Depth-first search. The table itself is compared by name with StringUtil.TL against the
	/// column's table name, then the join chain, then the nested join. The first match wins.
	/// </summary>
	private SqlTable FindTable(SqlTable sqlTable, ColumnInfo fkCol) {
		      if (sqlTable == null)
	    	    return null;
    		if (StringUtil.TL(sqlTable.GetName(), fkCol.GetTableName()))
        		return sqlTable;
    		SqlJoin join = sqlTable.GetJoin();
    		SqlTable foundTable;
    		if (join != null && join.GetTable() != null) {
        		foundTable = this.FindTable(join.GetTable(), fkCol);
        		if (foundTable != null)
            		return foundTable;
    		}
    		if (sqlTable.GetNestedJoin() != null) {
        		foundTable = this.FindTable(sqlTable.GetNestedJoin(), fkCol);
        		if (foundTable != null)
            		return foundTable;
    		}
    		return null;
    }
	private UpdateCommand.ParsedQuery BuildKeyQuery() {
		      SqlCollection<SqlColumn> keys = this.GetKeyColumns();
        SqlConditionNode criteria = this.Parser.GetStatement().GetCriteria();
        // Shortcut for a WHERE that is exactly "<column> IN (...)" on the only key column: the key
        // values come from the IN list or subquery instead of a scan of the target table. Any
        // other shape falls back to the generic key select.
        if (criteria != null && criteria is SqlCriteria && ((SqlCriteria)criteria).GetLeft() is SqlGeneralColumn && ((SqlCriteria)criteria).GetOperator() == ComparisonType.IN) {
            SqlCriteria sqlCriteria = (SqlCriteria)criteria;
            SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)sqlCriteria.GetLeft();
            if (keys.Size() == 1 && StringUtil.TL(sqlGeneralColumn.GetColumnName(), keys.Get(0).GetColumnName()))
            {
                string columnName = keys.Get(0).GetColumnName();
                SqlExpression right = sqlCriteria.GetRight();
                if (right is SqlExpressionList) {
                    return this.BuildValuesKeyQuery((SqlExpressionList)right, columnName);
                }
                if (right is SqlSubQueryExpression) {
                    return this.BuildSubQueryKeyQuery((SqlSubQueryExpression)right, columnName);
                }
            }
        }
        return new UpdateCommand.ParsedQuery(SqlParser.Parse(this.BuildKeySelectSql(keys)), this.Parameters);
    }
	/// <summary>
	/// Turns the IN list into a derived VALUES table named "VALUES_DERIVED_TABLE" with the target
	/// table's catalog, schema and alias, and selects its single key column. For Id IN (1, 2, 3),
	/// the rows 1, 2 and 3 come back without reading the table.
	/// </summary>
	private UpdateCommand.ParsedQuery BuildValuesKeyQuery(SqlExpressionList sel, string key) {
		      SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
        SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
        // The list items are copied one by one, in order, into a fresh SqlCollection for the
        // VALUES table.
        using (IEnumerator<SqlExpression> enumerator = ((IEnumerable<SqlExpression>)sel.GetExprList()).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                SqlExpression item = enumerator.Current;
                values.Add(item);
            }
        }
        SqlCollection<SqlExpression> valueColumns = new SqlCollection<SqlExpression>();
        valueColumns.Add(new SqlGeneralColumn(key));
        SqlTableValues tableValue = new SqlTableValues("VALUES_DERIVED_TABLE", this.Table.GetAlias(), values, valueColumns);
        SqlTable table = SqlTable.CreateBuilder(this.Table.GetCatalog(), this.Table.GetSchema(), "VALUES_DERIVED_TABLE").SetAlias(this.Table.GetAlias()).SetJoin(null).SetNestedJoin(null).SetQuery(null).SetTableValueFunction(tableValue).Build();
        SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
        selectColumns.Add(new SqlGeneralColumn(table, key));
        sqlSelectStatement.SetTable(table);
        sqlSelectStatement.SetColumns(selectColumns);
        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        sqlBuilder.SetStatement(sqlSelectStatement);
        return new UpdateCommand.ParsedQuery(SqlParser.Parse(sqlBuilder.Build()), this.Parameters);
    }
	/// <summary>
	/// Wraps the IN subquery as a nested table aliased with the target table's name and selects one
	/// column built from the first subquery column's alias and the key name. A subquery with no
	/// columns is refused.
	/// </summary>
	private UpdateCommand.ParsedQuery BuildSubQueryKeyQuery(SqlSubQueryExpression subQuery, string key) {
		      SqlQueryStatement query = subQuery.GetQuery();
        SqlCollection<SqlColumn> columns = subQuery.GetQuery().GetColumns();
        if (columns == null || columns.Size() == 0) {
            throw ErrorFactory.N("Core", "There should be at least one column for the IN criteria.", new object[0]);
        }
        SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
        SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
        selectColumns.Add(new SqlGeneralColumn(columns.Get(0).GetAlias(), key));
        sqlSelectStatement.SetColumns(selectColumns);
        SqlTable table = SqlTable.CreateNestedQueryBuilder(query).SetAlias(this.Table.GetName()).Build();
        sqlSelectStatement.SetTable(table);
        // Only parameters that the subquery itself references are passed on, each looked up with
        // HashUtil.N. An unresolved name throws unless AllowUserVariables is true, in which case
        // it is skipped.
        QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
        SqlCollection<SqlValueExpression> parameterList = query.GetParameterList();
        if (parameterList != null) {
            foreach (SqlValueExpression sqlValueExpression in parameterList)
            {
                if (sqlValueExpression.IsParameter()) {
                    QueryParameter queryParameter = HashUtil.N(this.Parameters, sqlValueExpression.GetParameterName());
                    if (queryParameter == null) {
                        if (!this.Session.GetBoolProperty("AllowUserVariables", false)) {
                            throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", sqlValueExpression.GetParameterName()));
                        }
                    }
                    else {
                        queryParameterCollection.Add(queryParameter);
                    }
                }
            }
        }
        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        string sql = sqlBuilder.Build((SqlStatement)sqlSelectStatement);
        return new UpdateCommand.ParsedQuery(SqlParser.Parse(sql), queryParameterCollection);
    }
	/// <summary>
	/// Applies to plain UPDATE and DELETE only; SELECT-based forms and null inputs are skipped. A
	/// statement without a WHERE clause throws error 405. So does one whose table's column set
	/// counts no entries with B(i), or has one for which y fails on its name.
	/// </summary>
	private static void ValidateKeyCriteria(SqlStatement parsedStatement, KeyValueMap<string, ColumnSet> tableMetadataDictionary) {
		      if (parsedStatement == null || tableMetadataDictionary == null)
      			return;
    		bool isUpdateFromSelect = parsedStatement is SqlUpdateStatement && ((SqlUpdateStatement)parsedStatement).GetSelect() != null;
    		bool isDeleteFromSelect = parsedStatement is SqlDeleteStatement && ((SqlDeleteStatement)parsedStatement).GetSelect() != null;
    		if (isUpdateFromSelect || isDeleteFromSelect)
        		return;
    		if (parsedStatement is SqlUpdateStatement || parsedStatement is SqlDeleteStatement) {
        		ColumnSet tableColumns = tableMetadataDictionary.N(parsedStatement.GetTableName().ToLower());
        		if (parsedStatement.GetCriteria() != null) {
            		int keyCount = 0;
            		bool allKeysKnown = true;
            		for (int i = 0; i < tableColumns.t(); i++) {
                		if (tableColumns.B(i)) {
                    		keyCount++;
                    		string columnName = tableColumns.g(i);
                    		if (!tableColumns.y(columnName)) {
                        		allKeysKnown = false;
                        		break;
                    		}
                		}
            		}
            		if (keyCount == 0 || !allKeysKnown) {
                		throw ErrorCodes.N(405);
            		}
            		return;
        		}
        		throw ErrorCodes.N(405);
    		}
    }
	/// <summary>
	/// Per-column checks on a plain UPDATE, driven by the option list. SELECT-based updates, null
	/// inputs and tables without resolved metadata are skipped. Only checks named in the list run,
	/// and the first failing SET column throws.
	/// </summary>
	private static void ValidateUpdateColumns(ODataConnection2 conn, SqlUpdateStatement updateStmnt, KeyValueMap<string, ColumnSet> tableMetadataDictionary, string[] columns) {
		      if (updateStmnt == null || tableMetadataDictionary == null)
        		return;
    		if (updateStmnt.GetSelect() != null)
        		return;
    		ColumnSet tableColumns = tableMetadataDictionary.N(updateStmnt.GetTableName().ToLower());
    		if (tableColumns == null)
        		return;
    		bool checkReadOnly = StringUtil.TE(columns, "ReadOnly") > -1;
    		bool checkNullable = StringUtil.TE(columns, "Nullable") > -1;
    		bool checkNotExists = StringUtil.TE(columns, "NotExists") > -1;
    		foreach (SqlColumn sqlColumn in updateStmnt.GetColumns())
    		{
    		    bool exists = tableColumns.y(sqlColumn.GetColumnName());
    		    // A read-only column is refused unless the connection property
    		    // "allowreadonlycolumnsinupdate" is true.
    		    if (checkReadOnly && exists && tableColumns.C(sqlColumn.GetColumnName()) && !conn.GetBoolProperty("allowreadonlycolumnsinupdate", false)) {
    		        throw ErrorFactory.N("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", sqlColumn.GetColumnName());
    		    }
    		    // The nullable check compares the evaluated SET value with
    		    // SqlValue.GetNullValueInstance() and applies only to columns for which o returns
    		    // false.
    		    if (checkNullable && exists && !tableColumns.o(sqlColumn.GetColumnName()) && sqlColumn.GetValueExpr().Evaluate() == SqlValue.GetNullValueInstance()) {
    		        throw ErrorFactory.N("NullableException", "Column [{0}] could not be updated. This column can`t be null.", sqlColumn.GetColumnName());
    		    }
    		    if (checkNotExists && !exists) {
    		        throw ErrorFactory.N("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", sqlColumn.GetColumnName());
    		    }
    		}
    }
	/// <summary>
	/// A non-condition node counts as a leaf and passes. Every SqlCondition in the tree must use
	/// the given operator, so "A = 1 AND (B = 2 OR C = 3)" fails for And.
	/// </summary>
	private static bool UsesOnlyLogicalOperator(SqlExpression exp, SqlLogicalOperator logicOperator) {
		      if (!(exp is SqlCondition)) {
        		return true;
    		}
    		SqlCondition sqlCondition = (SqlCondition)exp;
    		if (sqlCondition.GetLogicOp() != logicOperator) {
        		return false;
    		}
    		return UpdateCommand.UsesOnlyLogicalOperator(sqlCondition.GetLeft(), logicOperator) && UpdateCommand.UsesOnlyLogicalOperator(sqlCondition.GetRight(), logicOperator);
    }
	/// <summary>
	/// Every SqlCriteria leaf under the conditions must use the given comparison; other node types
	/// pass. "Id = 1 AND Age &gt; 3" fails for EQUAL.
	/// </summary>
	private static bool UsesOnlyComparison(SqlExpression exp, ComparisonType comparisonType) {
		      if (exp is SqlCondition) {
        		SqlCondition sqlCondition = (SqlCondition)exp;
        		if (!UpdateCommand.UsesOnlyComparison(sqlCondition.GetLeft(), comparisonType) || !UpdateCommand.UsesOnlyComparison(sqlCondition.GetRight(), comparisonType)) {
            		return false;
        		}
    		}
    		else if (exp is SqlCriteria && ((SqlCriteria)exp).GetOperator() != comparisonType) {
        		return false;
    		}
    		return true;
    }
	/// <summary>
	/// True when the WHERE clause is only AND-joined equalities that name every key column plus
	/// nothing but allowed extra columns. With keys {Id} and extras {Region}, "Id = 1 AND Region =
	/// 'x'" gives 1 + 1 == 2, which is true. "Id = 1 AND Name = 'y'" gives 1 + 0 against 2, which
	/// is false. With no keys, any AND/equality clause passes.
	/// </summary>
	private bool IsKeyOnlyCriteria(SqlConditionNode whereClause, SqlCollection<SqlColumn> keyColumns, SqlCollection<SqlColumn> nonKeyColumns) {
		      if (!UpdateCommand.UsesOnlyLogicalOperator(whereClause, SqlLogicalOperator.And))
        		return false;
    		if (!UpdateCommand.UsesOnlyComparison(whereClause, ComparisonType.EQUAL))
    		    return false;
    		if (keyColumns.Size() == 0)
        		return true;
    		ItemList2<SqlColumn> criteriaColumns = ColumnSetResolver.C(whereClause);
    		if (criteriaColumns == null || criteriaColumns.Ux() == 0)
        		return false;
    		// Names are lower-cased, so the same column used twice, or with different casing,
    		// counts once in the final total.
    		KeyValueMap<string, SqlColumn> criteriaByName = new KeyValueMap<string, SqlColumn>();
    		using (ItemEnumerator<SqlColumn> enumerator = criteriaColumns.A())
    		{
    		    while (enumerator.MoveNext())
    		    {
    		        SqlColumn current = enumerator.get_Current();
    		        string columnName = current.GetColumnName();
    		        criteriaByName.N(columnName.ToLower(), current);
    		    }
    		}
    		foreach (SqlColumn keyColumn in keyColumns)
    		{
    		    if (!criteriaByName.ContainsKey(keyColumn.GetColumnName().ToLower()))
    		        return false;
    		}
    		int nonKeyCount = 0;
    		foreach (SqlColumn nonKeyColumn in nonKeyColumns)
    		{
    		    if (criteriaByName.ContainsKey(nonKeyColumn.GetColumnName().ToLower()))
    		        nonKeyCount++;
    		}
    		// The comparison uses the number of distinct criteria names, so any column that is
    		// neither a key nor an allowed extra makes the totals differ.
    		return keyColumns.Size() + nonKeyCount == criteriaByName.B();
    }
	/// <summary>
	/// Builds the staging table layout: non-key table columns that appear in the SET list (matched
	/// with StringUtil2.f), in table metadata order, followed by all key columns. The key columns
	/// are appended with W after the loop.
	/// </summary>
	private ColumnInfo[] GetParameterColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] columnsInfos)
    {
        ItemList2<ColumnInfo> parameterColumns = new ItemList2<ColumnInfo>();
        ItemList2<ColumnInfo> keyColumnInfos = new ItemList2<ColumnInfo>();
        foreach (ColumnInfo columnInfo in columnsInfos)
        {
            if (columnInfo.GetIsKey()) {
                keyColumnInfos.Add(columnInfo);
            }
            else if (columns != null) {
                foreach (SqlColumn sqlColumn in columns) {
                    if (StringUtil2.f(sqlColumn.GetColumnName(), columnInfo.GetColumnName())) {
                        parameterColumns.Add(columnInfo);
                        break;
                    }
                }
            }
        }
        parameterColumns.W(keyColumnInfos);
        return parameterColumns.K(typeof(ColumnInfo));
    }
	/// <summary>
	/// Builds the parameter values shared by every staged row, one per SET column in SET order.
	/// keyOrder maps each lower-cased SET name to its position, then each key column's alias or
	/// name to the positions after them. Example: SET A = 1, B = NULL with key Id maps a→0, b→1,
	/// Id→2; each row then appends its Id text.
	/// </summary>
	private void FillStaticParameters(SqlCollection<SqlColumn> columns, ColumnInfo[] metadata, ArgumentList keyOrder, ObjectList parameters)
    {
        int position = 0;
        if (columns != null) {
            ConverterEngine converter = this.ParentConnection.GetSecondaryAccess();
            foreach (SqlColumn sqlColumn in columns) {
                // A subquery SET value cannot be evaluated into a single parameter, so the whole
                // statement is refused here.
                if (sqlColumn.GetValueExpr() is SqlSubQueryExpression) {
                    throw ErrorFactory.N("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                }
                SqlValue sqlValue = sqlColumn.EvaluateValue();
                if (sqlValue != null) {
                    if (SqlValueType.NULL == sqlValue.GetValueType()) {
                        parameters.Add(BatchWriteValidator.ApplyNullRule(null, this.GetCachedLimit()));
                    }
                    else {
                        parameters.Add(converter.NG(sqlValue.GetOriginalValue()));
                    }
                }
                else {
                    // When EvaluateValue returns null, the literal text "NULL" is used rather than
                    // the null rule applied just above.
                    parameters.Add("NULL");
                }
                keyOrder.S(sqlColumn.GetColumnName().ToLower(), position++);
            }
        }
        if (metadata != null) {
            foreach (ColumnInfo columnInfo in metadata)
            {
                keyOrder.S((!StringUtil.Nm(columnInfo.GetColumnAlias())) ? columnInfo.GetColumnAlias() : columnInfo.GetColumnName(), position++);
            }
        }
    }
	/// <summary>
	/// Like FillStaticParameters, but only literal SET values are written, keyed by their SET index
	/// i. Column and formula entries stay empty, and ExecuteDynamicBatch fills them from each row.
	/// keyOrder uses lower-cased SET names, then key column names (not aliases).
	/// </summary>
	private void FillMixedParameters(SqlCollection<SqlColumn> columns, ColumnInfo[] metadata, ArgumentList keyOrder, ObjectList parameters) {
		      int position = 0;
        if (columns != null) {
            ConverterEngine converter = this.ParentConnection.GetSecondaryAccess();
            for (int i = 0; i < columns.Size(); i++) {
                SqlColumn sqlColumn = columns.Get(i);
                keyOrder.S(sqlColumn.GetColumnName().ToLower(), position++);
                if (!(sqlColumn.GetValueExpr() is SqlGeneralColumn) && !(sqlColumn.GetValueExpr() is SqlFormulaColumn)) {
                    SqlValue sqlValue = sqlColumn.EvaluateValue();
                    if (sqlValue != null) {
                        if (SqlValueType.NULL == sqlValue.GetValueType()) {
                            parameters.K(i, BatchWriteValidator.ApplyNullRule(null, this.GetCachedLimit()));
                        }
                        else {
                            parameters.K(i, converter.NG(sqlValue.GetOriginalValue()));
                        }
                    }
                    else {
                        parameters.K(i, "NULL");
                    }
                }
            }
        }
        if (metadata != null) {
            foreach (ColumnInfo columnInfo in metadata)
            {
                keyOrder.S(columnInfo.GetColumnName(), position++);
            }
        }
    }
	/// <summary>
	/// Drops SET columns whose name matches, with StringUtil2.f, the alias of a key entry in the
	/// given metadata. It returns null both for null input and when nothing is left; UPDATE callers
	/// treat that as an attempt to change only key columns.
	/// </summary>
	private SqlCollection<SqlColumn> RemoveKeyColumns(SqlCollection<SqlColumn> cols, ColumnInfo[] cmetadata) {
		      if (cols == null) {
        		return null;
    		}
    		SqlCollection<SqlColumn> nonKeyColumns = new SqlCollection<SqlColumn>();
    		foreach (SqlColumn sqlColumn in cols) {
    		    string columnName = sqlColumn.GetColumnName();
    		    bool isKey = false;
    		    foreach (ColumnInfo columnInfo in cmetadata) {
    		        isKey = (columnInfo.GetIsKey() && StringUtil2.f(columnName, columnInfo.GetColumnAlias()));
    		        if (isKey) {
    		            break;
    		        }
    		    }
    		    if (!isKey) {
    		        nonKeyColumns.Add(sqlColumn);
    		    }
    		}
    		if (nonKeyColumns.Size() == 0) {
        		return null;
    		}
    		return nonKeyColumns;
    }
	/// <summary>
	/// Copies every key row into a staging table created from GetParameterColumns, then runs one
	/// UPDATE from that table. Every staged row carries the same literal SET values followed by its
	/// own key values. The staging table is dropped and the bulk manager reset on every exit.
	/// </summary>
	private IResultSet ExecuteStaticBatch(IResultSet rs) {
		      BulkRowsManager bulkRows = this.ParentConnection.GetConnectionSettings();
        IResultSet result;
        try {
            ColumnInfo[] metadata = rs.GetMetadata();
            SqlCollection<SqlColumn> updateColumns;
            // With AllowUpdateKeys the SET list is used whole; otherwise key columns found in the
            // result set's metadata are removed first.
            if (this.ParentConnection.GetBoolOption(DbOptions.AllowUpdateKeys, false)) {
                updateColumns = this.GetParser().GetStatement().GetColumns();
            }
            else {
                updateColumns = this.RemoveKeyColumns(this.GetParser().GetStatement().GetColumns(), metadata);
                if (this.GetParser().GetStatementType() == StatementType.UPDATE && updateColumns == null) {
                    throw ErrorFactory.N("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            ColumnInfo[] parameterColumns = this.GetParameterColumns(updateColumns, this.ParentConnection.GetColumns(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName()));
            bulkRows.CreateTable(this.Table, parameterColumns);
            ConverterEngine converter = this.ParentConnection.GetSecondaryAccess();
            ArgumentList keyOrder = new ArgumentList();
            ObjectList parameters = new ObjectList();
            this.FillStaticParameters(updateColumns, metadata, keyOrder, parameters);
            ItemList2<object> rowValues = new ItemList2<object>();
            int rowCount = 0;
            while (rs.Next())
            {
                rowValues.Clear();
                DataRow2 row = DefaultSourceFactory.CreateDefaultSource();
                row.DI(true);
                // Each row starts from a clone of the shared SET values and appends its key values
                // in result-set order, matching the key positions recorded in keyOrder.
                ObjectList rowParameters = (ObjectList)parameters.Clone();
                for (int j = 0; j < rs.GetColumnCount(); j++) {
                    object value = rs.GetValue(j);
                    rowValues.Add(value);
                    string text = converter.NG(value);
                    rowParameters.Add(text);
                }
                row.DY(keyOrder);
                row.Dn(rowParameters);
                bulkRows.InsertRow(this.Table, row);
                rowCount++;
            }
            if (rowCount == 0) {
                // No matching rows means nothing to update, so an empty result with a count of 0
                // is returned.
                result = new ResultFactory(this.ParentConnection, null).H(0).W();
            }
            else {
                bool isBulk = StringUtil.TL(this.ParentConnection.GetDbOptionString(this.Options3), "BULK");
                // The loop above already moved past the only row, so its values are handed over as
                // updatedValues; UpdateRowsByKey then updates it with a keyed UPDATE. The staging
                // table is dropped here and again in the finally block.
                if (rowCount == 1 && !isBulk)
                {
                    bulkRows.DropTable(this.Table);
                    result = this.UpdateRowsByKey(rs, rowValues);
                }
                else {
                    string sql = this.BuildInsertFromTemp(updateColumns, metadata);
                    result = this.ExecuteStagedBatch(SqlParser.Parse(sql), null);
                }
            }
        }
        finally {
            bulkRows.DropTable(this.Table);
            bulkRows.Reset();
        }
        return result;
    }
	/// <summary>
	/// Staged variant for SET values taken from columns or formulas. Key metadata comes from the
	/// table's column list rather than from the result set. Each staged row mixes the shared
	/// literal values with that row's selected values and keys.
	/// </summary>
	private IResultSet ExecuteDynamicBatch(IResultSet rs) {
		      BulkRowsManager bulkRows = this.ParentConnection.GetConnectionSettings();
        IResultSet result;
        try {
            ColumnInfo[] columns = this.ParentConnection.GetColumns(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName());
            ColumnInfo[] keyColumnInfos = this.GetKeyColumnInfos(columns);
            SqlCollection<SqlColumn> updateColumns;
            if (this.ParentConnection.GetBoolOption(DbOptions.AllowUpdateKeys, false)) {
                updateColumns = this.GetParser().GetStatement().GetColumns();
            }
            else {
                updateColumns = this.RemoveKeyColumns(this.GetParser().GetStatement().GetColumns(), keyColumnInfos);
                if (this.GetParser().GetStatementType() == StatementType.UPDATE && updateColumns == null) {
                    throw ErrorFactory.N("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            ColumnInfo[] parameterColumns = this.GetParameterColumns(updateColumns, columns);
            bulkRows.CreateTable(this.Table, parameterColumns);
            ConverterEngine converter = this.ParentConnection.GetSecondaryAccess();
            ArgumentList keyOrder = new ArgumentList();
            ObjectList parameters = new ObjectList();
            // Sizes the list to one entry per remaining SET column plus one per key, so
            // FillMixedParameters can write its literals by SET index.
            parameters.S(updateColumns.Size() + keyColumnInfos.Length);
            this.FillMixedParameters(updateColumns, keyColumnInfos, keyOrder, parameters);
            ItemList2<object> rowValues = new ItemList2<object>();
            int rowCount = 0;
            while (rs.Next())
            {
                rowValues.Clear();
                DataRow2 row = DefaultSourceFactory.CreateDefaultSource();
                row.DI(true);
                ObjectList rowParameters = (ObjectList)parameters.Clone();
                // slot walks the clone, skipping entries already holding a literal. Each selected
                // value goes to the next empty entry, so values fill the column/formula gaps in
                // SET order, then the key entries. Example: SET A = 1, B = C with key Id gives
                // [lit, empty, empty], filled as [lit, c, id].
                int slot = 0;
                for (int j = 0; j < rs.GetColumnCount(); j++) {
                    object value = rs.GetValue(j);
                    rowValues.Add(value);
                    string text = converter.NG(value);
                    object item;
                    for (item = rowParameters.W(slot); item != null; item = rowParameters.W(slot)) {
                        slot++;
                    }
                    rowParameters.K(slot, BatchWriteValidator.ApplyNullRule(text, this.GetCachedLimit()));
                    slot++;
                }
                row.DY(keyOrder);
                row.Dn(rowParameters);
                bulkRows.InsertRow(this.Table, row);
                rowCount++;
            }
            if (rowCount == 0) {
                result = new ResultFactory(this.ParentConnection, null).H(0).W();
            }
            else {
                // Unlike the static path, a single row always switches to the per-row update, with
                // no check of the bulk option.
                if (rowCount == 1) {
                    bulkRows.DropTable(this.Table);
                    result = this.UpdateRowsWithValuesByKey(rs, rowValues);
                }
                else {
                    string sql = this.BuildInsertFromTemp(updateColumns, keyColumnInfos);
                    result = this.ExecuteStagedBatch(SqlParser.Parse(sql), null);
                }
            }
        }
        finally {
            bulkRows.DropTable(this.Table);
            bulkRows.Reset();
        }
        return result;
    }
	/// <summary>
	/// Selects the entries flagged GetIsKey, in metadata order, and returns the array obtained from
	/// a ColumnSet built from them.
	/// </summary>
	private ColumnInfo[] GetKeyColumnInfos(ColumnInfo[] metadata) {
		      ColumnSet keySet = new ColumnSet();
        for (int i = 0; i < metadata.Length; i++) {
            ColumnInfo columnInfo = metadata[i];
            if (columnInfo.GetIsKey()) {
                keySet.g(columnInfo);
            }
        }
        return keySet.N();
    }
	private IResultSet UpdateRowsByKey(IResultSet rs, ItemList2<object> updatedValues) {
		      ColumnInfo[] metadata = rs.GetMetadata();
        SqlCollection<SqlColumn> updateColumns;
        if (this.ParentConnection.GetBoolOption(DbOptions.AllowUpdateKeys, false)) {
            updateColumns = this.Parser.GetStatement().GetColumns();
        }
        else {
            updateColumns = this.RemoveKeyColumns(this.GetParser().GetStatement().GetColumns(), metadata);
            if (this.GetParser().GetStatementType() == StatementType.UPDATE && updateColumns == null) {
                throw ErrorFactory.N("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
            }
        }
        string updateSql = this.BuildUpdateSql(updateColumns);
        int rowsAffected = 0;
        QueryParameterCollection baseParameters = this.Parameters;
        ItemList2<object[]> rows = new ItemList2<object[]>();
        if (updatedValues != null && updatedValues.Ux() > 0) {
            rows.Add(updatedValues.H());
        }
        while (rs.Next())
        {
            object[] values = new object[metadata.Length];
            for (int i = 0; i < metadata.Length; i++) {
                values[i] = rs.GetValue(i);
            }
            rows.Add(values);
        }
        for (int j = 0; j < rows.Ux(); j++) {
            SqlStringBuilder sqlStringBuilder = new SqlStringBuilder(updateSql).OGI(" WHERE ");
            QueryParameterCollection rowParameters = new QueryParameterCollection();
            int parameterIndex = baseParameters.Size() + 1;
            foreach (QueryParameter item in baseParameters)
            {
                rowParameters.Add(item);
            }
            object[] rowValues = rows.VI(j);
            // Each key column is qualified by its table alias, else its table name, else not at
            // all. A null key value becomes "IS NULL" and uses up no parameter number.
            for (int k = 0; k < rs.GetColumnCount(); k++) {
                object obj = rowValues[k];
                if (k > 0) {
                    sqlStringBuilder.OGI(" AND ");
                }
                if (!StringUtil.Nm(metadata[k].GetTableAlias())) {
                    sqlStringBuilder.OGI("[").OGI(BracketEscaper.S(metadata[k].GetTableAlias(), "[", "]")).OGI("].");
                }
                else if (!StringUtil.Nm(metadata[k].GetTableName())) {
                    sqlStringBuilder.OGI("[").OGI(BracketEscaper.S(metadata[k].GetTableName(), "[", "]")).OGI("].");
                }
                sqlStringBuilder.OGI("[").OGI(BracketEscaper.S(metadata[k].GetColumnAlias(), "[", "]")).OGI("]");
                if (obj == null) {
                    sqlStringBuilder.OGI(" IS NULL");
                }
                else {
                    string parameterName = parameterIndex++.ToString();
                    QueryParameter value = new QueryParameter(parameterName, metadata[k].GetDataType(), obj);
                    rowParameters.Add(value);
                    sqlStringBuilder.OGI("=").OGI("@" + parameterName);
                }
            }
            string sql = sqlStringBuilder.ToString();
            IResultSet resultSet = null;
            try
            {
                // Each row's result set is closed in the finally block even if the statement
                // fails, and the failure stops the remaining rows.
                resultSet = this.ExecuteSingle(SqlParser.Parse(sql), rowParameters);
                rowsAffected += resultSet.GetRowsAffected();
            }
            finally
            {
                if (resultSet != null) {
                    resultSet.Close();
                }
            }
        }
        return new ResultFactory(this.ParentConnection, null).H(rowsAffected).W();
    }
	/// <summary>
	/// Per-row update where column and formula SET values become numbered placeholders following
	/// the caller's parameters, while literal assignments stay as written. Each key row then
	/// supplies the placeholder values first, followed by its key values for the WHERE clause.
	/// </summary>
	private IResultSet UpdateRowsWithValuesByKey(IResultSet batchRS, ItemList2<object> updatedValues) {
		      ColumnInfo[] columns = this.ParentConnection.GetColumns(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName());
        ColumnInfo[] metadata = this.GetKeyColumnInfos(columns);
        SqlCollection<SqlColumn> updateColumns;
        if (this.ParentConnection.GetBoolOption(DbOptions.AllowUpdateKeys, false)) {
            updateColumns = this.Parser.GetStatement().GetColumns();
        }
        else {
            updateColumns = this.RemoveKeyColumns(this.GetParser().GetStatement().GetColumns(), metadata);
            if (this.GetParser().GetStatementType() == StatementType.UPDATE && updateColumns == null) {
                throw ErrorFactory.N("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
            }
        }
        ColumnSet tableColumns = new ColumnSet(columns);
        ColumnSet parameterColumns = new ColumnSet();
        QueryParameterCollection baseParameters = this.Parameters;
        int nextParameter = baseParameters.Size() + 1;
        SqlCollection<SqlColumn> assignments = new SqlCollection<SqlColumn>();
        int i = 0;
        while (i < updateColumns.Size())
        {
            SqlColumn sqlColumn = updateColumns.Get(i);
            // For one user parameter, SET B = C, D = E + 1 becomes B = @2, D = @3. The table
            // metadata of B and D is recorded in that order so each value gets its column's data
            // type.
            if (sqlColumn.GetValueExpr() is SqlGeneralColumn || sqlColumn.GetValueExpr() is SqlFormulaColumn) {
                SqlValueExpression valueExpr = new SqlValueExpression("@" + nextParameter, null);
                nextParameter++;
                SqlGeneralColumn item = new SqlGeneralColumn(sqlColumn.GetTable(), sqlColumn.GetColumnName(), sqlColumn.GetAlias(), valueExpr, sqlColumn.HasAlias());
                assignments.Add(item);
                // A SET column missing from the table's metadata (index -1 from d) cannot be
                // typed, so the statement is refused.
                int columnIndex = tableColumns.d(sqlColumn.GetColumnName(), sqlColumn.GetColumnName());
                if (columnIndex == -1) {
                    throw ErrorFactory.N("The column [{0}] does not exist.", sqlColumn.GetColumnName(), new object[0]);
                }
                parameterColumns.g(((ColumnInfoList<ColumnInfo>)tableColumns).f(columnIndex));
            }
            else {
                assignments.Add(sqlColumn);
            }
            i++;
        }
        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        SqlUpdateStatement sqlStatement = new SqlUpdateStatement(null);
        sqlStatement.SetTable(this.Table);
        sqlStatement.SetColumns(assignments);
        string updateSql = sqlBuilder.Build((SqlStatement)sqlStatement);
        // Key metadata is appended after the placeholder columns, so parameterColumns follows the
        // same layout as each selected row: values first, then keys.
        for (i = 0; i < metadata.Length; i++)
        {
            parameterColumns.g(metadata[i]);
        }
        int rowsAffected = 0;
        ItemList2<object[]> rows = new ItemList2<object[]>();
        if (updatedValues != null && updatedValues.Ux() > 0) {
            rows.Add(updatedValues.H());
        }
        while (batchRS.Next())
        {
            object[] values = new object[batchRS.GetMetadata().Length];
            for (int j = 0; j < batchRS.GetMetadata().Length; j++) {
                values[j] = batchRS.GetValue(j);
            }
            rows.Add(values);
        }
        for (int k = 0; k < rows.Ux(); k++) {
            SqlStringBuilder sqlStringBuilder = new SqlStringBuilder(updateSql).OGI(" WHERE ");
            QueryParameterCollection rowParameters = new QueryParameterCollection();
            int parameterIndex = baseParameters.Size() + 1;
            foreach (QueryParameter item2 in baseParameters)
            {
                rowParameters.Add(item2);
            }
            // valueCount is the number of placeholders created above: with one user parameter and
            // next number 4, it is 4 - 1 - 1 = 2. Numbering restarts at the same base for every
            // row, so the names match the placeholders in updateSql.
            int valueCount = nextParameter - baseParameters.Size() - 1;
            object[] rowValues = rows.VI(k);
            for (int l = 0; l < valueCount; l++)
            {
                string parameterName = parameterIndex++.ToString();
                object value = rowValues[l];
                QueryParameter valueParameter = new QueryParameter(parameterName, ((ColumnInfoList<ColumnInfo>)parameterColumns).f(l).GetDataType(), value);
                rowParameters.Add(valueParameter);
            }
            // The remaining positions are keys. They are qualified by table name only, and a null
            // key becomes "IS NULL" without using a parameter number.
            for (int m = valueCount; m < batchRS.GetColumnCount(); m++)
            {
                object obj = rowValues[m];
                if (m > valueCount) {
                    sqlStringBuilder.OGI(" AND ");
                }
                if (!StringUtil.Nm(((ColumnInfoList<ColumnInfo>)parameterColumns).f(m).GetTableName())) {
                    sqlStringBuilder.OGI("[").OGI(BracketEscaper.S(((ColumnInfoList<ColumnInfo>)parameterColumns).f(m).GetTableName(), "[", "]")).OGI("].");
                }
                sqlStringBuilder.OGI("[").OGI(BracketEscaper.S(((ColumnInfoList<ColumnInfo>)parameterColumns).f(m).GetColumnName(), "[", "]")).OGI("]");
                if (obj == null) {
                    sqlStringBuilder.OGI(" IS NULL");
                }
                else {
                    int keyIndex = parameterIndex++;
                    string keyParameterName = keyIndex.ToString();
                    QueryParameter keyParameter = new QueryParameter(keyParameterName, ((ColumnInfoList<ColumnInfo>)parameterColumns).f(m).GetDataType(), obj);
                    rowParameters.Add(keyParameter);
                    sqlStringBuilder.OGI("=").OGI("@" + keyParameterName);
                }
            }
            string sql = sqlStringBuilder.ToString();
            IResultSet resultSet = null;
            try
            {
                resultSet = this.ExecuteSingle(SqlParser.Parse(sql), rowParameters);
                rowsAffected += resultSet.GetRowsAffected();
            }
            finally
            {
                if (resultSet != null) {
                    resultSet.Close();
                }
            }
        }
        // The total is the sum of rows affected reported by each per-row statement.
        return new ResultFactory(this.ParentConnection, null).H(rowsAffected).W();
    }
	/// <summary>
	/// Name of the extra-info entry that GetModeForStatement reads to find columns allowed in the
	/// WHERE clause beside the keys.
	/// </summary>
	public static string ValidInWhereName = "IsValidInWhere";
	/// <summary>
	/// Pairs a parsed key query with the parameters it must run with. The subquery path supplies a
	/// narrowed collection, while the other paths pass the command's own Parameters.
	/// </summary>
	internal sealed class ParsedQuery {
		private SqlParser parser;
		private QueryParameterCollection parameters;
		public ParsedQuery(SqlParser parser, QueryParameterCollection parameters) {
			    this.parser = parser;
			    this.parameters = parameters;
		}
		public SqlParser Parser() {
			      return this.parser;
		}
		public QueryParameterCollection Parameters() {
			     return this.parameters;
		}
	}
}
}
