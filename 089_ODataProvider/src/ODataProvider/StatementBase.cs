/*
 * Base class for statements run over an ODataConnection2; subclasses supply ExecuteStatement.
 * ExecuteQuery2 drives each run: it may log the query and its parameters, then runs the
 * OnPreExecute, OnPreValidate and OnPreBind hooks. When no data statement exists yet, it binds
 * parameter values and applies rewrites. It then records the start, executes, wraps the result for
 * telemetry, and turns failures into ConnectorException. SetConnection has to come first, because
 * Session and Features are taken from it. PrepareStatement performs the same binding and rewrites
 * and leaves its data statement in Statement, so a later ExecuteQuery2 skips them. Parser,
 * Parameters, Statement and Table carry state between these steps.
 */
using EvdeFen.Sql;
using System;

namespace ODataProvider
{
  internal abstract class StatementBase
  {
    /// <summary>
    /// Set from Clock.t() by the base RecordExecutionStart; subclasses that override that hook
    /// leave it at 0.
    /// </summary>
    public long StartTime;
    /// <summary>
    /// SetConnection assigns ParentConnection and Session from the same object, so they differ only
    /// in their static type.
    /// </summary>
    protected internal ODataConnection2 ParentConnection;
    protected internal IDataConnection2 Session;
    /// <summary>
    /// A non-null Statement makes ExecuteQuery2 skip the validate, bind and rewrite steps.
    /// CloseStatement closes it and sets it back to null.
    /// </summary>
    protected internal IDataStatement Statement;
    protected internal PreparedResult PreparedQuery;
    protected internal ILogger Logger;
    /// <summary>
    /// This value is passed to query logging and execution. A non-zero value also stops
    /// ApplyRewrites from adding the MaxRows limit.
    /// </summary>
    protected internal int AttemptCount;
    /// <summary>
    /// ApplyRewrites may replace the parser through ReplaceParser, so a reference read before
    /// binding can go stale.
    /// </summary>
    protected internal SqlParser Parser;
    /// <summary>
    /// ResolveSourceTable resolves the statement's table when this is 1.
    /// </summary>
    protected internal int Options;
    protected internal int Timeout;
    protected internal bool Cacheable;
    /// <summary>
    /// Refreshed by BindAndResolve only when ApplyRewrites reports a change, and by ResolveTable.
    /// GetResolvedSources and GetColumnInfo depend on it.
    /// </summary>
    protected internal SqlTable Table;
    /// <summary>
    /// Filled on first use by GetResolvedSources and then reused.
    /// </summary>
    protected internal KeyValueMap<string, ColumnSet> ResolvedSources;
    protected internal bool IsInitialized;
    /// <summary>
    /// True only while PrepareStatement runs; it makes RebindIfNeeded skip value binding.
    /// </summary>
    protected internal bool IsPreparing;
    /// <summary>
    /// Taken from connection.GetCommandState() in SetConnection; the execution, rewrite and
    /// telemetry branches test it.
    /// </summary>
    protected internal FeatureSet Features;
    protected internal IDataMetadata Metadata;
    /// <summary>
    /// Built once by GetMetaQuery; each caller receives what metaQuery.S() returns.
    /// </summary>
    private MetadataQuery metaQuery;
    private KeyValueMap<string, object> contextObjects;
    private string tag;
    /// <summary>
    /// Kept so that data statements created later by CreateDataStatement receive the same context
    /// variables.
    /// </summary>
    private KeyValueMap<string, string> contextValues;
    /// <summary>
    /// Volatile, so a CancelQuery2 call on another thread is seen here. ExecuteQuery2 clears it at
    /// the start of each run, which discards a cancel made before the run.
    /// </summary>
    internal volatile bool CancelRequested;
    protected internal QueryParameterCollection Parameters = new QueryParameterCollection();
    /// <summary>
    /// Returned by GetFetchCount unless a subclass overrides it.
    /// </summary>
    protected internal int DefaultFetchCount = 6;
    protected internal bool UseCache = true;
    protected internal bool ReuseStatement = true;
    protected internal bool TrackPerformance = true;

    protected internal abstract IResultSet ExecuteStatement();

    protected internal StatementBase()
    {
      this.AttemptCount = 0;
      this.IsInitialized = true;
      this.Timeout = 0;
    }

    /// <summary>
    /// Runs the statement end to end and returns a wrapped result. Any failure is logged and
    /// surfaces as a ConnectorException.
    /// </summary>
    public virtual IResultSet ExecuteQuery2(QueryParameterCollection parameters)
    {
      // The logger is fetched again on each run. When it is null, the logged query text comes from
      // Parser.GetOriginal instead of HashUtil.E.
      this.Logger = this.Session.GetLogger();
      this.Parameters = parameters;
      this.CancelRequested = false;
      // The tick count is taken before logging and preparation, so the value later passed to
      // HashUtil.m covers the whole run.
      long startTicks = Clock.t();
      // Query and parameter logging happens only when Features.N() is at least 2.
      if (this.Features.N() >= 2)
      {
        string query = this.Logger != null ? HashUtil.E(this.Parser) : this.Parser.GetOriginal();
        HashUtil.o(this.Session, query, this.AttemptCount);
        if (this.Parameters != null && this.Parameters.Size() > 0)
        {
          SqlStringBuilder builder = new SqlStringBuilder();
          // Builds "name = value" pairs separated by ", ". A parameter without a name is shown by
          // its index and a null value as "null". For example, @a holding 5 followed by an unnamed
          // "x" gives "@a = 5, 1 = x".
          for (int index = 0; index < this.Parameters.Size(); ++index)
          {
            QueryParameter queryParameter = this.Parameters.Get(index);
            if (queryParameter != null)
            {
              if (index != 0)
                builder.OGI(", ");
              builder.OGI(queryParameter.GetName() == null ? string.Concat((object) index) : queryParameter.GetName());
              builder.OGI(" = ");
              object value = queryParameter.GetOriginalValue();
              if (value == null)
              {
                builder.OGI("null");
              }
              else
              {
                switch (value)
                {
                  case DateTimeParts _:
                    DateTimeParts dateTimeParts = (DateTimeParts) value;
                    // A DateTimeParts value is formatted with "yyyy-MM-dd" when WV() is 1 and with
                    // StringUtil.Q otherwise. Here continue moves on to the next parameter.
                    builder.OGI(dateTimeParts.Oae(dateTimeParts.WV() == 1 ? "yyyy-MM-dd" : StringUtil.Q));
                    continue;
                  default:
                    builder.OGI(value);
                    continue;
                }
              }
            }
          }
          this.Session.ExecuteWithArgs(2, LogModules.E, LogMessages.Format("Parameter: {0}", (object) builder.ToString()));
        }
      }
      try
      {
        // OnPreExecute runs on every execution. The other two hooks run only when no data
        // statement exists, and they run before binding.
        this.OnPreExecute();
        // SimpleStatement and ParameterizedStatement store their data statement here. Running the
        // same instance again without CloseStatement therefore skips binding and rewrites.
        if (this.Statement == null)
        {
          this.OnPreValidate();
          this.OnPreBind();
          this.BindAndResolve();
        }
        this.RecordExecutionStart();
        IResultSet resultSet = this.ExecuteStatement();
        // A null result means the subclass has no way to run this statement type. This exception
        // also passes through the outer catch below.
        if (resultSet == null)
          throw ErrorFactory.N("ExecuteException", "The query cannot be executed: {0} is not supported.", (object) HashUtil.X(this.Parser.GetStatementType()));
        // If wrapping fails, the unwrapped result is closed, with any error from Close ignored,
        // and the original exception is rethrown so the result set is not left open.
        try
        {
          resultSet = this.WrapResultSet(resultSet);
        }
        catch (Exception ex)
        {
          if (resultSet != null)
          {
            try
            {
              resultSet.Close();
            }
            catch (Exception ex2)
            {
            }
          }
          throw;
        }
        // HashUtil.m is called only for results that are not paged and only when Features.N() is
        // at least 1.
        if (!StatementBase.IsPagedResult(resultSet) && this.Features.N() >= 1)
          HashUtil.m(this.Session, this.Parser, this.AttemptCount, -1L, startTicks);
        return resultSet;
      }
      catch (Exception ex)
      {
        // "<NULL>" stands in for the query text when there is no parser. The lines from
        // StringUtil.H(6) are logged at level 5 after the main failure message.
        string query = this.Parser == null ? "<NULL>" : this.Parser.GetOriginal();
        this.Session.ExecuteWithArgs(1, LogModules.vU, "Query Failed: [{0}]. Error: {1}", (object) query, (object) ExceptionFormatter.N(ex));
        foreach (string line in StringUtil.H(6))
          this.Session.ExecuteWithArgs(5, LogModules.vU, line);
        this.Session.WriteErrorCode(ex, 2);
        // A ConnectorException is rethrown unchanged; any other exception is wrapped with the
        // "EvdeFenStatement" code and keeps the original as its inner exception.
        if (ex is ConnectorException)
          throw;
        else
          throw new ConnectorException("EvdeFenStatement", ExceptionFormatter.N(ex), ex);
      }
    }

    /// <summary>
    /// The connection property AllowPreparedStatement is evaluated with StringUtil.Tx and false.
    /// When that does not hold, the current Statement is returned untouched and may be null.
    /// Otherwise the bind and rewrite steps run and the new data statement gets the current
    /// Parameters before dataAccess.PrepareQuery. The finally block resets IsPreparing even when a
    /// step throws.
    /// </summary>
    public virtual IDataStatement PrepareStatement()
    {
      this.IsPreparing = true;
      try
      {
        IDataAccess dataAccess = this.GetDataAccess();
        if (StringUtil.Tx(this.Session.GetConnectionProperty("AllowPreparedStatement"), false))
        {
          this.OnPreValidate();
          this.OnPreBind();
          this.BindAndResolve();
          SQLQuery query = new SQLQuery(this.Parser, this.Options, (string) null, (string) null);
          this.Statement = this.CreateDataStatement(dataAccess, query);
          this.Statement.SetQueryParameters(this.GetParameters2());
          this.PreparedQuery = dataAccess.PrepareQuery(this.Statement);
        }
        return this.Statement;
      }
      finally
      {
        this.IsPreparing = false;
      }
    }

    public PreparedResult GetPreparedQuery() => this.PreparedQuery;

    public ODataConnection2 GetConnection() => this.ParentConnection;

    /// <summary>
    /// Must be called before ExecuteQuery2, PrepareStatement or anything that reads Session or
    /// Features, because those fields stay null until then.
    /// </summary>
    public void SetConnection(ODataConnection2 connection)
    {
      this.ParentConnection = connection;
      this.Session = (IDataConnection2) connection;
      this.Features = connection.GetCommandState();
    }

    public SqlParser GetParser() => this.Parser;

    public virtual void SetParser(SqlParser parser) => this.Parser = parser;

    public int GetOptions2() => this.Options;

    public void SetOptions(int options) => this.Options = options;

    /// <summary>
    /// The timeout is stored for statements created later and is also pushed to the current one if
    /// it exists.
    /// </summary>
    public void SetTimeout(int timeout)
    {
      this.Timeout = timeout;
      if (this.Statement == null)
        return;
      this.Statement.SetTimeout(timeout);
    }

    public int GetAttemptCount() => this.AttemptCount;

    public void SetAttemptCount(int attemptCount) => this.AttemptCount = attemptCount;

    public QueryParameterCollection GetParameters2() => this.Parameters;

    /// <summary>
    /// For parameters whose data type is 6 or 5 and whose value is a DateTime, the value is
    /// replaced by its DateTime.ToString() text. A UTC time is converted to local time first. The
    /// caller's parameter objects are changed in place. ExecuteQuery2 later replaces Parameters
    /// with its own argument, so these values are used only if the same collection is passed there.
    /// </summary>
    public void SetParameters(QueryParameterCollection parameters)
    {
      if (parameters != null)
      {
        foreach (QueryParameter queryParameter in parameters)
        {
          if (queryParameter.GetDataType() == 6 || queryParameter.GetDataType() == 5)
          {
            if (queryParameter.GetOriginalValue() is DateTime)
            {
              try
              {
                DateTime originalValue = (DateTime) queryParameter.GetOriginalValue();
                string text = "";
                text = originalValue.Kind != DateTimeKind.Utc ? originalValue.ToString() : originalValue.ToLocalTime().ToString();
                queryParameter.SetValue((object) text);
              }
              catch (Exception ex)
              {
                throw new ConnectorException("Error", ErrorFactory.m("Error parsing date value in parameter [{0]}]", (object) queryParameter.GetName()), ex);
              }
            }
          }
        }
      }
      this.Parameters = parameters;
    }

    public void SetUseCache(bool useCache) => this.UseCache = useCache;

    public void SetReuseStatement(bool reuseStatement) => this.ReuseStatement = reuseStatement;

    public void SetTrackPerformance(bool trackPerformance) => this.TrackPerformance = trackPerformance;

    /// <summary>
    /// The flag is set before the data access is asked to cancel, and the current Statement, which
    /// may be null, is passed along.
    /// </summary>
    public virtual void CancelQuery2()
    {
      this.CancelRequested = true;
      this.GetDataAccess().CancelQuery(this.Statement);
    }

    /// <summary>
    /// Clearing Statement makes the next ExecuteQuery2 validate, bind and rewrite again.
    /// </summary>
    public virtual void CloseStatement()
    {
      if (this.Statement != null)
      {
        this.Statement.Close();
        this.Statement = (IDataStatement) null;
      }
      if (this.contextObjects == null)
        return;
      this.contextObjects = (KeyValueMap<string, object>) null;
    }

    public virtual void ResolveTable() => this.Table = this.GetSourceTable();

    public virtual int GetFetchCount() => this.DefaultFetchCount;

    public virtual bool UsesCustomNormalization() => true;

    /// <summary>
    /// Returns null until a data statement has been created.
    /// </summary>
    public SQLQuery GetQuery()
    {
      return this.Statement == null ? (SQLQuery) null : this.Statement.GetQuery();
    }

    public void SetTag(string value) => this.tag = value;

    public string GetTag() => this.tag;

    public bool IsCancelRequested() => this.CancelRequested;

    /// <summary>
    /// Each call asks the session again for its read access and casts the result to IDataAccess.
    /// </summary>
    public IDataAccess GetDataAccess() => (IDataAccess) this.Session.GetReadAccess();

    /// <summary>
    /// The values are stored for statements created later and copied into the current one right
    /// away. A null map clears the stored values but leaves the current statement's variables as
    /// they are.
    /// </summary>
    public void SetContextValues(KeyValueMap<string, string> values)
    {
      this.contextValues = values;
      if (this.Statement == null || values == null)
        return;
      KeyEnumerator keys = values.v();
      while (keys.OUI())
      {
        string key = (string) keys.OUL();
        string value = values.N(key);
        this.Statement.SetContextVariable(key, value);
      }
    }

    /// <summary>
    /// Created on first use and then reused for the life of the statement.
    /// </summary>
    internal IDataMetadata GetMetadata()
    {
      if (this.Metadata == null)
        this.Metadata = (IDataMetadata) new ConnectionMetadata(this.ParentConnection);
      return this.Metadata;
    }

    /// <summary>
    /// Picks the source table by case. With no parsed statement, the result is a table built with
    /// an empty name. When Features.C() holds, it is the statement's table as is. For options 1 or
    /// an EXEC, it is the statement's table after Resolve, and that result can be null. For a
    /// callable, it is the statement's table; in every other case, an empty-named table.
    /// </summary>
    public static SqlTable ResolveSourceTable(IDataConnection2 connection, SqlParser parser, int options)
    {
      if (parser.GetStatement() == null)
        return SqlTable.CreateBuilder("").Build();
      if (connection.GetCommandState().C())
        return parser.GetStatement() != null ? parser.GetStatement().GetTable() : SqlTable.CreateBuilder("").Build();
      if (options == 1 || parser.GetExec() != null)
      {
        SqlTable table = parser.GetStatement().GetTable();
        if (table != null)
          table = table.Resolve();
        return table;
      }
      return parser.GetCallable() != null ? parser.GetStatement().GetTable() : SqlTable.CreateBuilder("").Build();
    }

    /// <summary>
    /// Builds a SqlBuilder for the configured dialect. With no setting, "Sqlite" is used. A Dialect
    /// object and a dialect name string are both accepted. Any other value fails the string cast,
    /// and that failure is wrapped like every other error in a ConnectorException with an empty
    /// code.
    /// </summary>
    protected internal static SqlBuilder CreateDefaultBuilder()
    {
      try
      {
        object configAsObject = AppConfig.i.GetConfigAsObject(DbOptions.Dialect);
        if (configAsObject == null)
          return SqlBuilder.CreateBuilder("Sqlite");
        return configAsObject is Dialect ? SqlBuilder.CreateBuilder((Dialect) configAsObject) : SqlBuilder.CreateBuilder((string) configAsObject);
      }
      catch (Exception ex)
      {
        throw new ConnectorException("", ExceptionFormatter.N(ex), ex);
      }
    }

    /// <summary>
    /// StartTime is always recorded. Telemetry runs only when Features.d() does not hold and both a
    /// reporter and a parser exist. It calls reporter.Q with 1 for SELECT and 2 for INSERT, UPDATE
    /// or DELETE; other statement types are not reported.
    /// </summary>
    protected internal virtual void RecordExecutionStart()
    {
      this.StartTime = Clock.t();
      if (this.Features.d())
        return;
      ITelemetryReporter reporter = ProviderInfo.N();
      if (reporter == null || this.Parser == null)
        return;
      StatementType statementType = this.Parser.GetStatementType();
      if (statementType == StatementType.SELECT)
        reporter.Q(this.Session, 1, 1);
      else if (statementType == StatementType.INSERT || statementType == StatementType.UPDATE || statementType == StatementType.DELETE)
        reporter.Q(this.Session, 2, 1);
    }

    /// <summary>
    /// Returns the result unchanged when Features.d() holds or there is no reporter. An error while
    /// reading rows affected counts as 0, and only a positive count reaches reporter.Q with 4.
    /// </summary>
    protected internal virtual IResultSet WrapResultSet(IResultSet resultSet)
    {
      if (this.Features.d())
        return resultSet;
      ITelemetryReporter reporter = ProviderInfo.N();
      if (reporter == null)
        return resultSet;
      int rowsAffected = 0;
      if (resultSet != null)
      {
        try
        {
          rowsAffected = resultSet.GetRowsAffected();
        }
        catch (Exception ex)
        {
        }
      }
      if (rowsAffected > 0)
        reporter.Q(this.Session, 4, rowsAffected);
      // A result that is both IMultipleResultSet and ISPResultSet gets MultiStoredProcResultSet.
      // An IMultipleResultSet alone gets MultipleResultSetWrapper and an ISPResultSet alone gets
      // StoredProcResultSet. Any other non-null result gets TelemetryResultSet, and null is
      // returned as is.
      return resultSet is IMultipleResultSet && resultSet is ISPResultSet ? (IResultSet) new MultiStoredProcResultSet(this.Session, resultSet, reporter) : (resultSet is IMultipleResultSet ? (IResultSet) new MultipleResultSetWrapper(this.Session, resultSet, reporter) : (!(resultSet is ISPResultSet) ? (resultSet == null ? resultSet : (IResultSet) new TelemetryResultSet(this.Session, resultSet, reporter)) : (IResultSet) new StoredProcResultSet(this.Session, resultSet, reporter)));
    }

    /// <summary>
    /// Parameter values are bound before the rewrites run. Table is recomputed only when the
    /// rewrites changed something; otherwise it keeps its earlier value, which may be null.
    /// </summary>
    protected internal virtual void BindAndResolve()
    {
      this.RebindIfNeeded();
      if (!this.ApplyRewrites())
        return;
      this.Table = this.GetSourceTable();
    }

    /// <summary>
    /// These three are empty in the base class so subclasses can add checks or preparation without
    /// replacing the execution flow.
    /// </summary>
    protected internal virtual void OnPreBind()
    {
    }

    protected internal virtual void OnPreValidate()
    {
    }

    protected internal virtual void OnPreExecute()
    {
    }

    /// <summary>
    /// Returns whether the parser was changed, which tells BindAndResolve to recompute Table. The
    /// rewrites run in a fixed order: function filter, date boundary rewriting, SQL normalization,
    /// pre-evaluation. Normalization swaps in a new parser, so the steps after it work on that
    /// parser.
    /// </summary>
    public virtual bool ApplyRewrites()
    {
      bool modified = false;
      if (!this.Features.C() && this.Parser.GetStatement() != null)
      {
        // A function filter customized through the session option is used when
        // ProviderFunctionFilter.f returns one; otherwise a default filter is created.
        ProviderFunctionFilter functionFilter = ProviderFunctionFilter.f((ProviderFunctionFilter) this.Session.GetOption(DbOptions.CustomizedProviderFunctionFilter)) ?? new ProviderFunctionFilter();
        functionFilter.S(this.Session);
        modified |= functionFilter.Modify(this.Parser);
        if (this.Session.GetBoolOption(DbOptions.CriteriaDateFilter, false))
        {
          BoundaryOperatorRewriter rewriter = new BoundaryOperatorRewriter(this.Session);
          modified |= rewriter.Modify(this.Parser);
        }
        if (this.Session.GetBoolOption(DbOptions.AllowNormalizeSQL, false))
        {
          string sql = StatementBase.CreateDefaultBuilder().Build(this.Parser.GetStatement());
          // Rebuilds the SQL text with the default dialect builder and parses a clone of the
          // statement. ReplaceParser then rebinds the parameter values onto the new tree.
          this.ReplaceParser(new SqlParser(sql, (SqlStatement) this.Parser.GetStatement().Clone(), this.Parser.GetStatementType()));
          modified = true;
        }
        if (this.Parser.GetStatement() != null)
          modified |= this.PreEvaluate();
      }
      // The MaxRows limit applies only when all of these hold: first attempt, not a stored
      // procedure, Features.C() does not hold, the statement is a SELECT, MaxRows is not below
      // zero, and no positive limit is already set. Because of short-circuit order, GetSelect is
      // reached only after the type has been checked as SELECT.
      int maxRows = StringUtil.Tk(this.Session.GetConnectionProperty("MaxRows"), -1);
      if (this.AttemptCount != 0 || this.Parser.IsStoredProcedure() || this.Features.C() || this.Parser.GetStatementType() != StatementType.SELECT || maxRows < 0 || this.Parser.GetSelect().GetLimit() > 0)
        return modified;
      // For example, with MaxRows 100 on a plain "SELECT * FROM t", and RowLimitChecker.W()
      // holding after its pass, a numeric limit expression of 100 is set and the method returns
      // true.
      RowLimitChecker limitChecker = new RowLimitChecker();
      limitChecker.Modify(this.Parser);
      if (!limitChecker.W())
        return modified;
      this.Parser.GetSelect().SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, string.Concat((object) maxRows)));
      return true;
    }

    /// <summary>
    /// Uses the DEFAULT_NORMALIZATIONS list when UsesCustomNormalization returns false and the
    /// session's NormalizationOptions otherwise. The base class returns true, so the session option
    /// is the one normally used.
    /// </summary>
    public virtual void NormalizeParser(SqlParser parser)
    {
      NormalizationOption normalizations = NormalizationOption.BuildNormalizationOption(!this.UsesCustomNormalization() ? NormalizationOption.DEFAULT_NORMALIZATIONS : (string[]) this.Session.GetOption(DbOptions.NormalizationOptions));
      SqlParser.Normalize(parser, (IDataConnection) this.Session, normalizations);
    }

    protected internal void NormalizeWith(SqlParser parser, NormalizationOption normalizations) => SqlParser.Normalize(parser, (IDataConnection) this.Session, normalizations);

    /// <summary>
    /// Skipped while preparing and whenever RowHelper.OOr holds for AttemptCount.
    /// </summary>
    public void RebindIfNeeded()
    {
      if (this.IsPreparing || RowHelper.OOr(this.AttemptCount))
        return;
      this.BindParameterValues(this.Parser, this.Parameters, this.Session.GetDateTimeFormats());
    }

    protected internal SqlTable GetSourceTable() => StatementBase.ResolveSourceTable(this.Session, this.Parser, this.Options);

    /// <summary>
    /// Computed only once Table is set. A null result is not cached, so it is requested again on
    /// the next call.
    /// </summary>
    protected internal virtual KeyValueMap<string, ColumnSet> GetResolvedSources()
    {
      if (this.ResolvedSources == null && this.Table != null)
        this.ResolvedSources = this.Session.PrepareStatement(this.Parser.GetStatement());
      return this.ResolvedSources;
    }

    /// <summary>
    /// Rebinding is needed because bound values live on the old parser's expression nodes, which
    /// the new parser does not share.
    /// </summary>
    protected internal void ReplaceParser(SqlParser parser)
    {
      this.Parser = parser;
      this.RebindIfNeeded();
    }

    /// <summary>
    /// Any failure from the pre-evaluator is wrapped in a ConnectorException with the "preEvaluate"
    /// code.
    /// </summary>
    protected internal bool PreEvaluate()
    {
      PreEvaluator preEvaluator = new PreEvaluator(this.GetConnection());
      try
      {
        return preEvaluator.Modify(this.Parser);
      }
      catch (Exception ex)
      {
        throw new ConnectorException("preEvaluate", StringUtil.CJ(ex), ex);
      }
    }

    /// <summary>
    /// Checks the statement's table qualifiers against the connection. The qualifier list defaults
    /// to catalog and schema. Nothing is checked when Features.f() holds, the list is empty, there
    /// is no statement, or both multiple catalogs and multiple schemas are supported.
    /// </summary>
    protected internal void VerifyQualifiers()
    {
      string[] qualifiers = this.Session.GetStringOptions(DbOptions.VerifyQueryTableQualifier, new string[2]
      {
        "catalog",
        "schema"
      });
      if (this.Features.f() || qualifiers.Length == 0)
        return;
      bool multipleCatalogs = this.Session.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
      bool multipleSchemas = this.Session.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
      if (this.Parser == null || this.Parser.GetStatement() == null || multipleCatalogs & multipleSchemas)
        return;
      StatementBase.NameVerifier verifier = new StatementBase.NameVerifier(this.Session);
      // A qualifier is checked only when it is in the list and the connection does not support
      // several of that kind. For example, with SupportsMultipleSchemas true,
      // SupportsMultipleCatalogs false and the default list, only the catalog is checked.
      if (multipleCatalogs || !StringUtil.TA(qualifiers, "catalog"))
        verifier.SetVerifyCatalog(false);
      if (multipleSchemas || !StringUtil.TA(qualifiers, "schema"))
        verifier.SetVerifySchema(false);
      new MetadataQuery((IDataConnection) this.Session, (SqlStatement) null).v(this.Parser.GetStatement(), (ITableVisitor2) verifier);
    }

    /// <summary>
    /// Each parameter placeholder in the parsed statement is matched by name against the
    /// collection. A match updates the expression with that parameter's data type, original value
    /// and the time formats. A placeholder with no match throws, unless the AllowUserVariables
    /// property is true, in which case it is left unbound.
    /// </summary>
    protected internal void BindParameterValues(
      SqlParser parser,
      QueryParameterCollection parameters,
      SourceDataTimeFormats timeFormats)
    {
      if (parser == null || parser.GetStatement() == null)
        return;
      SqlCollection<SqlValueExpression> parameterList = parser.GetStatement().GetParameterList();
      if (parameterList == null)
        return;
      foreach (SqlValueExpression sqlValueExpression in parameterList)
      {
        if (sqlValueExpression.IsParameter())
        {
          QueryParameter queryParameter = this.FindParameter(parameters, sqlValueExpression.GetParameterName());
          if (queryParameter == null)
          {
            if (!this.Session.GetBoolProperty("AllowUserVariables", false))
              throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", (object) sqlValueExpression.GetParameterName()));
          }
          else
            sqlValueExpression.UpdateValue(new SqlValue(queryParameter.GetDataType(), queryParameter.GetOriginalValue(), timeFormats));
        }
      }
    }

    /// <summary>
    /// Applies the stored timeout and every stored context variable to the new statement. A null
    /// statement from the data access is returned as is.
    /// </summary>
    protected internal virtual IDataStatement CreateDataStatement(IDataAccess dataAccess, SQLQuery query)
    {
      IDataStatement dataStatement = dataAccess.CreateStatement(query);
      if (dataStatement != null)
      {
        dataStatement.SetTimeout(this.Timeout);
        if (this.contextValues != null)
        {
          KeyEnumerator keys = this.contextValues.v();
          while (keys.OUI())
          {
            string key = (string) keys.OUL();
            string value = this.contextValues.N(key);
            dataStatement.SetContextVariable(key, value);
          }
        }
      }
      return dataStatement;
    }

    /// <summary>
    /// Runs a separate ResetStatement on the same connection with a parsed "RESET SCHEMA CACHE" and
    /// options 1, and discards its result. The result is closed even if execution throws.
    /// </summary>
    protected internal void ResetSchemaCache()
    {
      IResultSet resultSet = (IResultSet) null;
      try
      {
        ResetStatement resetStatement = new ResetStatement();
        resetStatement.SetConnection(this.ParentConnection);
        resetStatement.SetParser(SqlParser.Parse("RESET SCHEMA CACHE"));
        resetStatement.SetOptions(1);
        resultSet = resetStatement.ExecuteQuery2(new QueryParameterCollection());
      }
      finally
      {
        resultSet?.Close();
      }
    }

    /// <summary>
    /// The template is built once, using the connection passed on the first call; later calls
    /// ignore their connection argument. SupportMetaQueryFilter adds AnalysisFlags.X to the
    /// template. Each call passes the statement to metaQuery.S()'s result and returns it.
    /// </summary>
    protected internal MetadataQuery GetMetaQuery(IDataConnection2 connection, SqlStatement statement)
    {
      if (this.metaQuery == null)
      {
        this.metaQuery = new MetadataQuery((IDataConnection) connection, (SqlStatement) null);
        if (this.ParentConnection.GetBoolOption(DbOptions.SupportMetaQueryFilter, false))
          this.metaQuery.H(MetadataQuery.AnalysisFlags.X);
      }
      MetadataQuery query = this.metaQuery.S();
      query.N(statement);
      return query;
    }

    /// <summary>
    /// Requires Table to be set, for example by BindAndResolve or ResolveTable, before it is
    /// called.
    /// </summary>
    protected internal virtual ColumnInfo[] GetColumnInfo(IDataMetadata metadata)
    {
      return metadata.GetColumnMetadata(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName());
    }

    /// <summary>
    /// Only a TelemetryResultSet is unwrapped. Results held by the other wrappers are tested as
    /// they stand.
    /// </summary>
    private static bool IsPagedResult(IResultSet resultSet)
    {
      IResultSet innerResultSet;
      if (resultSet is TelemetryResultSet)
        innerResultSet = ((TelemetryResultSet) resultSet).GetInnerRS();
      else
        innerResultSet = resultSet;
      return innerResultSet is IPageResult && ((IPageResult) innerResultSet).IsPagingSupport();
    }

    private QueryParameter FindParameter(QueryParameterCollection parameters, string parameterName)
    {
      for (int index = 0; index < parameters.Size(); ++index)
      {
        QueryParameter queryParameter = parameters.Get(index);
        if (queryParameter != null)
        {
          int nameOffset = parameterName.StartsWith("@") ? 1 : 0;
          string name = queryParameter.GetName();
          // A parameter with a null name is skipped.
          if (name == null)
            continue;
          int candidateOffset = name.StartsWith("@") ? 1 : 0;
          if (StringUtil.d(parameterName, nameOffset, name, candidateOffset))
            return queryParameter;
        }
      }
      return (QueryParameter) null;
    }

    /// <summary>
    /// A table visitor that throws a "Verification" error when a source table's catalog or schema
    /// is not the connection's own. A schema is also accepted when it names the user views schema.
    /// The connection's names are fetched on first use and cached in the verifier.
    /// </summary>
    internal sealed class NameVerifier : ITableVisitor2
    {
      private IDataConnection2 connection;
      private bool verifyCatalog;
      private bool verifySchema;
      private bool caseSensitive;
      private string catalogName;
      private string schemaName;
      private string userViewsSchemaName;

      public NameVerifier(IDataConnection2 connection)
      {
        this.connection = connection;
        this.verifyCatalog = true;
        this.verifySchema = true;
      }

      public void SetVerifyCatalog(bool verify) => this.verifyCatalog = verify;

      public void SetVerifySchema(bool verify) => this.verifySchema = verify;

      /// <summary>
      /// Non-source tables and tables with a null catalog or schema are not checked for that part.
      /// </summary>
      public void VisitTableRef(ColumnMetaReader reader, SqlTable table)
      {
        if (!table.IsSourceTable())
          return;
        if (this.verifyCatalog && table.GetCatalog() != null && !this.NamesMatch(this.GetCatalogName(), table.GetCatalog()))
          throw ErrorFactory.N("Verification", ErrorFactory.m("The catalog name '{0}' is invalid.", (object) table.GetCatalog()));
        if (this.verifySchema && table.GetSchema() != null && !this.NamesMatch(this.GetSchemaName(), table.GetSchema()) && !this.NamesMatch(this.GetUserViewsSchemaName(), table.GetSchema()))
          throw ErrorFactory.N("Verification", ErrorFactory.m("The schema name '{0}' is invalid.", (object) table.GetSchema()));
      }

      /// <summary>
      /// A null on either side matches only when both are null. Otherwise the comparison is an
      /// exact Equals when caseSensitive is set and StringUtil.TL when it is not.
      /// </summary>
      private bool NamesMatch(string expected, string actual)
      {
        if (expected == null || actual == null)
          return expected == null && actual == null;
        if (this.caseSensitive)
          return expected != null && expected.Equals(actual);
        return StringUtil.TL(expected, actual);
      }

      private string GetCatalogName()
      {
        if (this.catalogName == null)
          this.catalogName = this.connection.GetCatalogName();
        return this.catalogName;
      }

      private string GetSchemaName()
      {
        if (this.schemaName == null)
          this.schemaName = this.connection.GetSchemaName();
        return this.schemaName;
      }

      /// <summary>
      /// "UserViews" is used when StringUtil.Nm holds for the UserViewsSchemaName property.
      /// </summary>
      private string GetUserViewsSchemaName()
      {
        if (this.userViewsSchemaName == null)
        {
          this.userViewsSchemaName = this.connection.GetConnectionProperty("UserViewsSchemaName");
          if (StringUtil.Nm(this.userViewsSchemaName))
            this.userViewsSchemaName = "UserViews";
        }
        return this.userViewsSchemaName;
      }
    }
  }
}
