using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// DataAccessBase3 as a data access: the engine's query executor over the next access of the chain
	/// (ExtraInfoFormatter's and TableFunctionAccess's new DataAccessBase3(connection, access), AppConfig.V), and the
	/// QueryContext the sub-queries, pushed joins and sliced queries find along the chain. It follows its readable
	/// twin 087's ExecModel, in the shape 089's twin DebugLog gives it, under 088's names: IDataSession is QueryContext,
	/// IStatementContext/WrappedStatement FormulaQuery/WrappedStatement, QueryPlan StatementOperationAnalyzer,
	/// ResultSetReader2 CursorResultSet, PushdownReader PushdownResultSetReader, UnionSelectReader UnionResultReader,
	/// ReentryGuard CancelToken, ExecSettings QueryOptionsBase, SelectSnapshot TrackedSelectStatement.
	/// </summary>
	internal partial class DataAccessBase3 : QueryContext
	{
		private IDataAccess next;
		private IConnectionHost connection;
		private bool nextIsContext;
		private QueryOptionsBase settings;
		private CancelToken guard = new CancelToken();
		private static int instanceCounter;
		private int instanceId = instanceCounter++;

		// 087's ExecModel(c, d): the shared default settings.
		public DataAccessBase3(IDataConnection connection, IDataAccess next) : this(connection, next, QueryOptionsBase.Default)
		{
		}

		// 087's ExecModel(c, d, g): functions registered first, then the page size written into the settings.
		public DataAccessBase3(IDataConnection connection, IDataAccess next, QueryOptionsBase settings)
		{
			this.connection = (IConnectionHost)connection;
			this.next = next;
			this.nextIsContext = next is QueryContext;
			this.RegisterFunctions();
			this.settings = settings;
			this.InitPageSize();
		}

		// 087's GetContext.
		public IConnectionHost ys()
		{
			return connection;
		}

		// 087's RunQuery: the next access evaluates the query when it can, else the connection's evaluation.
		public IQueryEvaluationResult yO(SQLQuery query)
		{
			IQueryEvaluation evaluation = next is IQueryEvaluation ? (IQueryEvaluation)next : connection.GetQueryEvaluation();
			long start = Clock.UnixTimeMillis();
			IQueryEvaluationResult result = evaluation.CanExecute(query);
			if (TraceLog.K)
			{
				TraceLog.f("Evaluation result -> " + result.GetResultInfo() + string.Format(" (evaluated in {0} msec)", Clock.UnixTimeMillis() - start));
			}
			return result;
		}

		// 087's GetStatistics.
		public QueryOptionsBase yj()
		{
			return settings;
		}

		// 087's GetAccess: the connection's read access (IConnectionHost's first access).
		public IDataAccess yG()
		{
			return connection.GetPrimaryAccess();
		}

		// 087's Compile; the third argument, null at every call, stands where WrappedStatement takes the parameters (089's DebugLog.CreateStatement).
		public FormulaQuery t(FormulaQuery root, SqlParser parser, object unsettled, ConditionBatch conditions)
		{
			return new WrappedStatement(root, new SQLQuery(parser, 1), unsettled as QueryParameterCollection, conditions);
		}

		// 087's CreateJoin: the next executor's join when it takes the statement, else a union reader or a pushdown reader.
		public IJoinSession B(SqlStatement statement, IQueryContext context, SqlTable table, JoinType joinType)
		{
			if (UsesNextContext(statement))
			{
				return ((QueryContext)next).B(statement, context, table, joinType);
			}
			if (statement is SqlSelectUnionStatement)
			{
				SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
				return new UnionResultReader(next, this, union, joinType, guard, union.GetUnionType() == UnionType.UNION, context);
			}
			return new PushdownResultSetReader(next, this, table, joinType, guard, false, context);
		}

		// 087's Submit: logs the query text (its original, else the parsed statement); it runs nothing.
		public void yX(FormulaQuery query)
		{
			ILogger logger = connection.GetLogger();
			if (logger != null)
			{
				string text = query.GetQuery().GetQuery().GetOriginal();
				if (text == null)
				{
					text = query.GetQuery().GetQuery().GetStatement().ToString();
				}
				string userConnection = connection.GetConnectionProperty("_userconnection");
				string message = MessageCatalog.Format("Executing query: [{0}]", new object[] { text });
				logger.Log(3, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] { userConnection, message, "EXEC", "Normlz" }, "EXEC", "Normlz");
			}
		}

		// 087's InitPageSize: "Fixed" five times FixedPageSize, "ConnectionString" five times the PageSize property, else
		// SQLEngineCacheSize as it is; the first two must give a positive size (QueryOptionsBase.SetTimeout keeps 1..149999).
		private void InitPageSize()
		{
			string source = connection.GetStringOption(DbOptions.PageSizeValueSource, "Other");
			int pageSize = -1;
			int fetchSize;
			bool needTest = true;
			if (StringUtil.Iq(source, "Fixed"))
			{
				fetchSize = 5 * connection.GetIntOption(DbOptions.FixedPageSize, pageSize);
			}
			else if (StringUtil.Iq(source, "ConnectionString"))
			{
				string value = connection.GetConnectionProperty("PageSize");
				if (value != null)
				{
					try
					{
						pageSize = int.Parse(value);
					}
					catch (System.Exception ex)
					{
						Log("Wrong connection property 'PageSize' value: " + value + "[" + ex.Message + "]");
					}
				}
				else
				{
					Log("Connection property 'PageSize' is not initialized");
				}
				fetchSize = 5 * pageSize;
			}
			else
			{
				fetchSize = -1;
				needTest = false;
				string value = connection.GetConnectionProperty("SQLEngineCacheSize");
				if (value != null)
				{
					try
					{
						fetchSize = int.Parse(value);
					}
					catch (System.Exception ex)
					{
						Log("Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + value + "[" + ex.Message + "]");
					}
				}
			}
			if (fetchSize <= 0 && needTest)
			{
				throw new System.Exception("Page size is either wrong or not assigned.");
			}
			settings.SetTimeout(fetchSize);
		}

		// 087's QueryContext.WriteLog at level 2.
		private void Log(string message)
		{
			ILogger logger = connection.GetLogger();
			if (logger != null)
			{
				logger.Log(2, "EM", message, "SQL ", "Messag");
			}
		}

		// 087's GetTracePrefix.
		private string GetTracePrefix()
		{
			return TraceLog.K ? "Execmodel(" + instanceId + " instance) -> \n\t" : "";
		}

		// 087's ExecuteDecomposed: the plan read locally (CursorResultSet), still open; the trace context is left either way.
		private IResultSet ExecuteDecomposed(FormulaQuery query, int behavior, StatementOperationAnalyzer plan, string label)
		{
			CursorResultSet reader = new CursorResultSet(this);
			System.Exception error = null;
			try
			{
				TraceLog.b(label);
				reader.Execute(query, behavior, plan);
				return reader;
			}
			catch (System.Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				TraceLog.T(error, reader);
			}
		}

		// 087's ExecuteUpdateFrom: one SELECT of the SET values and the target's columns, then one UPDATE per row whose WHERE
		// names the target's columns (IS NULL for a null value); the rows affected summed.
		private IResultSet ExecuteUpdateFrom(IDataStatement statement, SqlUpdateStatement update, QueryParameterCollection parameters, int behavior)
		{
			SqlTable table = update.GetTable();
			SqlCollection<SqlColumn> columns = update.GetColumns();
			SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in columns)
			{
				SqlExpression value = column.GetValueExpr();
				if (value is SqlColumn)
				{
					selectColumns.Add((SqlColumn)value);
				}
				else if (value is SqlValueExpression)
				{
					selectColumns.Add(new SqlConstantColumn((SqlValueExpression)value));
				}
				else
				{
					throw new System.Exception("Expression cannot be assigned in UPDATE statement");
				}
			}
			selectColumns.Add(new SqlWildcardColumn(table));
			SqlSelectStatement select = new SqlSelectStatement(update.GetDialectProcessor());
			select.SetColumns(selectColumns);
			select.SetCriteria(update.GetCriteria());
			select.SetTables(update.GetFromClause());
			select.SetParameterList(update.GetParameterList());
			IDataAccess access = yG();
			IResultSet rows = access.ExecuteQuery(new WrappedStatement(statement, new SQLQuery(new SqlParser(select), 1), parameters, null), parameters, 0);
			System.Text.StringBuilder set = new System.Text.StringBuilder("UPDATE ");
			set.Append(SqlBuilder.CreateBuilder().BuildTable(table)).Append(" SET ");
			QueryParameterCollection rowParameters = new QueryParameterCollection();
			ColumnInfo[] metadata = rows.GetMetadata();
			for (int i = 0; i < metadata.Length; i++)
			{
				string name = (i + 1).ToString();
				rowParameters.Add(new QueryParameter(name, metadata[i].GetDataType(), null));
				if (i < columns.Size())
				{
					if (i > 0)
					{
						set.Append(", ");
					}
					set.Append("[").Append(columns.Get(i).GetColumnName()).Append("]=@").Append(name);
				}
			}
			int affected = 0;
			while (rows.Next())
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder(set.ToString()).Append(" WHERE ");
				for (int i = 0; i < metadata.Length; i++)
				{
					QueryParameter parameter = rowParameters.Get(i);
					object value = rows.GetValue(i);
					parameter.SetValue(value);
					if (i < columns.Size())
					{
						continue;
					}
					if (i > columns.Size())
					{
						text.Append(" AND ");
					}
					text.Append("[").Append(metadata[i].GetColumnName()).Append("]");
					if (value == null)
					{
						text.Append(" IS NULL");
					}
					else
					{
						text.Append("=@").Append(parameter.GetName());
					}
				}
				WrappedStatement rowUpdate = new WrappedStatement(statement, new SQLQuery(SqlParser.Parse(text.ToString()), 1), rowParameters, null);
				yX(rowUpdate);
				affected += access.ExecuteQuery(rowUpdate, rowParameters, behavior).GetRowsAffected();
			}
			return new CountResultSet(affected);
		}

		// 087's ExecuteReader: with evaluate, the statement is planned (evaluated unless a tracked select keeps no
		// duplicates) and read locally; without it only a SELECT is taken, run through the read access.
		public IResultSet I(FormulaQuery query, int behavior, bool evaluate)
		{
			if (evaluate)
			{
				SQLQuery sql = query.GetQuery();
				StatementOperationAnalyzer plan = new StatementOperationAnalyzer(sql.GetQuery().GetStatement(), connection, settings);
				bool analyze = true;
				if (sql.GetQuery().GetSelect() is TrackedSelectStatement)
				{
					analyze = ((TrackedSelectStatement)sql.GetQuery().GetSelect()).IsDistinct();
				}
				if (analyze)
				{
					plan.Analyze(yO(sql), true);
				}
				return ExecuteDecomposed(query, behavior, plan, TraceLog.K ? GetTracePrefix() + "Direct recursion" : null);
			}
			if (!IsSelect(query.GetQuery()))
			{
				throw new System.Exception("Provider doesn't support query: " + SqlBuilder.CreateBuilder().Build(query.GetQuery().GetQuery().GetStatement()));
			}
			if (TraceLog.K)
			{
				TraceLog.f("*** Executing via IDataAccess chain top entry *** -> \n\t" + query.GetQuery().GetQuery().GetStatement());
			}
			yX(query);
			return yG().ExecuteQuery(query, query.GetQueryParameters(), behavior);
		}

		// 087's ExecModel.Connect.
		public void Connect()
		{
			next.Connect();
		}

		// 087's ExecModel.Disconnect.
		public void Disconnect()
		{
			next.Disconnect();
		}

		// 087's ExecModel.GetNext.
		public IDataAccess GetNext()
		{
			return next;
		}

		// 087's ExecuteQuery: passthrough goes to the next access; so do other statements than SELECT (UPDATE ... FROM runs
		// here) and those the next executor takes. A SELECT is evaluated: run whole by the next access, planned, or read locally.
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			SQLQuery query = statement.GetQuery();
			bool passthrough = connection is ProviderConnection ? ((ProviderConnection)connection).IsQueryPassthrough() : StringUtil.Id(connection.GetConnectionProperty("QueryPassthrough"), false);
			if (passthrough)
			{
				return next.ExecuteQuery(statement, parameters, behavior);
			}
			if (!IsSelect(query) || UsesNextContext(query.GetQuery().GetStatement()))
			{
				if (next == null)
				{
					throw new System.Exception("Provider doesn't support query: " + query.GetQuery().GetOriginal());
				}
				SqlUpdateStatement update = query.GetQuery().GetStatement() as SqlUpdateStatement;
				if (update != null && update.GetFromClause() != null && update.GetFromClause().Size() > 0)
				{
					return ExecuteUpdateFrom(statement, update, parameters, behavior);
				}
				return next.ExecuteQuery(statement, parameters, behavior);
			}
			SqlQueryStatement select = query.GetQuery().GetSelect();
			if (TraceLog.K)
			{
				TraceLog.f(GetTracePrefix() + query.GetQuery().GetStatement());
			}
			if (select == null)
			{
				throw query.GetQuery().failedParseException ?? new System.Exception("Wrong query object");
			}
			guard.Reset();
			// The analyzer and the reader read the parameters from the statement they are given, so a plain statement is
			// wrapped with them (as 089's DebugLog does; 087's reader took them apart).
			FormulaQuery request = statement as FormulaQuery ?? new WrappedStatement(statement, query, parameters, null);
			StatementOperationAnalyzer plan = new StatementOperationAnalyzer(select, connection, settings);
			bool ready = statement is FormulaQuery && ((FormulaQuery)statement).IsReady();
			if (!ready && next != null)
			{
				IQueryEvaluationResult evaluation = yO(query);
				switch (evaluation.GetResultInfo())
				{
					case ResultInfo.Complete:
						IResultSet whole = null;
						System.Exception error = null;
						try
						{
							TraceLog.b("Execmodel bypassed ->\n\t" + select);
							whole = next.ExecuteQuery(statement, parameters, behavior);
							return whole;
						}
						catch (System.Exception ex)
						{
							error = ex;
							throw;
						}
						finally
						{
							TraceLog.T(error, whole);
						}
					case ResultInfo.Partial:
						plan.Analyze(evaluation, false);
						break;
					default:
						plan.Analyze(evaluation, true);
						break;
				}
				p(evaluation, plan.GetRank());
				IResultSet result = plan.CreateResultSet(request, behavior, this, connection);
				if (result != null)
				{
					return result;
				}
			}
			return ExecuteDecomposed(request, behavior, plan, TraceLog.K ? "Decompose and execute evaluated query ->\n\t" + select : null);
		}

		// 087's UsesNextSession: a UNION is always read here, even when the next access is an executor too.
		private bool UsesNextContext(SqlStatement statement)
		{
			return nextIsContext && !(statement is SqlSelectUnionStatement);
		}

		// 087's ExecModel.SelectChecker.IsSelect.
		private static bool IsSelect(SQLQuery query)
		{
			return query.GetQuery().GetStatementType() == StatementType.SELECT;
		}

		// 087's RegisterFunctions: the engine's aggregates (AggregateFunction.cs) on the connection.
		private void RegisterFunctions()
		{
			if (connection == null)
			{
				return;
			}
			connection.RegisterFunction(new NumericAggregateFunction());
			connection.RegisterFunction(new StdDevFunction());
			connection.RegisterFunction(new StdDevPopulationFunction());
			connection.RegisterFunction(new VarianceFunction());
			connection.RegisterFunction(new VariancePopulationFunction());
			connection.RegisterFunction(new MedianFunction());
			connection.RegisterFunction(new SumFunction2());
			connection.RegisterFunction(new MaxFunction2());
			connection.RegisterFunction(new MinFunction2());
			connection.RegisterFunction(new CountFunction2());
			connection.RegisterFunction(new CountBigFunction2());
		}

		// 087's CreateStatement: the next access's statement, else a statement of this connection (CachingStatement's twin DataStatement).
		public IDataStatement CreateStatement(SQLQuery query)
		{
			IDataStatement result = next == null ? null : next.CreateStatement(query);
			return result ?? new DataStatement(connection, query);
		}

		// 087's ExecModel.PrepareQuery.
		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			return null;
		}

		// 087's ExecModel.GetCatalogs.
		public CatalogInfo[] GetCatalogs()
		{
			return next.GetCatalogs();
		}

		// 087's ExecModel.GetSchemas.
		public SchemaInfo[] GetSchemas(string catalog)
		{
			return next.GetSchemas(catalog);
		}

		// 087's ExecModel.TestConnection.
		public void TestConnection()
		{
			next.TestConnection();
		}

		// 087's ExecModel.GetAutoCommit.
		public bool GetAutoCommit()
		{
			return next.GetAutoCommit();
		}

		// 087's ExecModel.SetAutoCommit.
		public void SetAutoCommit(bool autoCommit)
		{
			next.SetAutoCommit(autoCommit);
		}

		// 087's ExecModel.BeginTransaction.
		public void BeginTransaction()
		{
			next.BeginTransaction();
		}

		// 087's ExecModel.CommitTransaction.
		public void CommitTransaction()
		{
			next.CommitTransaction();
		}

		// 087's ExecModel.RollbackTransaction.
		public void RollbackTransaction()
		{
			next.RollbackTransaction();
		}

		// 087's ExecModel.GetIsolationLevel.
		public int GetIsolationLevel()
		{
			return next.GetIsolationLevel();
		}

		// 087's ExecModel.SetIsolationLevel.
		public void SetIsolationLevel(int level)
		{
			next.SetIsolationLevel(level);
		}

		// 087's ExecModel.Reset.
		public void Reset()
		{
		}

		// 087's ExecModel.GetTables.
		public TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			return next.GetTables(catalog, schema, table, types);
		}

		// 087's GetColumns: the dummy table is answered here with its columns.
		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			if (DummyResultSet.IsDummyName(table))
			{
				return DummyResultSet.CreateResultSet().GetMetadata();
			}
			return next.GetColumns(catalog, schema, table);
		}

		// 087's ExecModel.GetPrimaryKeys.
		public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			return next.GetPrimaryKeys(catalog, schema, table);
		}

		// 087's ExecModel.GetForeignKeys.
		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			return next.GetForeignKeys(catalog, schema, table, keyType);
		}

		// 087's ExecModel.GetIndexes.
		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return next.GetIndexes(catalog, schema, table);
		}

		// 087's ExecModel.GetProcedures.
		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return next.GetProcedures(catalog, schema, procedure);
		}

		// 087's ExecModel.GetProcedureParameters.
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return next.GetProcedureParameters(catalog, schema, procedure);
		}

		// 087's CancelQuery: forwarded when ExecSettings' flagU is set (QueryOptionsBase's IsCompiled at its place, as
		// 089's IsBatched), else the guard is tripped and the next query resets it.
		public void CancelQuery(IDataStatement statement)
		{
			if (next != null && settings.IsCompiled())
			{
				next.CancelQuery(statement);
			}
			else
			{
				guard.Cancel();
			}
		}

		// 087's CountResultSet: the result of UPDATE ... FROM, only its summed row count.
		private sealed class CountResultSet : ResultSetBase
		{
			private int rowsAffected;

			// 087's CountResultSet(a).
			public CountResultSet(int rowsAffected)
			{
				this.rowsAffected = rowsAffected;
			}

			// 087's CountResultSet.GetRowsAffected.
			public override int GetRowsAffected()
			{
				return rowsAffected;
			}
		}
	}
}
