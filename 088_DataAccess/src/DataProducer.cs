/*
 * Reads row changes for one table out of a PostgreSQL logical replication slot, decoded by the
 * test_decoding or wal2json plugin, and serves them as result sets. CdcSourceBase reads the slot's
 * plugin once and peeks the slot to fix a begin and end xid per table, which it caches.
 * ExecuteReader then resolves the selected columns, finds the lsn of the begin xid and runs the
 * change query a subclass builds, handing the rows and a plugin-specific parser to SyncResultSet2.
 * BasicCdcSource only supplies those queries; TimestampedCdcSource also asks for commit times and
 * wraps the rows in CdcResultSet3, which stamps each change with its transaction's commit time and
 * adds synthetic _cdatasync_ columns. ExecuteNonQuery consumes slot changes older than five days
 * and drops the cached xids, so the next GetCdcInfo peeks the slot again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// Begin and end transaction ids fixed for one table by GetCdcInfo; both are "-1" when the slot
  /// held no changes at the time it was peeked.
  /// </summary>
  internal class CdcInfo
  {
    public string Schema;
    public string TableName;
    public string BeginXid;
    public string EndXid;
  }

  // Base Milestone CDC implementation
  internal abstract class CdcSourceBase: IDbCommandRunner
  {
    protected internal PostgreSqlDataAccess Database;
    /// <summary>
    /// Name of the logical replication slot; GetCdcInfo throws when it is null or empty, and it is
    /// quote-escaped before being spliced into every slot query.
    /// </summary>
    protected internal string SlotName;
    /// <summary>
    /// Filled from pg_replication_slots on the first GetCdcInfo call and then reused for the life
    /// of the instance; ConsumeOldChanges and the subclasses pick their SQL by comparing it with
    /// "test_decoding" and "wal2json".
    /// </summary>
    protected internal string DecodingPlugin;

    /// <summary>
    /// In the shown code this connection is used only to reach the logger in Log3.
    /// </summary>
    private EvdeFen.Sql.IDataConnection connection;
    /// <summary>
    /// Holds one CdcInfo per table, keyed by BuildCacheKey; an entry stays until ExecuteNonQuery
    /// removes it, so repeated calls for a table see the same begin and end xid.
    /// </summary>
    private ColumnIndex cdcInfoCache = new ColumnIndex();

    /// <summary>
    /// The plugin is not set here; it is read lazily in GetCdcInfo.
    /// </summary>
    public CdcSourceBase(PostgreSqlDataAccess a, string b, EvdeFen.Sql.IDataConnection e)
    {
      this.Database = a;
      this.SlotName = b;
      this.connection = e;
    }

    // To get the CDC info: begin xid, end xid
    public CdcInfo GetCdcInfo(string a, string b, string e)
    {
      // These locals are shared by the three queries below; each query's finally block closes
      // whatever it opened and swallows errors from Close.
      IResultSet resultSet = null;
      IDataStatement dataStatement = null;
      if (string.IsNullOrEmpty(this.SlotName))
      {
        throw new ProviderException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
      }
      /*
       * Get the plugin of logical replication slot, to
       * determine the decoding plugin using to query
       * milestone data.
      */
      if (this.DecodingPlugin == null)
      {
        try
        {
          // Only the first row is read; if the slot name matches no slot, DecodingPlugin stays
          // null and the emptiness check below throws.
          string sql = "select plugin from pg_replication_slots where slot_name = '" + EscapeLiteral(this.SlotName) + "'";
          dataStatement = this.Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
          resultSet = this.Database.ExecuteQuery(dataStatement, null, 8);
          if (resultSet.Next())
          {
            this.DecodingPlugin = (string) resultSet.GetValue(0);
          }
        }
        catch (Exception ex)
        {
          throw new ProviderException("[PGSQL CDC]", "Failed to get the plugin, error: "+StringUtil.sw(ex), ex);
        }
        finally
        {
          if (resultSet != null)
          {
            try
            {
              resultSet.Close();
            }
            catch (Exception ignored)
            {
            }
          }
          if (dataStatement != null)
          {
            try
            {
              dataStatement.Close();
            }
            catch (Exception ignored)
            {
            }
          }
        }
      }

      if (string.IsNullOrEmpty(this.DecodingPlugin))
      {
        throw new ProviderException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
      }
      // Only these two plugins have parsers and change queries; any other plugin is rejected here,
      // before any slot data is read.
      if (!StringUtil.Iq(this.DecodingPlugin, "test_decoding") && !StringUtil.Iq(this.DecodingPlugin, "wal2json"))
      {
        throw new ProviderException("[PGSQL CDC]", "Unsupported decoding plugin: " + this.DecodingPlugin);
      }
      /*
       * Construct a key, use it to cache the info to avoid
       * getting if again.
       */
      var key = BuildCacheKey(a, b, e);
      // On a cache hit none of the slot queries run and the stored begin and end xid are returned
      // unchanged.
      if (!this.cdcInfoCache.ContainsKey(key))
      {
        var cdcInfo = new CdcInfo();
        cdcInfo.Schema = b;
        cdcInfo.TableName = e;

        /*
         * Get the begin, there is not "get the first" feature,
         * so we use "peek", it won't consume the changes in slot.
        */
        try
        {
          // Peeking without limits decodes the slot from its start; with limit 1 the first
          // change's xid becomes the begin point, and nothing is consumed from the slot.
          string sql = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) limit 1";
          dataStatement = Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
          resultSet = Database.ExecuteQuery(dataStatement, null, 8);
          if (resultSet.Next())
          {
            cdcInfo.BeginXid = (string) resultSet.GetValue(0);
          }
        }
        catch (Exception ex)
        {
          throw new ProviderException("[PGSQL CDC]", "Failed to get the CDC info, error: "+StringUtil.sw(ex), ex);
        }
        finally
        {
          if (resultSet != null)
          {
            try
            {
              resultSet.Close();
            }
            catch (Exception ignored)
            {
            }
          }
          if (dataStatement != null)
          {
            try
            {
              dataStatement.Close();
            }
            catch (Exception ignored)
            {
            }
          }
        }

        /*
         * Get the end, this is a Milestone CDC implementation, which 
         * is not supporting dynamic begin xid or end xid, the data returned
         * is fixed, so just use it when query, not use pg_current_xact_id() to
         * get the max xid (PostgreSQL 13+), but get the maximum xid in slot, which
         * has been peeked it and can be determined as a fixed data.
        */
        try
        {
          // The end xid is the xid of the change with the highest lsn. Example: peeked changes
          // with xid 739 at lsn 0/1000 and xid 741 at lsn 0/1200 give begin 739 and end 741.
          if (!string.IsNullOrEmpty(cdcInfo.BeginXid))
          {
            string sql = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) order by lsn desc limit 1";
            dataStatement = Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
            resultSet = Database.ExecuteQuery(dataStatement, null, 8);
            if (resultSet.Next())
            {
              cdcInfo.EndXid = (string) resultSet.GetValue(0);
            }
          }
          else
          {
            // An empty slot stores "-1" for both ends; ExecuteScalar and ConsumeOldChanges treat a
            // "-1" value as nothing to read.
            cdcInfo.BeginXid = "-1";
            cdcInfo.EndXid = cdcInfo.BeginXid;
          }
        }
        catch (Exception ex)
        {
          throw new ProviderException("[PGSQL CDC]", "Failed to get the CDC info, error: "+StringUtil.sw(ex), ex);
        }
        finally
        {
          if (resultSet != null)
          {
            try
            {
              resultSet.Close();
            }
            catch (Exception ignored)
            {
            }
          }
          if (dataStatement != null)
          {
            try
            {
              dataStatement.Close();
            }
            catch (Exception ignored)
            {
            }
          }
        }
        // Cache it
        this.Log3("Query CDC information completed. Begin xid: " + cdcInfo.BeginXid + ", End xid: " + cdcInfo.EndXid, (int) RealDbDataAccess.api);
        // The entry is stored only after both queries succeed; a failure throws before this line,
        // so the next call starts over.
        cdcInfoCache.Y(key, cdcInfo);
      }
      return (CdcInfo) this.cdcInfoCache.T(key);
    }

    /// <summary>
    /// Accepts a parameter without storing it; ResetState below is likewise empty.
    /// </summary>
    public void AddParameterValue(ItemList2<Object> a, Object b)
    {}

    // 获取开始点
    public string BuildCommandText(string a, string b, string e)
    {
      // Returns the cached begin xid for the table, peeking the slot only on the first call for
      // that key.
      return this.GetCdcInfo(a, b, e).BeginXid;
    }

    // 获取结束点
    public string BuildSelectText(string a, string b, string e)
    {
      // Returns the cached end xid, sharing the cache entry with BuildCommandText.
      return this.GetCdcInfo(a, b, e).EndXid;
    }

    public string BuildInsertText(string a, string b, string e)
    {
      // The column name "xid" is returned whatever the arguments are.
      return "xid";
    }

    // 查询CDC记录
    public virtual IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b)
    {
      // The statement must carry a parsed SELECT; its table is read here.
      SqlTable sqlTable = a.GetQuery().GetQuery().GetSelect().GetTable();
      // 枚举全部列
      ColumnInfo[] columns = this.Database.GetColumns(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), null);
      // A table with no columns in the catalog is treated as missing and stops the read.
      if (columns == null || columns.Length == 0)
        throw new ProviderException("[PGSQL CDC]", "All columns can not be found in source." + sqlTable.GetFullName());
      // 更新查询时表名，当表名大小写不一致，减少查询结果为空将导致默认开始点缺失的问题
      sqlTable = new SqlTable(columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName());
      // Because BuildCacheKey lowercases every part, this lookup shares its cache entry with calls
      // that spell the table in another letter case.
      CdcInfo var = this.GetCdcInfo(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
      // 查询目标列
      ColumnInfo[] array = null;
      SqlCollection<SqlColumn> columns2 = a.GetQuery().GetQuery().GetSelect().GetColumns();
      // When the SELECT lists no columns, array stays null; a lone wildcard selects every catalog
      // column in catalog order.
      if (columns2 != null && columns2.Size() > 0)
      {
        if (columns2.Size() == 1 && columns2.Get(0) is SqlWildcardColumn)
        {
          array = columns;
        }
        else
        {
          // Each listed column is matched by name against the catalog columns; a name with no
          // match leaves a null entry in array at that position.
          array = new ColumnInfo[columns2.Size()];
          for (int i = 0; i < array.Length; i++)
          {
            SqlColumn sqlColumn = columns2.Get(i);
            if (sqlColumn is SqlWildcardColumn)
            {
              throw new ProviderException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + sqlTable.GetFullName());
            }
            string columnName = sqlColumn.GetColumnName();
            foreach (ColumnInfo columnInfo in columns)
            {
              if (StringUtil.Iq(columnInfo.GetColumnName(), columnName))
              {
                array[i] = columnInfo;
                break;
              }
            }
          }
        }
      }
      string begin = null;
      // A non-empty first parameter overrides the cached begin xid, so a caller can resume from
      // its own milestone; a missing, null or empty one falls back to the begin point peeked in
      // GetCdcInfo.
      if (b == null || b.Size() == 0 || b.Get(0) == null || string.IsNullOrEmpty((string) b.Get(0).GetOriginalValue()))
      {
        begin = var.BeginXid;
      }
      else
      {
        begin = (string)b.Get(0).GetOriginalValue();
      }
      // In this case the result set is built with no statement, rows or parser.
      if (var.BeginXid == null || a == null || a.GetQuery() == null || a.GetQuery().GetQuery() == null || a.GetQuery().GetQuery().GetSelect() == null)
      {
        return new SyncResultSet2(array, columns, null, null, null);
      }

      string sql = null;

      /*
       * Get the LSN of the xid.
      */
      string targetLSN = null;
      IResultSet resultSet = null;
      IDataStatement dataStatement = null;
      try
      {
        // The lsn is taken from the last change of the begin transaction, the highest lsn with
        // that xid. If no change has that xid, for example when begin is "-1", targetLSN stays
        // null and the change query runs without an lsn bound.
        string sql1 = "select lsn from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) where xid='" + EscapeLiteral(begin) + "' order by lsn desc limit 1";
        dataStatement = Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql1), 1));
        resultSet = Database.ExecuteQuery(dataStatement, null, 8);
        if (resultSet.Next())
        {
          targetLSN = (string) resultSet.GetValue(0);
        }
      }
      catch (Exception e)
      {
        throw new ProviderException("[PGSQL CDC]", "Failed to get the log lsn, error: "+StringUtil.sw(e), e);
      }
      finally
      {
        if (resultSet != null)
        {
          try
          {
            resultSet.Close();
          }
          catch (Exception ignored)
          {
          }
        }
        if (dataStatement != null)
        {
          try
          {
            dataStatement.Close();
          }
          catch (Exception ignored)
          {
          }
        }
      }

      ChangeLogParser recordReader = null;
      // DecodingPlugin was checked in GetCdcInfo above, so one of these two branches sets sql.
      if (StringUtil.Iq(this.DecodingPlugin, "test_decoding"))
      {
        // Peek the changes since begin, and build a parser which aims to get the change time
        sql = BuildChangesQuery(SlotName, sqlTable, this.DecodingPlugin, targetLSN);
        // The parser is given the length of the "table <quoted name>: " prefix that the
        // test_decoding query filters on.
        recordReader = new TestDecodingParser(("table " + GetFullTableName(sqlTable) + ": ").Length);
      }
      else if (StringUtil.Iq(this.DecodingPlugin, "wal2json"))
      {
        // Peek the changes since begin, and build a parser which aims to get the change time
        sql = BuildChangesQuery(SlotName, sqlTable, this.DecodingPlugin, targetLSN);
        recordReader = new Wal2JsonParser();
      }
      this.Log3("Use plugin: " + DecodingPlugin, (int) RealDbDataAccess.columnLogLevel);
      // Query the changes, and decode the data.
      try
      {
        dataStatement = Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
        // On success the statement and result set are not closed here; they are passed to
        // SyncResultSet2 together with the parser and both column arrays.
        resultSet = Database.ExecuteQuery(dataStatement, null, 0);
        return new SyncResultSet2(array, columns, dataStatement, resultSet, recordReader);
      }
      catch (Exception e)
      {
        // Anything opened before the failure is closed here, since no result set takes it over.
        if (resultSet != null)
        {
          try
          {
            resultSet.Close();
          }
          catch (Exception ignored)
          {
          }
        }
        if (dataStatement != null)
        {
          try
          {
            dataStatement.Close();
          }
          catch (Exception ignored)
          {
          }
        }
        throw new ProviderException("[PGSQL CDC]", "Failed to execute CDC replication, error: "+StringUtil.sw(e), e);
      }
    }

    /// <summary>
    /// Subclasses return the SQL that peeks the slot's changes for one table: p0 is the slot name,
    /// p1 the table, p2 the plugin name and p3 the start lsn, which may be null or empty.
    /// </summary>
    protected internal abstract string BuildChangesQuery(string p0, SqlTable p1, string p2, string p3);

    // 根据milestone丢弃消耗csdata数据
    public void ExecuteNonQuery(string a, string b, string e, Object f)
    {
      /*
       * Query the date more than 5 days ago from log table,
       * and get its LSN, then consume the data before it,
       * to reduce the data which is merged by CSData and avoid
       * disk space exhaustion.
      */
      ConsumeOldChanges(f);
      // Dropping the cache entry makes the next GetCdcInfo for this table peek new begin and end
      // xids once the consumed changes are gone.
      var key = BuildCacheKey(a, b, e);
      if (this.cdcInfoCache.ContainsKey(key))
      {
        this.cdcInfoCache.Remove(key);
      }
    }

    /// <summary>
    /// Fixed answers: the source always reports itself connected and in a transaction, and CanRetry
    /// always reports false.
    /// </summary>
    public bool IsConnected()
    {
      return true;
    }

    public bool IsInTransaction()
    {
      return true;
    }

    public bool CanRetry()
    {
      return false;
    }

    // 对比数据源数据是否可增量抽取
    public int ExecuteScalar(string a, string b, string e, Object f)
    {
      // The result is one of three RealDbDataAccess values: paramOutput when no milestone f is
      // given, paramInOut when the slot was empty at peek time, and paramInput when f is "-1" or
      // StringUtil.Kh of the begin xid minus StringUtil.Kh of f is at most 1; any other case
      // returns paramOutput.
      if (f == null)
      {
        return (int) RealDbDataAccess.paramOutput;
      }
      // This peeks the slot on a cache miss, so the check can run slot queries.
      string text = this.BuildCommandText(a, b, e);
      if (text.Equals("-1"))
      {
        return (int) RealDbDataAccess.paramInOut;
      }

      if (f.Equals("-1") || StringUtil.Kh(text, 0) - StringUtil.Kh((string) f, 0) <= 1)
      {
        return (int) RealDbDataAccess.paramInput;
      }
      return (int) RealDbDataAccess.paramOutput;
    }

    public void ResetState()
    {}

    protected internal string GetFullTableName(SqlTable a)
    {
      // The catalog is dropped so the quoted name is schema-qualified only, the form the
      // test_decoding LIKE filters are built from.
      var b = new SqlTable((string) null, a.GetSchema(), a.GetName());
      return this.Database.GetQuotedTableName(b);
    }

    protected internal static string EscapeLiteral(string value)
    {
      // Doubles each single quote so the value can sit inside a SQL string literal; for example
      // O'Brien becomes O''Brien. Null stays null.
      return value == null ? null : value.Replace("'", "''");
    }

    // 生成唯一key
    private string BuildCacheKey(string a, string b, string e)
    {
      // Empty catalog and schema parts are skipped and every part is lowercased, so (null,
      // "Public", "Orders") gives "public.orders"; the table name must not be null.
      var buffer = new TextBuffer();
      if (!string.IsNullOrEmpty(a))
      {
        buffer.Append(a.ToLower()).Append(".");
      }
      if (!string.IsNullOrEmpty(b))
      {
        buffer.Append(b.ToLower()).Append(".");
      }
      buffer.Append(e.ToLower());
      return buffer.ToString();
    }

    private void ConsumeOldChanges(object a)
    {

      // A missing, empty or "-1" milestone skips the cleanup entirely, and nothing is consumed
      // from the slot.
      if (a == null)
      {
        return;
      }
      string text = (string) a;
      if (text.Equals("") || text.Equals("-1"))
      {
        return;
      }

      string lsn = null;
      IDataStatement dataStatement = null;
      IResultSet dataStatement2 = null;
      try
      {
        string sql = null;
        /*
         * Default to drop changes 5 days ago, if back-process data
         * ummissionally, will cause CSData storage expanding. Take 5
         * days for example, assume sync once a day, we only left one
         * day sync data in log, data number more than 2 days,
         * we will clean the 3 days ago data.
         */
        if (StringUtil.Iq(this.DecodingPlugin, "test_decoding"))
        {
          // The test_decoding branch pulls the commit time out of COMMIT rows with a regex,
          // compares it as text with the current time minus five days cast to varchar, and keeps
          // the newest matching commit's lsn.
          sql = "SET quote_all_identifiers TO ON;" +
                "SELECT lsn, xid, timestamp FROM " +
                "(SELECT lsn, xid, SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) ([0-9]|0[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') " +
                "AS timestamp " +
                "FROM pg_logical_slot_peek_changes('" + EscapeLiteral(this.SlotName) + "', NULL, NULL, 'include-timestamp', 'true') " +
                "WHERE data LIKE 'COMMIT%') AS S " +
                "WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar ORDER BY lsn desc limit 1;";
        }
        else if (StringUtil.Iq(this.DecodingPlugin, "wal2json"))
        {
          // wal2json output carries a "timestamp" field in its JSON text, so every peeked row is
          // searched rather than only COMMIT rows; the same five-day text comparison and
          // newest-lsn ordering apply.
          sql = "SELECT lsn, xid, timestamp FROM " +
                "(SELECT lsn, xid, SUBSTRING(data, '\"timestamp\":\"(\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) ([0-9]|0[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') " +
                "AS timestamp " +
                "FROM pg_logical_slot_peek_changes('" + EscapeLiteral(this.SlotName) + "', NULL, NULL, 'include-timestamp', 'true')) AS S " +
                "WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar ORDER BY lsn desc limit 1;";
        }
        dataStatement = Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
        dataStatement2 = Database.ExecuteQuery(dataStatement, null, 8);
        if (dataStatement2.Next())
        {
          lsn = (string) dataStatement2.GetValue(0);
        }
      }
      catch (Exception e)
      {
        // A failure to find the cutoff propagates out of ExecuteNonQuery before the cache entry is
        // removed.
        throw new ProviderException("[PGSQL CDC]", "Failed to query changes older than 5 days, error: "+StringUtil.sw(e), e);
      }
      finally
      {
        if (dataStatement2 != null)
        {
          try
          {
            dataStatement2.Close();
          }
          catch (Exception ignored)
          {
          }
        }
        if (dataStatement != null)
        {
          try
          {
            dataStatement.Close();
          }
          catch (Exception ignored)
          {
          }
        }
      }
      // No change older than five days means there is nothing to consume.
      if (lsn == null)
      {
        return;
      }

      // 查询开始点后log对应记录，以此达到消耗slot记录的目的.
      try
      {
        // Unlike peek, pg_logical_slot_get_changes removes what it decodes from the slot; passing
        // the cutoff lsn as its upto limit consumes the changes up to that point, and the returned
        // row is read only to drive the call.
        string sql2 = "select lsn from pg_logical_slot_get_changes('" + EscapeLiteral(this.SlotName) + "', '" + EscapeLiteral(lsn) + "', NULL) order by lsn desc limit 1";
        dataStatement = Database.CreateStatement(new SQLQuery(SqlParser.Parse(sql2), 1));
        dataStatement2 = Database.ExecuteQuery(dataStatement, null, 8);
        if (dataStatement2.Next())
        {
          string text2 = (string) dataStatement2.GetValue(0);
        }
      }
      catch (Exception e)
      {
        // A failure here is only logged, so ExecuteNonQuery still goes on to remove the cache
        // entry.
        Log3("Failed to consume slot changes, error: "+StringUtil.sw(e), (int) RealDbDataAccess.columnLogLevel);
      }
      finally
      {
        if (dataStatement2 != null)
        {
          try
          {
            dataStatement2.Close();
          }
          catch (Exception ignored)
          {
          }
        }
        if (dataStatement != null)
        {
          try
          {
            dataStatement.Close();
          }
          catch (Exception ignored)
          {
          }
        }
      }
    }

    public void Log3(string a, int b)
    {
      // Without a connection or logger the message is dropped.
      if (this.connection != null && this.connection.GetLogger() != null)
      {
        this.connection.GetLogger().Log(b, (ILogModule) LogEntry2.Blank.WithPayload("[PGSQL CDC]"), a, Array.Empty<object>());
      }
    }
  }

  // MilestoneCDC基础实现
  internal class BasicCdcSource: CdcSourceBase
  {
    public BasicCdcSource(PostgreSqlDataAccess a, string b, EvdeFen.Sql.IDataConnection e): base(a, b, e)
    {}

    /// <summary>
    /// For test_decoding only rows whose data starts with the table prefix are kept, so BEGIN and
    /// COMMIT rows never reach the parser, and a non-empty lsn bound keeps changes from that lsn
    /// on. For wal2json the add-tables option limits output to schema.name and the bound is
    /// exclusive. Example: with lsn 0/1200 the test_decoding query keeps the change at 0/1200
    /// itself while the wal2json query starts after it.
    /// </summary>
    protected internal override string BuildChangesQuery(string a, SqlTable b, string e, string f)
    {
      if (StringUtil.Iq(e, "test_decoding"))
      {
        // Decode per table, to get the change time
        string text = "table " + GetFullTableName(b) + ": ";
        /*
         * If from is not null, use from to filter, otherwise
         * we can not compare the changes peeked from 'end xid'
         * do not have 'begin xid', need additional logics,
         * so use lsn to compare, that is more useful for binary search.
        */
        return
            string.IsNullOrEmpty(f)
                 ? StringUtil.YR(
                    "SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'"
                    , new string[] { EscapeLiteral(a), EscapeLiteral(text) })
                 : StringUtil.YR(
                    "SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn >= '{1}' and data like '{2}%'"
                    , new string[] { EscapeLiteral(a), EscapeLiteral(f), EscapeLiteral(text) });
      }
      if (StringUtil.Iq(e, "wal2json"))
      {
        // Decode per table, to get the change time
        return
            string.IsNullOrEmpty(f) ?
                    StringUtil.YR("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')",
                            new string[] { EscapeLiteral(a), EscapeLiteral(b.GetSchema() + "." + b.GetName()) })
                    :
                    StringUtil.YR("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'",
                            new string[] { EscapeLiteral(a), EscapeLiteral(b.GetSchema() + "." + b.GetName()), EscapeLiteral(f) });
      }

      // Any other plugin name is rejected here as well as in GetCdcInfo.
      throw new ProviderException("[PGSQL CDC]", "Unsupported decoding plugin: " + e);
    }
  }

  // Milestone TCDC实现
  internal class TimestampedCdcSource: CdcSourceBase
  {
    /// <summary>
    /// When versionMode is off, makes CdcResultSet3 add _cdatasync_active, _cdatasync_start,
    /// _cdatasync_end, _cdatasync_operation and _cdatasync_version columns.
    /// </summary>
    private bool exposeExtraColumns;
    /// <summary>
    /// Takes precedence over exposeExtraColumns in CdcResultSet3.GetMetadata, giving the
    /// _cdatasync_start, _cdatasync_operation and _cdatasync_version columns.
    /// </summary>
    private bool versionMode;

    public TimestampedCdcSource(PostgreSqlDataAccess a, string b, EvdeFen.Sql.IDataConnection e, bool f, bool g): base(a, b, e)
    {
      exposeExtraColumns = f;
      this.versionMode = g;
    }

    /// <summary>
    /// The base reader's result is cast to SyncResultSet2, which the base ExecuteReader returns on
    /// every path, and wrapped so each row gets its commit time and the synthetic columns.
    /// </summary>
    public override IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b)
    {
      return new CdcResultSet3((SyncResultSet2) base.ExecuteReader(a, b), exposeExtraColumns, this.versionMode);
    }

    /// <summary>
    /// Unlike BasicCdcSource, the test_decoding query also keeps rows starting with "COMMIT " and
    /// sets include-timestamp, so CdcResultSet3 can read each transaction's commit time; both
    /// plugins use an exclusive lsn bound here.
    /// </summary>
    protected internal override string BuildChangesQuery(string a, SqlTable b, string e, string f)
    {
      if (StringUtil.Iq(e, "test_decoding"))
      {
        // Decode per table, to get the change time
        string text = "table " + GetFullTableName(b) + ": ";
        /*
         * If from is not null, use it to filter, otherwise
         * we can not compare the changes peeked from 'end xid'
         * do not have 'begin xid', need additional logics,
         * so use lsn to compare, that is more useful for Binary Search.
        */
        return
            string.IsNullOrEmpty(f) ?
                StringUtil.YR("SET quote_all_identifiers TO ON;" +
                        "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where data like '{1}%' or data like '{2}%'", new string[] { EscapeLiteral(a), EscapeLiteral(text), "COMMIT " }) :
                StringUtil.YR("SET quote_all_identifiers TO ON;" +
                         "select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where lsn > '{1}' and (data like '{2}%' or data like '{3}%')", new string[] { EscapeLiteral(a), EscapeLiteral(f), EscapeLiteral(text), "COMMIT " });
      }
      if (StringUtil.Iq(e, "wal2json"))
      {
        // Decode per table, to get the change time, value of include-timestamp should be 'on' or 'true'.
        return
            string.IsNullOrEmpty(f) ?
                    StringUtil.YR("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on')",
                            new string[] { EscapeLiteral(a), EscapeLiteral(b.GetSchema() + "." + b.GetName()) })
                    :
                    StringUtil.YR("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on') where lsn > '{2}'",
                            new string[] { EscapeLiteral(a), EscapeLiteral(b.GetSchema() + "." + b.GetName()), EscapeLiteral(f) });
      }
      throw new ProviderException("[PGSQL CDC]", "Unsupported decoding plugin: " + e);
    }
  }

  /*
   Milestone CDC 结果集， 目前仅支持唯一数据表情况下的数据抽取
  */
  internal sealed class CdcResultSet3: IResultSet
  {
    /// <summary>
    /// Built once by GetMetadata; GetValue(int) reads type codes from it, so GetMetadata must run
    /// before that overload is used.
    /// </summary>
    private MetaInfo[] metadata = null;
    private SyncResultSet2 source;
    // 控制是否暴露额外增加的同步字段
    private bool exposeExtraColumns;
    private bool versionMode;
    /// <summary>
    /// The row GetValue reads; before the first successful Next it is null and every column reads
    /// as null.
    /// </summary>
    private ChangeRecord currentRecord = null;
    /// <summary>
    /// test_decoding changes waiting for their transaction's COMMIT row, kept in slot order.
    /// </summary>
    private Queue<ChangeRecord> pendingRecords = new Queue<ChangeRecord>();
    /// <summary>
    /// Maps a result column position to a position in the source row values; filled by GetMetadata.
    /// </summary>
    private int[] ordinalMap;
    /// <summary>
    /// Commit time from the last COMMIT row (test_decoding) or parsed row (wal2json); it persists
    /// across calls and is stamped on each returned record.
    /// </summary>
    private string commitTimestamp;
    /// <summary>
    /// Positions of the synthetic columns, set by GetMetadata; -1 means the column is absent in the
    /// current mode.
    /// </summary>
    internal int ActiveIndex;
    internal int StartIndex;
    internal int EndIndex;
    internal int OperationIndex;
    internal int VersionIndex;

    public CdcResultSet3(SyncResultSet2 b, bool d, bool e)
    {
      source = b;
      this.ActiveIndex = -1;
      this.StartIndex = -1;
      this.EndIndex = -1;
      this.OperationIndex = -1;
      this.VersionIndex = -1;
      this.commitTimestamp = null;
      this.exposeExtraColumns = d;
      this.versionMode = e;
    }

    /// <summary>
    /// Navigation, closing, row counts and page watchers are passed straight to the wrapped
    /// SyncResultSet2; Previous and Absolute move only the source, not the queue or currentRecord.
    /// </summary>
    public bool Previous()
    {
      return source.Previous();
    }

    /*
     解析 pg_logical_slot_peek_changes 返回的全部记录。
     wal2json：每条记录直接返回，并使用解析器读取的提交时间。
     test_decoding：变更记录先存入队列，读到 COMMIT 记录时解析其中的提交时间，
     然后依次返回队列中的记录，并设置该时间。记录如下:
       BEGIN 739
       表变更详情1
       表变更详情2
       COMMIT 739 (at 2022-08-12 13:12:01.979023-04)
     */
    public bool Next()
    {
      // Read from queue, if has data.
      if (pendingRecords != null && pendingRecords.Count != 0)
      {
        // Change record queue:
        currentRecord = pendingRecords.Dequeue();
        // Use the cache timestamp
        currentRecord.sourceName = commitTimestamp;
        return true;
      }
      /*
       * While is not data row, continue read until the result
       * row match pattern or last row was read.
      */
      while (source.Next())
      {
        // wal2json rows carry their commit time in the parser's state, so each row is returned at
        // once without queuing.
        if (source.changeParser is Wal2JsonParser)
        {
          currentRecord = source.CurrentRow;
          // Use the commit timestamp read by the parser
          commitTimestamp = ((Wal2JsonParser) source.changeParser).commitTimestamp;
          // Add commit timestamp.
          currentRecord.sourceName = commitTimestamp;
          return true;
        }

        // Rows with any other operation code, such as BEGIN, are skipped.
        if (source.changeParser is TestDecodingParser)
        {
          /*
           * For test_decoding, account the COMMIT record, it deem
           * as a transaction end, and the end record contains change time.
           * Get the change time, and cache it.
          */
          if (source.CurrentRow.operation == 4)
          {
            // Operation 4 is the COMMIT row; its time is read before draining so every queued
            // change of that transaction gets the same value.
            commitTimestamp = ReadCommitTimestamp();
            // Return the queued records with the commit time.
            if (pendingRecords != null && pendingRecords.Count != 0)
            {
              // Change record queue:
              currentRecord = pendingRecords.Dequeue();
              // Use the cache timestamp
              currentRecord.sourceName = commitTimestamp;
              // Only the first queued change is returned here; the rest leave the queue at the top
              // of later calls before the source is read again. A COMMIT with nothing queued, such
              // as one for a transaction without changes to this table, lets the loop continue.
              return true;
            }
          }
          else if (source.CurrentRow.operation == 0 || source.CurrentRow.operation == 1 || source.CurrentRow.operation == 2)
          {
            /*
             * Cache the record until the COMMIT record gives its change time.
             * 0 : INSERT, 1 : UPDATE, 2 : DELETE.
             *
             * Add to queue:
            */
            pendingRecords.Enqueue(source.CurrentRow);
          }
        }
      }
      // Reaching the end of the source returns false even if changes are still queued with no
      // COMMIT row after them.
      return false;
    }

    // 读取提交时间
    public string ReadCommitTimestamp()
    {
      // The raw xid column of the underlying result set is stored in source.tableName and compared
      // with the xid the parser put in the current row; only on a match is the raw data column
      // parsed, otherwise null becomes the commit time.
      if (source.changeParser is TestDecodingParser)
      {
        source.tableName = (string) source.sourceResultSet.GetValue(source.xidOrdinal);
        if (StringUtil.Iq(source.tableName, (string) this.source.CurrentRow.values[source.xidIndex]))
        {
          string data = (string) this.source.sourceResultSet.GetValue(source.dataOrdinal);
          return ParseCommitTime(data);
        }
      }
      return null;
    }

    /*
    * COMMIT 739 (at 2022-08-12 13:12:01.979023-04)
    *
    * We take COMMIT row timestamp = 2022-08-12 13:12:01.979023-04
    */
    /// <summary>
    /// Fetch the timestamp from raw row.
    /// </summary>
    private string ParseCommitTime(string str)
    {
      // The prefix of end record
      string prefix = "COMMIT ";
      string timestamp = null;
      /*
       * bracketStart : 控制括号解析
       * bracketEnd : 内层括号解析
       * isStart : 截取开关
      */
      bool bracketStart = false;
      bool bracketEnd = false;
      bool isStart = false;
      TextBuffer temp = new TextBuffer();
      try
      {
        // The loop runs one step past the end with a space as sentinel so the text can close.
        // Trace for "COMMIT 739 (at 2022-08-12 13:12:01.979023-04)": scanning starts after "COMMIT
        // ", '(' sets bracketStart, the space after "at" sets bracketEnd, date, space and time are
        // appended, ')' sets isStart, and the sentinel stores "2022-08-12 13:12:01.979023-04".
        // Without a closing bracket the result is null.
        for (int i = prefix.Length; i < str.Length + 1; i++)
        {
          char ch = (i < str.Length) ? str[i] : ' ';
          if (ch == '(')
          {
            if (!bracketStart && !bracketEnd)
            {
              bracketStart = !bracketStart;
            }
          }
          else if (ch == ')')
          {
            bracketEnd = !bracketEnd;
            bracketStart = !bracketStart;
            isStart = !isStart;
          }
          else if (ch == ' ' && isStart)
          { // Termiate mark.
            timestamp = temp.ToString();
          }
          else if (bracketStart)
          {
            if (bracketEnd)
            {
              temp.Append(ch);
            }
            if (ch == ' ' && !bracketEnd)
            { // The split between date and time
              bracketEnd = !bracketEnd;
            }
          }
        }
        return timestamp;
      }
      catch (Exception e)
      {
        // Any exception, for example from a null data string, is wrapped together with the raw
        // value.
        throw new ProviderException("[TestDecoding]", "Failed to parse change time, raw value: " + str, e);
      }
    }

    public bool Absolute(int b)
    {
      return source.Absolute(b);
    }

    public void Close()
    {
      source.Close();
    }

    // 元数据返回，用于确定字段类型
    public ColumnInfo[] GetMetadata()
    {
      // Built on the first call and reused afterwards.
      if (metadata == null)
      {
        var array = source.GetMetadata();
        string catalogName = array[0].GetCatalogName();
        string schemaName = array[0].GetSchemaName();
        string tableName = array[0].GetTableName();

        int num;
        int num2;
        // The last source column is not copied, so the totals are the copied columns plus 3
        // synthetic ones (versionMode), plus 5 (exposeExtraColumns) or plus 3 (neither), that is
        // array.Length + 2 or + 4.
        if (this.versionMode)
        {
          num = array.Length + 2;
          num2 = array.Length + 2;
        }
        else if (this.exposeExtraColumns)
        {
          num = array.Length + 4;
          num2 = array.Length + 4;
        }
        else
        {
          num = array.Length + 2;
          num2 = array.Length + 2;
        }

        var array2 = new MetaInfo[num];
        ordinalMap = new int[num2];
        // orderdIndex tracks the highest ordinal seen, starting at the first column's, and the
        // synthetic columns are placed right after it both as array positions and as ordinals;
        // this fills array2 exactly when source ordinals run 0, 1, 2 and so on.
        int orderdIndex = array[0].GetOrdinal();
        if (this.versionMode)
        {
          /*
           * Column xid is synthetic, we get the column index,
           * and fetch its value to substitute the value of
           * pseudo column(like _cdatasync_version).
          */
          this.VersionIndex = num - 1;
          // Example: four source columns with ordinals 0 to 3 give num 6; columns 0 to 2 are
          // copied, orderdIndex ends at 2, so StartIndex is 3, OperationIndex 4 and VersionIndex
          // 5.
          for (int i = 0; i < array.Length - 1; i++)
          {
            array2[i] = new MetaInfo(array[i].GetOrdinal(), array[i].GetCatalogName(), array[i].GetSchemaName(), array[i].GetTableName(), array[i].GetTableName(), array[i].GetColumnName(), array[i].GetColumnName(), array[i].GetDataType(), array[i].GetBinaryDataType(), array[i].GetColumnSize(), array[i].GetPrecision(), array[i].GetScale(), false, false, false, true, false, false, false, array[i].GetDescription(), array[i].GetReference(), InfoUtilities.GetExtraInfo(array[i]));
            orderdIndex = ((array[i].GetOrdinal() > orderdIndex) ? array[i].GetOrdinal() : orderdIndex);
            ordinalMap[i] = orderdIndex;
            if (StringUtil.Iq(array2[i].GetColumnName(), "xid"))
            {
              // The version column's metadata ordinal becomes the position of the copied column
              // named xid; if there is none it stays 0.
              ordinalMap[this.VersionIndex] = i;
            }
          }
          this.StartIndex = orderdIndex + 1;
          ordinalMap[this.StartIndex] = orderdIndex + 1;
          this.OperationIndex = orderdIndex + 2;
          ordinalMap[this.OperationIndex] = orderdIndex + 2;

          array2[this.StartIndex] = new MetaInfo(ordinalMap[this.StartIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
          array2[this.OperationIndex] = new MetaInfo(ordinalMap[this.OperationIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
          array2[this.VersionIndex] = new MetaInfo(ordinalMap[this.VersionIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);

          metadata = array2;
        }
        else if (this.exposeExtraColumns)
        {
          /*
           * Column xid is synthetic, we get the column index,
           * and fetch its value to substitute the value of
           * pseudo column(like _cdatasync_version).
          */
          this.VersionIndex = num - 1;
          // With the same four source columns num is 8: ActiveIndex 3, StartIndex 4, EndIndex 5,
          // OperationIndex 6 and VersionIndex 7.
          for (int i = 0; i < array.Length - 1; i++)
          {
            array2[i] = new MetaInfo(array[i].GetOrdinal(), array[i].GetCatalogName(), array[i].GetSchemaName(), array[i].GetTableName(), array[i].GetTableName(), array[i].GetColumnName(), array[i].GetColumnName(), array[i].GetDataType(), array[i].GetBinaryDataType(), array[i].GetColumnSize(), array[i].GetPrecision(), array[i].GetScale(), false, false, false, true, false, false, false, array[i].GetDescription(), array[i].GetReference(), InfoUtilities.GetExtraInfo(array[i]));
            orderdIndex = ((array[i].GetOrdinal() > orderdIndex) ? array[i].GetOrdinal() : orderdIndex);
            ordinalMap[i] = orderdIndex;
            if (StringUtil.Iq(array2[i].GetColumnName(), "xid"))
            {
              ordinalMap[this.VersionIndex] = i;
            }
          }
          this.ActiveIndex = orderdIndex + 1;
          ordinalMap[this.ActiveIndex] = orderdIndex + 1;
          this.StartIndex = orderdIndex + 2;
          ordinalMap[this.StartIndex] = orderdIndex + 2;
          EndIndex = orderdIndex + 3;
          ordinalMap[EndIndex] = orderdIndex + 3;
          OperationIndex = orderdIndex + 4;
          ordinalMap[OperationIndex] = orderdIndex + 4;

          array2[this.ActiveIndex] = new MetaInfo(ordinalMap[this.ActiveIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
          array2[this.StartIndex] = new MetaInfo(ordinalMap[this.StartIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
          array2[this.EndIndex] = new MetaInfo(ordinalMap[this.EndIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
          array2[this.OperationIndex] = new MetaInfo(ordinalMap[this.OperationIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
          array2[this.VersionIndex] = new MetaInfo(ordinalMap[this.VersionIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
          
          metadata = array2;
        }
        else
        {
          // Here four source columns give num 6: ActiveIndex 3, StartIndex 4 and EndIndex 5, while
          // VersionIndex and OperationIndex stay -1.
          for (int i = 0; i < array.Length - 1; i++)
          {
            array2[i] = new MetaInfo(array[i].GetOrdinal(), array[i].GetCatalogName(), array[i].GetSchemaName(), array[i].GetTableName(), array[i].GetTableName(), array[i].GetColumnName(), array[i].GetColumnName(), array[i].GetDataType(), array[i].GetBinaryDataType(), array[i].GetColumnSize(), array[i].GetPrecision(), array[i].GetScale(), false, false, false, true, false, false, false, array[i].GetDescription(), array[i].GetReference(), InfoUtilities.GetExtraInfo(array[i]));
            orderdIndex = ((array[i].GetOrdinal() > orderdIndex) ? array[i].GetOrdinal() : orderdIndex);
            ordinalMap[i] = orderdIndex;
          }
          this.ActiveIndex = orderdIndex + 1;
          ordinalMap[this.ActiveIndex] = orderdIndex + 1;
          this.StartIndex = orderdIndex + 2;
          ordinalMap[this.StartIndex] = orderdIndex + 2;
          EndIndex = orderdIndex + 3;
          ordinalMap[EndIndex] = orderdIndex + 3;

          array2[this.ActiveIndex] = new MetaInfo(ordinalMap[this.ActiveIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
          array2[this.StartIndex] = new MetaInfo(ordinalMap[this.StartIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
          array2[this.EndIndex] = new MetaInfo(ordinalMap[this.EndIndex], catalogName, schemaName, tableName, tableName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);

          metadata = array2;
        }
      }
      return metadata;
    }

    public object GetValue(int b)
    {
      // Uses the type code stored in metadata, so GetMetadata must have been called first.
      return GetValue(b, metadata[b].GetDataType());
    }

    public object GetValue(int b, int d)
    {
      if (currentRecord == null)
      {
        return null;
      }
      // Synthetic columns are answered before the type switch: active is the negation of the
      // parser's deleted flag, start is the commit time converted to a date-time, and end is
      // always null.
      if (b == this.ActiveIndex)
      {
        return !(bool) currentRecord.values[source.deletedFlagIndex];
      }
      if (b == this.StartIndex)
      {
        return source.converter.GetValueAsMIRORELDateTime(currentRecord.sourceName, null);
      }
      if (b == this.EndIndex)
      {
        return null;
      }
      // Both the version column and the source's own xid position return the raw xid value.
      if (b == this.VersionIndex || b == source.xidIndex)
      {
        return currentRecord.values[source.xidIndex];
      }
      if (b == this.OperationIndex)
      {
        // Operation codes 0, 1 and 2 become "I", "U" and "D"; any other code gives null.
        int v = (int) currentRecord.operation;
        if (v == 0)
        {
          return "I";
        }
        if (v == 2)
        {
          return "D";
        }
        if (v == 1)
        {
          return "U";
        }
        return null;
      }

      // Other positions go through ordinalMap to the source row values; a null value stays null
      // whatever the type code.
      var text = currentRecord.values[ordinalMap[b]];
      if (text == null)
      {
        return null;
      }
      // Each known type code picks a converter call with a zero, false or null second argument;
      // codes not listed return the raw value unchanged.
      switch (d)
      {
        case 10:
          return (short) source.converter.GetValueAsInt(text, 0);
        case 11:
          return (int) source.converter.GetValueAsInt(text, 0);
        case 12:
          return (long) source.converter.GetValueAsLong(text, 0L);
        case 7:
        case 21:
          // String values pass through SyncResultSet2.TrimToNumeric before decimal conversion;
          // other values go straight to the converter.
          if (text is string)
          {
            text = SyncResultSet2.TrimToNumeric((string) text);
          }
          return (decimal) source.converter.GetValueAsDecimal(text, decimal.Zero);
        case 15:
          return (float) source.converter.GetValueAsFloat(text, 0f);
        case 8:
          return (double) source.converter.GetValueAsDouble(text, 0.0);
        case 16:
          return (string) source.converter.GetValueAsString(text, null);
        case 17:
          return (byte[]) source.converter.U(text, null);
        case 5:
        case 6:
          return (MIRORELDateTime) source.converter.GetValueAsMIRORELDateTime(text, null);
        case 3:
          return (bool) source.converter.GetValueAsBoolean(text, false);
        default:
          return (object) text;
      }
    }

    public int GetColumnCount()
    {
      // Zero until GetMetadata has built the column list.
      if (metadata != null)
      {
        return metadata.Length;
      }
      return 0;
    }

    public int GetRowsAffected()
    {
      return this.source.GetRowsAffected();
    }

    public void AddNextPageWatcher(INextPageWatcher b)
    {
      source.AddNextPageWatcher(b);
    }
  }
}
