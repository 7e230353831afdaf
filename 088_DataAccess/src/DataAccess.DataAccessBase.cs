/*
 * Provides the shared base for a chained data-access layer in which each instance may hold a next
 * layer, and statement creation, preparation and cancellation are offered to that layer first.
 * Queries run through ExecuteStatement, which classifies the statement, may split it with a
 * configured query rewriter, and picks a paging or buffering result producer in
 * CreateSlicedResult. WrapResultSet then turns that producer's output into a result set with
 * affected-row counts, column resolution and paging, and registers this object so OnNextPage can
 * attach a next-page token. Helpers build stored-procedure arguments, check write permissions
 * against a script's method flags, and resolve catalog paths. Per-instance state such as the
 * statement factory, ignored types and lookup cache is created lazily on first use and then
 * reused. A small comparer at the end orders string keys by the positions stored in a hashtable.
 */
using System;
using System.Collections;
using EvdeFen.Sql;
namespace DataAccess {
  internal abstract partial class DataAccessBase : IDataAccess, INextPageWatcher {
    /// <summary>
    /// Subclasses supply transactions, metadata discovery, query execution and connect/disconnect;
    /// the members below only add shared plumbing on top of these.
    /// </summary>
    public abstract bool GetAutoCommit();
    public abstract void SetAutoCommit(bool p0);
    public abstract void BeginTransaction();
    public abstract void CommitTransaction();
    public abstract void RollbackTransaction();
    public abstract int GetIsolationLevel();
    public abstract void SetIsolationLevel(int p0);
    public abstract void Reset();
    public abstract CatalogInfo[] GetCatalogs();
    public abstract SchemaInfo[] GetSchemas(string p0);
    public abstract TableInfo[] GetTables(string p0, string p1, string p2, string[] p3);
    public abstract ColumnInfo[] GetColumns(string p0, string p1, string p2, string p3);
    public abstract PrimaryKeyInfo[] GetPrimaryKeys(string p0, string p1, string p2);
    public abstract ForeignKeyInfo[] GetForeignKeys(string p0, string p1, string p2, int p3);
    public abstract IndexInfo[] GetIndexes(string p0, string p1, string p2);
    public abstract SpInfo[] GetProcedures(string p0, string p1, string p2);
    public abstract SpParameterInfo[] GetProcedureParameters(string p0, string p1, string p2);
    public abstract IResultSet ExecuteQuery(IDataStatement p0, QueryParameterCollection p1, int p2);
    public abstract void TestConnection();
    public abstract void Connect();
    public abstract void Disconnect();
    /// <summary>
    /// Filled once, on the first FilterIgnoredType call, from the lower-cased "ignoretypes"
    /// connection property; an empty list means nothing is filtered.
    /// </summary>
    private ItemList2<string> ignoredTypes;
    /// <summary>
    /// Cached by GetCatalog after its first call, so a later change to the schema name does not
    /// change the cache in use.
    /// </summary>
    private LookupCache lookupCache;
    /// <summary>
    /// Created lazily by GetStatementFactory; every command builder and page provider in this class
    /// shares this single instance.
    /// </summary>
    private EngineContext engineContext;
    /// <summary>
    /// Next layer in the chain, or null; CreateStatement, PrepareQuery and CancelQuery try it
    /// before doing their own work.
    /// </summary>
    protected internal IDataAccess nextDataAccess;
    protected internal IConnectionHost settings;
    protected internal ProviderConnection connection;
    protected internal int defaultLongVarCharSize;
    /// <summary>
    /// Lock used when schema files are generated; GetSchemaLocation picks it on first use and keeps
    /// it.
    /// </summary>
    internal HybridReaderWriterLock schemaLocation;
    /// <summary>
    /// The connection comes from the host's pool and can be swapped later through SetConnection;
    /// the long varchar size falls back to int.MaxValue when the host has no setting.
    /// </summary>
    protected internal DataAccessBase(IConnectionHost host, IDataAccess next) {
      settings = host;
      connection = host.GetPool();
      defaultLongVarCharSize = host.GetIntSetting("defaultlongvarcharcolumnsize", int.MaxValue);
      nextDataAccess = next;
    }
    public virtual void SetConnection(IDataConnection dataConnection) {
      // The cast requires the connection to be a ProviderConnection; any other IDataConnection
      // throws InvalidCastException here.
      connection = (ProviderConnection)dataConnection;
    }
    public IDataAccess GetNext() {
      return nextDataAccess;
    }
    /// <summary>
    /// The next layer gets the first chance to build the statement, and a null answer from it (or
    /// no next layer) falls back to a plain DataStatement bound to this connection.
    /// </summary>
    public virtual IDataStatement CreateStatement(SQLQuery query) {
      IDataStatement statement = null;
      if (nextDataAccess != null) {
        statement = nextDataAccess.CreateStatement(query);
      }
      if (statement == null) {
        statement = new DataStatement(connection, query);
      }
      return statement;
    }
    /// <summary>
    /// Without a next layer there is no preparation step, and callers receive null.
    /// </summary>
    public virtual PreparedResult PrepareQuery(IDataStatement statement) {
      if (nextDataAccess != null) {
        return nextDataAccess.PrepareQuery(statement);
      }
      return null;
    }
    /// <summary>
    /// Called as a next-page watcher, which WrapResultSet registers. When BuildColumnConverters
    /// returns an operation result, its message is stored as a "NextPageToken" value in a fresh row
    /// that becomes the inner result set's data row. The inner result set must be a BaseResultSet,
    /// or the cast throws.
    /// </summary>
    public virtual void OnNextPage(object source) {
      if (source is PagedResultSet) {
        PagedResultSet resultSet = (PagedResultSet)source;
        IOperationResult operation = resultSet.BuildColumnConverters();
        if (operation != null) {
          ConnectionProperties2 row = ReaderFactory.CreateReader();
          row.cH("NextPageToken", operation.GetMessage());
          ((BaseResultSet)resultSet.GetInnerRS()).SetDataRow(row);
        }
      }
    }
    public void OnPageEnd(PageInfo info) {
    }
    public ItemList2<ConnectionProperties2> FetchRecords(string name, bool isScript) {
      ColumnIndex parameters = new ColumnIndex();
      parameters.Y("@info", "1");
      StatementRequest request = StatementRequest.CreateInfoStatement(ResolvePath(name, isScript), parameters);
      EngineContext context = GetStatementFactory();
      ItemCollector collector = new ItemCollector();
      ObjectLocation location = context.ResolveObject((string)request.GetState());
      if (location != null) {
        CacheContext command = context.BuildCommand(request, collector);
        context.StoreEntry(command, location);
      }
      return collector.TakeItems();
    }
    public IDataConnection GetConnection() {
      return connection;
    }
    /// <summary>
    /// Only a next layer can cancel; without one the call does nothing.
    /// </summary>
    public void CancelQuery(IDataStatement statement) {
      if (nextDataAccess != null) {
        nextDataAccess.CancelQuery(statement);
      }
    }
    /// <summary>
    /// When the shared default lock reports an error, a per-connection lock is built whose name is
    /// the "FileLockLocation" property followed by "GenerateSchemaFiles". Otherwise the static
    /// default is used. The choice is made once and cached.
    /// </summary>
    protected internal HybridReaderWriterLock GetSchemaLocation() {
      if (schemaLocation == null) {
        if (DefaultSchemaLocation.GetError() != null) {
          schemaLocation = new HybridReaderWriterLock(1, connection.GetConnectionProperty("FileLockLocation") + "GenerateSchemaFiles");
        } else {
          schemaLocation = DefaultSchemaLocation;
        }
      }
      return schemaLocation;
    }
    /// <summary>
    /// A name holding a dot is taken to carry its own extension. Otherwise ".rsd" is added for
    /// scripts and ".mirorel" for the rest, so "Users" becomes "&lt;catalog&gt;/Users.rsd".
    /// </summary>
    protected internal string ResolvePath(string name, bool isScript) {
      if (name.IndexOf('.') >= 0) {
        return CombinePath(connection.GetCatalogPath(), name);
      }
      return CombinePath(connection.GetCatalogPath(), name) + (isScript ? ".rsd" : ".mirorel");
    }
    protected internal ObjectLocation QueryResource(string name, int kind) {
      return GetStatementFactory().TryResolveObject(name, kind);
    }
    /// <summary>
    /// For command type 4 the name is taken, in order, from a CALL, then an EXEC, then a "SpName"
    /// setting whose table has at least three name parts. For other command types it comes from the
    /// parsed statement's table. When nothing matches, the result is an empty string.
    /// </summary>
    protected internal static string GetTargetName(SQLQuery query, int commandType) {
      SqlParser parser = query.GetQuery();
      if (commandType == 4) {
        if (parser.GetCallable() != null) {
          return parser.GetCallable().GetSPName();
        }
        if (parser.GetExec() != null) {
          return parser.GetExec().GetTableName();
        }
        if (query.GetSettings() != null && query.GetSettings().ContainsKey("SpName")) {
          SqlTable spTable = (SqlTable)query.GetSettings().Get("SpName");
          if (spTable.GetParts().Length >= 3) {
            return spTable.GetName();
          }
        }
        return "";
      }
      if (parser.GetStatement() != null) {
        return parser.GetStatement().GetTableName();
      }
      return "";
    }
    /// <summary>
    /// Returns null when the type should be dropped, otherwise the type unchanged. A "*" entry
    /// drops every type. Other entries match case-insensitively because both sides are lower-cased;
    /// for example, with ignoretypes "date,time", the type "Date" gives null.
    /// </summary>
    protected internal string FilterIgnoredType(string type) {
      string result = type;
      if (ignoredTypes == null) {
        ignoredTypes = new ItemList2<string>();
        string value = connection.GetConnectionProperty("ignoretypes");
        if (value != null && !value.Equals("")) {
          value = value.ToLower();
          try {
            string[] types = StringUtil.YK(value, ',');
            for (int i = 0; i < types.Length; i++) {
              ignoredTypes.Add(types[i]);
            }
          } catch (Exception ex) {
            // Any failure while splitting the property is reported as an invalid connection
            // property that carries the raw value.
            throw ErrorFactory.Y("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", ex, value);
          }
        }
      }
      if (ignoredTypes.tG() > 0) {
        if (ignoredTypes.Contains("*") || ignoredTypes.Contains(type.ToLower())) {
          result = null;
        }
      }
      return result;
    }
    /// <summary>
    /// The cache name is a fixed default when the connection supports multiple schemas, or when its
    /// schema name is null or empty; otherwise the schema name is used.
    /// </summary>
    protected internal LookupCache GetCatalog() {
      if (lookupCache == null) {
        string name;
        if (connection.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas)) {
          name = "GoogleAnalytics";
        } else {
          name = connection.GetSchemaName();
          if (StringUtil.IsNullOrEmpty(name)) {
            name = "GoogleAnalytics";
          }
        }
        lookupCache = LookupCache.g(name);
      }
      return lookupCache;
    }
    /// <summary>
    /// Builds a name-to-value map of stored-procedure arguments, and does so only for command type
    /// 4 or statements the parser treats as stored procedures; for anything else the map comes back
    /// empty. The procedure table is taken from a parsed CALL/EXEC, or else parsed from the raw
    /// text. The procedure's parameter metadata is loaded when the caller did not pass it. Values
    /// are then taken from the parsed statement when there is one, or else from the query
    /// parameters.
    /// </summary>
    protected internal ColumnIndex BuildProcedureParameters(SQLQuery query, QueryParameterCollection queryParameters, ProcedureParameterCollection procedureParameters) {
      SqlParser parser = query.GetQuery();
      ColumnIndex result = new ColumnIndex();
      if (query.GetCommandType() == 4 || parser.IsStoredProcedure()) {
        SqlTable table = null;
        CoreTypeConverter formatter;
        CoreTypeConverter converter;
        if (parser.GetCallable() != null || parser.GetExec() != null) {
          table = parser.GetStatement().GetTable();
        } else {
          SqlTable parsedTable = null;
          // If parsing the raw text fails, the whole text becomes the table name; if parsing
          // succeeds, only its catalog, schema and name parts are kept.
          try {
            parsedTable = TableNameParser.V(new SqlTokenizer(parser.GetOriginal()));
          } catch (Exception) {
            table = new SqlTable(parser.GetOriginal());
          }
          if (table == null) {
            table = new SqlTable(parsedTable.GetCatalog(), parsedTable.GetSchema(), parsedTable.GetName());
          }
        }
        // A failed metadata lookup is logged first and then rethrown wrapped, with the original
        // exception's text in the message.
        if (procedureParameters == null) {
          try {
            procedureParameters = new ProcedureParameterCollection(connection.GetProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName()));
          } catch (Exception ex) {
            connection.LogException(ex, 0);
            throw ErrorFactory.Y("MIRORELContextBase", "Getting ProcedureParameters failed. Error:{0}", ex, StringUtil.sw(ex));
          }
        }
        formatter = connection.GetTraceSink();
        converter = connection.GetLogSink();
        if (query.GetQuery().GetStatement() != null) {
          if (query.GetQuery().GetStatementType() == StatementType.EXEC) {
            SqlCollection<SqlColumn> columns = query.GetQuery().GetStatement().GetColumns();
            for (int i = 0; i < columns.Size(); i++) {
              SqlColumn column = columns.Get(i);
              object value = ((SqlValueExpression)column.GetValueExpr()).GetParameterValue();
              string name = column.GetColumnName();
              SpParameterInfo info;
              // Named EXEC columns are normalised with StringUtil.Ye against '@' and matched by
              // name; unnamed ones are matched by their position, so the third unnamed value pairs
              // with parameter index 2.
              if (name != null) {
                name = StringUtil.Ye(name, '@');
                info = FindParameter(procedureParameters, name);
              } else {
                info = procedureParameters.GetParameter(i);
              }
              AddParameterValue(result, name, value, info, formatter, converter);
            }
          } else if (query.GetQuery().GetStatementType() == StatementType.CALL) {
            SqlCollection<SqlValueExpression> arguments = query.GetQuery().GetStatement().GetParameterList();
            for (int i = 0; i < arguments.Size(); i++) {
              SqlValueExpression argument = arguments.Get(i);
              object value = argument.GetParameterValue();
              string name;
              SpParameterInfo info;
              // Bound parameters are matched by name. Literal arguments are evaluated to text and
              // matched by position.
              if (argument.IsParameter()) {
                name = argument.GetParameterName();
                if (name != null) {
                  name = StringUtil.Ye(name, '@');
                }
                info = FindParameter(procedureParameters, name);
              } else {
                value = argument.Evaluate().GetValueAsString((string)null);
                info = procedureParameters.GetParameter(i);
              }
              // An argument that matches no procedure parameter stops the whole build: the error
              // names a bound parameter by its name and a literal by its index.
              if (info == null) {
                if (argument.IsParameter()) {
                  throw ErrorFactory.Y("MIRORELContextBase", "The parameter '{0}' does not exist.", argument.GetParameterName());
                }
                throw ErrorFactory.Y("MIRORELContextBase", "The parameter '{0}' does not exist.", i);
              }
              AddParameter(result, value, info, formatter, converter);
            }
          } else {
            // A parsed statement that is neither EXEC nor CALL cannot supply arguments, so the
            // build fails and reports the original query text.
            throw new ProviderException("MIRORELContextBase", "Retrieving SP args is failed. Query: " + query.GetQuery().GetOriginal());
          }
        } else if (queryParameters != null) {
          foreach (QueryParameter parameter in queryParameters) {
            string name = parameter.GetName();
            SpParameterInfo info;
            // Array elements arrive as names like "ids#2", which is the form AddParameterValue
            // produces. The part before '#' finds the metadata while the full name stays the key.
            // A '#' at position 0 is not split.
            int hashIndex = name.IndexOf("#");
            if (hashIndex > 0) {
              info = FindParameter(procedureParameters, parameter.GetName().Substring(0, hashIndex));
            } else {
              info = FindParameter(procedureParameters, parameter.GetName());
            }
            object value = parameter.GetOriginalValue();
            AddParameterValue(result, name, value, info, formatter, converter);
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Maps the script's "mirorel:methods" list to bit flags: get=1, post=2, merge=4, delete=8,
    /// getdeleted=16; unknown words add nothing. For example "get,post" gives 3. Missing methods
    /// give 0.
    /// </summary>
    protected internal int ParseHttpMethods(ConnectionProperties2 row) {
      string[] methods = StringUtil.x(row.dL("mirorel:methods"), true, ",", true);
      int flags = 0;
      if (methods != null) {
        foreach (string method in methods) {
          if (StringUtil.Iq(method, "get")) {
            flags |= 1;
          } else if (StringUtil.Iq(method, "post")) {
            flags |= 2;
          } else if (StringUtil.Iq(method, "merge")) {
            flags |= 4;
          } else if (StringUtil.Iq(method, "delete")) {
            flags |= 8;
          } else if (StringUtil.Iq(method, "getdeleted")) {
            flags |= 16;
          }
        }
      }
      return flags;
    }
    /// <summary>
    /// A write statement against a source whose flags are exactly 1 (get only) is rejected as a
    /// view. Flags of 0 put no limits on the statement. Otherwise INSERT needs bit 2, UPDATE bit 4
    /// and DELETE bit 8. For example, with flags 3, INSERT passes and UPDATE throws. Upserts are
    /// tested only by the first check.
    /// </summary>
    protected internal void ValidateStatementPermissions(SqlParser parser, int methods) {
      if (parser.GetInsert() != null || parser.GetUpsert() != null || parser.GetUpdate() != null || parser.GetDelete() != null) {
        if (methods == 1) {
          throw ErrorFactory.Y("ExecutionException", "Views cannot be updated.");
        }
      }
      if (methods == 0) {
        return;
      }
      if (parser.GetInsert() != null) {
        if ((methods & 2) == 0) {
          throw ErrorFactory.Y("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", "INSERT", parser.GetStatement().GetTableName());
        }
      } else if (parser.GetUpdate() != null) {
        if ((methods & 4) == 0) {
          throw ErrorFactory.Y("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", "UPDATE", parser.GetStatement().GetTableName());
        }
      } else if (parser.GetDelete() != null && (methods & 8) == 0) {
        throw ErrorFactory.Y("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", "DELETE", parser.GetStatement().GetTableName());
      }
    }
    /// <summary>
    /// Operation codes are 2 for UPDATE or MERGE, 1 for INSERT or UPSERT, 3 for DELETE and 4 for
    /// GETDELETED, and 0 otherwise. Stored-procedure calls always stay 0. The code travels with the
    /// request into the page providers.
    /// </summary>
    protected virtual IResultSet ExecuteStatement(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, string state, ColumnIndex extraParameters) {
      int operation = 0;
      int commandType = query.GetCommandType();
      SqlParser parser = query.GetQuery();
      if (commandType != 4 && !parser.IsStoredProcedure()) {
        if (parser.GetStatementType() == StatementType.UPDATE || parser.GetStatementType() == StatementType.MERGE) {
          operation = 2;
        } else if (parser.GetStatementType() == StatementType.INSERT || parser.GetStatementType() == StatementType.UPSERT) {
          operation = 1;
        } else if (parser.GetStatementType() == StatementType.DELETE) {
          operation = 3;
        } else if (parser.GetStatementType() == StatementType.GETDELETED) {
          operation = 4;
        }
      }
      IOperationResult result = null;
      try {
        ColumnInfoCollection apiColumns = connection.GetApiCallColumns();
        // Known API-call columns are stripped before execution, but WrapResultSet still receives
        // the original query so its column layout is kept.
        SQLQuery cleanedQuery = ProviderHelpers.RemoveKnownColumns(query, apiColumns);
        // A rewriter type configured under QuerySlicer is created anew for each call. When the
        // rewriter returns one or more slices, they are run through a failover reader; with no
        // rewriter, or with a null or empty slice array, the query runs as a single sliced result.
        Type slicerType = (Type)connection.GetDbOption(DbOptions.QuerySlicer);
        IQueryRewriter slicer = slicerType == null ? null : (IQueryRewriter)Activator.CreateInstance(slicerType);
        if (slicer == null) {
          result = CreateSlicedResult(statement, cleanedQuery, parameters, behavior, operation, state, extraParameters);
        } else {
          SQLQuery[] slices = slicer.RewriteQuery(connection, cleanedQuery);
          if (slices != null && slices.Length != 0) {
            result = new QueryFailoverReader(this, statement, slices, parameters, behavior, operation, state, extraParameters);
          } else {
            result = CreateSlicedResult(statement, cleanedQuery, parameters, behavior, operation, state, extraParameters);
          }
        }
        return WrapResultSet(query, behavior, result);
      } catch (Exception) {
        // A producer that was already created is completed before the exception propagates, so its
        // pages or threads are not left open.
        if (result != null) {
          result.Complete();
        }
        throw;
      }
    }
    protected internal IResultSet WrapResultSet(SQLQuery query, int behavior, IOperationResult operation) {
      SqlParser parser = query.GetQuery();
      if (ProviderHelpers.IsStoredProcedureQuery(query, connection)) {
        SchemaAwareResultSet procedureResult = new SchemaAwareResultSet(connection, operation, query);
        procedureResult.BuildColumnConverters();
        return procedureResult;
      }
      SqlTable table = GetTargetTable(parser, query.GetCommandType());
      int affectedRows = -1;
      if (table == null) {
        table = new SqlTable("DUMMY");
      }
      ItemList2<ConnectionProperties2> rows = null;
      ILineReader reader = null;
      // Full operation results stream through a line reader, but only when HasFailed reports
      // that a page was read; other results hand over their row list.
      if (operation is IFullOperationResult) {
        if (operation.HasFailed()) {
          reader = ((IFullOperationResult)operation).GetLineReader();
        }
      } else {
        rows = operation.GetRowsAffected();
      }
      // On an operation error the rows are replaced with an empty list, and INSERT, UPDATE or
      // DELETE statements report 0 affected rows instead of -1.
      if (operation.GetException() != null) {
        rows = new ItemList2<ConnectionProperties2>();
        if (parser.GetStatement() != null) {
          if (parser.GetUpdate() != null || parser.GetInsert() != null || parser.GetDelete() != null) {
            affectedRows = 0;
          }
        }
      }
      // When diagnostics supply a result, the operation is completed without being read, and that
      // result is returned in its place.
      BaseResultSet resultSet = GetLastResultInfo(parser.GetStatement(), table, query.GetBatchId());
      if (resultSet != null) {
        operation.Complete();
        return resultSet;
      }
      ItemList2<ConnectionProperties2> outputRows = operation.GetOutputRows();
      SqlQueryStatement select;
      KeyValueMap<string, ColumnInfoCollection> schema;
      ColumnResolver resolver;
      bool flexibleSchema;
      int maxCachePages;
      // A first row with a non-empty "@affectedrows" value is a count marker rather than data: it
      // is parsed, with -1 used when it cannot be parsed, and then removed so it never reaches the
      // caller.
      if (rows != null && rows.tG() > 0) {
        string affected = rows.yG(0).dL("@affectedrows");
        if (!StringUtil.IsNullOrEmpty(affected)) {
          affectedRows = StringUtil.Kh(affected, -1);
          rows.RemoveAt(0);
        }
      }
      schema = null;
      flexibleSchema = connection.GetBoolOption(DbOptions.FlexibleSchema, false);
      // Output rows take priority. Their columns are read from the rows themselves and resolved by
      // index, so no schema preparation is needed.
      if (outputRows != null && outputRows.tG() > 0) {
        ColumnInfo[] columns = AliasColumnResolver.FetchColumns(connection, table.GetName(), outputRows);
        select = AliasColumnResolver.BuildSelect(columns, table, false, parser.GetStatement());
        resolver = new IndexedColumnResolver(select.GetColumns(), columns);
      } else {
        if (parser.GetSelect() != null) {
          schema = connection.PrepareStatement(parser.GetStatement());
          if (parser.GetSelect().IsAsteriskQuery()) {
            select = WildcardExpander.ExpandSelect(parser, schema, null, false).GetSelect();
          } else {
            select = parser.GetSelect();
          }
        } else if (parser.GetGetDeleted() != null) {
          flexibleSchema = true;
          schema = connection.PrepareStatement(parser.GetStatement());
          TextBuffer keyColumns = new TextBuffer();
          string tableName;
          // The DELETEBY value of the first row lists the key columns. Each name is bracket-quoted
          // with any ']' doubled, so "Id,Name" on table T becomes "SELECT [Id], [Name] FROM [T]".
          // Without key columns, the full schema of the table is used.
          if (rows != null && rows.tG() > 0) {
            string deleteBy = rows.yG(0).dL("DELETEBY");
            if (!StringUtil.IsNullOrEmpty(deleteBy)) {
              foreach (string column in StringUtil.CX(deleteBy, true, ',')) {
                if (keyColumns.GetLength() > 0) {
                  keyColumns.Append(", ");
                }
                keyColumns.Append("[").Append(column.Replace("]", "]]")).Append("]");
              }
            }
          }
          tableName = table.GetName();
          if (keyColumns.GetLength() > 0) {
            select = SqlParser.Parse("SELECT " + keyColumns.ToString() + " FROM [" + tableName.Replace("]", "]]") + "]").GetSelect();
          } else {
            select = AliasColumnResolver.BuildParser(schema.J(tableName.ToLower()), tableName, true, parser.GetStatement()).GetSelect();
          }
        } else {
          // Statements that are neither SELECT nor GETDELETED return no rows. Listeners are told
          // about the change, the operation is completed, and an empty result carries only the
          // affected count.
          NotifyTableChanged(table, rows, affectedRows, query.GetBatchId());
          select = null;
          rows = null;
          operation.Complete();
          resultSet = new ListResultSet(connection, select, rows);
          resultSet.SetRowsAffected(affectedRows);
          return resultSet;
        }
        resolver = new StatementColumnResolver(connection, select, schema, flexibleSchema);
      }
      // A line reader streams rows directly. Otherwise a list result is built and configured with
      // column-naming options, and qualified column names are used only for join queries.
      if (reader != null) {
        resultSet = new DirectResultSet(connection, select, reader);
      } else {
        resultSet = new ListResultSet(connection, select, rows);
        bool fullColumnNames = connection.GetBoolOption(DbOptions.ADOOpsFullColumnNameForJoins, false);
        bool tableAliasPrefix = connection.GetBoolOption(DbOptions.ADOOpsTableAliasAsPrefix, true);
        ((ListResultSet)resultSet).SetPreferOriginalName(fullColumnNames);
        ((ListResultSet)resultSet).SetUseTableAlias(tableAliasPrefix);
        ((ListResultSet)resultSet).SetQualifyColumns(parser.GetStatement() != null && parser.GetStatement().IsJoinQuery());
      }
      resultSet.SetColumnResolver(resolver);
      resultSet.SetRowsAffected(affectedRows);
      resultSet.C(connection.GetConnectionProperty("ignoretypeerrors"));
      resultSet.Initialize(schema);
      // A page cache limit applies only when behavior flag 16 is set, and it defaults to 5 pages;
      // -1 is passed otherwise.
      maxCachePages = -1;
      if (FlagTests.HasFlag16(behavior)) {
        maxCachePages = connection.GetIntOption(DbOptions.MaxCachePageCount, 5);
      }
      IResultSet pagedResult = new ResultSetBuilder(connection, resultSet).EnablePaging(operation, maxCachePages).GetResultSet();
      pagedResult.AddNextPageWatcher(this);
      return pagedResult;
    }
    /// <summary>
    /// When ProviderHelpers.HasSelectClause accepts the statement, the affected count is rebuilt
    /// from the diagnostics "LastResultInfo" table. Integer AffectedRows values are summed, and
    /// rows without one add 1 when Success is true; for example, rows holding 2 and 3 give 5.
    /// Otherwise this returns null.
    /// </summary>
    private ListResultSet GetLastResultInfo(SqlStatement statement, SqlTable table, string batchId) {
      if (ProviderHelpers.HasSelectClause(statement)) {
        BulkRowsTable diagnostics = connection.GetDiagnostics();
        SqlTable resultTable = new SqlTable("LastResultInfo");
        IDataStatement resultStatement = null;
        IResultSet results = null;
        int affected = 0;
        try {
          resultStatement = diagnostics.CreateSelectStatement(resultTable);
          results = diagnostics.GetAccess(resultTable).ExecuteQuery(resultStatement, null, 0);
          ColumnInfoCollection columns = new ColumnInfoCollection(results.GetMetadata());
          int successIndex = columns.b("Success", null);
          int affectedIndex = columns.b("AffectedRows", null);
          while (results.Next()) {
            object count = new object();
            if (affectedIndex >= 0) {
              count = results.GetValue(affectedIndex, 11);
            }
            if (count is int) {
              affected += (int)count;
            } else if (successIndex >= 0) {
              object success = results.GetValue(successIndex, 3);
              if (success is bool && (bool)success) {
                affected++;
              }
            }
          }
        } finally {
          if (results != null) {
            results.Close();
          }
          if (resultStatement != null) {
            resultStatement.Close();
          }
        }
        ListResultSet resultSet = new ListResultSet(connection, null, null);
        resultSet.SetRowsAffected(affected);
        NotifyTableChanged(table, null, affected, batchId);
        return resultSet;
      }
      return null;
    }
    /// <summary>
    /// For command type 4, a procedure name with at least three parts gives a table made of its
    /// last name only. Every other case falls back to a "DUMMY" table so callers never see null
    /// from here.
    /// </summary>
    private SqlTable GetTargetTable(SqlParser parser, int commandType) {
      if (commandType == 4) {
        SqlTable spTable = TableNameParser.V(new SqlTokenizer(parser.GetOriginal()));
        if (spTable.GetParts().Length >= 3) {
          return new SqlTable(spTable.GetName());
        }
      } else if (parser.GetStatement() != null) {
        return parser.GetStatement().GetTable();
      }
      return new SqlTable("DUMMY");
    }
    private void NotifyTableChanged(SqlTable table, ItemList2<ConnectionProperties2> rows, int affectedRows, string batchId) {
      connection.GetEventHub().x(table, batchId, rows, affectedRows);
    }
    /// <summary>
    /// Builds one request, runs it through a retrying wrapper and returns the runner's collected
    /// rows. If the wrapper gathered errors, only the first one is thrown.
    /// </summary>
    protected internal ItemList2<ConnectionProperties2> RunQuery(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, object state, ColumnIndex extraParameters, int operation, AuthMode mode) {
      ItemCollector collector = new ItemCollector();
      StatementRequest request = new StatementRequest(statement, query, parameters, behavior, state, operation, mode, extraParameters);
      CacheContext command = GetStatementFactory().BuildCommand(request, collector);
      IBatchRunner runner = CreateRequest(command, state, extraParameters);
      RetryingRequest retrying = new RetryingRequest(connection, runner);
      retrying.RunBatch();
      ItemList2<FilterException> errors = retrying.GetErrors();
      if (errors.tG() > 0) {
        throw errors.yG(0);
      }
      return runner.GetBatchResults();
    }
    /// <summary>
    /// Only null is replaced by the connection's default; an empty string is kept as given.
    /// </summary>
    protected internal string ResolveCatalogName(string catalog) {
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }
      return catalog;
    }
    protected internal string ResolveSchemaName(string schema) {
      if (schema == null) {
        schema = connection.GetSchemaName();
      }
      return schema;
    }
    /// <summary>
    /// Trims a trailing "db.rsc" and then one trailing '/' from the base path before joining. For
    /// example "cat/db.rsc" and "x.rsd" give "cat/x.rsd". An empty base returns the path alone.
    /// </summary>
    protected internal static string CombinePath(string basePath, string path) {
      if (basePath.EndsWith("db.rsc")) {
        basePath = StringSlicer.T(basePath, 0, basePath.Length - "db.rsc".Length);
      }
      if (basePath.EndsWith("/")) {
        basePath = StringSlicer.T(basePath, 0, basePath.Length - 1);
      }
      if (path.StartsWith("/")) {
        return basePath + path;
      }
      if (!StringUtil.IsNullOrEmpty(basePath)) {
        return basePath + "/" + path;
      }
      return path;
    }
    /// <summary>
    /// Entries form a flat key/value list in which keys sit at even indices and values at the
    /// following odd ones. An empty key or value adds nothing. A key that already exists, compared
    /// without regard to case, has its value replaced in place; a new key is appended with its
    /// value.
    /// </summary>
    protected internal static void AddOrReplaceEntry(ItemList2<string> entries, string key, string value) {
      if (StringUtil.IsNullOrEmpty(key) || StringUtil.IsNullOrEmpty(value)) {
        return;
      }
      if (entries == null) {
        entries = new ItemList2<string>();
      }
      int index = IndexOfKeyIgnoreCase(entries, key);
      if (index > -1) {
        entries.n(index + 1, value);
        return;
      }
      entries.Add(key);
      entries.Add(value);
    }
    /// <summary>
    /// Steps through even indices only, so values are never mistaken for keys. For example,
    /// ["A","1","b","2"] with key "B" returns 2.
    /// </summary>
    protected internal static int IndexOfKeyIgnoreCase(ItemList2<string> entries, string key) {
      for (int count = entries.tG(), i = 0; i < count; i += 2) {
        string entry = entries.yG(i);
        if (key.Equals(entry, StringComparison.OrdinalIgnoreCase)) {
          return i;
        }
      }
      return -1;
    }
    /// <summary>
    /// Subclasses may override this to supply their own runner; RunQuery uses whatever this method
    /// returns.
    /// </summary>
    public virtual IBatchRunner CreateRequest(CacheContext command, object state, ColumnIndex extraParameters) {
      return new DirectPageResult(GetStatementFactory(), command, state, extraParameters);
    }
    internal virtual IBatchRunner CreateHttpRequest(CacheContext command, object state, SQLQuery query, ColumnIndex extraParameters, IResultApplier applier) {
      // The UseNewHttpApi option, which is off by default, selects the SQL page runner; otherwise
      // the iterator runner gets the query as well.
      if (connection.GetBoolOption(DbOptions.UseNewHttpApi, false)) {
        return new SqlPageResult(GetStatementFactory(), command, state, extraParameters, applier);
      }
      return new IteratorPageResult(GetStatementFactory(), command, state, extraParameters, query, applier);
    }
    /// <summary>
    /// With the Auto bit set, pages come from a threaded provider whose command has no collector.
    /// Without it, a sequential provider gathers items through a collector.
    /// </summary>
    internal IOperationResult CreatePagedResult(int mode, StatementRequest request) {
      CacheContext command;
      if ((mode & QueryModeOptions.Auto) > 0) {
        command = GetStatementFactory().BuildCommand(request, null);
        return new ThreadedPageProvider(this, connection, command, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
      }
      ItemCollector collector = new ItemCollector();
      CacheContext collectingCommand = GetStatementFactory().BuildCommand(request, collector);
      return new SequentialPageProvider(this, connection, collectingCommand, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
    }
    /// <summary>
    /// The statement's disable-threading flag is checked first. Then the resolved paging mode is
    /// tested in order: Sequential, ClientPaging, then Pipelined, with CreatePagedResult as the
    /// fallback. Every BuildCommand call makes a separate command, so the two providers inside a
    /// client-paging cursor never share one.
    /// </summary>
    internal IOperationResult CreateSlicedResult(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, int operation, string state, ColumnIndex extraParameters) {
      bool disableThreading = statement.GetDisableThreading();
      QueryModeOptions modeOptions = (QueryModeOptions)connection.GetDbOptionValueOr(DbOptions.PagingMode, QueryModeOptions.NoneMode);
      StatementRequest request = new StatementRequest(statement, query, parameters, behavior, state, operation, (AuthMode)2, extraParameters);
      int mode = modeOptions.ResolveMode(connection, query);
      // With threading disabled, client paging still pairs a first-page provider, built by
      // CreatePagedResult with QueryModeOptions.None, with a threaded provider for later pages;
      // every other mode runs sequentially.
      if (disableThreading) {
        PageProvider firstPages;
        CacheContext command;
        PageProvider nextPages;
        if ((mode & QueryModeOptions.ClientPaging) > 0) {
          firstPages = (PageProvider)CreatePagedResult(QueryModeOptions.None, request);
          command = GetStatementFactory().BuildCommand(request, null);
          nextPages = new ThreadedPageProvider(this, connection, command, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
          return new ClientPagingCursor(connection, firstPages, nextPages);
        }
        ItemCollector collector = new ItemCollector();
        CacheContext collectingCommand = GetStatementFactory().BuildCommand(request, collector);
        return new SequentialPageProvider(this, connection, collectingCommand, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
      }
      if ((mode & QueryModeOptions.Sequential) > 0) {
        ItemCollector bufferCollector = new ItemCollector();
        CacheContext bufferCommand = GetStatementFactory().BuildCommand(request, bufferCollector);
        return new PagedBufferReader(this, connection, bufferCommand, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
      }
      if ((mode & QueryModeOptions.ClientPaging) > 0) {
        PageProvider pagedResult = (PageProvider)CreatePagedResult(mode, request);
        CacheContext threadedCommand = GetStatementFactory().BuildCommand(request, null);
        PageProvider threadedResult = new ThreadedPageProvider(this, connection, threadedCommand, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
        return new ClientPagingCursor(connection, pagedResult, threadedResult);
      }
      if ((mode & QueryModeOptions.Pipelined) > 0) {
        ItemCollector pipelineCollector = new ItemCollector();
        CacheContext pipelineCommand = GetStatementFactory().BuildCommand(request, pipelineCollector);
        // Pipelined stored-procedure queries still run sequentially; other pipelined queries use
        // an asynchronous buffered reader.
        if (ProviderHelpers.IsStoredProcedureQuery(query, connection)) {
          return new SequentialPageProvider(this, connection, pipelineCommand, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
        }
        return new AsyncBufferedReader(this, connection, pipelineCommand, request.GetHeaders(), request.GetStatement(), request.GetQuery(), request.GetState(), request.GetBehavior());
      }
      return CreatePagedResult(mode, request);
    }
    internal EngineContext GetStatementFactory() {
      if (engineContext == null) {
        engineContext = new EngineContext(settings, this);
      }
      return engineContext;
    }
    private void AddParameter(ColumnIndex parameters, object value, SpParameterInfo info, CoreTypeConverter formatter, CoreTypeConverter converter) {
      AddParameterValue(parameters, null, value, info, formatter, converter);
    }
    /// <summary>
    /// A null value adds nothing. Without metadata, the data type defaults to 16 and the scale to
    /// 0. A null name means the metadata's parameter name is used as the key.
    /// </summary>
    private void AddParameterValue(ColumnIndex parameters, string name, object value, SpParameterInfo info, CoreTypeConverter formatter, CoreTypeConverter converter) {
      if (value == null) {
        return;
      }
      string text = null;
      int dataType = 16;
      string key = name;
      int scale = 0;
      if (info != null) {
        dataType = info.GetDataType();
        scale = info.GetScale();
        if (name == null) {
          key = info.GetParameterName();
        }
      }
      if (value is string) {
        // Strings of data types 7, 8, 15 or 6 are converted with the parameter's scale and then
        // re-formatted; other strings are passed through unchanged.
        if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType) {
          try {
            object converted = converter.ConvertTo((string)value, dataType, scale);
            text = formatter.FormatForOutput(converted);
          } catch (Exception) {
            throw;
          }
        } else {
          text = (string)value;
        }
        parameters.Y(key, text);
        return;
      }
      // Array values are spread into numbered keys, so three elements under "ids" give "ids#1",
      // "ids#2" and "ids#3".
      if (value is ConnectionProperties2) {
        ConnectionProperties2 array = (ConnectionProperties2)value;
        for (int count = array.ds("array_value"), i = 0; i < count; i++) {
          parameters.Y(key + "#" + (i + 1), array.cQ("array_value", i));
        }
        return;
      }
      // Stream values are stored as the object itself rather than formatted to text.
      if (value is StreamWrapper) {
        parameters.Y(key, value);
        return;
      }
      text = formatter.FormatForOutput(value);
      parameters.Y(key, text);
    }
    /// <summary>
    /// A name the collection does not know gives null, which callers treat as missing metadata.
    /// </summary>
    private SpParameterInfo FindParameter(ProcedureParameterCollection parameters, string name) {
      int index = parameters.IndexOfParameterName(name);
      if (index <= -1) {
        return null;
      }
      return parameters.b(index);
    }
    /// <summary>
    /// Shared across all instances; GetSchemaLocation only replaces it with a per-connection lock
    /// when it reports an error.
    /// </summary>
    internal static HybridReaderWriterLock DefaultSchemaLocation = new HybridReaderWriterLock(1, "GenerateSchemaFiles");
  }
  /// <summary>
  /// Orders string keys by the integer positions stored for them in the given hashtable, and the
  /// collection is filled with those same keys.
  /// </summary>
  internal sealed class KeyOrderComparer : SearchableCollection<string> {
    private Hashtable order;
    public KeyOrderComparer(Hashtable positions) :
    base(new string[0]) {
      foreach (object key in positions.Keys) {
        items.Add((string)key);
      }
      order = positions;
    }
    /// <summary>
    /// Both keys must be present with int values; a missing key unboxes null and throws. For
    /// example, with positions a→2 and b→5, Compare("a","b") returns -1.
    /// </summary>
    public override int Compare(string left, string right) {
      int leftPosition = (int)order[left];
      int rightPosition = (int)order[right];
      if (leftPosition > rightPosition) {
        return 1;
      }
      if (leftPosition < rightPosition) {
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// No key is derived from an item; the string itself serves for ordering.
    /// </summary>
    protected internal override string GetKey(string item) {
      return null;
    }
  }
}
