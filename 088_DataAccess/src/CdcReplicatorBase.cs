/*
 * Reads incremental changes from SQL Server tables through either Change Data Capture (CDC) or
 * Change Tracking, exposing both through IDbCommandRunner. For CDC, GetCdcInfo asks
 * sys.sp_cdc_help_change_data_capture for the capture instance, LSN window, key columns and
 * captured columns, and caches the result per quoted table name. ExecuteReader then rewrites the
 * caller's SELECT into a query over the cdc.<instance>_CT change table, built by a subclass, runs
 * it and evicts the cache entry. For Change Tracking, a TrackedTable holds the object id and
 * version window, and the subclass builds a CHANGETABLE query joined back to the live table.
 * BuildCommandText and BuildSelectText return the window's start and end, and ExecuteScalar places
 * a caller's position relative to that window.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// Shared CDC plumbing; subclasses supply only the change-table SELECT through BuildCaptureQuery,
  /// while lookup, column validation, position parsing and execution happen here.
  /// </summary>
  internal abstract class CdcReplicatorBase : IDbCommandRunner {
    /// <summary>
    /// Connection used for metadata lookups, every query run and the messages passed to Context.n;
    /// BuildQualifiedName also quotes through it.
    /// </summary>
    protected internal RealDbDataAccess Context;

    public CdcReplicatorBase(RealDbDataAccess conn) {
      Context = conn;
    }

    /// <summary>
    /// Per-table CDC settings keyed by the string from BuildQualifiedName; entries are removed
    /// after each ExecuteReader and by ExecuteNonQuery, so the LSN window is re-read on the next
    /// use.
    /// </summary>
    private ColumnIndex cdcInfoCache = new ColumnIndex();

    /// <summary>
    /// Returns the SQL text for the change table; captures are the validated column names and last
    /// the key columns, or null when no key list was reported.
    /// </summary>
    protected internal abstract string BuildCaptureQuery(ProviderInfo info, ItemList2<string> captures, ItemList2<string> last);

    #region IDbCommandRunner imps

    /// <summary>
    /// The returned ProviderInfo reuses its setters for CDC data: SetDefaultValue holds the capture
    /// instance, SetDataType the start LSN and SetLengthFormat the end LSN, each LSN as an
    /// upper-case hex string prefixed with 0x.
    /// </summary>
    public ProviderInfo GetCdcInfo(string a, string b, string d) {
      IResultSet c = null;
      IDataStatement e = null;
      ProviderInfo info = new ProviderInfo();
      // The cache key is built from the caller's names before they are replaced by the resolved
      // ones below, so later lookups with the same arguments hit the same entry.
      string f = BuildQualifiedName(a, b, d);
      try {
        // A cache hit skips the stored procedure call entirely; only a miss queries the server.
        if (!cdcInfoCache.ContainsKey((object) f)) {
          // When exactly one table matches, its reported schema and table names replace the
          // caller's, so the procedure gets the names as the catalog stores them; otherwise the
          // caller's values are passed unchanged.
          TableInfo[] tables = Context.GetTables(a, b, d, new string[] { "table" });
          if (tables != null && tables.Length == 1) {
            b = tables[0].GetSchemaName();
            d = tables[0].GetTableName();
          }

          // sys.sp_cdc_help_change_data_capture takes @source_schema and @source_name and returns
          // one row per capture instance on that table.
          SqlPassThroughStatement g = new SqlPassThroughStatement((Dialect) null);
          g.SetSqlText("sys.sp_cdc_help_change_data_capture");

          QueryParameterCollection h = new QueryParameterCollection();
          h.Add(new QueryParameter("@source_schema", b));
          h.Add(new QueryParameter("@source_name", d));

          SqlBuilder k = SqlBuilder.CreateBuilder();
          k.SetStatement(g);
          // Any failure from here on, including a missing table, surfaces as a ProviderException
          // wrapping the original error.
          e = Context.CreateStatement(new SQLQuery(SqlParser.Parse(k.Build()), 4));
          c = Context.ExecuteQuery(e, h, 0);

          // Result columns are located by name, and each one is read below only when its index is
          // not negative and its value is not null.
          ColumnInfoCollection l = new ColumnInfoCollection(c.GetMetadata());
          int m = l.b("start_lsn", null);
          int n = l.b("end_lsn", null);
          int o = l.b("capture_instance", null);
          int p = l.b("index_column_list", null);
          int q = l.b("captured_column_list", null);

          // Only the first returned row is used; when the procedure returns no rows, IsEnabled
          // stays false and nothing is cached for this key.
          if (c.Next()) {
            info.SetIsEnabled(true);
            if (o >= 0 && c.GetValue(o) != null)
              info.SetDefaultValue((string) c.GetValue(o));
            // The start LSN is a binary value, stored as "0x" plus the upper-cased result of
            // StringUtil.Ms, the same form the position regex in ExecuteReader accepts.
            if (m >= 0 && c.GetValue(m) != null)
              info.SetDataType("0x" + StringUtil.Ms((byte[]) c.GetValue(m)).ToUpper());
            // When the procedure reports no end LSN, GetEndPosition takes the highest __$start_lsn
            // in the change table, or falls back to the start LSN when that table is empty.
            if (n >= 0 && c.GetValue(n) != null)
              info.SetLengthFormat("0x" + StringUtil.Ms((byte[]) c.GetValue(n)).ToUpper());
            else
              info.SetLengthFormat(GetEndPosition(info.GetDefaultValue(), info.GetDataType()));
            // Key and captured column lists are split on commas; the captured list keeps its
            // bracketed names, which the check in ExecuteReader searches for as "[name]".
            if (p >= 0 && c.GetValue(p) != null)
              info.SetKeyColumns(StringUtil.Yd((string) c.GetValue(p), ","));
            if (q >= 0 && c.GetValue(q) != null)
              info.SetColumnNames(StringUtil.Yd((string) c.GetValue(q), ","));
            // The entry is handed to cdcInfoCache.Y only after all fields are set, so a later
            // cache hit never sees a partly filled ProviderInfo.
            cdcInfoCache.Y(f, info);
          }
        }
      } catch (Exception r) {
        throw new ProviderException("SQLServerCDC", "Get CDC info failed", r);
      } finally {
        if (c != null)
          c.Close();
        if (e != null)
          e.Close();
      }

      // The value is read back from the cache rather than taken from the local info, so a cache
      // hit and a fresh lookup return the same object.
      return (ProviderInfo) cdcInfoCache.T(f);
    }

    /// <summary>
    /// Returns null without touching the database when the statement carries no SELECT; otherwise
    /// it rewrites the statement in place through SetQuery, so the caller's IDataStatement
    /// afterwards holds the change-table query.
    /// </summary>
    public virtual IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b) {
      IResultSet c = null;

      if (a != null && a.GetQuery() != null && a.GetQuery().GetQuery() != null
          && a.GetQuery().GetQuery().GetSelect() != null) {
        SqlTable d = a.GetQuery().GetQuery().GetSelect().GetTable();
        // A table that is not CDC-enabled ends in the "The CDC feature is disabled" exception
        // below.
        ProviderInfo info = GetCdcInfo(d.GetCatalog(), d.GetSchema(), d.GetName());
        if (info != null && info.GetIsEnabled()) {
          // rewrite query
          string schema = null;
          string table = null;
          ItemList2<string> captures = null;
          SqlCollection<SqlColumn> columns = a.GetQuery().GetQuery().GetSelect().GetColumns();

          // The table is resolved again here, and the call fails unless exactly one table matches,
          // because the column lookup below needs the exact schema and table name.
          TableInfo[] tables = Context.GetTables(d.GetCatalog(), d.GetSchema(), d.GetName(),
            new string[] { "table" });
          if (tables != null && tables.Length == 1) {
            schema = tables[0].GetSchemaName();
            table = tables[0].GetTableName();
          }
          else throw new ProviderException("[SQLServer CDC]", StringUtil.Yh("The table {0} does not exist.", d.GetName()));

          ColumnInfo[] managedColumns = Context.GetColumns(null, schema, table, null);
          // Only a selection consisting of a single wildcard counts as a wildcard; it is replaced
          // by every column of the source table, in the order GetColumns returns them.
          bool wildcard = columns.Size() == 1 && columns.Get(0) is SqlWildcardColumn;
          if (wildcard) {
            // replace with all columns
            columns.Clear();
            foreach (ColumnInfo m in managedColumns) {
              columns.Add(new SqlGeneralColumn(m.GetColumnName()));
            }
          }

          // An empty column list leaves captures null.
          if (columns.Size() > 0) {
            captures = new ItemList2<string>(columns.Size());
            foreach (SqlColumn column in columns) {
              // The alias is used only when the column has no name, but only the column name is
              // added to captures.
              string name = column.GetColumnName() != null ? column.GetColumnName() : column.GetAlias();
              // Columns absent from the CDC captured list are skipped with a warning passed to
              // Context.n when they came from a wildcard, and rejected with an exception when they
              // were listed explicitly.
              if (StringUtil.IG(info.GetColumnNames(), "[" + name + "]") == -1) {
                if (wildcard) {
                  Context.n("SQLServerCDC WARNING: The `" + name + "` column is a new column that does not exist in the SQLServer CDC captured columns.", 5);
                }
                else {
                  throw new ProviderException("SQLServerCDC",
                    "The `" + name +
                    "` column is a new column that does not exist in the SQLServer CDC captured columns. Please remove it from the selection statement or add DropExisting option to ReplicateOptions.");
                }
              }
              else {
                captures.Add(column.GetColumnName());
              }
            }
          }

          // Key columns become the PARTITION BY list that keeps only the latest change per row;
          // when none were reported, last is null and the subclass emits an unpartitioned query.
          ItemList2<string> last = info.GetKeyColumns() == null ? null : StringUtil.MO(info.GetKeyColumns());

          // get start position from criteria
          SqlConditionNode criteria = a.GetQuery().GetQuery().GetSelect().GetCriteria();
          if (criteria != null) {
            // The criteria value compared against "position" becomes the new start LSN. It must
            // look like 0x followed by hex digits; an empty or null value passes and removes the
            // lower bound, because the subclasses skip the filter for empty values.
            QueryParameter value = ProviderHelpers.FindMatchingParameter(b, (SqlValueExpression) ProviderHelpers.FindLikeValue(criteria, "position", false));
            string position = value.GetValueAsString();
            if (!StringUtil.IsNullOrEmpty(position) && !Regex.IsMatch(position, "^0x[0-9A-Fa-f]+$"))
              throw new ProviderException("SQLServerCDC", "Invalid position value: " + position);
            // This writes into the cached ProviderInfo object itself, which is one reason the
            // entry is evicted after the query runs.
            info.SetDataType(position);
          }

          string compiled = BuildCaptureQuery(info, captures, last);

          // The subclass output is parsed and rebuilt by NormalizeSql before being parsed again
          // for the new SQLQuery.
          a.SetQuery(new SQLQuery(SqlParser.Parse(NormalizeSql(compiled)), 1));
        }
        else
          throw new ProviderException("SQLServerCDC", "The CDC feature is disabled");
        // Parameters are passed as null because the LSN bounds are written into the SQL text as
        // literals.
        c = Context.ExecuteQuery(a, null, 0);
        // The cache entry is removed after every read, so the next read or ExecuteScalar call sees
        // the server's current LSN range.
        RemoveCachedInfo(BuildQualifiedName(d.GetCatalog(), d.GetSchema(), d.GetName()));
      }

      return c;
    }

    public void AddParameterValue(ItemList2<object> a, object b) {
    }

    /// <summary>
    /// Returns the start LSN from GetCdcInfo, which ExecuteScalar uses as the lower bound.
    /// </summary>
    public String BuildCommandText(string a, string b, string d) {
      return GetCdcInfo(a, b, d).GetDataType();
    }

    /// <summary>
    /// Returns the end LSN from GetCdcInfo, which ExecuteScalar uses as the upper bound.
    /// </summary>
    public String BuildSelectText(string a, string b, string d) {
      return GetCdcInfo(a, b, d).GetLengthFormat();
    }

    /// <summary>
    /// Name of the output column carrying each row's LSN, matching the alias produced by both
    /// BuildCaptureQuery overrides.
    /// </summary>
    public String BuildInsertText(string a, string b, string d) {
      return "position";
    }

    /// <summary>
    /// Only evicts the cached CDC settings for the table, so the next call re-reads the LSN window.
    /// </summary>
    public void ExecuteNonQuery(String a, String b, String d, Object e) {
      RemoveCachedInfo(BuildQualifiedName(a, b, d));
    }

    public bool IsConnected() {
      return false;
    }

    public bool IsInTransaction() {
      return false;
    }

    public bool CanRetry() {
      return true;
    }

    /// <summary>
    /// A null position maps to paramOutput, and a non-string value fails at the cast below.
    /// </summary>
    public int ExecuteScalar(String a, String b, String d, Object e) {
      if (e == null)
        return RealDbDataAccess.paramOutput;
      string startLsn = BuildCommandText(a, b, d);
      string endLsn = BuildSelectText(a, b, d);
      string compare = (string) e;
      // Comparison is ordinal on the hex text, which matches numeric order only when the strings
      // have equal length. For example, with start 0x0A, end 0x0F and position 0x0C, the position
      // is neither before start nor at or after end, so paramInput is returned; 0x05 gives
      // paramOutput and 0x0F or higher gives paramInOut.
      if (compare.StartsWith("0x") && startLsn.StartsWith("0x") && endLsn.StartsWith("0x")) {
        if (startLsn.CompareTo(compare) > 0)
          return RealDbDataAccess.paramOutput;
        if (compare.CompareTo(endLsn) < 0)
          return RealDbDataAccess.paramInput;
        return RealDbDataAccess.paramInOut;
      }

      throw new ProviderException("ReplicationCore", "Unsupported status value");
    }
    
    public void ResetState() {
    }

    #endregion IDbCommandRunner imps

    #region support methods

    /// <summary>
    /// Evicting an absent key is a no-op.
    /// </summary>
    private void RemoveCachedInfo(string a) {
      if (cdcInfoCache.ContainsKey((object) a))
        cdcInfoCache.Remove(a);
    }

    /// <summary>
    /// Empty or null catalog and schema parts are omitted, so ("", "dbo", "t") yields the quoted
    /// schema, a dot and the quoted table; the same form is used for cache keys and change-table
    /// names.
    /// </summary>
    protected internal string BuildQualifiedName(String a, String b, String d) {
      TextBuffer c = new TextBuffer();
      if (!StringUtil.IsNullOrEmpty(a))
        c.Append(Context.QuoteIdentifier(a)).Append(".");
      if (!StringUtil.IsNullOrEmpty(b))
        c.Append(Context.QuoteIdentifier(b)).Append(".");
      c.Append(Context.QuoteIdentifier(d));

      return c.ToString();
    }

    /// <summary>
    /// Called from GetCdcInfo with the capture instance as catalog and the start LSN as schema; the
    /// second argument is returned only when the change table holds no rows.
    /// </summary>
    private string GetEndPosition(string catalog, string schema) {
      IDataStatement ids = null;
      IResultSet irs = null;
      string endLsn = null;
      // CDC change tables live in the cdc schema and are named after the capture instance with an
      // _CT suffix.
      string table = BuildQualifiedName(null, "cdc", catalog + "_CT");
      try {
        string sql = "SELECT max(__$start_lsn) FROM " + table;
        ids = Context.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
        irs = Context.ExecuteQuery(ids, new QueryParameterCollection(), 0);
        if (irs.Next()) {
          // MAX over an empty table returns one row holding NULL, which is why the fallback sits
          // under a successful Next().
          if (irs.GetValue(0) != null)
            endLsn = "0x" + StringUtil.Ms((byte[]) irs.GetValue(0)).ToUpper();
          else
            endLsn = schema;
        }
      } catch (Exception e) {
        throw new ProviderException("SqlServerCDC", "Failed to get the end position", e);
      } finally {
        if (irs != null)
          irs.Close();
        if (ids != null)
          ids.Close();
      }

      return endLsn;
    }

    /// <summary>
    /// The SQL is parsed and rendered back through SqlBuilder, so the text sent on is the builder's
    /// form of the statement rather than the raw string.
    /// </summary>
    private String NormalizeSql(String a) {
      SqlBuilder c = SqlBuilder.CreateBuilder();
      SqlParser b = SqlParser.Parse(a);
      SqlStatement statement = b.GetStatement();
      return c.Build(statement);
    }

    #endregion support methods
  }

  /// <summary>
  /// Produces a flat change feed: position, a deleted flag and the captured columns.
  /// </summary>
  internal sealed class CdcReplicator : CdcReplicatorBase {
    public CdcReplicator(RealDbDataAccess conn) : base(conn) {
    }

    protected internal override String BuildCaptureQuery(ProviderInfo info, ItemList2<string> captures, ItemList2<String> last) {
      string table = BuildQualifiedName(null, "cdc", info.GetDefaultValue() + "_CT");
      TextBuffer dc = new TextBuffer();
      // CONVERT with style 1 renders the binary LSN as a 0x-prefixed hex string, the same form
      // ExecuteReader validates and ExecuteScalar compares.
      dc.Append("select convert(varchar(32), __$start_lsn, 1) as ").Append("position").Append(", ");
      // __$operation 1 is a delete in CDC change tables, so only deletes get a deleted flag of 1.
      dc.Append("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ")
        .Append("_cdatasync_deleted").Append(", ");
      // captures must be non-null here; column names are quoted through Context.QuoteIdentifier.
      for (int u = 0; u < captures.tG(); u++) {
        dc.Append(Context.QuoteIdentifier(captures.yG(u)));
        if (u != captures.tG() - 1) {
          dc.Append(", ");
        }
      }

      dc.Append(" from ");


      // With key columns, ROW_NUMBER numbers the changes of each key from newest (highest LSN,
      // then highest command id), and lastIndex = 1 keeps only the latest change per row.
      if (last != null && last.tG() > 0) {
        dc.Append("(select *, ROW_NUMBER() over(partition by ");
        for (int u = 0; u < last.tG(); u++) {
          dc.Append(last.yG(u));
          if (u != last.tG() - 1) {
            dc.Append(", ");
          }
        }

        dc.Append(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ").Append(table);

        // filter between
        dc.Append(" where __$operation != 3");
        // The lower bound is exclusive, so a reader passing back the last position it saw does not
        // get that change again, while the upper bound is inclusive; an empty bound is left out.
        if (!StringUtil.IsNullOrEmpty(info.GetDataType()))
          dc.Append(" and __$start_lsn > ").Append(info.GetDataType());
        if (!StringUtil.IsNullOrEmpty(info.GetLengthFormat()))
          dc.Append(" and __$start_lsn <= ").Append(info.GetLengthFormat());

        // The LSN filter sits inside the subquery, so the newest change per key is chosen only
        // from changes within the window.
        dc.Append(") temp where temp.lastIndex = 1");
      }
      else {
        // Without key columns every change in the window is returned, one row per change.
        dc.Append(table);

        // filter between
        dc.Append(" where __$operation != 3");
        if (!StringUtil.IsNullOrEmpty(info.GetDataType()))
          dc.Append(" and __$start_lsn > ").Append(info.GetDataType());
        if (!StringUtil.IsNullOrEmpty(info.GetLengthFormat()))
          dc.Append(" and __$start_lsn <= ").Append(info.GetLengthFormat());
      }

      return dc.ToString();
    }
  }

  /// <summary>
  /// Produces a detailed feed with operation letters, an active flag and the commit time, and wraps
  /// results in CdcResultSet to add the synthetic columns.
  /// </summary>
  internal sealed class CdcDetailedReplicator : CdcReplicatorBase {
    /// <summary>
    /// Set together with reconcileColumns, it adds the _cdatasync_operation column to the query and
    /// selects which synthetic columns CdcResultSet appends.
    /// </summary>
    private bool pendingChanges;
    private bool reconcileColumns;

    public CdcDetailedReplicator(RealDbDataAccess conn, bool pendingNC, bool reconCol) : base(conn) {
      pendingChanges = pendingNC;
      reconcileColumns = reconCol;
    }

    /// <summary>
    /// The wrapper builds its column map lazily in GetMetadata, which must run before any GetValue
    /// call.
    /// </summary>
    public override IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b) {
      return new CdcResultSet(base.ExecuteReader(a, b), pendingChanges, reconcileColumns);
    }

    /// <summary>
    /// Operation 3 is excluded by the filter below, so the WHEN 3 branch never matches and updates
    /// are reported through operation 4.
    /// </summary>
    protected internal override String BuildCaptureQuery(ProviderInfo info, ItemList2<string> captures, ItemList2<String> last) {
      string table = BuildQualifiedName(null, "cdc", info.GetDefaultValue() + "_CT");
      TextBuffer dc = new TextBuffer();
      dc.Append("select convert(varchar(32), __$start_lsn, 1) as ").Append("position").Append(", ");

      for (int u = 0; u < captures.tG(); u++) {
        dc.Append(Context.QuoteIdentifier(captures.yG(u)));
        if (u != captures.tG() - 1) {
          dc.Append(", ");
        }
      }

      dc.Append(", ");

      // The operation column is added whenever either flag is set, and CdcResultSet relies on
      // finding it by name in both of those modes.
      if (pendingChanges || reconcileColumns) {
        dc.Append(
          "cast ((CASE __$operation WHEN 1 THEN 'D' WHEN 2 THEN 'I' WHEN 3 THEN 'U' WHEN 4 THEN 'U' END) as VARCHAR) as ")
          .Append("_cdatasync_operation").Append(", ");
      }

      // The inverse of the deleted flag: 0 for deletes, 1 for every other operation.
      dc.Append("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as ").Append("_cdatasync_active")
        .Append(", ");
      // sys.fn_cdc_map_lsn_to_time gives the commit time of the LSN, and TODATETIMEOFFSET attaches
      // the server's current offset from SYSDATETIMEOFFSET.
      dc.Append("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as ")
        .Append("_cdatasync_start");

      dc.Append(" from ");

      if (last != null && last.tG() > 0) {
        dc.Append("(select *, ROW_NUMBER() over(partition by ");
        for (int u = 0; u < last.tG(); u++) {
          dc.Append(last.yG(u));
          if (u != last.tG() - 1) {
            dc.Append(", ");
          }
        }

        dc.Append(" order by __$start_lsn desc, __$command_id desc) as lastIndex");
        // The join to cdc.lsn_time_mapping keeps only changes whose LSN has an entry in that
        // mapping table.
        dc.Append(" from ").Append(table).Append(" join cdc.lsn_time_mapping on ").Append(table)
          .Append(".[__$start_lsn]").Append(" = ").Append("cdc.lsn_time_mapping.start_lsn");

        // filter between
        dc.Append(" where __$operation != 3");
        if (!StringUtil.IsNullOrEmpty(info.GetDataType()))
          dc.Append(" and __$start_lsn > ").Append(info.GetDataType());
        if (!StringUtil.IsNullOrEmpty(info.GetLengthFormat()))
          dc.Append(" and __$start_lsn <= ").Append(info.GetLengthFormat());

        dc.Append(") temp where temp.lastIndex = 1");
      }
      else {
        // Same join and window as the keyed branch, but returning every change in the window
        // instead of only the latest per key.
        dc.Append(table).Append(" join cdc.lsn_time_mapping on ").Append(table).Append(".[__$start_lsn]").Append(" = ")
          .Append("cdc.lsn_time_mapping.start_lsn ");

        // filter between
        dc.Append("where __$operation != 3");
        if (!StringUtil.IsNullOrEmpty(info.GetDataType()))
          dc.Append(" and __$start_lsn > ").Append(info.GetDataType());
        if (!StringUtil.IsNullOrEmpty(info.GetLengthFormat()))
          dc.Append(" and __$start_lsn <= ").Append(info.GetLengthFormat());
      }

      return dc.ToString();
    }
  }

  /// <summary>
  /// Wraps the detailed CDC result, leaving row navigation to the inner result and remapping column
  /// reads through columnMap, so the outer column list can add columns the inner query lacks.
  /// </summary>
  internal sealed class CdcResultSet : IResultSet {
    /// <summary>
    /// Null until GetMetadata runs the first time, after which it is reused.
    /// </summary>
    private MetaInfo[] metadata;
    private IResultSet inner;
    /// <summary>
    /// Outer index of _cdatasync_end, whose value is always null; it stays -1 in reconcile mode,
    /// where no such column exists.
    /// </summary>
    private int endIndex;
    private int operationIndex;
    private int versionIndex;
    /// <summary>
    /// Maps each outer column index to an inner one; -1 marks the end column, which GetValue
    /// handles before the map is read.
    /// </summary>
    private int[] columnMap;

    private bool pendingChanges;
    private bool reconcileColumns;

    /// <summary>
    /// b is pendingChanges and d is reconcileColumns; when both are set, GetMetadata follows
    /// reconcileColumns.
    /// </summary>
    public CdcResultSet(IResultSet a, bool b, bool d) {
      inner = a;
      endIndex = -1;
      operationIndex = -1;
      versionIndex = -1;
      pendingChanges = b;
      reconcileColumns = d;
    }

    public bool Previous() {
      return inner.Previous();
    }

    public bool Next() {
      return inner.Next();
    }

    public bool Absolute(int a) {
      return inner.Absolute(a);
    }

    public void Close() {
      inner.Close();
    }

    /// <summary>
    /// Catalog, schema, table and alias for the synthetic columns come from the first inner column.
    /// </summary>
    public ColumnInfo[] GetMetadata() {
      if (metadata == null) {
        ColumnInfo[] a = inner.GetMetadata();
        String b = a[0].GetCatalogName();
        String d = a[0].GetSchemaName();
        String e = a[0].GetTableName();
        String f = a[0].GetTableAlias();
        int g;
        int h;
        // With n inner columns, reconcile mode yields n+1 columns (version added), pending mode
        // n+2 (end and version) and the default n+1 (end only).
        if (reconcileColumns) {
          g = a.Length + 1;
          h = a.Length + 1;
        }
        else if (pendingChanges) {
          g = a.Length + 2;
          h = a.Length + 2;
        }
        else {
          g = a.Length + 1;
          h = a.Length + 1;
        }

        MetaInfo[] i = new MetaInfo[g];
        columnMap = new int[h];
        if (reconcileColumns) {
          // Example: inner columns position, id, _cdatasync_operation, _cdatasync_active,
          // _cdatasync_start give n = 5 and versionIndex = 5; columnMap[5] becomes 0, so
          // _cdatasync_version returns the position value.
          versionIndex = g - 1;
          for (int j = 0; j < a.Length; j++) {
            i[j] = new MetaInfo(j, a[j].GetCatalogName(), a[j].GetSchemaName(), a[j].GetTableName(),
              a[j].GetTableName(), a[j].GetColumnName(), a[j].GetColumnName(), a[j].GetDataType(),
              a[j].GetBinaryDataType(), a[j].GetColumnSize(), a[j].GetPrecision(), a[j].GetScale(), false, false,
              false, true, false, false, false, a[j].GetDescription(), a[j].GetReference(),
              InfoUtilities.GetExtraInfo(a[j]));
            columnMap[j] = j;
            if (StringUtil.Iq(i[j].GetColumnName(), "_cdatasync_operation")) {
              operationIndex = j;
              columnMap[operationIndex] = operationIndex;
            }
            else if (StringUtil.Iq(i[j].GetColumnName(), "position") || StringUtil.Iq(i[j].GetColumnName(), "version")) {
              // The position (or version) column is not renamed; its value is also exposed under
              // _cdatasync_version through the extra map slot.
              columnMap[versionIndex] = j;
            }
          }

          // The synthetic version column uses its mapped inner index as ordinal, not its own outer
          // position.
          i[versionIndex] = new MetaInfo(columnMap[versionIndex], b, d, e, f, "_cdatasync_version", "_cdatasync_version", 16, 0,
            100, 0, 0, false, false, false, true, false, false, false, null, null, null);
          // Replaces the metadata of the inner operation column in place; its map slot still
          // points at itself, so values pass through unchanged.
          i[operationIndex] = new MetaInfo(columnMap[operationIndex], b, d, e, f, "_cdatasync_operation", "_cdatasync_operation",
            16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);

          metadata = i;
        }
        else if (pendingChanges) {
          // In pending mode the end column comes right after the inner columns and the version
          // column last; for five inner columns, end is 5 and version is 6.
          endIndex = a.Length;
          versionIndex = a.Length + 1;
          for (int j = 0; j < a.Length; j++) {
            i[j] = new MetaInfo(j, a[j].GetCatalogName(), a[j].GetSchemaName(), a[j].GetTableName(),
              a[j].GetTableName(), a[j].GetColumnName(), a[j].GetColumnName(), a[j].GetDataType(),
              a[j].GetBinaryDataType(), a[j].GetColumnSize(), a[j].GetPrecision(), a[j].GetScale(), false, false,
              false, true, false, false, false, a[j].GetDescription(), a[j].GetReference(),
              InfoUtilities.GetExtraInfo(a[j]));
            columnMap[j] = j;
            if (StringUtil.Iq(i[j].GetColumnName(), "_cdatasync_operation")) {
              operationIndex = j;
              columnMap[operationIndex] = operationIndex;
            }
            else if (StringUtil.Iq(i[j].GetColumnName(), "position") || StringUtil.Iq(i[j].GetColumnName(), "version")) {
              columnMap[versionIndex] = j;
            }
          }

          // The end column has no inner source; GetValue returns null for it before reading the
          // map.
          columnMap[endIndex] = -1;
          i[endIndex] = new MetaInfo(endIndex, b, d, e, f, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0,
            false, false, false, true, false, false, false, null, null, null);
          i[versionIndex] = new MetaInfo(columnMap[versionIndex], b, d, e, f, "_cdatasync_version", "_cdatasync_version", 16, 0,
            100, 0, 0, false, false, false, true, false, false, false, null, null, null);
          i[operationIndex] = new MetaInfo(columnMap[operationIndex], b, d, e, f, "_cdatasync_operation", "_cdatasync_operation",
            16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);

          metadata = i;
        }
        else {
          for (int j = 0; j < a.Length; j++) {
            i[j] = new MetaInfo(j, a[j].GetCatalogName(), a[j].GetSchemaName(), a[j].GetTableName(),
              a[j].GetTableName(), a[j].GetColumnName(), a[j].GetColumnName(), a[j].GetDataType(),
              a[j].GetBinaryDataType(), a[j].GetColumnSize(), a[j].GetPrecision(), a[j].GetScale(), false, false,
              false, true, false, false, false, a[j].GetDescription(), a[j].GetReference(),
              InfoUtilities.GetExtraInfo(a[j]));
            columnMap[j] = j;
          }

          // Default mode adds only the null end column after the inner columns.
          endIndex = a.Length;
          columnMap[endIndex] = -1;
          i[endIndex] = new MetaInfo(endIndex, b, d, e, f, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0,
            false, false, false, true, false, false, false, null, null, null);

          metadata = i;
        }
      }

      return metadata;
    }

    public Object GetValue(int a) {
      return GetValue(a, -99);
    }

    /// <summary>
    /// GetMetadata must have been called first, since columnMap is built there.
    /// </summary>
    public Object GetValue(int a, int b) {
      // _cdatasync_end always reads as null.
      if (a == endIndex) {
        return null;
      }

      // Every other index is translated, so the version column reads the inner position or version
      // value.
      return inner.GetValue(columnMap[a], b);
    }

    /// <summary>
    /// Reports 0 until GetMetadata has built the outer column list.
    /// </summary>
    public int GetColumnCount() {
      if (metadata != null)
        return metadata.Length;
      return 0;
    }

    public int GetRowsAffected() {
      return inner.GetRowsAffected();
    }

    public void AddNextPageWatcher(INextPageWatcher a) {
      inner.AddNextPageWatcher(a);
    }
  }

  /// <summary>
  /// Change Tracking counterpart of the CDC runner: it caches each table's object id and version
  /// window, rewrites the caller's SELECT into a CHANGETABLE query and places positions relative to
  /// that window.
  /// </summary>
  internal abstract class ChangeTrackingReplicatorBase : IDbCommandRunner {

    private RealDbDataAccess connection;

    public ChangeTrackingReplicatorBase(RealDbDataAccess conn) {
      connection = conn;
    }

    /// <summary>
    /// Entries are searched linearly by key through StringUtil.Iq, added on first use and removed
    /// after each read and by ExecuteNonQuery.
    /// </summary>
    private ItemList2<TrackedTable> trackedTables = new ItemList2<TrackedTable>();

    #region IDbCommandRunner imps

    public void AddParameterValue(ItemList2<object> a, object b) {
    }

    /// <summary>
    /// Lower bound of the window: the table's minimum valid version, or the version taken from the
    /// last read's criteria while the entry is still held.
    /// </summary>
    public String BuildCommandText(string a, string b, string d) {
      return StringUtil.ae(GetTrackedTable(a, b, d).MinVersion);
    }

    /// <summary>
    /// Upper bound: CHANGE_TRACKING_CURRENT_VERSION() as read when the entry was created.
    /// </summary>
    public String BuildSelectText(string a, string b, string d) {
      return StringUtil.ae(GetTrackedTable(a, b, d).CurrentVersion);
    }

    /// <summary>
    /// Name of the output column carrying SYS_CHANGE_VERSION, matching the alias in
    /// ChangeTrackingReplicator.
    /// </summary>
    public String BuildInsertText(string a, string b, string d) {
      return "version";
    }

    /// <summary>
    /// Returns null when no SELECT is present; otherwise the statement's query is replaced in place
    /// by the change-tracking query before it is run.
    /// </summary>
    public virtual IResultSet ExecuteReader(IDataStatement a, QueryParameterCollection b) {
      IResultSet c = null;

      if (a != null && a.GetQuery() != null && a.GetQuery().GetQuery() != null
          && a.GetQuery().GetQuery().GetSelect() != null) {
        SqlTable d = a.GetQuery().GetQuery().GetSelect().GetTable();
        TrackedTable tracked = GetTrackedTable(d.GetCatalog(), d.GetSchema(), d.GetName());
        // GetObjectId returns -1 when the table has no row in sys.change_tracking_tables or the
        // lookup failed, so those tables end in the "feature is disabled" exception.
        if (tracked != null && tracked.ObjectId > 0) {
          SqlConditionNode g = a.GetQuery().GetQuery().GetSelect().GetCriteria();
          if (g != null) {
            // The criteria value compared against "version" replaces MinVersion, passed through
            // StringUtil.KC with the current MinVersion as fallback; this edits the cached entry,
            // which is removed after the query.
            QueryParameter value = ProviderHelpers.FindMatchingParameter(b, (SqlValueExpression) ProviderHelpers.FindLikeValue(g, "version", false));
            tracked.MinVersion = StringUtil.KC(value.GetValueAsString(), tracked.MinVersion);
          }

          SqlCollection<SqlColumn> selectColumns = a.GetQuery().GetQuery().GetSelect().GetColumns();
          ColumnInfo[] managedColumns = connection.GetColumns(d.GetCatalog(), d.GetSchema(), d.GetName(), null);
          // One slot per selected column; a selected name that matches no table column leaves its
          // slot null.
          ColumnInfo[] captures = new ColumnInfo[selectColumns.Size()];
          for (int h = 0; h < selectColumns.Size(); h++) {
            SqlColumn selectColumn = selectColumns.Get(h);
            if (selectColumn is SqlWildcardColumn) {
              if (selectColumns.Size() > 1)
                throw new ProviderException("SQLServerChangeTracking",
                  "Cannot support replicating both wildcard column and general columns, table: " + d.GetFullName());
              // A lone wildcard replaces the array with every table column, while mixing it with
              // named columns is rejected.
              captures = managedColumns;
            }
            else {
              // When several table columns match one selected name, the last match wins.
              foreach (ColumnInfo managedColumn in managedColumns) {
                if (StringUtil.Iq(managedColumn.GetColumnName(), selectColumn.GetColumnName()))
                  captures[h] = managedColumn;
              }
            }
          }

          string compiled = BuildChangeTrackingQuery(tracked, captures);
          a.SetQuery(new SQLQuery(SqlParser.Parse(compiled), 1));
        }
        else throw new ProviderException("SQLServerCT", "The feature is disabled");

        // No parameters are passed because MinVersion and the table key are written into the SQL
        // text.
        c = connection.ExecuteQuery(a, null, 0);
        // The entry is evicted after the read, so the next call reloads the object id and version
        // window.
        RemoveTrackedTable(d.GetCatalog(), d.GetSchema(), d.GetName());
      }

      return c;
    }

    /// <summary>
    /// Example with min 5 and current 10: a position of 7 gives paramInput, 10 gives paramInOut,
    /// and 3, 12 or a non-numeric value gives paramOutput; non-numeric text passes -1 as fallback
    /// to StringUtil.KC. A null position gives paramOutput at once.
    /// </summary>
    public int ExecuteScalar(String a, String b, String d, Object e) {
      if (e == null)
        return RealDbDataAccess.paramOutput;
      long minVersion = GetTrackedTable(a, b, d).MinVersion;
      long currentVersion = GetTrackedTable(a, b, d).CurrentVersion;
      long compareVersion = StringUtil.KC((string) e, -1L);
      // The range is half-open: the minimum counts as inside the window, the current version does
      // not.
      if (compareVersion >= minVersion && compareVersion < currentVersion) {
        return RealDbDataAccess.paramInput;
      }

      if (compareVersion == currentVersion) {
        return RealDbDataAccess.paramInOut;
      }

      return RealDbDataAccess.paramOutput;
    }

    public void ExecuteNonQuery(String a, String b, String d, Object e) {
      RemoveTrackedTable(a, b, d);
    }

    public bool IsConnected() {
      return false;
    }

    public bool IsInTransaction() {
      return false;
    }

    public bool CanRetry() {
      return false;
    }

    public void ResetState() {
    }

    #endregion IDbCommandRunner imps

    #region support methods

    /// <summary>
    /// Gets Sync Info
    /// </summary>
    private TrackedTable GetTrackedTable(String catalog, String schema, String table) {
      // The bracketed key is also the table reference used in the generated CHANGETABLE and JOIN
      // clauses.
      string key = BuildKey(catalog, schema, table);
      if (trackedTables != null && trackedTables.tG() > 0) {
        for (int i = 0; i < trackedTables.tG(); i++) {
          if (StringUtil.Iq(trackedTables.yG(i).Key, key)) {
            return trackedTables.yG(i);
          }
        }
      }

      // A new entry is always added, even when the table is not tracked; it then carries ObjectId
      // -1 and the version fields keep their default 0.
      TrackedTable tracked = new TrackedTable();
      tracked.Key = key;
      tracked.ObjectId = GetObjectId(new SqlTable(catalog, schema, table));
      LoadVersions(tracked);
      trackedTables.Add(tracked);
      return tracked;
    }

    /// <summary>
    /// Returns the object id of a change-tracked table, or -1 when no row comes back or any error
    /// occurs; errors are passed to connection.n instead of being thrown.
    /// </summary>
    private int GetObjectId(SqlTable a) {
      IResultSet c = null;
      IDataStatement b = null;
      int d = -1;
      try {
        // Single quotes in the full name are doubled so the name sits inside the OBJECT_ID string
        // literal.
        TextBuffer e = new TextBuffer("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
        e.Append(a.GetFullName()?.Replace("'", "''")).Append("')");

        SqlPassThroughStatement h = new SqlPassThroughStatement((Dialect) null);
        h.SetSqlText(e.ToString());
        SqlBuilder k = SqlBuilder.CreateBuilder();
        k.SetStatement(h);

        b = connection.CreateStatement(new SQLQuery(SqlParser.Parse(k.Build()), 1));
        c = connection.ExecuteQuery(b, new QueryParameterCollection(), 0);
        // Only the first row is read, and its value is cast to int.
        if (c.Next()) {
          d = (int) c.GetValue(0, 11);
        }
      } catch (Exception f) {
        // Closing errors in the finally block below are swallowed so they cannot hide the result
        // or the first error.
        connection.n(StringUtil.sw(f), 2);
      } finally {
        if (c != null) {
          try {
            c.Close();
          } catch (Exception) {
          }
        }

        if (b != null) {
          try {
            b.Close();
          } catch (Exception) {
          }
        }
      }

      return d;
    }

    /// <summary>
    /// Fills MinVersion and CurrentVersion from sys.change_tracking_tables for the entry's object
    /// id; on failure or no row, both keep their previous values.
    /// </summary>
    private void LoadVersions(TrackedTable sync) {
      IResultSet c = null;
      IDataStatement b = null;
      try {
        QueryParameterCollection d = new QueryParameterCollection();
        // The object id is bound as @p1 instead of written into the SQL text.
        d.Add(new QueryParameter("@p1", 11, sync.ObjectId));
        SqlCriteria g = new SqlCriteria(new SqlGeneralColumn("object_id"), ComparisonType.EQUAL,
          new SqlValueExpression("@p1"));

        SqlCollection<SqlColumn> h = new SqlCollection<SqlColumn>();
        // min_valid_version is aliased MINIMUM_VERSION and read back by that alias.
        h.Add(new SqlGeneralColumn("min_valid_version", "MINIMUM_VERSION", null));
        // CHANGE_TRACKING_CURRENT_VERSION() takes no arguments, hence the empty expression list;
        // it is aliased CURRENT_VERSION.
        h.Add(new SqlFormulaColumn("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new SqlCollection<SqlExpression>()));

        SqlSelectStatement k = new SqlSelectStatement((Dialect) null);
        k.SetTable(new SqlTable("", "sys", "change_tracking_tables"));
        k.SetColumns(h);
        k.SetCriteria(g);

        SqlBuilder m = SqlBuilder.CreateBuilder();
        m.SetStatement(k);

        b = connection.CreateStatement(new SQLQuery(SqlParser.Parse(m.Build()), 1));
        c = connection.ExecuteQuery(b, d, 0);

        ColumnInfoCollection e = new ColumnInfoCollection(c.GetMetadata());
        int n = e.b("MINIMUM_VERSION", null);
        int o = e.b("CURRENT_VERSION", null);
        // Each value is assigned only when its column was found and is not null, and it is cast to
        // long.
        if (c.Next()) {
          if (n > -1) {
            Object p = c.GetValue(n, 12);
            if (p != null) {
              sync.MinVersion = (long) p;
            }
          }

          if (o > -1) {
            Object p = c.GetValue(o, 12);
            if (p != null) {
              sync.CurrentVersion = (long) p;
            }
          }
        }
      } catch (Exception e) {
        // Errors go to connection.n and are not rethrown, so GetTrackedTable still caches the
        // entry.
        connection.n(StringUtil.sw(e), 2);
      } finally {
        if (c != null) {
          try {
            c.Close();
          } catch (Exception) {
          }
        }

        if (b != null) {
          try {
            b.Close();
          } catch (Exception) {
          }
        }
      }
    }

    /// <summary>
    /// Builds the bracket-quoted key, skipping an empty catalog or schema; for instance (null,
    /// "dbo", "a]b") yields [dbo].[a]]b].
    /// </summary>
    private String BuildKey(String a, String b, String d) {
      TextBuffer c = new TextBuffer();
      if (!StringUtil.IsNullOrEmpty(a))
        c.Append("[").Append(EscapeBracketName(a)).Append("].");
      if (!StringUtil.IsNullOrEmpty(b))
        c.Append("[").Append(EscapeBracketName(b)).Append("].");
      c.Append("[").Append(EscapeBracketName(d)).Append("]");
      return c.ToString();
    }

    /// <summary>
    /// A closing bracket is doubled so it stays part of the name inside [...] quoting.
    /// </summary>
    private static String EscapeBracketName(String name) {
      return name == null ? null : name.Replace("]", "]]");
    }

    /// <summary>
    /// Removes entries whose key matches through StringUtil.Iq; GetTrackedTable adds a key only
    /// when it is missing.
    /// </summary>
    private void RemoveTrackedTable(String a, String b, String d) {
      string key = BuildKey(a, b, d);
      if (trackedTables != null && trackedTables.tG() > 0) {
        for (int i = 0; i < trackedTables.tG(); i++) {
          if (StringUtil.Iq(trackedTables.yG(i).Key, key)) {
            trackedTables.i(i);
          }
        }
      }
    }

    #endregion support methods

    #region inner classes

    /// <summary>
    /// Cached state per table: bracketed key, object id (-1 when untracked) and the version window
    /// used in queries and comparisons.
    /// </summary>
    public sealed class TrackedTable {
      public string Key;
      public int ObjectId;
      public long MinVersion;
      public long CurrentVersion;
    }

    /// <summary>
    /// Returns SQL that must include a version column to match BuildInsertText.
    /// </summary>
    protected internal abstract string BuildChangeTrackingQuery(TrackedTable a, ColumnInfo[] b);

    #endregion inner classes
  }

  internal sealed class ChangeTrackingReplicator : ChangeTrackingReplicatorBase {
    public ChangeTrackingReplicator(RealDbDataAccess conn) : base(conn) {
    }

    /// <summary>
    /// Example with key column id and column name on [dbo].[t] at MinVersion 5: SELECT
    /// [B].[SYS_CHANGE_VERSION] AS version, the deleted flag, [B].[id], [A].[name] FROM
    /// CHANGETABLE(CHANGES [dbo].[t], 5) AS [B] LEFT OUTER JOIN [dbo].[t] AS [A] ON [A].[id] =
    /// [B].[id].
    /// </summary>
    protected internal override String BuildChangeTrackingQuery(TrackedTable a, ColumnInfo[] b) {
      TextBuffer c = new TextBuffer();
      TextBuffer dc = new TextBuffer();
      // SYS_CHANGE_OPERATION 'D' marks deletes, which get a deleted flag of 1.
      dc.Append("SELECT [B].[SYS_CHANGE_VERSION] AS ").Append("version").Append(", ");
      dc.Append("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ")
        .Append("_cdatasync_deleted").Append(", ");
      for (int u = 0; u < b.Length; u++) {
        // Closing brackets in the column name are doubled before the name is wrapped in brackets.
        string columnName = b[u].GetColumnName() == null ? null : b[u].GetColumnName().Replace("]", "]]");
        // Key columns come from the change table [B], since a deleted row has no match in [A];
        // they also form the ANDed join condition.
        if (b[u].GetIsKey()) {
          dc.Append("[B].[").Append(columnName).Append("], ");
          if (c.GetLength() > 0) {
            c.Append(" AND ");
          }

          c.Append("[A].[").Append(columnName);
          c.Append("] = [B].[").Append(columnName).Append("]");
        }
        else {
          // Non-key columns come from the live table [A] through the outer join, so they are null
          // for deleted rows and show current values, not values as of the change.
          dc.Append("[A].[").Append(columnName).Append("], ");
        }
      }

      // Drops the ", " left after the last column.
      dc.Truncate(dc.GetLength() - 2);
      dc.Append(" FROM CHANGETABLE(CHANGES ");
      // CHANGETABLE(CHANGES t, v) returns changes made after version v, so MinVersion acts as an
      // exclusive lower bound.
      dc.Append(a.Key).Append(", ").Append(a.MinVersion).Append(") AS [B]");
      // The LEFT OUTER JOIN keeps change rows that have no live row.
      dc.Append(" LEFT OUTER JOIN ").Append(a.Key).Append(" AS [A]");
      dc.Append(" ON ").Append(c);
      return dc.ToString();
    }
  }
}
