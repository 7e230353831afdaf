/*
 * QueryExecutor subclasses for updategram, KILL, RESET and USE statements, plus a tree visitor
 * that decides whether a SELECT may take an automatic row limit. UpdategramExecutor splits the
 * parser's XML into sync blocks. A block with one change runs as a single statement, and the
 * changes of a larger block go into one batch. Every failure is collected as a "Sync[n]" line, and
 * all of them are thrown together only after every block has run. The kill, reset and use-database
 * executors act on the connection or its data-access chain and, like EmptyResultExecutor, return
 * an empty result set. CacheabilityChecker is run by QueryExecutor.ModifyQuery, which adds a
 * MaxRows limit only when IsCacheable is true.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal sealed class UpdategramExecutor : QueryExecutor
  {
    public UpdategramExecutor()
    {
    }

    /// <summary>
    /// The empty body replaces the base version, so updategrams set no StartTicks and record no
    /// usage.
    /// </summary>
    protected internal override void ApplyExecutionLimits()
    {
    }

    /// <summary>
    /// Returns the result set as it is, skipping the telemetry wrappers chosen by the base
    /// WrapResultSet.
    /// </summary>
    protected internal override IResultSet WrapResultSet(IResultSet rs)
    {
      return rs;
    }

    protected internal override IResultSet ExecuteResult()
    {
      IBatchOperationMgr batch = null;
      SyncBlockParser blockParser = new SyncBlockParser(this.Parser.GetXml().GetXmlString());
      TextBuffer errors = new TextBuffer();
      // One-based block number used in the Sync[n] prefix of each collected error.
      int syncIndex = 1;
      SyncBlock[] blocks = blockParser.ParseBlocks();
      // IsMultipleSyncsEnabled defaults to true, so more than one block is rejected only when the
      // connection property is set to a false value.
      if (blocks.Length > 1 && !this.IsMultipleSyncsEnabled())
      {
        throw ErrorFactory.Create("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", Array.Empty<object>());
      }

      // Sum over single statements and successful batch entries; it becomes the page size of the
      // returned empty result.
      int rowsAffected = 0;
      CoreTypeConverter converter = this.Connection.GetLogSink();
      foreach (SyncBlock block in blocks)
      {
        try
        {
          // A block with one change is turned into SQL text with the connection's dialect and run
          // directly instead of through a batch.
          if (block.Count() == 1)
          {
            ChangeStatementBuilder change = block.GetChange(0);
            SqlBuilder builder = SqlBuilder.CreateBuilder(this.GetConnection().GetDialect());
            string sql = change.BuildWith(builder);
            this.FillParameters(change.parameters, converter);
            IResultSet rs = null;
            try
            {
              rs = this.ExecuteSingle(sql, this.Parameters);
              // Only positive counts are added, so a negative rows-affected value does not lower
              // the total.
              if (rs.GetRowsAffected() > 0)
              {
                rowsAffected += rs.GetRowsAffected();
              }
            }
            finally
            {
              // rs stays null if ExecuteSingle throws, so the close is guarded; the exception then
              // reaches the catch below.
              if (rs != null)
              {
                rs.Close();
              }
            }
          }
          else
          {
            for (int i = 0; i < block.Count(); i++)
            {
              // Each change is built to SQL and parsed again, because the batch takes a parsed
              // statement rather than text.
              SqlParser parsed = SqlParser.Parse(block.GetChange(i).Build());
              // The batch is created from the first parsed statement and is cleared after
              // ExecuteBatch below, so a later block does not execute it again.
              if (batch == null)
              {
                batch = this.Connection.CreateBatchOperation(parsed.GetStatement());
              }
              // Parameters is cleared and refilled for every change before AddBatch receives it.
              this.FillParameters(block.GetChange(i).parameters, converter);
              batch.AddBatch((IDataStatement)null, parsed, this.Parameters);
            }
          }
        }
        catch (Exception ex)
        {
          // A failure ends only the current block: it is recorded and the loop moves on to the
          // next block.
          if (errors.GetLength() > 0)
          {
            errors.Append(Environment.NewLine);
          }
          errors.Append("Sync[" + syncIndex + "]: " + StringUtil.GetMessage(ex));
        }

        // This runs outside the try, so changes added to the batch before a failure in the same
        // block are still executed.
        if (batch != null)
        {
          int[] results = batch.ExecuteBatch();
          if (results != null)
          {
            for (int i = 0; i < results.Length; i++)
            {
              // Entries are checked one by one: a failed entry adds a message under the same Sync
              // number, while successful entries still count.
              Exception error = batch.GetBatchError(i);
              if (error == null)
              {
                rowsAffected += results[i];
              }
              else
              {
                if (errors.GetLength() > 0)
                {
                  errors.Append(Environment.NewLine);
                }
                errors.Append("Sync[" + syncIndex + "]: " + StringUtil.GetMessage(error));
              }
            }
          }
          batch = null;
        }
        syncIndex++;
      }

      // Any collected error discards the counted rows and fails the whole call, with every message
      // joined by newlines.
      if (errors.GetLength() > 0)
      {
        throw ErrorFactory.Create("ExecutionException", "Updategrams error: {0}", new object[] { errors.ToString() });
      }
      return new ResultSetBuilder(this.Connection, null).SetPageSize(rowsAffected).GetResultSet();
    }

    void FillParameters(ItemList2<ColumnValue> values, CoreTypeConverter converter)
    {
      // Parameters is the executor's own collection, so each call replaces the previous change's
      // values.
      this.Parameters.Clear();
      using (ItemEnumerator<ColumnValue> it = values.GetIterator())
      {
        while (it.MoveNext())
        {
          ColumnValue item = it.Current;
          // Each value is converted to the type code derived from the column's attribute before it
          // becomes a named parameter.
          int type = TypeNames.GetTypeCode(item.attribute);
          object value = converter.ConvertTo(item.value, type, 0);
          this.Parameters.Add(new QueryParameter(item.name, value));
        }
      }
    }

    IResultSet ExecuteSingle(string sql, QueryParameterCollection parameters)
    {
      return new StatementFactory().LocateRow(this.Connection, 1, sql).Execute(parameters);
    }

    bool IsMultipleSyncsEnabled()
    {
      string value = this.Connection.GetConnectionProperty("enablemultiplesyncs");
      // An unset or empty property means enabled; any other value goes through ParseBool with
      // false as its fallback.
      bool enabled = true;
      if (value != null && value.Length > 0)
      {
        enabled = StringUtil.ParseBool(value, false);
      }
      return enabled;
    }
  }

  internal sealed class EmptyResultExecutor : QueryExecutor
  {
    public EmptyResultExecutor()
    {
    }

    protected internal override void ApplyExecutionLimits()
    {
    }

    protected internal override IResultSet WrapResultSet(IResultSet rs)
    {
      return rs;
    }

    protected internal override IResultSet ExecuteResult()
    {
      // Produces an empty result with page size 0 without touching the parser or the data source.
      return new ResultSetBuilder(this.Connection, null).SetPageSize(0).GetResultSet();
    }
  }

  internal sealed class KillQueryExecutor : QueryExecutor
  {
    public KillQueryExecutor()
    {
    }

    protected internal override void ApplyExecutionLimits()
    {
    }

    protected internal override IResultSet WrapResultSet(IResultSet rs)
    {
      return rs;
    }

    protected internal override IResultSet ExecuteResult()
    {
      string queryId = this.Parser.GetKill().GetQueryId();
      // A null or empty query id skips the cancel, and the call still returns an empty result.
      if (!StringUtil.IsNullOrEmpty(queryId))
      {
        TempTableManager.CancelQuery(queryId, false);
      }
      return new ResultSetBuilder(this.Connection, null).SetPageSize(0).GetResultSet();
    }
  }

  internal sealed class ResetExecutor : QueryExecutor
  {
    public ResetExecutor()
    {
    }

    protected internal override IResultSet ExecuteResult()
    {
      SqlResetStatement reset = this.Parser.GetReset();
      // Host is cast to ProviderConnection, so this executor needs a host of that type; a null
      // loader skips both cache reloads.
      IMetadataLoader loader = ((ProviderConnection)this.Host).GetTableNotifier();
      if (loader != null)
      {
        // The schema-cache flag takes precedence: when it is set, only LoadIndexes runs and the
        // connection-level flag is not consulted.
        if (reset.GetResetSchemaCache())
        {
          loader.LoadIndexes();
        }
        else if (reset.GetResetConnSchemaCache())
        {
          loader.LoadKeys();
        }
      }

      // The option is compared case-insensitively, and the credentials step runs whether or not a
      // loader exists.
      if (StringUtil.EqualsIgnoreCase(reset.GetResetOption(), "CREDENTIALS"))
      {
        // Walks the whole data-access chain through GetNext, so every OAuthTokenManager in it
        // saves its token.
        for (IDataAccess access = this.GetDataAccess(); access != null; access = access.GetNext())
        {
          if (access is OAuthTokenManager)
          {
            try
            {
              ((OAuthTokenManager)access).SaveTokenLocked();
              if (loader != null && loader is SqlMetadataCache)
              {
                loader.LoadKeys();
              }
            }
            catch (Exception ex)
            {
              // A failure is logged at level 2 and the walk continues, so RESET itself does not
              // fail here.
              this.Connection.LogEvent(2, LogEntry2.ExecOrigin, MessageCatalog.Format("Parameter: {0}", new object[] { "ResetOAuth failed. Error:" + StringUtil.GetMessage(ex) }), Array.Empty<object>());
            }
          }
        }
      }
      return new ResultSetBuilder(this.Connection, null).SetPageSize(0).GetResultSet();
    }
  }

  internal sealed class UseDatabaseExecutor : QueryExecutor
  {
    public UseDatabaseExecutor()
    {
    }

    protected internal override IResultSet ExecuteResult()
    {
      IDataAccess access = this.GetDataAccess();
      // Only relational data access can switch catalog; any other kind just logs that the query
      // was ignored.
      if (access is IRelationalDataAccess)
      {
        try
        {
          SqlUseStatement s = this.Parser.GetUseStatement();
          if (s != null)
          {
            ((IRelationalDataAccess)access).ChangeCatalog(s.GetDatabaseName());
          }
        }
        catch (ProviderError sql)
        {
          // A provider error while changing catalog is logged with the original SQL and swallowed,
          // so USE does not throw it.
          this.Host.LogEvent(0, LogEntry2.SqlMessage, "Query Ignored: \"{0}\". {1}", new object[] { this.Parser.GetOriginal(), ExceptionMessages.GetMessage(sql) });
        }
      }
      else
      {
        this.Host.LogEvent(0, LogEntry2.SqlMessage, "Query Ignored: \"{0}\". ", new object[] { this.Parser.GetOriginal() });
      }
      return new ResultSetBuilder(this.Connection, null).SetPageSize(0).GetResultSet();
    }
  }

  internal sealed class CacheabilityChecker : SqlModifier
  {
    /// <summary>
    /// Set once a cache or temporary table is seen and never reset, so one instance serves one
    /// check.
    /// </summary>
    private bool usesCacheTable;
    private bool hasAggregation;

    public CacheabilityChecker()
    {
    }

    public bool IsCacheable()
    {
      return !usesCacheTable && !hasAggregation;
    }

    protected override SqlTable Visit(SqlTable table)
    {
      // Nested query and nested join tables are not checked by name here, but the base visitor
      // still walks them.
      if (table != null && !table.IsNestedQueryTable() && !table.IsNestedJoinTable())
      {
        string name = table.GetName();
        if (SqlUtilities.IsCacheTable(name) || SqlUtilities.IsTempTable(name))
        {
          usesCacheTable = true;
          // Returns without calling the base visitor, so the walk goes no further into a table
          // once it is flagged.
          return table;
        }
      }
      return base.Visit(table);
    }

    protected override SqlColumn Visit(SqlColumn column)
    {
      // Only formula columns whose name is a known aggregation raise the flag, and such a column
      // is then not visited further.
      if (column is SqlFormulaColumn && SqlUtilities.IsKnownAggragation(((SqlFormulaColumn)column).GetColumnName()))
      {
        hasAggregation = true;
        return column;
      }
      return base.Visit(column);
    }
  }

}
