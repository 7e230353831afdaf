/*
 * Provides three pieces for query execution: a data access that does nothing, a rewrite that
 * checks and inlines common table expressions, and a join cursor that builds and runs the
 * pushed-down query for one table source. CteStatementRewriter.BuildStatement runs
 * CteRecursionChecker over the WITH clause and then has CteReferenceInliner replace CTE references
 * in place and strip the clause. PushdownResultSetReader.OpenResult picks the query for a table
 * (pivot, nested join, table-valued function, sub-query or plain table). It runs that query
 * through ExecutePushdown or ExecuteTable, and ReadRow then copies rows into an IRowList. ReadRow
 * stops once canRead is false, and only ResetResult or a successful GetCachedRowCount sets it true
 * again.
 */
using System;
using System.Data;
using System.Collections.Generic;
using EvdeFen.Sql;
using System.Linq;

namespace DataAccess {
    internal sealed partial class NullDataAccess : EvdeFen.Sql.IDataAccess {
        /// <summary>
        /// Every member is inert. Metadata queries return empty arrays, statement and query calls
        /// return null, and connection and transaction calls do nothing, so callers must accept
        /// null from CreateStatement, PrepareQuery and ExecuteQuery.
        /// </summary>
        public EvdeFen.Sql.IDataAccess GetNext(
            ) {
            return null;
        }
        /// <summary>
        /// Always 0, because SetIsolationLevel keeps nothing.
        /// </summary>
        public int GetIsolationLevel(
            ) {
            return 0;
        }
        public bool GetAutoCommit(
            ) {
            return false;
        }
        /// <summary>
        /// A new zero-length array is returned rather than null, so callers can loop over the
        /// result without a null check.
        /// </summary>
        public EvdeFen.Sql.CatalogInfo[] GetCatalogs(
            ) {
            return new EvdeFen.Sql.CatalogInfo[0];
        }
        public EvdeFen.Sql.SchemaInfo[] GetSchemas(
            string catalog) {
            return new EvdeFen.Sql.SchemaInfo[0];
        }
        public EvdeFen.Sql.TableInfo[] GetTables(
            string catalog, string schema, string table, string[] types) {
            return new EvdeFen.Sql.TableInfo[0];
        }
        public EvdeFen.Sql.ColumnInfo[] GetColumns(
            string catalog, string schema, string table, string column) {
            return new EvdeFen.Sql.ColumnInfo[0];
        }
        public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(
            string catalog, string schema, string table) {
            return new EvdeFen.Sql.PrimaryKeyInfo[0];
        }
        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(
            string catalog, string schema, string table, int kind) {
            return new EvdeFen.Sql.ForeignKeyInfo[0];
        }
        public EvdeFen.Sql.IndexInfo[] GetIndexes(
            string catalog, string schema, string table) {
            return new EvdeFen.Sql.IndexInfo[0];
        }
        public EvdeFen.Sql.SpInfo[] GetProcedures(
            string catalog, string schema, string procedure) {
            return new EvdeFen.Sql.SpInfo[0];
        }
        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(
            string catalog, string schema, string procedure) {
            return new EvdeFen.Sql.SpParameterInfo[0];
        }
        /// <summary>
        /// Null here means a caller that chains PrepareQuery or ExecuteQuery on this result gets no
        /// statement to work with.
        /// </summary>
        public EvdeFen.Sql.IDataStatement CreateStatement(
            EvdeFen.Sql.SQLQuery query) {
            return null;
        }
        public EvdeFen.Sql.PreparedResult PrepareQuery(
            EvdeFen.Sql.IDataStatement statement) {
            return null;
        }
        public EvdeFen.Sql.IResultSet ExecuteQuery(
            EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) {
            return null;
        }
        /// <summary>
        /// None of these methods touches state, so calling them in any order, or more than once,
        /// has no effect.
        /// </summary>
        public void TestConnection(
            ) {
        }
        public void Connect(
            ) {
        }
        public void Disconnect(
            ) {
        }
        public void Reset(
            ) {
        }
        public void SetAutoCommit(
            bool value) {
        }
        public void BeginTransaction(
            ) {
        }
        public void CommitTransaction(
            ) {
        }
        public void RollbackTransaction(
            ) {
        }
        public void SetIsolationLevel(
            int level) {
        }
        public void CancelQuery(
            EvdeFen.Sql.IDataStatement statement) {
        }
    }
    /// <summary>
    /// Table-function resolver for queries that carry a WITH clause. It rewrites the select so CTEs
    /// become inline sub-queries before execution.
    /// </summary>
    internal sealed class CteStatementRewriter : TableFunctionResolver {
        public CteStatementRewriter(FormulaQuery query, EvdeFen.Sql.IFunctionResolver resolver)
            : base(query, resolver) {
        }
        /// <summary>
        /// Ignores the incoming flag and always passes false to the base implementation.
        /// </summary>
        protected override QueryExecutor2 CreateCall(QueryContext context, FormulaQuery query, bool flag) {
            return base.CreateCall(context, query, false);
        }
        /// <summary>
        /// Unwraps the select through GetQuery().GetQuery().GetSelect() and changes it in place,
        /// returning the same object. It returns null when there is no WITH clause, when the clause
        /// is empty, or when the statement is neither a plain select nor a union.
        /// </summary>
        protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(FormulaQuery query) {
            EvdeFen.Sql.SqlQueryStatement statement = query.GetQuery(
            ).GetQuery(
            ).GetSelect();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCommonTableExpression> withClause = statement.GetWithClause();
            if(withClause == null || withClause.Size(
            ) == 0) {
                return null;
            }
            // The checker must run first because CteReferenceInliner calls SetWithClause(null),
            // after which GetWithClause would give the checker nothing to validate.
            if((statement is EvdeFen.Sql.SqlSelectStatement) || (statement is EvdeFen.Sql.SqlSelectUnionStatement)) {
                CteRecursionChecker checker = new CteRecursionChecker();
                checker.ValidateRecursiveCtes(statement.GetWithClause());
                CteReferenceInliner inliner = new CteReferenceInliner();
                inliner.Modify(new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)statement));
                return statement;
            }
            return null;
        }
    }
    /// <summary>
    /// Runs one RecursivePartValidator per CTE over that CTE's own query. It throws as soon as a
    /// select block that reads the CTE's own name also aggregates.
    /// </summary>
    internal sealed class CteRecursionChecker {
        public void ValidateRecursiveCtes(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCommonTableExpression> ctes) {
            // Expects a non-null collection, which BuildStatement guarantees by returning early on
            // a null or empty clause.
            for(int index = 0;index < ctes.Size(
            );++index) {
                EvdeFen.Sql.SqlCommonTableExpression cte = ctes.Get(index);
                CteRecursionChecker.RecursivePartValidator validator = new CteRecursionChecker.RecursivePartValidator(cte.GetName(
                ));
                validator.Modify(new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)cte.GetQuery(
                )));
            }
        }
        /// <summary>
        /// Tracks one ValidationState per select block, so aggregation in one branch of a union is
        /// judged only against references in that same branch.
        /// </summary>
        private sealed class RecursivePartValidator : EvdeFen.Sql.SqlModifier {
            public RecursivePartValidator(string cteName) {
                this.cteName = cteName;
            }
            /// <summary>
            /// Statements other than select or union return false unchecked. For a plain select, a
            /// HAVING clause or a non-empty GROUP BY marks the block as aggregating before its
            /// children are visited.
            /// </summary>
            protected override bool Modify(EvdeFen.Sql.SqlStatement statement) {
                if(!(statement is EvdeFen.Sql.SqlSelectStatement) && !(statement is EvdeFen.Sql.SqlSelectUnionStatement)) {
                    return false;
                }
                CteRecursionChecker.RecursivePartValidator.ValidationState state = new CteRecursionChecker.RecursivePartValidator.ValidationState(
                );
                if(statement is EvdeFen.Sql.SqlSelectStatement) {
                    EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)statement;
                    if(select.GetHavingClause(
                    ) != null || ((select.GetGroupBy(
                    ) != null) && ( (select.GetGroupBy(
                    ).Size(
                    )) > 0) )) {
                        state.HasAggregate = true;
                    }
                }
                // The block's state goes into states before base.Modify walks the tables and
                // columns, and is read back with J afterwards. Example: a CTE t whose body is
                // SELECT n FROM t GROUP BY n sets IsRecursive from table t and HasAggregate from
                // GROUP BY, so the throw below fires.
                states.o(state);
                bool modified = base.Modify(statement);
                state = states.J(
                );
                // Both flags must be set on the same block. An anchor SELECT with GROUP BY that
                // does not read the CTE passes.
                if(state.IsRecursive && state.HasAggregate) {
                    throw new System.Exception("Aggregate functions, GROUP BY or HAVING are not allowed in the recursive part of a recursive CTE '" + this.cteName + "'.");
                }
                return modified;
            }
            /// <summary>
            /// The |= keeps IsRecursive true once any table in the block matched the CTE name
            /// through SqlNames.NamesEqual.
            /// </summary>
            protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable table) {
                CteRecursionChecker.RecursivePartValidator.ValidationState current = states.k(
                );
                current.IsRecursive |= SqlNames.NamesEqual(table.GetName(
                ),this.cteName);
                return base.Visit(table);
            }
            /// <summary>
            /// Only formula columns are tested, by their column name through
            /// SelectBinder.IsAggregateFunction. All columns still go to base.Visit.
            /// </summary>
            protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
                if(column is EvdeFen.Sql.SqlFormulaColumn) {
                    EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
                    CteRecursionChecker.RecursivePartValidator.ValidationState current = states.k(
                    );
                    current.HasAggregate |= SelectBinder.IsAggregateFunction(formula.GetColumnName(
                    ));
                }
                return base.Visit(column);
            }
            private readonly string cteName;
            private readonly ElementStack<CteRecursionChecker.RecursivePartValidator.ValidationState> states = new ElementStack<CteRecursionChecker.RecursivePartValidator.ValidationState>(
            );
            /// <summary>
            /// Both flags start false. A block sets them only through the checks in Modify and the
            /// two Visit overrides.
            /// </summary>
            private sealed class ValidationState {
                public ValidationState(
                    ) {
                }
                public bool HasAggregate;
                public bool IsRecursive;
            }
        }
    }
    /// <summary>
    /// Replaces each table reference that names a CTE with a SqlTable carrying the CTE's query.
    /// Catalog, schema, alias, join, pivot and the other table parts are kept. resolvedQueries lets
    /// repeated references to one CTE share one inlined query.
    /// </summary>
    internal sealed class CteReferenceInliner : EvdeFen.Sql.SqlModifier {
        /// <summary>
        /// Only the first plain select builds cteMap and clears the WITH clause. Later selects,
        /// including the clones processed by InlineQuery, reuse the same map. Union statements go
        /// straight to base.Modify.
        /// </summary>
        protected override bool Modify(EvdeFen.Sql.SqlStatement statement) {
            if(!(statement is EvdeFen.Sql.SqlSelectStatement) && !(statement is EvdeFen.Sql.SqlSelectUnionStatement)) {
                return false;
            }
            if(statement is EvdeFen.Sql.SqlSelectStatement) {
                if(withClause == null) {
                    withClause = statement.GetWithClause(
                    );
                }
                // Clearing the clause once, right after indexing, leaves the statement with only
                // inlined sub-queries while cteMap still holds the definitions.
                if(cteMap == null) {
                    this.IndexCtes(withClause);
                    statement.SetWithClause(null);
                }
            }
            return base.Modify(statement);
        }
        /// <summary>
        /// base.Visit runs first so nested parts of the table are processed before the name lookup.
        /// Matching is case-insensitive because keys are lowercased.
        /// </summary>
        protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable table) {
            table = base.Visit(table);
            EvdeFen.Sql.SqlCommonTableExpression cte = FindCte(table.GetName(
            ));
            if(cte != null) {
                string key = table.GetName(
                ).ToLower(
                );
                // Seeing the key already in referenceCounts means the name is met again while its
                // own body is being inlined. That branch calls x(key,1) and leaves the table as a
                // plain reference to the CTE name.
                if(!this.referenceCounts.ContainsKey(key)) {
                    EvdeFen.Sql.SqlQueryStatement query = resolvedQueries.J(key);
                    if(query == null) {
                        // Example: WITH t AS (SELECT 1 UNION ALL SELECT n+1 FROM t) SELECT * FROM
                        // t. The outer t gets 0 here. Inlining the clone meets t again and takes
                        // the else branch, so J(key) > 0 gives isRecursive true and the union is
                        // wrapped as NamedUnionStatement(query, "t", true).
                        this.referenceCounts.x(key,0);
                        query = InlineQuery(cte.GetQuery(
                        ));
                        bool isRecursive = this.referenceCounts.J(key) > 0;
                        this.referenceCounts.k(key);
                        if(query is EvdeFen.Sql.SqlSelectUnionStatement) {
                            query = new NamedUnionStatement((EvdeFen.Sql.SqlSelectUnionStatement)query,cte.GetName(
                            ),isRecursive);
                        }
                        // Caching by lowercase name means a second reference to the same CTE
                        // reuses this inlined query instead of inlining again.
                        resolvedQueries.x(key,query);
                    }
                    table = this.CreateTable(table,cte.GetName(
                    ),query);
                } else {
                    this.referenceCounts.x(key,1);
                }
            }
            return table;
        }
        /// <summary>
        /// Handles columns qualified by a CTE name, such as t.* or t.n. Unqualified columns, or
        /// columns whose alias is empty or names no CTE, come back unchanged.
        /// </summary>
        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
            if(column.GetTable(
            ) == null) {
                return column;
            }
            string alias = column.GetTable(
            ).GetAlias(
            );
            if(SqlNames.IsNullOrEmpty(alias)) {
                return column;
            }
            EvdeFen.Sql.SqlCommonTableExpression cte = FindCte(alias);
            if(cte == null) {
                return column;
            }
            // Wildcard and general columns are rebuilt around a table holding the CTE's own query
            // from cteMap, with their name, alias, value expression and alias flag copied. Any
            // other column kind goes to base.Visit instead.
            if(column is EvdeFen.Sql.SqlWildcardColumn) {
                EvdeFen.Sql.SqlTable table = Visit(column.GetTable(
                ));
                column = new EvdeFen.Sql.SqlWildcardColumn(CreateCteTable(table,cte));
            } else 
            if(column is EvdeFen.Sql.SqlGeneralColumn) {
                EvdeFen.Sql.SqlTable table = Visit(column.GetTable(
                ));
                column = new EvdeFen.Sql.SqlGeneralColumn(CreateCteTable(table,cte),column.GetColumnName(
                ),column.GetAlias(
                ),column.GetValueExpr(
                ),column.HasAlias(
                ));
            } else {
                column = base.Visit(column);
            }
            return column;
        }
        /// <summary>
        /// Works on query.Clone() rather than the CTE's own query object, and runs this same
        /// modifier on it. Nested CTE references inside a CTE body are therefore inlined with the
        /// shared maps and counts.
        /// </summary>
        private EvdeFen.Sql.SqlQueryStatement InlineQuery(EvdeFen.Sql.SqlQueryStatement query) {
            EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)query.Clone(
            ));
            this.Modify(parser);
            return parser.GetSelect(
            );
        }
        /// <summary>
        /// Keys are lowercased names, matching the lookup in FindCte and the keys used in Visit.
        /// </summary>
        private void IndexCtes(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCommonTableExpression> ctes) {
            cteMap = new KeyValueMap<string, EvdeFen.Sql.SqlCommonTableExpression>(
            );
            foreach(EvdeFen.Sql.SqlCommonTableExpression cte in ctes) {
                string key = cte.GetName(
                ).ToLower(
                );
                cteMap.x(key,cte);
            }
        }
        /// <summary>
        /// Must only be called after IndexCtes has run, since cteMap is null before the first plain
        /// select passes through Modify.
        /// </summary>
        private EvdeFen.Sql.SqlCommonTableExpression FindCte(string name) {
            return cteMap.J(name.ToLower(
            ));
        }
        private EvdeFen.Sql.SqlTable CreateCteTable(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCommonTableExpression cte) {
            return this.CreateTable(table,cte.GetName(
            ),cte.GetQuery());
        }
        /// <summary>
        /// Copies every part of the source table except the name and query, which come from the
        /// caller.
        /// </summary>
        private EvdeFen.Sql.SqlTable CreateTable(EvdeFen.Sql.SqlTable table, string name, EvdeFen.Sql.SqlQueryStatement query) {
            return new EvdeFen.Sql.SqlTable(table.GetCatalog(
            ),table.GetSchema(
            ),name,table.GetAlias(
            ),table.GetJoin(
            ),table.GetNestedJoin(
            ),query,table.GetTableValueFunction(
            ),table.GetCrossApply(
            ),table.GetPivot(
            ));
        }
        /// <summary>
        /// Inlined CTE queries by lowercase name, shared by every reference met during this
        /// modifier's use.
        /// </summary>
        private KeyValueMap<string, EvdeFen.Sql.SqlQueryStatement> resolvedQueries = new KeyValueMap<string, EvdeFen.Sql.SqlQueryStatement>(
        );
        /// <summary>
        /// Holds a key only while that CTE's body is being inlined. A value above 0 afterwards
        /// marks the CTE as referring to itself.
        /// </summary>
        private KeyValueMap<string, int> referenceCounts = new KeyValueMap<string, int>(
        );
        private KeyValueMap<string, EvdeFen.Sql.SqlCommonTableExpression> cteMap;
        private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCommonTableExpression> withClause;
    }
    /// <summary>
    /// Assert forwards to AssertWithMessage with the fixed message "Assertion".
    /// </summary>
    internal class AssertHelper {
        public static void Assert(bool condition) {
            AssertHelper.AssertWithMessage(condition,"Assertion");
        }
        public static void AssertWithMessage(bool condition, string message) {
        }
    }
    /// <summary>
    /// Join cursor whose result is an IResultSet produced by pushing a query for one table source
    /// to a data access. Rows are then copied into IRowList values.
    /// </summary>
    internal class PushdownResultSetReader : JoinCursorBase<EvdeFen.Sql.IResultSet> {
        private EvdeFen.Sql.IDataAccess dataAccess;
        private QueryContext context;
        /// <summary>
        /// Gates ReadRow. ReadRow clears it at the end of data, and only ResetResult or a new page
        /// from GetCachedRowCount sets it again.
        /// </summary>
        private bool canRead;
        private bool isLeftSemi;
        private bool useMirorelTime;
        /// <summary>
        /// The time option is read once from host options here, defaulting to false, and passed
        /// into every TypedValue built in ReadRow. A left-semi join is noted so that execution
        /// targets context.yG() rather than dataAccess.
        /// </summary>
        internal PushdownResultSetReader(EvdeFen.Sql.IDataAccess dataAccess, QueryContext context, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType, CancelToken cancelToken, bool flag, IQueryContext queryContext)
           : base(table,joinType,cancelToken,flag,queryContext) {
            this.dataAccess = dataAccess;
            this.context = context;
            isLeftSemi = joinType == EvdeFen.Sql.JoinType.LEFT_SEMI;
            useMirorelTime = context.ys(
            ).GetBoolOption(EvdeFen.Sql.DbOptions.UseMIRORELTime,false);
        }
        protected override EvdeFen.Sql.ColumnInfo[] ReadMetadata(EvdeFen.Sql.IResultSet result, JoinExecutionContext executionContext) {
            return result.GetMetadata(
            );
        }
        protected override void CloseResult(EvdeFen.Sql.IResultSet result) {
            if(result != null) {
                result.Close(
                );
            }
        }
        /// <summary>
        /// Chooses a query by table shape. A pivot uses the first pushed select rebuilt by
        /// executionContext.v. A nested join uses the first pushed select unless it is a marked
        /// pushed join. A table-valued function has no query. Anything else uses table.GetQuery().
        /// A select, union or composite query then goes to ExecutePushdown, and everything else,
        /// including a null query, goes to ExecuteTable.
        /// </summary>
        protected override EvdeFen.Sql.IResultSet OpenResult(JoinExecutionContext executionContext, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns, IRowList row, int behavior) {
            // Trace text is built only when TraceLog.K is set, so string formatting costs nothing
            // when tracing is off.
            string message = (TraceLog.K) ? "Composing query to push into '" + dataAccess + "'" : "";
            bool pushJoin = false;
            EvdeFen.Sql.SqlQueryStatement query = null;
            if(table.GetPivot(
            ) != null) {
                query = executionContext.r(isLeftSemi,false,table).NI(
                )[0].GetSelect(
                );
                string[] columnNames = this.GetPivotColumnNames(query.GetColumns(
                ),table,executionContext,columns,row);
                // executionContext.v may return null, in which case the pivot table falls through
                // to ExecuteTable below.
                query = executionContext.v(query,table,columnNames);
                if(query != null && TraceLog.K) {
                    message = "*** Construct and execute internal " + ((table.GetPivot(
                    ).GetType(
                    ) == EvdeFen.Sql.PIVOTType.PIVOT) ? "pivot" : "unpivot") + " query ***\n\t" + query;
                }
            } else 
            if(table.GetNestedJoin(
            ) != null) {
                string name = table.GetName(
                );
                // Names with this fixed prefix mark a join to be pushed. The query stays null so
                // ExecuteTable handles it.
                if(!SqlNames.IsNullOrEmpty(name) && name.StartsWith("mj1234567890")) {
                    pushJoin = true;
                } else {
                    query = executionContext.r(isLeftSemi,false,table).NI(
                    )[0].GetSelect(
                    );
                }
                if(TraceLog.K) {
                    message = (pushJoin) ? "*** Pushing join ***" : "*** Executing nested join ***";
                }
            } else 
            if(table.IsFunctionValueTable(
            )) {
                if(TraceLog.K) {
                    message = "*** Executing TVF-query ***";
                }
            } else {
                query = table.GetQuery(
                );
                if(query != null) {
                    if(TraceLog.K) {
                        if(query is NamedUnionStatement) {
                            bool isRecursive = ((NamedUnionStatement)query).IsAll(
                            );
                            string cteName = ((NamedUnionStatement)query).GetOperator(
                            );
                            message = "*** Executing " + (isRecursive ? "recursive" : "union") + " CTE query of name '" + cteName + "' ***\n\t" + query;
                        } else {
                            message = "*** Executing sub-query ***\n\t" + query;
                        }
                    }
                    // When behavior is already 2 nothing changes. Otherwise Xm is called for the
                    // table, and if Xd then holds, behavior becomes 2, which the trace text calls
                    // schema-only.
                    if(behavior != 2) {
                        executionContext.Xm(table);
                        if(executionContext.Xd(table)) {
                            behavior = 2;
                            if(TraceLog.K) {
                                message = "*** Executing sub-query (schema-only detected) ***\n\t" + query;
                            }
                        }
                    }
                }
            }
            EvdeFen.Sql.IResultSet result = null;
            System.Exception error = null;
            // TraceLog.T receives the error and the result in finally, so failures are traced as
            // well. The bare throw rethrows the original exception with its stack unchanged.
            try {
                TraceLog.b(message);
                result = ((query != null) && ( (((query is EvdeFen.Sql.SqlSelectStatement) || (query is EvdeFen.Sql.SqlSelectUnionStatement)) || (query is CompositeQueryStatement)) )) ? this.ExecutePushdown(query,row,behavior,executionContext) : this.ExecuteTable(table,executionContext,behavior);
            } catch(System.Exception ex) {
                error = ex;
                throw;
            } finally {
                TraceLog.T(error,result);
            }
            return result;
        }
        /// <summary>
        /// Returns the visible source column names for a pivot, or null when no expansion is
        /// needed. PIVOT always expands, while UNPIVOT expands only when the select list has a
        /// wildcard column or a column named "*".
        /// </summary>
        private string[] GetPivotColumnNames(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns, EvdeFen.Sql.SqlTable table, JoinExecutionContext executionContext, EvdeFen.Sql.ColumnInfo[] columns, IRowList row) {
            bool expandAll = table.GetPivot(
            ).GetType(
            ) == EvdeFen.Sql.PIVOTType.PIVOT;
            EvdeFen.Sql.ColumnInfo[] sourceColumns;
            if(!expandAll) {
                foreach(EvdeFen.Sql.SqlColumn column in selectColumns) {
                    if(column is EvdeFen.Sql.SqlWildcardColumn || SqlNames.NamesEqual(column.GetColumnName(
                    ),"*")) {
                        expandAll = true;
                        break;
                    }
                }
            }
            sourceColumns = null;
            // Source tables take their columns from host metadata. Other sources are reopened
            // through OpenResult with behavior 2 on a copy whose pivot is null, so the pivot is
            // not applied again, and the column list is read from that result.
            if(expandAll) {
                if(table.IsSourceTable(
                )) {
                    sourceColumns = this.context.ys(
                    ).GetColumns(table.GetCatalog(
                    ),table.GetSchema(
                    ),table.GetName(
                    ));
                } else {
                    EvdeFen.Sql.SqlTable unpivoted = new EvdeFen.Sql.SqlTable(table.GetCatalog(
                    ),table.GetSchema(
                    ),table.GetName(
                    ),table.GetAlias(
                    ),table.GetJoin(
                    ),table.GetNestedJoin(
                    ),table.GetQuery(
                    ),table.GetTableValueFunction(
                    ),table.GetCrossApply(
                    ),null);
                    sourceColumns = this.OpenResult(executionContext,unpivoted,columns,row,2).GetMetadata(
                    );
                }
            }
            if(sourceColumns == null) {
                return null;
            }
            string[] names = new string [sourceColumns.Length];
            System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>(
            );
            // A column's alias is used when present, otherwise its name. Example: source columns
            // Id and ID both give key "id", so the second one raises an ambiguous-column error
            // against the pivot's alias.
            for(int index = 0;index < sourceColumns.Length;++index) {
                EvdeFen.Sql.ColumnInfo column = sourceColumns[index];
                string name = (SqlNames.IsNullOrEmpty(column.GetColumnAlias())) ? column.GetColumnName(
                ) : column.GetColumnAlias(
                );
                string key = name.ToLower(
                );
                if(seen.Contains(key)) {
                    SelectBinder.ThrowAmbiguousColumn(name,new EvdeFen.Sql.SqlTable(table.GetPivot(
                    ).GetAlias(
                    )));
                }
                seen.Add(key);
                names[index] = name;
            }
            return names;
        }
        /// <summary>
        /// Tries cheap results first: a dummy table with no column matching Xc, a VALUES derived
        /// table, then a cached result from the root FormulaQuery. Only after that is the pushed
        /// plan built and executed.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteTable(EvdeFen.Sql.SqlTable table, JoinExecutionContext executionContext, int behavior) {
            if(DummyResultSet.IsDummyTable(table)) {
                bool hasColumn = false;
                using(ItemEnumerator<ColumnSource> sources = executionContext.NO(table.GetAlias(
                )).i(
                )) {
                    while(sources.MoveNext())
                        if(sources.Current.Xc()) {
                            hasColumn = true;
                            break;
                        }
                }
                if(!hasColumn) {
                    return DummyResultSet.CreateResultSet(
                    );
                }
            }
            if(ValuesResultSet.IsValuesDerivedTable(table)) {
                return (EvdeFen.Sql.IResultSet)ValuesResultSet.Create(table.GetTableValueFunction(
                ));
            }
            EvdeFen.Sql.IDataStatement root = executionContext.Ne(
            ).GetRootNode(
            );
            if(root is FormulaQuery) {
                IResultCursor cached = ((FormulaQuery)root).GetResult(table.GetName());
                if(cached != null) return cached;
            }
            IConnectionHost host = this.context.ys(
            );
            IPushedSelectStatements plan;
            plan = executionContext.r(isLeftSemi,false,table);
            EvdeFen.Sql.SqlParser[] parsers = plan.NI(
            );
            // When Xd holds, a source table is not queried at all and gets a row-less result built
            // from host column metadata. Any other table is still executed, with behavior 2.
            if(executionContext.Xd(table)) {
                if(table.IsSourceTable(
                )) {
                    if(TraceLog.K) {
                        TraceLog.f((parsers.Length > 1) ? "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!" : "!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + parsers[0].GetSelect());
                    }
                    EvdeFen.Sql.ColumnInfo[] tableColumns = host.GetColumns(table.GetCatalog(
                    ),table.GetSchema(
                    ),table.GetName(
                    ));
                    EvdeFen.Sql.ColumnInfo[] metaInfos = EvdeFen.Sql.InfoUtilities.ConvertToMetaInfos(
                   (tableColumns));
                    return this.CreateMetadataOnlyResultSet(metaInfos);
                } else {
                    behavior = 2;
                    if(TraceLog.K) {
                        TraceLog.f("!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected !!! -> \n\t" + parsers[0].GetSelect());
                    }
                }
            }
            bool executeDirect = executionContext.XZ(table) || plan.Nm(
            );
            // Several pushed parsers, or an ordered root, go through PendingSliceResultSet. When
            // that result has no metadata, a metadata-only result from host columns is returned in
            // its place.
            if(parsers.Length > 1 || executionContext.Ne(
            ).IsOrdered(
            )) {
                EvdeFen.Sql.IResultSet sliced = (EvdeFen.Sql.IResultSet)new PendingSliceResultSet(executionContext,parsers,table,isLeftSemi,dataAccess,this.context,behavior,executeDirect);
                if(sliced.GetMetadata(
                ) == null) {
                    EvdeFen.Sql.ColumnInfo[] tableColumns = host.GetColumns(table.GetCatalog(
                    ),table.GetSchema(
                    ),table.GetName(
                    ));
                    EvdeFen.Sql.ColumnInfo[] metaInfos = EvdeFen.Sql.InfoUtilities.ConvertToMetaInfos(
                   (tableColumns));
                    return this.CreateMetadataOnlyResultSet(metaInfos);
                }
                return sliced;
            }
            // For a non-schema-only run whose scope state is a QuantifierState in four mode, the
            // first select is wrapped in a LimitedQueryStatement using the state's limit. The root
            // expression for the table is re-registered under the wrapped select's table before
            // the slice is run.
            if(behavior != 2) {
                object state = executionContext.Ne().GetScope().w(table);
                if(state is QuantifierState && ((QuantifierState)state).IsFourMode()) {
                    CompositeQueryStatement slice = new LimitedQueryStatement((((QuantifierState)state).GetLimit()));
                    slice.AddSubQuery(
                    parsers[0].GetSelect(
                    ));
                    executionContext.Ne(
                    ).GetRootNode(
                    ).SetExpression(parsers[0].GetSelect(
                    ).GetTable(
                    ),executionContext.Ne(
                    ).GetRootNode(
                    ).GetExpression(table));
                    if(TraceLog.K) {
                        TraceLog.f("*** Slicing the pushed query vertically *** -> \n\t" + parsers[0].GetSelect());
                    }
                    EvdeFen.Sql.IResultSet sliceResult = this.ExecuteSlice(slice,behavior,executionContext,executeDirect);
                    // A null slice result is only traced as a warning. Control then falls through
                    // to the ordinary pushed query below.
                    if(sliceResult != null) {
                        return sliceResult;
                    } else {
                        TraceLog.f("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t" + parsers[0].GetSelect());
                    }
                }
            }
            // The pushed query is built from the first parser only and passed to context.yX before
            // execution.
            FormulaQuery pushed = this.context.t(executionContext.Ne(
            ).GetRootNode(),parsers[0],null,executionContext.Ne(
            ).GetAliasMap());
            if(TraceLog.K) {
                TraceLog.f("*** Pushed query " + ((behavior == 2) ? "(schema only) " : "") + "*** -> \n\t" + ((parsers[0].GetSelect(
                ) == null) ? parsers[0].GetOriginal(
                ) : parsers[0].GetSelect(
                ).ToString(
                )));
            }
            this.context.yX(pushed);
            if(executeDirect) {
                return this.context.ExecuteQuery(pushed,pushed.GetQueryParameters(
                ),behavior);
            }
            // Left-semi joins use context.yG() as target, all others use the dataAccess given at
            // construction.
            EvdeFen.Sql.IDataAccess target = (isLeftSemi) ? this.context.yG(
            ) : this.dataAccess;
            TraceLog.a(pushed.GetQueryParameters(
            ),"Pushed parameters: ");
            // For table-valued functions, passThrough combines a host boolean setting with the
            // query's own pass-through flag. Native query tables just get pass-through set.
            // Otherwise a function table goes to a PassthroughDataAccess over the host's secondary
            // access, and any other name must be in the ServerSideFunctions option.
            if(table.IsFunctionValueTable(
            )) {
                bool passThrough = host.GetBoolSetting("",false) || pushed.GetQueryPassThrough(
                );
                if(SelectBinder.IsNativeQueryTable(table)) {
                    pushed.SetQueryPassThrough(true);
                } else 
                if(!passThrough) {
                    if(PassthroughDataAccess.IsFunctionTable(table)) {
                        PassthroughDataAccess passthrough = new PassthroughDataAccess(host,host.GetSecondaryAccess(
                        ));
                        return ((EvdeFen.Sql.IDataAccess)passthrough).ExecuteQuery(pushed,pushed.GetQueryParameters(
                        ),behavior);
                    }
                    string[] serverFunctions = host.GetListOption(EvdeFen.Sql.DbOptions.ServerSideFunctions,null);
                    bool supported = false;
                    // The loop stops at the first name that matches through SqlNames.NamesEqual. A
                    // null option list leaves supported false, so the exception below is thrown.
                    for(int index = 0;serverFunctions != null && (index < serverFunctions.Length && !supported);index++) {
                        string functionName = serverFunctions[index];
                        supported = SqlNames.NamesEqual(table.GetName(),functionName);
                    }
                    if(!supported) {
                        throw new System.Exception("Table value function [" + table.GetName(
                        ) + "] is not supported");
                    }
                }
            }
            return target.ExecuteQuery(pushed,pushed.GetQueryParameters(
            ),behavior);
        }
        private EvdeFen.Sql.IResultSet CreateMetadataOnlyResultSet(EvdeFen.Sql.ColumnInfo[] columns) {
            return new PushdownResultSetReader.MetadataOnlyResultSet(columns);
        }
        /// <summary>
        /// Builds a FormulaQuery over the composite statement with no alias map and returns the
        /// scope's result. A null return makes ExecuteTable fall back to the plain pushed query.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteSlice(CompositeQueryStatement statement, int behavior, JoinExecutionContext executionContext, bool executeDirect) {
            FormulaQuery query = this.context.t(executionContext.Ne(
            ).GetRootNode(),new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)statement),null,null);
            return executionContext.Ne(
            ).GetScope(
            ).x(query,behavior,this.context,this.context.ys(
            ));
        }
        /// <summary>
        /// Used when there is no outer row. The conditions the context finds for the statement are
        /// applied through ApplyAll, and null is returned when there are none.
        /// </summary>
        private ConditionBatch PrepareConditions(EvdeFen.Sql.SqlQueryStatement statement, JoinExecutionContext executionContext) {
            ConditionBatch conditions = executionContext.Ny(statement);
            if(conditions != null) {
                conditions.ApplyAll(executionContext.Ne(
                ));
            }
            return conditions;
        }
        /// <summary>
        /// Used when an outer row exists. The same conditions are bound to that row's values
        /// through BindAll instead of being applied.
        /// </summary>
        private ConditionBatch BindConditions(EvdeFen.Sql.SqlQueryStatement statement, JoinExecutionContext executionContext, IRowList row) {
            ConditionBatch conditions = executionContext.Ny(statement);
            if(conditions != null) {
                conditions.BindAll(row);
            }
            return conditions;
        }
        protected bool UsesMirorelTime() {
            return this.useMirorelTime;
        }
        /// <summary>
        /// An inner single-table join attaches prepared or row-bound conditions and sets the flag
        /// passed to context.I. A tracked select of the first kind that passes CanPushDirectly goes
        /// straight to dataAccess with behavior 0. Otherwise a tracked select sets the flag unless
        /// it is of the second kind.
        /// </summary>
        protected EvdeFen.Sql.IResultSet ExecutePushdown(EvdeFen.Sql.SqlQueryStatement statement, IRowList row, int behavior, JoinExecutionContext executionContext) {
            FormulaQuery query = this.context.t(executionContext.Ne(
            ).GetRootNode(),new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)statement),null,null);
            bool flag = false;
            if(this.IsInnerSingleTable()) {
                ConditionBatch conditions = (row == null) ? this.PrepareConditions(statement,executionContext) : this.BindConditions(statement,executionContext,row);
                if(conditions != null) {
                    query.SetAlias(conditions);
                }
                flag = true;
            } else 
            if(statement is TrackedSelectStatement) {
                if(((TrackedSelectStatement)statement).IsFirstKind()) {
                    if(this.CanPushDirectly(statement)) {
                        if(TraceLog.K) {
                            TraceLog.f("*** Part of the mocked query pushed directly to provider  -> \n\t" + statement);
                        }
                        TraceLog.a(query.GetQueryParameters(
                        ),"Pushed parameters: ");
                        return (EvdeFen.Sql.IResultSet)this.dataAccess.ExecuteQuery(query,query.GetQueryParameters(
                        ),0);
                    }
                }
                flag = !((TrackedSelectStatement)statement).IsSecondKind();
            }
            return (EvdeFen.Sql.IResultSet)this.context.I(query,behavior,flag);
        }
        /// <summary>
        /// Returns false when any select-list sub-query reads from a dummy table, and true for
        /// every other select list, including an empty one.
        /// </summary>
        private bool CanPushDirectly(EvdeFen.Sql.SqlQueryStatement statement) {
            foreach(EvdeFen.Sql.SqlColumn column in statement.GetColumns(
            )) {
                if(column is EvdeFen.Sql.SqlSubQueryColumn) {
                    EvdeFen.Sql.SqlQueryStatement subQuery = ((EvdeFen.Sql.SqlSubQueryExpression)column.GetExpr(
                    )).GetQuery(
                    );
                    if(((subQuery).GetTable(
                    ) != null) && ( EvdeFen.Sql.SqlUtilities.IsDummyTable(subQuery.GetTable(
                    ).GetName(
                    ))) ) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Rewinds to before the first row and reopens the read gate, so the same result can be
        /// read again for the next outer row.
        /// </summary>
        protected override void ResetResult(EvdeFen.Sql.IResultSet result) {
            result.Absolute(CursorResultSet.BeforeFirst);
            this.canRead = true;
        }
        /// <summary>
        /// Once the gate closes it stays closed, so Next is not called again after the end. Each
        /// column value becomes a TypedValue with that column's data type and is added to the
        /// caller's row object, which is returned.
        /// </summary>
        protected override IRowList ReadRow(EvdeFen.Sql.IResultSet result, IRowList row) {
            if(result == null || (!this.canRead || !result.Next())) {
                this.canRead = false;
                return null;
            }
            EvdeFen.Sql.ColumnInfo[] columns = result.GetMetadata(
            );
            for(int index = 0;index < columns.Length;++index) {
                row.InsertRow(new TypedValue(result.GetValue(index),columns[index].GetDataType(),this.useMirorelTime));
            }
            return row;
        }
        /// <summary>
        /// The result must implement IPageResult or the cast throws. The row count of the current
        /// page is returned only when SetIndexWithinPage(-1) succeeds, and -1 otherwise.
        /// </summary>
        protected override int GetTotalRowCount(EvdeFen.Sql.IResultSet result) {
            if(((EvdeFen.Sql.IPageResult)result).SetIndexWithinPage(-1)) {
                return ((EvdeFen.Sql.IPageResult)result).GetRowsInPage(
                );
            }
            return -1;
        }
        /// <summary>
        /// Moves to the next page, and on success reopens the read gate so ReadRow continues into
        /// that page. It returns -1 when there is no next page or the index cannot be set.
        /// </summary>
        protected override int GetCachedRowCount(EvdeFen.Sql.IResultSet result) {
            if(((EvdeFen.Sql.IPageResult)result).NextPage(
            ) && ((EvdeFen.Sql.IPageResult)result).SetIndexWithinPage(-1)) {
                this.canRead = true;
                return ((EvdeFen.Sql.IPageResult)result).GetRowsInPage(
                );
            }
            return -1;
        }
        protected override void AttachPageWatcher(EvdeFen.Sql.IResultSet result, EvdeFen.Sql.INextPageWatcher watcher) {
            result.AddNextPageWatcher(watcher);
        }
        /// <summary>
        /// Result with columns but no rows. It is returned when only metadata is needed, and every
        /// cursor move fails while every value is null.
        /// </summary>
        private sealed class MetadataOnlyResultSet : EvdeFen.Sql.IResultSet {
            public MetadataOnlyResultSet(EvdeFen.Sql.ColumnInfo[] columns) {
                this.columns = columns;
                // A null column list becomes an empty array, so GetColumnCount and GetMetadata
                // never see null.
                if(columns == null) {
                    this.columns = new EvdeFen.Sql.ColumnInfo[0];
                    return;
                }
                ItemList2<EvdeFen.Sql.ColumnInfo> visible = new ItemList2<EvdeFen.Sql.ColumnInfo>(
                );
                // Columns whose extra info IsPseudoColumn equals "true" are dropped. Example:
                // three columns, one pseudo, leave two. The array is replaced only when at least
                // one column was removed.
                foreach(EvdeFen.Sql.ColumnInfo column in columns) {
                    if(!SqlNames.NamesEqual(column.GetExtraInfo(
                    "IsPseudoColumn"),"true")) {
                        visible.Add(column);
                    }
                }
                if(visible.tG() < this.columns.Length) {
                    this.columns = (EvdeFen.Sql.ColumnInfo[])visible.T(typeof(EvdeFen.Sql.ColumnInfo));
                }
            }
            private EvdeFen.Sql.ColumnInfo[] columns;
            public bool Previous(
                ) {
                return false;
            }
            public bool Next(
                ) {
                return false;
            }
            public bool Absolute(
            int row) {
                return false;
            }
            public void Close(
                ) {
            }
            public EvdeFen.Sql.ColumnInfo[] GetMetadata(
                ) {
                return this.columns;
            }
            public object GetValue(
            int column) {
                return null;
            }
            public object GetValue(
            int column, int row) {
                return null;
            }
            public int GetColumnCount(
                ) {
                return this.columns.Length;
            }
            public int GetRowsAffected(
                ) {
                return 0;
            }
            public void AddNextPageWatcher(
            EvdeFen.Sql.INextPageWatcher watcher) {
            }
        }
    }
}
