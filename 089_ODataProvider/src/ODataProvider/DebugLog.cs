// DebugLog as a data access, the engine's query executor that
// the access chain holds (CatalogQuerySource's new DebugLog(wrapper, access), SupportsEnhancedSql's `is DebugLog`) and
// that the sub-queries, pushed joins and result builders find along the chain as their ExecutionScope. Its readable twin
// is 087's ExecModel (its static trace is Plain.cs's aax/d/Enter/Leave, here the same class), member by member
// under 089's names: IDataSession is ExecutionScope, IStatementContext ExecutionRequest (WrappedDataStatement), QueryPlan
// PushdownAnalyzer, ResultSetReader2 PagedResultSet2, PushdownReader PushedJoinResultSet, ExecSettings QueryOptions,
// SelectSnapshot ColumnSelectStatement, UnionSelectReader UnionRowSource; RegisterFunctions: DebugLog.Functions.cs.
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class DebugLog : ExecutionScope {
        private IDataAccess next;
        private IDataConnection2 connection;
        private bool nextIsScope;
        private QueryOptions settings;
        private ReentryGuard guard = new ReentryGuard();
        private static int instanceCounter;
        private int instanceId = instanceCounter++;

        public DebugLog(IDataConnection connection, IDataAccess next) : this(connection, next, QueryOptions.Default) {
        }

        public DebugLog(IDataConnection connection, IDataAccess next, QueryOptions options) {
            this.connection = (IDataConnection2)connection;
            this.next = next;
            this.nextIsScope = next is ExecutionScope;
            this.RegisterFunctions();
            this.settings = options;
            this.InitPageSize();
        }

        public IDataConnection2 GetConnection() {
            return connection;
        }

        /// <summary>The next access evaluates the query when it can, else the connection's evaluation.</summary>
        public IQueryEvaluationResult RunQuery(SQLQuery query) {
            IQueryEvaluation evaluation = next is IQueryEvaluation ? (IQueryEvaluation)next : connection.GetQueryEvaluation();
            long start = Clock.t();
            IQueryEvaluationResult result = evaluation.CanExecute(query);
            if (aax) {
                d("Evaluation result -> " + result.GetResultInfo() + string.Format(" (evaluated in {0} msec)", Clock.t() - start));
            }
            return result;
        }

        public QueryOptions Vx() {
            return settings;
        }

        public IDataAccess GetSemiJoinAccess() {
            return connection.GetReadAccess();
        }

        // The third argument, null at every call, stands where WrappedDataStatement takes the parameters (null: read from
        // the query's parameter list and the wrapped statement), the one argument 087's three-argument Compile lacks.
        public ExecutionRequest CreateStatement(ExecutionRequest statement, SqlParser parser, object unsettled, ConditionVisitor visitor) {
            return Compile(statement, parser, unsettled as QueryParameterCollection, visitor);
        }

        private WrappedDataStatement Compile(IDataStatement statement, SqlParser parser, QueryParameterCollection parameters, ConditionVisitor visitor) {
            return new WrappedDataStatement(statement, new SQLQuery(parser, 1), parameters, visitor);
        }

        public IRowSource G(SqlStatement statement, IQueryContext context, SqlTable table, JoinType joinType) {
            if (!UsesNextScope(statement)) {
                return CreateRowSource(statement, context, table, joinType);
            }
            return ((ExecutionScope)next).G(statement, context, table, joinType);
        }

        /// <summary>A UNION's rows come from both legs (UnionRowSource), a table's are pushed to the next access (the base's
        /// distinct flag is the UNION reader's).</summary>
        private IRowSource CreateRowSource(SqlStatement statement, IQueryContext context, SqlTable table, JoinType joinType) {
            if (statement is SqlSelectUnionStatement) {
                return new UnionRowSource(next, this, (SqlSelectUnionStatement)statement, joinType, guard, context);
            }
            return new PushedJoinResultSet(next, this, table, joinType, guard, false, context);
        }

        /// <summary>Logs the query text (its original, else the parsed statement); it runs nothing.</summary>
        public void RegisterStatement(ExecutionRequest request) {
            ILogger logger = connection.GetLogger();
            if (logger != null) {
                string text = request.GetQuery().GetQuery().GetOriginal();
                if (text == null) {
                    text = request.GetQuery().GetQuery().GetStatement().ToString();
                }
                string userConnection = connection.GetConnectionProperty("_userconnection");
                string message = LogMessages.Format("Executing query: [{0}]", new object[] { text });
                logger.Log(3, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] { userConnection, message, "EXEC", "Normlz" }, "EXEC", "Normlz");
            }
        }

        /// <summary>The page size from PageSizeValueSource: "Fixed" (five times FixedPageSize), "ConnectionString" (five
        /// times the PageSize property), else the SQLEngineCacheSize property as it is; the first two must give a positive
        /// size.</summary>
        private void InitPageSize() {
            string source = connection.GetStringOption(DbOptions.PageSizeValueSource, "Other");
            int pageSize = -1;
            int fetchSize;
            bool needTest = true;
            if (NameComparer.K(source, "Fixed")) {
                fetchSize = 5 * connection.GetIntOption(DbOptions.FixedPageSize, pageSize);
            } else if (NameComparer.K(source, "ConnectionString")) {
                string value = connection.GetConnectionProperty("PageSize");
                if (value != null) {
                    try {
                        pageSize = int.Parse(value);
                    } catch (System.Exception ex) {
                        Log("Wrong connection property 'PageSize' value: " + value + "[" + ex.Message + "]");
                    }
                } else {
                    Log("Connection property 'PageSize' is not initialized");
                }
                fetchSize = 5 * pageSize;
            } else {
                fetchSize = -1;
                needTest = false;
                string value = connection.GetConnectionProperty("SQLEngineCacheSize");
                if (value != null) {
                    try {
                        fetchSize = int.Parse(value);
                    } catch (System.Exception ex) {
                        Log("Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + value + "[" + ex.Message + "]");
                    }
                }
            }
            if (fetchSize <= 0 && needTest) {
                throw new System.Exception("Page size is either wrong or not assigned.");
            }
            settings.SetMemoryLimit(fetchSize);
        }

        private void Log(string message) {
            ILogger logger = connection.GetLogger();
            if (logger != null) {
                logger.Log(2, "EM", message, "SQL ", "Messag");
            }
        }

        private string GetTracePrefix() {
            return aax ? "Execmodel(" + instanceId + " instance) -> \n\t" : "";
        }

        /// <summary>The statement's plan read locally (PagedResultSet2), still open; the trace context is left either way.</summary>
        private IResultSet ExecuteDecomposed(ExecutionRequest request, int behavior, PushdownAnalyzer plan, string label) {
            PagedResultSet2 reader = new PagedResultSet2(this);
            System.Exception error = null;
            try {
                Enter(label);
                reader.Open(request, behavior, plan);
                return reader;
            } catch (System.Exception ex) {
                error = ex;
                throw;
            } finally {
                Leave(error, reader);
            }
        }

        /// <summary>UPDATE ... FROM as one SELECT of the SET values and the target's columns, then one UPDATE per row whose
        /// WHERE names the target's columns (IS NULL for a null value); the rows affected summed.</summary>
        private IResultSet ExecuteUpdateFrom(IDataStatement statement, SqlUpdateStatement update, QueryParameterCollection parameters, int behavior) {
            SqlTable table = update.GetTable();
            SqlCollection<SqlColumn> columns = update.GetColumns();
            SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in columns) {
                SqlExpression value = column.GetValueExpr();
                if (value is SqlColumn) {
                    selectColumns.Add((SqlColumn)value);
                } else if (value is SqlValueExpression) {
                    selectColumns.Add(new SqlConstantColumn((SqlValueExpression)value));
                } else {
                    throw new System.Exception("Expression cannot be assigned in UPDATE statement");
                }
            }
            selectColumns.Add(new SqlWildcardColumn(table));
            SqlSelectStatement select = new SqlSelectStatement(update.GetDialectProcessor());
            select.SetColumns(selectColumns);
            select.SetCriteria(update.GetCriteria());
            select.SetTables(update.GetFromClause());
            select.SetParameterList(update.GetParameterList());
            IDataAccess access = GetSemiJoinAccess();
            IResultSet rows = access.ExecuteQuery(Compile(statement, new SqlParser(select), parameters, null), parameters, 0);
            System.Text.StringBuilder set = new System.Text.StringBuilder("UPDATE ");
            set.Append(SqlBuilder.CreateBuilder().BuildTable(table)).Append(" SET ");
            QueryParameterCollection rowParameters = new QueryParameterCollection();
            ColumnInfo[] metadata = rows.GetMetadata();
            for (int i = 0; i < metadata.Length; i++) {
                string name = (i + 1).ToString();
                rowParameters.Add(new QueryParameter(name, metadata[i].GetDataType(), null));
                if (i < columns.Size()) {
                    if (i > 0) {
                        set.Append(", ");
                    }
                    set.Append("[").Append(columns.Get(i).GetColumnName()).Append("]=@").Append(name);
                }
            }
            int affected = 0;
            while (rows.Next()) {
                System.Text.StringBuilder text = new System.Text.StringBuilder(set.ToString()).Append(" WHERE ");
                for (int i = 0; i < metadata.Length; i++) {
                    QueryParameter parameter = rowParameters.Get(i);
                    object value = rows.GetValue(i);
                    parameter.SetValue(value);
                    if (i < columns.Size()) {
                        continue;
                    }
                    if (i > columns.Size()) {
                        text.Append(" AND ");
                    }
                    text.Append("[").Append(metadata[i].GetColumnName()).Append("]");
                    if (value == null) {
                        text.Append(" IS NULL");
                    } else {
                        text.Append("=@").Append(parameter.GetName());
                    }
                }
                WrappedDataStatement rowUpdate = Compile(statement, SqlParser.Parse(text.ToString()), rowParameters, null);
                RegisterStatement(rowUpdate);
                affected += access.ExecuteQuery(rowUpdate, rowParameters, behavior).GetRowsAffected();
            }
            return new ResultFactory(connection, null).H(affected).W();
        }

        /// <summary>With evaluate, the statement is planned (evaluated unless a column select keeps no duplicates) and read
        /// locally; without it only a SELECT is taken, run through the read access.</summary>
        public IResultSet Execute(ExecutionRequest request, int behavior, bool evaluate) {
            if (evaluate) {
                SQLQuery query = request.GetQuery();
                PushdownAnalyzer plan = new PushdownAnalyzer(query.GetQuery().GetStatement(), connection, settings);
                bool analyze = true;
                if (query.GetQuery().GetSelect() is ColumnSelectStatement) {
                    analyze = ((ColumnSelectStatement)query.GetQuery().GetSelect()).KeepsDuplicates();
                }
                if (analyze) {
                    plan.Analyze(RunQuery(query), true);
                }
                return ExecuteDecomposed(request, behavior, plan, aax ? GetTracePrefix() + "Direct recursion" : null);
            }
            if (!IsSelect(request.GetQuery())) {
                throw new System.Exception("Provider doesn't support query: " + SqlBuilder.CreateBuilder().Build(request.GetQuery().GetQuery().GetStatement()));
            }
            if (aax) {
                d("*** Executing via IDataAccess chain top entry *** -> \n\t" + request.GetQuery().GetQuery().GetStatement());
            }
            RegisterStatement(request);
            return GetSemiJoinAccess().ExecuteQuery(request, request.GetQueryParameters(), behavior);
        }

        public void Connect() {
            next.Connect();
        }

        public void Disconnect() {
            next.Disconnect();
        }

        public IDataAccess GetNext() {
            return next;
        }

        /// <summary>Passthrough goes to the next access; so do other statements than SELECT (UPDATE ... FROM runs here) and
        /// those the next executor takes. A SELECT is evaluated: run whole by the next access, planned, or read locally.</summary>
        public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            SQLQuery query = statement.GetQuery();
            bool passthrough = connection is ODataConnection2 ? ((ODataConnection2)connection).IsQueryPassthroughEnabled() : connection.GetBoolProperty("QueryPassthrough", false);
            if (passthrough) {
                return next.ExecuteQuery(statement, parameters, behavior);
            }
            if (!IsSelect(query) || UsesNextScope(query.GetQuery().GetStatement())) {
                if (next == null) {
                    throw new System.Exception("Provider doesn't support query: " + query.GetQuery().GetOriginal());
                }
                SqlUpdateStatement update = query.GetQuery().GetStatement() as SqlUpdateStatement;
                if (update != null && update.GetFromClause() != null && update.GetFromClause().Size() > 0) {
                    return ExecuteUpdateFrom(statement, update, parameters, behavior);
                }
                return next.ExecuteQuery(statement, parameters, behavior);
            }
            SqlQueryStatement select = query.GetQuery().GetSelect();
            if (aax) {
                d(GetTracePrefix() + query.GetQuery().GetStatement());
            }
            if (select == null) {
                throw query.GetQuery().failedParseException ?? new System.Exception("Wrong query object");
            }
            guard.Resume();
            // 089's analyzer and reader read the parameters from the request they are given, so a plain statement is
            // wrapped with them (087's reader took them apart).
            ExecutionRequest request = statement as ExecutionRequest ?? new WrappedDataStatement(statement, query, parameters, null);
            PushdownAnalyzer plan = new PushdownAnalyzer(select, connection, settings);
            bool hasScope = statement is WrappedDataStatement && ((WrappedDataStatement)statement).HasScope();
            if (!hasScope && next != null) {
                IQueryEvaluationResult evaluation = RunQuery(query);
                switch (evaluation.GetResultInfo()) {
                    case ResultInfo.Complete:
                        IResultSet whole = null;
                        System.Exception error = null;
                        try {
                            Enter("Execmodel bypassed ->\n\t" + select);
                            whole = next.ExecuteQuery(statement, parameters, behavior);
                            return whole;
                        } catch (System.Exception ex) {
                            error = ex;
                            throw;
                        } finally {
                            Leave(error, whole);
                        }
                    case ResultInfo.Partial:
                        plan.Analyze(evaluation, false);
                        break;
                    default:
                        plan.Analyze(evaluation, true);
                        break;
                }
                if (aax) {
                    d("Pushing level -> " + plan.GetOverallRank());
                }
                IResultSet result = plan.CreateResultSet(request, behavior, this, connection);
                if (result != null) {
                    return result;
                }
            }
            return ExecuteDecomposed(request, behavior, plan, aax ? "Decompose and execute evaluated query ->\n\t" + select : null);
        }

        /// <summary>A UNION is always read here, even when the next access is an executor too.</summary>
        private bool UsesNextScope(SqlStatement statement) {
            return nextIsScope && !(statement is SqlSelectUnionStatement);
        }

        private static bool IsSelect(SQLQuery query) {
            return query.GetQuery().GetStatementType() == StatementType.SELECT;
        }

        /// <summary>The next access's statement, else a statement of this connection (087's CachingStatement).</summary>
        public IDataStatement CreateStatement(SQLQuery query) {
            IDataStatement result = next == null ? null : next.CreateStatement(query);
            return result ?? new TempTableLoader(connection, query);
        }

        public PreparedResult PrepareQuery(IDataStatement statement) {
            return null;
        }

        public CatalogInfo[] GetCatalogs() {
            return next.GetCatalogs();
        }

        public SchemaInfo[] GetSchemas(string catalog) {
            return next.GetSchemas(catalog);
        }

        public void TestConnection() {
            next.TestConnection();
        }

        public bool GetAutoCommit() {
            return next.GetAutoCommit();
        }

        public void SetAutoCommit(bool autoCommit) {
            next.SetAutoCommit(autoCommit);
        }

        public void BeginTransaction() {
            next.BeginTransaction();
        }

        public void CommitTransaction() {
            next.CommitTransaction();
        }

        public void RollbackTransaction() {
            next.RollbackTransaction();
        }

        public int GetIsolationLevel() {
            return next.GetIsolationLevel();
        }

        public void SetIsolationLevel(int level) {
            next.SetIsolationLevel(level);
        }

        public void Reset() {
        }

        public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            return next.GetTables(catalog, schema, table, types);
        }

        /// <summary>The placeholder table is answered here with its one column.</summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            if (SqlUtilities.IsDummyTable(table)) {
                return MetadataProvider.u().GetMetadata();
            }
            return next.GetColumns(catalog, schema, table);
        }

        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            return next.GetPrimaryKeys(catalog, schema, table);
        }

        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
            return next.GetForeignKeys(catalog, schema, table, keyType);
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            return next.GetIndexes(catalog, schema, table);
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            return next.GetProcedures(catalog, schema, procedure);
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            return next.GetProcedureParameters(catalog, schema, procedure);
        }

        // 087 forwards a cancel when ExecSettings' flagU is set; QueryOptions' IsBatched stands at its place in the
        // getters (after IsLazy, 087's flagP). Otherwise the guard is tripped and the next query resets it.
        public void CancelQuery(IDataStatement statement) {
            if (next != null && settings.IsBatched()) {
                next.CancelQuery(statement);
            } else {
                guard.Suspend();
            }
        }
    }
}
