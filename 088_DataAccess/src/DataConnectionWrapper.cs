/*
 * Passes every call declared here straight through to the host held in inner, returning its result
 * or letting its exception propagate. Most members are virtual, so a subclass can override one
 * connection, metadata, option or logging call to change or observe it while all the others keep
 * forwarding. No member here adds caching, checks or state of its own, so until something
 * overrides a member its behaviour is exactly that of the wrapped host.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
 internal partial class DataConnectionWrapper : IConnectionHost, IDataConnection, IErrorSink {
  /// <summary>
  /// Target of every forwarded call; it must be set before any member is used, because each member
  /// dereferences it and a null value throws NullReferenceException. Being protected internal, it
  /// can be read or replaced by subclasses and by other types in the assembly, and a replacement
  /// takes effect on the next call.
  /// </summary>
  protected internal IConnectionHost inner;

  public virtual IDataAccess GetPrimaryAccess()
  {
   return inner.GetPrimaryAccess();
  }

  public virtual IDataAccess GetSecondaryAccess()
  {
   return inner.GetSecondaryAccess();
  }

  public virtual CacheSettings2 GetSessionState()
  {
   return inner.GetSessionState();
  }

  public virtual ISessionAccess CreateSession(bool option)
  {
   return inner.CreateSession(option);
  }

  public virtual IRowLocator GetStatementCache() => inner.GetStatementCache();

  public virtual string GetCatalogName() => inner.GetCatalogName();

  public virtual string GetSchemaName() => inner.GetSchemaName();

  /// <summary>
  /// Unlike most members this one is not virtual, so a subclass cannot intercept it and it always
  /// reaches the wrapped host.
  /// </summary>
  public ItemList2<string> ListConnectionPropertyNames()
  {
   return inner.ListConnectionPropertyNames();
  }

  public virtual string GetConnectionProperty(string name) => inner.GetConnectionProperty(name);

  public virtual void SetConnectionProperty(string name, string value)
  {
   inner.SetConnectionProperty(name, value);
  }

  public virtual CatalogInfo[] GetCatalogs() => inner.GetCatalogs();

  public virtual SchemaInfo[] GetSchemas(string catalog) => inner.GetSchemas(catalog);

  public virtual TableInfo[] GetTables(string catalog, string schema, string table)
  {
   return inner.GetTables(catalog, schema, table);
  }

  public virtual TableInfo[] GetViews(string catalog, string schema, string view)
  {
   return inner.GetViews(catalog, schema, view);
  }

  public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table)
  {
   return inner.GetColumns(catalog, schema, table);
  }

  public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
  {
   return inner.GetProcedures(catalog, schema, procedure);
  }

  public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
  {
   return inner.GetProcedureParameters(catalog, schema, procedure);
  }

  public virtual object GetDbOption(DbOptions option)
  {
   return inner.GetDbOption(option);
  }

  public virtual void RegisterFunction(IFunction function)
  {
   inner.RegisterFunction(function);
  }

  /// <summary>
  /// The default goes to the host, which decides when it applies; nothing here substitutes it on
  /// failure.
  /// </summary>
  public virtual bool GetBoolSetting(string name, bool defaultValue)
  {
   return inner.GetBoolSetting(name, defaultValue);
  }

  public virtual int GetIntSetting(string name, int defaultValue)
  {
   return inner.GetIntSetting(name, defaultValue);
  }

  public virtual object GetOption(DbOptions option)
  {
   return inner.GetOption(option);
  }

  public virtual string GetStringOption(DbOptions option, string defaultValue)
  {
   return inner.GetStringOption(option, defaultValue);
  }

  public virtual string[] GetListOption(DbOptions option, string[] defaultValue)
  {
   return inner.GetListOption(option, defaultValue);
  }

  public virtual bool GetBoolOption(DbOptions option, bool defaultValue)
  {
   return inner.GetBoolOption(option, defaultValue);
  }

  public virtual int GetIntOption(DbOptions option, int defaultValue)
  {
   return inner.GetIntOption(option, defaultValue);
  }

  public virtual bool IsFeatureEnabled(string feature)
  {
   return inner.IsFeatureEnabled(feature);
  }

  public virtual string GetDateFormat() => inner.GetDateFormat();

  public virtual SourceDataTimeFormats GetTimeFormats() => inner.GetTimeFormats();

  public virtual CoreTypeConverter GetLogSink() => inner.GetLogSink();

  public virtual CoreTypeConverter GetTraceSink() => inner.GetTraceSink();

  /// <summary>
  /// The statement is passed through untouched, so which resolver comes back is decided entirely by
  /// the host.
  /// </summary>
  public virtual IFunctionResolver GetFunctionResolver(SqlStatement statement)
  {
   return inner.GetFunctionResolver(statement);
  }

  public virtual ILogger GetLogger() => inner.GetLogger();

  public virtual IQueryEvaluation GetQueryEvaluation() => inner.GetQueryEvaluation();

  public virtual ResultSetState GetEventHub() => inner.GetEventHub();

  public virtual FormulaEvaluationContext GetFormulaContext() => inner.GetFormulaContext();

  public virtual NormalizationOption GetNormalization() => inner.GetNormalization();

  public virtual IFormulaBuilder GetFormulaBuilder() => inner.GetFormulaBuilder();

  public virtual object CreateInstance(Type type) => inner.CreateInstance(type);

  [Obsolete]
  public virtual void LogLegacy(string message, int level, string source, string detail)
  {
   inner.LogLegacy(message, level, source, detail);
  }

  /// <summary>
  /// Not virtual: even a subclass that overrides the other logging members has these events go
  /// straight to the host, with format and arguments passed on as given.
  /// </summary>
  public void LogEvent(int level, LogEntry2 entry, string format, params object[] args)
  {
   inner.LogEvent(level, entry, format, args);
  }

  public virtual void Reconnect() => inner.Reconnect();

  public virtual void SetCredentials(string user, string password, string extra)
  {
   inner.SetCredentials(user, password, extra);
  }

  /// <summary>
  /// Also not virtual, so statement preparation cannot be redirected by a subclass; the map
  /// returned is the host's own object.
  /// </summary>
  public KeyValueMap<string, ColumnInfoCollection> PrepareStatement(SqlStatement statement) => inner.PrepareStatement(statement);

  public virtual ConnectionSettings4 GetTransactionState() => inner.GetTransactionState();

  public virtual uint GetConnectionId() => inner.GetConnectionId();

  public virtual ProviderConnection GetPool() => inner.GetPool();

  public virtual void Disconnect2() => inner.Disconnect2();

  public virtual BulkRowsTable GetDiagnostics() => inner.GetDiagnostics();

  public virtual ItemList2<string> GetWarnings(string key) => inner.GetWarnings(key);

  public virtual void ReportMessage(string message, int level)
  {
   inner.ReportMessage(message, level);
  }

  /// <summary>
  /// The exception object itself is forwarded, not its message, so the host receives the original
  /// instance with its stack trace.
  /// </summary>
  public virtual void LogException(Exception exception, int level)
  {
   inner.LogException(exception, level);
  }
 }
}
