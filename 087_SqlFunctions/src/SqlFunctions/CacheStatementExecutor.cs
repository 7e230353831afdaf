/*
 * Runs a parsed CACHE statement against a target data access and returns a one-row summary of what
 * it did. BeforePrepare validates the statement and the options, and PrepareQuery picks the
 * target: a named open transaction, or a new transfer created on the connection. ExecuteCore then
 * sends the work to one of transaction open, commit or rollback, table rename, row caching, or
 * deleted-row retrieval. InitializeOptions builds the options once from the statement's cache
 * options; SetParser clears them and RefreshTable rebuilds them, so RefreshTable must follow
 * SetParser before preparing. Named transactions live in the static OpenTransactions table, which
 * every executor shares and locks around each access.
 */
using System;
using System.IO;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Collections.Generic;

using EvdeFen.Sql;

using SqlFunctions;

namespace SqlFunctions {
  internal class CacheStatementExecutor : SqlStatementExecutor {

    /// <summary>
    /// Built by InitializeOptions and null until RefreshTable runs. Nearly every later step reads
    /// it, and RegisterConnection also writes the registered connection id into its prefix.
    /// </summary>
    public ParseOptions options;

    /// <summary>
    /// Set through SetDataAccess or by PrepareQuery from an open named transaction. When non-null,
    /// GetBulkTransfer and GetTargetDataAccess use it ahead of transfer.
    /// </summary>
    private IDataAccess dataAccess;

    /// <summary>
    /// When null, source queries run through a separate executor on Connection and Cancel falls
    /// back to the base. Otherwise queries and cancels go straight through this access.
    /// </summary>
    private IDataAccess sourceDataAccess;

    /// <summary>
    /// Created by PrepareQuery only when there is neither a transaction id nor a dataAccess.
    /// CloseStatement disconnects it and drops it.
    /// </summary>
    private BulkTransfer transfer;

    /// <summary>
    /// Optional caller-supplied listener. CreateRowTransformer runs it before its own column
    /// transformer.
    /// </summary>
    private ITransformListener rowTransformer;

    /// <summary>
    /// A non-empty collection forces CacheRows to add the MetadataResultSet3 wrapper.
    /// </summary>
    private SqlCollection<SqlColumnDefinition> columnDefinitions;

    /// <summary>
    /// Switches ExecuteSourceQuery to the CreateCacheStatement path on a RealDbDataAccessBase and
    /// is passed to every MaxKeyResultSet. When options.compact is set, it also replaces the
    /// deleted-flag wrappers.
    /// </summary>
    private bool changeDataCapture;

    /// <summary>
    /// Set by PrepareStatement. It decides whether the registered connection id is removed after
    /// each execution or only in CloseStatement.
    /// </summary>
    private bool prepared;

    /// <summary>
    /// Column metadata for single-table sources, keyed by the table's full name passed through
    /// StringUtil2.gx. It lives as long as the executor, so repeated executions on the same table
    /// do not fetch the columns again.
    /// </summary>
    private TypedHashtable<string, ColumnInfoCollection> columnCache = new TypedHashtable<string, ColumnInfoCollection>();

    public CacheStatementExecutor() : this(true) {
    }

    /// <summary>
    /// The flag is stored in IsInitialized, which BeforePrepare reads to decide whether the
    /// connection must hold CacheOperations.CacheFlag. The parameterless constructor passes true.
    /// </summary>
    public CacheStatementExecutor (bool checkPermission) {
      this.IsInitialized = checkPermission;
    }

    public void SetDataAccess( IDataAccess access)
    {
      dataAccess = access;
    }

    public void SetRowTransformer( ITransformListener transformer)
    {
      rowTransformer = transformer;
    }

    public void SetColumnDefinitions( SqlCollection<SqlColumnDefinition> definitions)
    {
      columnDefinitions = definitions;
    }

    public override void SetParser (SqlParser parser) {
      base.SetParser(parser);
      // Clearing the options makes the next RefreshTable rebuild them from the new parser's cache
      // options.
      options = null;
    }

    public override void RefreshTable()
    {
      base.RefreshTable();
      // Runs after the base refresh. It does nothing while options is already set or Connection is
      // null.
      InitializeOptions();
    }

    public override void CloseStatement() {
      // Disconnects the transfer only when it is also an IDataAccess, which is how PrepareQuery
      // creates it.
      if (transfer is IDataAccess)
        ((IDataAccess)transfer).Disconnect();

      transfer = null;

      // Prepared statements keep their connection id across executions, so it is removed here.
      // options.prefix holds the id that RegisterConnection stored.
      if ( prepared )
        UnregisterConnection(options.prefix);

      base.CloseStatement();
    }

    public override IDataStatement PrepareStatement()
    {
      // The flag is set before the base call, so every later ExecuteCore skips unregistering and
      // leaves that to CloseStatement.
      prepared = true;
      return base.PrepareStatement();
    }

    protected internal override void BeforePrepare()
    {
      base.BeforePrepare();
      // The permission is demanded only when the executor was built with checkPermission true.
      if ( IsInitialized && !Connection.HasPermission(CacheOperations.CacheFlag))
      {
        throw ErrorFactory2.d("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"CACHE"});
      }

      if ( Parser == null )
      {
        throw ErrorFactory2.d("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
      }

      if ( Parser.GetCache() == null )
      {
        throw ErrorFactory2.d("ExecutionException", "Invalid query [{0}].", new object[] { Parser.GetOriginal() });
      }
      SqlCacheStatement cache = Parser.GetCache();
      SqlStatement statement = cache.GetCacheStatement();
      // A missing inner statement is accepted only for rename and transaction statements, which
      // carry their data on the cache statement itself.
      if ( statement == null )
      {
        if ( cache.IsRenameStatement() == false && cache.IsTransactionStatement() == false)
        {
          throw ErrorFactory2.d("ExecutionException", "Invalid query [{0}].", new object[] { Parser.GetOriginal() });
        }
      }
      else if ( ( statement is SqlGetDeletedStatement ) || ( statement is SqlQueryStatement ) )
      {
        // Both checks apply to query and get-deleted statements. A batch size (maxItems) of 0 is
        // rejected. The transaction size (timeout) must be at least -1, but it is checked only
        // when options.enabled, which InitializeOptions derives from the transaction id.
        if ( options.maxItems < 1)
        {
          throw new Exception(ErrorFactory2.b("Invalid batch size: [{0}]", new object[] { options.maxItems }));
        }
        if ( options.enabled && options.timeout < -1)
        {
          throw new Exception(ErrorFactory2.b("Invalid transaction size: [{0}]", new object[] { options.timeout }));
        }
      }
      else if ( ! ( cache.GetCacheStatement() is SqlPassThroughStatement ) )
      {
        throw ErrorFactory2.d("ExecutionException", "Unsupported cache query: {0}", new object[] { SqlStatementExecutor.CreateSqlBuilder().Build(statement) });
      }
    }

    protected internal override void PrepareQuery()
    {
      SqlCacheStatement cache = Parser.GetCache();
      string transactionId = cache.GetTransactionId();
      // Transaction statements need no target here, because ExecuteCore opens, commits or rolls
      // them back on their own.
      if ( ! cache.IsTransactionStatement() )
      {
        if (StringUtil2.ge(transactionId))
        {
          // The target is created only once: a dataAccess set by the caller or a transfer left
          // from an earlier run suppresses it.
          if ( dataAccess == null && transfer == null )
          {
            IDataAccess access = Connection.CreateTransaction(true);
            // The cast requires the access returned by CreateTransaction to be a BulkTransfer,
            // otherwise an InvalidCastException is thrown before Connect runs.
            transfer = (BulkTransfer) access;
            access.Connect();
            return;
          }
        }
        else
        {
          // A named transaction must already be open in OpenTransactions, through an earlier OPEN
          // on any executor. An unknown id fails the whole statement.
          dataAccess = FindTransaction(transactionId);
          if ( dataAccess == null )
          {
            throw ErrorFactory2.d("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
          }
        }
      }
    }

    protected internal override IResultSet ExecuteCore()
    {
      // Applies the connection's cache catalog and schema as defaults to the statement's object
      // names before dispatch.
      SqlCacheStatement cache = NormalizeCacheStatement(Parser.GetCache());
      SqlStatement statement = cache.GetCacheStatement();
      string transactionId = cache.GetTransactionId();
      // Returns an id only when options.prefix was not set yet. Otherwise it returns null, and the
      // finally block has nothing to remove.
      string connectionId = RegisterConnection();
      DiagnosticLog.Log("Execute Cache", new object[] { Parser.GetOriginal() });
      try
      {
        // Transaction kinds are tested first, then rename, then the inner statement's type. The
        // type order matches what BeforePrepare accepted.
        if ( cache.IsOpenTransaction() )
        {
          return OpenCacheTransaction(transactionId);
        }
        else if ( cache.IsCommitTransaction() )
        {
          return CommitCacheTransaction(transactionId);
        }
        else if ( cache.IsRollbackTransaction() )
        {
          return RollbackCacheTransaction(transactionId);
        }
        else if ( cache.IsRenameStatement() )
        {
          return RenameTable(cache.GetTable(), cache.GetNewTableName());
        }
        else if ( ( statement is SqlQueryStatement ) || ( cache.GetCacheStatement() is SqlPassThroughStatement ) )
        {
          return CacheRows();
        }
        else if ( statement is SqlGetDeletedStatement )
        {
          return GetDeletedRows();
        }
        else
        {
          throw ErrorFactory2.d("CacheStatement", "Unsupported cache query: {0}", new object[] { SqlStatementExecutor.CreateSqlBuilder().Build(cache.GetCacheStatement()) });
        }
      }
      finally
      {
        // Unprepared executions drop their registration here. Prepared ones keep it until
        // CloseStatement.
        if ( ! prepared )
        {
          UnregisterConnection(connectionId);
        }
      }
    }

    protected internal override IResultSet WrapResultSet( IResultSet resultSet )
    {
      long rows = resultSet.GetRowsAffected();
      // Any CACHE statement gets the rows-affected log line. The telemetry call runs only for a
      // non-cache parse when telemetry is disabled.
      if ( Parser.GetCache() != null )
      {
        Connection.LogMessage(LocalizedMessages2.Format("Cache: {0} rows inserted or updated.", new object[] { rows }), 1, "META", "Cache ");
      }
      else if ( Connection.IsTelemetryDisabled() )
      {
        QueryRewriter.c((IDataContext) Connection, Parser, ExecutionMode, rows, base.StartTicks);
      }

      resultSet = base.WrapResultSet(resultSet);
      Connection.GetEvaluator().f(ResolveStatementTable(), Parser, resultSet);

      return resultSet;
    }

    public override void Cancel()
    {
      // Without a source access, the base cancels as usual. With one, the cancel goes to the
      // source for the current Statement, and nothing happens if no statement has been created
      // yet.
      if ( sourceDataAccess == null )
      {
        base.Cancel();
      }
      else if ( Statement != null )
      {
        CancelRequested = true;
        sourceDataAccess.CancelQuery(Statement);
      }
    }

    private void InitializeOptions()
    {
      // Builds options once per parser, and only when a connection is present.
      if ( options == null && Connection != null)
      {
        ReplicationOptions replication = null;
        try {
          // Turns the statement's cache options into a map with lower-cased keys and lets
          // ReplicationOptions interpret it against the server version. Any failure is rethrown as
          // a plain Exception carrying StringUtil2.QA's text.
          replication = ReplicationOptions.Create(Connection.GetVersion(), ToOptionMap(Parser.GetCache().GetOptions()), null);
        } catch (Exception ex) {
          throw new Exception(StringUtil2.QA(ex));
        }
        // A suffix for which StringUtil2.ge holds is replaced by the default temp-table suffix.
        if (StringUtil2.ge(replication.TempTableSuffix))
        {
          replication.TempTableSuffix = "evdefen_c_temp";
        }        
        SqlCacheStatement cache = Parser.GetCache();
        // A null cache is replaced by an empty SqlCacheStatement, so the type checks below read a
        // null statement.
        cache = cache == null ? new SqlCacheStatement(null) : cache;
        SqlStatement statement = cache.GetCacheStatement();

        options = new ParseOptions();
        // Schema-only overrides the statement kind: its parseFlags is 1 whatever the statement is.
        if ( ! cache.IsSchemaOnly() )
        {
          if ( (statement is SqlQueryStatement) || ( statement is SqlPassThroughStatement ) )
          {
            options.parseFlags = 3;
          }
          else if ( statement is SqlGetDeletedStatement )
          {
            options.parseFlags = 4;
          }
          else
          {
            options.parseFlags = 0;
          }
        }
        else
        {
          options.parseFlags = 1;
        }

        // Schema alteration is enabled only when the statement does not ask to keep the schema.
        // For example, with AlterSchema and DropExisting both on, validationFlags is 2|8|16|32 =
        // 58, then |1 = 59.
        if ( ! cache.IsKeepSchema() && replication.AlterSchema )
        {
          options.validationFlags = 2 | 8 | 16 | 32;
        }
        else
        {
          options.validationFlags = 0;
        }

        if ( cache.IsDropExisting() || replication.DropExisting )
        {
          options.validationFlags |= 1;
        }

        options.resolveFlags = 0;
        // Each replication or statement switch adds its own bit. For example, WithTruncate
        // together with AutoTruncateStrings gives resolveFlags 1|2 = 3.
        if ( cache.IsTruncate() || replication.WithTruncate )
        {
          options.resolveFlags |= 1;
        }
        if ( replication.AutoTruncateStrings )
        {
          options.resolveFlags |= 2;
        }
        if ( replication.ReplaceInvalidDatesWithNull )
        {
          options.resolveFlags |= 4;
        }

        // Upper-case storage wins if both identifier-case flags are set.
        if ( replication.StoresUpperCaseIdentifiers )
        {
          options.depth = 1;
        }
        else if ( replication.StoresLowerCaseIdentifiers )
        {
          options.depth = 2;
        }
        else
        {
          options.depth = 0;
        }

        options.isStrict = false;
        options.maxItems = replication.BatchSize;
        options.timeout = replication.TransactionSize;
        options.maxLength = replication.CommandTimeout;
        options.prefix = null;
        // Holds the negation of ColumnNameIncludeVowels. CreateRowTransformer passes it to
        // SetForceCache, and a true value alone is enough to install the column transformer.
        options.allowEmpty = ! replication.ColumnNameIncludeVowels;
        options.priority = replication.ColumnNameMaxSize;
        // Depends only on whether StringUtil2.ge holds for the transaction id. BeforePrepare uses
        // it to decide whether the transaction size is validated.
        options.enabled = StringUtil2.ge(cache.GetTransactionId());
        // DisableBackup maps to 0 retries, and anything else maps to 1.
        options.retries = replication.DisableBackup ? 0 : 1;
        options.limit = replication.LongTextSize;
        options.mode = replication.BytesPerCharacter;
        options.trace = true;
        options.label = replication.TempTableSuffix;
        options.useAlias = replication.MergeAlways;
        options.path = replication.CustomizedDatetimeFormat;
        options.root = replication.Culture;
        options.recursive = replication.StoreGmtDateTime;
        options.filter = replication.DeletionBehavior;
        options.normalizeNames = replication.UseTempTable;

        try
        {
          options.offset = ( StringUtil2.ge( replication.MergeWithSourceKey ) ? 0 : StringUtil2.cS(replication.MergeWithSourceKey, false) ? 1 : 2);
          options.size = ( StringUtil2.ge( replication.CreateWithoutPrimaryKey ) ? 0 : StringUtil2.cS(replication.CreateWithoutPrimaryKey, false) ? 1 : 2);
        }
        catch (Exception) {
        }
      }
    }

    /// <summary>
    /// The throwaway parser only lets the normalizer's Modify reach the statement. The method
    /// returns the same cache object it received.
    /// </summary>
    private SqlCacheStatement NormalizeCacheStatement( SqlCacheStatement cache) {
      ObjectNameNormalizer normalizer = new ObjectNameNormalizer();
      normalizer.SetDefaultCatalog(Connection.GetCacheCatalog());
      normalizer.SetDefaultSchema(Connection.GetCacheSchema());
      normalizer.SetReplaceMask(7);
      SqlParser parser = new SqlParser(null, cache, StatementType.CACHE);
      normalizer.Modify(parser);
      return cache;
    }

    private IResultSet OpenCacheTransaction(string transactionId)
    {
      if (StringUtil2.ge(transactionId))
      {
        throw ErrorFactory2.d("ExecutionException", "Transaction Id was missing.");
      }
      // The contains check and the Put happen under one lock, so two executors cannot both open
      // the same id.
      lock (OpenTransactions)
      {
        // The key is the id passed through StringUtil2.gs, the same key that commit, rollback and
        // FindTransaction use.
        string key = StringUtil2.gs(transactionId);
        if ( OpenTransactions.ContainsKey(key))
        {
          throw ErrorFactory2.d("ExecutionException", "Transaction [{0}] is already open.", new object[] { transactionId });
        }
        else
        {
          // The new access is connected and its transaction begun before it is published in the
          // table.
          IDataAccess access = Connection.CreateTransaction( true);
          access.Connect( );
          access.BeginTransaction( );
          OpenTransactions.Put(key, access);
        }
      }
      if ( Logger != null)
      {
        Logger.Log(3, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is opened.", "SQL ", "Transc");
      }
      return new ResultSetBuilder(Connection, null).ApplyLimit( 0).GetResultSet( );
    }

    private IResultSet CommitCacheTransaction(string transactionId)
    {
      if (StringUtil2.ge(transactionId))
      {
        throw ErrorFactory2.d("ExecutionException", "Transaction Id was missing.");
      }
      lock (OpenTransactions)
      {
        string key = StringUtil2.gs(transactionId);
        IDataAccess access;
        if ( OpenTransactions.ContainsKey(key))
        {
          access = OpenTransactions.Get(key);
        }
        else
        {
          throw ErrorFactory2.d("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
        }
        // Commit and disconnect run before the entry is taken out. If either throws, the entry
        // stays in OpenTransactions.
        access.CommitTransaction( );
        access.Disconnect( );
        OpenTransactions.Take(key);
      }
      if ( Logger != null)
      {
        Logger.Log(3, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is committed.", "SQL ", "Transc");
      }
      return new ResultSetBuilder(Connection, null).ApplyLimit( 0).GetResultSet( );
    }

    private IResultSet RollbackCacheTransaction(string transactionId)
    {
      if ( StringUtil2.ge(transactionId))
      {
        throw ErrorFactory2.d("ExecutionException", "Transaction Id was missing.");
      }
      lock (OpenTransactions)
      {
        string key = StringUtil2.gs(transactionId);
        IDataAccess access;
        if ( OpenTransactions.ContainsKey(key))
        {
          access = OpenTransactions.Get(key);
        }
        else
        {
          throw ErrorFactory2.d("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
        }
        // Same order as commit. A failing rollback or disconnect leaves the entry registered.
        access.RollbackTransaction( );
        access.Disconnect( );
        OpenTransactions.Take(key);
      }
      if ( Logger != null)
      {
        Logger.Log(3, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is rollbacked.", "SQL ", "Transc");
      }
      return new ResultSetBuilder(Connection, null).ApplyLimit( 0).GetResultSet( );
    }

    private IResultSet RenameTable( SqlTable table, string newName)
    {
      // Both the old and the new name are required.
      if ( table == null || StringUtil2.ge( table.GetName())  || StringUtil2.ge( newName))
      {
        throw new Exception("Cannot rename table without original name and new name");
      }
      // Builds an ALTER TABLE rename, renders it to text and parses that text again into the
      // SQLQuery run on the target.
      AlterTableAction action = new ReNameTableAction( new SqlTable( newName));
      SqlAlterTableStatement alter = new SqlAlterTableStatement( null);
      alter.SetAlterTableAction( action);
      alter.SetTable( table);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(alter);
      SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build( )), 1, null, null);
      if ( Logger != null)
      {
        Logger.Log(4, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[EXEC|Orignl] ", "Executing SQL: '" + query.GetQuery( ).GetOriginal( ) + "'.", "EXEC", "Orignl");
      }
      try
      {
        // Kept in Statement so that Cancel on the base can reach it while it runs.
        Statement = GetTargetDataAccess().CreateStatement(query);
        IResultSet result = GetTargetDataAccess().ExecuteQuery(Statement, new QueryParameterCollection(), 0);
        if ( Logger != null)
        {
          Logger.Log(3, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[EXEC|Orignl] ", "Executed SQL: '" + query.GetQuery( ).GetOriginal( ) + "'.", "EXEC", "Orignl");
        }
        return result;
      }
      catch (Exception e)
      {
        if ( Logger != null)
        {
          // The failure is logged, then rethrown unchanged.
          Logger.Log(1, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Transc] ", "Error: " + StringUtil2.QA(e), "SQL ", "Transc");
        }
        throw;
      }
    }

    private IResultSet ExecuteSourceQuery( string sql, QueryParameterCollection parameters, int mode, bool passThrough)
    {
      // Without a source access, the query runs through a separate executor on the same
      // connection.
      if ( sourceDataAccess == null)
      {
        SqlStatementExecutor executor;
        if (passThrough)
        {
          // Pass-through text is wrapped as UNPARSED so the handler sends it as written.
          executor = new PassThroughHandler();
          executor.Initialize( Connection);
          executor.SetParser(new SqlParser(sql, null, StatementType.UNPARSED));
          executor.SetCommandTimeout( 1);
          executor.RefreshTable( );
        }
        else
        {
          // Other SQL goes to the executor returned by CommandBuilder.Cp, put into cache mode 1
          // when it is a CachedQueryBase.
          executor = new CommandBuilder().Cp(Connection, 1, sql);
          if ( executor is CachedQueryBase)
          {
            ((CachedQueryBase) executor).SetCacheMode( 1);
          }
        }
        // Every branch carries this executor's query timeout and the requested execution mode.
        executor.SetQueryTimeout( GetQueryTimeout());
        executor.SetExecutionMode( mode);
        return executor.ExecuteQuery2(parameters);
      }
      if (passThrough)
      {
        Statement = sourceDataAccess.CreateStatement( new SQLQuery( new SqlParser(sql, null, StatementType.UNPARSED), 1));
      }
      else
      {
        Statement = sourceDataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
      }
      Statement.SetTimeout(GetQueryTimeout());
      // Change data capture runs through the source's cache statement when the source is a
      // RealDbDataAccessBase. Otherwise the statement runs as a plain query.
      if ( changeDataCapture && sourceDataAccess is RealDbDataAccessBase )
      {
        return ((RealDbDataAccessBase) sourceDataAccess).CreateCacheStatement( options.debug).yK( Statement, parameters);
      }
      return sourceDataAccess.ExecuteQuery(Statement, parameters, mode);
    }

    private IResultSet CacheRows()
    {
      long startTime = SystemHelpers.NowUnixMillis();
      BulkTransfer bulk = GetBulkTransfer();
      SqlCacheStatement cache = Parser.GetCache();
      string sql;
      // Defaults to the current ExecutionMode and may be lowered to 2 below.
      int originalFetchSize = ExecutionMode;
      ColumnInfoCollection tableColumns = null;
      bool passThrough = false;
      bool checkColumns = options.HasParseFlag(1);
      SqlStatement statement = cache.GetCacheStatement();
      bool multiTable = true;
      if (statement is SqlQueryStatement)
      {
        // parseFlags is 1 only for schema-only statements, so a schema-only query fetches with
        // mode 2 instead of the current mode.
        if (options.parseFlags <= 1)
        {
          originalFetchSize = 2;
        }
        // Only a plain SELECT over exactly one table that is not a SELECT INTO counts as
        // single-table. Joins, unions and other queries stay multi-table.
        if ( (statement is SqlSelectStatement) && ((SqlSelectStatement) statement).GetTables().Size() == 1 && !(statement is SqlSelectIntoStatement) )
        {
          multiTable = false;
        }
        if ( checkColumns && !multiTable)
        {
          SqlTable table = statement.GetTable();
          string key = StringUtil2.gx(table.GetFullName());
          // Column metadata comes from the source access if there is one, otherwise from
          // Connection, and is fetched once per table key.
          if ( ! columnCache.ContainsKey( key) )
          {
            if (sourceDataAccess == null)
            {
              columnCache.Put(key, new ColumnInfoCollection(Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
            }
            else
            {
              columnCache.Put(key, new ColumnInfoCollection(sourceDataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
            }
          }
          tableColumns = columnCache.Get(key);
        }
        SqlBuilder builder = SqlBuilder.CreateBuilder();
        builder.SetBuildOptions(Connection.GetRebuildOptions());
        builder.SetStatement(statement);
        sql = builder.Build( );
      }
      else
      {
        // ExecuteCore sends only query and pass-through statements here, so the cast cannot meet a
        // get-deleted statement.
        sql = ((SqlPassThroughStatement) statement).GetSqlText( );
        passThrough = true;
      }
      IResultSet rs = ExecuteSourceQuery(sql, Parameters, originalFetchSize, passThrough);
      long rsTime = SystemHelpers.NowUnixMillis();
      if ( Logger != null)
      {
        Logger.Log(2, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", ("Retrieving the live ResultSet is finished. Elapsed time: " + ( rsTime - startTime ) + "ms") , "SQL ", "Cache ");
      }

      // Every later wrapper sees the source rows through NullNonFiniteResultSet.
      rs = new NullNonFiniteResultSet(rs);

      if ( checkColumns || options.limit > 0 || ( columnDefinitions != null && columnDefinitions.Size( ) > 0 ) )
      {
        ColumnInfoCollection knownColumns = tableColumns;
        // With quoted and trimValues both set, the metadata wrapper gets no known columns even if
        // they were fetched.
        if ( options.quoted && options.trimValues )
        {
          knownColumns = null;
        }
        rs = new MetadataResultSet3(rs, knownColumns, columnDefinitions, options, multiTable);
      }

      ITransformListener transformer = CreateRowTransformer(bulk);
      if (transformer != null)
      {
        SqlParser parser = new SqlParser(sql, statement, StatementType.SELECT);
        rs = new TransformingResultSet(transformer, parser, rs);
      }

      // In compact mode, change data capture replaces the deleted-flag and sync-column wrappers,
      // adding a RowNumberResultSet only when quoted and trimValues are both set. Outside compact
      // mode, debug adds SyncColumnsResultSet, and a "SoftDelete" filter adds
      // DeletedFlagResultSet.
      if ( options.compact)
      {
        if ( changeDataCapture )
        {
          if (options.quoted && options.trimValues)
          {
            rs = new RowNumberResultSet( rs, options.separator);
          }
          if ( Logger != null)
          {
            Logger.Log(2, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to", "SQL ", "Cache ");
          
          }
        }
        else if  ( options.debug )
        {
          rs = new SyncColumnsResultSet( rs);
          // The key column found here is stored in options, which then go to bulk.V below.
          options.alias = ((SyncColumnsResultSet) rs).FindKeyColumn( );
        }
        else
        {
          rs = new DeletedFlagResultSet( rs);
        }
      }

      else if  ( options.debug )
      {
        rs = new SyncColumnsResultSet( rs);
        options.alias = ((SyncColumnsResultSet) rs).FindKeyColumn( );
      }
      else if ( StringUtil2.ch( options.filter, "SoftDelete") )
      {
        rs = new DeletedFlagResultSet( rs);
      }

      long cacheTime = SystemHelpers.NowUnixMillis();
      if ( Logger != null)
      {
        Logger.Log(2, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", ("Transforming ResultSet is finished. Elapsed time: " + ( cacheTime - rsTime ) + "ms") , "SQL ", "Cache ");
      }

      try {
        // A positive ConnectionIndex adds TrialResultSet beneath MaxKeyResultSet.
        if (Connection.ConnectionIndex > 0) {
          rs = new TrialResultSet(rs, Connection.ConnectionIndex);
        }
        // MaxKeyResultSet must be the outermost wrapper. C# evaluates arguments left to right, so
        // bulk.V consumes it first and its max value and key string are read afterwards for the
        // summary row.
        rs = new MaxKeyResultSet( rs, options, changeDataCapture);
        return CreateResultSet(bulk.V(rs, cache.GetTable(), options), Connection, ((MaxKeyResultSet) rs).GetMaxValue() , ((MaxKeyResultSet) rs).GetKeyString() );
      }
      catch (Exception e)
      {
        if ( Logger != null)
        {
          Logger.Log(0, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[META|Cache ] ", "Cache failed: " + StringUtil2.QA(e), "META", "Cache ");
        }
        throw;
      }
      finally
      {
        // A failure while closing is dropped so that it cannot replace the result or the original
        // exception.
        try
        {
          if ( rs != null)
          {
            rs.Close();
          }
        }
        catch (Exception e) { }
        long finalTime = SystemHelpers.NowUnixMillis();
        if ( Logger != null)
        {
          Logger.Log(2, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", ("Caching is finished. Elapsed time: " + ( finalTime - startTime ) + "ms")  , "SQL ", "Cache ");
        }
      }
    }

    public IResultSet GetDeletedRows()
    {
      SqlCacheStatement cache = Parser.GetCache();
      ColumnInfo[] targetColumns;
      // A missing or unreadable destination table is treated the same as one with no columns.
      try
      {
        SqlTable table = cache.GetTable();
        targetColumns = GetTargetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      }
      catch (Exception e) {
        targetColumns = null;
      }
      if ( targetColumns == null || targetColumns.Length == 0)
      {
        if ( Logger != null)
        {
          Logger.Log(2, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[META|Cache ] ", "Skipping GetDeleted: The Destination table does not exist.", "META", "Cache ");
        }
        // Nothing is read from the source in that case. The summary holds an empty
        // ValidationResult with a null max value and a null key.
        return CreateResultSet(new ValidationResult(), Connection, null, null);
      }
      BulkTransfer bulk = GetBulkTransfer();
      SqlGetDeletedStatement statement = (SqlGetDeletedStatement) cache.GetCacheStatement();
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetBuildOptions(Connection.GetRebuildOptions());
      builder.SetStatement(statement);
      string sql = builder.Build( );
      // The GetDeleted SQL always runs as parsed SQL in the current execution mode.
      IResultSet rs = ExecuteSourceQuery(sql, Parameters, ExecutionMode, false);
      try {
        rs = new MaxKeyResultSet( rs, options, changeDataCapture);
        return CreateResultSet(bulk.V(rs, cache.GetTable(), options), Connection, ((MaxKeyResultSet) rs).GetMaxValue() , ((MaxKeyResultSet) rs).GetKeyString() );
      }
      catch (Exception e)
      {
        if ( Logger != null)
        {
          Logger.Log(0, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[META|Cache ] ", "Delete from Cache failed: " + StringUtil2.QA(e), "META", "Cache ");
        }
        throw;
      }
      finally
      {
        try
        {
          if ( rs != null)
          {
            rs.Close();
          }
        }
        catch (Exception e) { }
      }
    }

    private string RegisterConnection()
    {
      // Registers only when no id is held yet. The id is stamped with the current time, enabled,
      // and stored in options.prefix so CloseStatement can remove it.
      if (StringUtil2.ge(options.prefix))
      {
        string id = ConnectionRegistry.GetOrRegisterId(this, DateValue.Now());
        ConnectionRegistry.SetEnabled(id, true);
        options.prefix = id;
        return id;
      }
      return null;
    }

    private void UnregisterConnection( string id)
    {
      if ( ! StringUtil2.ge(id))
      {
        ConnectionRegistry.Remove(id);
      }
    }

    private BulkTransfer GetBulkTransfer()
    {
      // A caller-supplied or transaction access takes precedence and must itself be a
      // BulkTransfer. Otherwise the transfer created in PrepareQuery is used.
      if ( dataAccess != null)
      {
        if ( dataAccess is BulkTransfer)
        {
          return (BulkTransfer) dataAccess;
        }
        throw new Exception("Unable to cast the DataContext to IBulkTransfer");
      }
      else
      {
        if ( transfer == null)
        {
          throw new Exception("Unable to cast the DataContext to IBulkTransfer");
        }
        return transfer;
      }
    }

    private IDataAccess GetTargetDataAccess()
    {
      // Same precedence as GetBulkTransfer, but the transfer must also be an IDataAccess.
      if ( dataAccess != null)
      {
        return dataAccess;
      }
      else if ( ! ( transfer is IDataAccess ) )
      {
        throw new Exception("Unable to cast the Transfer to IDataAccess");
      }
      return (IDataAccess) transfer;
    }

    private IDataAccess FindTransaction(string transactionId)
    {
      // Returns null both when StringUtil2.ge holds for the id and when no transaction is open
      // under its key.
      if (!StringUtil2.ge(transactionId))
      {
        string key = StringUtil2.gs(transactionId);
        lock (OpenTransactions)
        {
          if ( OpenTransactions.ContainsKey(key))
          {
            return OpenTransactions.Get(key);
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Static, so a transaction opened by one executor can be used, committed or rolled back by
    /// another in the same process. All reads and writes lock this instance.
    /// </summary>
    public static TypedHashtable<string, IDataAccess> OpenTransactions = new TypedHashtable<string, IDataAccess>();
    

    private ITransformListener CreateRowTransformer( BulkTransfer bulk)
    {
      ITransformListener transformer = rowTransformer;
      // The column transformer is installed when a maximum column name size is set, when
      // allowEmpty is true, or when the target is a ReplicationDataAccess.
      bool transformColumns = options.priority > 0 || options.allowEmpty;
      bool replicating = bulk is ReplicationDataAccess;
      if (transformColumns || replicating)
      {
        CacheColumnTransformer columnTransformer = new CacheColumnTransformer();
        if (transformColumns)
        {
          columnTransformer.SetCacheLevel( options.priority);
          columnTransformer.SetForceCache( options.allowEmpty);
        }

        if (replicating)
        {
          string pattern = null;
          // Asks the replication target for its identifier pattern. Any error is logged and
          // caching continues without a pattern.
          SQLQuery query = new SQLQuery(SqlParser.Parse("SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'"), 1, null, null);
          IDataStatement patternStatement = null;
          IResultSet patternResult = null;
          try
          {
            patternStatement = ( (ReplicationDataAccess) bulk).CreateStatement(query);
            patternResult = ( (ReplicationDataAccess) bulk).ExecuteQuery(patternStatement, null, 0);
            if (patternResult.Next( ))
            {
              // Only the first row is read, as value type 16.
              pattern = (string) patternResult.GetValue(0, 16);
            }
          }
          catch (Exception e)
          {
            if ( Logger != null)
            {
              Logger.Log(3, "[" + Connection.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}]", " Unable to get the identifier pattern to normalize the column name, error: {0}", new string[] { StringUtil2.QA(e), "META", "Cache "}, "META", "Cache ");
            }
          }
          finally
          {
            try
            {
              if (patternResult != null) {
                patternResult.Close();
              }
            }
            catch (Exception e) { }
            try
            {
              if (patternStatement != null) {
                patternStatement.Close();
              }
            }
            catch (Exception e) { }
          }
          // The pattern is applied only when StringUtil2.ge does not hold for it.
          if ( ! StringUtil2.ge(pattern) )
          {
            columnTransformer.SetPattern( pattern);
          }
        }
        ITransformListener chained , selected;
        // The caller's transformer runs first and the column transformer second, so the second
        // sees the first's output.
        if ( transformer != null)
        {
          chained = new ChainedRowTransformer( transformer, columnTransformer);
          selected = chained;
        }
        else
        {
          chained = columnTransformer;
          selected = chained;
        }
        transformer = selected;
      }
      return transformer;
    }

    private static IResultSet CreateResultSet(ValidationResult result, ProviderConnection2 connection, object maxValue, string lastKey)
    {
      // Row values are added in the same order as the five columns below.
      ObjectList row = new ObjectList();
      row.Add(maxValue);
      row.Add(result.Count);
      row.Add(lastKey);
      if ( result.Error != null)
      {
        // When an error exists, the error code is the empty string and the message is
        // StringUtil2.QA's text. Without an error, both are null.
        row.Add("");
        row.Add(StringUtil2.QA(result.Error));
      }
      else
      {
        row.Add(null);
        row.Add(null);
      }

      ColumnInfo[] columns = new ColumnInfo[5];
      int index = 0;
      columns[index++] = CreateColumn("LAST_RECORD_MAX_TIME", 6, 0);
      columns[index++] = CreateColumn("AFFECTED_ROWS", 11, 0);
      columns[index++] = CreateColumn("LAST_PRIMARY_KEY", 16, 2000);
      columns[index++] = CreateColumn("LAST_ERROR_CODE", 16, 50);
      columns[index++] = CreateColumn("LAST_ERROR_MESSAGE", 16, 2000);

      TypedList<ObjectList> rows = new TypedList<ObjectList>();
      rows.Add(row);

      ValueResultSet resultSet = new ValueResultSet((IDataContext) connection, columns, rows);
      // AFFECTED_ROWS and the result set's rows affected both come from result.Count, which
      // WrapResultSet then logs.
      resultSet.SetRowsAffected( result.Count);
      resultSet.Release( );
      return resultSet;
    }

    private static MetaInfo CreateColumn(string name, int type, int size)
    {
      // Only the name, type and size differ between summary columns.
      return new MetaInfo(-1, "", "", "", "", name ,name, type, 0, size , 0, 0, false, false, false, true, true, false, false, null, null, null);
    }

    private static TypedHashtable<string, string> ToOptionMap( SqlCollection< SqlCacheOption> cacheOptions)
    {
      // Returns null when there are no options. Keys are lower-cased and each value is evaluated
      // to a string.
      if (cacheOptions != null && cacheOptions.Size( ) > 0)
      {
        TypedHashtable<string, string> map = new TypedHashtable<string, string>();
        foreach (SqlCacheOption option in cacheOptions)
        {
          map.Put(option.GetOpName().ToLower(), option.GetOpValue( ).Evaluate( ).GetValueAsString( ""));
        }
        return map;
      }
      return null;
    }

  }
}
