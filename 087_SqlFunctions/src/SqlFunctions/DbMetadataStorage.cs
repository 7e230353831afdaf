/*
 * Keeps database metadata (catalogs, schemas, tables, procedures, columns, procedure parameters
 * and indexes) in five tables of a cache database and answers MetaCache lookups from them. Lookups
 * read stored rows first. When no rows come back they consult a status table, where F records a
 * stored list and E records an empty one, and they return an empty array for E and null in most
 * other cases. Writers follow one pattern on the write connection: begin, lock, delete the scope's
 * rows, batch-insert, replace the status, unlock and commit, or roll back and rethrow.
 * ShutdownCache sets CacheKey, which selects the lock shared across instances, and creates any
 * missing tables.
 */
using System;
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions {
  /// <summary>
  /// Each instance owns its own five table wrappers, whose names carry an optional cacheId prefix.
  /// The lock provider is shared between instances through the static lockProviders map, keyed by
  /// CacheKey.
  /// </summary>
  internal sealed class DbMetadataStorage : MetaCache {
    /// <summary>
    /// Wrappers that each own one cache table and prebuild the SQL statement trees for it. All five
    /// are placed in the same cache catalog and schema.
    /// </summary>
    private readonly StatusTable statusTable;
    private readonly ObjectsTable objectsTable;
    private readonly ColumnsTable columnsTable;
    private readonly ParametersTable parametersTable;
    private readonly IndexesTable indexesTable;
    /// <summary>
    /// Catalog and schema of the cache database that holds the metadata tables, read from the
    /// cachecatalog and cacheschema connection properties.
    /// </summary>
    private string cacheCatalog, cacheSchema;
    /// <summary>
    /// Long-lived connections used only when pooling is off. They are created lazily under the
    /// shared lock and disconnected by ReleaseCache.
    /// </summary>
    private CacheConnection readConnection, writeConnection;
    /// <summary>
    /// Remembers the provider that lockProviders holds for CacheKey. It is filled on the first
    /// GetCachedObject or GetCachedObjectId call and reused after that.
    /// </summary>
    private ILockProvider lockProvider;
    /// <summary>
    /// Hash of the connection's OAuth connection string, set by ShutdownCache. Instances whose
    /// strings hash alike share one SharedLockProvider and therefore one lock object.
    /// </summary>
    protected internal string CacheKey;
    /// <summary>
    /// When true, every operation opens its own connection and disconnects it afterwards instead of
    /// reusing readConnection and writeConnection. The CacheDbHasPoolingEnabled option is read with
    /// false as the fallback.
    /// </summary>
    private bool poolingEnabled;

    /// <summary>
    /// Reads the cache location and the pooling option from the connection and builds the five
    /// table wrappers. No database access happens here; tables are checked and created later by
    /// ShutdownCache.
    /// </summary>
    public DbMetadataStorage(IDataContext conn, string cacheId) : base (conn) {
      cacheCatalog = base.conn.GetConnectionProperty("cachecatalog");
      cacheSchema = base.conn.GetConnectionProperty("cacheschema");
      poolingEnabled = base.conn.GetBoolOption("CacheDbHasPoolingEnabled", false);
      // When StringUtil2.ge(cacheId) is true the table names stay bare. Otherwise cacheId and an
      // underscore are prefixed, so cacheId "a1" gives "a1_sys_metadata_status", and caches
      // sharing one schema get distinct tables.
      string cacheTablePreifx = StringUtil2.ge(cacheId) ? "" : cacheId + "_";
      statusTable = new StatusTable(new SqlTable(cacheCatalog, cacheSchema, cacheTablePreifx + "sys_metadata_status"));
      columnsTable = new ColumnsTable(new SqlTable(cacheCatalog, cacheSchema, cacheTablePreifx + "sys_metadata_columns"));
      objectsTable = new ObjectsTable(new SqlTable(cacheCatalog, cacheSchema, cacheTablePreifx + "sys_metadata_objects"));
      indexesTable = new IndexesTable(new SqlTable(cacheCatalog, cacheSchema, cacheTablePreifx + "sys_metadata_indexes"));
      parametersTable = new ParametersTable(new SqlTable(cacheCatalog, cacheSchema, cacheTablePreifx + "sys_metadata_spparams"));
      // Connections are opened lazily by GetReadRealDataAccess and GetWriteRealDataAccess, not
      // here.
      readConnection = null;
      writeConnection = null;
    }

    /// <summary>
    /// Returns the connection used for lookups. With pooling, each call creates and connects a
    /// fresh connection, which the caller releases through TryDisConnect in its finally block.
    /// Without pooling, one shared read connection is created on first use with double-checked
    /// locking, then returned on every later call.
    /// </summary>
    private CacheConnection GetReadRealDataAccess() {
      if (poolingEnabled) {
        CacheConnection realDB = base.conn.CreateTransaction(true);
        realDB.Connect();
        return realDB;
      }
      if (readConnection == null) {
        // The lock object comes from GetCachedObject, so every instance with the same CacheKey
        // serializes here. The repeated null check inside the lock stops two threads that both saw
        // null from each creating a connection.
        lock (GetCachedObject("ROOT", null, null, null)) {
          if (readConnection == null) {
            readConnection = base.conn.CreateTransaction(true);
            readConnection.Connect();
          }
        }
      }
      return readConnection;
    }

    /// <summary>
    /// Counterpart of GetReadRealDataAccess. Only per-call pooled connections are disconnected; the
    /// shared read connection stays open until ReleaseCache.
    /// </summary>
    private void TryDisConnect(CacheConnection realDb) {
      if (poolingEnabled) {
        realDb.Disconnect();
      }
    }

    /// <summary>
    /// Write-side twin of GetReadRealDataAccess. Every connection it returns comes from
    /// CreateNewWriteRealDataAccess, so it supports transactions and has auto-commit off.
    /// </summary>
    private CacheConnection GetWriteRealDataAccess() {
      if (poolingEnabled) {
        return CreateNewWriteRealDataAccess();
      }
      if (writeConnection == null) {
        lock (GetCachedObject("ROOT", null, null, null)) {
          if (writeConnection == null) {
            writeConnection = CreateNewWriteRealDataAccess();
          }
        }
      }
      return writeConnection;
    }

    /// <summary>
    /// Opens a write connection and verifies that it can run transactions with auto-commit off.
    /// hasError is cleared only just before the successful return, so any failure after the
    /// connection object exists disconnects it in the finally block. A connect failure is wrapped
    /// in a ProviderException that keeps the original as inner exception.
    /// </summary>
    private CacheConnection CreateNewWriteRealDataAccess() {
      CacheConnection realDb = null;
      bool hasError = true;
      try {
        try {
          realDb = base.conn.CreateTransaction(true);
          realDb.Connect();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while connect to the write realDb: " + StringUtil2.QA(ex), ex);
        }

        // The writers delete and then insert inside one transaction, so a connection without
        // transaction support is rejected. The message is logged when a log is present, then
        // thrown.
        if (!realDb.ConfigureSettings().SupportsTransaction) {
          string msg = "The realDB doesn't support transaction! The metadata cache failed!";
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", msg);
          }
          throw new ProviderException("DbMetadataStorage", msg);
        }
        try {
          // Auto-commit must be off so that BeginTransaction and CommitTransaction bound each
          // writer's work; a failure here is wrapped and thrown as well.
          realDb.SetAutoCommit(false);
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + StringUtil2.QA(ex), ex);
        }
        hasError = false;
        return realDb;
      } finally {
        if (hasError && realDb != null) {
          realDb.Disconnect();
        }
      }
    }

    /// <summary>
    /// Ends a write operation. Pooled connections are disconnected; the shared non-pooled write
    /// connection is kept for the next writer.
    /// </summary>
    private void CloseWriteRealDataAccess(CacheConnection realDb) {
      if (poolingEnabled) {
        realDb.Disconnect();
      }
    }

    /// <summary>
    /// Runs the base shutdown and then prepares this store: it sets CacheKey from the connection
    /// string and, holding this instance's monitor, makes sure all five cache tables exist.
    /// </summary>
    public override void ShutdownCache() {
      base.ShutdownCache();

      // CacheKey must be set before GetReadRealDataAccess below. On the non-pooled path that
      // method locks on GetCachedObject, which looks up the lock provider by CacheKey.
      Hash128Accumulator codeGen = new Hash128Accumulator();
      // The connection is cast through object to ProviderConnection2 to reach
      // GetOAuthConnectionString; a connection of any other type makes this cast throw
      // InvalidCastException.
      codeGen.WriteString(((ProviderConnection2)((object)base.conn)).GetOAuthConnectionString());
      CacheKey = codeGen.ComputeHashString();

      // Locking on this instance keeps two concurrent ShutdownCache calls on it from probing and
      // creating tables at the same time.
      lock (this) {
        CacheConnection realDb = GetReadRealDataAccess();
        try {
          // Existence is probed on the read connection. CreateTables opens the write connection
          // itself for any CREATE TABLE statements it needs.
          CreateTables(realDb, new MetadataTable[] { statusTable, objectsTable, columnsTable, parametersTable, indexesTable });
        } finally {
          TryDisConnect(realDb);
        }
      }
    }

    /// <summary>
    /// Disconnects the two long-lived connections when pooling is off. With pooling nothing is held
    /// between calls, so the method returns at once. Each disconnect takes the shared lock, so it
    /// cannot overlap the lazy creation in the connection helpers.
    /// </summary>
    public override void ReleaseCache() {
      if (poolingEnabled) {
        return;
      }
      if (readConnection != null) {
        lock (GetCachedObject("ROOT", null, null, null)) {
          readConnection.Disconnect();
        }
      }
      if (writeConnection != null) {
        lock (GetCachedObject("ROOT", null, null, null)) {
          writeConnection.Disconnect();
        }
      }
    }

    /// <summary>
    /// Deletes cached rows inside one write transaction. ROOT empties all five tables. TABLE with
    /// metaInfoType "*", INDEXES or COLUMNS clears one table's column and/or index rows through the
    /// helpers the writers use. Any other cacheType begins and commits an empty transaction.
    /// Failures are logged, rolled back and rethrown.
    /// </summary>
    public override void ClearCache(string catalog, string schema, string table, string cacheType, string metaInfoType) {
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }
        // ROOT wipes every cache table, status rows included, so later lookups find neither data
        // rows nor status rows for any scope.
        if (cacheType.Equals("ROOT")) {
          // Each delete command is closed in its own finally block, so its statement and result
          // set are released even when Execute throws and the outer catch rolls back.
          QueryCommand is115 = statusTable.DeleteCommand();
          try {
            is115.Execute(realDb);
          } finally {
            is115.Close();
          }

          is115 = objectsTable.DeleteCommand();
          try {
            is115.Execute(realDb);
          } finally {
            is115.Close();
          }

          is115 = columnsTable.DeleteCommand();
          try {
            is115.Execute(realDb);
          } finally {
            is115.Close();
          }

          is115 = indexesTable.DeleteCommand();
          try {
            is115.Execute(realDb);
          } finally {
            is115.Close();
          }

          is115 = parametersTable.DeleteCommand();
          try {
            is115.Execute(realDb);
          } finally {
            is115.Close();
          }
        } else if (cacheType.Equals("TABLE")) {
          // A TABLE clear needs a metaInfoType. A null value throws the exception built by
          // ErrorFactory2.d before any delete runs, and the catch below still rolls the
          // transaction back.
          if (metaInfoType == null) {
            throw ErrorFactory2.d("DbMetadataStorage", "Not Support.", Array.Empty<object>());
          }
          if (metaInfoType.Equals("*")) {
            // The helpers get null info arrays here, so they only delete. Since the arrays are
            // null rather than empty, no E status row is written either, and the table is left
            // uncached for that kind.
            WriteColumnsInfo(realDb, catalog, schema, table, null);
            TryCleanIndexesInfo(realDb, catalog, schema, table, null);
          } else if (metaInfoType.Equals("INDEXES")) {
            TryCleanIndexesInfo(realDb, catalog, schema, table, null);
          } else if (metaInfoType.Equals("COLUMNS")) {
            WriteColumnsInfo(realDb, catalog, schema, table, null);
          }
        }
        // The commit is reached only after the chosen branch finished without an exception.
        realDb.CommitTransaction();
      } catch (Exception ex) {
        // The original exception ex is logged, and it is also the one written into the
        // rollback-failure message. A rollback failure is swallowed, so the bare throw rethrows ex
        // with its stack intact.
        if (base.log != null) {
          base.log.Log(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + StringUtil2.QA(ex));
        }
        try {
          realDb.RollbackTransaction();
        } catch (Exception) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
          }
        }
        throw;
      } finally {
        // Runs after commit or rollback, so a pooled write connection is released on every path.
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Forwards to the ROOT branch of ClearCache, which ignores metaInfoType. All cached metadata
    /// and status rows are removed.
    /// </summary>
    public override void Commit() {
      ClearCache(null, null, null, "ROOT", "*");
    }

    /// <summary>
    /// Returns cached catalogs in stored Index order. When no rows exist, the ROOT/CATALOG status
    /// row decides: an empty array comes back when StringUtil2.ch holds for "E" and that status,
    /// and null otherwise, including when there is no status row.
    /// </summary>
    public override CatalogInfo[] GetCatalogs() {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        CatalogInfo[] catalogs;
        QueryCommand is001 = objectsTable.SelectCatalogs();
        try {
          IResultSet is002 = is001.Execute(realDb);
          // ReadCatalogs checks the first row's CreateTime against the expiry window. A stale
          // cache therefore surfaces as a MetadataException thrown out of this call, not as null.
          catalogs = objectsTable.ReadCatalogs(is002);
        } finally {
          is001.Close();
        }
        // A non-empty result is returned without looking at the status table.
        if (catalogs != null && catalogs.Length != 0) {
          return catalogs;
        }

        string st;
        if (QueryRewriter.Mp(base.conn, "Catalogs")) {
          // Both branches query the same row: Type ROOT, SubType CATALOG, with null catalog,
          // schema and name. The branch is chosen by QueryRewriter.Mp for "Catalogs".
          st = GetCacheStatus(realDb, "Catalogs", null, null);
        } else {
          st = QueryTableStatus(realDb, null, null, null, "ROOT", "CATALOG");
        }
        if (StringUtil2.ch("E", st)) {
          return new CatalogInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }

    /// <summary>
    /// Same shape as GetCatalogs, for schemas. The row query filters by CatalogName when catalog is
    /// not null, and catalog is used as passed, without ProcCat.
    /// </summary>
    public override SchemaInfo[] GetSchemas(string catalog) {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        SchemaInfo[] schemas;
        QueryCommand is001 = objectsTable.SelectSchemas(catalog);
        try {
          IResultSet is002 = is001.Execute(realDb);
          schemas = objectsTable.ReadSchemas(is002);
        } finally {
          is001.Close();
        }
        if (schemas != null && schemas.Length != 0) {
          return schemas;
        }
        string st;
        if (QueryRewriter.Mp(base.conn, "Schemas")) {
          st = GetCacheStatus(realDb, "Schemas", null, null);
        } else {
          // BuildStatusSelect matches a row whose Catalog equals the argument or is NULL, so a
          // status written with a null catalog also answers this scoped query.
          st = QueryTableStatus(realDb, catalog, null, null, "CATALOG", "SCHEMA");
        }
        if (StringUtil2.ch("E", st)) {
          return new SchemaInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }

    /// <summary>
    /// Unlike the other lookups, status comes first here. For each requested table type,
    /// UpdateStatusCache folds the SCHEMA-level status row into jkStus; a missing row for any type
    /// stops the loop and leaves jkStus null. A null fold falls back to a by-name row lookup;
    /// otherwise F reads the stored rows and E returns an empty array.
    /// </summary>
    public override TableInfo[] GetTables(string catalog, string schema, string tableName, string[] tableTypes) {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        // Catalog and schema pass through the base class's ProcCat and ProcSchema before any
        // query. SetTables runs its status rows through the same two calls.
        catalog = ProcCat(catalog);
        schema = ProcSchema(schema);
        if (tableTypes == null) {
          // The base class's default table types are used both for the status loop and for the
          // Type filter of the row query.
          tableTypes = base.defaultTableTypes.n();
        }
        
        string jkStus = null;
        // Example: types TABLE and VIEW with statuses E then F fold to E, then F, so the rows are
        // read. Statuses F then none fold to F, then null, and the loop breaks after the second
        // type.
        for (int i = 0; i < tableTypes.Length; i++) {
          string tableType = tableTypes[i];
          // The status row is looked up at SCHEMA level with a null name and the table type as
          // SubType, which is the shape SetTables writes for loads of a whole schema.
          string status = QueryTableStatus(realDb, catalog, schema, null, "SCHEMA", tableType);
          jkStus = UpdateStatusCache(jkStus, status);
          if (status == null) {
            break;
          }
        }
        if (jkStus == null) {
          // With incomplete status, a lookup by exact name still tries the stored rows, because
          // SetTables writes no status row for single named tables. An empty match returns null so
          // the caller sees a miss.
          if (tableName != null) {
            TableInfo[] tables;
            QueryCommand is002 = objectsTable.SelectTables(catalog, schema, tableName, tableTypes);
            try {
              IResultSet is003 = is002.Execute(realDb);
              tables = objectsTable.ReadTables(is003);
            } finally {
              is002.Close();
            }
            
            if (tables != null && tables.Length != 0) {
              return tables;
            }
            return null;
          }
          return null;
        }
        // F means rows were stored for this scope, so whatever ReadTables returns is passed back,
        // even an empty array.
        if (StringUtil2.ch("F", jkStus)) {
          QueryCommand is007 = objectsTable.SelectTables(catalog, schema, tableName, tableTypes);
          try {
            IResultSet is008 = is007.Execute(realDb);
            return objectsTable.ReadTables(is008);
          } finally {
            is007.Close();
          }
        } else if (StringUtil2.ch("E", jkStus)) {
          return new TableInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }

    /// <summary>
    /// Follows the GetCatalogs pattern for procedures, with catalog and schema normalized first.
    /// The status consulted is SCHEMA/PROCEDURE, either unscoped when QueryRewriter.Mp holds for
    /// "Procedures" or scoped to this catalog and schema.
    /// </summary>
    public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        catalog = ProcCat(catalog);
        schema = ProcSchema(schema);

        SpInfo[] procedures;
        QueryCommand is001 = objectsTable.SelectProcedures(catalog, schema, procedure);
        try {
          IResultSet is002 = is001.Execute(realDb);
          procedures = objectsTable.ReadProcedures(is002);
        } finally {
          is001.Close();
        }
        // Stored rows win over the status table, as in the other lookups.
        if (procedures != null && procedures.Length != 0) {
          return procedures;
        }
        string st;
        if (QueryRewriter.Mp(base.conn, "Procedures")) {
          st = GetCacheStatus(realDb, "Procedures", null, null);
        } else {
          st = QueryTableStatus(realDb, catalog, schema, null, "SCHEMA", "PROCEDURE");
        }
        if (StringUtil2.ch("E", st)) {
          return new SpInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }

    /// <summary>
    /// Returns cached columns of one table, or of every table matching the non-null arguments. When
    /// no rows come back, the TABLE/COLUMNS status decides: with F, impls is returned as read (null
    /// or empty at that point); with E, a new empty array; otherwise null.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        catalog = ProcCat(catalog);
        schema = ProcSchema(schema);

        ColumnInfo[] impls;
        QueryCommand is001 = columnsTable.SelectColumns(catalog, schema, table);
        try {
          IResultSet is002 = is001.Execute(realDb);
          impls = columnsTable.ReadColumns(is002);
        } finally {
          is001.Close();
        }
        if (impls != null && impls.Length != 0) {
          return impls;
        }

        string r;
        // When QueryRewriter.Mp holds for "Columns", the unscoped TABLE/COLUMNS row is read. That
        // matches WriteColumnsInfo, which writes unscoped column status rows under the same
        // condition.
        if (QueryRewriter.Mp(base.conn, "Columns")) {
          r = GetCacheStatus(realDb, "Columns", null, null);
        } else {
          r = QueryTableStatus(realDb, catalog, schema, table, "TABLE", "COLUMNS");
        }
        if (StringUtil2.ch("F", r)) {
          return impls;
        } else if (StringUtil2.ch("E", r)) {
          return new ColumnInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }

    /// <summary>
    /// Returns cached parameters of a procedure in stored Index order. With no rows, the status is
    /// the unscoped SCHEMA/PROCEDURE row when QueryRewriter.Mp holds for "Procedures", and
    /// otherwise the PROCEDURE/PROCEDUREPARAMETERS row scoped to this procedure.
    /// </summary>
    public override SpParameterInfo[] GetProcParams(string catalog, string schema, string procedure) {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        catalog = ProcCat(catalog);
        schema = ProcSchema(schema);

        SpParameterInfo[] impls;
        QueryCommand is001 = parametersTable.SelectParameters(catalog, schema, procedure);
        try {
          IResultSet is002 = is001.Execute(realDb);
          impls = parametersTable.ReadParameters(is002);
        } finally {
          is001.Close();
        }
        if (impls != null && impls.Length != 0) {
          return impls;
        }

        string st;
        if (QueryRewriter.Mp(base.conn, "Procedures")) {
          st = GetCacheStatus(realDb, "Procedures", null, null);
        } else {
          st = QueryTableStatus(realDb, catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
        }
        if (StringUtil2.ch("E", st)) {
          return new SpParameterInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }

    /// <summary>
    /// Index lookup with the same structure as GetColumns, but only an E status is singled out. The
    /// query comes from the SelectColumns builder that IndexesTable inherits; it filters on
    /// CatalogName, SchemaName and TableName, which the index table also defines.
    /// </summary>
    public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      CacheConnection realDb = GetReadRealDataAccess();
      try {
        catalog = ProcCat(catalog);
        schema = ProcSchema(schema);

        IndexInfo[] impls;
        QueryCommand is001 = indexesTable.SelectColumns(catalog, schema, table);
        try {
          IResultSet is002 = is001.Execute(realDb);
          impls = indexesTable.ReadIndexes(is002);
        } finally {
          is001.Close();
        }
        if (impls != null && impls.Length != 0) {
          return impls;
        }

        string st;
        if (QueryRewriter.Mp(base.conn, "Indexes")) {
          st = GetCacheStatus(realDb, "Indexes", null, null);
        } else {
          st = QueryTableStatus(realDb, catalog, schema, table, "TABLE", "INDEXES");
        }
        if (StringUtil2.ch("E", st)) {
          return new IndexInfo[0];
        }
        return null;
      } finally {
        TryDisConnect(realDb);
      }
    }
    
    /// <summary>
    /// Primary and foreign keys are not cached here. Both lookups return an empty array, and
    /// SetPrimaryKeys and SetForeignKeys store nothing.
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      return new PrimaryKeyInfo[0];
    }

    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int type) {
      return new ForeignKeyInfo[0];
    }

    /// <summary>
    /// Replaces every cached catalog, together with the ROOT/CATALOG status row, in one transaction
    /// on the write connection.
    /// </summary>
    public override void SetCatalogs(CatalogInfo[] catalogInfos) {
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          // toBeCreate here lists the tables to lock, status and objects, for the span of the
          // transaction. Any exception from LockTables, including a failed cast to
          // RealDbDataAccessBase, is swallowed, and the work goes on under the transaction alone.
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(objectsTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
          }

          // Every CATALOG row is deleted, because catalogs are stored as one list with no narrower
          // scope.
          QueryCommand is001 = objectsTable.DeleteCatalogs();
          try {
            is001.Execute(realDb);
          } finally {
            is001.Close();
          }

          if (catalogInfos != null && catalogInfos.Length != 0) {
            SqlParser sqlParser = objectsTable.GetCatalogInsertParser();
            // Rows are inserted only when the connection implements IBatchOperationMgr. The status
            // written below depends on catalogInfos alone, not on whether rows were batched.
            if (realDb is IBatchOperationMgr) {
              // One parameter set is refilled before each AddBatch call. p3 carries CreateTime,
              // fixed once by DateValue.Now(), so every row of this call shares one timestamp,
              // which is the value ReadCatalogs checks on its first row.
              QueryParameter[] qp = new QueryParameter[4];
              qp[0] = new QueryParameter("p0", 11, null);
              qp[1] = new QueryParameter("p1", 16, null);
              qp[2] = new QueryParameter("p2", 16, null);
              qp[3] = new QueryParameter("p3", 6, DateValue.Now());

              QueryParameterCollection qpc = new QueryParameterCollection(4);
              qpc.Add(qp[0]);
              qpc.Add(qp[1]);
              qpc.Add(qp[2]);
              qpc.Add(qp[3]);

              IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
              ExtraInfoFormatter vci = new ExtraInfoFormatter();
              for (int ci = 0; ci < catalogInfos.Length; ci++) {
                // p0 fills the Index column with the 1-based array position, and SelectCatalogs
                // orders by it: catalogInfos[0] gets 1 and catalogInfos[2] gets 3.
                qp[0].SetValue(1 + ci);
                qp[1].SetValue(catalogInfos[ci].GetCatalogName());
                // The serialized form goes into the ExtraInfo column; ReadCatalogs hands that text
                // to ParseNames when it rebuilds the CatalogInfo.
                qp[2].SetValue(vci.Serialize(catalogInfos[ci]));
                batchOperation.AddBatch(sqlParser, qpc);
              }

              try {
                // ClearBatch runs in finally, so a failed ExecuteBatch leaves no queued rows on a
                // connection that the next writer may reuse when pooling is off.
                batchOperation.ExecuteBatch();
              } finally {
                batchOperation.ClearBatch();
              }
            }
          }

          ItemList<string> tables = new ItemList<string>();
          tables.Add("CATALOG");
          // The old ROOT/CATALOG status row is deleted before the new one is inserted, so the
          // scope ends up with just the row inserted next.
          is001 = statusTable.BuildDeleteByTypes(null, null, null, "ROOT", tables);
          try {
            is001.Execute(realDb);
          } finally {
            is001.Close();
          }
       
          // F marks a stored non-empty list and E an empty one; a null catalogInfos also counts as
          // E.
          string status = (catalogInfos != null && catalogInfos.Length != 0) ? "F" : "E";
          is001 = statusTable.BuildStatusInsert(null, null, null, "ROOT", "CATALOG", status);
          try {
            is001.Execute(realDb);
          } finally {
            is001.Close();
          }
    

          // Unlock failures are ignored just like lock failures, and the commit follows
          // regardless.
          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {
          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Replaces the cached schemas of one catalog, or of every catalog when catalog is null, and
    /// writes the CATALOG/SCHEMA status row in the same transaction.
    /// </summary>
    public override void SetSchemas(string catalog, SchemaInfo[] schemaInfos) {
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(objectsTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
          }

          // With a null catalog, the delete clears SCHEMA rows of every catalog; otherwise only
          // rows whose CatalogName equals the argument.
          QueryCommand is003 = objectsTable.DeleteSchemas(catalog);
          try {
            is003.Execute(realDb);
          } finally {
            is003.Close();
          }

          if (schemaInfos != null && schemaInfos.Length != 0) {
            SqlParser sqlParser = objectsTable.GetSchemaInsertParser();
            if (realDb is IBatchOperationMgr) {
              QueryParameter[] qp = new QueryParameter[5];
              qp[0] = new QueryParameter("p0", 11, null);
              qp[1] = new QueryParameter("p1", 16, null);
              qp[2] = new QueryParameter("p2", 16, null);
              qp[3] = new QueryParameter("p3", 16, null);
              qp[4] = new QueryParameter("p4", 6, DateValue.Now());

              QueryParameterCollection qpc = new QueryParameterCollection(5);
              qpc.Add(qp[0]);
              qpc.Add(qp[1]);
              qpc.Add(qp[2]);
              qpc.Add(qp[3]);
              qpc.Add(qp[4]);

              IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
              ExtraInfoFormatter vci = new ExtraInfoFormatter();
              for (int ci = 0; ci < schemaInfos.Length; ci++) {
                // Schema rows also get a 1-based Index from their array position. Each call starts
                // at 1, so rows of different catalogs can share Index values.
                qp[0].SetValue(1 + ci);
                qp[1].SetValue(schemaInfos[ci].GetCatalogName());
                qp[2].SetValue(schemaInfos[ci].GetSchemaName());
                qp[3].SetValue(vci.Serialize(schemaInfos[ci]));
                batchOperation.AddBatch(sqlParser, qpc);
              }

              try {
                batchOperation.ExecuteBatch();
              } finally {
                batchOperation.ClearBatch();
              }
            }
          }

          string parent;
          // When QueryRewriter.Mp holds for "Schema", the status row is kept with a null Catalog;
          // otherwise it uses ProcCat(catalog). A null-Catalog row matches every catalog in
          // BuildStatusSelect, so one row then answers all later schema lookups.
          if (QueryRewriter.Mp(base.conn, "Schema")) {
            parent = null;
          } else {
            parent = ProcCat(catalog);
          }
          
          ItemList<string> tables = new ItemList<string>();
          tables.Add("SCHEMA");
          // BuildStatusDelete matches its scope exactly, so only the status row with this same
          // parent value is removed before the insert.
          QueryCommand is004 = statusTable.BuildDeleteByTypes(parent, null, null, "CATALOG", tables);
          try {
            is004.Execute(realDb);
          } finally {
            is004.Close();
          }

          // F for a non-empty array; E for an empty or null one.
          string status = (schemaInfos != null && schemaInfos.Length != 0) ? "F" : "E";
          is004 = statusTable.BuildStatusInsert(parent, null, null, "CATALOG", "SCHEMA", status);
          try {
            is004.Execute(realDb);
          } finally {
            is004.Close();
          }

          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {
          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Stores tables for a scope in one transaction. Rows matching the types, catalog, schema and
    /// name are deleted, entries passing the hierarchy filters are batch-inserted, and SCHEMA-level
    /// status rows are rewritten only when tableName is null, one row per table type.
    /// </summary>
    public override void SetTables(string catalog, string schema, string tableName, string[] tableTypes, TableInfo[] tableInfos) {

      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(objectsTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
          }

          // Each null argument widens the delete: null tableTypes removes every type, a null
          // catalog every catalog, and so on.
          QueryCommand is005 = objectsTable.DeleteTables(catalog, schema, tableName, tableTypes);
          try {
            is005.Execute(realDb);
          } finally {
            is005.Close();
          }
          // Counts the rows actually queued, which can be fewer than tableInfos.Length because of
          // the filters below. It decides both whether the batch runs and which status is written.
          int nInserted = 0;

          if (tableInfos != null && tableInfos.Length != 0) {
            SqlParser sqlParser = objectsTable.GetTableInsertParser();

            if (realDb is IBatchOperationMgr) {
              QueryParameter[] qp = new QueryParameter[10];
              qp[0] = new QueryParameter("p0", 11, null);
              qp[1] = new QueryParameter("p1", 16, null);
              qp[2] = new QueryParameter("p2", 16, null);
              qp[3] = new QueryParameter("p3", 16, null);
              qp[4] = new QueryParameter("p4", 16, null);
              qp[5] = new QueryParameter("p5", 16, null);
              qp[6] = new QueryParameter("p6", 16, null);
              qp[7] = new QueryParameter("p7", 3, null);
              qp[8] = new QueryParameter("p8", 16, null);
              qp[9] = new QueryParameter("p9", 6, DateValue.Now());

              QueryParameterCollection qpc = new QueryParameterCollection(10);
              qpc.Add(qp[0]);
              qpc.Add(qp[1]);
              qpc.Add(qp[2]);
              qpc.Add(qp[3]);
              qpc.Add(qp[4]);
              qpc.Add(qp[5]);
              qpc.Add(qp[6]);
              qpc.Add(qp[7]);
              qpc.Add(qp[8]);
              qpc.Add(qp[9]);
              
              IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
             
              ExtraInfoFormatter vci = new ExtraInfoFormatter();
              for (int ci = 0; ci < tableInfos.Length; ci++) {
                string tableCatalog, tableSchema;
                tableCatalog = tableInfos[ci].GetCatalogName();
                // When the catalog hierarchy is not shown and a catalog was requested, an entry
                // whose catalog StringUtil2.ch does not match against it is skipped. With the
                // hierarchy shown, or with no catalog requested, every entry passes this check.
                if ((!base.showCatalogHierarchy && catalog != null && !StringUtil2.ch(tableCatalog, catalog))) {
                continue;
                }
                tableSchema = tableInfos[ci].GetSchemaName();
                // Same rule for schemas, governed by showSchemaHierarchy and the requested schema.
                if ((!base.showSchemaHierarchy && schema != null && !StringUtil2.ch(tableSchema, schema))) {
                continue;
                }

                // p0 still comes from ci, the position in tableInfos, so skipped entries leave
                // gaps. With entry 1 of three skipped, the stored Index values are 1 and 3, and
                // ordering by Index still keeps array order.
                qp[0].SetValue(1 + ci);
                qp[1].SetValue(tableCatalog);
                qp[2].SetValue(tableSchema);
                qp[3].SetValue(tableInfos[ci].GetTableName());
                qp[4].SetValue(tableInfos[ci].GetTableType());
                qp[5].SetValue(tableInfos[ci].GetProperties());
                qp[6].SetValue(tableInfos[ci].GetRemark());
                qp[7].SetValue(tableInfos[ci].GetIsHidden());
                qp[8].SetValue(vci.Serialize(tableInfos[ci]));

                batchOperation.AddBatch(sqlParser, qpc);
                nInserted ++;
                } 

              try {
                 // The batch is executed only when at least one row was queued; ClearBatch runs in
                 // every case.
                 if (nInserted > 0){
                    batchOperation.ExecuteBatch();
                 }
              } finally {
                batchOperation.ClearBatch();
              }
            }
          }

          // A call for one named table leaves the status rows untouched, so it neither marks the
          // schema as loaded nor invalidates it.
          if (tableName == null) {
            // ProcCat and ProcSchema give the same scope values GetTables uses in its status
            // lookup, so the rows written here are the ones that lookup finds.
            string parent = ProcCat(catalog);
            string currentCatalog = ProcSchema(schema);
            // Null tableTypes falls back to the default types, as in GetTables, so both sides read
            // and write the same set of status rows.
            if (tableTypes == null) {
              tableTypes = base.defaultTableTypes.n();
            }

            ItemList<string> tables = new ItemList<string>();
            for (int i = 0; i < tableTypes.Length; i++) {
              tables.Add(tableTypes[i]);
            }
            QueryCommand is006 = statusTable.BuildDeleteByTypes(parent, currentCatalog, null, "SCHEMA", tables);
            try {
              is006.Execute(realDb);
            } finally {
              is006.Close();
            }

            // With null tableInfos the old status rows are deleted and none are written, so these
            // types become uncached. With an array, every type gets F when at least one row was
            // queued and E otherwise. Example: two types and five tables that are all filtered out
            // give E for both types.
            if (tableInfos != null) {
              string status = (tableInfos.Length != 0 && nInserted > 0) ? "F" : "E";
              for (int i = 0; i < tableTypes.Length; i++) {
                is006 = statusTable.BuildStatusInsert(parent, currentCatalog, null, "SCHEMA", tableTypes[i], status);
                try {
                  is006.Execute(realDb);
                } finally {
                  is006.Close();
                }
              }
            }
          }

          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {
          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Replaces cached procedures for the scope. As in SetTables, a call for one named procedure
    /// writes no status row. A null procedure rewrites the SCHEMA/PROCEDURE status, which is
    /// unscoped when QueryRewriter.Mp holds for "Procedures".
    /// </summary>
    public override void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedureInfos) {
 
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(objectsTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
          }
          // Null catalog, schema or procedure arguments drop the matching filter and widen the
          // delete.
          QueryCommand is007 = objectsTable.DeleteProcedures(catalog, schema, procedure);
          try {
            is007.Execute(realDb);
          } finally {
            is007.Close();
          }

          if (procedureInfos != null && procedureInfos.Length != 0) {
            SqlParser sqlParser = objectsTable.GetProcedureInsertParser();
            if (realDb is IBatchOperationMgr) {
              QueryParameter[] qp = new QueryParameter[8];
              qp[0] = new QueryParameter("p0", 11, null);
              qp[1] = new QueryParameter("p1", 16, null);
              qp[2] = new QueryParameter("p2", 16, null);
              qp[3] = new QueryParameter("p3", 16, null);
              qp[4] = new QueryParameter("p4", 16, null);
              qp[5] = new QueryParameter("p5", 16, null);
              qp[6] = new QueryParameter("p6", 16, null);
              qp[7] = new QueryParameter("p7", 6, DateValue.Now());
              
              QueryParameterCollection qpc = new QueryParameterCollection(8);
              qpc.Add(qp[0]);
              qpc.Add(qp[1]);
              qpc.Add(qp[2]);
              qpc.Add(qp[3]);
              qpc.Add(qp[4]);
              qpc.Add(qp[5]);
              qpc.Add(qp[6]);
              qpc.Add(qp[7]);

              IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
              ExtraInfoFormatter vci = new ExtraInfoFormatter();
              for (int ci = 0; ci < procedureInfos.Length; ci++) {
                // p0 is the 1-based array position that SelectProcedures orders by, and every row
                // shares the CreateTime set once in p7.
                qp[0].SetValue(1 + ci);
                qp[1].SetValue(procedureInfos[ci].GetCatalogName());
                qp[2].SetValue(procedureInfos[ci].GetSchemaName());
                qp[3].SetValue(procedureInfos[ci].GetProcedureName());
                qp[4].SetValue(procedureInfos[ci].GetProcedureType());
                qp[5].SetValue(procedureInfos[ci].GetDescription());
                qp[6].SetValue(vci.Serialize(procedureInfos[ci]));
                batchOperation.AddBatch(sqlParser, qpc);
              }

              try {
                batchOperation.ExecuteBatch();
              } finally {
                batchOperation.ClearBatch();
              }
            }
          }

          
          if (procedure == null) {
            string parent;
            string currentCatalog;
            if (QueryRewriter.Mp(base.conn, "Procedures")) {
              parent = null;
              currentCatalog = null;
            } else {
              parent = ProcCat(catalog);
              currentCatalog = ProcSchema(schema);
            }
            ItemList<string> tables = new ItemList<string>();
            tables.Add("PROCEDURE");
            is007 = statusTable.BuildDeleteByTypes(parent, currentCatalog, null, "SCHEMA", tables);
            try {
              is007.Execute(realDb);
            } finally {
              is007.Close();
            }

            // The status depends only on procedureInfos: F for a non-empty array, E for a null or
            // empty one.
            string status = (procedureInfos != null && procedureInfos.Length != 0) ? "F" : "E";
            is007 = statusTable.BuildStatusInsert(parent, currentCatalog, null, "SCHEMA", "PROCEDURE", status);
            try {
              is007.Execute(realDb);
            } finally {
              is007.Close();
            }
          }

          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {
          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Locks the status and columns tables and delegates to WriteColumnsInfo inside one write
    /// transaction. ClearCache uses the same helper without locking.
    /// </summary>
    public override void SetColumns(string catalog, string schema, string tableName, ColumnInfo[] columnInfos) {
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(columnsTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
          }

          // WriteColumnsInfo neither begins nor commits; it relies on the transaction opened
          // above.
          WriteColumnsInfo(realDb, catalog, schema, tableName, columnInfos);
          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {
          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert ColumnInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Replaces the cached parameters of one procedure. No F status is ever written here: the
    /// status row is always deleted, and E is inserted only for a non-null empty array. A non-empty
    /// array is found later through its rows, and a null array just leaves no status.
    /// </summary>
    public override void SetProcParams(string catalog, string schema, string procedureName, SpParameterInfo[] infos) {
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(parametersTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
          }

          QueryCommand is008 = parametersTable.DeleteParameters(catalog, schema, procedureName);
          try {
            is008.Execute(realDb);
          } finally {
            is008.Close();
          }

          if (infos != null && infos.Length != 0) {
            // ParametersTable redefines CreateTableCommand with new, and that version returns a
            // parser over its INSERT statement, which is what the batch needs here.
            SqlParser sqlParser = parametersTable.CreateTableCommand();
            if (realDb is IBatchOperationMgr) {
              // Eighteen parameters bind @p0 to @p17 of the parameters INSERT in column order,
              // Index first and CreateTime last. CreateTime is fixed once for the whole batch.
              QueryParameterCollection qp = new QueryParameterCollection(18);
              qp.Add(new QueryParameter("p0", 11, null));
              qp.Add(new QueryParameter("p1", 11, null));
              qp.Add(new QueryParameter("p2", 16, null));
              qp.Add(new QueryParameter("p3", 16, null));
              qp.Add(new QueryParameter("p4", 16, null));
              qp.Add(new QueryParameter("p5", 16, null));
              qp.Add(new QueryParameter("p6", 16, null));
              qp.Add(new QueryParameter("p7", 11, null));
              qp.Add(new QueryParameter("p8", 11, null));
              qp.Add(new QueryParameter("p9", 11, null));
              qp.Add(new QueryParameter("p10", 11, null));
              qp.Add(new QueryParameter("p11", 11, null));
              qp.Add(new QueryParameter("p12", 3, null));
              qp.Add(new QueryParameter("p13", 3, null));
              qp.Add(new QueryParameter("p14", 16, null));
              qp.Add(new QueryParameter("p15", 16, null));
              qp.Add(new QueryParameter("p16", 16, null));
              qp.Add(new QueryParameter("p17", 6, DateValue.Now()));

              IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
              ExtraInfoFormatter vci = new ExtraInfoFormatter();

              for (int i = 0; i < infos.Length; i++) {
                // Index is the 1-based position, which SelectParameters orders by, so parameters
                // come back in array order.
                qp.Get(0).SetValue(1 + i);
                SpParameterInfo info = infos[i];
                qp.Get(1).SetValue(info.GetOrdinal());
                qp.Get(2).SetValue(info.GetId());
                qp.Get(3).SetValue(info.GetCatalogName());
                qp.Get(4).SetValue(info.GetSchemaName());
                qp.Get(5).SetValue(info.GetProcedureName());
                qp.Get(6).SetValue(info.GetParameterName());
                qp.Get(7).SetValue(info.GetParamType());
                qp.Get(8).SetValue(info.GetDataType());
                qp.Get(9).SetValue(info.GetColumnSize());
                qp.Get(10).SetValue(info.GetPrecision());
                qp.Get(11).SetValue(info.GetScale());
                qp.Get(12).SetValue(info.GetIsNullable());
                qp.Get(13).SetValue(info.GetIsRequired());
                qp.Get(14).SetValue(info.GetDataTypeName());
                qp.Get(15).SetValue(info.GetDescription());
                qp.Get(16).SetValue(vci.Serialize(info));
                batchOperation.AddBatch(sqlParser, qp);
                }
              try {
                batchOperation.ExecuteBatch();
              } finally {
                batchOperation.ClearBatch();
              }
            }
          }

          string parent = ProcCat(catalog);
          string currentCatalog = ProcSchema(schema);
          // When QueryRewriter.Mp holds for "SPParameters", the parameter status row is unscoped
          // and shared by every procedure; otherwise it is scoped to this catalog, schema and
          // procedure.
          bool useRoot = QueryRewriter.Mp(base.conn, "SPParameters");
          QueryCommand is009;
          if (useRoot) {
            is009 = statusTable.BuildStatusDelete(null, null, null, "PROCEDURE", new string[]{"PROCEDUREPARAMETERS"});
          } else {
            is009 = statusTable.BuildStatusDelete(parent, currentCatalog, procedureName, "PROCEDURE", new string[]{"PROCEDUREPARAMETERS"});
          }
          try {
            is009.Execute(realDb);
          } finally {
            is009.Close();
          }

          // Only a non-null empty array records E. A non-empty array leaves the status empty, and
          // its presence is shown by the rows themselves.
          if (infos != null && infos.Length == 0) {
            if (useRoot) {
              is009 = statusTable.BuildStatusInsert(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
            } else {
              is009 = statusTable.BuildStatusInsert(parent, currentCatalog, procedureName, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
            }
            try {
              is009.Execute(realDb);
            } finally {
              is009.Close();
            }
          }

          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {
          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert SpParameterInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Same structure as SetColumns. It locks the status and indexes tables and delegates to
    /// TryCleanIndexesInfo inside one write transaction.
    /// </summary>
    public override void SetIndexes(string catalog, string schema, string tableName, IndexInfo[] indexInfos) {
      CacheConnection realDb = GetWriteRealDataAccess();
      try {
        try {
          realDb.BeginTransaction();
        } catch (Exception ex) {
          throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil2.QA(ex), ex);
        }

        try {
          ItemList<SqlTable> toBeCreate = new ItemList<SqlTable>();
          toBeCreate.Add(statusTable.GetTable());
          toBeCreate.Add(indexesTable.GetTable());
          try {
            ((RealDbDataAccessBase)(object)realDb).LockTables(toBeCreate, RealDbDataAccessBase.DefaultLockMode);
          } catch (Exception) {
  
          }

          TryCleanIndexesInfo(realDb, catalog, schema, tableName, indexInfos);
          try {
            ((RealDbDataAccessBase)(object)realDb).UnlockTables();
          } catch (Exception) {

          }

          realDb.CommitTransaction();
        } catch (Exception ex) {
  
          if (base.log != null) {
            base.log.Log(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + StringUtil2.QA(ex));
          }
          try {
            realDb.RollbackTransaction();
          } catch (Exception) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + StringUtil2.QA(ex));
            }
          }
          throw;
        }
      } finally {
        CloseWriteRealDataAccess(realDb);
      }
    }

    /// <summary>
    /// Primary keys are not cached, matching GetPrimaryKeys, which always returns an empty array.
    /// </summary>
    public override void SetPrimaryKeys(string catalog, string schema, string tableName, PrimaryKeyInfo[] infoss) {
          
    }

    /// <summary>
    /// Foreign keys are not cached either, matching GetForeignKeys.
    /// </summary>
    public override void SetForeignKeys(string catalog, string schema, string tableName, int type, ForeignKeyInfo[] infoss) {
        
    }

    /// <summary>
    /// Returns 0. The age checks this store makes are done by MetadataTable.CheckExpiry, using the
    /// DbCacheExpireTime option.
    /// </summary>
    public override long GetCacheTimeout() {
      return 0;
    }

    /// <summary>
    /// Returns the lock object for a scope. The provider for CacheKey is taken from the static
    /// lockProviders map, created there if absent, and remembered in lockProvider.
    /// SharedLockProvider ignores its arguments, so every scope of every instance with the same
    /// CacheKey gets one object.
    /// </summary>
    public override object GetCachedObject(string catalog, string schema, string table, string property) {
      if (lockProvider == null) {
        // The unlocked ContainsKey avoids taking the map lock once the entry exists. The repeated
        // check inside the lock stops two threads from each inserting a provider for the same key.
        if (!lockProviders.ContainsKey(CacheKey)) {
          lock (lockProviders) {
            if (!lockProviders.ContainsKey(CacheKey)) {
              lockProviders.Put(CacheKey, new SharedLockProvider());
            }
          }
        }
        lockProvider = lockProviders.Get(CacheKey);
      }
      return lockProvider.GetLock(catalog, schema, table, property);
    }

    /// <summary>
    /// Same lookup as GetCachedObject, but returns GetSharedLock, which SharedLockProvider answers
    /// with the same object as GetLock.
    /// </summary>
    public override object GetCachedObjectId(string catalog, string schema, string table, string property) {
      if (lockProvider == null) {
        if (!lockProviders.ContainsKey(CacheKey)) {
          lock (lockProviders) {
            if (!lockProviders.ContainsKey(CacheKey)) {
              lockProviders.Put(CacheKey, new SharedLockProvider());
            }
          }
        }
        lockProvider = lockProviders.Get(CacheKey);
      }
      return lockProvider.GetSharedLock(catalog, schema, table, property);
    }

    /// <summary>
    /// Adds one table only when a lookup by its exact catalog, schema, name and type finds nothing.
    /// SetTables then runs with that name, so the row is stored without touching the schema's
    /// status rows.
    /// </summary>
    public override void AcceptTable(TableInfo newTable) {
      TableInfo[] tables = GetTables(newTable.GetCatalogName(), newTable.GetSchemaName(), newTable.GetTableName(), new string[] { newTable.GetTableType() });
      if (tables != null && tables.Length > 0) {
        return;
      }
      SetTables(newTable.GetCatalogName(), newTable.GetSchemaName(), newTable.GetTableName(), new string[] { newTable.GetTableType() }, new TableInfo[] { newTable });
    }

    /// <summary>
    /// Stores the given columns only when none are cached for the table yet. An existing column
    /// list is left as it is, even if it differs.
    /// </summary>
    public override void AcceptColumns(SqlTable table, ColumnInfo[] newPrimaryKeyColumnInfo) {
      ColumnInfo[] columnInfos = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      if (columnInfos != null && columnInfos.Length > 0) {
        return;
      }
      SetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), newPrimaryKeyColumnInfo);
    }

    /// <summary>
    /// Folds one table type's status into GetTables' running total. A null status aborts the fold
    /// to null, F makes the total F, E sets E only when nothing was recorded yet, and anything else
    /// keeps the total. Example: starting from null, statuses E, E, F give E, E, F; once the total
    /// is F, later E values keep it F.
    /// </summary>
    private static string UpdateStatusCache(string totoalStatus, string status) {
      if (status == null) {
        return null;
      }

      if (status.Equals("E") && totoalStatus == null) {
        return "E";
      }
      
      if (status.Equals("F")) {
        return "F";
      }
      return totoalStatus;
    }

    /// <summary>
    /// Replaces a table's column rows and its TABLE/COLUMNS status inside the caller's transaction;
    /// it neither begins nor commits. Rows for the scope are deleted first, the new ones are
    /// batch-inserted, and then the status row is deleted and, depending on the array, written
    /// again.
    /// </summary>
    private void WriteColumnsInfo(CacheConnection realDb, string catalog, string schema, string tableName, ColumnInfo[] columnInfos) {
      // Null arguments widen the delete. ClearCache passes its catalog, schema and table as given,
      // so nulls there clear more than one table.
      QueryCommand is010 = columnsTable.DeleteColumns(catalog, schema, tableName);
      try {
        is010.Execute(realDb);
      } finally {
        is010.Close();
      }

      if (columnInfos != null && columnInfos.Length != 0) {
        SqlParser sqlParser = columnsTable.GetColumnInsertParser();
        if (realDb is IBatchOperationMgr) {
          // Twenty-one parameters bind @p0 to @p20 of the columns INSERT in order. p0 takes the
          // column's own ordinal, and p20 is a CreateTime shared by the whole batch.
          QueryParameter[] qp = new QueryParameter[21];
          qp[0] = new QueryParameter("p0", 11, null);
          qp[1] = new QueryParameter("p1", 16, null);
          qp[2] = new QueryParameter("p2", 16, null);
          qp[3] = new QueryParameter("p3", 16, null);
          qp[4] = new QueryParameter("p4", 16, null);
          qp[5] = new QueryParameter("p5", 11, null);
          qp[6] = new QueryParameter("p6", 11, null);
          qp[7] = new QueryParameter("p7", 11, null);
          qp[8] = new QueryParameter("p8", 11, null);
          qp[9] = new QueryParameter("p9", 11, null);
          qp[10] = new QueryParameter("p10", 3, null);
          qp[11] = new QueryParameter("p11", 3, null);
          qp[12] = new QueryParameter("p12", 3, null);
          qp[13] = new QueryParameter("p13", 3, null);
          qp[14] = new QueryParameter("p14", 3, null);
          qp[15] = new QueryParameter("p15", 3, null);
          qp[16] = new QueryParameter("p16", 3, null);
          qp[17] = new QueryParameter("p17", 16, null);
          qp[18] = new QueryParameter("p18", 16, null);
          qp[19] = new QueryParameter("p19", 16, null);
          qp[20] = new QueryParameter("p20", 6, DateValue.Now());
          
          QueryParameterCollection qpc = new QueryParameterCollection(21);
          qpc.Add(qp[0]);
          qpc.Add(qp[1]);
          qpc.Add(qp[2]);
          qpc.Add(qp[3]);
          qpc.Add(qp[4]);
          qpc.Add(qp[5]);
          qpc.Add(qp[6]);
          qpc.Add(qp[7]);
          qpc.Add(qp[8]);
          qpc.Add(qp[9]);
          qpc.Add(qp[10]);
          qpc.Add(qp[11]);
          qpc.Add(qp[12]);
          qpc.Add(qp[13]);
          qpc.Add(qp[14]);
          qpc.Add(qp[15]);
          qpc.Add(qp[16]);
          qpc.Add(qp[17]);
          qpc.Add(qp[18]);
          qpc.Add(qp[19]);
          qpc.Add(qp[20]);
          
          IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
          ExtraInfoFormatter vci = new ExtraInfoFormatter();
          for (int ci = 0; ci < columnInfos.Length; ci++) {
            ColumnInfo columnInfo = columnInfos[ci];
            qp[0].SetValue(columnInfo.GetOrdinal());
            qp[1].SetValue(columnInfo.GetCatalogName());
            qp[2].SetValue(columnInfo.GetSchemaName());
            qp[3].SetValue(columnInfo.GetTableName());
            qp[4].SetValue(columnInfo.GetColumnName());
            qp[5].SetValue(columnInfo.GetColumnSize());
            qp[6].SetValue(columnInfo.GetPrecision());
            qp[7].SetValue(columnInfo.GetScale());
            qp[8].SetValue(columnInfo.GetDataType());
            qp[9].SetValue(columnInfo.GetBinaryDataType());
            qp[10].SetValue(columnInfo.GetIsDbGenerated());
            qp[11].SetValue(columnInfo.GetIsOwnedByDB());
            qp[12].SetValue(columnInfo.GetIsHidden());
            qp[13].SetValue(columnInfo.GetIsNullable());
            qp[14].SetValue(columnInfo.GetIsReadonly());
            qp[15].SetValue(columnInfo.GetIsKey());
            qp[16].SetValue(columnInfo.GetIsAutoIncrement());
            qp[17].SetValue(columnInfo.GetDescription());
            qp[18].SetValue(columnInfo.GetReference());
            qp[19].SetValue(vci.Serialize(columnInfo));
            batchOperation.AddBatch(sqlParser, qpc);
          }
          try {
            batchOperation.ExecuteBatch();
          } finally {
            batchOperation.ClearBatch();
          }
        }
      }

      string parent = ProcCat(catalog);
      string currentCatalog = ProcSchema(schema);
      // When QueryRewriter.Mp holds for "Columns", the status is handled at the unscoped level,
      // with null catalog, schema and name.
      bool useRoot = QueryRewriter.Mp(base.conn, "Columns");

      if (useRoot) {
        is010 = statusTable.BuildStatusDelete(null, null, null, "TABLE", new string[]{"COLUMNS"});
      } else {
        is010 = statusTable.BuildStatusDelete(parent, currentCatalog, tableName, "TABLE", new string[]{"COLUMNS"});
      }

      try {
        is010.Execute(realDb);
      } finally {
        is010.Close();
      }

      // With useRoot, a non-null array picks an unscoped E or F. Independently, an empty array
      // picks a scoped E, which replaces the earlier choice. Examples: useRoot with three columns
      // writes one unscoped F; useRoot with none writes only the scoped E; no useRoot with three
      // columns writes nothing.
      QueryCommand is011 = null;
      if (useRoot) {
        if (columnInfos != null && columnInfos.Length == 0) {
          is011 = statusTable.BuildStatusInsert(null, null, null, "TABLE", "COLUMNS", "E");
        } else if (columnInfos != null && columnInfos.Length != 0) {
          is011 = statusTable.BuildStatusInsert(null, null, null, "TABLE", "COLUMNS", "F");
        }
      }
      if (columnInfos != null && columnInfos.Length == 0) {
        is011 = statusTable.BuildStatusInsert(parent, currentCatalog, tableName, "TABLE", "COLUMNS", "E");
      }
      if (is011 != null) {
        try {
          is011.Execute(realDb);
        } finally {
          is011.Close();
        }
      }
    }

    /// <summary>
    /// Index counterpart of WriteColumnsInfo, also running inside the caller's transaction. It
    /// deletes index rows for the scope, batch-inserts the new ones, deletes the scoped
    /// TABLE/INDEXES status, and writes E only for a non-null empty array.
    /// </summary>
    private void TryCleanIndexesInfo(CacheConnection realDb, string catalog, string schema, string tableName, IndexInfo[] indexInfos) {
      QueryCommand is012 = indexesTable.DeleteColumns(catalog, schema, tableName);
      try {
        is012.Execute(realDb);
      } finally {
        is012.Close();
      }

      if (indexInfos != null && indexInfos.Length != 0) {
        SqlParser sqlParser = indexesTable.GetColumnInsertParser();
        if (realDb is IBatchOperationMgr) {
          // Thirteen parameters bind @p0 to @p12 of the index INSERT in column order. p0 is the
          // 0-based position i, so the first index row gets Index 0. p12 is the CreateTime shared
          // by the batch.
          QueryParameterCollection qp = new QueryParameterCollection(13);
          qp.Add(new QueryParameter("p0", 11, null));
          qp.Add(new QueryParameter("p1", 11, null));
          qp.Add(new QueryParameter("p2", 16, null));
          qp.Add(new QueryParameter("p3", 16, null));
          qp.Add(new QueryParameter("p4", 16, null));
          qp.Add(new QueryParameter("p5", 16, null));
          qp.Add(new QueryParameter("p6", 16, null));
          qp.Add(new QueryParameter("p7", 16, null));
          qp.Add(new QueryParameter("p8", 3, null));
          qp.Add(new QueryParameter("p9", 3, null));
          qp.Add(new QueryParameter("p10", 11, null));
          qp.Add(new QueryParameter("p11", 16, null));
          qp.Add(new QueryParameter("p12", 6, DateValue.Now()));

          IBatchOperationMgr batchOperation = (IBatchOperationMgr)realDb;
          ExtraInfoFormatter cgA = new ExtraInfoFormatter();
          for (int i = 0; i < indexInfos.Length; i++) {
            IndexInfo indexInfo = indexInfos[i];
            qp.Get(0).SetValue(i);
            qp.Get(1).SetValue(indexInfo.GetOrdinal());
            qp.Get(2).SetValue(indexInfo.GetCatalogName());
            qp.Get(3).SetValue(indexInfo.GetSchemaName());
            qp.Get(4).SetValue(indexInfo.GetTableName());
            qp.Get(5).SetValue(indexInfo.GetColumnName());
            qp.Get(6).SetValue(indexInfo.GetIndexName());
            qp.Get(7).SetValue(indexInfo.GetSortOrder());
            qp.Get(8).SetValue(indexInfo.GetIsUnique());
            qp.Get(9).SetValue(indexInfo.GetIsprimary());
            qp.Get(10).SetValue(indexInfo.GetType());
            qp.Get(11).SetValue(cgA.Serialize(indexInfo));
            batchOperation.AddBatch(sqlParser, qp);
          }
          try {
            batchOperation.ExecuteBatch();
          } finally {
            batchOperation.ClearBatch();
          }
        }
      }
      // The status row is always scoped here with ProcCat and ProcSchema, whatever
      // QueryRewriter.Mp reports.
      string parent = ProcCat(catalog);
      string currentCatalog = ProcSchema(schema);
      QueryCommand is013 = statusTable.BuildStatusDelete(parent, currentCatalog, tableName, "TABLE", new string[]{"INDEXES"});

      try {
        is013.Execute(realDb);
      } finally {
        is013.Close();
      }

      if (indexInfos != null && indexInfos.Length == 0) {
        is013 = statusTable.BuildStatusInsert(parent, currentCatalog, tableName, "TABLE", "INDEXES", "E");
        try {
          is013.Execute(realDb);
        } finally {
          is013.Close();
        }
      }
    }

    /// <summary>
    /// Sets each table's expiry, probes which tables exist by reading their columns from the cache
    /// database, and creates the missing ones with CREATE TABLE in one write transaction. A failure
    /// is logged, rolled back and rethrown as CacheException.
    /// </summary>
    private void CreateTables(IDataAccess realDb, MetadataTable[] infos) {
      long expTime = 0;
      // The option is multiplied by 60 and 1000 to give milliseconds. Example: 30 gives 1,800,000
      // ms. Zero or a negative value leaves expTime at 0, which turns CheckExpiry off.
      long expireTime = base.conn.GetIntOption("DbCacheExpireTime", 0);
      if (expireTime > 0) {
        expTime = expireTime * 60 * 1000;
      }
      ItemList<MetadataTable> toBeCreate = new ItemList<MetadataTable>();
      for (int i = 0; i < infos.Length; i++) {
        bool exists = false;
        MetadataTable info = infos[i];
        // A probe failure is logged as a warning and the table counts as missing. An existing
        // table that reports no columns is treated the same way.
        try {
          info.SetExpiry(expTime);
          ColumnInfo[] ColumnInfos = realDb.GetColumns(info.GetTable().GetCatalog(), info.GetTable().GetSchema(), info.GetTable().GetName());
          exists = ColumnInfos != null && ColumnInfos.Length > 0;
        } catch (Exception ex) {
          if (base.log != null) {
            base.log.Log(2, "DbMetadataStorage", "Warning. It's unable to find the table " + info.GetTable().GetFullName() + ". \r\n" + StringUtil2.QA(ex));
          }
        }
        if (!exists) {
          if (toBeCreate == null) {
            toBeCreate = new ItemList<MetadataTable>();
          }
          toBeCreate.Add(info);
        }
      }

      if (toBeCreate != null) {
        CacheConnection writeRealDb = GetWriteRealDataAccess();
        try {
          try {
            writeRealDb.BeginTransaction();
          } catch (Exception ex) {
            throw new CacheException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil2.QA(ex), ex);
          }
          try {
            for (int i = 0; i < toBeCreate.CM(); i++) {
              // The result is assigned to QueryCommand, so this is MetadataTable's CREATE TABLE
              // builder and not the ParametersTable member of the same name, which returns a
              // SqlParser.
              QueryCommand is014 = toBeCreate.hx(i).CreateTableCommand();
              try {
                is014.Execute(writeRealDb);
              } finally {
                is014.Close();
              }
            }
            writeRealDb.CommitTransaction();
          } catch (Exception ex) {
            if (base.log != null) {
              base.log.Log(1, "DbMetadataStorage", StringUtil2.QA(ex));
            }
            try {
              writeRealDb.RollbackTransaction();
            } catch (Exception) {
              if (base.log != null) {
                base.log.Log(1, "DbMetadataStorage", StringUtil2.QA(ex));
              }
            }
            // The CacheException escapes through the finally block below, so a failed table
            // creation makes ShutdownCache fail.
            throw new CacheException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil2.QA(ex), ex);
          }
        } finally {
          CloseWriteRealDataAccess(writeRealDb);
        }
      }
    }

    /// <summary>
    /// Returns the Status of the first matching status row, or null when none matches; className is
    /// the Type column and transPorp the SubType. BuildStatusSelect also accepts rows whose
    /// Catalog, Schema or Name is null, so an unscoped row can answer a scoped query. The query has
    /// no ORDER BY, so with several matches the database's first row wins.
    /// </summary>
    private string QueryTableStatus(CacheConnection realDb, string catalog, string schema, string tableName, string className, string transPorp) {
      QueryCommand is015 = statusTable.BuildStatusSelect(catalog, schema, tableName, className, transPorp);

      try {
        IResultSet is016 = is015.Execute(realDb);
        if (is016.Next()) {
          // The value is read before the finally block closes the command, which also closes this
          // result set.
          return (string)is016.GetValue(0, 16);
        }
      } finally {
        is015.Close();
      }
      return null;
    }

    /// <summary>
    /// Maps a lookup kind to its unscoped status row, with null catalog, schema and name, and
    /// returns that row's Status or null. cacheType2 is used only for "Tables", as the SubType. An
    /// unknown kind throws a plain Exception.
    /// </summary>
    private string GetCacheStatus(CacheConnection realDb, string cacheType1, string cacheType2, string cacheType3) {
      QueryCommand is015;
      if (cacheType1.Equals("Catalogs")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "ROOT", "CATALOG");
      } else if (cacheType1.Equals("Schemas")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "CATALOG", "SCHEMA");
      } else if (cacheType1.Equals("Tables")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "SCHEMA", cacheType2);
      } else if (cacheType1.Equals("Columns")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "TABLE", "COLUMNS");
      } else if (cacheType1.Equals("Procedures")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "SCHEMA", "PROCEDURE");
      } else if (cacheType1.Equals("SPParameters")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
      } else if (cacheType1.Equals("Indexes")) {
        is015 = statusTable.BuildStatusSelect(null, null, null, "TABLE", "INDEXES");
      } else {
        throw new Exception("Unsupported.");
      }

      try {
        IResultSet is016 = is015.Execute(realDb);
        if (is016.Next()) {
          return (string)is016.GetValue(0, 16);
        }
      } finally {
        is015.Close();
      }
      return null;
    }


    /// <summary>
    /// Static map from CacheKey to lock provider, shared by every instance in the process. Entries
    /// are added while holding a lock on the map itself.
    /// </summary>
    private static TypedHashtable<string, ILockProvider> lockProviders = new TypedHashtable<string, ILockProvider>();


    /// <summary>
    /// Base for the cache table wrappers. It holds the table, its column definitions, and prebuilt
    /// CREATE TABLE and unfiltered DELETE statements, plus helpers that build select, delete and
    /// insert trees and read typed values. Subclasses call InitTable, which hands columnDefinitions
    /// to the CREATE statement, and then add their definitions to that collection.
    /// </summary>
    internal abstract class MetadataTable {
      /// <summary>
      /// Read once per wrapper from ConnectionDefaults and written as literal values into every
      /// insert, so each stored row carries them.
      /// </summary>
      protected readonly string version;
      protected readonly string edition;
      protected SqlTable table;
      protected SqlCollection<SqlColumnDefinition> columnDefinitions;
      protected SqlDeleteStatement deleteStatement;
      protected SqlCreateTableStatement createTableStatement;
      /// <summary>
      /// Maximum age of cached rows in milliseconds, set by CreateTables; a value of 0 or less
      /// turns CheckExpiry off.
      /// </summary>
      protected long expiryMillis;

      protected MetadataTable() {
        version = ConnectionDefaults.Q("Version");
        edition = ConnectionDefaults.Q("Edition");
      }

      public void SetExpiry(long expireTime) {
        expiryMillis = expireTime;
      }

      public SqlTable GetTable() {
        return table;
      }

      /// <summary>
      /// Wraps the shared statement in a new SqlParser with an empty parameter collection; the
      /// statement object is reused by every call.
      /// </summary>
      public QueryCommand CreateTableCommand() {
        return new QueryCommand(new SqlParser(createTableStatement), new QueryParameterCollection());
      }

      /// <summary>
      /// deleteStatement has no criteria, so the command deletes every row of the table. ClearCache
      /// uses it for a ROOT clear.
      /// </summary>
      public QueryCommand DeleteCommand() {
        return new QueryCommand(new SqlParser(deleteStatement), new QueryParameterCollection());
      }

      /// <summary>
      /// Builds SELECT over qryCol, with an AND of equality filters and an ascending ORDER BY when
      /// those arrays are non-empty. A string filter value becomes a string literal and an
      /// SqlExpression is used as given; any other value, null included, adds no condition.
      /// filterVal must be at least as long as filterCol or the indexing throws.
      /// </summary>
      protected SqlSelectStatement BuildSelectStatement(string[] qryCol, string[] filterCol, object[] filterVal, string[] orderCol) {
        SqlSelectStatement statement = new SqlSelectStatement(null);
        statement.SetTable(table);
        SqlCollection<SqlColumn> collection = new SqlCollection<SqlColumn>(qryCol.Length);
        for (int i = 0; i < qryCol.Length; i++) {
          collection.Add(new SqlGeneralColumn(qryCol[i]));
        }
        statement.SetColumns(collection);

        if (filterCol != null && filterCol.Length != 0) {
          ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();

          for (int i = 0; i < filterCol.Length; i++) {
            object filterValObj = filterVal[i];
            if (filterValObj is string) {
              conditions.Add(new SqlCriteria(new SqlGeneralColumn(filterCol[i]), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, (string)filterValObj)));
            } else if (filterValObj is SqlExpression) {
              conditions.Add(new SqlCriteria(new SqlGeneralColumn(filterCol[i]), ComparisonType.EQUAL, (SqlExpression)filterValObj));
            }
          }
          statement.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        }
        if (orderCol != null && orderCol.Length != 0) {
          SqlCollection<SqlOrderSpec> orderByCols = new SqlCollection<SqlOrderSpec>();
          for (int i = 0; i < orderCol.Length; i++) {
            orderByCols.Add(new SqlOrderSpec(new SqlGeneralColumn(orderCol[i]), SortOrder.Asc, false, false));
          }
          statement.SetOrderBy(orderByCols);
        }
        return statement;
      }

      /// <summary>
      /// Same filter rules as BuildSelectStatement. Without filter columns no criteria are set, so
      /// the delete covers the whole table.
      /// </summary>
      protected SqlDeleteStatement BuildDeleteStatement(string[] filterCol, object[] filterVal) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(table);

        if (filterCol != null && filterCol.Length != 0) {
          ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();

          for (int i = 0; i < filterCol.Length; i++) {
            object filterValObj = filterVal[i];
            if (filterValObj is string) {
              conditions.Add(new SqlCriteria(new SqlGeneralColumn(filterCol[i]), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, (string)filterValObj)));
            } else if (filterValObj is SqlExpression) {
              conditions.Add(new SqlCriteria(new SqlGeneralColumn(filterCol[i]), ComparisonType.EQUAL, (SqlExpression)filterValObj));
            }
          }
          dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        }
        return dstmt;
      }

      protected SqlInsertStatement BuildInsertStatement(string[] filterCol, object[] filterVal) {
        SqlInsertStatement istmt = new SqlInsertStatement(null);
        istmt.SetTable(table);

        SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>(filterCol.Length);
        for (int i = 0; i < filterCol.Length; i++) {
          object filterValObj = filterVal[i];
          if (filterValObj == null) {
            cols.Add(new SqlGeneralColumn(filterCol[i], new SqlValueExpression(SqlValue.GetNullValueInstance())));
          } else if (filterValObj is string) {
            cols.Add(new SqlGeneralColumn(filterCol[i], new SqlValueExpression(SqlValueType.STRING, (string)filterValObj)));
          } else if (filterValObj is SqlValueExpression) {
            cols.Add(new SqlGeneralColumn(filterCol[i], (SqlValueExpression)filterValObj));
          }
        }
        istmt.SetColumns(cols);
        return istmt;
      }

      protected SqlColumnDefinition NewColumnDefinition(string columnName, string dataType, string columnSize) {
        SqlColumnDefinition def = new SqlColumnDefinition();
        def.ColumnName = columnName;
        def.DataType = dataType;
        def.ColumnSize = columnSize;
        return def;
      }

      /// <summary>
      /// Returns value when the column reads as null, otherwise the column cast to string.
      /// </summary>
      protected string ReadString(IResultSet result, int pos, string value) {
        string realval = (string)result.GetValue(pos, 16);
        if (realval == null) {
          return value;
        }
        return realval;
      }

      /// <summary>
      /// Falls back to value when the column is null or DBNull.Value, otherwise unboxes a bool.
      /// ReadParameters uses these helpers so that empty cells take defaults.
      /// </summary>
      protected bool ReadBool(IResultSet result, int pos, bool value) {
        object realval = result.GetValue(pos, 3);
        if (realval == null || realval == System.DBNull.Value) {
          return value;
        }
        return (bool)realval;
      }

      /// <summary>
      /// Integer version of ReadBool, with the same null and DBNull.Value fallback.
      /// </summary>
      protected int ReadInt(IResultSet result, int pos, int value) {
        object realval = result.GetValue(pos, 11);
        if (realval == null || realval == System.DBNull.Value) {
          return value;
        }
        return (int)realval;
      }

      /// <summary>
      /// Throws MetadataException when expiry is on and time plus expiryMillis is earlier than now.
      /// Example: with expiryMillis 1,800,000, a row written 2,400,000 ms ago fails and one written
      /// 1,200,000 ms ago passes. A value that is not a DateValue, null included, passes.
      /// </summary>
      protected void CheckExpiry(object time) {
        if (expiryMillis <= 0) {
          return;
        }
        if (time is DateValue) {
          long curTime = DateValue.Now().ToUnixMilliseconds();
          if (((DateValue)time).ToUnixMilliseconds() + expiryMillis < curTime) {
            throw new MetadataException("DbMetadataStorage", "Cache is expired.");
          }
        }
      }

      /// <summary>
      /// Keeps only the parameters the statement's criteria actually name, in the order
      /// CollectParameters meets them. A prepared parameter that no condition names is dropped, and
      /// a statement without criteria gets an empty collection.
      /// </summary>
      protected QueryParameterCollection BuildParameters(SqlStatement statement, QueryParameterCollection qpc) {
        if (statement == null || statement.GetCriteria() == null) {
          return new QueryParameterCollection(0);
        }
        QueryParameterCollection collection = new QueryParameterCollection();
        CollectParameters(statement.GetCriteria(), qpc, collection);
        return collection;
      }

      /// <summary>
      /// Walks the condition tree, left side first. For each criterion whose right side is a value
      /// expression, or a list of them, the parameter name is taken; one starting with '@' goes
      /// through StringHelper.Y(name, 1). The first qpc entry whose name StringUtil2.ch matches is
      /// added to filter. Other node types add nothing.
      /// </summary>
      protected void CollectParameters(SqlExpression expr, QueryParameterCollection qpc, QueryParameterCollection filter) {
        if (expr is SqlCondition) {
          SqlCondition condition = (SqlCondition)expr;
          SqlExpression leftExpr = condition.GetLeft();
          CollectParameters(leftExpr, qpc, filter);

          SqlExpression right = condition.GetRight();
          CollectParameters(right, qpc, filter);
        } else if (expr is SqlCriteria) {
          SqlCriteria criteria = (SqlCriteria)expr;
          if (criteria.GetRight() is SqlValueExpression) {
            string parameterName = ((SqlValueExpression)criteria.GetRight()).GetParameterName();
            parameterName = StringUtil2.ge(parameterName) ? parameterName : (parameterName[0] == '@' ? StringHelper.Y(parameterName, 1) : parameterName);
            for (int i = 0; i < qpc.Size(); i++) {
              if (StringUtil2.ch(parameterName, qpc.Get(i).GetName())) {
                filter.Add(qpc.Get(i));
                break;
              }
            }
          } else if (criteria.GetRight() is SqlExpressionList) {
            foreach (SqlExpression expr2 in ((SqlExpressionList)criteria.GetRight()).GetExprList()) {
              if (expr2 is SqlValueExpression) {
                string parameterName = ((SqlValueExpression)expr2).GetParameterName();
                parameterName = StringUtil2.ge(parameterName) ? parameterName : (parameterName[0] == '@' ? StringHelper.Y(parameterName, 1) : parameterName);
                for (int i = 0; i < qpc.Size(); i++) {
                  if (StringUtil2.ch(parameterName, qpc.Get(i).GetName())) {
                    filter.Add(qpc.Get(i));
                    break;
                  }
                }
              }
            }
          }
        }
      }

      /// <summary>
      /// Must run before any definition is added or statement built: it sets table, which every
      /// builder reads, and creates the collection the subclass then fills for the CREATE
      /// statement.
      /// </summary>
      protected void InitTable(SqlTable sqlTable, int colCnt) {
        table = sqlTable;
        columnDefinitions = new SqlCollection<SqlColumnDefinition>(colCnt);
        createTableStatement = NewCreateTableStatement();
        deleteStatement = NewDeleteStatement();
      }

      private SqlCreateTableStatement NewCreateTableStatement() {
        SqlCreateTableStatement createTable = new SqlCreateTableStatement(null);
        createTable.SetTable(table);
        createTable.SetColumnDefinition(columnDefinitions);
        return createTable;
      }

      private SqlDeleteStatement NewDeleteStatement() {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(table);
        return dstmt;
      }
    }

    /// <summary>
    /// One row per cached scope. Catalog, Schema and Name give the scope, with null meaning
    /// unscoped; Type is the parent level (ROOT, CATALOG, SCHEMA, TABLE or PROCEDURE), SubType the
    /// cached kind, and Status the recorded outcome.
    /// </summary>
    internal sealed class StatusTable : MetadataTable {
      private readonly SqlSelectStatement statusSelect;
      private readonly SqlInsertStatement statusInsert;
      private readonly SqlDeleteStatement statusDelete;

      public StatusTable(SqlTable table) {
        InitTable(table, 6);
        columnDefinitions.Add(NewColumnDefinition("Catalog", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Schema", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Name", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Type", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("SubType", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Status", "VARCHAR", "5"));
        // BuildStatusSelect copies only the table and the Status column from this statement.
        statusSelect = BuildSelectStatement(new string[] { "Status" }, null, null, null);
        // Placeholders @p0 to @p5 line up with the six columns in order, matching the names
        // BuildStatusInsert binds; BuildInsertStatement reads only as many values as there are
        // columns.
        statusInsert = BuildInsertStatement(
          new string[] { "Catalog", "Schema", "Name", "Type", "SubType", "Status" },
          new object[] {
            new SqlValueExpression("@p0"), new SqlValueExpression("@p1"),
            new SqlValueExpression("@p2"), new SqlValueExpression("@p3"),
            new SqlValueExpression("@p4"), new SqlValueExpression("@p5"),
            new SqlValueExpression("@p6")
          }
        );
        // Only its table is used, by BuildStatusDelete.
        statusDelete = BuildDeleteStatement(null, null);
      }

      /// <summary>
      /// Binds the six values by name. A null catalog, schema or name is passed through as the
      /// parameter value, giving an unscoped row for that part.
      /// </summary>
      public QueryCommand BuildStatusInsert(string catalog, string schema, string name, string type, string subType, string status) {
        QueryParameterCollection qp = new QueryParameterCollection(6);
        qp.Add(new QueryParameter("p0", catalog));
        qp.Add(new QueryParameter("p1", schema));
        qp.Add(new QueryParameter("p2", name));
        qp.Add(new QueryParameter("p3", type));
        qp.Add(new QueryParameter("p4", subType));
        qp.Add(new QueryParameter("p5", status));
        return new QueryCommand(new SqlParser(statusInsert), qp);
      }

      /// <summary>
      /// Passes the list on as an array. A null list sets no SubType condition, so every SubType of
      /// the scope is deleted.
      /// </summary>
      public QueryCommand BuildDeleteByTypes(string catalog, string schema, string name, string type, ItemList<string> subTypes) {
        string[] types = null;
        if (subTypes != null) {
          types = subTypes.n();
        }
        return BuildStatusDelete(catalog, schema, name, type, types);
      }

      /// <summary>
      /// Matches the scope exactly, unlike BuildStatusSelect: a null catalog, schema or name
      /// becomes IS NULL and a value becomes an equality, with no OR IS NULL. Deleting the row
      /// scoped to catalog c1 therefore leaves an unscoped row in place. Values are inlined as
      /// literals, so the command has no parameters.
      /// </summary>
      public QueryCommand BuildStatusDelete(string catalog, string schema, string name, string type, string[] subTypes) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(statusDelete.GetTable());

        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        conditions.Add(new SqlCriteria(new SqlGeneralColumn("Type"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, type)));
        if (subTypes != null) {
          // One subtype uses equality; any other length, zero included, builds an IN list.
          if (subTypes.Length == 1) {
            conditions.Add(new SqlCriteria(new SqlGeneralColumn("SubType"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, subTypes[0])));
          } else {
            SqlExpression[] types = new SqlExpression[subTypes.Length];
            for (int i = 0; i < subTypes.Length; i++) {
              types[i] = new SqlValueExpression(SqlValueType.STRING, subTypes[i]);
            }
            conditions.Add(new SqlCriteria(new SqlGeneralColumn("SubType"), ComparisonType.IN, new SqlExpressionList(types)));
          }
        }
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Catalog"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        } else {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Catalog"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
        }
        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Schema"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, schema)));
        } else {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Schema"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
        }
        if (name != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, name)));
        } else {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
        }

        // The list always holds at least the Type criterion and the three scope criteria at this
        // point, so a WHERE clause is always set.
        if (conditions.CM() > 0) {
          dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        }
        return new QueryCommand(new SqlParser(dstmt), new QueryParameterCollection());
      }

      public QueryCommand BuildStatusSelect(string catalog, string schema, string name, string type, string subType) {
        SqlSelectStatement sstmt = new SqlSelectStatement(null);
        sstmt.SetTable(statusSelect.GetTable());
        sstmt.SetColumns(statusSelect.GetColumns());

        QueryParameterCollection qp = new QueryParameterCollection();
        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        
        if (catalog == null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Catalog"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
        } else {
          SqlCondition condition = new SqlCondition(
            new SqlCriteria(new SqlGeneralColumn("Catalog"), ComparisonType.EQUAL, new SqlValueExpression("@Catalog")),
            SqlLogicalOperator.Or, 
            new SqlCriteria(new SqlGeneralColumn("Catalog"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
          conditions.Add(condition);
          qp.Add(new QueryParameter("Catalog", catalog));
        }

        if (schema == null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Schema"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
        } else {
          SqlCondition condition = new SqlCondition(
            new SqlCriteria(new SqlGeneralColumn("Schema"), ComparisonType.EQUAL, new SqlValueExpression("@Schema")),
            SqlLogicalOperator.Or, 
            new SqlCriteria(new SqlGeneralColumn("Schema"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
          conditions.Add(condition);
          qp.Add(new QueryParameter("Schema", schema));
        }

        if (name == null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
        } else {
          SqlCondition condition = new SqlCondition(
            new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.EQUAL, new SqlValueExpression("@Name")),
            SqlLogicalOperator.Or, 
            new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.IS, new SqlValueExpression(SqlValue.GetNullValueInstance())));
          conditions.Add(condition);
          qp.Add(new QueryParameter("Name", name));
        }

        conditions.Add(new SqlCriteria(new SqlGeneralColumn("Type"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, type)));
        conditions.Add(new SqlCriteria(new SqlGeneralColumn("SubType"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, subType)));

        sstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        return new QueryCommand(new SqlParser(sstmt), BuildParameters(sstmt, qp));
      }
    }

    /// <summary>
    /// Holds catalogs, schemas, tables and procedures in one table, told apart by the literal
    /// ObjectType each insert writes. Each kind has select, delete and insert statements filtered
    /// on that ObjectType.
    /// </summary>
    internal sealed class ObjectsTable : MetadataTable {
      private readonly SqlSelectStatement catalogSelect;
      private readonly SqlSelectStatement schemaSelect;
      private readonly SqlSelectStatement tableSelect;
      private readonly SqlSelectStatement procedureSelect;
      private readonly SqlDeleteStatement catalogDelete;
      private readonly SqlDeleteStatement schemaDelete;
      private readonly SqlDeleteStatement tableDelete;
      private readonly SqlDeleteStatement procedureDelete;
      private readonly SqlInsertStatement catalogInsert;
      private readonly SqlInsertStatement schemaInsert;
      private readonly SqlInsertStatement tableInsert;
      private readonly SqlInsertStatement procedureInsert;

      public ObjectsTable(SqlTable table) {
        InitTable(table, 14);
        // This is the CREATE TABLE column order. Selects and inserts name their columns, so they
        // do not depend on it.
        columnDefinitions.Add(NewColumnDefinition("Index", "INT", null));
        columnDefinitions.Add(NewColumnDefinition("CatalogName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("SchemaName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Name", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Type", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Properties", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Remark", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("IsHidden", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("Description", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("ExtraInfo", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("ObjectType", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("CreateTime", "TIMESTAMP", null));
        columnDefinitions.Add(NewColumnDefinition("Version", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Edition", "VARCHAR", "50"));

        /* Catalogs */
        string[] selectCol = new string[4];
        // The select order matters: ReadCatalogs reads CreateTime at 0, Name at 1 and ExtraInfo at
        // 2.
        selectCol[0] = "CreateTime";
        selectCol[1] = "Name";
        selectCol[2] = "ExtraInfo";
        selectCol[3] = "ObjectType";
        string[] filterCol = new string[1];
        filterCol[0] = "ObjectType";
        string[] filterVal = new string[1];
        filterVal[0] = "CATALOG";
        catalogSelect = BuildSelectStatement(selectCol, filterCol, filterVal, new string[]{"Index"});

        string[] filterCol5 = new string[1];
        filterCol5[0] = "ObjectType";
        string[] filterVal5 = new string[1];
        filterVal5[0] = "CATALOG";
        catalogDelete = BuildDeleteStatement(filterCol5, filterVal5);
        
        // The catalog name goes into Name. ObjectType, Version and Edition are fixed literals, and
        // @p0 to @p3 are bound by SetCatalogs.
        catalogInsert = BuildInsertStatement(
            new string[] {"Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), 
            new SqlValueExpression("@p2"), "CATALOG", new SqlValueExpression("@p3"), version, edition});

        /* Schemas */
        string[] selectCol2 = new string[5];
        // ReadSchemas reads CreateTime, CatalogName, Name and ExtraInfo from positions 0 to 3.
        selectCol2[0] = "CreateTime";
        selectCol2[1] = "CatalogName";
        selectCol2[2] = "Name";
        selectCol2[3] = "ExtraInfo";
        selectCol2[4] = "ObjectType";
        string[] filterCol2 = new string[1];
        filterCol2[0] = "ObjectType";
        string[] filterVal2 = new string[1];
        filterVal2[0] = "SCHEMA";
        schemaSelect = BuildSelectStatement(selectCol2, filterCol2, filterVal2, new string[]{"Index"});

        string[] filterCol3 = new string[1];
        filterCol3[0] = "ObjectType";
        string[] filterVal3 = new string[1];
        filterVal3[0] = "SCHEMA";
        schemaDelete = BuildDeleteStatement(filterCol3, filterVal3);
        
        // The schema's name goes into Name and its catalog into CatalogName; SetSchemas binds @p0
        // to @p4.
        schemaInsert = BuildInsertStatement(
            new string[] {"Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), new SqlValueExpression("@p2"), new SqlValueExpression("@p3"),
            "SCHEMA", new SqlValueExpression("@p4"), version, edition});
        
        /* Tables */
        tableSelect = BuildSelectStatement(
            new string[] {"CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType"},
            new string[] {"ObjectType"}, new object[]{"TABLE"}, new string[] {"Index"}
            );

        // Deletes only TABLE rows; DeleteTables adds the scope filters per call.
        tableDelete = BuildDeleteStatement(new string[] {"ObjectType"}, new object[]{"TABLE"});
        
        // @p0 to @p9 map to Index through CreateTime in the order SetTables binds them. ReadTables
        // expects the select above to return CreateTime, CatalogName, SchemaName, Name, Type,
        // Properties, Remark, IsHidden and ExtraInfo at positions 0 to 8.
        tableInsert = BuildInsertStatement(
            new string[] {"Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), new SqlValueExpression("@p2"), new SqlValueExpression("@p3"), new SqlValueExpression("@p4"), 
            new SqlValueExpression("@p5"), new SqlValueExpression("@p6"), new SqlValueExpression("@p7"), new SqlValueExpression("@p8"), "TABLE", new SqlValueExpression("@p9"),
            version, edition});

        /* Procedures */
        procedureSelect = BuildSelectStatement(
            new string[] {"CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo"},
            new string[] {"ObjectType"}, new object[]{"PROCEDURE"}, new string[] {"Index"}
        );

        procedureDelete = BuildDeleteStatement(new string[] {"ObjectType"}, new object[]{"PROCEDURE"});

        // @p0 to @p7 line up with Index through CreateTime as SetProcedures binds them.
        // ReadProcedures reads positions 0 to 6 of the select above.
        procedureInsert = BuildInsertStatement(
            new string[] {"Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), new SqlValueExpression("@p2"), new SqlValueExpression("@p3"),
            new SqlValueExpression("@p4"), new SqlValueExpression("@p5"), new SqlValueExpression("@p6"), "PROCEDURE", new SqlValueExpression("@p7"),
            version, edition});

      }

      /// <summary>
      /// The catalog list needs no filter beyond ObjectType, so the shared statement is wrapped in
      /// a fresh parser with no parameters.
      /// </summary>
      public QueryCommand SelectCatalogs() {
        return new QueryCommand(new SqlParser(catalogSelect), new QueryParameterCollection(0));
      }

      /// <summary>
      /// Builds a new statement that reuses schemaSelect's table, columns, ObjectType criterion and
      /// Index ordering, and adds a CatalogName parameter when catalog is given.
      /// </summary>
      public QueryCommand SelectSchemas(string catalog) {
        SqlSelectStatement sstmt = new SqlSelectStatement(null);
        sstmt.SetTable(schemaSelect.GetTable());
        sstmt.SetColumns(schemaSelect.GetColumns());

        QueryParameterCollection qp = new QueryParameterCollection();
        ItemList<SqlConditionNode> condns = new ItemList<SqlConditionNode>();
        if (schemaSelect.GetCriteria() != null) {
          condns.Add(schemaSelect.GetCriteria());
        }
        if (catalog != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression("@CatalogName")));
          qp.Add(new QueryParameter("CatalogName", catalog));
        }
        sstmt.SetCriteria(SqlUtilities.JoinConditions(condns, SqlLogicalOperator.And));
        sstmt.SetOrderBy(schemaSelect.GetOrderBy());
        return new QueryCommand(new SqlParser(sstmt), BuildParameters(sstmt, qp));
      }

      public QueryCommand SelectTables(string catalog, string schema, string tableName, string[] tableTypes) {
        SqlSelectStatement sstmt = new SqlSelectStatement(null);
        sstmt.SetTable(tableSelect.GetTable());
        sstmt.SetColumns(tableSelect.GetColumns());

        QueryParameterCollection qp = new QueryParameterCollection();
        ItemList<SqlConditionNode> condns = new ItemList<SqlConditionNode>();
        // tableSelect's ObjectType criterion is always included, so the query returns only TABLE
        // rows.
        condns.Add(tableSelect.GetCriteria());
        if (catalog != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression("@CatalogName")));
          qp.Add(new QueryParameter("CatalogName",catalog));
        }
        if (schema != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression("@SchemaName")));
          qp.Add(new QueryParameter("SchemaName",schema));
        }
        if (tableName != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.EQUAL, new SqlValueExpression("@Name")));
          qp.Add(new QueryParameter("Name",tableName));
        }
        if (tableTypes != null && tableTypes.Length > 0) {
          if (tableTypes.Length == 1){
            condns.Add(new SqlCriteria(new SqlGeneralColumn("Type"), ComparisonType.EQUAL, new SqlValueExpression("@Type")));
            qp.Add(new QueryParameter("Type",tableTypes[0]));
          } else {
            SqlExpression[] tableTypeExprList = new SqlExpression[tableTypes.Length];
            for (int i = 0; i < tableTypes.Length; i++) {
              tableTypeExprList[i] = new SqlValueExpression("@Type"+i);
              qp.Add(new QueryParameter("Type"+ i, tableTypes[i]));
            }
            condns.Add(new SqlCriteria(new SqlGeneralColumn("Type"), ComparisonType.IN, new SqlExpressionList(tableTypeExprList)));
          }
        }

        sstmt.SetCriteria(SqlUtilities.JoinConditions(condns, SqlLogicalOperator.And));
        sstmt.SetOrderBy(tableSelect.GetOrderBy());
        return new QueryCommand(new SqlParser(sstmt), BuildParameters(sstmt, qp));
      }

      /// <summary>
      /// Unlike the table and schema selects, the filter values are inlined as string literals, so
      /// the command carries an empty parameter collection.
      /// </summary>
      public QueryCommand SelectProcedures(string catalog, string schema, string procedureName) {
        SqlSelectStatement sstmt = new SqlSelectStatement(null);
        sstmt.SetTable(procedureSelect.GetTable());
        sstmt.SetColumns(procedureSelect.GetColumns());

        ItemList<SqlConditionNode> condns = new ItemList<SqlConditionNode>();
        condns.Add(procedureSelect.GetCriteria());
        if (catalog != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        }
        if (schema != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, schema)));
        }
        if (procedureName != null) {
          condns.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, procedureName)));
        }

        sstmt.SetCriteria(SqlUtilities.JoinConditions(condns, SqlLogicalOperator.And));
        sstmt.SetOrderBy(procedureSelect.GetOrderBy());
        return new QueryCommand(new SqlParser(sstmt), new QueryParameterCollection(0));
      }

      public QueryCommand DeleteCatalogs() {
        return new QueryCommand(new SqlParser(catalogDelete), new QueryParameterCollection());
      }

      /// <summary>
      /// Keeps the SCHEMA ObjectType criterion and narrows to one catalog when catalog is given.
      /// </summary>
      public QueryCommand DeleteSchemas(string catalog) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(schemaDelete.GetTable());
        
        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        conditions.Add(schemaDelete.GetCriteria());
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        }
        dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        return new QueryCommand(new SqlParser(dstmt), new QueryParameterCollection());
      }

      /// <summary>
      /// Each null argument drops its filter and widens the delete; an empty tableTypes array
      /// counts as no type filter.
      /// </summary>
      public QueryCommand DeleteTables(string catalog, string schema, string tableName, string[] tableTypes) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(tableDelete.GetTable());

        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        conditions.Add(tableDelete.GetCriteria());
        if (tableTypes != null && tableTypes.Length > 0) {
          if (tableTypes.Length == 1) {
            conditions.Add(new SqlCriteria(new SqlGeneralColumn("Type"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, tableTypes[0])));
          } else {
            SqlExpression[] tableTypeExprList = new SqlExpression[tableTypes.Length];
            for (int i = 0; i < tableTypes.Length; i++) {
              tableTypeExprList[i] = new SqlValueExpression(SqlValueType.STRING, tableTypes[i]);
            }
            SqlExpressionList setList = new SqlExpressionList(tableTypeExprList);
            conditions.Add(new SqlCriteria(new SqlGeneralColumn("Type"), ComparisonType.IN, setList));
          }
        }
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        }
        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, schema)));
        }
        if (tableName != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, tableName)));
        }
        dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        return new QueryCommand(new SqlParser(dstmt), new QueryParameterCollection());
      }

      /// <summary>
      /// Keeps the PROCEDURE ObjectType criterion and adds literal filters for the non-null
      /// arguments.
      /// </summary>
      public QueryCommand DeleteProcedures(string catalog, string schema, string procedureName) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(procedureDelete.GetTable());

        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        conditions.Add(procedureDelete.GetCriteria());
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        }
        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, schema)));
        }
        if (procedureName != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("Name"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, procedureName)));
        }
        dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        return new QueryCommand(new SqlParser(dstmt), new QueryParameterCollection());
      }

      /// <summary>
      /// Each getter wraps a shared INSERT statement in a new SqlParser for the batch inserts.
      /// </summary>
      public SqlParser GetCatalogInsertParser() {
        return new SqlParser(catalogInsert);
      }

      public SqlParser GetSchemaInsertParser() {
        return new SqlParser(schemaInsert);
      }

      public SqlParser GetTableInsertParser() {
        return new SqlParser(tableInsert);
      }

      public SqlParser GetProcedureInsertParser() {
        return new SqlParser(procedureInsert);
      }

      /// <summary>
      /// Builds a CatalogInfo from the Name and ExtraInfo of each row. Only the first row's
      /// CreateTime is checked for expiry; one SetCatalogs batch gives every row the same
      /// timestamp.
      /// </summary>
      public CatalogInfo[] ReadCatalogs(IResultSet result) {
        ItemList<CatalogInfo> catalogInfos = new ItemList<CatalogInfo>();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool firstRecord = true;
        while (result.Next()) {
          if (firstRecord) {
            CheckExpiry(result.GetValue(0, 6));
            firstRecord = false;
          }
          string catalogName = (string)result.GetValue(1, 16);
          string additionalInfo = (string)result.GetValue(2, 16);
          catalogInfos.Add(new CatalogInfo(catalogName, vci.ParseNames(additionalInfo)));
        }
        return catalogInfos.n();
      }

      /// <summary>
      /// Same pattern as ReadCatalogs, adding CatalogName at position 1 and reading the schema name
      /// from Name at 2.
      /// </summary>
      public SchemaInfo[] ReadSchemas(IResultSet result) {
        ItemList<SchemaInfo> schemaInfos = new ItemList<SchemaInfo>();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool flag = true;
        while (result.Next()) {
          if (flag) {
            CheckExpiry(result.GetValue(0, 6));
            flag = false;
          }

          string catalogName = (string)result.GetValue(1, 16);
          string schemaName = (string)result.GetValue(2, 16);
          string additionalInfo = (string)result.GetValue(3, 16);

          schemaInfos.Add(new SchemaInfo(catalogName, schemaName, vci.ParseNames(additionalInfo)));
        }
        return schemaInfos.n();
      }

      /// <summary>
      /// After the first-row expiry check, positions 1 to 8 become a TableInfo, and ExtraInfo goes
      /// through ParseNames.
      /// </summary>
      public TableInfo[] ReadTables(IResultSet result) {
        ItemList<TableInfo> tables = new ItemList<TableInfo>();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool firstRecord = true;
        while (result.Next()) {
          if (firstRecord) {
            CheckExpiry(result.GetValue(0, 6));
            firstRecord = false;
          }

          string catalogName = (string)result.GetValue(1, 16);
          string schemaName = (string)result.GetValue(2, 16);
          string tableName = (string)result.GetValue(3, 16);
          string tableType = (string)result.GetValue(4, 16);
          string properties = (string)result.GetValue(5, 16);
          string remark = (string)result.GetValue(6, 16);
          bool hidden = (bool)result.GetValue(7, 3);
          string additionalInfo = (string)result.GetValue(8, 16);

          tables.Add(new TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, hidden, vci.ParseNames(additionalInfo)));
        }
        return tables.n();
      }

      /// <summary>
      /// Reads positions 1 to 6 into an SpInfo after the first-row expiry check.
      /// </summary>
      public SpInfo[] ReadProcedures(IResultSet result) {
        ItemList<SpInfo> procedures = new ItemList<SpInfo>();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool firstRecord = true;
        while (result.Next()) {
          if (firstRecord) {
            CheckExpiry(result.GetValue(0, 6));
            firstRecord = false;
          }
          string catalogName = (string)result.GetValue(1, 16);
          string schemaName = (string)result.GetValue(2, 16);
          string procedureName = (string)result.GetValue(3, 16);
          string procedureType = (string)result.GetValue(4, 16);
          string description = (string)result.GetValue(5, 16);
          string additionalInfo = (string)result.GetValue(6, 16);

          procedures.Add(new SpInfo(catalogName, schemaName, procedureName, procedureType, description, vci.ParseNames(additionalInfo)));
        }
        return procedures.n();
      }
    }

    /// <summary>
    /// Column cache table. Its protected statements are also the slots IndexesTable fills with its
    /// own statements, so SelectColumns, DeleteColumns and GetColumnInsertParser serve both tables.
    /// </summary>
    internal class ColumnsTable : MetadataTable {
      protected SqlSelectStatement columnSelect;
      protected SqlDeleteStatement columnDelete;
      protected SqlInsertStatement columnInsert;

      /// <summary>
      /// Lets IndexesTable skip the column setup below and call InitTable with its own table.
      /// </summary>
      protected ColumnsTable() {
      }

      public ColumnsTable(SqlTable table) {
        InitTable(table, 26);
        columnDefinitions.Add(NewColumnDefinition("Index", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("Ordinal", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("CatalogName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("SchemaName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("TableName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ColumnName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ColumnSize", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("Precision", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("Scale", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("DataType", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("BinaryDataType", "INTEGER", "10"));
        columnDefinitions.Add(NewColumnDefinition("IsDbGenerated", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("IsOwnedByDB", "BIT", "512"));
        columnDefinitions.Add(NewColumnDefinition("IsHidden", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("IsNullable", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("IsReadonly", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("IsKey", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("IsAutoIncrement", "BIT", "5"));
        columnDefinitions.Add(NewColumnDefinition("DataTypeName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Description", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("Reference", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ExtraInfo", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("TableType", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("CreateTime", "TIMESTAMP", null));
        columnDefinitions.Add(NewColumnDefinition("Version", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Edition", "VARCHAR", "50"));

        // ReadColumns depends on this order: Ordinal through ExtraInfo at positions 0 to 19, then
        // CreateTime at 20.
        string[] selectCol = new string[23];
        selectCol[0] = "Ordinal";
        selectCol[1] = "CatalogName";
        selectCol[2] = "SchemaName";
        selectCol[3] = "TableName";
        selectCol[4] = "ColumnName";
        selectCol[5] = "ColumnSize";
        selectCol[6] = "Precision";
        selectCol[7] = "Scale";
        selectCol[8] = "DataType";
        selectCol[9] = "BinaryDataType";
        selectCol[10] = "IsDbGenerated";
        selectCol[11] = "IsOwnedByDB";
        selectCol[12] = "IsHidden";
        selectCol[13] = "IsNullable";
        selectCol[14] = "IsReadonly";
        selectCol[15] = "IsKey";
        selectCol[16] = "IsAutoIncrement";
        selectCol[17] = "Description";
        selectCol[18] = "Reference";
        selectCol[19] = "ExtraInfo";
        selectCol[20] = "CreateTime";
        selectCol[21] = "Version";
        selectCol[22] = "Edition";
        // Built without filters or ordering. SelectColumns adds filters per call and copies
        // whatever ordering this statement has.
        columnSelect = BuildSelectStatement(selectCol, null, null, null);
        columnDelete = BuildDeleteStatement(null, null);
        // @p0 to @p20 line up with Ordinal through CreateTime, matching the parameter array in
        // WriteColumnsInfo.
        columnInsert = BuildInsertStatement(
            new string[] {"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", 
            "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement",
            "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), new SqlValueExpression("@p2"), new SqlValueExpression("@p3"), 
            new SqlValueExpression("@p4"), new SqlValueExpression("@p5"), new SqlValueExpression("@p6"), new SqlValueExpression("@p7"), new SqlValueExpression("@p8"), 
            new SqlValueExpression("@p9"), new SqlValueExpression("@p10"), new SqlValueExpression("@p11"), new SqlValueExpression("@p12"), new SqlValueExpression("@p13"), 
            new SqlValueExpression("@p14"), new SqlValueExpression("@p15"), new SqlValueExpression("@p16"), new SqlValueExpression("@p17"),
            new SqlValueExpression("@p18"), new SqlValueExpression("@p19"), new SqlValueExpression("@p20"), version, edition});
      }

      /// <summary>
      /// Adds parameterized equality filters on CatalogName, SchemaName and TableName for the
      /// non-null arguments. With all three null no WHERE clause is set and every row is returned.
      /// </summary>
      public QueryCommand SelectColumns(string catalog, string schema, string tableName) {
        SqlSelectStatement sstmt = new SqlSelectStatement(null);
        sstmt.SetTable(columnSelect.GetTable());
        sstmt.SetColumns(columnSelect.GetColumns());

        QueryParameterCollection qp = new QueryParameterCollection();
        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression("@CatalogName")));
          qp.Add(new QueryParameter("CatalogName", catalog));
        }

        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression("@SchemaName")));
          qp.Add(new QueryParameter("SchemaName", schema));
        }

        if (tableName != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("TableName"), ComparisonType.EQUAL, new SqlValueExpression("@TableName")));
          qp.Add(new QueryParameter("TableName", tableName));
        }

        if (conditions.CM() > 0) {
          sstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        }
        sstmt.SetOrderBy(columnSelect.GetOrderBy());
        return new QueryCommand(new SqlParser(sstmt), BuildParameters(sstmt, qp));
      }      

      /// <summary>
      /// Starts from columnDelete's criteria and adds a literal equality filter for each non-null
      /// argument.
      /// </summary>
      public QueryCommand DeleteColumns(string catalog, string schema, string tableName) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(columnDelete.GetTable());

        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        conditions.Add(columnDelete.GetCriteria());
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        }
        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, schema)));
        }
        if (tableName != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("TableName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, tableName)));
        }
        dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        return new QueryCommand(new SqlParser(dstmt), new QueryParameterCollection());
      }

      public SqlParser GetColumnInsertParser() {
        return new SqlParser(columnInsert);
      }

      /// <summary>
      /// Expiry is taken from position 20, CreateTime. Version and Edition at 21 and 22 are
      /// selected but not read into ColumnInfo.
      /// </summary>
      public ColumnInfo[] ReadColumns(IResultSet result) {
        ItemList<ColumnInfo> columnIns = new ItemList<ColumnInfo>();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool firstRecord = true;
        while (result.Next()) {
          if (firstRecord) {
            CheckExpiry(result.GetValue(20, 6));
            firstRecord = false;
          }
          int ordinal = (int)result.GetValue(0, 11);
          string catalogName = (string)result.GetValue(1, 16);
          string schemaName = (string)result.GetValue(2, 16);
          string tableName = (string)result.GetValue(3, 16);
          string colName = (string)result.GetValue(4, 16);
          int colSize = (int)result.GetValue(5, 11);
          int pre = (int)result.GetValue(6, 11);
          int scale = (int)result.GetValue(7, 11);
          int dataType = (int)result.GetValue(8, 11);
          int binaryDataType = (int)result.GetValue(9, 11);
          bool isDbGen = (bool)result.GetValue(10, 3);
          bool isOwnerDB = (bool)result.GetValue(11, 3);
          bool isHidden = (bool)result.GetValue(12, 3);
          bool isNullable = (bool)result.GetValue(13, 3);
          bool isUpdatable = (bool)result.GetValue(14, 3);
          bool isKey = (bool)result.GetValue(15, 3);
          bool isAutoIncrement = (bool)result.GetValue(16, 3);
          string description = (string)result.GetValue(17, 16);
          string reference = (string)result.GetValue(18, 16);
          string additionalInfo = (string)result.GetValue(19, 16);

          columnIns.Add(new ColumnInfo(ordinal, catalogName, schemaName, tableName, colName, dataType, binaryDataType, colSize, pre, scale,
            isDbGen, isOwnerDB, isHidden, isNullable, isUpdatable, isKey, isAutoIncrement, description, reference, vci.ParseNames(additionalInfo)));
        }
        return columnIns.n();
      }
    }

    /// <summary>
    /// Procedure parameter cache table, with its own select, delete and insert statements.
    /// </summary>
    internal sealed class ParametersTable : MetadataTable {

      private SqlSelectStatement parameterSelect;
      private SqlDeleteStatement parameterDelete;
      private SqlInsertStatement parameterInsert;

      public ParametersTable(SqlTable table) {
        InitTable(table, 20);
        columnDefinitions.Add(NewColumnDefinition("Index", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("Ordinal", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("Id", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("CatalogName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("SchemaName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ProcedureName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ParameterName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ParamType", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("DataType", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("ColumnSize", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("Precision", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("Scale", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("IsNullable", "BIT", null));
        columnDefinitions.Add(NewColumnDefinition("IsRequired", "BIT", null));
        columnDefinitions.Add(NewColumnDefinition("DataTypeName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("Description", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("ExtraInfo", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("CreateTime", "TIMESTAMP", null));
        columnDefinitions.Add(NewColumnDefinition("Version", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Edition", "VARCHAR", "50"));

        string[] selectCol3 = new string[17];
        selectCol3[0] = "Ordinal";
        selectCol3[1] = "Id";
        selectCol3[2] = "CatalogName";
        selectCol3[3] = "SchemaName";
        selectCol3[4] = "ProcedureName";
        selectCol3[5] = "ParameterName";
        selectCol3[6] = "ParamType";
        selectCol3[7] = "DataType";
        selectCol3[8] = "ColumnSize";
        selectCol3[9] = "Precision";
        selectCol3[10] = "Scale";
        selectCol3[11] = "IsNullable";
        selectCol3[12] = "IsRequired";
        selectCol3[13] = "DataTypeName";
        selectCol3[14] = "Description";
        selectCol3[15] = "ExtraInfo";
        selectCol3[16] = "CreateTime";
        // Ordered by Index, the 1-based position SetProcParams writes, so parameters return in
        // stored order.
        parameterSelect = BuildSelectStatement(selectCol3, null, null, new string[]{"Index"});

        parameterDelete = BuildDeleteStatement(null, null);

        parameterInsert = BuildInsertStatement(
            new string[] {"Index", "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType",
            "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), new SqlValueExpression("@p2"), new SqlValueExpression("@p3"), new SqlValueExpression("@p4"), 
            new SqlValueExpression("@p5"), new SqlValueExpression("@p6"), new SqlValueExpression("@p7"), new SqlValueExpression("@p8"), new SqlValueExpression("@p9"),
            new SqlValueExpression("@p10"), new SqlValueExpression("@p11"), new SqlValueExpression("@p12"), new SqlValueExpression("@p13"), new SqlValueExpression("@p14"),
            new SqlValueExpression("@p15"), new SqlValueExpression("@p16"), new SqlValueExpression("@p17"), version, edition});
      }

      public QueryCommand SelectParameters(string catalog, string schema, string procedure) {
        SqlSelectStatement sstmt = new SqlSelectStatement(null);
        sstmt.SetTable(parameterSelect.GetTable());
        sstmt.SetColumns(parameterSelect.GetColumns());

        QueryParameterCollection qp = new QueryParameterCollection();

        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression("@CatalogName")));
          qp.Add(new QueryParameter("CatalogName", catalog));
        }

        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression("@SchemaName")));
          qp.Add(new QueryParameter("SchemaName", schema));
        }

        if (procedure != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("ProcedureName"), ComparisonType.EQUAL, new SqlValueExpression("@ProcedureName")));
          qp.Add(new QueryParameter("ProcedureName", procedure));
        }

        if (conditions.CM() > 0) {
          sstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        }
        sstmt.SetOrderBy(parameterSelect.GetOrderBy());
        return new QueryCommand(new SqlParser(sstmt), BuildParameters(sstmt, qp));
      }

      public QueryCommand DeleteParameters(string catalog, string schema, string procedure) {
        SqlDeleteStatement dstmt = new SqlDeleteStatement(null);
        dstmt.SetTable(parameterDelete.GetTable());

        ItemList<SqlConditionNode> conditions = new ItemList<SqlConditionNode>();
        conditions.Add(parameterDelete.GetCriteria());
        if (catalog != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("CatalogName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, catalog)));
        }
        if (schema != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("SchemaName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, schema)));
        }
        if (procedure != null) {
          conditions.Add(new SqlCriteria(new SqlGeneralColumn("ProcedureName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, procedure)));
        }
        dstmt.SetCriteria(SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And));
        return new QueryCommand(new SqlParser(dstmt), new QueryParameterCollection());
      }

      /// <summary>
      /// Hides MetadataTable.CreateTableCommand and returns a parser over the INSERT statement.
      /// CreateTables calls the base version through MetadataTable and still gets the CREATE TABLE
      /// command.
      /// </summary>
      public new SqlParser CreateTableCommand() {
        return new SqlParser(parameterInsert);
      }

      /// <summary>
      /// Unlike the other readers, this one uses ReadInt, ReadBool and ReadString, so empty cells
      /// take the defaults given: DataType 16, ColumnSize and Precision 255, IsNullable true, and
      /// 0, false or null elsewhere. Expiry is checked on CreateTime at position 16.
      /// </summary>
      public SpParameterInfo[] ReadParameters(IResultSet result) {
        ProcedureParameterCollection insList = new ProcedureParameterCollection();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool firstRecord = true;
        while (result.Next()) {
          if (firstRecord) {
            CheckExpiry(result.GetValue(16, 6));
            firstRecord = false;
          }
          
          int ordinal = ReadInt(result, 0, 0);
          string id = ReadString(result, 1, null);
          string catalog = ReadString(result, 2, null);
          string schema = ReadString(result, 3, null);
          string procedureName = ReadString(result, 4, null);
          string parameterName = ReadString(result, 5, null);
          int paramType = ReadInt(result, 6, 0);
          int dataType = ReadInt(result, 7, 16);
          int columnSize = ReadInt(result, 8, 255);
          int precision = ReadInt(result, 9, 255);
          int scale = ReadInt(result, 10, 0);
          bool isNullable = ReadBool(result, 11, true);
          bool isRequired = ReadBool(result, 12, false);
          string dataTypeNm = ReadString(result, 13, null);
          string description = ReadString(result, 14, null);
          string additionalInfo = ReadString(result, 15, null);

          insList.Q(new SpParameterInfo(ordinal,  id, catalog, schema, procedureName, 
           parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeNm, description, vci.ParseNames(additionalInfo)));
        }
        return insList.GetAllParameters();
      }
    }


    /// <summary>
    /// Fills ColumnsTable's select, delete and insert slots with index statements, so
    /// DbMetadataStorage calls SelectColumns and DeleteColumns on it. Those filter on CatalogName,
    /// SchemaName and TableName, which this table also defines.
    /// </summary>
    internal sealed class IndexesTable : ColumnsTable {
      public IndexesTable(SqlTable table) {
        InitTable(table, 15);

        columnDefinitions.Add(NewColumnDefinition("Index", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("Ordinal", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("CatalogName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("SchemaName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("TableName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("ColumnName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("IndexName", "VARCHAR", "512"));
        columnDefinitions.Add(NewColumnDefinition("SortOrder", "VARCHAR", "20"));
        columnDefinitions.Add(NewColumnDefinition("IsUnique", "BIT", null));
        columnDefinitions.Add(NewColumnDefinition("IsPrimary", "BIT", null));
        columnDefinitions.Add(NewColumnDefinition("Type", "INTEGER", null));
        columnDefinitions.Add(NewColumnDefinition("ExtraInfo", "TEXT", "5000"));
        columnDefinitions.Add(NewColumnDefinition("CreateTime", "TIMESTAMP", null));
        columnDefinitions.Add(NewColumnDefinition("Version", "VARCHAR", "50"));
        columnDefinitions.Add(NewColumnDefinition("Edition", "VARCHAR", "50"));

        string[] selectCol2 = new string[14];
        selectCol2[0] = "Ordinal";
        selectCol2[1] = "CatalogName";
        selectCol2[2] = "SchemaName";
        selectCol2[3] = "TableName";
        selectCol2[4] = "ColumnName";
        selectCol2[5] = "IndexName";
        selectCol2[6] = "SortOrder";
        selectCol2[7] = "IsUnique";
        selectCol2[8] = "IsPrimary";
        selectCol2[9] = "Type";
        selectCol2[10] = "ExtraInfo";
        selectCol2[11] = "CreateTime";
        selectCol2[12] = "Version";
        selectCol2[13] = "Edition";
        // Ordered by Index, which TryCleanIndexesInfo writes from 0 upward in array order.
        columnSelect = BuildSelectStatement(selectCol2, null, null, new string[]{"Index"});
        columnDelete = BuildDeleteStatement(null, null);
        columnInsert = BuildInsertStatement(
            new string[] {"Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary",
            "Type", "ExtraInfo", "CreateTime", "Version", "Edition"},
            new object[] {new SqlValueExpression("@p0"), new SqlValueExpression("@p1"), new SqlValueExpression("@p2"), new SqlValueExpression("@p3"), 
            new SqlValueExpression("@p4"), new SqlValueExpression("@p5"), new SqlValueExpression("@p6"), new SqlValueExpression("@p7"), new SqlValueExpression("@p8"), 
            new SqlValueExpression("@p9"), new SqlValueExpression("@p10"), new SqlValueExpression("@p11"), new SqlValueExpression("@p12"), version, edition});
      }

      /// <summary>
      /// Expiry is taken from position 11, CreateTime. Each row becomes an IndexInfo collected in
      /// an IndexInfoList.
      /// </summary>
      public IndexInfo[] ReadIndexes(IResultSet result) {
        IndexInfoList impls = new IndexInfoList();
        ExtraInfoFormatter vci = new ExtraInfoFormatter();

        bool firstRecord = true;
        while (result.Next()) {
          if (firstRecord) {
            CheckExpiry(result.GetValue(11, 6));
            firstRecord = false;
          }
          
          int ordinal = (int)result.GetValue(0, 11);
          string catalogName = (string)result.GetValue(1, 16);
          string schemaName = (string)result.GetValue(2, 16);
          string tableName = (string)result.GetValue(3, 16);
          string columnName = (string)result.GetValue(4, 16);
          string indexName = (string)result.GetValue(5, 16);
          string sortOrder = (string)result.GetValue(6, 16);
          bool unique = (bool)result.GetValue(7, 3);
          bool primary = (bool)result.GetValue(8, 3);
          int type = (int)result.GetValue(9, 11);
          string additionalInfo = (string)result.GetValue(10, 16);

          impls.Q(new IndexInfo(catalogName, schemaName, tableName, indexName, columnName,
          unique, primary, type, sortOrder, ordinal, vci.ParseNames(additionalInfo)));
        }
        return impls.b();
      }
    }
    
    /// <summary>
    /// Pairs a parsed statement with its parameters and keeps the statement and result set from
    /// Execute so Close can release them. Every caller here executes once and closes in a finally
    /// block.
    /// </summary>
    internal sealed class QueryCommand {
      private readonly SqlParser parser;
      private readonly QueryParameterCollection parameters;
      private IDataStatement statement;
      private IResultSet resultSet;

      public QueryCommand(SqlParser sqlParser, QueryParameterCollection parameters) {
        parser = sqlParser;
        this.parameters = parameters;
      }

      public IResultSet Execute(IDataAccess realDb) {
        // Deletes and inserts also run through ExecuteQuery; the statement and result set are kept
        // for Close.
        statement = realDb.CreateStatement(new SQLQuery(parser, 1));
        resultSet = realDb.ExecuteQuery(statement, parameters, 0);
        return resultSet;
      }

      /// <summary>
      /// Closes the result set before the statement and swallows errors from both, so a finally
      /// block calling it does not replace an exception already in flight.
      /// </summary>
      public void Close() {
        if (resultSet != null) {
          try {
            resultSet.Close();
          } catch (Exception) {
          }
        }
        if (statement != null) {
          try {
            statement.Close();
          } catch (Exception) {
          }
        }
      }
    }

    /// <summary>
    /// Hands out one monitor object for every scope, so all locking among instances that share a
    /// CacheKey is serialized on it.
    /// </summary>
    internal sealed class SharedLockProvider : ILockProvider {
      private object lockObject;

      public SharedLockProvider() {
        lockObject = new object();
      }

      public object GetLock(string catalog, string schema, string table, string property) {
        return lockObject;
      }

      public object GetSharedLock(string catalog, string schema, string table, string property) {
        return lockObject;
      }
    }
    
    /// <summary>
    /// Source of lock objects keyed by catalog, schema, table and property; SharedLockProvider
    /// ignores the keys.
    /// </summary>
    internal interface ILockProvider {
      object GetLock(string catalog, string schema, string table, string property);

      object GetSharedLock(string catalog, string schema, string table, string property);
    }
  }
}
