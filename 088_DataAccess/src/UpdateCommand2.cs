/*
 * Runs a parsed SQL UPDATE on a provider connection through one of three execution paths.
 * RefreshTable checks the statement against cached table metadata and sets ExecutionMode, and
 * GetInsertMode returns one of the mode values ExecuteResult branches on. It also records in
 * referencesColumns whether a SET value reads another column. For modes other than 0,
 * ExecuteResult first selects the key values of the target rows and passes that cursor to a batch
 * writer or a row-by-row writer. The batch writers stage values in a temporary table and copy them
 * with one UPDATE; the row-by-row writers run one parameterized UPDATE per key row and add up the
 * affected counts.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// UPDATE command built on the insert command's machinery: it reuses the single-statement,
    /// select-and-execute and temp-table helpers of InsertCommand2 and overrides the hooks that
    /// choose the mode and build the SQL. State shared across calls sits in referencesColumns and
    /// keyColumns, both declared at the end of the class.
    /// </summary>
    internal class UpdateCommand2 : InsertCommand2
    {
        /// <summary>
        /// Only swaps the optimization option, so UpdateInBatch later reads the update-specific
        /// option when it decides whether a single matched row still goes through the bulk copy.
        /// </summary>
        public UpdateCommand2()
            : base()
        {
            OptimizationOption = EvdeFen.Sql.DbOptions.UpdateOptimizationBehavior;
        }

        /// <summary>
        /// Mode 0 runs the statement unchanged. Any other mode first runs a SELECT for the key
        /// values of the target rows, and the finally block closes that cursor on every exit,
        /// including exceptions thrown by the writers. The choice between the plain and the
        /// expression variants depends on referencesColumns, which GetInsertMode sets, so mode
        /// selection must have run before this method.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            if (ExecutionMode == 0)
                return ExecuteSingleInsert();

            EvdeFen.Sql.IResultSet keyRows = null;

            try
            {
                // A SET value that reads a column or formula can't be written as a constant, so
                // its per-row value has to come back in the key select alongside the keys.
                if (referencesColumns)
                {
                    keyRows = SelectKeyRowsWithColumns();
                    // Mode 1 stages rows in a temporary table; any other non-zero mode, 2 in
                    // practice, updates one row at a time with no pre-read row.
                    if (ExecutionMode == 1)
                        return UpdateInBatchWithExpressions(keyRows);

                    return UpdateRowByRowWithExpressions(keyRows, null);
                }

                keyRows = SelectKeyRows();
                if (ExecutionMode == 1)
                    return UpdateInBatch(keyRows);

                return UpdateRowByRow(keyRows, null);
            }
            finally
            {
                if (keyRows != null)
                    keyRows.Close();
            }
        }

        /// <summary>
        /// After the base preparation, refuses statements that carry an UPDATE part when the ivg
        /// flag is set and the connection lacks the update permission. The error names the UPDATE
        /// operation.
        /// </summary>
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();

            if (ivg && !Connection.HasPermission(OperationNames.UpdateFlag) && Parser.GetUpdate() != null)
                throw ErrorFactory.Y("UpdateStatement", "The provider does not allow the \"{0}\" operation.", "UPDATE");
        }

        /// <summary>
        /// Passthrough connections skip all of this, so their statements are neither rewritten nor
        /// validated here. The order matters: parameters are bound and the query possibly rewritten
        /// before the table is resolved, and TableCache must exist before the column validations
        /// that read it.
        /// </summary>
        protected internal override void RefreshTable()
        {
            if (!Connection.IsQueryPassthrough())
            {
                BindParameters();

                if (ModifyQuery())
                    Table = ResolveTableForParser();

                // TableCache is filled lazily from the prepared statement and reused by
                // ValidateUpdateColumns, GetQuery and the WHERE filter below.
                if (TableCache == null)
                    TableCache = Connection.PrepareStatement(Parser.GetStatement());

                // With no list configured the default is a single "ReadOnly" entry, so read-only
                // columns are checked unless the option is set to an empty list.
                string[] validations = Connection.GetListOption(EvdeFen.Sql.DbOptions.ValidateUpdateColumns, new string[] { "ReadOnly" });
                if (validations != null && validations.Length > 0)
                    ValidateUpdateColumns(Connection, Parser.GetUpdate(), TableCache, validations);

                if (ivf)
                    CheckNotView();

                // Column type checks run only when the option is on and the statement has no bound
                // parameters (iva is non-null with size 0).
                if (Connection.GetBoolOption(EvdeFen.Sql.DbOptions.ValidateColumnType, false) && iva != null && iva.Size() == 0)
                    InsertCommand2.ValidateColumnTypes(Parser.GetUpdate(), GetColumnMetadata(GetMetadata()));

                // When non-key columns are not allowed in the WHERE clause, the filter may rewrite
                // the parser and the new parser replaces the old one. In that branch ExecutionMode
                // is not recomputed here; it is set from DetermineMode only in the else branch.
                if (!Connection.GetBoolSetting("AllowNonKeyColumnInWhereClause", true))
                {
                    if (TableCache == null)
                        TableCache = Connection.PrepareStatement(Parser.GetStatement());

                    if (new WhereClauseFilter(TableCache, ResolveTableForParser(), true).Modify(Parser))
                        ReplaceParser(Parser);
                }
                else
                {
                    ExecutionMode = DetermineMode();
                }
            }
        }

        public override bool ModifyQuery()
        {
            return base.ModifyQuery();
        }

        public override void Normalize(EvdeFen.Sql.SqlParser parser)
        {
            base.Normalize(parser);
        }

        /// <summary>
        /// True only for an UPDATE whose statement carries a SELECT source; a null parser or
        /// non-UPDATE statement yields false.
        /// </summary>
        protected internal override bool HasInsertSelect()
        {
            return Parser != null && Parser.GetUpdate() != null && Parser.GetUpdate().GetSelect() != null;
        }

        /// <summary>
        /// Returns the table of the UPDATE's SELECT source, or null under the same conditions in
        /// which HasInsertSelect is false.
        /// </summary>
        protected internal override SqlTable GetInsertSourceTable()
        {
            return (Parser != null && Parser.GetUpdate() != null && Parser.GetUpdate().GetSelect() != null) ? Parser.GetUpdate().GetSelect().GetTable() : null;
        }

        /// <summary>
        /// Batch mode applies when the connection's batch operation option passes StringUtil.Iq
        /// against "General", or when the batch modes reported for this statement pass
        /// StringUtil.Im against "BULK_UPDATE".
        /// </summary>
        protected internal override bool IsBatchMode()
        {
            return
                StringUtil.Iq("General", Connection.GetDbOptionString(EvdeFen.Sql.DbOptions.BatchOperationMode)) ||
                StringUtil.Im(Connection.GetBatchModes(Parser.GetStatement()), "BULK_UPDATE");
        }

        /// <summary>
        /// Builds the statement that copies staged rows from the temporary table into the target.
        /// The column list is the builder's rendering of the SET columns followed by each key
        /// column in brackets, using the alias when it is non-empty. With SET column a and key id,
        /// par is the builder's text for a followed by ", [id]", and the result reads UPDATE
        /// &lt;table&gt; (&lt;par&gt;) (SELECT &lt;par&gt; FROM &lt;temp table&gt;).
        /// </summary>
        protected internal override string BuildCopyStatement(SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] columnsMetadata)
        {
            SqlBuilder builder =
                SqlBuilder.CreateBuilder();

            string par =
                builder.BuildColumns(columns);

            TextBuffer tempParameters =
                new TextBuffer(par);

            foreach (EvdeFen.Sql.ColumnInfo column in columnsMetadata)
                tempParameters.
                    Append(", [").
                    Append(!StringUtil.IsNullOrEmpty(column.GetColumnAlias()) ? column.GetColumnAlias() : column.GetColumnName()).
                    Append("]");
            
            par = tempParameters.ToString();
            // The buffer is emptied and reused to assemble the full statement, so par must be
            // captured first.
            tempParameters.Truncate(0);

            string tableName =
                builder.BuildTable(Table);

            tempParameters.
                Append("UPDATE ").Append(tableName).Append(" (").Append(par).Append(") (SELECT ").Append(par).Append(" FROM ").Append(builder.BuildTable(EvdeFen.Sql.SqlUtilities.BuildTempTable(Table))).Append(")");

            return tempParameters.ToString();
        }

        /// <summary>
        /// Returns 0 to run the statement as written, 1 for the temp-table batch path and 2 for the
        /// row-by-row path. As a side effect it sets referencesColumns, which ExecuteResult and
        /// this method's own key check read. A missing or empty table name short-circuits to 0.
        /// </summary>
        protected internal override int GetInsertMode(EvdeFen.Sql.IDataMetadata metadata, SqlStatement statement)
        {
            if (Table == null || Table.GetName() == null || Table.GetName().Length == 0)
                return 0;

            // With updates without a key allowed, only criteria containing an IN operator, and
            // only when "in" is not a reserved word for the connection, continue to key-based
            // handling; everything else runs as written.
            if (Connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdatesWithoutKey, false))
            {
                if (Connection.IsReservedWord("in") || !ContainsInOperator(statement.GetCriteria()))
                    return 0;
            }

            // If the query evaluator reports the UPDATE cannot be executed, mode 0 sends it
            // unchanged rather than splitting it up.
            EvdeFen.Sql.IQueryEvaluationResult evaluation =
                Connection.GetQueryEvaluation().CanExecuteCUD(new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null));
            if (evaluation.GetResultInfo() == EvdeFen.Sql.EvaluationResult.CANNOTEXECUTE)
                return 0;

            SqlUpdateStatement update = Parser.GetUpdate();
            if (update != null)
            {
                SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns = update.GetColumns();
                if (updateColumns != null)
                {
                    // Scans the SET items in order: the first value that references a column or
                    // formula sets referencesColumns and stops the scan, while a subquery value
                    // met before that returns 0 so the statement runs as written.
                    for (int i = 0; i < updateColumns.Size(); i++)
                    {
                        SqlExpression expr = updateColumns.Get(i).GetValueExpr();
                        if (expr is EvdeFen.Sql.SqlGeneralColumn || expr is EvdeFen.Sql.SqlFormulaColumn)
                        {
                            referencesColumns = true;
                            break;
                        }
                        else if (expr is EvdeFen.Sql.SqlSubQueryExpression)
                        {
                            return 0;
                        }
                    }
                }
            }

            SqlCollection<EvdeFen.Sql.SqlColumn> cols =
                GetKeyColumns();

            SqlCollection<EvdeFen.Sql.SqlColumn> extraInfoInWhereCols =
                new SqlCollection<EvdeFen.Sql.SqlColumn>();

            // Columns whose extra info under IsValidInWhereKey passes StringUtil.Id are collected
            // as additional columns that may appear in a key-only WHERE clause.
            foreach (EvdeFen.Sql.ColumnInfo col in GetColumnMetadata(metadata))
            {
                string alias = col.GetColumnName();
                if (StringUtil.Id(col.GetExtraInfo(IsValidInWhereKey), false))
                {
                    extraInfoInWhereCols.Add(new EvdeFen.Sql.SqlGeneralColumn(alias, alias));
                }
            }

            SqlConditionNode criteria =
                statement.GetCriteria();

            // A WHERE that is an AND of equalities covering exactly the key columns plus permitted
            // extra columns can be executed directly, provided no SET value reads a column.
            // GetQuery then checks the statement against the table metadata and can throw before 0
            // is returned.
            if (referencesColumns == false && IsValidInWhere(criteria, cols, extraInfoInWhereCols))
            {
                if (TableCache == null)
                    TableCache = Connection.PrepareStatement(Parser.GetStatement());

                GetQuery(this.Parser.GetUpdate(), this.TableCache);
                return 0;
            }

            // The "General" batch option forces the row-by-row mode, before IsBatchMode is
            // consulted; otherwise batch mode gives 1 and everything else 2.
            if (StringUtil.Iq("General", Connection.GetDbOptionString(EvdeFen.Sql.DbOptions.BatchOperationMode)))
                return 2;

            if (IsBatchMode())
                return 1;

            return 2;
        }

        /// <summary>
        /// The limit is computed once and cached in batchLimit; a computed value of 0 leaves the
        /// cache unset, so the lookup repeats on the next call.
        /// </summary>
        protected internal override int GetBatchLimit()
        {
            if (batchLimit == 0)
                batchLimit = QueryTracker.Y(Connection, 2);

            return batchLimit;
        }

        /// <summary>
        /// Key columns are loaded once through an IColumnLoader created by the host and cached in
        /// keyColumns for the life of this command.
        /// </summary>
        protected internal virtual SqlCollection<EvdeFen.Sql.SqlColumn> GetKeyColumns()
        {
            if (keyColumns == null)
            {
                IColumnLoader scm = (IColumnLoader)Host.CreateInstance(typeof(IColumnLoader));
                keyColumns = scm.LoadColumns(GetMetadata(), this);
            }

            return keyColumns;
        }

        /// <summary>
        /// Builds the SET part of an UPDATE with the criteria cleared, because the row-by-row
        /// writer appends its own per-row WHERE clause to this text.
        /// </summary>
        protected internal virtual string BuildUpdateColumnsSql(SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns)
        {
            SqlUpdateStatement updateStmt =
                GetParser().GetUpdate();

            EvdeFen.Sql.SqlBuilder builder =
                SqlBuilder.CreateBuilder();

            builder.SetUpdateStatement(updateStmt);
            builder.SetUpdateColumns(updateColumns);
            builder.SetCriteria(null);

            return builder.Build();
        }

        /// <summary>
        /// Builds a SELECT of the given columns with the UPDATE's original criteria, used to find
        /// the key values of the target rows. An empty column list throws, since rows can't be
        /// addressed individually without a key.
        /// </summary>
        protected internal virtual string BuildKeySelectSql(SqlCollection<EvdeFen.Sql.SqlColumn> keyCols)
        {
            if (keyCols.Size() == 0)
                throw new System.Exception("This update, delete or upsert operation requires a primary key.");

            SqlConditionNode query =
                GetParser().GetStatement().GetCriteria();

            SqlSelectStatement selectQuery =
                new SqlSelectStatement((EvdeFen.Sql.Dialect)null);
            selectQuery.SetColumns(keyCols);

            SqlUpdateStatement update =
                Parser.GetUpdate();

            // The update query has multiple tables
            if (update != null &&
                update.GetFromClause() != null &&
                update.GetFromClause().Size() > 0)
            {
                // The FROM clause tables replace the single target table so that criteria
                // referring to joined tables still resolve.
                selectQuery.SetTables(update.GetFromClause());
            }
            else
            {
                selectQuery.SetTable(Table);
            }

            if (query != null)
                selectQuery.SetCriteria(query);

            SqlBuilder builder =
                SqlBuilder.CreateBuilder();
            builder.SetStatement(selectQuery);

            return builder.Build();
        }

        /// <summary>
        /// Walks AND/OR condition trees through both operands and reports whether any comparison
        /// leaf uses IN; any other expression, including null, yields false.
        /// </summary>
        private bool ContainsInOperator(EvdeFen.Sql.SqlExpression expr)
        {
            if (expr is SqlCondition)
            {
                SqlCondition condition =
                    (SqlCondition)expr;

                if (ContainsInOperator(condition.GetLeft()))
                    return true;

                if (ContainsInOperator(condition.GetRight()))
                    return true;
            }
            else if (expr is SqlCriteria && ((SqlCriteria)expr).GetOperator() == ComparisonType.IN)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the key-selecting query from BuildKeyQuery with whatever parameters that query
        /// carries.
        /// </summary>
        private EvdeFen.Sql.IResultSet SelectKeyRows()
        {
            ParsedQuery keyQuery =
                BuildKeyQuery();

            return ExecuteSelectInsert(keyQuery.GetStatement(), keyQuery.GetParameters());
        }

        /// <summary>
        /// Builds the select for the expression path. Its columns are first the column or formula
        /// references used as SET values, in SET order, then every key column qualified by the
        /// table that owns it. UpdateRowByRowWithExpressions depends on that order: leading row
        /// values feed the SET placeholders and the rest form the WHERE clause.
        /// </summary>
        private EvdeFen.Sql.IResultSet SelectKeyRowsWithColumns()
        {
            SqlCollection<EvdeFen.Sql.SqlColumn> columns =
                new SqlCollection<EvdeFen.Sql.SqlColumn>();

            SqlCollection<EvdeFen.Sql.SqlColumn> cols =
                Parser.GetStatement().GetColumns();

            for (int i = 0; i < cols.Size(); i++)
            {
                SqlExpression expr = cols.Get(i).GetValueExpr();
                if (expr is EvdeFen.Sql.SqlGeneralColumn)
                {
                    columns.Add((EvdeFen.Sql.SqlColumn)(EvdeFen.Sql.SqlGeneralColumn)expr);
                }
                else if (expr is EvdeFen.Sql.SqlFormulaColumn)
                {
                    columns.Add((EvdeFen.Sql.SqlColumn)(EvdeFen.Sql.SqlFormulaColumn)expr);
                }
            }

            foreach (EvdeFen.Sql.ColumnInfo column in GetColumnMetadata(GetMetadata()))
            {
                string columnName = column.GetColumnName();

                if (column.GetIsKey())
                {
                    // Key columns must be qualified by their own table when the update joins
                    // several tables; a key whose table can't be found in the FROM clause or its
                    // joins throws.
                    EvdeFen.Sql.SqlTable table = FindTableForColumn(column);

                    if (table == null)
                        throw ErrorFactory.Y("Update", "The table [{0}] does not exist.", column.GetTableName());

                    columns.Add(new EvdeFen.Sql.SqlGeneralColumn(table, columnName, columnName));
                }
            }

            string query =
                BuildKeySelectSql(columns);

            return ExecuteSelectInsert(SqlParser.Parse(query), iva);
        }

        /// <summary>
        /// With a FROM clause, each listed table and its joins are searched in order and the first
        /// match wins; without one, only the target table and its joins are searched. Returns null
        /// when nothing matches.
        /// </summary>
        private EvdeFen.Sql.SqlTable FindTableForColumn(EvdeFen.Sql.ColumnInfo column)
        {
            SqlCollection<EvdeFen.Sql.SqlTable> fromClause =
                Parser.GetUpdate().GetFromClause();

            if (fromClause != null && fromClause.Size() > 0)
            {
                for (int i = 0; i < fromClause.Size(); i++)
                {
                    EvdeFen.Sql.SqlTable table = FindTableInJoins(fromClause.Get(i), column);
                    if (table != null)
                        return table;
                }
            }
            else
            {
                return FindTableInJoins(Table, column);
            }

            return null;
        }

        /// <summary>
        /// Depth-first search: the table itself if its name matches the column's table name by
        /// StringUtil.Iq, then the table chain reached through its join, then its nested join.
        /// </summary>
        private EvdeFen.Sql.SqlTable FindTableInJoins(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo column)
        {
            if (table == null)
                    return null;

            if (StringUtil.Iq(table.GetName(), column.GetTableName()))
                return table;

            EvdeFen.Sql.SqlTable found;

            EvdeFen.Sql.SqlJoin join =
                table.GetJoin();

            if (join != null && join.GetTable() != null)
            {
                found = FindTableInJoins(join.GetTable(), column);
                if (found != null)
                    return found;
            }

            if (table.GetNestedJoin() != null)
            {
                found = FindTableInJoins(table.GetNestedJoin(), column);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Shortcut for a WHERE that is exactly "key IN (...)" on a table with one key column: the
        /// key values come straight from the list or subquery instead of from a select over the
        /// target table. For a table keyed by id and WHERE id IN (1, 2, 3), the key rows are read
        /// from a VALUES derived table of 1, 2, 3. Any other criteria fall back to the generic key
        /// select with the statement's parameters.
        /// </summary>
        private ParsedQuery BuildKeyQuery()
        {
            SqlCollection<EvdeFen.Sql.SqlColumn> columns =
                GetKeyColumns();

            SqlConditionNode criteria =
                Parser.GetStatement().GetCriteria();

            if (criteria != null && criteria is SqlCriteria && ((SqlCriteria)criteria).GetLeft() is EvdeFen.Sql.SqlGeneralColumn && ((SqlCriteria)criteria).GetOperator() == ComparisonType.IN)
            {
                SqlCriteria scCriteria =
                    (SqlCriteria)criteria;

                EvdeFen.Sql.SqlGeneralColumn scColumn =
                    (EvdeFen.Sql.SqlGeneralColumn)scCriteria.GetLeft();

                if (columns.Size() == 1 && scColumn.GetColumnName().Equals(columns.Get(0).GetColumnName()))
                {
                    string alias = columns.Get(0).GetColumnName();
                    SqlExpression rightExpr = scCriteria.GetRight();
                    if (rightExpr is SqlExpressionList)
                    {
                        return BuildValuesQuery((SqlExpressionList)rightExpr, alias);
                    }
                    else if (rightExpr is SqlSubQueryExpression)
                    {
                        return BuildSubQueryKeyQuery((SqlSubQueryExpression)rightExpr, alias);
                    }
                }
            }

            return new ParsedQuery(SqlParser.Parse(BuildKeySelectSql(columns)), iva);
        }

        /// <summary>
        /// Turns the IN list into a single-column VALUES derived table named with the key column
        /// name and the target table's alias, and selects that column. The statement's full
        /// parameter collection is passed along, so parameter markers inside the list still bind.
        /// </summary>
        private ParsedQuery BuildValuesQuery(SqlExpressionList expressionList, string alias)
        {
            SqlSelectStatement selectQuery =
                new SqlSelectStatement((EvdeFen.Sql.Dialect)null);

            SqlCollection<EvdeFen.Sql.SqlExpression> values =
                new SqlCollection<EvdeFen.Sql.SqlExpression>();

            foreach (EvdeFen.Sql.SqlExpression expr in expressionList.GetExprList())
            {
                values.Add(expr);
            }

            SqlCollection<EvdeFen.Sql.SqlExpression> names =
                new SqlCollection<EvdeFen.Sql.SqlExpression>();

            names.Add(new EvdeFen.Sql.SqlGeneralColumn(alias));

            SqlTableValues tableValues =
                new SqlTableValues("VALUES_DERIVED_TABLE", Table.GetAlias(), values, names);

            EvdeFen.Sql.SqlTable table =
                new EvdeFen.Sql.SqlTable(Table.GetCatalog(), Table.GetSchema(), "VALUES_DERIVED_TABLE", Table.GetAlias(), (EvdeFen.Sql.SqlJoin)null, (EvdeFen.Sql.SqlTable)null, (EvdeFen.Sql.SqlQueryStatement)null, tableValues);

            SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns =
                new SqlCollection<EvdeFen.Sql.SqlColumn>();
            selectColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(table, alias));

            selectQuery.SetTable(table);
            selectQuery.SetColumns(selectColumns);

            SqlBuilder builder =
                SqlBuilder.CreateBuilder();
            builder.SetStatement(selectQuery);

            return new ParsedQuery(SqlParser.Parse(builder.Build()), iva);
        }

        /// <summary>
        /// Selects the first column of the IN subquery, renamed to the key column name, from the
        /// subquery wrapped as a nested table. Only the parameters the subquery itself references
        /// are copied into a new collection, so the generated select receives exactly those.
        /// </summary>
        private ParsedQuery BuildSubQueryKeyQuery(SqlSubQueryExpression subQuery, string alias)
        {
            SqlQueryStatement innerQuery =
                subQuery.GetQuery();

            SqlCollection<EvdeFen.Sql.SqlColumn> columns =
                subQuery.GetQuery().GetColumns();

            // A subquery with no select columns can't supply key values, so it is rejected before
            // any SQL is built.
            if (columns == null || columns.Size() == 0)
                throw ErrorFactory.Y("Core", "There should be at least one column for the IN criteria.");

            SqlSelectStatement selectQuery =
                new SqlSelectStatement((EvdeFen.Sql.Dialect)null);

            SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns =
                new SqlCollection<EvdeFen.Sql.SqlColumn>();
            selectColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(columns.Get(0).GetAlias(), alias));

            selectQuery.SetColumns(selectColumns);
            EvdeFen.Sql.SqlTable table =
                new EvdeFen.Sql.SqlTable(innerQuery, "NESTED_QUERY", Table.GetName());
            selectQuery.SetTable(table);

            EvdeFen.Sql.QueryParameterCollection parameterMap =
                new EvdeFen.Sql.QueryParameterCollection();

            SqlCollection<SqlValueExpression> queryParameters =
                innerQuery.GetParameterList();

            if (queryParameters != null)
            {
                foreach (SqlValueExpression valueExpression in queryParameters)
                {
                    if (valueExpression.IsParameter())
                    {
                        EvdeFen.Sql.QueryParameter parameter = ProviderHelpers.FindParameterByName(iva, valueExpression.GetParameterName());

                        // An unresolved parameter name throws unless the host setting
                        // AllowUserVariables is on; in that case it is left out of the map.
                        if (parameter == null)
                        {
                            if (!Host.GetBoolSetting("AllowUserVariables", false))
                                throw new ProviderException("CDataStatement", ErrorFactory.a("Unable to bind the parameter: {0}.", valueExpression.GetParameterName()));
                        }
                        else
                        {
                            parameterMap.Add(parameter);
                        }
                    }
                }
            }

            SqlBuilder builder =
                SqlBuilder.CreateBuilder();

            string qry =
                builder.Build(selectQuery);

            return new ParsedQuery(SqlParser.Parse(qry), parameterMap);
        }

        /// <summary>
        /// Check used when the statement is about to run as written: an UPDATE or DELETE with no
        /// WHERE clause throws ErrorResponseFactory.f(405), and so does one whose table metadata
        /// gives no key column in the check below. Statements with a SELECT source, other statement
        /// kinds and missing inputs return without checks. Table metadata is looked up by the
        /// lowercased table name.
        /// </summary>
        private static void GetQuery(SqlStatement statement, KeyValueMap<string, ColumnInfoCollection> tableData)
        {
            if (statement == null || tableData == null)
                return;

            bool updateHasSubQuery = statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null;
            bool deleteHasSubQuery = statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null;

            if (updateHasSubQuery || deleteHasSubQuery)
                return;

            if (statement is SqlUpdateStatement || statement is SqlDeleteStatement)
            {
                ColumnInfoCollection valdata =
                    tableData.J(statement.GetTableName().ToLower());

                if (statement.GetCriteria() != null)
                {
                    int keyColumnCount = 0;
                    bool isKeyColumnInKeyCols = true;
                    for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)valdata).GetCount(); i++)
                    {
                        if (valdata.z(i))
                        {
                            keyColumnCount++;
                            string key = valdata.E(i);
                            if (!valdata.ContainsKey(key))
                            {
                                isKeyColumnInKeyCols = false;
                                break;
                            }
                        }
                    }

                    if (keyColumnCount == 0 || !isKeyColumnInKeyCols)
                        throw ErrorResponseFactory.f(405);
                }
                else
                {
                    throw ErrorResponseFactory.f(405);
                }
            }
        }

        /// <summary>
        /// Applies the configured validations to each SET column of a plain UPDATE. "ReadOnly"
        /// rejects columns that pass the read-only check unless the allowreadonlycolumnsinupdate
        /// setting is on, "Nullable" rejects a null assignment to a column that fails the nullable
        /// check, and "NotExists" rejects columns absent from the table metadata. Statements with a
        /// SELECT source, or tables missing from the cache, are not validated.
        /// </summary>
        private static void ValidateUpdateColumns(ProviderConnection connection, EvdeFen.Sql.SqlUpdateStatement update, KeyValueMap<string, ColumnInfoCollection> tableData, string[] validations)
        {
            if (update == null || tableData == null)
                return;

            if (update.GetSelect() != null)
                return;

            ColumnInfoCollection tableColumns =
                tableData.J(update.GetTableName().ToLower());

            if (tableColumns != null)
            {
                bool readOnlyValidation = StringUtil.IG(validations, "ReadOnly") > -1;
                bool nullableValidation = StringUtil.IG(validations, "Nullable") > -1;
                bool notExistsValidation = StringUtil.IG(validations, "NotExists") > -1;

                foreach (EvdeFen.Sql.SqlColumn column in update.GetColumns())
                {
                    // Existence is checked first because the read-only and nullable checks only
                    // apply to columns present in the metadata.
                    bool isColumnExists = tableColumns.ContainsKey(column.GetColumnName());

                    if (readOnlyValidation && isColumnExists &&
                        tableColumns.l(column.GetColumnName()) &&
                        !connection.GetBoolSetting("allowreadonlycolumnsinupdate", false))
                        throw ErrorFactory.Y("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", column.GetColumnName());

                    if (nullableValidation && isColumnExists &&
                        !tableColumns.w(column.GetColumnName()) &&
                        (object)column.GetValueExpr().Evaluate() == (object)SqlValue.GetNullValueInstance())
                        throw ErrorFactory.Y("NullableException", "Column [{0}] could not be updated. This column can`t be null.", column.GetColumnName());

                    if (notExistsValidation && !isColumnExists)
                        throw ErrorFactory.Y("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", column.GetColumnName());
                }
            }
        }

        /// <summary>
        /// True when every SqlCondition node in the tree uses the given logical operator;
        /// non-condition leaves count as matching. For a AND (b OR c) with And requested, the inner
        /// OR returns false.
        /// </summary>
        private static bool IsCondition(EvdeFen.Sql.SqlExpression value, EvdeFen.Sql.SqlLogicalOperator condition)
        {
            if (value is SqlCondition)
            {
                SqlCondition cond = (SqlCondition)value;

                if (cond.GetLogicOp() != condition)
                    return false;

                if (!IsCondition(cond.GetLeft(), condition) || !IsCondition(cond.GetRight(), condition))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True when every comparison leaf uses the given comparison type; nodes that are neither
        /// conditions nor comparisons count as matching.
        /// </summary>
        private static bool AreAllComparisons(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.ComparisonType comparison)
        {
            if (expression is SqlCondition)
            {
                SqlCondition condition =
                    (SqlCondition)expression;

                if (!AreAllComparisons(condition.GetLeft(), comparison) || !AreAllComparisons(condition.GetRight(), comparison))
                    return false;
            }
            else if (expression is SqlCriteria && ((SqlCriteria)expression).GetOperator() != comparison)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a WHERE clause addresses rows purely by key: it must be an AND-only tree
        /// of equalities that mentions every key column. Only key columns and the permitted extra
        /// columns may appear, which the final count comparison enforces. With no key columns
        /// known, any AND-of-equalities tree is accepted.
        /// </summary>
        private bool IsValidInWhere(SqlConditionNode sc, SqlCollection<EvdeFen.Sql.SqlColumn> keyCols, SqlCollection<EvdeFen.Sql.SqlColumn> extraKeyInWhere)
        {
            if (IsCondition(sc, EvdeFen.Sql.SqlLogicalOperator.And) == false)
                return false;

            // Only equality operators allowed for key columns
            if (AreAllComparisons(sc, EvdeFen.Sql.ComparisonType.EQUAL) == false)
                return false;

            if (keyCols.Size() == 0)
                return true;

            ItemList2<EvdeFen.Sql.SqlColumn> criteriaColumns = 
                KeyColumnFinder.C(sc);

            // A null or empty column list from KeyColumnFinder means the WHERE names no columns,
            // which can't be a key match.
            if (criteriaColumns == null || criteriaColumns.tG() == 0)
                return false;

            KeyValueMap<string, EvdeFen.Sql.SqlColumn> columnsByName = new KeyValueMap<string, EvdeFen.Sql.SqlColumn>();
            using (ItemEnumerator<EvdeFen.Sql.SqlColumn> enumerator = criteriaColumns.i())
            {
                while (enumerator.MoveNext())
                {
                    EvdeFen.Sql.SqlColumn current =
                        enumerator.Current;

                    string columnName =
                        current.GetColumnName();

                    // Names are lowercased here and at every lookup below, so matching ignores
                    // case and a column repeated in the criteria is stored under one entry.
                    columnsByName.x(columnName.ToLower(), current);
                }
            }

            // Every key column must appear in the criteria. For key id and WHERE name = 'x', this
            // returns false, so the statement falls through to a key select instead of running as
            // written.
            foreach (EvdeFen.Sql.SqlColumn keyCol in keyCols)
            {
                if(!columnsByName.ContainsKey(keyCol.GetColumnName().ToLower()))
                    return false;
            }

            int foundExtraKeyCols = 0;
            foreach (EvdeFen.Sql.SqlColumn extraKeyCol in extraKeyInWhere)
            {
                if (columnsByName.ContainsKey(extraKeyCol.GetColumnName().ToLower()))
                    foundExtraKeyCols++;
            }

            // Key columns plus the extra columns found are compared with columnsByName.f(); a
            // WHERE naming any other column fails here.
            return ((keyCols.Size() + foundExtraKeyCols) == columnsByName.f());
        }

        /// <summary>
        /// Builds the column layout of the temporary table from table metadata: the non-key columns
        /// named in the SET list, matched by StringSlicer.o and kept in table order. The key
        /// columns are gathered separately, passed to selected.Y after the loop, and the result of
        /// selected.T is returned.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] SelectUpdatedColumns(SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns, EvdeFen.Sql.ColumnInfo[] tableColumns)
        {
            ItemList2<EvdeFen.Sql.ColumnInfo> selected = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            ItemList2<EvdeFen.Sql.ColumnInfo> foundKeys = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            foreach (EvdeFen.Sql.ColumnInfo info in tableColumns)
            {
                if (info.GetIsKey())
                {
                    foundKeys.Add(info);
                    continue;
                }

                if (updateColumns != null)
                {
                    foreach (EvdeFen.Sql.SqlColumn col in updateColumns)
                    {
                        if (StringSlicer.o(col.GetColumnName(), info.GetColumnName()))
                        {
                            selected.Add(info);
                            break;
                        }
                    }

                }
            }
            selected.Y(foundKeys);

            return selected.T(typeof(EvdeFen.Sql.ColumnInfo));
        }

        /// <summary>
        /// Prepares the template row and column index for UpdateInBatch. Each SET value is
        /// evaluated once and stored, since it is the same for every staged row. The index maps the
        /// lowercased SET column name to its position, then the key columns to the positions after
        /// it, so the key values appended per row line up with them.
        /// </summary>
        private void FillRowTemplate(SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns, EvdeFen.Sql.ColumnInfo[] keyColumnInfos, ColumnIndex index, ObjectList values)
        {
            int indexCounter = 0;
            if (updateColumns != null)
            {

                CoreTypeConverter converter =
                    Connection.GetTraceSink();

                foreach (EvdeFen.Sql.SqlColumn column in updateColumns)
                {
                    // A subquery value can't be evaluated into a constant for the staged rows, so
                    // it is rejected here.
                    if (column.GetValueExpr() is SqlSubQueryExpression)
                        throw ErrorFactory.Y("UpdateStatement", "SubQuery is not supported in a Update statement.");

                    SqlValue c = column.EvaluateValue();
                    if (c != null)
                    {
                        // A SQL NULL value is stored through QueryTracker.S with the batch limit,
                        // while an evaluation that returned no value at all becomes the text
                        // "NULL".
                        if (EvdeFen.Sql.SqlValueType.NULL == c.GetValueType())  /* null insert value */
                        {
                            values.Add(QueryTracker.S(null, GetBatchLimit()));
                        }
                        else /* inserted value */
                        {
                            values.Add(converter.FormatForOutput(c.GetOriginalValue()));
                        }
                    }
                    else
                    {
                        values.Add("NULL");
                    }

                    index.Y(column.GetColumnName().ToLower(), indexCounter++);
                }
            }

            if (keyColumnInfos != null)
            {
                foreach (EvdeFen.Sql.ColumnInfo info in keyColumnInfos)
                {
                    index.Y((!StringUtil.IsNullOrEmpty(info.GetColumnAlias())) ? info.GetColumnAlias() : info.GetColumnName(), indexCounter++);
                }
            }
        }

        /// <summary>
        /// Variant for the expression path: every SET column gets an index position, but only SET
        /// values that are not column or formula references are evaluated and placed at that
        /// position through values.S. The reference positions stay unset so the row loop in
        /// UpdateInBatchWithExpressions can fill them from each key row. Key columns are indexed
        /// after the SET columns by their plain column names.
        /// </summary>
        private void FillRowTemplateWithKeys(SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns, EvdeFen.Sql.ColumnInfo[] keyColumnInfos, ColumnIndex index, ObjectList values)
        {
            int position = 0;
            if (updateColumns != null)
            {
                CoreTypeConverter converter = Connection.GetTraceSink();

                for (int i = 0; i < updateColumns.Size(); i++)
                {
                    EvdeFen.Sql.SqlColumn column = updateColumns.Get(i);

                    index.Y(column.GetColumnName().ToLower(), position++);

                    if (!(column.GetValueExpr() is EvdeFen.Sql.SqlGeneralColumn) && !(column.GetValueExpr() is EvdeFen.Sql.SqlFormulaColumn))
                    {
                        EvdeFen.Sql.SqlValue value = column.EvaluateValue();
                        if (value != null)
                        {
                            if (EvdeFen.Sql.SqlValueType.NULL == value.GetValueType())  /* null insert value */
                            {
                                values.S(i, QueryTracker.S(null, GetBatchLimit()));
                            }
                            else /* inserted value */
                            {
                                values.S(i, converter.FormatForOutput(value.GetOriginalValue()));
                            }
                        }
                        else
                        {
                            values.S(i, "NULL");
                        }
                    }
                }
            }

            if (keyColumnInfos != null)
            {
                foreach (EvdeFen.Sql.ColumnInfo info in keyColumnInfos)
                {
                    index.Y(info.GetColumnName(), position++);
                }
            }
        }

        /// <summary>
        /// Removes SET items that name a key column, matching with StringSlicer.o against the key
        /// metadata's column alias. Returns null both for null input and when nothing is left;
        /// callers treat the null as an attempt to update only key columns. For SET id = 5 on a
        /// table keyed by id, the result is null and the UPDATE is rejected.
        /// </summary>
        private SqlCollection<EvdeFen.Sql.SqlColumn> RemoveKeyColumns(SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] tableColumns)
        {
            if (columns == null)
                return null;

            SqlCollection<EvdeFen.Sql.SqlColumn> result =
                new SqlCollection<EvdeFen.Sql.SqlColumn>();

            foreach (EvdeFen.Sql.SqlColumn c in columns)
            {
                string name =
                    c.GetColumnName();

                bool isKey = false;
                foreach (EvdeFen.Sql.ColumnInfo info in tableColumns)
                {
                    isKey = info.GetIsKey() && StringSlicer.o(name, info.GetColumnAlias());
                    if (isKey)
                        break;
                }

                if (!isKey)
                    result.Add(c);
            }

            if (result.Size() == 0)
                return null;

            return result;
        }

        /// <summary>
        /// Temp-table batch path. It creates a temporary table shaped like the updated and key
        /// columns and writes one staged row per key row: the template's SET values plus that row's
        /// key values. It then copies everything into the target with one UPDATE. The finally block
        /// drops the temporary table and releases the bulk resources on every exit, including the
        /// single-row fallback.
        /// </summary>
        private EvdeFen.Sql.IResultSet UpdateInBatch(EvdeFen.Sql.IResultSet keyRows)
        {
            BulkRowsTable bulkTable =
                Connection.GetDiagnostics();

            try
            {
                EvdeFen.Sql.ColumnInfo[] keyMetadata =
                    keyRows.GetMetadata();

                SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns;

                // Key columns may be assigned only when the AllowUpdateKeys option is on;
                // otherwise they are dropped from the SET list, and an UPDATE that set nothing
                // else is rejected.
                if (Connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdateKeys, false))
                {
                    updateColumns = GetParser().GetStatement().GetColumns();
                }
                else
                {
                    updateColumns = RemoveKeyColumns(GetParser().GetStatement().GetColumns(), keyMetadata);

                    if (GetParser().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE && updateColumns == null)
                        throw ErrorFactory.Y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.");
                }

                EvdeFen.Sql.ColumnInfo[] tempColumns =
                    SelectUpdatedColumns(updateColumns, Connection.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName()));

                bulkTable.CreateTable(Table, tempColumns);

                CoreTypeConverter converter =
                    Connection.GetTraceSink();

                ColumnIndex index = new ColumnIndex(); ObjectList template = new ObjectList();
                FillRowTemplate(updateColumns, keyMetadata, index, template);

                ItemList2<object> data = new ItemList2<object>();
                int count = 0;
                while (keyRows.Next())
                {
                    // data is cleared for each key row, so after the loop it holds only the last
                    // row's raw key values, which the single-row fallback needs.
                    data.Clear();

                    ConnectionProperties2 row =
                        ReaderFactory.CreateReader();
                    row.dm(true);

                    // Each staged row starts from a clone of the template so that appending key
                    // values doesn't change the shared template.
                    ObjectList record =
                        (ObjectList)template.Clone();

                    for (int k = 0; k < keyRows.GetColumnCount(); k++)
                    {
                        object value =
                            keyRows.GetValue(k);

                        data.Add(value);

                        string convertedValue =
                            converter.FormatForOutput(value);

                        record.Add(convertedValue);
                    }

                    row.dF(index);
                    row.dA(record);

                    bulkTable.InsertRows(Table, row);
                    count++;
                }

                // No matching rows means nothing to update; an empty result set built with page
                // size 0 is returned.
                if (count == 0)
                    return new ResultSetBuilder(Connection, null).SetPageSize(0).GetResultSet();

                bool isBatchModeBulk =
                    StringUtil.Iq(Connection.GetDbOptionString(OptimizationOption), "BULK");

                // With exactly one matched row, and unless the optimization option is "BULK", the
                // temp-table copy is skipped. The cursor has already been read to its end, so the
                // fallback receives that row through data.
                if (count == 1 && !isBatchModeBulk)
                {
                    bulkTable.DropTable(Table);
                    return UpdateRowByRow(keyRows, data);
                }
                else
                {
                    SqlParser par = SqlParser.Parse(BuildCopyStatement(updateColumns, keyMetadata));
                    return ExecuteWithRowCount(par, null);
                }
            }
            finally
            {
                bulkTable.DropTable(Table);
                bulkTable.ReleaseResources();
            }
        }

        /// <summary>
        /// Same staging flow as UpdateInBatch, but some SET values come from each key row instead
        /// of the template. Key column metadata is taken from the table's columns rather than the
        /// cursor. Each key row brings the values for the column-reference SET items followed by
        /// the key values, in the order SelectKeyRowsWithColumns selected them.
        /// </summary>
        private EvdeFen.Sql.IResultSet UpdateInBatchWithExpressions(EvdeFen.Sql.IResultSet keyRows)
        {
            BulkRowsTable bulkTable =
                Connection.GetDiagnostics();

            try
            {
                EvdeFen.Sql.ColumnInfo[] tableColumns =
                    Connection.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName());

                EvdeFen.Sql.ColumnInfo[] keyColumnInfos =
                    GetKeyColumnInfos(tableColumns);

                SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns;

                if (Connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdateKeys, false))
                {
                    updateColumns = GetParser().GetStatement().GetColumns();
                }
                else
                {
                    updateColumns = RemoveKeyColumns(GetParser().GetStatement().GetColumns(), keyColumnInfos);

                    if (GetParser().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE && updateColumns == null)
                        throw ErrorFactory.Y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.");
                }

                EvdeFen.Sql.ColumnInfo[] tempColumns =
                    SelectUpdatedColumns(updateColumns, tableColumns);

                bulkTable.CreateTable(Table, tempColumns);

                CoreTypeConverter converter =
                    Connection.GetTraceSink();

                ColumnIndex index = new ColumnIndex(); 
                ObjectList template = new ObjectList();
                // The template is prepared with one entry per SET column plus one per key column
                // before FillRowTemplateWithKeys places the literal SET values at their positions.
                template.D(updateColumns.Size() + keyColumnInfos.Length);
                FillRowTemplateWithKeys(updateColumns, keyColumnInfos, index, template);

                ItemList2<object> firstRow = new ItemList2<object>();
                int count = 0;

                while (keyRows.Next())
                {
                    firstRow.Clear();
                    ConnectionProperties2 row =
                        ReaderFactory.CreateReader();
                    row.dm(true);

                    ObjectList record =
                        (ObjectList)template.Clone();

                    // slot tracks the template position and column the key-row column; they drift
                    // apart whenever the template already holds a literal value.
                    int slot = 0;
                    int column = 0;
                    while (column < keyRows.GetColumnCount())
                    {
                        object value =
                            keyRows.GetValue(column);

                        firstRow.Add(value);

                        string convertedValue =
                            converter.FormatForOutput(value);
                        object existing = record.f(slot);
                        // slot skips every position where record.f returns a non-null value, so
                        // key-row values land in the remaining positions in order. For SET a = 1,
                        // b = c with key id, the template holds a's value at 0, and the row's c
                        // and id values go to positions 1 and 2.
                        while (existing != null)
                        {
                            slot++;
                            existing = record.f(slot);
                        }

                        record.S(slot, QueryTracker.S(convertedValue, GetBatchLimit()));
                        column++;
                        slot++;
                    }

                    row.dF(index);
                    row.dA(record);

                    bulkTable.InsertRows(Table, row);
                    count++;
                }

                if (count == 0)
                    return new ResultSetBuilder(Connection, null).SetPageSize(0).GetResultSet();

                // Unlike UpdateInBatch, one matched row always falls back to the row-by-row writer
                // here, whatever the optimization option.
                if (count == 1)
                {
                    bulkTable.DropTable(Table);
                    return UpdateRowByRowWithExpressions(keyRows, firstRow);
                }
                else
                {
                    SqlParser par = SqlParser.Parse(BuildCopyStatement(updateColumns, keyColumnInfos));
                    return ExecuteWithRowCount(par, null);
                }
            }
            finally
            {
                bulkTable.DropTable(Table);
                bulkTable.ReleaseResources();
            }
        }

        /// <summary>
        /// Collects the columns whose GetIsKey is set, in table order, into a ColumnInfoCollection
        /// used as the key column list on the expression paths.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] GetKeyColumnInfos(EvdeFen.Sql.ColumnInfo[] tableColumns)
        {
            ColumnInfoCollection keys = new ColumnInfoCollection();
            for (int i = 0; i < tableColumns.Length; i++)
            {
                EvdeFen.Sql.ColumnInfo info = tableColumns[i];
                if (info.GetIsKey())
                    keys.Append(info);
            }

            return keys.GetCount();
        }

        /// <summary>
        /// Row-by-row path: one UPDATE per key row, reusing the SET text from BuildUpdateColumnsSql
        /// and adding a WHERE clause on the key values of that row. Rows the caller already read
        /// from the cursor arrive through data and are processed first. The affected counts are
        /// summed into the returned result set's page size.
        /// </summary>
        private EvdeFen.Sql.IResultSet UpdateRowByRow(EvdeFen.Sql.IResultSet keyRows, ItemList2<object> data)
        {
            EvdeFen.Sql.ColumnInfo[] keyMetadata =
                keyRows.GetMetadata();

            SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns;

            if (Connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdateKeys, false))
            {
                updateColumns = Parser.GetStatement().GetColumns();
            }
            else
            {
                updateColumns = RemoveKeyColumns(GetParser().GetStatement().GetColumns(), keyMetadata);

                if (GetParser().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE && updateColumns == null)
                    throw ErrorFactory.Y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.");
            }

            string query =
                BuildUpdateColumnsSql(updateColumns);

            int affectedRows = 0;
            EvdeFen.Sql.QueryParameterCollection parameterMap =
                iva;

            // All key rows are buffered before any UPDATE runs, so the key cursor is fully read
            // before the target table changes.
            ItemList2<object[]> rows = new ItemList2<object[]>();
            if (data != null && data.tG() > 0)
                rows.Add(data.T());

            while (keyRows.Next())
            {
                object[] rowValues =
                    new object[keyMetadata.Length];

                for (int k = 0; k < keyMetadata.Length; k++)
                {
                    rowValues[k] = keyRows.GetValue(k);
                }
                rows.Add(rowValues);
            }

            for (int j = 0; j < rows.tG(); j++)
            {
                TextBuffer whereClause =
                    new TextBuffer(query).Append(" WHERE ");

                EvdeFen.Sql.QueryParameterCollection rowParameters =
                    new EvdeFen.Sql.QueryParameterCollection();
                // Row parameters are numbered after the statement's own parameters, which are
                // copied into each row's collection first. With two statement parameters, the
                // first key value becomes @3.
                int nextParameter = parameterMap.Size() + 1;

                foreach (EvdeFen.Sql.QueryParameter existingParameter in parameterMap)
                {
                    rowParameters.Add(existingParameter);
                }

                object[] rowValues = rows.yG(j);

                for (int k = 0; k < keyRows.GetColumnCount(); k++)
                {
                    object o = rowValues[k];

                    if (k > 0)
                        whereClause.Append(" AND ");

                    // The key column is qualified with the table alias when there is one,
                    // otherwise with the table name, otherwise left bare. Each identifier is
                    // escaped by IdentifierQuoter.i and wrapped in brackets.
                    if (!StringUtil.IsNullOrEmpty(keyMetadata[k].GetTableAlias()))
                        whereClause.
                            Append("[").
                            Append(IdentifierQuoter.i(keyMetadata[k].GetTableAlias(), "[", "]")).
                            Append("].");
                    else if (!StringUtil.IsNullOrEmpty(keyMetadata[k].GetTableName()))
                        whereClause.
                            Append("[").
                            Append(IdentifierQuoter.i(keyMetadata[k].GetTableName(), "[", "]")).
                            Append("].");

                    whereClause.
                        Append("[").
                        Append(IdentifierQuoter.i(keyMetadata[k].GetColumnAlias(), "[", "]")).
                        Append("]");

                    // A null key value is matched with IS NULL instead of a parameter, since an
                    // equality with NULL matches no row. For keys id and name with values 5 and
                    // null, the clause reads [id]=@3 AND [name] IS NULL, with qualifiers omitted.
                    if (o == null)
                    {
                        whereClause.Append(" IS NULL");
                    }
                    else
                    {
                        int parameterIndex = nextParameter++;
                        string parameterName =
                            parameterIndex.ToString();

                        EvdeFen.Sql.QueryParameter parameter =
                            new EvdeFen.Sql.QueryParameter(parameterName, keyMetadata[k].GetDataType(), o);

                        rowParameters.Add(parameter);

                        whereClause.Append("=").Append("@" + parameterName);
                    }
                }

                string convertedStatement =
                    whereClause.ToString();

                EvdeFen.Sql.IResultSet d = null;
                try
                {
                    // Each generated UPDATE goes through the same execution helper as the key
                    // select, and its result set is closed in the finally block even when reading
                    // the affected count throws.
                    d = ExecuteSelectInsert(SqlParser.Parse(convertedStatement), rowParameters);

                    affectedRows += d.GetRowsAffected();
                }
                finally
                {
                    if (d != null)
                        d.Close();
                }
            }

            return new ResultSetBuilder(Connection, null).SetPageSize(affectedRows).GetResultSet();
        }

        /// <summary>
        /// Row-by-row path for SET values that read other columns. Those values are replaced with
        /// numbered parameters whose per-row values come from the leading columns of each key row.
        /// The trailing key values build the WHERE clause as in UpdateRowByRow.
        /// </summary>
        private EvdeFen.Sql.IResultSet UpdateRowByRowWithExpressions(EvdeFen.Sql.IResultSet keyRows, ItemList2<object> data)
        {
            EvdeFen.Sql.ColumnInfo[] tableColumns =
                Connection.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName());

            EvdeFen.Sql.ColumnInfo[] keyColumnInfos =
                GetKeyColumnInfos(tableColumns);

            SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns;

            if (Connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowUpdateKeys, false))
            {
                updateColumns = Parser.GetStatement().GetColumns();
            }
            else
            {
                updateColumns = RemoveKeyColumns(GetParser().GetStatement().GetColumns(), keyColumnInfos);

                if (GetParser().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE && updateColumns == null)
                    throw ErrorFactory.Y("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.");
            }

            ColumnInfoCollection allColumns = new ColumnInfoCollection(tableColumns);
            ColumnInfoCollection parameterColumns = new ColumnInfoCollection();

            EvdeFen.Sql.QueryParameterCollection parameterMap =
                iva;

            // SET placeholders are numbered after the statement's own parameters. With one
            // statement parameter and two column-reference SET items, they become @2 and @3.
            int nextSetParameter = parameterMap.Size() + 1;

            SqlCollection<EvdeFen.Sql.SqlColumn> setColumns =
                new SqlCollection<EvdeFen.Sql.SqlColumn>();

            int putIndex;
            for (putIndex = 0; putIndex < updateColumns.Size(); putIndex++)
            {
                EvdeFen.Sql.SqlColumn s =
                    updateColumns.Get(putIndex);

                if (s.GetValueExpr() is EvdeFen.Sql.SqlGeneralColumn || s.GetValueExpr() is EvdeFen.Sql.SqlFormulaColumn)
                {
                    EvdeFen.Sql.SqlValueExpression value =
                        new EvdeFen.Sql.SqlValueExpression("@" + nextSetParameter, (EvdeFen.Sql.SqlValue)null);

                    nextSetParameter++;

                    EvdeFen.Sql.SqlColumn column =
                        new EvdeFen.Sql.SqlGeneralColumn(s.GetTable(), s.GetColumnName(), s.GetAlias(), (EvdeFen.Sql.SqlExpression)value, s.HasAlias());

                    setColumns.Add(column);

                    // The referenced column's metadata is kept in parameterColumns so each
                    // placeholder gets the data type of the column named by the SET item. A SET
                    // column missing from the table metadata throws.
                    int findIndex =
                        allColumns.b(s.GetColumnName(), s.GetColumnName());

                    if (findIndex == -1)
                        throw ErrorFactory.Y("UpdateStatement", "The column [{0}] does not exist.", s.GetColumnName());

                    parameterColumns.Append(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)allColumns).GetItem(findIndex));
                }
                else
                {
                    setColumns.Add(s);
                }
            }

            EvdeFen.Sql.SqlBuilder builder =
                EvdeFen.Sql.SqlBuilder.CreateBuilder();

            EvdeFen.Sql.SqlUpdateStatement updateStatement =
                new EvdeFen.Sql.SqlUpdateStatement((EvdeFen.Sql.Dialect)null);
            updateStatement.SetTable(Table);
            updateStatement.SetColumns(setColumns);

            string query =
                builder.Build(updateStatement);

            // Key metadata is appended after the SET parameter columns, so position k in
            // parameterColumns matches position k in each key row.
            for (putIndex = 0; putIndex < keyColumnInfos.Length; putIndex++)
            {
                EvdeFen.Sql.ColumnInfo keyInfo =
                    keyColumnInfos[putIndex];
                parameterColumns.Append(keyInfo);
            }

            int affectedRows = 0;
            ItemList2<object[]> rows = new ItemList2<object[]>();
            if (data != null && data.tG() > 0)
                rows.Add(data.T());

            while (keyRows.Next())
            {
                object[] rowValues =
                    new object[keyRows.GetMetadata().Length];

                for (int k = 0; k < keyRows.GetMetadata().Length; k++)
                {
                    rowValues[k] = keyRows.GetValue(k);
                }
                rows.Add(rowValues);
            }

            for (int top = 0; top < rows.tG(); top++)
            {
                TextBuffer whereClause =
                    new TextBuffer(query).Append(" WHERE ");

                EvdeFen.Sql.QueryParameterCollection rowParameters =
                    new EvdeFen.Sql.QueryParameterCollection();
                int nextParameter = parameterMap.Size() + 1;
                // Recovers how many SET placeholders were created. In the example above
                // nextSetParameter ends at 4, giving 4 - 1 - 1 = 2. The first two row values then
                // bind to @2 and @3, and WHERE parameters start at @4.
                int setParameterCount = nextSetParameter - parameterMap.Size() - 1;

                foreach (EvdeFen.Sql.QueryParameter existingParameter in parameterMap)
                {
                    rowParameters.Add(existingParameter);
                }

                object[] rowValues = rows.yG(top);

                // SET values are bound by position, including nulls, because they must fill their
                // placeholders even when null.
                for (int k = 0; k < setParameterCount; k++)
                {
                    object o = rowValues[k];
                    int parameterIndex = nextParameter++;

                    EvdeFen.Sql.QueryParameter setParameter =
                        new EvdeFen.Sql.QueryParameter(parameterIndex.ToString(), ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)parameterColumns).GetItem(k).GetDataType(), o);
                    rowParameters.Add(setParameter);
                }

                for (int k = setParameterCount; k < keyRows.GetColumnCount(); k++)
                {
                    object o = rowValues[k];

                    // The first key column gets no AND, since the WHERE loop starts at
                    // setParameterCount rather than 0.
                    if (k > setParameterCount)
                        whereClause.Append(" AND ");

                    // Unlike UpdateRowByRow, only the table name qualifies the key column here,
                    // and the plain column name is used instead of the alias.
                    if (!StringUtil.IsNullOrEmpty(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)parameterColumns).GetItem(k).GetTableName()))
                        whereClause.
                            Append("[").
                            Append(IdentifierQuoter.i(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)parameterColumns).GetItem(k).GetTableName(), "[", "]")).
                            Append("].");

                    whereClause.
                        Append("[").
                        Append(IdentifierQuoter.i(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)parameterColumns).GetItem(k).GetColumnName(), "[", "]")).
                        Append("]");

                    if (o == null)
                    {
                        whereClause.Append(" IS NULL");
                    }
                    else
                    {
                        int parameterIndex = nextParameter++;
                        string parameterName =
                            parameterIndex.ToString();

                        EvdeFen.Sql.QueryParameter parameter =
                            new EvdeFen.Sql.QueryParameter(parameterName, ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)parameterColumns).GetItem(k).GetDataType(), o);

                        rowParameters.Add(parameter);

                        whereClause.Append("=").Append("@" + parameterName);
                    }
                }

                string convertedStatement =
                    whereClause.ToString();

                EvdeFen.Sql.IResultSet d = null;
                try
                {
                    d = ExecuteSelectInsert(SqlParser.Parse(convertedStatement), rowParameters);

                    affectedRows += d.GetRowsAffected();
                }
                finally
                {
                    if (d != null)
                        d.Close();
                }
            }

            return new ResultSetBuilder(Connection, null).SetPageSize(affectedRows).GetResultSet();
        }

        /// <summary>
        /// Pairs a parsed key-select statement with the parameter collection it must be executed
        /// with, so BuildKeyQuery can return either the statement's own parameters or the subset a
        /// subquery uses.
        /// </summary>
        internal sealed class ParsedQuery
        {
            private EvdeFen.Sql.SqlParser parser;
            private EvdeFen.Sql.QueryParameterCollection parameters;
            
            public ParsedQuery(EvdeFen.Sql.SqlParser statement, EvdeFen.Sql.QueryParameterCollection parameters)
            {
                this.parser = statement;
                this.parameters = parameters;
            }
            
            public SqlParser GetStatement()
            {
                return this.parser;
            }
            
            public EvdeFen.Sql.QueryParameterCollection GetParameters()
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Set by GetInsertMode when a SET value reads a column or formula; chooses the expression
        /// variants in ExecuteResult and blocks the run-as-written shortcut.
        /// </summary>
        private bool referencesColumns = false;
        /// <summary>
        /// Cache for GetKeyColumns, filled on first use and never reset by this class.
        /// </summary>
        private SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = null;
        /// <summary>
        /// Extra-info key read from each column's metadata in GetInsertMode to find non-key columns
        /// that may still appear in a key-only WHERE clause.
        /// </summary>
        public static string IsValidInWhereKey = "IsValidInWhere";
    }
}
