/*
 * Caches table, column, procedure and procedure-parameter metadata in four tables (sys_tables,
 * sys_tablecolumns, sys_sps, sys_spparams) of a cache database obtained from the connection, and
 * hands transaction, connection and query calls to the next accessor in a chain. Each cached
 * lookup builds a parameterized, case-insensitive WHERE clause, selects from its cache table and
 * turns the rows into info objects through a RecordMapper. An empty or unreadable result counts as
 * a miss: the next accessor is asked, and its rows are inserted into the cache table, which is
 * created when missing. Each RecordMapper subclass defines, for one cache table, the column list,
 * the order values are written in and how a row is read back, so those three must stay aligned.
 * Failures while inserting cache rows are swallowed, and the affected table is dropped so a later
 * call rebuilds it.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
  
#nullable disable

namespace SqlFunctions {
	/// <summary>AccessProvider for CData Connectors.</summary>
	internal class MetaCacheDataAccess : IDataAccess {

		/// <summary>
		/// Supplies the cache database, the identifier case options and the logger; the metadata
		/// methods use it directly, so they require the constructor to have received a
		/// ProviderConnection2.
		/// </summary>
		private ProviderConnection2 connection;

		/// <summary>
		/// Wrapped accessor that answers cache misses and receives the pass-through calls; the
		/// pass-through methods tolerate null here and fall back to defaults, but the metadata
		/// methods call it on a miss.
		/// </summary>
		private IDataAccess next;

		/// <summary>
		/// Taken from the connection in the constructor and left null when no connection was given;
		/// it is only used inside catch blocks, each of which checks it for null first.
		/// </summary>
		private ILogger logger;

		/// Initializes a new instance of the MetaCacheDataAccess class.
		public MetaCacheDataAccess(IDataConnection dataConnection, IDataAccess nextAccess) {
			// The cast throws InvalidCastException for a connection of any other type, while a
			// null connection passes through and leaves the logger null.
			this.connection = (ProviderConnection2)dataConnection;
			if (this.connection != null) this.logger = this.connection.GetLogger(); else this.logger = null;
			this.next = nextAccess;
		}

		/// <summary>
		/// Like the transaction, isolation, statement and connection methods below, this forwards
		/// to next when present; without next it reports true, so a standalone cache layer looks
		/// like an auto-commit connection.
		/// </summary>
		public virtual bool GetAutoCommit() {
		  if (this.next != null) {
		    return this.next.GetAutoCommit();
		  } else {
		    return true;
		  }
		}

		public virtual void SetAutoCommit(bool autoCommit) {
			if (this.next != null) {
		    this.next.SetAutoCommit(autoCommit);
		  }
		}

		public virtual void BeginTransaction() {
			if (this.next != null) {
		    this.next.BeginTransaction();
		  }
		}

		public virtual void CommitTransaction() {
			if (this.next != null) {
		    this.next.CommitTransaction();
		  }
		}

		public virtual void RollbackTransaction() {
			if (this.next != null) {
		    this.next.RollbackTransaction();
		  }
		}

		/// <summary>
		/// Without a next accessor the isolation level reads as 0, and SetIsolationLevel has no
		/// effect.
		/// </summary>
		public virtual int GetIsolationLevel() {
			if (this.next != null) {
		    return this.next.GetIsolationLevel();
		  } else {
		    return 0;
		  }
		}

		public virtual void SetIsolationLevel(int level) {
			if (this.next != null) {
		    this.next.SetIsolationLevel(level);
		  }
		}

		/// <summary>
		/// Does nothing, so cached metadata survives a reset; EnsureSystemTables and
		/// ClearCacheEntries are the members here that remove it.
		/// </summary>
		public virtual void Reset() {
		}

		/// <summary>
		/// Deletes the rows of one cache table that match the given names. Each non-null name
		/// becomes a case-insensitive equality condition and a null name adds none, so with all
		/// three null the DELETE has no WHERE clause and empties the table. GetTablesCore calls
		/// this before re-caching so rows for the same catalog, schema and table are not stored
		/// twice.
		/// </summary>
		public virtual void ClearCacheEntries(string cacheTableName , string catalogName , string schemaName , string tableName) {
		  IDataAccess cachedb = null;
		  try {
		    // A failure to obtain the cache database is swallowed here and the method returns
		    // without deleting, whereas the metadata getters let that exception propagate.
		    cachedb = this.connection.CreateTransaction(false);
		  } catch (Exception) {
		    return;
		  }

		  if (cachedb == null) return;

		  QueryParameterCollection qparams = new QueryParameterCollection();
		  TextBuilder wp = new TextBuilder();

		  //catalog
		  AppendCondition(wp, qparams, "catalogname", catalogName);
		  AppendCondition(wp, qparams, "schemaname", schemaName);
		  AppendCondition(wp, qparams, "tablename", tableName);

		  // The parameter names p1, p2 and so on were assigned in the order the non-null
		  // conditions were appended, which is the order in which the WHERE text refers to them.
		  DeleteCacheRows(cachedb, cacheTableName, wp.ToString(), qparams);
		}

		/// <summary>
		/// Catalogs and schemas are not cached by this class; they come from next, or as an empty
		/// array when there is no next.
		/// </summary>
		public virtual CatalogInfo[] GetCatalogs() {
		  if (this.next != null) {
		    return this.next.GetCatalogs();
		  }
		  return new CatalogInfo[0];
		}

		public virtual SchemaInfo[] GetSchemas(string catalog) {
			if (this.next != null) {
		    return this.next.GetSchemas(catalog);
		  }
		  return new SchemaInfo[0];
		}

		/// <summary>
		/// The public entry runs the cache-first path with cachedOnly false; the cachedOnly variant
		/// is used only for the internal re-query after a miss.
		/// </summary>
		public virtual TableInfo[] GetTables(string catalog , string schema , string table , string[] tableTypes) {
			return GetTablesCore(catalog, schema, table, tableTypes, false);
		}

		/// <summary>
		/// Looks up tables in sys_tables. With cachedOnly true it never calls next and returns the
		/// cached rows or an empty array. On a miss with cachedOnly false it fetches from next
		/// without a type filter, replaces the cache rows for that catalog, schema and table, then
		/// runs itself again with cachedOnly true so that the cache query applies the tableTypes
		/// filter. The recursion is at most one level deep because the inner call takes the
		/// cachedOnly branch.
		/// </summary>
		private TableInfo[] GetTablesCore(string catalog , string schema , string table , string[] tableTypes , bool cachedOnly) {

		  IDataAccess cachedb = this.connection.CreateTransaction(false);
		  TableInfo[] result = null;

		  TableInfoMapper wo = new TableInfoMapper();
		  QueryParameterCollection qparams = new QueryParameterCollection();
		  TextBuilder wp = new TextBuilder();
		  AppendCondition(wp, qparams, "catalogname", catalog);
		  AppendCondition(wp, qparams, "schemaname", schema);
		  AppendCondition(wp, qparams, "tablename", table);
		  // Example: with catalog and table set and schema null, those take p1 and p2, so
		  // tableTypes {"TABLE", "VIEW"} adds an IN list over @p3 and @p4 bound to "table" and
		  // "view"; a null or empty array adds nothing.
		  AppendInCondition(wp, qparams, "tabletype", tableTypes);
		  // The table argument also filters the cache query, so only cached rows for the requested
		  // table count as a hit.
		  IResultSet rs = QueryCache(cachedb, "sys_tables", wp.ToString(), qparams);
		  // A null result set means there was no cache database, the table is missing, or the
		  // select threw; ToTableInfos also returns null for zero rows, so all of these count as a
		  // miss.
		  if (rs != null) {
		    try {
		      result = ToTableInfos(rs, wo);
		    } finally {
		      rs.Close();
		    }
		  }

		  // if cached data found, return it
		  if (cachedOnly) {
		    // Only the recursive call reaches here; returning an empty array rather than null
		    // means callers never see null when the filtered cache holds nothing.
		    if (result != null) {
		      return result;
		    }

		    // cache is empty
		    return new TableInfo[0];
		  }

		  // if cached data not found, retrieve metadata and cache it
		  if (result == null) {

		    // retrieve metadata
		    result = this.next.GetTables(catalog, schema, table, null);

		    // cache it
		    this.ClearCacheEntries("sys_tables", catalog, schema, table);
		    // The clear filters by catalog, schema and table but not by type, because the rows
		    // from next cover every type for those names; it has to run before CacheRows, or the
		    // fresh rows would be deleted too.
		    this.CacheRows(cachedb, "sys_tables", wo, result);

		    // filter cached data and return it
		    if (result.Length > 0) {
		      // Re-reading from the cache applies the tableTypes filter that the call to next left
		      // out; when next returned nothing, the empty array is returned as it is.
		      result = GetTablesCore(catalog, schema, table, tableTypes, true);
		    }
		  }

		  return result;
		}

		/// <summary>
		/// Column metadata is cached in sys_tablecolumns and filtered by catalog, schema and table
		/// only. Unlike GetTablesCore, the rows from next are returned directly after caching
		/// instead of being re-read from the cache, and no existing rows are cleared first.
		/// </summary>
		public virtual ColumnInfo[] GetColumns(string catalog , string schema , string table) {

		  IDataAccess cachedb = this.connection.CreateTransaction(false);
		  ColumnInfo[] result = null;

		  ColumnInfoMapper wo = new ColumnInfoMapper();
		  QueryParameterCollection qparams = new QueryParameterCollection();
		  TextBuilder wp = new TextBuilder();
		  AppendCondition(wp, qparams, "catalogname", catalog);
		  AppendCondition(wp, qparams, "schemaname", schema);
		  AppendCondition(wp, qparams, "tablename", table);
		  IResultSet rs = QueryCache(cachedb, "sys_tablecolumns", wp.ToString(), qparams);
		  if (rs != null) {
		    try {
		      result = ToColumnInfos(rs, wo);
		    } finally {
		      rs.Close();
		    }
		  }

		  // if cached data not found, retrieve metadata and cache it
		  if (result == null) {

		    // cache all tablecolumns
		    if (StringUtil2.ck((string[])this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
		      // When StringUtil2.ck finds "Columns" in the QueryFullMetadata option list (an index
		      // of zero or more), every column of every table is fetched in one call and written
		      // to the cache. CacheAllColumns then returns only the columns matching the requested
		      // names, so later lookups for other tables can hit the cache.
		      result = this.next.GetColumns(null, null, null);
		      result = CacheAllColumns(cachedb, wo, result, catalog, schema, table);
		    } else {

		      // retrieve target columns only
		      result = this.next.GetColumns(catalog, schema, table);

		      // cache it
		      this.CacheRows(cachedb, "sys_tablecolumns", wo, result);
		    }
		  }

		  return result;
		}

		/// <summary>
		/// This layer answers primary and foreign keys with null without consulting next or the
		/// cache, and GetIndexes answers with an empty array.
		/// </summary>
		public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog , string schema , string table) {
			return null;
		}

		public virtual ForeignKeyInfo[] GetForeignKeys(string catalog , string schema , string table , int keyType) {
			return null;
		}

		public virtual IndexInfo[] GetIndexes(string catalog , string schema , string table) {
		  return new IndexInfo[0];
		}

		/// <summary>
		/// Same cache-first pattern on sys_sps, filtered by catalog, schema and procedure name; on
		/// a miss the rows from next are cached and returned as they are, with no clearing step
		/// before the insert.
		/// </summary>
		public virtual SpInfo[] GetProcedures(string catalog , string schema , string procedure) {

		  IDataAccess cachedb = this.connection.CreateTransaction(false);
		  SpInfo[] result = null;

		  ProcedureInfoMapper wo = new ProcedureInfoMapper();
		  QueryParameterCollection qparams = new QueryParameterCollection();
		  TextBuilder wp = new TextBuilder();
		  AppendCondition(wp, qparams, "catalogname", catalog);
		  AppendCondition(wp, qparams, "schemaname", schema);
		  // Catalog, schema and the procedure name filter the cached rows.
		  AppendCondition(wp, qparams, "procedurename", procedure);
		  IResultSet rs = QueryCache(cachedb, "sys_sps", wp.ToString(), qparams);
		  if (rs != null) {
		    try {
		      result = ToSpInfos(rs, wo);
		    } finally {
		      rs.Close();
		    }
		  }

		  // if cached data not found, retrieve metadata and cache it
		  if (result == null) {

		    // retrieve metadata
		    result = this.next.GetProcedures(catalog, schema, procedure);

		    // cache it
		    this.CacheRows(cachedb, "sys_sps", wo, result);
		  }

		  return result;
		}

		/// <summary>
		/// Same pattern on sys_spparams. SpParameterInfoSerializer is passed where a
		/// RecordMapper&lt;SpParameterInfo&gt; is expected, so it supplies the column map, the
		/// value order and the row reader for this table.
		/// </summary>
		public virtual SpParameterInfo[] GetProcedureParameters(string catalog , string schema , string procedure) {
		  IDataAccess cachedb = this.connection.CreateTransaction(false);
		  SpParameterInfo[] result = null;

		  SpParameterInfoSerializer wo = new SpParameterInfoSerializer();
		  QueryParameterCollection qparams = new QueryParameterCollection();
		  TextBuilder wp = new TextBuilder();
		  // Catalog, schema and the procedure name filter the cached parameters.
		  AppendCondition(wp, qparams, "catalogname", catalog);
		  AppendCondition(wp, qparams, "schemaname", schema);
		  AppendCondition(wp, qparams, "procedurename", procedure);
		  IResultSet rs = QueryCache(cachedb, "sys_spparams", wp.ToString(), qparams);
		  if (rs != null) {
		    try {
		      result = ToSpParameterInfos(rs, wo);
		    } finally {
		      rs.Close();
		    }
		  }

		  // if cached data not found, retrieve metadata and cache it
		  if (result == null) {

		    // retrieve metadata
		    result = this.next.GetProcedureParameters(catalog, schema, procedure);

		    // cache it
		    this.CacheRows(cachedb, "sys_spparams", wo, result);
		  }

		  return result;
		}

		/// <summary>
		/// Statement creation, preparation and execution go straight to next; with no next each
		/// returns null, so callers must handle a null statement or result.
		/// </summary>
		public virtual IDataStatement CreateStatement(SQLQuery query) {
			if (this.next != null) {
		    return this.next.CreateStatement(query);
		  } else {
		    return null;
		  }
		}

		public virtual PreparedResult PrepareQuery(IDataStatement statement) {
			if (this.next != null) {
		    return this.next.PrepareQuery(statement);
		  }
		  return null;
		}

		public virtual IResultSet ExecuteQuery(IDataStatement statement , QueryParameterCollection parameters , int options) {
			if (this.next != null) {
		    return this.next.ExecuteQuery(statement, parameters, options);
		  } else {
		    return null;
		  }
		}

		/// <summary>
		/// Connection test, connect and disconnect are forwarded unchanged; with no next they do
		/// nothing.
		/// </summary>
		public virtual void TestConnection() {
			if (this.next != null) {
		    this.next.TestConnection();
		  }
		}

		public virtual void Connect() {
			if (this.next != null) {
		    this.next.Connect();
		  }
		}

		public virtual void Disconnect() {
			if (this.next != null) {
		    this.next.Disconnect();
		  }
		}

		/// <summary>
		/// Returns the wrapped accessor, which may be null.
		/// </summary>
		public virtual IDataAccess GetNext() {
			return this.next;
		}

		// - CancelQuery

		public virtual void CancelQuery(IDataStatement statement) {
		}

		// # Utility methods

		// * ClearCache

		public virtual void EnsureSystemTables() {
		  // Drops each of the four cache tables if it exists rather than creating them; the next
		  // metadata call then finds no table, treats it as a miss and recreates the table through
		  // CacheRows or CacheAllColumns.
		  IDataAccess cachedb = this.connection.CreateTransaction(false);

		  string[] sysTableNames = new string[]{ "sys_tables", "sys_tablecolumns", "sys_sps", "sys_spparams" };

		  foreach (string sysTableName in sysTableNames) {
		    TableOperations2.DropTableIfExists(cachedb, new SqlTable(sysTableName));
		  }
		}

		/// <summary>
		/// Selects the rows of one cache table that match the WHERE clause. Returns null when the
		/// table name is empty or the cache database is null, when the table does not exist, or
		/// when the select throws. The caller owns a non-null result set and must close it.
		/// </summary>
		private IResultSet QueryCache(IDataAccess cachedb , string tablename , string whereclause, QueryParameterCollection qparams) {
		  // get connection for checking cache
		  if (tablename == null || tablename.Length == 0 || cachedb == null) {
		    return null;
		  }
		  if (whereclause == null) {
		    whereclause = "";
		  }

		  // Case folding follows how the cache database stores identifiers, and the upper-case
		  // option wins if both are set. The whole WHERE text is folded, including LOWER, column
		  // names and @p placeholders, but parameter values are not, so they stay lower case as
		  // AppendCondition made them. Example: "LOWER(tablename) = @p1" becomes "LOWER(TABLENAME)
		  // = @P1".
		  if (this.connection.GetBoolOption("storesuppercaseidentifiers", false) == true) {
		    tablename = tablename.ToUpper();
		    whereclause = whereclause.ToUpper();
		  } else if (this.connection.GetBoolOption("storeslowercaseidentifiers", false) == true) {
		    tablename = tablename.ToLower();
		    whereclause = whereclause.ToLower();
		  }
		  SqlTable cacheTable = new EvdeFen.Sql.SqlTable(tablename);

		  IResultSet rs = null;
		  try {

		    if (TableOperations2.TableExists(cachedb, cacheTable) == true) {
		      rs = TableOperations2.SelectRows(this.connection, cachedb, cacheTable, whereclause, qparams);
		    } else {
		      return null;
		    }

		  } catch (Exception ex) {
		    try {
		      // After a failed select, a table whose lower-cased name begins with "sys_" is kept
		      // and any other table is dropped; a failure of the drop itself is ignored, and the
		      // method returns null.
		      if (!tablename.ToLower().StartsWith("sys_")) {
		        TableOperations2.DropTableIfExists(cachedb, cacheTable);
		      }
		    } catch (Exception x) {
		      // do nothing
		    }
		  }

		  return rs;
		}

		/// <summary>
		/// Runs DELETE on one cache table after the same argument checks and case folding as
		/// QueryCache, and does nothing when the table is absent. The statement is rendered by
		/// SqlBuilder.CreateBuilder() without a dialect name, while the cache tables are created
		/// with the Sqlite builder.
		/// </summary>
		private void DeleteCacheRows(IDataAccess cachedb, string tablename, string whereclause, QueryParameterCollection qparams) {

		  if (tablename == null || tablename.Length == 0 || cachedb == null) {
			return;
		  }
		  if (whereclause == null) {
		    whereclause = "";
		  }

		  if (this.connection.GetBoolOption("storesuppercaseidentifiers", false) == true) {
		    tablename = tablename.ToUpper();
		    whereclause = whereclause.ToUpper();
		  } else if (this.connection.GetBoolOption("storeslowercaseidentifiers", false) == true) {
		    tablename = tablename.ToLower();
		    whereclause = whereclause.ToLower();
		  }
		  SqlTable cacheTable = new EvdeFen.Sql.SqlTable(tablename);

		  IDataStatement stmt = null;
		  IResultSet rs = null;
		  try {
		    if (TableOperations2.TableExists(cachedb, cacheTable) == true) {
		      SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
		      string sql = "DELETE FROM " + builder.BuildTable(cacheTable);
		      // With no conditions there is no WHERE clause, so every row of the table is deleted.
		      if (whereclause != null && !whereclause.Equals("")) {
		        sql += " WHERE " + whereclause;
		      }
		      stmt = cachedb.CreateStatement(new EvdeFen.Sql.SQLQuery(SqlParser.Parse(sql), 1));
		      rs = cachedb.ExecuteQuery(stmt, qparams, 0);
		    }
		  } catch (Exception ex) {
		    // Errors are not rethrown: any open handles are closed and the failure is logged with
		    // the table name, and the caller carries on as if the delete had succeeded.
		    if (rs != null) {
		      try {
		        rs.Close();
		      } catch (Exception x) {
		        // do nothing
		      }
		    }
		    if (stmt != null) {
		      try {
		        stmt.Close();
		      } catch (Exception x) {
		        // do nothing
		      }
		    }

		    if (this.logger != null) {
		      this.logger.Log(5, "[ |Q-Id]\t[META|Cache ] DbMetaCacheContext", StringUtil2.QG("Resetting cache failed. TableName:{0}", new string[]{ tablename }), "META", "Cache ");
		    }
		  }
		}

		// convert resultset into TableInfo[]
		private TableInfo[] ToTableInfos(IResultSet resultSet, RecordMapper<TableInfo> mapper) {
		  // Reads every row through the mapper. Zero rows and any exception during reading both
		  // return null, which callers treat as a cache miss, and rows read before an exception
		  // are discarded. The three converters below follow the same rules.
		  try {
		    ItemList<TableInfo> ret = new ItemList<TableInfo>();

		    while (resultSet.Next()) {
		      TableInfo row = mapper.ReadRow(resultSet);
		      ret.Add(row);
		    }

		    if (ret.CM() > 0) {
		      return (TableInfo[])ret.f(typeof(TableInfo));
		    }
		  } catch (Exception x) {
		    // do nothing
		  }
		  return null;
		}

		// convert resultset into ColumnInfo[]
		private ColumnInfo[] ToColumnInfos(IResultSet resultSet, RecordMapper<ColumnInfo> mapper) {
		  try {
		    ItemList<ColumnInfo> ret = new ItemList<ColumnInfo>();

		    while (resultSet.Next()) {
		      ColumnInfo row = mapper.ReadRow(resultSet);
		      ret.Add(row);
		    }

		    if (ret.CM() > 0) {
		      return (ColumnInfo[])ret.f(typeof(ColumnInfo));
		    }
		  } catch (Exception x) {
		    // do nothing
		  }
		  return null;
		}

		// convert resultset into SpInfo[]
		private SpInfo[] ToSpInfos(IResultSet resultSet, RecordMapper<SpInfo> mapper) {
		  try {
		    ItemList<SpInfo> ret = new ItemList<SpInfo>();

		    while (resultSet.Next()) {
		      SpInfo row = mapper.ReadRow(resultSet);
		      ret.Add(row);
		    }

		    if (ret.CM() > 0) {
		      return (SpInfo[])ret.f(typeof(SpInfo));
		    }
		  } catch (Exception x) {
		    // do nothing
		  }
		  return null;
		}

		// convert resultset into SpParameterInfo[]
		private SpParameterInfo[] ToSpParameterInfos(IResultSet resultSet, RecordMapper<SpParameterInfo> mapper) {
		  try {
		    ItemList<SpParameterInfo> ret = new ItemList<SpParameterInfo>();

		    while (resultSet.Next()) {
		      SpParameterInfo row = mapper.ReadRow(resultSet);
		      ret.Add(row);
		    }

		    if (ret.CM() > 0) {
		      return (SpParameterInfo[])ret.f(typeof(SpParameterInfo));
		    }
		  } catch (Exception x) {
		    // do nothing
		  }
		  return null;
		}

		/// <summary>
		/// Adds a case-insensitive equality test for one column: the column is wrapped in LOWER and
		/// compared with a parameter that holds the lower-cased value. A null value adds nothing,
		/// so that name is not filtered. Successive conditions are joined with AND.
		/// </summary>
		private void AppendCondition(TextBuilder where, QueryParameterCollection qparams, string columnName, string value) {
		  if (value != null) {

		    if (where.P() > 0) {
		      where.oS(" AND ");
		    }
		    {
		      // Numbers continue from the collection size, so names stay unique across every
		      // condition that shares qparams. Example: catalog "Main", then schema null, then
		      // table "Orders" give p1 = "main" and p2 = "orders", referred to as @p1 and @p2.
		      int x = qparams.Size() + 1;
		      
		      where.oS("LOWER(").oS(columnName).oS(") = ").oS("@p" + x);
		      qparams.Add(new QueryParameter("p" + x, 16, value.ToLower()));
		    }
		  }
		}

		/// <summary>
		/// Adds LOWER(column) IN ( ... ) with one lower-cased parameter per value, numbered on from
		/// the conditions already present; a null or empty array adds no condition, so every type
		/// matches.
		/// </summary>
		private void AppendInCondition(TextBuilder where, QueryParameterCollection qparams, string columnName, string[] values) {
		  if (values != null && values.Length > 0) {
		    if (where.P() > 0) {
		      where.oS(" AND ");
		    }

		    {
		      where.oS("LOWER(").oS(columnName).oS(") IN ").oS("( ");

		      for (int i = 0; i < values.Length; i++) {
		        if (i != 0) {
		          where.oS(", ");
		        }

		        // Size grows by one on each pass, so consecutive values get consecutive parameter
		        // numbers.
		        int x = qparams.Size() + 1;
		        where.oS("@p" + x);
		        qparams.Add(new QueryParameter("p" + x, 16, values[i].ToLower()));
		      }

		      where.oS(" )");
		    }
		  }
		}

		// cache local cache columns data temporarily and clone it into GetColumns() result
		private ColumnInfo[] CacheAllColumns(IDataAccess cachedb, ColumnInfoMapper rc, ColumnInfo[] columns, string catalogname, string schemaname, string tablename) {

		  // Inserts every column row into sys_tablecolumns, creating the table first if needed,
		  // and collects the rows whose catalog, schema and table pass the requested filters.
		  // Those collected rows, not a cache query, are the return value. On any failure the
		  // table is dropped and the rows matched up to that point are returned.
		  string cachedbTableName = "sys_tablecolumns";
		  if (this.connection.GetBoolOption("storesuppercaseidentifiers", false) == true) {
		    cachedbTableName = cachedbTableName.ToUpper();
		  } else if (this.connection.GetBoolOption("storeslowercaseidentifiers", false) == true) {
		    cachedbTableName = cachedbTableName.ToLower();
		  }

		  // Empty or null input returns an empty array before any table work, so no cache table is
		  // created.
		  if (columns == null || columns.Length == 0) {
		    return new EvdeFen.Sql.ColumnInfo[0];
		  }
		  ColumnInfoCollection matched = new ColumnInfoCollection();

		  SqlTable cacheTable = new EvdeFen.Sql.SqlTable(cachedbTableName);

		  // create local cache
		  try {
		    // The Sqlite builder renders both the CREATE TABLE and the INSERT used below.
		    SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");

		    // create temporary table
		    if (TableOperations2.TableExists(cachedb, cacheTable) == false) {

		      // create table
		      SqlCollection<SqlColumnDefinition> lstColumnDef = new SqlCollection<SqlColumnDefinition>();
		      // Columns are declared in field-map order, with the descriptor name, the SQL type
		      // from SqlUtilities.GetSqlType applied to DefaultSize, and the size from MaxSize.
		      foreach (FieldDescriptor column in rc.GetFieldMap()) {
		        SqlColumnDefinition columnDef = new SqlColumnDefinition();
		        columnDef.ColumnName = column.Name;
		        columnDef.DataType = SqlUtilities.GetSqlType(column.DefaultSize);
		        columnDef.ColumnSize = string.Concat(column.MaxSize);
		        lstColumnDef.Add(columnDef);
		      }
		      SqlCreateTableStatement sql_createtb = new EvdeFen.Sql.SqlCreateTableStatement((Dialect)null);
		      sql_createtb.SetTable(cacheTable);
		      sql_createtb.SetColumnDefinition(lstColumnDef);
		      builder.SetStatement(sql_createtb);

		      IDataStatement stmt = null;
		      IResultSet rs = null;
		      try {
		        // The CREATE runs only when the table was missing; its handles are closed even if
		        // execution throws, and that exception still reaches the outer catch.
		        stmt = cachedb.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), 1));
		        rs = cachedb.ExecuteQuery(stmt, null, 0);
		      } finally {
		        //* CLOSE RESULTSET
		        if (rs != null) {
		          rs.Close();
		        }
		        //* CLOSE STATEMENT
		        if (stmt != null) {
		          stmt.Close();
		        }
		      }
		    }

		    // insert metadata
		    SqlCollection<SqlColumn> lstColumn = new EvdeFen.Sql.SqlCollection<SqlColumn>();
		    QueryParameterCollection lstParams = new QueryParameterCollection();
		    // Placeholders here start at @p0, one per field in field-map order, whereas
		    // AppendCondition numbers from p1; the two schemes use separate collections.
		    int p = 0;
		    foreach (FieldDescriptor column in rc.GetFieldMap()) {
		      lstColumn.Add(new SqlGeneralColumn(column.Name, new SqlValueExpression("@p" + p)));
		      lstParams.Add(new QueryParameter("p" + p, (object)null));
		      p++;
		    }
		    SqlInsertStatement sql_insert = new EvdeFen.Sql.SqlInsertStatement((Dialect)null);
		    sql_insert.SetTable(cacheTable);
		    sql_insert.SetColumns(lstColumn);
		    builder.SetStatement(sql_insert);
		    // The INSERT text is built once and reused; only the parameter values change from row
		    // to row.
		    string cachedsql = builder.Build();

		    foreach (ColumnInfo row in columns) {
		      ObjectList cachedvalues = rc.ToValues(row);
		      // The mapper must produce exactly one value per field; a mismatch throws, and the
		      // outer catch turns that into dropping the cache table.
		      if (cachedvalues.GetCount() != lstParams.Size()) {
		        throw ErrorFactory2.d("", "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].", new object[]{ cachedvalues.GetCount(), lstParams.Size() });
		      }
		      for (int i = 0; i < cachedvalues.GetCount(); i++) {
		        // Values overwrite the same parameter objects in place, so the collection carries
		        // the current row's values when the insert runs.
		        lstParams.Get(i).SetValue(cachedvalues.Fetch(i));
		      }

		      IDataStatement stmt = null;
		      IResultSet rs = null;
		      try {
		        // Each row is parsed, executed and closed on its own; a failure ends the loop with
		        // the earlier rows already inserted.
		        stmt = cachedb.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(cachedsql), 1));
		        rs = cachedb.ExecuteQuery(stmt, lstParams, 0);
		      } finally {
		        //* CLOSE RESULTSET
		        if (rs != null) {
		          rs.Close();
		        }
		        //* CLOSE STATEMENT
		        if (stmt != null) {
		          stmt.Close();
		        }
		      }

		      // The insert above happens for every row; the row is also kept for the result only
		      // if it passes the catalog, then the schema, then the table test, each built from
		      // StringUtil2.ge on the requested name or StringUtil2.ch against the row's name.
		      if (StringUtil2.ge(catalogname) || StringUtil2.ch(catalogname, row.GetCatalogName()) == true) {
		        if (StringUtil2.ge(schemaname) || StringUtil2.ch(schemaname, row.GetSchemaName()) == true) {
		          if (StringUtil2.ge(tablename) || StringUtil2.ch(tablename, row.GetTableName()) == true) {
		            matched.Q(row);
		          }
		        }
		      }
		    }
		  } catch (Exception x) {
		    // Dropping the partly filled table makes the next lookup miss and rebuild it; a
		    // failure to drop is only logged.
		    if (cachedb != null) {
		      try {
		        TableOperations2.DropTableIfExists(cachedb, cacheTable);
		      } catch (Exception ex) {
		        if (this.logger != null) {
		          this.logger.Log(5, "", "[ |Q-Id]\t[{2}|{3}] Dropping {0} table failed: Error:{1}.", new string[]{ cacheTable.GetFullName(), StringUtil2.QA(ex), "META", "Cache " }, "META", "Cache ");
		        }
		      }
		    }
		  }

		  return matched.ToArray();
		}
		/// <summary>
		/// Shared insert path for the four cache tables: creates the table from the mapper's field
		/// map if it is absent, then inserts one row per element with a reused parameterized
		/// INSERT, and returns nothing. Case folding happens before the empty check, and null or
		/// empty rows return without touching the cache. Any failure, including a value-count
		/// mismatch, drops the table and is not rethrown.
		/// </summary>
		private void CacheRows<T>(IDataAccess cachedb, string tablename, RecordMapper<T> mapper, object[] rows) {
		  if (this.connection.GetBoolOption("storesuppercaseidentifiers", false) == true) {
		    tablename = tablename.ToUpper();
		  } else if (this.connection.GetBoolOption("storeslowercaseidentifiers", false) == true) {
		    tablename = tablename.ToLower();
		  }

		  if (rows == null || rows.Length == 0 || tablename == null || tablename.Equals("")) {
		    return;
		  }

		  SqlTable tmpTable = new EvdeFen.Sql.SqlTable(tablename);

		  // create local cache
		  try {
		    SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");

		    // create temporary table
		    if (TableOperations2.TableExists(cachedb, tmpTable) == false) {

		      // create table
		      SqlCollection<SqlColumnDefinition> lstColumnDef = new SqlCollection<SqlColumnDefinition>();
		      foreach (FieldDescriptor column in mapper.GetFieldMap()) {
		        SqlColumnDefinition columnDef = new SqlColumnDefinition();
		        columnDef.ColumnName = column.Name;
		        columnDef.DataType = SqlUtilities.GetSqlType(column.DefaultSize);
		        columnDef.ColumnSize = string.Concat(column.MaxSize);
		        lstColumnDef.Add(columnDef);
		      }
		      SqlCreateTableStatement sql_createtb = new EvdeFen.Sql.SqlCreateTableStatement((Dialect)null);
		      sql_createtb.SetTable(tmpTable);
		      sql_createtb.SetColumnDefinition(lstColumnDef);
		      builder.SetStatement(sql_createtb);

		      IDataStatement stmt = null;
		      IResultSet rs = null;
		      try {
		        stmt = cachedb.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), 1));
		        rs = cachedb.ExecuteQuery(stmt, null, 0);
		      } finally {
		        //* CLOSE RESULTSET
		        if (rs != null) {
		          rs.Close();
		        }
		        //* CLOSE STATEMENT
		        if (stmt != null) {
		          stmt.Close();
		        }
		      }
		    }

		    // insert metadata
		    SqlCollection<SqlColumn> lstColumn = new EvdeFen.Sql.SqlCollection<SqlColumn>();
		    QueryParameterCollection lstParams = new QueryParameterCollection();
		    int p = 0;
		    foreach (FieldDescriptor column in mapper.GetFieldMap()) {
		      lstColumn.Add(new SqlGeneralColumn(column.Name, new SqlValueExpression("@p" + p)));
		      lstParams.Add(new QueryParameter("p" + p, (object)null));
		      p++;
		    }
		    SqlInsertStatement sql_insert = new EvdeFen.Sql.SqlInsertStatement((Dialect)null);
		    sql_insert.SetTable(tmpTable);
		    sql_insert.SetColumns(lstColumn);
		    builder.SetStatement(sql_insert);
		    string cachedsql = builder.Build();

		    // rows is typed object[], so each element goes to mapper.ToValues, and each shown
		    // mapper casts it to its own info type; an element of another type throws
		    // InvalidCastException, which ends in the table drop.
		    foreach (object row in rows) {
		      ObjectList cachedvalues = mapper.ToValues(row);
		      if (cachedvalues.GetCount() != lstParams.Size()) {
		        throw ErrorFactory2.d("", "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].", new object[]{ cachedvalues.GetCount(), lstParams.Size() });
		      }

		      for (int i = 0; i < cachedvalues.GetCount(); i++) {
		        lstParams.Get(i).SetValue(cachedvalues.Fetch(i));
		      }

		      IDataStatement stmt = null;
		      IResultSet rs = null;
		      try {
		        stmt = cachedb.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(cachedsql), 1));
		        rs = cachedb.ExecuteQuery(stmt, lstParams, 0);
		      } finally {
		        //* CLOSE RESULTSET
		        if (rs != null) {
		          rs.Close();
		        }
		        //* CLOSE STATEMENT
		        if (stmt != null) {
		          stmt.Close();
		        }
		      }
		    }
		  } catch (Exception x) {
		    // Dropping the table after a failure keeps a half-written cache from being read as
		    // complete; the next lookup misses and calls next again.
		    if (cachedb != null) {
		      try {
		        TableOperations2.DropTableIfExists(cachedb, tmpTable);
		      } catch (Exception ex) {
		        if (this.logger != null) {
		          this.logger.Log(5, "", "[ |Q-Id]\t[{2}|{3}] Dropping {0} table failed: Error:{1}.", new string[]{ tmpTable.GetFullName(), StringUtil2.QA(ex), "META", "Cache " }, "META", "Cache ");
		        }
		      }
		    }
		  }
		}
	}

	/// <summary>
	/// Describes one cache table for one metadata type: GetFieldMap gives the column names in
	/// storage order, ToValues turns an item into values in that same order for the INSERT, and
	/// ReadRow rebuilds an item from a result set by column index. The protected helpers convert
	/// raw cell values, map null and DBNull to caller defaults, and build or parse the ExtraInfo
	/// XML.
	/// </summary>
	internal abstract class RecordMapper<T> {
		public abstract FieldDescriptor[] GetFieldMap();

		public abstract ObjectList ToValues(object item);

		public abstract T ReadRow(IResultSet resultSet);

		protected internal string GetStringValue(IResultSet resultSet, int index) {
		  string val = (string)resultSet.GetValue(index, 16);
		  if (val == null) val = null;
		  return val;
		}

		/// <summary>
		/// Both null and DBNull come back as null, so the typed readers below need only one null
		/// test.
		/// </summary>
		protected internal object GetRawValue(IResultSet resultSet, int index) {
		  object val = resultSet.GetValue(index);
		  if (val == null || val == DBNull.Value) {
		    val = null;
		  }
		  return val;
		}

		/// <summary>
		/// A missing cell yields defaultValue; otherwise the stored value is cast to string and
		/// passed, together with the default, to StringUtil2.z.
		/// </summary>
		protected internal int GetIntValue(IResultSet resultSet, int index, int defaultValue) {
		  var v = GetRawValue(resultSet, index);
		  if (v == null) {
		    return defaultValue;
		  }
		  return StringUtil2.z((string)v, defaultValue);
		}

		/// <summary>
		/// Same shape as GetIntValue, with StringUtil2.cS doing the conversion of the string cell.
		/// </summary>
		protected internal bool GetBoolValue(IResultSet resultSet, int index, bool defaultValue) {
		  var v = GetRawValue(resultSet, index);
		  if (v == null) {
		    return defaultValue;
		  }
		  return StringUtil2.cS((string)v, defaultValue);
		}

		/// <summary>
		/// Only null is replaced by the default; an empty string is returned unchanged.
		/// </summary>
		protected internal string GetStringOrDefault(IResultSet resultSet, int index, string defaultValue) {
		  string val = GetStringValue(resultSet, index);
		  if (val == null) {
		    return defaultValue;
		  }
		  return val;
		}

		/// <summary>
		/// Reads name/value pairs from the XML written by BuildExtraInfoXml, with the collector
		/// given the /Root/Info path; returns null when StringUtil2.ge(xml) is true.
		/// </summary>
		protected internal SynchronizedHashtable ParseExtraInfo(string xml) {
		  if (!StringUtil2.ge(xml)) {
		    NameValueCollector hashtableMem = new NameValueCollector();
		    hashtableMem.AddSkipPath("/Root/Info");
		    hashtableMem.Parse(xml);
		    return hashtableMem.GetValues();
		  }
		  return null;
		}

		/// <summary>
		/// Same input as ParseExtraInfo, but collected as a list through ValueListCollector;
		/// TableInfoMapper and ProcedureInfoMapper use this form.
		/// </summary>
		protected internal ItemList<string> ParseExtraInfoList(string xml) {
		  if (!StringUtil2.ge(xml)) {
		    ValueListCollector listMem = new ValueListCollector();
		    listMem.AddSkipPath("/Root/Info");
		    listMem.Parse(xml);
		    return listMem.GetValueList();
		  }
		  return null;
		} 

		/// <summary>
		/// Reads entries under /Root/AdvancedInfo, an element BuildExtraInfoXml itself does not
		/// write; such elements can come only from an AppendExtraInfo override.
		/// </summary>
		protected internal SynchronizedHashtable ParseAdvancedExtraInfo(string xml) {
		  
		  if (!StringUtil2.ge(xml)) {
		    NameValueCollector hashtableMem = new NameValueCollector();
		    hashtableMem.AddSkipPath("/Root/AdvancedInfo");
		    hashtableMem.Parse(xml);
		    return hashtableMem.GetValues();
		  }
		  return null;
		}

		// serialize IExtraInfo into xml
		protected internal string BuildExtraInfoXml(T src) {
		  // Items that do not implement IExtraInfo get null, which is stored as the ExtraInfo
		  // cell. Otherwise each extra-info name becomes an Info element with a name attribute and
		  // the value as its text, both passed through StringUtil2.oo, followed by whatever
		  // AppendExtraInfo adds, all inside one Root element.
		  IExtraInfo extInfo = src as IExtraInfo;
		  if (extInfo != null) {
		    TextBuilder xml = new TextBuilder();
		    xml.oS("<Root>");
		    foreach (string name in extInfo.ListExtraInfoNames()) {
		      string value = extInfo.GetExtraInfo(name);
		      xml.oS("<Info name=\"").oS(StringUtil2.oo(name)).oS("\">");
		      xml.oS(StringUtil2.oo(value));
		      xml.oS("</Info>");
		    }
		    AppendExtraInfo(src, xml);
		    xml.oS("</Root>");
		    return xml.ToString();
		  } else {
		    return null;
		  }
		}

		/// <summary>
		/// Hook for subclasses to add elements before the closing Root tag; it does nothing by
		/// default, and none of the mappers shown here override it.
		/// </summary>
		protected internal virtual void AppendExtraInfo(T src, TextBuilder xml) {
		}
	}

	/// <summary>
	/// Maps TableInfo to the eight sys_tables columns. Each descriptor's Index equals its position
	/// in AllFields and ReadRow reads by that index, so adding or reordering a field means changing
	/// the index, AllFields and the ToValues order together.
	/// </summary>
	internal sealed class TableInfoMapper : RecordMapper<TableInfo> {

		// CatalogName:String
		public static readonly FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 0);

		// SchemaName:String
		public static readonly FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 1);

		// TableName:String
		public static readonly FieldDescriptor TableNameField = new FieldDescriptor("TableName", 2);

		// TableType:String
		public static readonly FieldDescriptor TableTypeField = new FieldDescriptor("TableType", 3);

		// Properties:String
		public static readonly FieldDescriptor PropertiesField = new FieldDescriptor("Properties", 4);

		// Remark:String
		public static readonly FieldDescriptor RemarkField = new FieldDescriptor("Remark", 5);

		// IsHidden:Boolean
		public static readonly FieldDescriptor IsHiddenField = new FieldDescriptor("IsHidden", 6);

		// ExtraInfo:String
		public static readonly FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 7, 16, 65535);

		/// <summary>
		/// This order sets both the CREATE TABLE column order and the INSERT parameter order;
		/// ExtraInfo is the only field given the two extra descriptor arguments.
		/// </summary>
		public static readonly FieldDescriptor[] AllFields = new FieldDescriptor[]{CatalogNameField, SchemaNameField, TableNameField, TableTypeField, PropertiesField, RemarkField, IsHiddenField, ExtraInfoField};

		public override FieldDescriptor[] GetFieldMap() {
		  return AllFields;
		}

		public override ObjectList ToValues(object item) {
		  TableInfo src = (TableInfo)item;
		  return new ObjectList(){ src.GetCatalogName(), src.GetSchemaName(), src.GetTableName(), src.GetTableType(), src.GetProperties(), src.GetRemark(), src.GetIsHidden(), BuildExtraInfoXml(src) };
		}

		public override TableInfo ReadRow(IResultSet resultSet) {

		  string catalogName = GetStringOrDefault(resultSet, CatalogNameField.Index, null);
		  string schemaName = GetStringOrDefault(resultSet, SchemaNameField.Index, null);
		  string tableName = GetStringOrDefault(resultSet, TableNameField.Index, null);
		  string tableType = GetStringOrDefault(resultSet, TableTypeField.Index, null);
		  string properties = GetStringOrDefault(resultSet, PropertiesField.Index, null);
		  string remarks = GetStringOrDefault(resultSet, RemarkField.Index, null);
		  bool isHidden = GetBoolValue(resultSet, IsHiddenField.Index, false);

		  // The ExtraInfo XML, written as named elements, is read back as a plain list through
		  // ParseExtraInfoList and passed to the TableInfo constructor as an IList<string>.
		  ItemList<string> extraInfoNames = ParseExtraInfoList(GetStringOrDefault(resultSet, ExtraInfoField.Index, null));

		  return new TableInfo(catalogName, schemaName,  tableName, tableType, properties, remarks, isHidden, (System.Collections.Generic.IList<string>)extraInfoNames);
		}
	}

	/// <summary>
	/// Maps ColumnInfo to the 23 sys_tablecolumns columns, with descriptor indexes 0 to 22 matching
	/// the AllFields order, the ToValues order and the positions ReadRow reads.
	/// </summary>
	internal sealed class ColumnInfoMapper : RecordMapper<ColumnInfo> {

		// Ordinal:Int
		public static readonly FieldDescriptor OrdinalField = new FieldDescriptor("Ordinal", 0);

		// Id:String
		public static readonly FieldDescriptor IdField = new FieldDescriptor("Id", 1);

		// CatalogName:String
		public static readonly FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 2);

		// SchemaName:String
		public static readonly FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 3);

		// TableName:String
		public static readonly FieldDescriptor TableNameField = new FieldDescriptor("TableName", 4);

		// TableAlias:String
		public static readonly FieldDescriptor TableAliasField = new FieldDescriptor("TableAlias", 5);

		// ColumnName:String
		public static readonly FieldDescriptor ColumnNameField = new FieldDescriptor("ColumnName", 6);

		// ColumnAlias:String
		public static readonly FieldDescriptor ColumnAliasField = new FieldDescriptor("ColumnAlias", 7);

		// DataType:Int
		public static readonly FieldDescriptor DataTypeField = new FieldDescriptor("DataType", 8);

		// ColumnSize:Int
		public static readonly FieldDescriptor ColumnSizeField = new FieldDescriptor("ColumnSize", 9);

		// Precision:Int
		public static readonly FieldDescriptor PrecisionField = new FieldDescriptor("Precision", 10);

		// Scale:Int
		public static readonly FieldDescriptor ScaleField = new FieldDescriptor("Scale", 11);

		// DataTypeName:String
		public static readonly FieldDescriptor DataTypeNameField = new FieldDescriptor("DataTypeName", 12);

		// IsDbGenerated:Boolean
		public static readonly FieldDescriptor IsDbGeneratedField = new FieldDescriptor("IsDbGenerated", 13);

		// IsOwnedByDB:Boolean
		public static readonly FieldDescriptor IsOwnedByDbField = new FieldDescriptor("IsOwnedByDB", 14);

		// IsHidden:Boolean
		public static readonly FieldDescriptor IsHiddenField = new FieldDescriptor("IsHidden", 15);

		// IsNullable:Boolean
		public static readonly FieldDescriptor IsNullableField = new FieldDescriptor("IsNullable", 16);

		// IsReadonly:Boolean
		public static readonly FieldDescriptor IsReadonlyField = new FieldDescriptor("IsReadonly", 17);

		// IsKey:Boolean
		public static readonly FieldDescriptor IsKeyField = new FieldDescriptor("IsKey", 18);

		// IsAutoIncrement:Boolean
		public static readonly FieldDescriptor IsAutoIncrementField = new FieldDescriptor("IsAutoIncrement", 19);

		// Description:String
		public static readonly FieldDescriptor DescriptionField = new FieldDescriptor("Description", 20);

		// Reference:String
		public static readonly FieldDescriptor ReferenceField = new FieldDescriptor("Reference", 21);

		// ExtraInfo:String
		public static readonly FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 22, 16, 65535);

		public static readonly FieldDescriptor[] AllFields = new FieldDescriptor[]{OrdinalField, IdField, CatalogNameField, SchemaNameField, TableNameField, TableAliasField, ColumnNameField, ColumnAliasField, DataTypeField, ColumnSizeField, PrecisionField, ScaleField, DataTypeNameField, IsDbGeneratedField, IsOwnedByDbField, IsHiddenField, IsNullableField, IsReadonlyField, IsKeyField, IsAutoIncrementField, DescriptionField, 
ReferenceField, ExtraInfoField};

		public override FieldDescriptor[] GetFieldMap() {
		  return AllFields;
		}

		public override ObjectList ToValues(object item) {
		  ColumnInfo src = (ColumnInfo)item;
		  // Id and DataTypeName are written as empty strings rather than taken from the item,
		  // which keeps the list at 23 values to match the 23 parameters that CacheRows and
		  // CacheAllColumns check for.
		  return new ObjectList(){ src.GetOrdinal(), "", src.GetCatalogName(), src.GetSchemaName(), src.GetTableName(), src.GetTableAlias(), src.GetColumnName(), src.GetColumnAlias(), src.GetDataType(), src.GetColumnSize(), src.GetPrecision(), src.GetScale(), "", src.GetIsDbGenerated(), src.GetIsOwnedByDB(), src.GetIsHidden(), src.GetIsNullable(), src.GetIsReadonly(), src.GetIsKey(), src.GetIsAutoIncrement(), src.GetDescription(), src.GetReference(),  BuildExtraInfoXml(src) };
		}

		public override ColumnInfo ReadRow(IResultSet resultSet) {
		  // Defaults apply to null cells: ordinal 0, data type 16, column size and precision 255,
		  // scale 0, nullable true, and every other flag false.
		  int ordinal = GetIntValue(resultSet, OrdinalField.Index, 0);
		  string id = GetStringOrDefault(resultSet, IdField.Index, null);
		  string catalogName = GetStringOrDefault(resultSet, CatalogNameField.Index, null);
		  string schemaName = GetStringOrDefault(resultSet, SchemaNameField.Index, null);
		  string tableName = GetStringOrDefault(resultSet, TableNameField.Index, null);
		  string tableAlias = GetStringOrDefault(resultSet, TableAliasField.Index, null);
		  string columnName = GetStringOrDefault(resultSet, ColumnNameField.Index, null);
		  string columnAlias = GetStringOrDefault(resultSet, ColumnAliasField.Index, null);
		  int dataType = GetIntValue(resultSet, DataTypeField.Index, 16);
		  int columnSize = GetIntValue(resultSet, ColumnSizeField.Index, 255);
		  int precision = GetIntValue(resultSet, PrecisionField.Index, 255);
		  int scale = GetIntValue(resultSet, ScaleField.Index, 0);
		  string typeName = GetStringOrDefault(resultSet, DataTypeNameField.Index, null);
		  bool isAutoIncrement = GetBoolValue(resultSet, IsDbGeneratedField.Index, false);
		  bool isOwnedByDB = GetBoolValue(resultSet, IsOwnedByDbField.Index, false);
		  bool isHidden = GetBoolValue(resultSet, IsHiddenField.Index, false);
		  bool isNullable = GetBoolValue(resultSet, IsNullableField.Index, true);
		  bool isReadonly = GetBoolValue(resultSet, IsReadonlyField.Index, false);
		  bool isKey = GetBoolValue(resultSet, IsKeyField.Index, false);
		  bool isIdentity = GetBoolValue(resultSet, IsAutoIncrementField.Index, false);
		  string description = GetStringOrDefault(resultSet, DescriptionField.Index, null);
		  string reference = GetStringOrDefault(resultSet, ReferenceField.Index, null);
		  // Unlike the table and procedure mappers, ExtraInfo is parsed here into name/value pairs
		  // with ParseExtraInfo and cast to Hashtable for the constructor.
		  var extraInfo = ParseExtraInfo(GetStringOrDefault(resultSet, ExtraInfoField.Index, null));
		  return new ColumnInfo(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType,  columnSize, precision, scale, isAutoIncrement, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isIdentity, description, reference, (System.Collections.Hashtable)extraInfo);
		}
	}

	/// <summary>
	/// Maps SpInfo to the six sys_sps columns and keeps the same rule as the other mappers: each
	/// index, its field-map position and its ToValues position must agree.
	/// </summary>
	internal sealed class ProcedureInfoMapper : RecordMapper<SpInfo> {

		// CatalogName:String
		public static readonly FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 0);

		// SchemaName:String
		public static readonly FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 1);

		// ProcedureName:String
		public static readonly FieldDescriptor ProcedureNameField = new FieldDescriptor("ProcedureName", 2);

		// ProcedureType:String
		public static readonly FieldDescriptor ProcedureTypeField = new FieldDescriptor("ProcedureType", 3);

		// Description:String
		public static readonly FieldDescriptor DescriptionField = new FieldDescriptor("Description", 4);

		// ExtraInfo:String
		public static readonly FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 5, 16, 65535);

		public static readonly FieldDescriptor[] AllFields = new FieldDescriptor[]{CatalogNameField, SchemaNameField, ProcedureNameField, ProcedureTypeField, DescriptionField, ExtraInfoField};

		public override FieldDescriptor[] GetFieldMap() {
		  return AllFields;
		}

		public override ObjectList ToValues(object item) {
		  SpInfo src = (SpInfo)item;
		  return new ObjectList(){ src.GetCatalogName(), src.GetSchemaName(), src.GetProcedureName(), src.GetProcedureType(),  src.GetDescription(),  BuildExtraInfoXml(src) };
		}

		public override SpInfo ReadRow(IResultSet resultSet) {
		  string catalogName = GetStringOrDefault(resultSet, CatalogNameField.Index, null);
		  string schemaName = GetStringOrDefault(resultSet, SchemaNameField.Index, null);
		  string procedureName = GetStringOrDefault(resultSet, ProcedureNameField.Index, null);
		  string functionType = GetStringOrDefault(resultSet, ProcedureTypeField.Index, null);
		  string description = GetStringOrDefault(resultSet, DescriptionField.Index, null);
		  ItemList<string> extraInfoNames = ParseExtraInfoList(GetStringOrDefault(resultSet, ExtraInfoField.Index, null));
		  return new SpInfo(catalogName, schemaName, procedureName, functionType, description, 
(System.Collections.Generic.IList<string>)extraInfoNames);
		}
	}
}
