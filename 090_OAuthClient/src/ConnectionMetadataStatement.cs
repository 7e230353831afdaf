/*
 * Answers SQL against connection metadata tables (connection properties, options and similar)
 * rather than a real table, on top of MetadataStatement. Execute runs ValidateSource, nQC and
 * BindTable in that order, then builds a DataStatement on a ConnectionProxy that wraps the
 * connection held in irp. The proxy forwards most calls to that connection but overrides a few
 * options and registers two extra functions. The useCachedAccess flag chooses between a caching
 * data access and a plain DataAccessWrapper. BindTable can clear the flag, which changes the
 * access every later call in the same instance receives.
 */
using System;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient
{
  /// <summary>
  /// Keeps per-instance state built on first use (the proxy and one data access per mode) plus the
  /// mode flag; nothing here is static.
  /// </summary>
  internal sealed class ConnectionMetadataStatement : MetadataStatement
  {
    /// <summary>
    /// Chains with true, so an instance built without arguments starts on the caching path.
    /// </summary>
    public ConnectionMetadataStatement() : this(true)
    {
    }
    public ConnectionMetadataStatement(bool useCachedAccess)
    {
      this.useCachedAccess = useCachedAccess;
    }

    public override IDataStatement Execute()
    {
      // irw stays true only while the three preparation steps run; the finally block clears it
      // even when one of them throws.
      irw = true;
      try
      {
        // Validation comes first, so a read of the connection-property tables that the provider
        // forbids throws before any table is bound or statement is built.
        ValidateSource();
        nQC();
        BindTable();
        // GetConnectionProxy returns the one proxy of this instance; if CreateDataAccess has
        // already run, that proxy now reports the access it created.
        base.d = new DataStatement(GetConnectionProxy(), new SQLQuery(w, 1));
        // The prepared statement is handed on through base.d; the return value is always null.
        return null;
      }
      finally
      {
        irw = false;
      }
    }

    public override bool IsOptimizable()
    {
      return false;
    }

    protected internal override void BindTable()
    {
      // The caching branch never calls base.BindTable, so no column metadata is loaded here; it
      // only records the table and builds the push-back statement.
      if (useCachedAccess)
      {
        currentTable = F();

        // For example, SELECT * FROM sys_connection_props with no WHERE, join, ORDER BY, GROUP BY
        // or LIMIT takes this branch.
        if (IsSimpleSelectAll(w.GetSelect()))
        {
          // prepare for push-back
          o(SqlStatementBuilder.W(w, this));

          // After this, every GetMetadataAccess call on this instance, including the one in
          // OpenResultSet, returns the plain DataAccessWrapper path rather than the caching one.
          useCachedAccess = false;
          return;
        }
        else
        {
          // prepare for push-back
          o(SqlStatementBuilder.W(w, this));

          // push back remaining search conditions
          Z();

          nnR(w);
        }
      }
      else
      {
        // GetDbOptionFlag yields the default false when the option is not a bool, so criteria are
        // trimmed only when the provider reports this flag as true.
        if (irp.GetDbOptionFlag(DbOptions.SupportsOnlyCatalogOrSchema, false))
        {
          bool multipleCatalogs = irp.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
          bool multipleSchemas = irp.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false);

          string[] ignoredColumns = null;
          // Example: multiple catalogs but not multiple schemas drops conditions on SchemaName,
          // and the reverse drops CatalogName. When both or neither are supported, ignoredColumns
          // stays null and nothing is filtered.
          if (multipleCatalogs && !multipleSchemas)
          {
            ignoredColumns = new string[] { "SchemaName" };
          }
          else if (!multipleCatalogs && multipleSchemas)
          {
            ignoredColumns = new string[] { "CatalogName" };
          }

          if (ignoredColumns != null && ignoredColumns.Length > 0)
          {
            // Runs before base.BindTable so the binding below works on the trimmed criteria.
            new CriteriaColumnFilter(ignoredColumns).Modify(w);
          }
        }

        // base.BindTable calls LoadTables, which resolves to the override in this class. With
        // useCachedAccess false, that override reads columns through the plain access.
        base.BindTable();
      }
    }
    protected internal override void ValidateSource()
    {
      // Base validation runs first; its failures take precedence over the connection-property
      // check.
      base.ValidateSource();

      SqlCollection<SqlTable> sourceTables = SqlUtilities.GetSourceTables(w.GetStatement());

      bool readsConnectionProps = false;
      // The flag becomes true if any source table matches either of the two names under
      // StringUtil2.kC; later tables cannot reset it.
      foreach (SqlTable table in sourceTables)
      {
        readsConnectionProps = readsConnectionProps ||
              StringUtil2.kC("sys_connection_properties", table.GetName()) ||
              StringUtil2.kC("sys_connection_props", table.GetName());
      }
      // All three conditions are needed: C set, the provider's Sx check for SysConnectionPropsFlag
      // returning false, and a connection-property table among the sources.
      if (C && irp.Sx(OperationKinds.SysConnectionPropsFlag) == false && readsConnectionProps)
      {
        throw ErrorFactory.Y("MetadataQueryStatement", "The provider does not allow the \"{0}\" operation.", "SELECT SYS_CONNECTIONPROPS");
      }
    }
    /// <summary>
    /// For SELECT statements the route comes from the table name: 0 for sys_sqlinfo,
    /// sys_information and sys_connection_hierarchy; 1 for sys_connection_properties or
    /// sys_connection_props; 4 for sys_options; 6 for any other name. Example: SELECT * FROM
    /// sys_options returns 4. Statements other than SELECT go to the base class.
    /// </summary>
    public override int ClassifyTableRoute()
    {
      if (w.GetStatement() is SqlSelectStatement)
      {
        int route = 0;

        if (!StringUtil2.kC("sys_sqlinfo", w.GetSelect().GetTableName()) &&
            !StringUtil2.kC("sys_information", w.GetSelect().GetTableName()))
        {
          if (!StringUtil2.kC("sys_connection_hierarchy", w.GetSelect().GetTableName()))
          {
            if (StringUtil2.kC("sys_connection_properties", w.GetSelect().GetTableName()) ||
                StringUtil2.kC("sys_connection_props", w.GetSelect().GetTableName()))
            {
              route = 1;
            }
            else if (StringUtil2.kC("sys_options", w.GetSelect().GetTableName()))
            {
              route = 4;
            }
            else
            {
              // all other presumably resultset availables
              route = 6;
            }
          }
        }

        return route;
      }
      else
      {
        return base.ClassifyTableRoute();
      }
    }
    /// <summary>
    /// Columns come from GetMetadataAccess, so the current useCachedAccess value decides which
    /// access answers. The single entry is keyed by the lower-cased table name. When
    /// StringUtil2.Tk(table) holds, the dictionary comes back empty even though GetColumns was
    /// already called.
    /// </summary>
    protected internal override VariableDictionary<string, ColumnInfoCollection> LoadTables(string catalog, string schema, string table, ItemList<SqlJoin> joins)
    {
      ColumnInfo[] columns = GetMetadataAccess().GetColumns(catalog, schema, table, null);
      VariableDictionary<string, ColumnInfoCollection> tables = new VariableDictionary<string, ColumnInfoCollection>();
      if (!StringUtil2.Tk(table))
      {
        tables.S(table.ToLower(), new ColumnInfoCollection(columns));
      }

      return tables;
    }

    protected internal override IResultSet OpenResultSet()
    {
      // Each call builds a new query and statement and replaces base.d, so the statement Execute
      // created is not the one executed here.
      SQLQuery query = new SQLQuery(w, irt, null, null);
      base.d = new DataStatement(GetConnectionProxy(), query);

      // The query runs on the access matching the current mode, passing O and base.c through.
      return GetMetadataAccess().ExecuteQuery(base.d, O, base.c);
    }
    /// <summary>
    /// Each mode's access is created at most once per instance. If BindTable clears useCachedAccess
    /// after the cached access was created, both accesses exist, and the proxy reports whichever
    /// was created last.
    /// </summary>
    private IDataAccess GetMetadataAccess()
    {
      // use cached connection for metadata
      if (useCachedAccess)
      {
        if (cachedDataAccess == null)
        {
          cachedDataAccess = CreateDataAccess(true);
        }
        return cachedDataAccess;
      }

      if (dataAccess == null)
      {
        dataAccess = CreateDataAccess(false);
      }
      return dataAccess;
    }
    /// <summary>
    /// In caching mode an EnhancedQueryAccess over a new DataAccessWrapper is wrapped in a
    /// CachingDataAccess. A Connect failure is swallowed, so an access is still returned. Otherwise
    /// a bare DataAccessWrapper is built.
    /// </summary>
    private IDataAccess CreateDataAccess(bool withCache)
    {
      ConnectionProxy proxy = GetConnectionProxy();

      IDataAccess access;

      if (withCache)
      {
        // decorate with cache
        access = new EnhancedQueryAccess(proxy, new DataAccessWrapper(irp));
        access = new CachingDataAccess(proxy, access);
        try
        {
          access.Connect();
        }
        catch (Exception)
        {
          // doesn't matter
        }
      }
      else
      {
        access = new DataAccessWrapper(irp);
      }

      // From here on, the proxy's GetDataAccess returns this access instead of asking the wrapped
      // connection.
      proxy.SetDataAccess(access);// prepare for push-back

      return access;
    }
    /// <summary>
    /// One proxy per instance, shared by statement creation and by both kinds of data access.
    /// </summary>
    private ConnectionProxy GetConnectionProxy()
    {
      if (connectionProxy == null)
      {
        connectionProxy = new ConnectionProxy(irp);
      }
      return connectionProxy;
    }

    private IDataAccess dataAccess;
    private IDataAccess cachedDataAccess;
    private bool useCachedAccess;

    private ConnectionProxy connectionProxy;

    /// <summary>
    /// True only when there is no criteria and no join, ORDER BY and GROUP BY are absent or empty,
    /// a table exists and resolves to itself, there is no limit, and the single selected column is
    /// a wildcard.
    /// </summary>
    private static bool IsSimpleSelectAll(SqlQueryStatement select)
    {
      if (select.GetCriteria() == null && !select.IsJoinQuery())
      {
        if ((select.GetOrderBy() == null || select.GetOrderBy().Size() == 0) &&
            (select.GetGroupBy() == null || select.GetGroupBy().Size() == 0))
        {
          if (select.GetTable() != null &&
              select.GetTable().Resolve() == select.GetTable() &&
              select.GetLimitExpr() == null &&
              select.GetColumns().Size() == 1 &&
              select.GetColumns().Get(0) is SqlWildcardColumn)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Implements the three session and connection interfaces mostly by forwarding to the wrapped
    /// connection. It differs in its own data access, the forced SourceResolvesFunctions value, its
    /// own function registry, formula context and normalization option, and a null source
    /// date-format set.
    /// </summary>
    private sealed class ConnectionProxy : IDataSession, IDataConnection, ConnectionContract
    {
      // enveloped data connection
      private IConnection connection;
      private FunctionRegistry functions;
      private IDataAccess dataAccess;

      private FormulaEvaluationContext evaluationContext;

      public ConnectionProxy(IConnection connection)
      {
        this.connection = connection;
        // The registry is tied to this proxy and to connection.yq(), so resolvers handed out later
        // see the functions registered below.
        functions = new FunctionRegistry(this, this.connection.yq());
        functions.r();

        // A failure to register either function is swallowed, so building the proxy does not fail
        // because of it.
        try
        {
          // since function constructors are lightweight, just register them by default
          functions.Register(new DataTypeNameFunction());
          functions.Register(new ScaleFunction());
        }
        catch (Exception)
        {
          // ignore
        }
      }

      /// <summary>
      /// An access injected through SetDataAccess takes priority; until one is set, the
      /// connection's own access is used.
      /// </summary>
      public IDataAccess GetDataAccess()
      {
        if (dataAccess != null)
        {
          return dataAccess;
        }
        return connection.GetDataAccess();
      }
      public IDataAccess GetDataAccessAlt()
      {
        return connection.GetDataAccessAlt();
      }

      public CacheConnectionManager GetSessionState()
      {
        return connection.GetSessionState();
      }
      public CacheConnection2 OpenSession(bool create)
      {
        return connection.OpenSession(create);
      }

      public StatementFactory GetSessionOptions()
      {
        return connection.GetSessionOptions();
      }

      public string GetCatalogName()
      {
        return connection.GetCatalogName();
      }

      public string GetSchemaName()
      {
        return connection.GetSchemaName();
      }
      public ItemList<string> ListConnectionPropertyNames()
      {
        return connection.ListConnectionPropertyNames();
      }
      public string GetConnectionProperty(string name)
      {
        if (StringUtil2.kC("", name))
        {
          return "false";
        }
        return connection.GetConnectionProperty(name);
      }
      /// <summary>
      /// Goes through this proxy's GetConnectionProperty rather than the connection's, and falls
      /// back to defaultValue when a MIRORELException is thrown.
      /// </summary>
      public bool GetBoolOption(string name, bool defaultValue)
      {
        try
        {
          return StringUtil2.kd(GetConnectionProperty(name), defaultValue);
        }
        catch (MIRORELException)
        {
          return defaultValue;
        }
      }
      public int GetIntOption(string name, int defaultValue)
      {
        return connection.GetIntOption(name, defaultValue);
      }

      // DbOptions
      public object GetDbOption2(DbOptions option)
      {
        return GetDbOption(option);
      }
      /// <summary>
      /// A string comes back unchanged, a string array is combined by StringUtil2.EW with "," as
      /// the first argument, and any other value, null included, yields defaultValue.
      /// </summary>
      public string GetDbOptionText(DbOptions option, string defaultValue)
      {
        object value = GetDbOption(option);
        if (value is string)
        {
          return (string)value;
        }
        else if (value is string[])
        {
          return StringUtil2.EW(",", (string[])value, true);
        }
        return defaultValue;
      }
      public string[] GetDbOptionList(DbOptions option, string[] defaultValue)
      {
        object value = GetDbOption(option);
        if (value is string[])
        {
          return (string[])value;
        }
        return defaultValue;
      }
      /// <summary>
      /// Every typed getter reads through this proxy's GetDbOption, so the SourceResolvesFunctions
      /// override applies. Example: GetDbOptionFlag on that option receives the string "Disable"
      /// and returns defaultValue.
      /// </summary>
      public bool GetDbOptionFlag(DbOptions option, bool defaultValue)
      {
        object value = GetDbOption(option);
        if (value is bool)
        {
          return (bool)value;
        }
        return defaultValue;
      }
      public int GetDbOptionNumber(DbOptions option, int defaultValue)
      {
        object value = GetDbOption(option);
        if (value is int)
        {
          return (int)value;
        }
        return defaultValue;
      }

      public bool HasOption(string name)
      {
        return connection.HasOption(name);
      }

      public string GetDateFormat()
      {
        return connection.GetDateFormat();
      }

      // Use default
      public SourceDataTimeFormats GetSourceDateFormats()
      {
        return null;
      }

      public SessionSettings GetTimeFormat()
      {
        return connection.GetTimeFormat();
      }
      public SessionSettings GetTimeFormatAlt()
      {
        return connection.GetTimeFormatAlt();
      }

      // functions forwarding
      public void SetConnectionProperty(string name, string value)
      {
        connection.SetConnectionProperty(name, value);
      }

      public CatalogInfo[] GetCatalogs()
      {
        return connection.GetCatalogs();
      }

      public SchemaInfo[] GetSchemas(string catalog)
      {
        return connection.GetSchemas(catalog);
      }

      public TableInfo[] GetTables(string catalog, string schema, string table)
      {
        return connection.GetTables(catalog, schema, table);
      }

      public TableInfo[] GetViews(string catalog, string schema, string view)
      {
        return connection.GetViews(catalog, schema, view);
      }

      public ColumnInfo[] GetColumns(string catalog, string schema, string table)
      {
        return connection.GetColumns(catalog, schema, table);
      }

      public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
      {
        return connection.GetProcedures(catalog, schema, procedure);
      }

      public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
      {
        return connection.GetProcedureParameters(catalog, schema, procedure);
      }

      /// <summary>
      /// Only SourceResolvesFunctions is answered locally, always with "Disable"; every other
      /// option comes from the connection.
      /// </summary>
      public object GetDbOption(DbOptions option)
      {
        if (option == DbOptions.SourceResolvesFunctions)
        {
          return "Disable";
        }
        return connection.GetDbOption(option);
      }

      /// <summary>
      /// Built on first call and cached, so every caller shares one context, which also has
      /// SourceResolvesFunctions set to "Disable".
      /// </summary>
      public FormulaEvaluationContext GetFormulaContext()
      {
        if (evaluationContext != null)
        {
          return evaluationContext;
        }

        FormulaContext context = new FormulaContext(this, null, null);
        context.H(DbOptions.SourceResolvesFunctions, "Disable");
        evaluationContext = context;// pass-back

        return evaluationContext;
      }

      public NormalizationOption GetNormalizationOption()
      {
        return NormalizationOption.BuildNormalizationOption(NormalizationOption.DEFAULT_NORMALIZATIONS);
      }
      public IFormulaBuilder GetFormulaBuilder()
      {
        return connection.GetFormulaBuilder();
      }
      public void RegisterFunction(IFunction function)
      {
        connection.RegisterFunction(function);
      }

      /// <summary>
      /// A null statement gets the whole registry; otherwise the resolver comes from functions.Y
      /// for that statement.
      /// </summary>
      public IFunctionResolver GetFunctionResolver(SqlStatement statement)
      {
        if (statement == null)
        {
          return functions;
        }
        return functions.Y(statement);
      }
      public IQueryEvaluation GetQueryEvaluation()
      {
        return connection.GetQueryEvaluation();
      }

      public QueryResultState GetEvaluationContext()
      {
        return connection.GetEvaluationContext();
      }

      public ILogger GetLogger()
      {
        return connection.GetLogger();
      }

      public object GetTypedValue(System.Type type)
      {
        return connection.GetTypedValue(type);
      }

      [Obsolete]
      public void ExecuteLegacy(string name, int level, string message, string detail)
      {
        connection.ExecuteLegacy(name, level, message, detail);
      }
      public void ExecuteWithArgs(int level, LogCategory category, string message, params object[] args)
      {
        connection.ExecuteWithArgs(level, category, message, args);
      }

      public void ResetSession()
      {
        connection.ResetSession();
      }

      public void SetSessionValue(string name, string value, string scope)
      {
        connection.SetSessionValue(name, value, scope);
      }

      public VariableDictionary<string, ColumnInfoCollection> GetStatementPlan(SqlStatement statement)
      {
        return connection.GetStatementPlan(statement);
      }

      public ConnectionOptions GetSessionCache()
      {
        return connection.GetSessionCache();
      }

      public uint GetSessionId()
      {
        return connection.GetSessionId();
      }

      public IConnection GetSessionLimits()
      {
        return connection.GetSessionLimits();
      }

      public void CloseSessionLimits()
      {
        connection.CloseSessionLimits();
      }

      public BulkRowsManager GetSessionTimer()
      {
        return connection.GetSessionTimer();
      }

      public ItemList<string> GetSessionNames(string name)
      {
        return connection.GetSessionNames(name);
      }

      /// <summary>
      /// Each call replaces the previous access; CreateDataAccess calls this for every access it
      /// creates.
      /// </summary>
      internal void SetDataAccess(IDataAccess access)
      {
        dataAccess = access;// prepare for push-back
      }

      public void SetTimeout(string name, int timeout)
      {
        connection.SetTimeout(name, timeout);
      }
      public void LogException(Exception exception, int level)
      {
        connection.LogException(exception, level);
      }
    }

    /// <summary>
    /// Registered under the name _EF_DATA_TYPE_. It maps an integer argument to a type-name string
    /// and returns "varchar" when j(args[0]) holds or the value is not listed. Example: 11 gives
    /// "int", 9 gives "uuid", 42 gives "varchar".
    /// </summary>
    public sealed class DataTypeNameFunction : FunctionBase
    {
      public DataTypeNameFunction()
        : base("_EF_DATA_TYPE_", 16, 1, 1)
      {

      }

      public override object Evaluate(FunctionEvaluationContext context, object[] args)
      {
        E(args);

        if (j(args[0]))
        {
          return "varchar";
        }

        // The value is read through y.GetValueAsInt with 16 as its second argument; 16 itself maps
        // to "varchar".
        switch (y.GetValueAsInt(args[0], 16))
        {
          case 12:
            {
              return "bigint";
            }
          case 1:
            {
              return "binary";
            }
          case 3:
            {
              return "bool";
            }
          case 2:
            {
              return "tinyint";
            }
          case 5:
            {
              return "date";
            }
          case 7:
            {
              return "decimal";
            }
          case 8:
            {
              return "real";
            }
          case 11:
            {
              return "int";
            }
          case 15:
            {
              return "float";
            }
          case 10:
            {
              return "smallint";
            }
          case 17:
            {
              return "time";
            }
          case 6:
            {
              return "datetime";
            }
          case 16:
            {
              return "varchar";
            }
          case 9:
            {
              return "uuid";
            }
          default:
            {
              // default to varchar
              return "varchar";
            }
        }
      }
    }

    /// <summary>
    /// Registered under the name _EF_GET_SCALE_. It returns 0 when j(args[0]) holds; otherwise it
    /// returns TimeConstants.nbA applied to the integer read from the argument, with 0 passed as
    /// the second argument.
    /// </summary>
    public sealed class ScaleFunction : FunctionBase
    {
      public ScaleFunction()
        : base("_EF_GET_SCALE_", 11, 1, 1)
      {

      }

      public override object Evaluate(FunctionEvaluationContext context, object[] args)
      {
        E(args);

        if (j(args[0]))
        {
          return 0;
        }

        return TimeConstants.nbA(y.GetValueAsInt(args[0], 0));
      }
    }
  }
}
