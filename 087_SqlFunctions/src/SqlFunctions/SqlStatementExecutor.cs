/*
 * Base class for statement executors. A caller runs Initialize to bind the connection and session
 * settings and SetParser to supply the parsed statement, then ExecuteQuery2. That method logs the
 * query and runs BeforePrepare, BeforeParse and PrepareQuery unless PrepareStatement already built
 * a Statement, then calls ValidateStatement, the subclass's ExecuteCore and WrapResultSet.
 * PrepareQuery binds parameter values into the parsed tree, and ApplyRewrites may rewrite the
 * tree, replace the parser or add a MaxRows limit. Any failure is logged and surfaces as a
 * ProviderException, and the nested QualifierVerifier checks the catalog and schema qualifiers of
 * source tables.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Statement object base class.
	/// </summary>
	internal abstract partial class SqlStatementExecutor
	{
		/// <summary>
		/// After Initialize, Connection and Host refer to the same object; most methods go through
		/// Host.
		/// </summary>
		protected internal ProviderConnection2 Connection;

		protected internal IDataContext Host;

		/// <summary>
		/// Set only by PrepareStatement. While it is non-null, ExecuteQuery2 skips the preparation
		/// hooks; CloseStatement closes and clears it.
		/// </summary>
		protected internal IDataStatement Statement;

		protected internal PreparedResult PreparedHandle;

		protected internal ILogger Logger;

		/// <summary>
		/// Zero after construction; ApplyRewrites adds a MaxRows limit only in mode 0, and
		/// BindUserVariables skips binding when FlagHelpers.HasOption2 accepts this value.
		/// </summary>
		protected internal int ExecutionMode;

		protected internal SqlParser Parser;

		/// <summary>
		/// Read and written through GetCommandTimeout and SetCommandTimeout, and passed to
		/// ResolveTable as its listener argument, where 1 makes the statement table get resolved.
		/// </summary>
		protected internal int ParseMode;

		protected internal int QueryTimeout;

		protected internal bool HasCachedMetadata;

		protected internal SqlTable Table;

		protected internal TypedHashtable<string, ColumnInfoCollection> TableCache;

		protected internal bool IsInitialized;

		/// <summary>
		/// True only inside PrepareStatement, so BindUserVariables leaves parameter markers unbound
		/// while a prepared statement is built.
		/// </summary>
		protected internal bool IsBuildingStatement;

		protected internal ConnectionSettings Settings;

		protected internal IDataMetadata Metadata;

		private TypedHashtable<string, object> extraState;

		private string commentText;

		/// <summary>
		/// Volatile so that a Cancel from another thread is seen by CheckCancelled; ExecuteQuery2
		/// resets it at the start of each run.
		/// </summary>
		internal volatile bool CancelRequested;

		/// <summary>
		/// Stamped by the base ValidateStatement with SystemHelpers.NowUnixMillis.
		/// </summary>
		public long StartTicks;

		protected internal QueryParameterCollection Parameters = new QueryParameterCollection();

		protected internal int FetchSize = 6;

		protected internal bool IsBuffered = true;

		protected internal bool IsLocked = true;

		protected internal abstract IResultSet ExecuteCore();

		protected internal SqlStatementExecutor()
		{
			ExecutionMode = 0;
			IsInitialized = true;
			QueryTimeout = 0;
		}

		/// <returns>
		///  result set of the query
		/// </returns>
		public virtual IResultSet ExecuteQuery2(QueryParameterCollection queryParameters)
		{
			// The logger is fetched again on each run, and whether it is null decides below
			// whether QueryRewriter formats the logged text or the original text is used.
			Logger = Host.GetLogger();
			Parameters = queryParameters;
			// Clears a cancel left over from an earlier run on this executor.
			CancelRequested = false;
			long startTime = SystemHelpers.NowUnixMillis();
			// Log query before execution
			if (Settings.Verbosity() >= 2)
			{
				string QueryString = Logger != null ? QueryRewriter.FormatForLog(Parser) : Parser.GetOriginal();
				QueryRewriter.LogQuery(Host, QueryString, ExecutionMode);
				// Parameters are logged as one line of name = value pairs, using the index for an
				// unnamed parameter, for example "0 = 5, @id = null".
				if (Parameters != null && Parameters.Size() > 0)
				{
					TextBuilder sb = new TextBuilder();
					for (int i = 0; i < Parameters.Size(); ++i)
					{
						QueryParameter param = Parameters.Get(i);
						if (i != 0)
						{
							sb.Append(", ");
						}
						sb.Append(param.GetName() == null ? Convert.ToString(i) : param.GetName());
						sb.Append(" = ");

						object value = param.GetOriginalValue();
						if (value == null)
						{
							sb.Append("null");
						}
						else if (value is DateValue)
						{
							sb.Append(((DateValue)value).Format(StringUtil2.DefaultDateFormat));
						}
						else
						{
							sb.Append(value);
						}
					} // for every parameters
					Host.LogMessage(LocalizedMessages2.Format("Parameter: {0}", sb.ToString()), 2, "EXEC", "Parsed");
				} // Parameters not null
			}
			try
			{
				// A null Statement means nothing was prepared, so the hooks run here in this
				// order; a prepared Statement already went through them in PrepareStatement.
				if (Statement == null)
				{
					BeforePrepare();
					BeforeParse();
					PrepareQuery();
				}
				ValidateStatement();

				IResultSet rs = ExecuteCore();
				// A null result means the subclass does not handle this statement type; this
				// exception passes through the catch below like any other failure.
				if (rs == null)
				{
					throw ErrorFactory2.CreateException("ExecuteException", "The query cannot be executed: {0} is not supported.", Parser.GetStatementType());
				}
				// Wrap ResultSet with additional functionality before returning
				try
				{
					// If wrapping throws, the raw result set is closed, any close error is
					// dropped, and the wrapping error is rethrown so that nothing is left open.
					rs = WrapResultSet(rs);
				}
				catch (Exception)
				{
					if (rs != null)
					{
						try
						{
							rs.Close();
						}
						catch (Exception)
						{
						}
					}
					throw;
				}
				// Paged results skip the completion-time log here.
				if (!IsPagedResult(rs) && Settings.Verbosity() >= 1)
				{
					// Log execution complete status
					QueryRewriter.LogStatementTime(Host, Parser, ExecutionMode, -1L, startTime);
				}
				return rs;
			}
			catch (System.Exception ex)
			{
				// Logs the query text, up to six stack lines at level 5 and the exception; a
				// ProviderException is rethrown unchanged, and anything else is wrapped with the
				// original as its inner exception.
				string qString = Parser == null ? "<NULL>" : Parser.GetOriginal();
				Host.LogMessage("Query Failed: [" + qString + "]. Error: " + ProviderException2.GetExceptionMessage(ex), 0, "SQL ", "Messag");
				foreach (string errorInfo in StringUtil2.GetStackTraceLines(6))
				{
					Host.LogMessage(errorInfo, 5, "SQL ", "Messag");
				}
				Host.LogException(ex, 0);
				if (!(ex is ProviderException))
				{
					throw new ProviderException("EvdeFenStatement", ProviderException2.GetExceptionMessage(ex), ex);
				}
				throw;
			} // catch
		}

		/// <summary>
		/// Creates and prepares the statement when prepared statements are allowed.
		/// </summary>
		/// <returns>Prepared statement object.</returns>
		public virtual IDataStatement PrepareStatement()
		{
			// While this is set, BindUserVariables does nothing, so PrepareQuery leaves parameters
			// as markers for the prepared statement; the finally block clears the flag even on
			// failure.
			IsBuildingStatement = true;
			try
			{
				IDataAccess dataAccess = GetDataAccess();
				// Unless AllowPreparedStatement parses as true (default false), nothing is
				// prepared and the current Statement, possibly null, is returned.
				if (StringUtil2.ParseBool(Host.GetConnectionProperty("AllowPreparedStatement"), false))
				{
					BeforePrepare();
					BeforeParse();
					PrepareQuery();
					SQLQuery query = new SQLQuery(Parser, ParseMode, null, null);
					// The order matters: the statement is created from the rewritten parser,
					// receives the parameter collection, and only then is prepared by the data
					// access.
					Statement = dataAccess.CreateStatement(query);
					Statement.SetQueryParameters(GetParameters());
					PreparedHandle = dataAccess.PrepareQuery(Statement);
				}
				return Statement;
			}
			finally
			{
				IsBuildingStatement = false;
			}
		}

		public ProviderConnection2 GetConnection()
		{
			return Connection;
		}

		public void Initialize(ProviderConnection2 c)
		{
			// Must run before ExecuteQuery2, which reads Settings and Host.
			Connection = c;
			Host = c;
			Settings = c.GetSession();
		}

		/// <summary>
		/// Gets the SQL parser.
		/// </summary>
		/// <returns>
		///  the SqlParser object
		/// </returns>
		public SqlParser GetParser()
		{
			return Parser;
		}

		/// <summary>
		///  Sets SQL parser.
		/// </summary>
		virtual public void SetParser(SqlParser s)
		{
			Parser = s;
		}

		public int GetCommandTimeout()
		{
			// These accessors use ParseMode, not QueryTimeout; ResetSchemaCache sets ParseMode to
			// 1 through SetCommandTimeout.
			return ParseMode;
		}

		public void SetCommandTimeout(int value)
		{
			ParseMode = value;
		}

		/// <summary>
		/// Gets the timeout value.
		/// </summary>
		/// <returns>
		///  the query timeout value
		/// </returns>
		public int GetQueryTimeout()
		{
			return QueryTimeout;
		}

		/// <summary>
		/// Sets the timeout value.
		/// </summary>
		public void SetQueryTimeout(int timeout)
		{
			// The value is stored for statements made later by CreateStatementWithTimeout and is
			// also pushed to a Statement that is already prepared.
			QueryTimeout = timeout;
			if (Statement != null)
			{
				Statement.SetTimeout(timeout);
			}
		}

		public int GetExecutionMode()
		{
			return ExecutionMode;
		}

		public void SetExecutionMode(int value)
		{
			ExecutionMode = value;
		}

		/// <returns>
		///  query parameter collection
		/// </returns>
		public QueryParameterCollection GetParameters()
		{
			return Parameters;
		}

		/// <summary>
		/// Helper method to correct any values that need corrections.
		/// </summary>
		public void SetParameters(QueryParameterCollection list)
		{
			// A null list is stored as it is.
			if (list == null)
			{
				Parameters = list;
				return;
			}
			// Only parameters of data type 6 or 5 whose value is a DateTime are converted; all
			// others pass through unchanged.
			foreach (QueryParameter qp in list)
			{
				// If value is of date type and is in UTC then convert it to local time and then create string
				if ((qp.GetDataType() != 6 && qp.GetDataType() != 5) || !(qp.GetOriginalValue() is DateTime))
				{
					continue;
				}
				try
				{
					DateTime date = (DateTime)qp.GetOriginalValue();
					string timestamp = "";
					// A UTC value is moved to local time first, so 12:00 UTC on a machine at UTC+2
					// is stored as the string for 14:00; DateTime.ToString formats it in the
					// current culture.
					if (date.Kind == DateTimeKind.Utc)
					{
						timestamp = date.ToLocalTime().ToString();
					}
					else
					{
						timestamp = date.ToString();
					}
					qp.SetValue(timestamp);
				}
				catch (Exception ex)
				{
					throw new ProviderException("Error", ErrorFactory2.FormatMessage("Error parsing date value in parameter [{0]}]", qp.GetName()), ex);
				}
			}
			Parameters = list;
		}

		public void SetBuffered(bool value)
		{
			IsBuffered = value;
		}

		public void SetLocked(bool value)
		{
			IsLocked = value;
		}

		/// <summary>
		/// Marks the query as canceled and cancels the running statement.
		/// </summary>
		public virtual void Cancel()
		{
			// The flag is set before the data access is asked to cancel, so CheckCancelled reports
			// true even if that call fails.
			CancelRequested = true;
			GetDataAccess().CancelQuery(Statement);
		}

		public virtual void CloseStatement()
		{
			if (Statement != null)
			{
				Statement.Close();
				// Clearing Statement makes the next ExecuteQuery2 run the preparation hooks again.
				Statement = null;
			}
			if (extraState != null)
			{
				extraState = null;
			}
		}

		public virtual void RefreshTable()
		{
			Table = ResolveStatementTable();
		}

		/// <summary>
		/// Gets the number of rows to be read by each fetch.
		/// </summary>
		/// <returns>
		///  the fetch size
		/// </returns>
		public virtual int GetFetchSize()
		{
			return FetchSize;
		}

		/// <summary>
		/// Overridden by sub-classes.
		/// </summary>
		public virtual bool IsBatchSupported()
		{
			return true;
		}

		/// <summary>
		/// Returns the execution query object.
		/// </summary>
		public SQLQuery GetQuery3()
		{
			if (Statement == null)
			{
				return null;
			}
			else
			{
				return Statement.GetQuery();
			}
		}

		public void SetCommentText(string s)
		{
			commentText = s;
		}

		public string GetCommentText()
		{
			return commentText;
		}

		/// <summary>
		/// Checks whether the query is canceled.
		/// </summary>
		/// <returns>
		/// true - when the query is canceled
		/// false - when the query is not canceled
		/// </returns>
		public bool CheckCancelled()
		{
			return CancelRequested;
		}

		/// <summary>
		/// Returns the data access object.
		/// </summary>
		public IDataAccess GetDataAccess()
		{
			return Host.GetWriteAccess();
		}

		/// <summary>
		/// Returns the meta data access object.
		/// </summary>
		internal IDataMetadata GetMetadata()
		{
			// Built once per executor; the EnableCachedQueryMetadata option, default false, picks
			// CachingMetadataProvider over MetadataProvider.
			if (Metadata == null)
			{
				if (Connection.GetBoolOptionFor(DbOptions.EnableCachedQueryMetadata, false))
				{
					Metadata = new CachingMetadataProvider(Connection);
				}
				else
				{
					Metadata = new MetadataProvider(Connection);
				}
			}
			return Metadata;
		}

		public static SqlTable ResolveTable(IDataContext c, SqlParser s, int listener)
		{
			// Cases in order: with no statement, a new SqlTable with an empty name; in
			// passthrough, the parsed table unresolved; for listener 1 or an EXEC statement, the
			// table after Resolve, or null; for a callable, the table unresolved; otherwise a new
			// empty-named table.
			if (s.GetStatement() == null)
			{
				return new SqlTable("");
			}
			if (c.GetSession().QueryPassthrough())
			{
				if (s.GetStatement() != null)
				{
					return s.GetStatement().GetTable();
				}
				else
				{
					return new SqlTable("");
				}
			}
			if ((listener == 1) || s.GetExec() != null)
			{
				SqlTable st = s.GetStatement().GetTable();
				if (st != null)
				{
					st = st.Resolve();
				}
				return st;
			}
			if (s.GetCallable() != null)
			{
				return s.GetStatement().GetTable();
			}
			return new SqlTable("");
		}

		protected internal static SqlBuilder CreateSqlBuilder()
		{
			try
			{
				// With no Dialect configured the Sqlite builder is used. A Dialect object or a
				// dialect name string selects the builder, and any failure, including a cast
				// failure for a value of another type, becomes a ProviderException.
				object dialect = ConfigHost.ConfigSource.GetConfigAsObject(EvdeFen.Sql.DbOptions.Dialect);
				if (dialect == null)
				{
					return EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
				}
				if (dialect is EvdeFen.Sql.Dialect)
				{
					return EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect)dialect);
				}
				else return EvdeFen.Sql.SqlBuilder.CreateBuilder((string)dialect);
			}
			catch (Exception e)
			{
				throw new ProviderException("", ProviderException2.GetExceptionMessage(e), e);
			}
		}

		protected internal virtual void ValidateStatement()
		{
			// Stamps StartTicks, then counts the statement for telemetry: SELECT under code 1,
			// INSERT, UPDATE and DELETE under code 2, and other types not at all; subclasses with
			// an empty override skip both steps.
			StartTicks = SystemHelpers.NowUnixMillis();

			if (!Settings.TelemetryDisabled())
			{
				TelemetryReporter info = ConnectionDefaults.GetTelemetryReporter();
				if (info != null && Parser != null)
				{
					StatementType type = Parser.GetStatementType();
					if (StatementType.SELECT == type)
					{
						info.Record((IDataConnection)Host, 1, 1);
					}
					else if (StatementType.INSERT == type || StatementType.UPDATE == type || StatementType.DELETE == type)
					{
						info.Record((IDataConnection)Host, 2, 1);
					}
				}
			}
		}

		protected internal virtual IResultSet WrapResultSet(IResultSet rs)
		{
			if (!Settings.TelemetryDisabled())
			{
				TelemetryReporter info = ConnectionDefaults.GetTelemetryReporter();
				if (info != null)
				{
					// A failure while reading the row count is ignored and counted as zero; only a
					// positive count is recorded, under code 4.
					int rowsAffected = 0;
					if (rs != null)
					{
						try
						{
							rowsAffected = rs.GetRowsAffected();
						}
						catch (Exception)
						{
						}
					}
					if (rowsAffected > 0)
					{
						info.Record((IDataConnection)Host, 4, rowsAffected);
					}

					// Get the best match for ResultSet
					if (rs is IMultipleResultSet
						&& rs is ISPResultSet)
					{
						// Wrappers are checked most specific first, so a result that is both
						// multiple and stored-procedure gets MultipleStoredProcResultSet.
						return new MultipleStoredProcResultSet(Host, rs, info);
					}
					else if (rs is IMultipleResultSet)
					{
						return new MultipleResultSetWrapper(Host, rs, info);
					}
					else if (rs is ISPResultSet)
					{
						return new StoredProcResultSet(Host, rs, info);
					}
					else if (rs != null)
					{
						return new ResultSetWrapperBase(Host, rs, info);
					}
				}
			}
			// With telemetry disabled or no reporter, the result set comes back unwrapped.
			return rs;
		}

		/// <summary>
		/// Binds the parameters and applies the query rewrites.
		/// </summary>
		protected internal virtual void PrepareQuery()
		{
			// Values are bound before rewriting so that rewriters and constant folding see them;
			// Table is resolved again only if a rewrite reported a change.
			BindUserVariables();
			if (ApplyRewrites())
			{
				Table = ResolveStatementTable();
			}
		}

		protected internal virtual void BeforeParse()
		{
		}

		protected internal virtual void BeforePrepare()
		{
		}

		public virtual bool ApplyRewrites()
		{
			bool retVal = false;

			// Passthrough mode or a missing statement skips every tree rewrite, but the MaxRows
			// check below still runs.
			if (!Settings.QueryPassthrough() && Parser.GetStatement() != null)
			{
				// Starts from a fresh copy of a customized ComparisonRewriter when the host option
				// supplies one, and otherwise from a default instance.
				ComparisonRewriter utils = ComparisonRewriter.CreateFresh((ComparisonRewriter)Host.GetOption(EvdeFen.Sql.DbOptions.CustomizedProviderFunctionFilter));
				if (utils == null)
					utils = new ComparisonRewriter();
				utils.SetContext(Host);

				// Each rewriter's change flag is ORed in, so a change by any one of them makes the
				// result true.
				retVal |= utils.Modify(Parser);
				if (Host.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CriteriaDateFilter, false))
				{
					InclusiveBoundRewriter cfHelper = new InclusiveBoundRewriter(Host);
					retVal |= cfHelper.Modify(Parser);
				}
				if (Host.GetBoolOptionFor(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false))
				{
					// Normalization regenerates SQL text from the tree with the configured dialect
					// and swaps in a parser built from that text and a cloned tree; ReplaceParser
					// binds the parameters into it again.
					SqlBuilder builder = CreateSqlBuilder();
					string normalized = builder.Build(Parser.GetStatement());
					ReplaceParser(new SqlParser(normalized, (SqlStatement)Parser.GetStatement().Clone(), Parser.GetStatementType()));
					retVal = true;
				}
				if (Parser.GetStatement() != null)
				{
					retVal |= PreEvaluate();
				}
			}

			// MaxRows that is absent or unparsable gives -1, which leaves queries alone. A limit
			// is added only for a mode-0 SELECT that is not a stored procedure, outside
			// passthrough, with MaxRows of 0 or more and no limit of its own; GetSelect is reached
			// only after the SELECT check. Example: MaxRows 100 limits SELECT * FROM t to 100
			// rows, while a query already limited to 10 keeps its limit.
			int mRows = StringUtil2.ParseInt(Host.GetConnectionProperty("MaxRows"), -1);
			/* Restricted to query which doesn't have "LIMIT" or "FETCH" or specified maximum rows */
			if (!(ExecutionMode == 0 && !Parser.IsStoredProcedure() && !Settings.QueryPassthrough() && Parser.GetStatementType() == StatementType.SELECT && mRows >= 0 && Parser.GetSelect().GetLimit() <= 0))
				return retVal;

			CacheTableDetector vis = new CacheTableDetector();
			// Queries over cache or temp tables, or with aggregate columns, are left unlimited.
			vis.Modify(Parser);
			if (!vis.IsRewritable())
				return retVal;
			Parser.GetSelect().SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, Convert.ToString(mRows)));
			retVal = true;
			return retVal;
		}

		public virtual void NormalizeStatement(EvdeFen.Sql.SqlParser sql)
		{
			// With IsBatchSupported true, the base default, the NormalizationOptions host option
			// is used; otherwise the default normalizations apply.
			EvdeFen.Sql.NormalizationOption opt = EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(
					IsBatchSupported() ? (string[])Host.GetOption(EvdeFen.Sql.DbOptions.NormalizationOptions) : EvdeFen.Sql.NormalizationOption.DEFAULT_NORMALIZATIONS);
			EvdeFen.Sql.SqlParser.Normalize(sql, (EvdeFen.Sql.IDataConnection)Host, GetMetadata(), opt);
		}

		protected internal void NormalizeWith(EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.NormalizationOption opt)
		{
			EvdeFen.Sql.SqlParser.Normalize(sql, (EvdeFen.Sql.IDataConnection)Host, GetMetadata(), opt);
		}

		/// <summary>
		/// Binds the parameter values into the parsed statement.
		/// </summary>
		public void BindUserVariables()
		{
			// Binding is skipped while PrepareStatement builds a statement, and when
			// FlagHelpers.HasOption2 accepts ExecutionMode.
			if (!IsBuildingStatement && (!FlagHelpers.HasOption2(ExecutionMode)))
				BindParameterValues(Parser, Parameters, Host.GetTimeFormats());
		}

		/// <summary>
		/// Utility method to get the underlying SQLTable object
		/// </summary>
		/// <returns>
		///  SqlTable object
		/// </returns>
		protected internal SqlTable ResolveStatementTable()
		{
			return ResolveTable(Host, Parser, ParseMode);
		}

		/// <summary>
		/// Utility method to get the underlying metadata information
		/// </summary>
		/// <returns>
		///  Hashtable
		/// </returns>
		protected internal virtual TypedHashtable<string, ColumnInfoCollection> GetTableCache()
		{
			// Loaded from Host.Prepare on first use, and only once Table is set; until then null
			// is returned.
			if (TableCache == null && Table != null)
			{
				TableCache = Host.Prepare(Parser.GetStatement());
			}
			return TableCache;
		}

		/// <summary>
		/// Replaces the parser and binds the parameters of the new query.
		/// </summary>
		protected internal void ReplaceParser(SqlParser s)
		{
			Parser = s;
			// Binding again is needed because the new parser holds its own parameter expressions.
			BindUserVariables();
		}

		protected internal static void CheckReadOnlyColumn(ProviderConnection2 conn, SqlColumn col, ColumnInfoCollection m)
		{
			// Throws only when the column is known, is marked read-only, and the
			// allowreadonlycolumnsinupdate option is false, which is its default.
			bool skipReadOnlyCheck = conn.GetBoolOption("allowreadonlycolumnsinupdate", false);

			if ((m.ContainsColumn(col.GetColumnName())) && (m.IsReadonlyByName(col.GetColumnName())) && !skipReadOnlyCheck)
			{
				throw ErrorFactory2.CreateException("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", col.GetColumnName());
			}
		}

		/// <summary>
		/// Perform pre evaluation.
		/// </summary>
		protected internal bool PreEvaluate()
		{
			FormulaConstantFolder eval = new FormulaConstantFolder(GetConnection());
			try
			{
				// Folds constant formulas in the tree; any failure is rethrown as a
				// ProviderException labelled preEvaluate.
				return eval.Modify(Parser);
			}
			catch (System.Exception e)
			{
				throw new ProviderException("preEvaluate", StringUtil2.ExceptionMessage(e), e);
			}
		}

		/// <summary>
		/// Verifies whether the catalog and schema qualifiers of the statement tables are valid.
		/// </summary>
		protected internal void VerifyQualifiers()
		{
			// By default both catalog and schema are checked; nothing is checked for a real
			// database, for an empty list, or when the source supports both multiple catalogs and
			// multiple schemas.
			string[] qualifiers = Host.GetStringArrayOption(EvdeFen.Sql.DbOptions.VerifyQueryTableQualifier, new string[] { "catalog", "schema" });
			if (!Settings.IsRealDb() && qualifiers.Length > 0)
			{
				bool hasCatalog = Host.GetBoolOptionFor(DbOptions.SupportsMultipleCatalogs, false);
				bool hasSchema = Host.GetBoolOptionFor(DbOptions.SupportsMultipleSchemas, false);
				if (Parser != null && Parser.GetStatement() != null && !(hasCatalog && hasSchema))
				{
					QualifierVerifier verifier = new QualifierVerifier(Host);
					// A qualifier is checked only if it is listed and the source does not support
					// several of that kind. Example: with schemas supported, catalogs not, and the
					// default list, only the catalog is checked.
					if (hasCatalog || !StringUtil2.Contains(qualifiers, "catalog"))
					{
						verifier.SetCheckCatalog(false);
					}
					if (hasSchema || !StringUtil2.Contains(qualifiers, "schema"))
					{
						verifier.SetCheckSchema(false);
					}
					new ColumnResolver2((IDataConnection)Host, null).VisitTables(Parser.GetStatement(), verifier);
				}
			}
		}

		protected internal void BindParameterValues(SqlParser sql, QueryParameterCollection paramList, EvdeFen.Sql.SourceDataTimeFormats sdtfs)
		{
			if (sql != null && sql.GetStatement() != null)
			{
				SqlCollection<SqlValueExpression> parameters = sql.GetStatement().GetParameterList();
				if (parameters != null)
				{
					foreach (SqlValueExpression exp in parameters)
					{
						if (exp.IsParameter())
						{
							// The lookup ignores one leading @ on either name; an unmatched marker
							// throws unless AllowUserVariables is true, in which case it stays
							// unbound.
							QueryParameter p = FindParameter(paramList, exp.GetParameterName());
							if (p == null)
							{
								if (!Host.GetBoolOption("AllowUserVariables", false))
								{
									throw new ProviderException("EvdeFenStatement", ErrorFactory2.FormatMessage("Unable to bind the parameter: {0}.", exp.GetParameterName()));
								}
							}
							else
							{
								// The value is wrapped with its declared data type and the host's
								// time formats before it is written into the expression.
								SqlValue toBeSetValue = new SqlValue(p.GetDataType(), p.GetOriginalValue(), sdtfs);
								exp.UpdateValue(toBeSetValue);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the datastatement. Overridden by subclasses.
		/// </summary>
		/// <returns> the data statement object</returns>
		protected internal virtual IDataStatement CreateStatementWithTimeout(IDataAccess dataAccess, SQLQuery query)
		{
			IDataStatement stm = dataAccess.CreateStatement(query);
			if (stm != null)
			{
				stm.SetTimeout(QueryTimeout);
			}
			return stm;
		}

		protected internal void ResetSchemaCache()
		{
			IResultSet meta = null;
			try
			{
				// Runs a nested RESET SCHEMA CACHE through the full ExecuteQuery2 path on the same
				// connection with ParseMode 1; the finally block closes the result set.
				ResetStatement callback = new ResetStatement();
				callback.Initialize(Connection);
				callback.SetParser(SqlParser.Parse("RESET SCHEMA CACHE"));
				callback.SetCommandTimeout(1);
				meta = callback.ExecuteQuery2(new QueryParameterCollection());
			}
			finally
			{
				if (meta != null)
				{
					meta.Close();
				}
			}
		}

		private static bool IsPagedResult(IResultSet rs)
		{
			// Only one level of ResultSetWrapperBase is unwrapped before the check for paging
			// support.
			IResultSet innerRS = null;
			if (rs is ResultSetWrapperBase)
			{
				innerRS = ((ResultSetWrapperBase)rs).GetInnerRS();
			}
			else
			{
				innerRS = rs;
			}
			if ((innerRS is IPageResult) && ((IPageResult)innerRS).IsPagingSupport())
			{
				return true;
			}
			return false;
		}

		private QueryParameter FindParameter(QueryParameterCollection list, string name)
		{
			for (int i = 0; i < list.Size(); i++)
			{
				QueryParameter candidate = list.Get(i);
				if (candidate != null && candidate.GetName() != null)
				{
					// Example: a marker named @id matches a parameter named id or @id; entries
					// with no name are skipped.
					int offset = name.StartsWith("@") ? 1 : 0;
					string candidateName = candidate.GetName();
					int candidateOffset = candidateName.StartsWith("@") ? 1 : 0;
					if (StringUtil2.EqualsFrom(name, offset, candidateName, candidateOffset))
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Table binder that rejects a source table qualified with a catalog other than the current
		/// one, or with a schema other than the current or user-views schema; comparisons ignore
		/// case, and unqualified tables pass.
		/// </summary>
		internal sealed class QualifierVerifier : ITableBinder
		{
			private IDataContext context;

			private bool checkCatalog;

			private bool checkSchema;

			private string catalogName;

			private string schemaName;

			private string userViewsSchemaName;

			public QualifierVerifier(IDataContext context)
			{
				this.context = context;
				checkCatalog = true;
				checkSchema = true;
			}

			public void SetCheckCatalog(bool value)
			{
				checkCatalog = value;
			}

			public void SetCheckSchema(bool value)
			{
				checkSchema = value;
			}

			public void BindTable(ColumnMetaAnalyzer analyzer, SqlTable table)
			{
				if (table.IsSourceTable())
				{
					if (checkCatalog && table.GetCatalog() != null && !NamesMatch(CurrentCatalog(), table.GetCatalog()))
					{
						throw ErrorFactory2.CreateException("Verification", ErrorFactory2.FormatMessage("The catalog name '{0}' is invalid.", table.GetCatalog()));
					}
					if (checkSchema && table.GetSchema() != null && !NamesMatch(CurrentSchema(), table.GetSchema()) && !NamesMatch(UserViewsSchema(), table.GetSchema()))
					{
						throw ErrorFactory2.CreateException("Verification", ErrorFactory2.FormatMessage("The schema name '{0}' is invalid.", table.GetSchema()));
					}
				}
			}

			private bool NamesMatch(string expected, string actual)
			{
				if (expected == null || actual == null)
				{
					// Two nulls match; a null against a value does not.
					return expected == null && actual == null;
				}
				return StringUtil2.EqualsIgnoreCase(expected, actual);
			}

			private string CurrentCatalog()
			{
				// Cached after the first non-null answer; a null answer is asked for again on
				// every call.
				if (catalogName == null)
				{
					catalogName = context.GetCatalogName();
				}
				return catalogName;
			}

			private string CurrentSchema()
			{
				if (schemaName == null)
				{
					schemaName = context.GetSchemaName();
				}
				return schemaName;
			}

			private string UserViewsSchema()
			{
				if (userViewsSchemaName == null)
				{
					userViewsSchemaName = context.GetConnectionProperty("UserViewsSchemaName");
					if (StringUtil2.IsNullOrEmpty(userViewsSchemaName))
					{
						// An empty or missing UserViewsSchemaName property falls back to
						// UserViews.
						userViewsSchemaName = "UserViews";
					}
				}
				return userViewsSchemaName;
			}
		}
	}
}
