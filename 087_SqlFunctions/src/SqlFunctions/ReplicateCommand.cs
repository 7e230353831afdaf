/*
 * Runs a REPLICATE statement by copying rows from source tables, views or queries into cache
 * tables, one replicate source at a time. RefreshTable merges replication options from the
 * SYS_SQLINFO table, the statement's own options and the connection's cache options. PrepareQuery
 * parses the start and end dates, builds the source list and opens the sync status store.
 * ExecuteCore then runs each source under a named lock on its cache table. Keyed sources copy
 * their rows in time windows bounded by a key column, and each window's outcome is written to the
 * status store. In upgrade-only mode, the status table is upgraded instead of copying any data.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
/// <summary>
/// Holds the state that the nested sources read through their owner reference: options,
/// statusStore, cacheConnection, endDate and the logger. RefreshTable must run before PrepareQuery,
/// and PrepareQuery before ExecuteCore, because each step relies on fields that the step before it
/// assigns.
/// </summary>
internal sealed class ReplicateCommand : SqlStatementExecutor {
 public static string SyncStatusFileName = "evdefen_sync_status.db";



 /// <summary>
 /// Loads name/value pairs from SYS_SQLINFO once and caches them in sqlInfo. The map is created
 /// before the query runs, so a failed or skipped query still leaves an empty, cached map that is
 /// never retried. The query only runs when the connection info reports HasSqlInfo.
 /// </summary>
 private TypedHashtable<string
  ,string> LoadSqlInfo(CacheConnection a) {
  if(sqlInfo == null) { sqlInfo = new TypedHashtable<string
  ,string>();
  if(a.GetInfo().HasSqlInfo) { SqlParser c = EvdeFen.Sql.SqlParser.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
  IDataStatement d = null;
  IResultSet e = null;
  try {
  d = a.CreateStatement(new SQLQuery(c, 1));
  e = a.ExecuteQuery(d, null, 0);
  while(e.Next()) {
   string f = (string)e.GetValue(0, 16);
   string g = (string)e.GetValue(1, 16);
   // Rows whose value is null are dropped, so a key found later by ContainsKey always maps to a
   // non-null string.
   if(g != null) { sqlInfo.Put(f, g);
 } } } catch(Exception) {
  }finally {
   // The result set and the statement are each closed inside their own try, so a failure while
   // closing one does not stop the other from closing.
   if(e != null) { try {
   e.Close();
  } catch(Exception) {
   } }
   if(d != null) { try {
   d.Close();
  } catch(Exception) {
 }
 } } } } return sqlInfo;
 }

 /// <summary>
 /// Builds the baseline options used by RefreshTable. When PREFERRED_CACHE_OPTIONS is present, its
 /// text is parsed into a map and passed to ReplicationOptions.Create; otherwise plain defaults are
 /// used.
 /// </summary>
 private static ReplicationOptions CreateDefaultOptions(TypedHashtable<string
  ,string> a) { ReplicationOptions b;
  if(a.ContainsKey("PREFERRED_CACHE_OPTIONS")) { TypedHashtable<string
  ,string> c = new TypedHashtable<string
  ,string>();
  string d = a.Get("PREFERRED_CACHE_OPTIONS");
  if(!StringUtil2.IsNullOrEmpty(d)) { ReplicationOptions.ParseDefaults(d, c);
  } b = ReplicationOptions.Create("", c, null); }
  else { b = new ReplicationOptions(); }
  // SQL_CAP is split on commas, and the absence of a DELETE entry turns deletion off. For example,
  // "SELECT,INSERT,UPDATE" sets SkipDeleted and the SkipDelete behavior, while "SELECT,DELETE"
  // leaves both unchanged.
  if(a.ContainsKey("SQL_CAP")) {
   string e = a.Get("SQL_CAP");
   if(!StringUtil2.IsNullOrEmpty(e)) {
   if(StringUtil2.IndexOf(StringUtil2.Split(e, ','), "DELETE") == -1) { b.SkipDeleted = true;
   b.DeletionBehavior = "SkipDelete";
 }
 }
 } return b;
 }

 /// <summary>
 /// Returns the first source whose table matches the probe, or null if none does. A null catalog or
 /// schema on the probe matches any value, and every comparison ignores case. For example, a probe
 /// of (null, null, "orders") matches a source on dbo.Orders.
 /// </summary>
 private static ReplicateSource FindSource(ItemList<ReplicateSource
  > a ,SqlTable b) { ItemEnumerator2<ReplicateSource
  > c = a.Iterate(); try {
   while(c.MoveNext()) { ReplicateSource d = c.Current;
   SqlTable e = d.SourceTable;
   if(b.GetCatalog() == null || StringUtil2.EqualsIgnoreCase(b.GetCatalog(), e.GetCatalog())) {
   if(b.GetSchema() == null || StringUtil2.EqualsIgnoreCase(b.GetSchema(), e.GetSchema())) {
   if(StringUtil2.EqualsIgnoreCase(b.GetName(), e.GetName())) { return d;
 }
 }
 }
 } } finally {
   if(c != null) { ((IDisposable) c).Dispose();
 }
 } return null;
 }

 /// <summary>
 /// Turns the statement's cache options into a map from lowercased option names to their evaluated
 /// values as strings. It returns null rather than an empty map when the statement has no options.
 /// </summary>
 private static TypedHashtable<string
  ,string> ToOptionMap(SqlCollection<SqlCacheOption
  > a) { if(a != null && a.Size() > 0) {
  TypedHashtable<string
  ,string> b = new TypedHashtable<string
  ,string>();
  foreach(SqlCacheOption c in a) {
   b.Put(c.GetOpName().ToLower(), c.GetOpValue().Evaluate().GetValueAsString(""));
  } return b;
  } return null;
 }

 /// <summary>
 /// Sentinel returned by GetKeyColumn when no key column exists, and it is always compared by
 /// reference. A null keyColumn means only that the lookup has not run yet.
 /// </summary>
 private static SqlGeneralColumn noKeyColumn
 = new SqlGeneralColumn(null);
 private ILogger logger; private ReplicateSource[] sources; private DateValue startDate;
 private DateValue endDate;
 private int upsertedCount;
 private int deletedCount;
 private SyncStatusStore statusStore;
 private CacheConnection cacheConnection;
 private TypedHashtable<string
  , string> sqlInfo;
 /// <summary>
 /// Captures a failure from RefreshTable so that it surfaces as an exception when PrepareQuery
 /// runs.
 /// </summary>
 private Exception initError;
 private StatusTableManager statusTableManager;
 /// <summary>
 /// Public because each ReplicateSource copies this reference in its constructor. Sources are built
 /// in PrepareQuery, after RefreshTable has assigned this field.
 /// </summary>
 public ReplicationOptions options; 
 /// <summary>
 /// RefreshTable resets this to zero, and while it stays zero IsOutsideTolerance always returns
 /// true, so no source is skipped for being recent.
 /// </summary>
 public int toleranceSeconds; 

 public ReplicateCommand() : this(true) {
 }

 /// <summary>
 /// The flag is stored in IsInitialized, and BeforePrepare's permission check only runs when it is
 /// true.
 /// </summary>
 public ReplicateCommand(bool a)
 : base() { IsInitialized = a; }

 public override void RefreshTable() { base.RefreshTable();
 // Combines three layers: defaults from SYS_SQLINFO, the options written in the REPLICATE
 // statement, and the connection's cache options. All of them go through
 // ReplicationOptions.Create.
 try { CacheConnection a = GetConnection(); ReplicationOptions b = CreateDefaultOptions(LoadSqlInfo(a)); TypedHashtable<string
  ,string> c = ToOptionMap(this.Parser.GetReplicate().GetOptions());
 options = ReplicationOptions.Create(Connection.GetCacheOptions(), c, b);
 // A temp table suffix is always set after this block, even when none of the three option layers
 // supplied one.
 if(StringUtil2.IsNullOrEmpty(options.TempTableSuffix)) {
  options.TempTableSuffix = "evdefen_r_temp";
 }
 options.MergeAlways = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.MergeAlways, false); }
 catch(Exception d) { initError = d; }
 toleranceSeconds = 0; }

 protected internal override void BeforePrepare() { base.BeforePrepare();
 // Rejects the statement when the provider does not allow the replicate operation.
 if(IsInitialized && !Connection.IsOperationAllowed(CacheOperations.ReplicateFlag)) { throw ErrorFactory2.CreateException("ReplicationStatement"
  , "The provider does not allow the \"{0}\" operation."
  , new object[]{"REPLICATE"});
 }
 }

 /// <summary>
 /// The logger must be assigned before BuildSources runs, because ExcludeTable logs through it.
 /// </summary>
 protected internal override void PrepareQuery() { if(initError != null) { throw initError;
 } logger = Connection.GetLogger(); sources = BuildSources(this.Parser.GetReplicate()); if(options.UpgradeOnly) {
 // Upgrade-only mode only needs the status store; it never reads the start or end dates.
 if(!options.IgnoreUsingStatusTable) {
 statusStore = SyncStatusStore.Create(Connection, options);
 }
 } else {
 // Cleared first so that a later prepare does not reuse a start date parsed earlier.
 startDate = null;
 if(!StringUtil2.IsNullOrEmpty(options.ReplicateStartDate)) {
 try {
  startDate = DateValue.Parse(options.ReplicateStartDate);
  }catch(Exception a) {
   String b = ErrorFactory2.FormatMessage("Failed to parse ReplicateStartDate.", new Object[0]);
   String c = ErrorFactory2.FormatMessage("Error parsing date value [{0}].", new Object[]{options.ReplicateStartDate});
   throw new Exception(b + c, a);
 }
 }
 // With no configured end date, the end is the moment of preparing. That end later caps
 // GetNextBound and stops AdvanceWindow.
 if(StringUtil2.IsNullOrEmpty(options.ReplicateEndDate)) {
 endDate = DateValue.Now();
 }
 else {
 try {
  endDate = DateValue.Parse(options.ReplicateEndDate);
  }catch(Exception a) {
   String b = ErrorFactory2.FormatMessage("Failed to parse ReplicateEndDate.", new Object[0]);
   String c = ErrorFactory2.FormatMessage("Error parsing date value [{0}].", new Object[]{options.ReplicateEndDate});
   throw new Exception(b + c, a);
 }
 }
 // A SKIP DELETED clause in the statement overrides the options, in the same way a SQL_CAP without
 // DELETE does in CreateDefaultOptions.
 if(this.Parser.GetCache().IsSkipDeleted()) {
 options.SkipDeleted = true;
 options.DeletionBehavior = "SkipDelete";
 }
 if(!options.IgnoreUsingStatusTable) {
 statusStore = SyncStatusStore.Create(Connection, options);
 // GetStatusTableManager opens a connection through statusStore, so this check has to come after
 // the store is created.
 if(GetStatusTableManager().NeedsUpgrade()) { throw ErrorFactory2.CreateException("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first."); }
 }
 }
 }

 protected internal override void ValidateStatement() { base.ValidateStatement();
 if(logger != null) {
 logger.Log(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[EXEC|Orignl] "
  , LocalizedMessages2.Format("Executing query: [{0}]"
  , new Object[]{this.Parser.GetOriginal()}), "EXEC", "Orignl");
 }
 }

 /// <summary>
 /// Upgrade mode adds up the rows each source's status upgrade affects and returns that sum as the
 /// row count. Normal mode returns the total upserted rows; the deleted count appears only in the
 /// log written by WrapResultSet.
 /// </summary>
 protected internal override IResultSet ExecuteCore() { if(options.UpgradeOnly) {
 int a = 0; foreach(ReplicateSource b in sources) {
  IResultSet c = UpgradeStatus(b.ReplicateStatement);
  a += c.GetRowsAffected();
} return new ResultSetBuilder(Connection, null).ApplyLimit(a).GetResultSet();
 }
 else {
 String d = null;
 upsertedCount = 0;
 deletedCount = 0;
 try {
 // The registered id is passed to every source as the prefix that PrepareReplicate sets on its
 // parse options. It is removed again in the outer finally.
 d = ConnectionRegistry.GetOrRegisterId(this, DateValue.Now());
 ConnectionRegistry.SetEnabled(d, true);
 foreach(ReplicateSource e in sources) {
 NamedLock f = null;
 try {
  // The lock is keyed on the cache table, so two commands writing to the same cache table run one
  // after the other.
  f = AcquireLock(e.GetCacheTable()); e.Replicate(d, this.GetQueryParameters()); }
 catch(ReplicateBusyException) {
 if(logger != null) {
  logger.Log(4, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] Warning "
  , LocalizedMessages2.Format("The [{0}] cache table is locked.", new Object[]{e.GetCacheTable().GetName()}), "META", "Cache ");
 }
 // A busy cache table is skipped with a warning. Because continue jumps past the counters below,
 // that source adds nothing to upsertedCount or deletedCount.
 continue; }
 catch(Exception g) {
 if(logger != null) {
  logger.Log(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] "
  , LocalizedMessages2.Format("Cache failed: {0}", new Object[]{StringUtil2.GetMessage(g)}), "META", "Cache ");
 }
 // A failed source is skipped only when ContinueOnError is set and there is more than one source.
 // A single-source replicate always rethrows.
 if(options.ContinueOnError && sources.Length > 1) { continue; }
 throw; }
 finally {
   // This finally also runs when continue is used, so the lock is released on every path out of
   // the try.
   ReleaseLock(f);
 }
 upsertedCount += e.GetUpsertedCount();
 deletedCount += e.GetDeletedCount(); }
 return new ResultSetBuilder(Connection, null).ApplyLimit(upsertedCount).GetResultSet(); }
 catch(Exception h) {
 if(logger != null) {
 logger.Log(0, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
  , "Replication Failed. Error: " + ProviderException2.GetExceptionMessage(h), "SQL ", "Transc");
 }
 throw; }
 finally {
   ConnectionRegistry.Remove(d);
 }
 } }

 /// <summary>
 /// Logs the original query with the deleted and upserted counts and the milliseconds elapsed since
 /// StartTicks, then returns the result unchanged.
 /// </summary>
 protected internal override IResultSet WrapResultSet(IResultSet a) {
 if(logger != null) {
 String b = LocalizedMessages2.Format("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new Object[]{this.Parser.GetOriginal(), deletedCount, upsertedCount, SystemHelpers.NowUnixMillis() - base.StartTicks});
 logger.Log(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
 , b, "SQL ", "Transc");
 }
 return a;
 }

 /// <summary>
 /// Disconnects only a standalone connection, which GetConnection connected itself. A shared
 /// connection is left open.
 /// </summary>
 public override void CloseStatement() { if(cacheConnection != null && cacheConnection.GetInfo().IsStandalone) {
 cacheConnection.Disconnect(); cacheConnection = null; }
 base.CloseStatement();
 }

 /// <summary>
 /// Obtains the cache connection lazily. If the first connection reports itself as standalone, it
 /// is kept and connected here. Otherwise it is set aside and the connection returned by
 /// GetCacheConnection(false) is used instead.
 /// </summary>
 public CacheConnection GetConnection() { if(cacheConnection == null) {
CacheConnection a = Connection.GetCacheConnection(true);
 if(a.GetInfo().IsStandalone) {
 cacheConnection = a;
 cacheConnection.Connect();
 }
 else {
 cacheConnection = Connection.GetCacheConnection(false);
 }
 }
 return cacheConnection;
 }

 protected internal IResultSet RunQuery(CacheStatementExecutor a , QueryParameterCollection b) { return a.ExecuteQuery2(b); }

 /// <summary>
 /// Writes one status row after each window. The parameter b is the cumulative upserted count for
 /// the source, and c is the row count of this window's query. On success, the recorded
 /// modification time is the window's end, else the result's max time, else the run start time when
 /// the source has a key and c is above zero. On error, the status is "E" with the message and no
 /// modification time.
 /// </summary>
 private void RecordStatus(SqlReplicateStatement a
  , int b
  , int c
  , DateValue d
  , DateValue e
  , DateValue f
  , string g , SqlColumn i) { DateValue j = null; string k, l; if(StringUtil2.IsNullOrEmpty(g)) { if(e != null) {
   j = e;
 }
 if(j == null && f != null) { j = f; }
 // For example, with an open-ended window, no max time, a key column and c = 5, the run start time
 // d becomes the recorded modification time.
 if(j == null && i != noKeyColumn && c > 0) { j = d; }
 k = "S"; l = "Records affected: " + b;
 }
 else { k = "E"; l = g; }
 statusStore.Upsert(a, j, d, k, l, b, "");
 }

 /// <summary>
 /// Builds the source list in one of three shapes: every table and view on the connection, the
 /// tables listed as included, or a single statement or table. When TableNamePrefix is set, each
 /// table is wrapped by CreatePrefixedSource.
 /// </summary>
 private ReplicateSource[] BuildSources(SqlReplicateStatement a) { ItemList<ReplicateSource
  > b = new ItemList<ReplicateSource
  >();
 string c = options.TableNamePrefix;
 if(a.IsReplicateAllQuery()) {
 bool d = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs);
 bool e = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas);
 TableInfoCollection f = Connection.ListTables(null, null, null);
 ItemEnumerator2<TableInfo
  > g = f.GetList().Iterate(); try {
  while(g.MoveNext()) { TableInfo h = g.Current;
  // The catalog and schema are kept only when the configuration says the provider supports several
  // of them; otherwise the table is named by its bare name.
  SqlTable i = new SqlTable(d ? h.GetCatalogName() : null, e ? h.GetSchemaName() : null, h.GetTableName());
  if(!StringUtil2.IsNullOrEmpty(c)) { b.Add(CreatePrefixedSource(i, c));
  } else { b.Add(new TableReplicateSource(this, i)); }

 }
 } finally {
   if(g != null) { ((IDisposable)g).Dispose();
 }
 }
 TableInfoCollection j = Connection.ListViews(null, null, null);
 ItemEnumerator2<TableInfo
  > k = j.GetList().Iterate(); try {
  while(k.MoveNext()) { TableInfo l = k.Current;
  SqlTable m = new SqlTable(d ? l.GetCatalogName() : null, e ? l.GetSchemaName() : null, l.GetTableName());
  if(!StringUtil2.IsNullOrEmpty(c)) { b.Add(CreatePrefixedSource(m, c));
  } else { b.Add(new TableReplicateSource(this, m)); }

 }
 } finally {
   if(k != null) { ((IDisposable)k).Dispose();
 }
 }
 // Tables named in the skip-tables configuration are parsed and rebuilt without any alias, then
 // removed before ResetState runs, so their metadata is never loaded.
 String[] o = ConfigHost.ConfigSource.GetConfigAsStringArray(DbOptions.ReplicationSkipTables);
 if(o != null && o.Length != 0) {
  String[]
   p = o; foreach(String q in p) {
  SqlTable r = AliasHelper.ParseTable(new SqlTokenizer(q));
  ExcludeTable(b, new SqlTable(r.GetCatalog(), r.GetSchema(), r.GetName()));
} }
 }
 else {
 if(a.GetIncludedTables().Size() > 0) {
  foreach(SqlTable t in a.GetIncludedTables()) {
 if(!StringUtil2.IsNullOrEmpty(c)) { b.Add(CreatePrefixedSource(t, c));
 }
 else { b.Add(new TableReplicateSource(this, t)); }
 } }
 else {
 if(a.GetCacheStatement() != null) {
 b.Add(new StatementReplicateSource(this, a.GetTableName(), a.GetCacheStatement()));
 }
 else {
 if(a.GetCacheStatement() == null) {
 b.Add(new TableReplicateSource(this, a.GetTable()));
 }
 }
 }
 }
 // ResetState loads column metadata and builds the column lists for each source. It must run
 // before the column exclusions below, which remove entries from those lists.
 ItemEnumerator2<ReplicateSource
   > s = b.Iterate();
   try {
   while(s.MoveNext()) { s.Current.ResetState(); } }
 finally {
   if(s != null) { ((IDisposable)s).Dispose();
 }
 }
 if(a.GetExcludedTables().Size() > 0) {
 foreach(SqlTable u in a.GetExcludedTables()) {
 ExcludeTable(b, u);
}
 }
 if(a.GetExcludedColumns().Size() > 0) {
 foreach(SqlColumn v in a.GetExcludedColumns()) {
 // An excluded column must name its table. A column whose table matches no source is silently
 // ignored, while a column with no table name throws.
 SqlTable w = v.GetTable(); if(w != null && !StringUtil2.IsNullOrEmpty(w.GetName())) { ReplicateSource x = FindSource(b, w); if(x != null) {
 x.ExcludeColumn(v.GetColumnName());
} } else { throw ErrorFactory2.CreateException("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", new Object[]{v.GetColumnName()}); }
}
 }
 return b.ToArray(); }

 private ColumnInfoCollection GetTableColumns(SqlTable a) { return Connection.GetColumns(a.GetCatalog(), a.GetSchema(), a.GetName(), true); }

 /// <summary>
 /// Fetches the column metadata of every table the statement reads from. Keys are the lowercased
 /// valid names that GetColumnMetadata looks up.
 /// </summary>
 private TypedHashtable<string
  , ColumnInfoCollection> GetStatementColumns(SqlStatement a) { TypedHashtable<string
  , ColumnInfoCollection> b = new TypedHashtable<string
  , ColumnInfoCollection>();
  foreach(SqlTable c in SqlUtilities.GetSourceTables(a)) { b.Put(c.GetValidName().ToLower(), Connection.GetColumns(c.GetCatalog(), c.GetSchema(), c.GetName(), true)); }
return b;
}

 /// <summary>
 /// Looks the name up among tables first, then among views, and takes the first match. It throws
 /// when neither list has one.
 /// </summary>
 private TableInfo GetTableInfo(SqlTable a) { TableInfoCollection b; TableInfoCollection c;
TableInfo d;
 b = Connection.ListTables(a.GetCatalog(), a.GetSchema(), a.GetName());
 if(b != null && b.GetCount() > 0) { d = b.GetTableAt(0); }
 else {
 c = Connection.ListViews(a.GetCatalog(), a.GetSchema(), a.GetName());
 if(c != null && c.GetCount() > 0) { d = c.GetTableAt(0); }
 else { throw ErrorFactory2.CreateException("ListTables", "A table could not be found that matches {0}.", new Object[]{a.GetFullName()}); } }
return d; }

 /// <summary>
 /// Removes only the first source that FindSource matches and logs the exclusion. When nothing
 /// matches, it logs a warning and the list is left unchanged.
 /// </summary>
 private void ExcludeTable(ItemList<ReplicateSource
   > a, SqlTable b) { ReplicateSource c = FindSource(a, b);
 if(c != null) { a.Remove(c); if(logger != null) { logger.Log(4, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
 , "Exclude the table '" + b.GetFullName('[', ']') + "'"); }
 } else if(logger != null) { logger.Log(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] Warning"
 , "Unable to exclude the table '" + b.GetFullName('[', ']') + "'. No such table included in the current Replication.", "SQL ", "Transc"); } }

 /// <summary>
 /// Wraps a table as a SELECT * source whose cache table is the prefix plus the table name. For
 /// example, prefix "repl_" and table Orders give the cache table repl_Orders, which
 /// StatementReplicateSource.ResetState takes from this replacement ReplicateStatement.
 /// </summary>
 private ReplicateSource CreatePrefixedSource(SqlTable a , String b) { SqlQueryStatement c = new SqlSelectStatement(new CustomCompareDialect());
 SqlCollection<SqlColumn> d = new SqlCollection<SqlColumn>();
 d.Add(new SqlWildcardColumn());
 c.SetTable(a); c.SetColumns(d);
 StatementReplicateSource e = new StatementReplicateSource(this, a.GetName(), c);
 SqlReplicateStatement f = new SqlReplicateStatement(null); SqlTable g = new SqlTable(b + a.GetName());
 f.SetTable(g);
 f.SetCacheStatement(c);
 e.ReplicateStatement = f;

 return e; }

 /// <summary>
 /// Finds the lower bound of a first run that has no stored modification time. It tries the
 /// configured min-date query first, then the configured min function, then the configured start
 /// date. Sources without a key get null.
 /// </summary>
 private DateValue GetInitialStartDate(ReplicateSource a) { SqlColumn b = a.GetKeyColumn(); if(b == noKeyColumn) { return null; }
DateValue c = QueryMinDate(a, b);
 if(c == null) {
 c = QueryMinFunction(a, b);
 }
 if(c == null) {
  c = GetConfiguredStartDate();
 }
 return c; }

 /// <summary>
 /// A start date that fails to parse is logged and treated as absent (null).
 /// </summary>
 private DateValue GetConfiguredStartDate() { String a = ConfigHost.ConfigSource.GetConfigAsString(DbOptions.ReplicationStartDate, null); if(StringUtil2.IsNullOrEmpty(a)) { return null; }
DateValue b = null;
 try {
 b = DateValue.Parse(a); }
 catch(Exception c) {
 if(logger != null) {
 logger.Log(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
  , StringUtil2.GetMessage(c), "SQL ", "Transc"); }
 }
 return b; }

 /// <summary>
 /// Builds a one-column SELECT that applies the configured function to the key column over the
 /// source statement's table, and reads the first value as a date. Any error is logged and yields
 /// null, which lets GetInitialStartDate fall through to the next option.
 /// </summary>
 private DateValue QueryMinFunction(ReplicateSource a, SqlColumn b) { String c = ConfigHost.ConfigSource.GetConfigAsString(DbOptions.ReplicationMinFunction, null);
 if(StringUtil2.IsNullOrEmpty(c)) { return null; }
CachedSelectQuery d = null;
 IResultSet e = null;
 DateValue f = null;
 try {
 SqlCollection<SqlExpression
  > g = new SqlCollection<SqlExpression
  >();
 g.Add(new SqlGeneralColumn(b.GetColumnName()));
 SqlCollection<SqlColumn
  > h = new SqlCollection<SqlColumn
  >();
 h.Add(new SqlFormulaColumn(c, "Min", g));
 SqlSelectStatement g2 = new SqlSelectStatement(null);
 g2.SetTable(a.GetSourceStatement().GetTable());
 g2.SetColumns(h);
 SqlBuilder sqlB = SqlBuilder.CreateBuilder();
 sqlB.SetStatement(g2);
 d = new CachedSelectQuery();
 d.Initialize(Connection);
 d.SetParser(SqlParser.Parse(sqlB.Build()));
 d.SetCommandTimeout(1);
 d.RefreshTable();
 e = ExecuteCacheQuery(d);
 if(e.Next()) { f = (DateValue)e.GetValue(0, 6);
 }
 }
 catch(Exception ex) {
 if(logger != null) {
 logger.Log(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
  , StringUtil2.GetMessage(ex), "SQL ", "Transc"); }
 } finally {
   if(e != null) { try {
   e.Close();
  } catch(Exception) {
   } }
   if(d != null) { try {
   d.CloseStatement();
  } catch(Exception) {
 }
 }
 }
 return f; }

 /// <summary>
 /// Fills the configured query template by replacing the tokens "table" and "time_check_column"
 /// with the SQL built for the source table and the key column. It then reads the first value as a
 /// date. Errors are logged and yield null.
 /// </summary>
 private DateValue QueryMinDate(ReplicateSource a , SqlColumn b) { String c = ConfigHost.ConfigSource.GetConfigAsString(DbOptions.ReplicationMinDateQuery, null);
 if(StringUtil2.IsNullOrEmpty(c)) { return null; } 
 CachedSelectQuery d = null;
 IResultSet e = null;
 DateValue f = null; 
 try {
 SqlBuilder h = SqlBuilder.CreateBuilder();

 SqlCollection<SqlColumn
  > i = new SqlCollection<SqlColumn
  >();
 i.Add(b);
 SynchronizedHashtable j = new SynchronizedHashtable(); j.Put("table", h.BuildTable(a.GetSourceTable()));
 j.Put("time_check_column", h.BuildColumns(i));

 c = StringUtil2.ReplaceTokens(c, j);
 SqlParser g = EvdeFen.Sql.SqlParser.Parse(c);
 d = new CachedSelectQuery();
 d.Initialize(Connection);
 d.SetParser(g);
 d.SetCommandTimeout(1);
 d.RefreshTable();
 e = ExecuteCacheQuery(d);
 if(e.Next()) { f = (DateValue)e.GetValue(0, 6); }
 }
 catch(Exception ex) {
 if(logger != null) {
 logger.Log(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
  , StringUtil2.GetMessage(ex), "SQL ", "Transc"); }
 } finally {
   if(e != null) { try {
   e.Close();
  } catch(Exception) {
   } }
   if(d != null) { try {
   d.CloseStatement();
  } catch(Exception) {
 }
 }
 }
 return f; }

 /// <summary>
 /// Returns true when a replicate should go ahead. It returns false only when the tolerance is
 /// non-zero, neither DropExisting nor WithTruncate is set, a last run time is known, and the
 /// difference from now to that time is below toleranceSeconds. An error while computing the
 /// difference also counts as outside the tolerance.
 /// </summary>
 private bool IsOutsideTolerance(DateValue a) { if(toleranceSeconds == 0) { return true; }
if(options.DropExisting || options.WithTruncate) { return true; }
if(a == null) { return true; }
 try { if(DateValue.Now().DifferenceIn(a, 3) < toleranceSeconds) { return false; } }
 catch(Exception) { }
 return true; }

 /// <summary>
 /// The configured ReplicateStartDate only applies to sources that have a key column.
 /// </summary>
 private DateValue GetStartDate(ReplicateSource a) { if(a.GetKeyColumn() == noKeyColumn) { return null; }
return startDate; }

 /// <summary>
 /// Returns the lower bound plus the given number of minutes, capped at endDate. For example, a
 /// lower bound of 10:00, a 60-minute interval and an end of 10:30 return 10:30. Without an end
 /// date, a bound that reaches past now gives null. A non-positive interval or a null lower bound
 /// also gives null, which leaves the window open-ended.
 /// </summary>
 private DateValue GetNextBound(DateValue a , int b) { if(b > 0 && a != null) {
 DateValue c = new DateValue(a.GetDateTime()); c.AddMinutes(b); if(this.endDate != null) { if(c.CompareTo(this.endDate) < 0) { return c; } else { return this.endDate; }
 }
 else {
 if(c.CompareTo(DateValue.Now()) < 0) { return c; }
 }
}
 return null;
 }

 /// <summary>
 /// Created lazily, and it needs statusStore to be set already, because its connection is opened
 /// through the store.
 /// </summary>
 private StatusTableManager GetStatusTableManager() { if(statusTableManager == null) { statusTableManager = new StatusTableManager(Connection, statusStore.OpenConnection(), options); }
return statusTableManager; }

 private IResultSet UpgradeStatus(SqlReplicateStatement a) { StatusTableManager b = GetStatusTableManager(); return new ResultSetBuilder(Connection, null).ApplyLimit(b.UpdateStatus(a, statusStore.GetSourceName(), statusStore.GetDestinationName())).GetResultSet(); }

 /// <summary>
 /// Puts a CachedQueryBase into cache mode 1 before running it with an empty parameter set. It logs
 /// the query text and the elapsed milliseconds; on error it logs and rethrows.
 /// </summary>
 private IResultSet ExecuteCacheQuery(SqlStatementExecutor a) { try {
 if(logger != null) { logger.Log(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] "
  , LocalizedMessages2.Format("Executing cache query: [{0}]", new Object[]{a.GetParser().GetOriginal()}), "META", "Cache "); }
 long b = SystemHelpers.NowUnixMillis(); if(a is CachedQueryBase) { ((CachedQueryBase)a).SetCacheMode(1); }
 IResultSet c = a.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
 if(logger != null) { logger.Log(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
  , LocalizedMessages2.Format("Success: ({0} ms)"
  , new Object[]{SystemHelpers.NowUnixMillis() - b}), "SQL ", "Transc"); }
 return c;
 }
 catch(Exception d) {
 if(logger != null) { logger.Log(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
  , LocalizedMessages2.Format("Error: {0}", new Object[]{StringUtil2.GetMessage(d)}), "SQL ", "Transc"); }
 throw; } }

 /// <summary>
 /// Runs one window query and copies the first result row's summary into the ReplicateQuery. The
 /// result set is closed on every path, and the returned value is the affected row count.
 /// </summary>
 private int ExecuteReplicateQuery(CacheStatementExecutor a , ReplicateQuery b) { IResultSet c = null;
 try {
 c = RunQuery(a, b.BuildParameters());
 ReplicateResultReader d = new ReplicateResultReader(c);
 d.ReadResult();
 b.maxTime = d.lastRecordMaxTime;
 b.affectedRows = d.affectedRowCount;
 b.errorMessage = d.lastErrorMessage;
 } catch(Exception e) {
 if(logger != null) { logger.Log(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] "
  , StringUtil2.GetMessage(e), "META", "Cache "); }
 throw;
 } finally {
   if(c != null) { try {
   c.Close();
  }catch(Exception) { }
 }
 }
 return b.affectedRows; }

 private NamedLock AcquireLock(SqlTable a) { NamedLock b = NamedLock.Create(a.GetFullName(), 0);
 // The wait comes from the ReplicateWaitTime connection property, falling back to 20*60*1000.
 int c = StringUtil2.ToInt(this.Connection.GetConnectionProperty("ReplicateWaitTime"), 20 * 60 * 1000);
 b.Wait(c); return b; }

 /// <summary>
 /// A null lock means AcquireLock never returned one, so there is nothing to pulse.
 /// </summary>
 private void ReleaseLock(NamedLock a) { if(a != null) { a.Pulse();
 } }

 /// <summary>
 /// The executor reuses the command's cache connection when GetConnection has already set one.
 /// </summary>
 private CacheStatementExecutor CreateExecutor() { CacheStatementExecutor a = new CacheStatementExecutor(false);
 if(cacheConnection != null) { a.SetDataAccess(cacheConnection);
 } return a; }

/// <summary>
/// Carries one parsed window query with its bounds. ExecuteReplicateQuery fills maxTime,
/// affectedRows and errorMessage after the query runs.
/// </summary>
internal sealed class ReplicateQuery {
 public readonly SqlParser command;
 public readonly DateValue startValue;
 public readonly DateValue endValue;
 public DateValue maxTime;
 public int affectedRows;
 public String errorMessage;
 public QueryParameterCollection parameters;
 public ReplicateQuery(SqlParser a
  , DateValue b
  , DateValue c, QueryParameterCollection d) { command = a; startValue = b; endValue = c;
 maxTime = null; affectedRows = 0; errorMessage = null; parameters = d; }

 /// <summary>
 /// Copies the caller's parameters and then adds replparam1 for the start bound. replparam2 is
 /// added only when both bounds exist, which matches BuildReplicateQuery, where the upper condition
 /// sits inside the lower-bound check.
 /// </summary>
 public QueryParameterCollection BuildParameters() { QueryParameterCollection a = new QueryParameterCollection();
 if(parameters != null) { foreach(QueryParameter
  c in parameters) { a.Add(c); } }
 if(startValue != null) { a.Add(new QueryParameter("replparam1", 6, startValue));
 if(endValue != null) { a.Add(new QueryParameter("replparam2", 6, endValue)); }
 }
 return a;
 }
}
/// <summary>
/// Reads only the first row of a replicate result. It finds the columns by name, and any column
/// that is missing or null keeps its default value.
/// </summary>
internal sealed class ReplicateResultReader {
 public DateValue lastRecordMaxTime;
 public int affectedRowCount;
 public String lastErrorMessage;
 private IResultSet resultSet;
 public ReplicateResultReader(IResultSet a) { resultSet = a; }
 public void ReadResult() { if(resultSet.Next()) {
ColumnInfoCollection a = new ColumnInfoCollection(resultSet.GetMetadata());
 int b = a.IndexOfColumn("LAST_RECORD_MAX_TIME", null);
 if(b > -1) { Object c = resultSet.GetValue(b, 6);
 if(c != null) { lastRecordMaxTime = (DateValue)c; }
 }
 b = a.IndexOfColumn("AFFECTED_ROWS", null);
 if(b > -1) {
 Object d = resultSet.GetValue(b, 11);
 if(d != null) { affectedRowCount = (int)d; }
 }
 b = a.IndexOfColumn("LAST_ERROR_MESSAGE", null);
 if(b > -1) { lastErrorMessage = (String)resultSet.GetValue(b, 16);
 } }
 }
}
/// <summary>
/// Base for one table or statement that is replicated into one cache table. A subclass's ResetState
/// builds the columns and the cache table and then calls the base version, which clears the
/// counters and keyColumn so the key is looked up again.
/// </summary>
internal abstract class ReplicateSource {
 public SqlTable SourceTable;
 public SqlReplicateStatement ReplicateStatement;
 protected ReplicateCommand owner;
 protected ILogger logger;
 protected ReplicationOptions options;
 protected SqlColumn keyColumn;
 protected SqlTable queryTable;
 protected SqlTable cacheTable;
 protected SqlCollection<SqlColumn
  > columns;
 protected int upsertedCount;
 protected int deletedCount;

 protected ReplicateSource(ReplicateCommand a
  , SqlTable b)
 : base() { owner = a;
 SourceTable = b; logger = owner.Connection.GetLogger();
 // Defaults to the command's parsed REPLICATE statement, which TableReplicateSource and
 // CreatePrefixedSource replace with one of their own.
 options = owner.options; ReplicateStatement = a.GetParser().GetReplicate(); }

 public abstract void ExcludeColumn(String a);

 public abstract SqlTable GetSourceTable();

 public abstract SqlStatement GetSourceStatement();

 public abstract SqlTable GetCacheTable();

 public abstract SqlColumn GetKeyColumn();

 protected abstract ColumnInfoCollection GetColumnMetadata(SqlTable a);

 public int GetUpsertedCount() { return this.upsertedCount; }

 public int GetDeletedCount() { return deletedCount; }

 public virtual void ResetState() { upsertedCount = 0; deletedCount = 0; keyColumn = null; }

 /// <summary>
 /// Loads the last run and modification times from the status store unless the data is being
 /// dropped or truncated. It skips the source if it is still within the tolerance. It then walks
 /// the time windows starting from the last modification time. Each window runs the deleted-rows
 /// query first and the replicate query second, then records its status. The return value is the
 /// cumulative upserted count.
 /// </summary>
 public int Replicate(String a , EvdeFen.Sql.QueryParameterCollection ab) { DateValue b = DateValue.Now(); this.upsertedCount = 0; deletedCount = 0; DateValue c = null; DateValue d = null; bool e = false; if(owner.statusStore != null && !options.DropExisting && !options.WithTruncate) { owner.statusStore.LoadStatus(ReplicateStatement); if(owner.statusStore.MoveNext()) { e = true; c = owner.statusStore.GetLastRunTime(); d = owner.statusStore.GetLastModTime();
 } }
 if(!owner.IsOutsideTolerance(c)) { if(logger != null) { logger.Log(2, "[" + owner.Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] "
  , "LastModifiedTime, '" + (d == null ? "" : c.ToString()) + "' is within Cache Tolerance. Skipping Replicate command."
  , "META", "Cache ");
}
 // A skipped source returns zero, and its counters stay at the zero set above.
 return 0; }
 bool f = false; ReplicateWindow g = new ReplicateWindow(this, d);
 CacheStatementExecutor h = owner.CreateExecutor();
 ReplicateQuery i = BuildReplicateQuery(g, ab); ReplicateQuery j = null;
 // The deleted-rows query is only built when a status row already exists, meaning the cache has
 // been filled before.
 if(e) { j = this.BuildDeletedQuery(g); }
 // BuildReplicateQuery returns null for a source without columns, so the loop never runs for such
 // a source.
 try { while(i != null) {
 if(j != null) { try { PrepareDeleted(h, a, j);
 // Errors from the deleted-rows query are swallowed when IgnoreDeletedErrors is set and rethrown
 // otherwise.
 owner.ExecuteReplicateQuery(h, j); } catch(Exception) { if(!options.IgnoreDeletedErrors) { throw; } } }
 // From the second window on, the lowest bit of the validation and resolve flags is cleared. The
 // parse flags lose it too, unless ordered is set.
 PrepareReplicate(h, a, i); if(f) { if(!h.options.ordered) { h.options.parseFlags &= -2; } h.options.validationFlags &= -2;
 h.options.resolveFlags &= -2;
  h.options.trace = true; }
 this.upsertedCount += owner.ExecuteReplicateQuery(h, i);
 // An error reported inside the result row becomes an exception, which the catch below records as
 // an "E" status before rethrowing.
 if(!StringUtil2.IsNullOrEmpty(i.errorMessage)) { throw new Exception(i.errorMessage); }
 if(owner.statusStore != null) { owner.RecordStatus(ReplicateStatement, this.upsertedCount, i.affectedRows, b, i.endValue, i.maxTime, i.errorMessage, this.keyColumn); }
 if(!g.AdvanceWindow()) { break; }
 i = BuildReplicateQuery(g, ab);
 if(e) { j = this.BuildDeletedQuery(g); }
 // Each following window gets its own start time for RecordStatus.
 b = DateValue.Now(); f = true; } }
 catch(Exception k) { if(i != null && owner.statusStore != null) { i.errorMessage = StringUtil2.GetMessage(k);
 owner.RecordStatus(ReplicateStatement, this.upsertedCount, i.affectedRows, b, i.endValue, i.maxTime, i.errorMessage, this.keyColumn); }
 throw; }
 finally {
   try {
   h.CloseStatement(); }
  catch(Exception) { }
 }
 return this.upsertedCount; }

 /// <summary>
 /// Drops the catalog and the schema unless the configuration says the provider supports several of
 /// them.
 /// </summary>
 protected SqlTable GetMappedTable(SqlTable a) { String b = null; String c = null; if(ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) { b = a.GetCatalog(); }
 if(ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) { c = a.GetSchema(); }
return new SqlTable(b, c, a.GetName()); }

 /// <summary>
 /// When the destination stores upper- or lowercase identifiers, returns a new column whose alias
 /// is the cased alias or column name. Uppercase wins when both options are set. For example,
 /// CustName becomes the alias CUSTNAME. Wildcards are left alone, and formula or constant columns
 /// are recased only when they have an alias.
 /// </summary>
 protected SqlColumn ApplyCaseToColumn(SqlColumn a) { bool b = options.StoresUpperCaseIdentifiers;
 bool c = options.StoresLowerCaseIdentifiers;
 if(b
  || c) {
 if(a is SqlGeneralColumn && !(a is SqlWildcardColumn)) { String d = a.GetColumnName();
 if(a.HasAlias()) { d = a.GetAlias(); }
 d = ApplyCase(d, b, c); a = new SqlGeneralColumn(a.GetTable(), a.GetColumnName(), d, a.GetValueExpr(), true); }
 else {
  if(a is SqlFormulaColumn) {
  SqlFormulaColumn d = (SqlFormulaColumn)a;
  if(d.HasAlias()) {
  String e = ApplyCase(a.GetAlias(), b, c); a = new SqlFormulaColumn(d.GetColumnName(), e, d.GetParameters(), true, d.GetOverClause()); }
 }
 else {
  if(a is SqlConstantColumn) {
  SqlConstantColumn d = (SqlConstantColumn)a;
  if(d.HasAlias()) { a = new SqlConstantColumn(ApplyCase(a.GetAlias(), b, c), (SqlValueExpression)d.GetExpr()); }
 }
 }
 }
}
 return a; }

 protected SqlTable ApplyCaseToTable(SqlTable a) { bool b = options.StoresUpperCaseIdentifiers;
 bool c = options.StoresLowerCaseIdentifiers;
 if(b
  || c) {
 String d = ApplyCase(a.GetCatalog(), b, c); String e = ApplyCase(a.GetSchema(), b, c); String f = ApplyCase(a.GetName(), b, c); return new SqlTable(d, e, f); }
return a;
 }

 /// <summary>
 /// Decides whether the copy is split into time windows. The answer is false when partial
 /// replication is ignored or when there is no key, and true for a SELECT over several tables. On a
 /// first run, a table listed in the ignore-intervals configuration (compared in lowercase) also
 /// gets false.
 /// </summary>
 private bool UsesIntervals(DateValue a) { if(options.IgnorePartialReplicate) { return false; }
if(this.GetKeyColumn() == noKeyColumn) { return false; }
SqlStatement b = this.GetSourceStatement();
 if(b is SqlSelectStatement && ((SqlSelectStatement)b).GetTables().Size() > 1) { return true; }
if(a == null) { String c = b.GetTable().GetName().ToLower();
  String[] h = ConfigHost.ConfigSource.GetConfigAsStringArray(DbOptions.IgnoreIntervalsOnInitialReplicate);
  if(h != null) {
  foreach(String f in h) { if(f.ToLower().Equals(c)) { return false; }
 } }
 }
 return true; }

 private ReplicateQuery BuildReplicateQuery(ReplicateWindow a , EvdeFen.Sql.QueryParameterCollection ab) { if(this.GetSourceStatement().GetColumns().Size() == 0) { return null; }
SqlCacheStatement b = new SqlCacheStatement(null); b.SetTable(this.GetCacheTable());
 SqlStatement c = (SqlStatement)this.GetSourceStatement().Clone(); SqlColumn d = this.GetKeyColumn();
 if(d != noKeyColumn) {
 // Rejects a user WHERE clause that already filters on the key column, since the window conditions
 // use that column.
 CheckCriteria(this.GetSourceStatement().GetCriteria(), d.GetColumnName());
 if(a.lowerBound != null) {
 c.AddCondition(new SqlCriteria(d, a.lowerComparison, new SqlValueExpression("@replparam1")));
 if(a.upperBound != null) { c.AddCondition(new SqlCriteria(d, a.upperComparison, new SqlValueExpression("@replparam2"))); }
}
 }
b.SetCacheStatement(c);
 SqlBuilder e = SqlBuilder.CreateBuilder();
 e.SetStatement(b);
return new ReplicateQuery(EvdeFen.Sql.SqlParser.Parse(e.Build()), a.lowerBound, a.upperBound, ab);
 }

 /// <summary>
 /// Returns null whenever deleted rows cannot or should not be fetched: the feature is turned off
 /// in the configuration, there is no lower bound, deletes are skipped, data is dropped or
 /// truncated, there is no key, there is no single source table, or the table reports
 /// SupportGetDeleted as false.
 /// </summary>
 private ReplicateQuery BuildDeletedQuery(ReplicateWindow a) { if(!ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.ReplicationSupportDeleted, false)) { return null; }
if(a.lowerBound == null) { return null; }
if(options.SkipDeleted || StringUtil2.EqualsIgnoreCase(options.DeletionBehavior, "SkipDelete")
  || options.DropExisting || options.WithTruncate) {
 if(options.SkipDeleted || StringUtil2.EqualsIgnoreCase(options.DeletionBehavior, "SkipDelete")) {
 if(logger != null) { logger.Log(2, "[" + owner.Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] "
  , "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all."
  , "META", "Cache "); } }
return null; }
SqlColumn b = this.GetKeyColumn();
 if(b == noKeyColumn) { return null; }
SqlTable c = this.GetSourceTable();
 if(c == null) { return null; }
 TableInfo d = owner.GetTableInfo(c); if(d != null && !StringUtil2.ToBoolean(d.GetExtraInfo("SupportGetDeleted"), true)) { return null; }
// Any alias is stripped because the get-deleted statement is built against the bare table name.
if(c.HasAlias()) { c = new SqlTable(c.GetCatalog(), c.GetSchema(), c.GetName()); }
SqlGetDeletedStatement e = new SqlGetDeletedStatement(null); e.SetTable(c);
 e.SetCriteria(new SqlCriteria(b, a.lowerComparison, new SqlValueExpression("@replparam1")));
 if(a.upperBound != null) { e.AddCondition(new SqlCriteria(b, a.upperComparison, new SqlValueExpression("@replparam2"))); }
SqlCacheStatement f = new SqlCacheStatement(null); f.SetTable(this.GetCacheTable());
 f.SetCacheStatement(e);
 return new ReplicateQuery(EvdeFen.Sql.SqlParser.Parse(SqlBuilder.CreateBuilder().Build(f)), a.lowerBound, a.upperBound, null); }

 /// <summary>
 /// Reinitializes the shared executor for each window with the query, the column definitions and
 /// the translated options. verbose is set only when the window has an upper bound.
 /// </summary>
 private void PrepareReplicate(CacheStatementExecutor a , String b , ReplicateQuery c) { if(c != null) {
 a.Initialize(owner.Connection);
 a.SetParser(c.command);
 a.SetColumnDefinitions(ReplicateStatement.GetColumnDefinitions());
 a.SetCommandTimeout(1);
 a.SetRowTransformer(owner.Connection.GetRowTransformer());
 a.SetDataAccess(owner.cacheConnection);
 ParseOptions d = new ParseOptions();
 this.ApplyOptions(d);
 if(options.DropExisting || options.WithTruncate) { d.trace = false; }
 d.prefix = b; d.verbose = c.endValue != null;
 a.options = d;
 a.RefreshTable();
 }
 }

 /// <summary>
 /// Unlike PrepareReplicate, this sets no column definitions and forces parseFlags to 4 after
 /// ApplyOptions runs.
 /// </summary>
 private void PrepareDeleted(CacheStatementExecutor a , String b , ReplicateQuery c) { if(c != null) {
 a.Initialize(owner.Connection);
 a.SetParser(c.command);
 a.SetCommandTimeout(1);
 a.SetRowTransformer(owner.Connection.GetRowTransformer());
 a.SetDataAccess(owner.cacheConnection);
 ParseOptions d = new ParseOptions();
 this.ApplyOptions(d);
 d.parseFlags = 4; d.prefix = b; d.verbose = true;
 a.options = d;
 a.RefreshTable();
 }
 }

 /// <summary>
 /// Walks AND/OR conditions and NOT conditions recursively and checks both sides of each leaf
 /// criterion. Any other expression type is not inspected.
 /// </summary>
 private void CheckCriteria(SqlExpression a , String b) { if(a != null) {
 if(a is SqlCondition) {
 SqlCondition c = (SqlCondition)a; CheckCriteria(c.GetLeft(), b);
 CheckCriteria(c.GetRight(), b); return; }
 else {
 if(a is SqlConditionNot) { SqlConditionNot c = (SqlConditionNot)a; CheckCriteria(c.GetCondition(), b); return; }
 else {
 if(a is SqlCriteria) {
 SqlCriteria c = (SqlCriteria)a;
 CheckColumn(c.GetLeft(), b); CheckColumn(c.GetRight(), b); }
 }
 }
 }
 }

 private void CheckColumn(SqlExpression a , String b) { if(a != null
  && a is SqlColumn
  && StringUtil2.EqualsIgnoreCase(((SqlColumn)a).GetColumnName(), b)) { throw ErrorFactory2.CreateException("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", new Object[]{b}); }
 }

 /// <summary>
 /// Translates ReplicationOptions into ParseOptions fields. DropExisting alone or with AlterSchema
 /// gives validation flags 59, AlterSchema alone gives 58, and neither gives 0. The key column's
 /// name goes into suffix, and prefix is left null for the caller to set.
 /// </summary>
 private void ApplyOptions(ParseOptions a) { ReplicationOptions b = options;
 a.parseFlags = 3;
if(b.AlterSchema && b.DropExisting) { a.validationFlags = 59; }
else {
 if(b.AlterSchema && !b.DropExisting) { a.validationFlags = 58; }
 else {
 if(!b.AlterSchema && b.DropExisting) { a.validationFlags = 59; }
 else { a.validationFlags = 0; }
 }
 }
 a.resolveFlags = 0;
 if(b.WithTruncate && !b.DropExisting) { a.resolveFlags |= 1; }
 if(b.AutoTruncateStrings) { a.resolveFlags |= 2; }
 if(b.ReplaceInvalidDatesWithNull) { a.resolveFlags |= 4; }
 if(b.StoresUpperCaseIdentifiers) { a.depth = 1; }
 else {
 if(b.StoresLowerCaseIdentifiers) { a.depth = 2; }
 else { a.depth = 0; }
 }
 if(b.TreatWarningAsError != null) {
 for(int i = 0; i < b.TreatWarningAsError.Length; i++) {
 if(StringUtil2.EqualsIgnoreCase(b.TreatWarningAsError[i], "DATA_TRUNCATE")) { a.extraFlags |= 1; }
} }
 a.retries = b.DisableBackup ? 0 : 1;
 a.maxItems = b.BatchSize; a.isStrict = false; a.priority = b.ColumnNameMaxSize;
 a.maxLength = b.CommandTimeout;
 a.enabled = true; a.trace = true; a.limit = b.LongTextSize;
 a.mode = b.BytesPerCharacter; a.suffix = (this.GetKeyColumn() == noKeyColumn) ? null : this.GetKeyColumn().GetColumnName(); a.timeout = b.TransactionSize;
 a.prefix = null;
 a.allowEmpty = !b.ColumnNameIncludeVowels; a.label = b.TempTableSuffix; a.useAlias = b.MergeAlways;
 a.path = b.CustomizedDatetimeFormat; a.root = b.Culture;
 a.recursive = b.StoreGmtDateTime; a.filter = b.DeletionBehavior;
 a.ordered = b.UseSourceSchemaInMerge; }

 /// <summary>
 /// Null or empty names are returned unchanged, and uppercase takes precedence over lowercase.
 /// </summary>
 private String ApplyCase(String a , bool b , bool c) {
 String d = a;
 if(StringUtil2.IsNullOrEmpty(a)) { return a; }
if(b) { return d.ToUpper(); }
if(c) { return d.ToLower(); }
return d;
 }


 /// <summary>
 /// Tracks the current key-column bounds of a source. Without intervals, both bounds stay null and
 /// the source runs as one unbounded query. With a last modification time of 09:00, a 60-minute
 /// interval and an end of 12:00, the windows are (09:00,10:00], (10:00,11:00] and (11:00,12:00].
 /// </summary>
 private sealed class ReplicateWindow {
 private ReplicateSource source;
 public DateValue lowerBound;
 public DateValue upperBound;
 public ComparisonType lowerComparison;
 public ComparisonType upperComparison;

 public ReplicateWindow(ReplicateSource a , DateValue b) { source = a;
 this.lowerComparison = ComparisonType.BIGGER; upperComparison = ComparisonType.SMALLER_EQUAL;
 if(a.UsesIntervals(b)) { this.lowerBound = b;
 // With no stored modification time, the lower bound becomes inclusive and falls back first to the
 // configured start date, then to GetInitialStartDate.
 if(this.lowerBound == null) { lowerComparison = ComparisonType.BIGGER_EQUAL; this.lowerBound = a.owner.GetStartDate(a); }
 if(this.lowerBound == null) { this.lowerBound = a.owner.GetInitialStartDate(a); }
 if(this.lowerBound != null) { upperBound = a.owner.GetNextBound(this.lowerBound, a.options.ComputeIntervalMinutes()); } }
 }

 /// <summary>
 /// Stops when there is no upper bound or when the upper bound has reached endDate. Otherwise, the
 /// old upper bound becomes the new exclusive lower bound.
 /// </summary>
 public bool AdvanceWindow() { if(upperBound == null) { return false; }
if(upperBound != null && source.owner.endDate != null && upperBound.CompareTo(source.owner.endDate) >= 0) { return false; }
this.lowerBound = upperBound;
 if(this.lowerBound != null) { lowerComparison = ComparisonType.BIGGER; upperBound = source.owner.GetNextBound(this.lowerBound, source.options.ComputeIntervalMinutes()); }
 return true; }
}
}
/// <summary>
/// Replicates one table by selecting all of its columns except pseudo columns into a cache table
/// named after that table.
/// </summary>
internal sealed class TableReplicateSource : ReplicateSource {
 private ColumnInfoCollection columnInfo;
 private SqlSelectStatement selectStatement;

 public TableReplicateSource(ReplicateCommand a, SqlTable b)
 : base(a, b) {
 // Each table gets its own replicate statement, carrying the command's options and column
 // definitions, so status rows are stored per table.
 ReplicateStatement = new SqlReplicateStatement(null);
 ReplicateStatement.SetTable(b);
 ReplicateStatement.SetOptions(a.GetParser().GetReplicate().GetOptions());
 ReplicateStatement.SetColumnDefinitions(a.GetParser().GetReplicate().GetColumnDefinitions());
 }

 /// <summary>
 /// Reloads the column metadata and rebuilds the column list and the SELECT. Any earlier
 /// ExcludeColumn changes are lost when this runs.
 /// </summary>
 public override void ResetState() { columnInfo = owner.GetTableColumns(this.SourceTable);
 queryTable = this.GetMappedTable(this.SourceTable); columns = new SqlCollection<SqlColumn
  >();
 foreach(ColumnInfo b in columnInfo.ToArray()) {
 if(!StringUtil2.ToBoolean(b.GetExtraInfo("IsPseudoColumn"), false)) { columns.Add(this.ApplyCaseToColumn(new SqlGeneralColumn(this.GetMappedTable(this.SourceTable), b.GetColumnName()))); }
 } selectStatement = new SqlSelectStatement(null);
 selectStatement.SetTable(queryTable); selectStatement.SetColumns(columns);
 cacheTable = this.ApplyCaseToTable(new SqlTable(this.SourceTable.GetName()));
 base.ResetState();
 }

 /// <summary>
 /// Matches the column name without regard to case; a name that matches no column is ignored.
 /// </summary>
 public override void ExcludeColumn(String a) { SqlColumn b = this.FindColumn(a);
 if(b != null) { columns.Remove(b);
 } }

 public override SqlTable GetSourceTable() {
 return queryTable;
 }

 public override SqlStatement GetSourceStatement() {
 return selectStatement;
 }

 public override SqlTable GetCacheTable() {
 return cacheTable;
 }

 /// <summary>
 /// Uses the first candidate key column that appears in the table's metadata. The result is cached,
 /// and noKeyColumn is stored when none of the candidates appears.
 /// </summary>
 public override SqlColumn GetKeyColumn() { if(this.keyColumn == null) { String[] a = QueryRewriter.GetKeyColumns(owner.Connection, this.SourceTable, owner.logger);
  ColumnInfoCollection b = this.GetColumnMetadata(null);
  foreach(String c in a) {
  if(b.ContainsColumn(c)) { this.keyColumn = new SqlGeneralColumn(c); break;
 } }
 if(this.keyColumn == null) { this.keyColumn = noKeyColumn; } }
 return this.keyColumn; }

 protected override ColumnInfoCollection GetColumnMetadata(SqlTable a) { return columnInfo; }

 private SqlColumn FindColumn(String a) { foreach(SqlColumn b in columns) {
 if(StringUtil2.EqualsIgnoreCase(a, b.GetColumnName())) { return b; }
} return null; }

}
/// <summary>
/// Replicates the result of a SQL statement into the cache table named by ReplicateStatement; this
/// source ignores column exclusions.
/// </summary>
internal sealed class StatementReplicateSource : ReplicateSource {
 private SqlStatement statement;
 private TypedHashtable<string
   , ColumnInfoCollection> tableColumns;

 public StatementReplicateSource(ReplicateCommand a, String b, EvdeFen.Sql.SqlStatement ab)
  : base(a, new SqlTable(b)) { statement = ab; }

 /// <summary>
 /// Column metadata is fetched for every source table, and the statement's columns are cased on
 /// clones.
 /// </summary>
 public override void ResetState() { tableColumns = owner.GetStatementColumns(statement);
 columns = new SqlCollection<SqlColumn>();
 foreach(SqlColumn b in this.statement.GetColumns()) { columns.Add(this.ApplyCaseToColumn((SqlColumn)b.Clone())); }
cacheTable = this.ApplyCaseToTable(ReplicateStatement.GetTable());
 base.ResetState();
 }

 public override void ExcludeColumn(String a) { }

 public override SqlTable GetSourceTable() {
 // A SELECT over several tables has no single source table, which turns off the deleted-rows query
 // for that source.
 if(this.statement is SqlSelectStatement && ((SqlSelectStatement)this.statement).GetTables().Size() > 1) { return null; }
 return this.statement.GetTable();
 }

 public override SqlStatement GetSourceStatement() {
 return this.statement;
 }

 public override SqlTable GetCacheTable() {
 return cacheTable;
 }

 /// <summary>
 /// Looks for a key column table by table. A pseudo key column is taken by its metadata name.
 /// Otherwise, the key is taken when the statement exposes it as a resolved column, or when a
 /// wildcard covers its table. The name is qualified with the table only when the statement reads
 /// several tables. Each break leaves only the loop over the current table's candidate keys.
 /// </summary>
 public override SqlColumn GetKeyColumn() { if(this.keyColumn == null) { SqlCollection<SqlTable
  > a;
 SqlStatement b = this.GetSourceStatement();
 if(b is SqlSelectStatement) { a = ((SqlSelectStatement)b).GetTables();
 }
 else {
 a = new SqlCollection<SqlTable
  >(); a.Add(b.GetTable());
 }
 foreach(SqlTable c in a) {
 String[] g = QueryRewriter.GetKeyColumns(owner.Connection, c, this.logger);
  ColumnInfoCollection d = this.GetColumnMetadata(c);
  foreach(String e in g) {
 if(d.ContainsColumn(e)) {
 bool f = false; try { f = StringUtil2.ToBoolean(d.ExtraInfoByName(e, "IsPseudoColumn"), false);
 }
 catch(Exception k) { if(this.logger != null) {
 this.logger.Log(2, "[" + owner.Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
 , StringUtil2.GetMessage(k)); }
 } if(f) {
 try {
 String h = d.GetColumnNameByName(e);
 this.keyColumn = new SqlGeneralColumn(a.Size() > 1 ? c : null, h);
 break; }
 catch(ProviderException j) {
 if(this.logger != null) { this.logger.Log(2, "[" + owner.Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
 , StringUtil2.GetMessage(j));
}
 break;
 } }
 SqlColumn m = b.GetResolvedColumn(c.GetAlias(), e);
 if(m != null) { this.keyColumn = new SqlGeneralColumn(m.GetColumnName());
 break;
 }
 if(!this.HasWildcardFor(b, c)) { break;
 }
 try {
 String i = d.GetColumnNameByName(e);
 this.keyColumn = new SqlGeneralColumn(a.Size() > 1 ? c : null, i);
 break; }
 catch(ProviderException j) {
 if(this.logger != null) { this.logger.Log(2, "[" + owner.Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] "
 , StringUtil2.GetMessage(j));
}
 break;
 } } }
 }
 if(this.keyColumn == null) { this.keyColumn = noKeyColumn; } }
 return this.keyColumn; }

 protected override ColumnInfoCollection GetColumnMetadata(SqlTable a) {
 // The lookup uses the lowercased valid name, the same key that GetStatementColumns uses for its map.
 String b = a.GetValidName().ToLower();
 if(this.tableColumns.ContainsKey(b)) { return this.tableColumns.Get(b); }
 return null;
 }

 /// <summary>
 /// Returns true for an unqualified * or for a qualified * whose table, resolved through the
 /// statement, has the given table's name.
 /// </summary>
 private bool HasWildcardFor(SqlStatement a , SqlTable b) {
 foreach(SqlColumn d in a.GetColumns()) {
 if( d is SqlWildcardColumn) {
 SqlTable e = d.GetTable();
 if(e == null) { return true; }
if(StringUtil2.EqualsIgnoreCase(a.GetResolvedTable(e.GetName()).GetName(), b.GetName())) { return true; }
} }
return false;
 }
}
}
}
