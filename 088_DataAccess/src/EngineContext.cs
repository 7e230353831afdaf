/*
 * Resolves, lists and runs script objects for one provider connection. BuildCommand creates a
 * per-statement execution context from a factory that createDefaultEngineContext builds on first
 * use, and fills it with the connection, logger, query and headers. TryResolveObject finds a
 * script by name in up to three places and returns an ObjectLocation. StoreEntry, CreateRequest or
 * CreateEntry turn that location into a parsed runner, and ListObjects gathers the names those
 * lookups could find. The factory, the script manager and a one-entry parsed-script cache are
 * shared by all callers and guarded by m_synchObject.
 */
using System;
using System.Collections;
using System.IO;
using EvdeFen.Sql;

namespace DataAccess
{
  internal class EngineContext
  {
    /// <summary>
    /// Bit values that are combined in the flags argument of TryResolveObject and stored in
    /// ObjectLocation.Kind to show which lookup stage found the script; FlagDefault has the same
    /// value as FlagDatabase.
    /// </summary>
    public static readonly int FlagDatabase = 1;
    public static readonly int FlagSchema = 2;
    public static readonly int FlagFileSystem = 4;
    public static readonly int FlagDefault = 1;

    /// <summary>
    /// Created once, on the first BuildCommand call, and kept for the life of this object.
    /// </summary>
    private JsonKeywordSetFactory m_engineContext;
    private LookupCache m_scriptManager;
    private IConnectionHost m_connection;
    private ProviderConnection m_connectionProps;
    private EvdeFen.Sql.IDataAccess m_dataAccess;
    private EvdeFen.Sql.ILogger m_logger;
    private object m_synchObject = new object();

    /// <summary>
    /// m_lastRSDName and m_lastRSDScript form a one-entry cache for StoreEntry, keyed by the script
    /// text rather than the file name; both are read and written only under m_synchObject.
    /// </summary>
    private string m_lastRSDName;
    private MirorelScriptRunner m_lastRSDScript;

    private string m_defaultMirorelPath;

    public EngineContext(IConnectionHost connection, EvdeFen.Sql.IDataAccess dataAccess)
    {
      m_connection = connection;
      m_connectionProps = connection.GetPool();
      m_dataAccess = dataAccess;
      // The logger is null when the connection host returns no pool.
      m_logger = m_connectionProps == null ? null : m_connectionProps.GetLogger();
    }

    /// <summary>
    /// Builds a fresh execution context for one statement. It may be called with null stm for
    /// setup-only runs, and with null mirorel when no rows are collected.
    /// </summary>
    public CacheContext BuildCommand(StatementRequest stm, ItemCollector mirorel)
    {
      CacheContext sr = null;
      // Double-checked creation: only the thread that builds the factory takes its first context
      // from b. A thread that waited on the lock finds the factory already built, leaves sr null
      // and falls through to o, as every later call does.
      if (m_engineContext == null)
      {
        lock (m_synchObject)
        {
          if (m_engineContext == null)
          {
            m_engineContext = createDefaultEngineContext(m_connectionProps);
            sr = m_engineContext.b();
            m_engineContext.F = null;
          }
        }
      }
      if (sr == null)
      {
        sr = m_engineContext.o();
      }
      ExecutionContext engine = ((ListenerHost)(object)sr).Y();
      engine.jxy.e = true;
      engine.jxy.jql = true;
      // This option decides whether the "connection" entry is the host itself or the provider
      // connection taken from its pool.
      if (m_connectionProps.GetBoolOption(EvdeFen.Sql.DbOptions.UseICoreConnectionInProvider, false))
      {
        engine.x("connection", (object)m_connection);
      }
      else
      {
        engine.x("connection", (object)m_connectionProps);
      }
      engine.x("dataaccess", (object)m_dataAccess);
      // The logger is read from the provider again on each call instead of using m_logger, and a
      // new DisposableRegistry is made for every command.
      EvdeFen.Sql.ILogger logger = m_connectionProps == null ? null : m_connectionProps.GetLogger();
      engine.x("logger", (object)logger);
      engine.x("statestore", (object)new DisposableRegistry(logger));
      if (stm != null)
      {
        engine.x("statement", (object)stm.GetStatement());
        EvdeFen.Sql.SQLQuery query = stm.GetQuery();
        // A clone of the query's parser, not the parser itself, is stored under "query" and given
        // to SqlQueryItem. With no query, both the entry and the parser passed on are null and
        // "queryid" becomes an empty string.
        EvdeFen.Sql.SqlParser queryImpl = query == null ? null : (EvdeFen.Sql.SqlParser)query.GetQuery().Clone();
        engine.x("query", (object)queryImpl);
        engine.x("parameters", (object)stm.GetParameters());
        engine.x("behavior", (object)stm.GetBehavior());
        engine.x("queryid", (object)(query == null ? "" : query.GetQueryId()));
        ExplicitNullMarker.R(engine, new IAttributeStore[] { new Sqg(GetProvider()), new SqlQueryItem(queryImpl, stm.GetParameters(), stm.GetBehavior()) });
      }
      if (mirorel != null)
      {
        // A row listener is attached only when a collector is supplied; this is how GetObjectInfo
        // receives its rows.
        engine.xC(new RowCollectorListener(mirorel));
      }
      // Headers from the request are used when present. Otherwise, and for setup-only runs, an
      // empty ColumnIndex is bound, so ContextBinder.a always gets a dictionary.
      ColumnIndex _std = stm == null ? null : stm.GetHeaders();
      if (_std == null)
      {
        _std = new ColumnIndex();
      }
      if (stm != null)
      {
        // Method kinds 0 to 4 add an @x-http-method header. Any other value, such as the -1 from
        // StatementRequest.CreateInfoStatement, adds none.
        switch (stm.GetMethodKind())
        {
          case 0:
            _std.Y("@x-http-method", "GET");
            break;
          case 1:
            _std.Y("@x-http-method", "POST");
            break;
          case 2:
            _std.Y("@x-http-method", "MERGE");
            break;
          case 3:
            _std.Y("@x-http-method", "DELETE");
            break;
          case 4:
            _std.Y("@x-http-method", "GETDELETED");
            break;
        }
      }
      ContextBinder.a(engine, (IDictionary)_std);
      return sr;
    }

    public ProviderConnection GetProvider()
    {
      return m_connectionProps;
    }

    /// <summary>
    /// Makes the same schema-name choice as GetScriptManager but only checks the name, and does
    /// nothing once the script manager exists. When the EnableScriptManagerValidation option is on
    /// (read from the connection host, true by default) and LookupCache.Y rejects the name, it
    /// throws a ProviderException naming the schema.
    /// </summary>
    public void ValidateScriptManager()
    {
      if (m_scriptManager == null)
      {
        String schemaName;
        if (m_connectionProps.GetDbOptionFlag(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas))
        {
          schemaName = "GoogleAnalytics";
        }
        else
        {
          schemaName = GetProvider().GetSchemaName();
          // An empty provider schema name, or one that StringUtil.Iq matches against the
          // CustomizedDefaultSchemaName connection property, falls back to the same fixed name
          // used for multi-schema providers.
          if (StringUtil.IsNullOrEmpty(schemaName) || StringUtil.Iq(schemaName, GetProvider().GetConnectionProperty("CustomizedDefaultSchemaName")))
          {
            schemaName = "GoogleAnalytics";
          }
        }
        if (m_connection.GetBoolOption(EvdeFen.Sql.DbOptions.EnableScriptManagerValidation, true) && !LookupCache.Y(schemaName))
        {
          throw new ProviderException("CoreEngineContext", StringUtil.Yh("Script manager is not registered for schema '{0}'. Please check whether the schema is valid.", schemaName));
        }
      }
    }

    /// <summary>
    /// Creates the script manager on first use with double-checked locking. The schema-name rules
    /// must stay in step with ValidateScriptManager, so that the name checked there is the one
    /// loaded here.
    /// </summary>
    public LookupCache GetScriptManager()
    {
      if (m_scriptManager != null)
      {
        return m_scriptManager;
      }
      lock (m_synchObject)
      {
        if (m_scriptManager == null)
        {
          String schemaName;
          if (m_connectionProps.GetDbOptionFlag(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas))
          {
            schemaName = "GoogleAnalytics";
          }
          else
          {
            schemaName = GetProvider().GetSchemaName();
            if (StringUtil.IsNullOrEmpty(schemaName) || StringUtil.Iq(schemaName, GetProvider().GetConnectionProperty("CustomizedDefaultSchemaName")))
            {
              schemaName = "GoogleAnalytics";
            }
          }
          m_scriptManager = LookupCache.g(schemaName);
        }
        return m_scriptManager;
      }
    }

    // find mirorel - find script path
    public ObjectLocation ResolveObject(String rId)
    {
      // Passes all three flags (1 | 2 | 4 = 7), so every lookup stage may run.
      return TryResolveObject(rId, (FlagDatabase | FlagSchema | FlagFileSystem));
    }

    /// <summary>
    /// Stages run in a fixed order: file system, then database, then schema. The first non-empty
    /// script or accepted file wins. Returns null for an empty id, a path that cannot be split, a
    /// failure in the file-system stage, or when no stage finds anything.
    /// </summary>
    public ObjectLocation TryResolveObject(String rId, int flags)
    {
      if (StringUtil.IsNullOrEmpty(rId))
      {
        return null;
      }
      ObjectLocation objIdentifier = new ObjectLocation();
      try
      {
        // Example: a relative "sub/Orders.rsd" gives FileName "Orders.rsd" and a directory from
        // StringUtil.M applied to the default catalog path and "sub". A rooted id keeps its own
        // directory. Any exception while splitting ends the lookup with null.
        String dirName = Path.GetDirectoryName(rId);
        objIdentifier.FileName = Path.GetFileName(rId);
        if (Path.IsPathRooted(rId))
        {
          objIdentifier.Directory = dirName;
        }
        else
        {
          objIdentifier.Directory = StringUtil.M(defaultMIRORELPath(), dirName, false);
        }
      }
      catch (System.Exception)
      {
        return null;
      }
      // Looks up by file name alone through the connection's context state; a hit returns the text
      // as Script with Directory cleared. An exception here is logged at level 5 and returns null
      // at once, so the later stages are skipped.
      if ((flags & FlagFileSystem) > 0)
      {
        IKeyNameProvider scm = m_connectionProps.GetContextState();
        if (scm != null)
        {
          try
          {
            String bytes = scm.GetKeyName(objIdentifier.FileName);
            if (!StringUtil.IsNullOrEmpty(bytes))
            {
              objIdentifier.Directory = null;
              objIdentifier.Kind = FlagFileSystem;
              objIdentifier.Script = bytes;
              return objIdentifier;
            }
          }
          catch (System.Exception e)
          {
            if (m_logger != null)
            {
              m_logger.Log(5, (EvdeFen.Sql.ILogModule)LogEntry2.MetaSchema.WithPayload("Engine"), MessageCatalog.Format("Warning: {0}", new object[] { StringUtil.sw(e) }));
            }
            return null;
          }
        }
      }
      // With a profile provider, the clause text becomes Script, and the disk is not consulted
      // even when that text is empty. Without one, a file path that passes StringUtil.C is
      // returned as Resource. Exceptions here are only logged, so the lookup goes on to the schema
      // stage.
      if ((flags & FlagDatabase) > 0)
      {
        IQueryTextBuilder ssm = m_connectionProps.GetProfileProvider();
        try
        {
          if (ssm != null)
          {
            String bytes = ssm.BuildClause(objIdentifier.FileName, false);
            if (!StringUtil.IsNullOrEmpty(bytes))
            {
              objIdentifier.Resource = null;
              objIdentifier.Script = bytes;
              objIdentifier.Kind = FlagDatabase;
              return objIdentifier;
            }
          }
          else
          {
            String fullPath = StringUtil.o(objIdentifier.Directory, objIdentifier.FileName);
            if (StringUtil.C(fullPath))
            {
              objIdentifier.Resource = fullPath;
              objIdentifier.Script = null;
              objIdentifier.Kind = FlagDatabase;
              return objIdentifier;
            }
          }
        }
        catch (System.Exception e)
        {
          if (m_logger != null)
          {
            m_logger.Log(5, (EvdeFen.Sql.ILogModule)LogEntry2.MetaSchema.WithPayload("Engine"), MessageCatalog.Format("Warning: {0}", new object[] { StringUtil.sw(e) }));
          }
        }
      }
      if ((flags & FlagSchema) > 0)
      {
        // ValidateScriptManager may throw a ProviderException here. It is not caught, so the
        // caller sees the exception rather than a null result.
        ValidateScriptManager();
        String embeddedMIROREL = GetScriptManager().f(objIdentifier.FileName);
        if (!StringUtil.IsNullOrEmpty(embeddedMIROREL))
        {
          objIdentifier.Resource = null;
          objIdentifier.Script = embeddedMIROREL;
          objIdentifier.Kind = FlagSchema;
          return objIdentifier;
        }
      }
      if (this.m_logger != null)
      {
        String errorMessage;
        // StringUtil.Hi is tried for the logged name; an IOException falls back to the raw file
        // name.
        try
        {
          errorMessage = StringUtil.Hi(objIdentifier.FileName);
        }
        catch (System.IO.IOException)
        {
          errorMessage = objIdentifier.FileName;
        }
        this.m_logger.Log(5, (EvdeFen.Sql.ILogModule)LogEntry2.MetaSchema.WithPayload("Engine"), MessageCatalog.Format("Invalid object name '{0}'", new object[] { errorMessage }));
      }
      return null;
    }

    /// <summary>
    /// Collects candidate object names from up to four sources, in this order: context-state key
    /// names, profile-provider column names, files in a directory, and embedded script-manager
    /// names. Each name must pass isValidMIROREL and is added under its file name. Only directory
    /// entries carry a full path.
    /// </summary>
    public ItemList2<ConnectionProperties2> ListObjects()
    {
      UniqueKeyCollection<ConnectionProperties2> tableInfos = new UniqueKeyCollection<ConnectionProperties2>();
      IKeyNameProvider scm = m_connectionProps.GetContextState();
      String ssmDir;
      IQueryTextBuilder ssm = m_connectionProps.GetProfileProvider();
      if (scm != null)
      {
        ItemEnumerator<string> rsd = scm.GetKeyNames().i();
        try
        {
          while (rsd.MoveNext())
          {
            String rsdName = rsd.Current;
            if (isValidMIROREL(rsdName))
            {
              ConnectionProperties2 info = ReaderFactory.CreateReader();
              info.cH("mirorel:fullpath", (string)null);
              info.cH("mirorel:filename", rsdName);
              tableInfos.Add(rsdName, info);
            }
          }
        }
        finally
        {
          // The enumerators are disposed in finally, so an exception during enumeration still
          // releases them.
          if (rsd != null)
          {
            ((IDisposable)rsd).Dispose();
          }
        }
      }
      // The directory is scanned only when there is no profile provider: the catalog path when a
      // profile schema is set, else the location path.
      ssmDir = null;
      if (ssm != null)
      {
        ItemEnumerator<string> rsd = ssm.GetColumnNames().i();
        try
        {
          while (rsd.MoveNext())
          {
            String rsdName = rsd.Current;
            if (isValidMIROREL(rsdName))
            {
              ConnectionProperties2 info = ReaderFactory.CreateReader();
              info.cH("mirorel:fullpath", (string)null);
              info.cH("mirorel:filename", rsdName);
              tableInfos.Add(rsdName, info);
            }
          }
        }
        finally
        {
          if (rsd != null)
          {
            ((IDisposable)rsd).Dispose();
          }
        }
      }
      else if (!StringUtil.IsNullOrEmpty(m_connectionProps.GetProfileSchema()))
      {
        ssmDir = StringUtil.Hp(m_connectionProps.GetCatalogPath());
      }
      else
      {
        ssmDir = StringUtil.Hp(m_connectionProps.GetLocationPath());
      }
      if (!StringUtil.IsNullOrEmpty(ssmDir))
      {
        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(ssmDir);
        if (di.Exists)
        {
          System.IO.FileInfo[] fs = di.GetFiles("*.*");
          for (int i = 0; fs != null && i < fs.Length; ++i)
          {
            String rsdName = fs[i].Name;
            if (isValidMIROREL(rsdName))
            {
              ConnectionProperties2 info = ReaderFactory.CreateReader();
              info.cH("mirorel:fullpath", fs[i].FullName);
              info.cH("mirorel:filename", rsdName);
              tableInfos.Add(rsdName, info);
            }
          }
        }
      }
      // Embedded names are skipped when the ExcludeEmbeddedSchemas setting is true;
      // GetScriptManager creates the manager here if needed.
      bool excludeEmbeddedSchemas = m_connectionProps.GetBoolSetting("ExcludeEmbeddedSchemas", false);
      if (!excludeEmbeddedSchemas)
      {
        String[] rsds = GetScriptManager().f();
        if (rsds != null)
        {
          for (int i = 0; i < rsds.Length; ++i)
          {
            if (isValidMIROREL(rsds[i]))
            {
              ConnectionProperties2 info = ReaderFactory.CreateReader();
              info.cH("mirorel:fullpath", (string)null);
              info.cH("mirorel:filename", rsds[i]);
              tableInfos.Add(rsds[i], info);
            }
          }
        }
      }
      return tableInfos.GetItems();
    }

    public ItemList2<ConnectionProperties2> GetObjectInfo(ObjectLocation rsdId)
    {
      ColumnIndex prop = new ColumnIndex();
      prop.Y("@info", "1");
      ItemCollector ctx = new ItemCollector();
      CacheContext scriptRes = BuildCommand(StatementRequest.CreateInfoStatement(null, prop), ctx);
      StoreEntry(scriptRes, rsdId);
      return ctx.TakeItems();
    }

    // execute full mirorel
    public void StoreEntry(CacheContext execRes, ObjectLocation rsdId)
    {
      // A location without script text is run from its Resource path through execRes.dB, bypassing
      // both parsing and the cache.
      if (StringUtil.IsNullOrEmpty(rsdId.Script))
      {
        execRes.dB(rsdId.Resource);
        return;
      }
      ExecutionContext engine = ((ListenerHost)(object)execRes).Y();
      MirorelScriptRunner script = null;
      try
      {
        lock (m_synchObject)
        {
          // A cached runner is taken only when its key equals this script text. The slot is
          // emptied while the runner is in use, so a concurrent call with the same text parses its
          // own copy instead of sharing one.
          if (m_lastRSDName != null && m_lastRSDName.Equals(rsdId.Script))
          {
            script = m_lastRSDScript;
            m_lastRSDScript = null;
            m_lastRSDName = null;
          }
        }
        if (script == null)
        {
          MirorelScriptRunner parsed = new MirorelScriptRunner(null);
          parsed.ParseScript(rsdId.Directory, rsdId.FileName, rsdId.Script, null, null);
          script = parsed;
        }
        script.BindRecord(engine);
      }
      finally
      {
        // The runner is put back only if the slot is still empty; if another thread filled it
        // meanwhile, that runner stays. Example: A takes the cached runner, B parses its own and
        // stores it first, so A's runner is dropped. A runner is put back even when BindRecord
        // threw. If parsing threw, script is null and the slot is left empty.
        lock (m_synchObject)
        {
          if (m_lastRSDScript != null)
          {
          }
          else if (script != null)
          {
            m_lastRSDScript = script;
            m_lastRSDName = rsdId.Script;
          }
          else
          {
            m_lastRSDScript = null;
            m_lastRSDName = null;
          }
        }
      }
    }

    public void ApplyResult(CacheContext execRes, CacheHandlerBase stm)
    {
      execRes.dB(stm);
    }

    /// <summary>
    /// Parameters are bound into the execution context before the script runs, so the script sees
    /// them; a null parameter map binds nothing.
    /// </summary>
    public void StoreWithOptions(CacheContext execRes, ObjectLocation mirorelId, ColumnIndex mirorelParams)
    {
      if (mirorelParams != null)
      {
        ContextBinder.a(((ListenerHost)(object)execRes).Y(), (IDictionary)mirorelParams);
      }
      StoreEntry(execRes, mirorelId);
    }

    public void ApplyResultWithOptions(CacheContext execRes, CacheHandlerBase stm, ColumnIndex mirorelParams)
    {
      if (mirorelParams != null)
      {
        ContextBinder.a(((ListenerHost)(object)execRes).Y(), (IDictionary)mirorelParams);
      }
      ApplyResult(execRes, stm);
    }

    /// <summary>
    /// Unlike StoreEntry, this never uses the cache. Each call parses a new runner: from the
    /// Resource file when Script is empty, else from the script text.
    /// </summary>
    internal MirorelIterator CreateRequest(CacheContext execRes, ObjectLocation rsdId, ColumnIndex mirorelParams, IResultApplier csr)
    {
      ListenerHost engineWrapper = (ListenerHost)(object)execRes;
      if (StringUtil.IsNullOrEmpty(rsdId.Script))
      {
        MirorelScriptRunner script = new MirorelScriptRunner(rsdId.Resource);
        script.ParseFile();
        return MirorelIterator.Create(engineWrapper, script, null, mirorelParams, csr, true);
      }
      MirorelScriptRunner rsdScript = new MirorelScriptRunner(null);
      rsdScript.ParseScript(rsdId.Directory, rsdId.FileName, rsdId.Script, null, null);
      return MirorelIterator.Create(engineWrapper, rsdScript, null, mirorelParams, csr, true);
    }

    internal MirorelIterator CreateResultRequest(CacheContext execRes, CacheHandlerBase stm, ColumnIndex mirorelParams, IResultApplier csr)
    {
      return MirorelIterator.Create((ListenerHost)(object)execRes, stm, null, mirorelParams, csr, true);
    }

    /// <summary>
    /// Returns null when the location is null or has neither Script nor Resource. Only a null
    /// Script counts as absent here, so an empty Script is parsed as text. StoreEntry and
    /// CreateRequest instead send an empty Script to the Resource path.
    /// </summary>
    internal MirorelScriptRunner CreateEntry(ObjectLocation mirorelId)
    {
      MirorelScriptRunner mirorel = null;
      if (mirorelId != null)
      {
        if (mirorelId.Script != null)
        {
          mirorel = new MirorelScriptRunner(null);
          mirorel.ParseScript(mirorelId.Directory, mirorelId.FileName, mirorelId.Script, null, null);
          return mirorel;
        }
        if (mirorelId.Resource != null)
        {
          mirorel = new MirorelScriptRunner(mirorelId.Resource);
          mirorel.ParseFile();
        }
      }
      return mirorel;
    }

    /// <summary>
    /// Cached without locking on first use; if StringUtil.@as returns null, the value is computed
    /// again on the next call.
    /// </summary>
    private String defaultMIRORELPath()
    {
      if (m_defaultMirorelPath == null)
      {
        m_defaultMirorelPath = StringUtil.@as(m_connectionProps.GetCatalogPath(), false);
      }
      return m_defaultMirorelPath;
    }

    /// <summary>
    /// A valid name ends in .rsd or .mirorel, compared without case, and TypeNames.S must not reject
    /// it.
    /// </summary>
    private static bool isValidMIROREL(String rsdName)
    {
      if (!StringUtil.CC(rsdName, ".rsd", true) && !StringUtil.CC(rsdName, ".mirorel", true))
      {
        return false;
      }
      if (TypeNames.S(rsdName))
      {
        return false;
      }
      return true;
    }

    private static JsonKeywordSetFactory createDefaultEngineContext(ProviderConnection connection)
    {
      // Only the two names listed change ExecutionFlags; any other entry in
      // DisableEngineOptimization is ignored.
      String[] disabledOptions = connection.GetDbOptionStringArray(EvdeFen.Sql.DbOptions.DisableEngineOptimization);
      if (disabledOptions != null)
      {
        for (int i = 0; i < disabledOptions.Length; ++i)
        {
          if (disabledOptions[i].Equals("ITERATOR_SHALLOW_CLONE_RESULTS"))
          {
            ExecutionFlags.S(40, false);
          }
          else if (disabledOptions[i].Equals("COMPLEX_RSBSCRIPT"))
          {
            ExecutionFlags.S(41, false);
          }
        }
      }
      String mirorelScriptDLLpath = null;
      // Any exception while looking for the assembly directory is swallowed, leaving the path
      // null.
      try
      {
        String dataDinamicsAssemblyPath = StringUtil.Hp(connection.GetLocationPath());
        if (!StringUtil.IsNullOrEmpty(dataDinamicsAssemblyPath))
        {
          String binSubDirectory = StringUtil.o(dataDinamicsAssemblyPath, "bin");
          String[] matches = StringUtil.C(dataDinamicsAssemblyPath, "*.dll");
          if (matches != null && matches.Length > 0) // if dll exists in current dir, use it.
          {
            mirorelScriptDLLpath = dataDinamicsAssemblyPath;
          }
          else //if directory /bin exists, use whatever dll found in this sub directory.
          {
            if (StringUtil.HJ(binSubDirectory))
            {
              matches = StringUtil.C(binSubDirectory, "*.dll");
              if (matches != null && matches.Length > 0)
              {
                mirorelScriptDLLpath = binSubDirectory;
              }
            }
          }
        }
      }
      catch (Exception)
      {}
      // A custom MIRORELKnownOperations type must have a public parameterless constructor. If it
      // cannot be created, a ProviderException is thrown.
      System.Type functionRunnerClazz = (System.Type)connection.GetDbOption(EvdeFen.Sql.DbOptions.MIRORELKnownOperations);
      ITypeResolver knownOperations;
      if (functionRunnerClazz != null)
      {
        try
        {
          knownOperations = (ITypeResolver)System.Activator.CreateInstance(functionRunnerClazz);
        }
        catch (System.Exception e)
        {
          throw new ProviderException("", StringUtil.sw(e), e);
        }
      }
      else
      {
        knownOperations = createDefaultFunctionRunner();
      }
      // A resolver that implements ISupportConnection, whether custom or default, is given the
      // provider connection before the factory is built.
      if (knownOperations is EvdeFen.Sql.ISupportConnection)
      {
        ((EvdeFen.Sql.ISupportConnection)knownOperations).SetConnection(connection);
      }
      JsonKeywordSetFactory engineContext = new JsonKeywordSetFactory(null, mirorelScriptDLLpath, knownOperations, 8);
      return engineContext;
    }

    private static ITypeResolver createDefaultFunctionRunner()
    {
      return CoreOperationResolver.GetInstance();
    }
  }
}
