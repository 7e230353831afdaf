/*
 * Keeps a database-backed cache of catalog, schema, table, procedure, function, column, parameter
 * and index metadata in six tables, and answers lookups from it. Each Get method reads cached rows
 * and, when none come back, reads a status table whose "F" entries mark a list stored with entries
 * and whose "E" entries mark a list stored as empty. A null result means nothing is known about
 * that list. Each Insert method runs one write transaction that deletes the matching rows, batch-
 * or bulk-inserts the new ones and replaces the status row. The nested MetadataTable subclasses
 * build the SQL for each table and map result columns back to info objects, while CachedQuery
 * wraps one statement run and its cleanup. CreateTables sets the storage key that later lock
 * lookups use and creates any cache tables that are missing.
 */
using System;
using System.Data;
namespace ODataProvider {
    using EvdeFen.Sql;
    internal sealed partial class DbMetadataStorage: MetadataCacheBase {
        /// <summary>
        /// One instance serves the whole class. Every DbMetadataStorage passes its own storageKey
        /// to this same object, when acquiring a lock holder in GetCached and PutCached and when
        /// releasing in CloseConnections.
        /// </summary>
        private static ReferenceCache referenceCache = new ReferenceCache();
        /// <summary>
        /// Helpers for the six cache tables. Each one builds its SQL against a table named from the
        /// cache catalog, the cache schema and the table prefix given to the constructor, and each
        /// keeps its own prepared select, insert and delete statements.
        /// </summary>
        private readonly StatusTable statusTable;
        private readonly ObjectTable objectTable;
        private readonly ColumnTable columnTable;
        private readonly ProcedureParameterTable procedureParameterTable;
        private readonly FunctionParameterTable functionParameterTable;
        private readonly IndexTable indexTable;
        /// <summary>
        /// Read from the "cachecatalog" connection property, with cacheSchema read from
        /// "cacheschema" on the next line. Both go into every table name the constructor builds, so
        /// all six cache tables live in the same catalog and schema.
        /// </summary>
        private string cacheCatalog;
        private string cacheSchema;
        /// <summary>
        /// Long-lived connections used only when pooling is off. They are created lazily under the
        /// ROOT lock object and disconnected by CloseConnections. With pooling on they stay null,
        /// and each call opens and closes its own connection instead.
        /// </summary>
        private CacheConnection readConnection;
        private CacheConnection writeConnection;
        /// <summary>
        /// Set on the first GetCached or PutCached call from referenceCache, using whatever
        /// storageKey holds at that moment. It is kept for the life of the instance and never
        /// refetched.
        /// </summary>
        private RefCountedLock lockHolder;
        /// <summary>
        /// Built in CreateTables from the OAuth connection string, and null until then. A lock
        /// lookup made before CreateTables would therefore acquire the holder with a null key, and
        /// that holder would stay in lockHolder afterwards.
        /// </summary>
        protected internal string storageKey;
        /// <summary>
        /// Comes from the connection property "CacheDbHasPoolingEnabled" and defaults to false. It
        /// switches every Get/Release connection pair between opening a connection per call and
        /// reusing the two shared connections.
        /// </summary>
        private bool poolingEnabled;
        /// <summary>
        /// Reads the cache location and the pooling flag, then builds one helper per cache table
        /// with a name of the form prefix plus fixed suffix. No database work happens here;
        /// CreateTables later checks which tables exist and creates the missing ones.
        /// </summary>
        public DbMetadataStorage(IDataConnection2 connection, string tablePrefix) : base(connection) {
            this.cacheCatalog = this.i.GetConnectionProperty("cachecatalog");
            this.cacheSchema = this.i.GetConnectionProperty("cacheschema");
            this.poolingEnabled = this.i.GetBoolProperty("CacheDbHasPoolingEnabled", false);
            // When Nm holds for tablePrefix, no prefix is used. Otherwise the prefix and an
            // underscore lead every name, so a prefix of "crm" turns "sys_metadata_status" into
            // "crm_sys_metadata_status".
            string prefix = StringUtil.Nm(tablePrefix) ? "" : tablePrefix + "_";
            // Each helper receives its SqlTable first. Its constructor then fills the column
            // definitions and prepares the select, insert and delete statements against that
            // table, so every later query names the same physical table.
            this.statusTable = new StatusTable(EvdeFen.Sql.SqlTable.CreateBuilder(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_status").Build());
            this.columnTable = new ColumnTable(EvdeFen.Sql.SqlTable.CreateBuilder(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_columns").Build());
            this.objectTable = new ObjectTable(EvdeFen.Sql.SqlTable.CreateBuilder(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_objects").Build());
            this.indexTable = new IndexTable(EvdeFen.Sql.SqlTable.CreateBuilder(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_indexes").Build());
            this.procedureParameterTable = new ProcedureParameterTable(EvdeFen.Sql.SqlTable.CreateBuilder(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_spparams").Build());
            this.functionParameterTable = new FunctionParameterTable(EvdeFen.Sql.SqlTable.CreateBuilder(this.cacheCatalog, this.cacheSchema, prefix + "sys_metadata_funcparams").Build());
            // No connection is opened here. GetReadConnection and GetWriteConnection create them
            // on first use when pooling is off; with pooling on, these fields are never assigned.
            this.readConnection = null;
            this.writeConnection = null;
        }
        /// <summary>
        /// Returns the connection used for read queries. With pooling on, a new transaction
        /// connection is opened for each call, and ReleaseReadConnection disconnects it afterwards.
        /// With pooling off, one shared connection is created once and reused for every read, and
        /// ReleaseReadConnection leaves it open.
        /// </summary>
        private CacheConnection GetReadConnection() {
            if (this.poolingEnabled) {
                CacheConnection connection = this.i.GetTransaction(true);
                connection.Connect();
                // Only the pooled path makes the bz call with ChangeCaptureAccess.anp before
                // returning. The shared connection created below is connected without it.
                connection.bz(ChangeCaptureAccess.anp);
                return connection;
            }
            if (this.readConnection == null) {
                // The lock object comes from GetCached with the same ROOT arguments that
                // CloseConnections uses. The inner null check keeps a thread that waited on the
                // lock from replacing a connection another thread has just created.
                lock (this.GetCached("ROOT", null, null, null)) {
                    if (this.readConnection == null) {
                        // Connected once and then returned to every reader of this instance until
                        // CloseConnections disconnects it.
                        this.readConnection = this.i.GetTransaction(true);
                        this.readConnection.Connect();
                    }
                }
            }
            return this.readConnection;
        }
        /// <summary>
        /// Counterpart of GetReadConnection. It disconnects only pooled connections, because the
        /// shared connection has to stay open for the next read on this instance.
        /// </summary>
        private void ReleaseReadConnection(CacheConnection connection) {
            if (this.poolingEnabled) {
                connection.Disconnect();
            }
        }
        /// <summary>
        /// Follows the same pattern as GetReadConnection, but every connection comes from
        /// OpenWriteConnection, so it has auto-commit off and has passed the transaction check.
        /// Pooled mode opens one per call; otherwise one shared write connection is created under
        /// the ROOT lock object and reused.
        /// </summary>
        private CacheConnection GetWriteConnection() {
            if (this.poolingEnabled) {
                // Pooled mode hands back a fresh, checked connection each time.
                // ReleaseWriteConnection disconnects it when the write method finishes, whether
                // the write succeeded or failed.
                return this.OpenWriteConnection();
            }
            if (this.writeConnection == null) {
                lock (this.GetCached("ROOT", null, null, null)) {
                    if (this.writeConnection == null) {
                        // The double null check mirrors the read side, so only one
                        // OpenWriteConnection result is ever stored in writeConnection.
                        this.writeConnection = this.OpenWriteConnection();
                    }
                }
            }
            return this.writeConnection;
        }
        /// <summary>
        /// Opens a new transaction connection, checks it, and turns auto-commit off so that the
        /// write methods control commits. Every failure is wrapped in a ConnectorException. The
        /// failed flag makes the finally block disconnect a half-opened connection before the
        /// exception leaves.
        /// </summary>
        private CacheConnection OpenWriteConnection() {
            CacheConnection connection = null;
            // Stays true until every step has succeeded. Only then does the finally block leave
            // the connection open for the caller.
            bool failed = true;
            try {
                try {
                    connection = this.i.GetTransaction(true);
                    connection.Connect();
                } catch (System.Exception ex) {
                    // Errors from obtaining or connecting are rethrown with CJ of the cause
                    // appended to the message and the cause kept as the inner exception.
                    throw new ConnectorException("DbMetadataStorage", "Error while connect to the write realDb: " + StringUtil.CJ(ex), ex);
                }
                // When the w flag of Ma() is false, the connection is refused. The message is
                // passed to m.Log when m is set, and the same text becomes the ConnectorException
                // message, so the finally block then disconnects.
                if (!connection.Ma().w) {
                    string message = "The realDB doesn\'t support transaction! The metadata cache failed!";
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), message, new object[] { });
                    }
                    throw new ConnectorException("DbMetadataStorage", message);
                }
                try {
                    // With auto-commit off, the deletes and inserts issued between
                    // BeginTransaction and CommitTransaction in the write methods can be rolled
                    // back as one unit when a later step fails.
                    connection.SetAutoCommit(false);
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + StringUtil.CJ(ex), ex);
                }
                // Cleared just before the return, so the finally block below sees a successful
                // open and keeps the connection.
                failed = false;
                return connection;
            } finally {
                // connection is still null when GetTransaction itself threw, so only a connection
                // that was actually obtained is disconnected.
                if (failed && connection != null) {
                    connection.Disconnect();
                }
            }
        }
        /// <summary>
        /// Disconnects only pooled write connections. The shared one stays open for the next write
        /// until CloseConnections.
        /// </summary>
        private void ReleaseWriteConnection(CacheConnection connection) {
            if (this.poolingEnabled) {
                connection.Disconnect();
            }
        }
        /// <summary>
        /// Calls the base implementation, derives storageKey, then checks under a lock on this
        /// instance that all six cache tables exist and creates the missing ones. The key is
        /// assigned before GetReadConnection because, with pooling off, that call reaches
        /// GetCached, whose lock holder is fixed on first use.
        /// </summary>
        public override void CreateTables() {
            base.CreateTables();
            StorageKeyBuilder keyBuilder = new StorageKeyBuilder();
            // The cast requires i to be an ODataConnection2; any other type throws
            // InvalidCastException here. The key comes from feeding GetOAuthConnectionString into
            // StorageKeyBuilder.H and reading the result of Q.
            keyBuilder.H(((ODataConnection2)((object)this.i)).GetOAuthConnectionString());
            this.storageKey = keyBuilder.Q();
            // Locking on this keeps two CreateTables calls on the same instance from checking and
            // creating tables at the same time. It does not coordinate with other instances.
            lock (this) {
                // The read connection is only used for the existence probes in EnsureTables. The
                // creates themselves run on a write connection that EnsureTables obtains
                // separately.
                CacheConnection connection = this.GetReadConnection();
                try {
                    // The order of this array is the order in which EnsureTables probes the tables
                    // and creates the missing ones.
                    this.EnsureTables(connection, new MetadataTable[] { this.statusTable, this.objectTable, this.columnTable, this.procedureParameterTable, this.functionParameterTable, this.indexTable });
                } finally {
                    // Runs even when EnsureTables throws, so a pooled read connection is always
                    // disconnected.
                    this.ReleaseReadConnection(connection);
                }
            }
        }
        /// <summary>
        /// Disconnects the two shared connections, each under the ROOT lock object, and then
        /// releases this instance's storageKey in referenceCache. With pooling on nothing is
        /// shared, so the method returns at once and does not release the key either.
        /// </summary>
        public override void CloseConnections() {
            if (this.poolingEnabled) {
                return;
            }
            if (this.readConnection != null) {
                // Obtained with the same ROOT arguments that GetReadConnection locks on, so a
                // disconnect does not run while another thread is creating the read connection.
                object readLock = this.GetCached("ROOT", null, null, null);
                bool readLockTaken = false;
                try {
                    // Monitor.Enter with a ref flag is the expanded form of lock. Exit runs only
                    // when the lock was actually taken, even if Enter is interrupted by an
                    // exception.
                    System.Threading.Monitor.Enter(readLock, ref readLockTaken);
                    this.readConnection.Disconnect();
                } finally {
                    if (readLockTaken) {
                        System.Threading.Monitor.Exit(readLock);
                    }
                }
            }
            if (this.writeConnection != null) {
                // The same arguments as in the read case are used, so the write connection is
                // closed under the lock object that guards its creation in GetWriteConnection.
                object writeLock = this.GetCached("ROOT", null, null, null);
                bool writeLockTaken = false;
                try {
                    System.Threading.Monitor.Enter(writeLock, ref writeLockTaken);
                    this.writeConnection.Disconnect();
                } finally {
                    if (writeLockTaken) {
                        System.Threading.Monitor.Exit(writeLock);
                    }
                }
            }
            // Runs after both disconnects, and only on the non-pooled path.
            referenceCache.Release(this.storageKey);
        }
        /// <summary>
        /// Removes cached metadata inside one write transaction. Type "ROOT" empties all six
        /// tables, including the status table, whatever the other arguments are. Type "TABLE"
        /// removes column rows, index rows or both for one table according to subType. Any other
        /// type commits without deleting anything.
        /// </summary>
        public override void DeleteMetadata(string catalog, string schema, string name, string type, string subType) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    // A failure to begin is wrapped in a ConnectorException. It still passes
                    // through the outer catch, which attempts a rollback before rethrowing.
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                if (type.Equals("ROOT")) {
                    // Each table is emptied with its own delete-all statement. Every query is
                    // closed in its finally block before the next is built, so a failure part way
                    // leaves the outer catch to roll the transaction back.
                    CachedQuery query = this.statusTable.GetDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    query = this.objectTable.GetDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    query = this.columnTable.GetDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    query = this.indexTable.GetDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    query = this.procedureParameterTable.GetDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    query = this.functionParameterTable.GetDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                }
                else if (type.Equals("TABLE")) {
                    // A null subType is refused. The exception from ErrorFactory.N reaches the
                    // outer catch, which rolls back and rethrows it.
                    if (subType == null) {
                        throw ErrorFactory.N("DbMetadataStorage", "Not Support.", new object[] { });
                    }
                    // Passing a null list makes WriteColumns and WriteIndexes delete the rows and
                    // the matching status rows without writing a new status, so later Get calls
                    // for this table return null. A subType other than "*", "INDEXES" or "COLUMNS"
                    // deletes nothing.
                    if (subType.Equals("*")) {
                        this.WriteColumns(connection, catalog, schema, name, null);
                        this.WriteIndexes(connection, catalog, schema, name, null);
                    }
                    else if (subType.Equals("INDEXES")) {
                        // Only the index rows and the scoped TABLE/INDEX status of this table are
                        // removed; columns are kept.
                        this.WriteIndexes(connection, catalog, schema, name, null);
                    }
                    else if (subType.Equals("COLUMNS")) {
                        // Only the column rows and the TABLE/COLUMNS status are removed. With eo
                        // true for "Columns", WriteColumns targets the status row that has no
                        // catalog, schema or name.
                        this.WriteColumns(connection, catalog, schema, name, null);
                    }
                }
                // A single commit after all deletes for the chosen type means that either all of
                // them take effect or none do.
                connection.CommitTransaction();
            } catch (System.Exception ex) {
                // The error is passed to m.Log when m is set, and the rollback below follows. The
                // catch covers every step from the deletes through the commit.
                if (this.m != null) {
                    this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert IndexInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                }
                try {
                    // A rollback failure is only passed to m.Log. The original exception is still
                    // rethrown by throw with its stack trace intact.
                    connection.RollbackTransaction();
                } catch (System.Exception) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                    }
                }
                throw;
            } finally {
                // Runs on success and failure alike, so pooled write connections are always
                // disconnected.
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Goes through the ROOT branch of DeleteMetadata, which ignores the catalog, schema, name
        /// and subType arguments and empties every cache table, including the status rows.
        /// </summary>
        public override void ClearAll() {
            this.DeleteMetadata(null, null, null, "ROOT", "*");
        }
        /// <summary>
        /// Returns the cached catalogs, an empty array when the status records the list as stored
        /// empty, or null when nothing is known. Rows are read first, because a non-empty result
        /// needs no status check. A stale first row makes ReadCatalogs throw MetadataException,
        /// which leaves after the connection is released.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            CacheConnection connection = this.GetReadConnection();
            try {
                // The catalog query selects every row with ObjectType CATALOG, ordered by Index.
                // It takes no parameters.
                CachedQuery query = this.objectTable.GetCatalogQuery();
                CatalogInfo[] catalogs;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    // Reading must finish before query.Close in the finally block, because Close
                    // closes the result set that ReadCatalogs walks.
                    catalogs = this.objectTable.ReadCatalogs(resultSet);
                } finally {
                    query.Close();
                }
                // Any catalog row at all is taken as the full list. InsertCatalogs always replaces
                // the whole list, so partial lists are not written by this class.
                if (catalogs != null && catalogs.Length != 0) {
                    return catalogs;
                }
                string status = null;
                // When eo returns true for i and "Catalogs", the status comes from
                // GetGlobalStatus. Otherwise GetStatus looks up the ROOT/CATALOG row with null
                // catalog, schema and name. For this entry both paths select the same row.
                if (HashUtil.eo(this.i, "Catalogs")) {
                    status = this.GetGlobalStatus(connection, "Catalogs", null, null);
                } else {
                    status = this.GetStatus(connection, null, null, null, "ROOT", "CATALOG");
                }
                // Only a TL match against "E" gives an empty array. An "F" status with no rows, a
                // missing row or any other value all give null.
                if (StringUtil.TL("E", status)) {
                    return new CatalogInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Uses the same read-then-status pattern as GetCatalogs, with rows filtered by CatalogName
        /// when catalog is non-null. The scoped status row has type CATALOG and subtype SCHEMA.
        /// BuildStatusSelect also accepts rows whose Catalog is NULL, so a status written without a
        /// catalog answers any catalog.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog) {
            CacheConnection connection = this.GetReadConnection();
            try {
                // With a null catalog the query returns schema rows of every catalog, ordered by
                // Index. Index restarts at 1 for each InsertSchemas call, so rows from different
                // catalogs can interleave.
                CachedQuery query = this.objectTable.GetSchemaQuery(catalog);
                SchemaInfo[] schemas;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    schemas = this.objectTable.ReadSchemas(resultSet);
                } finally {
                    query.Close();
                }
                // Non-empty rows are returned without reading status, so the status row only
                // decides between an empty array and null.
                if (schemas != null && schemas.Length != 0) {
                    return schemas;
                }
                string status = null;
                if (HashUtil.eo(this.i, "Schemas")) {
                    status = this.GetGlobalStatus(connection, "Schemas", null, null);
                } else {
                    // The scoped lookup passes catalog as given, with schema and name null. The
                    // select therefore matches rows whose Schema and Name are NULL and whose
                    // Catalog is this value or NULL.
                    status = this.GetStatus(connection, catalog, null, null, "CATALOG", "SCHEMA");
                }
                if (StringUtil.TL("E", status)) {
                    return new SchemaInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Unlike the other readers, this one checks status before reading rows, one status row per
        /// requested table type, merged by MergeStatus. A null merged status means no usable list
        /// status exists, and rows are then read only for a single table name. That is how tables
        /// stored one at a time by CacheTable are found. "F" returns the matching rows, "E" an
        /// empty array, anything else null.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
            CacheConnection connection = this.GetReadConnection();
            try {
                // catalog and schema go through N and C of the base class before both the status
                // lookup and the row query, so the two use the same values. InsertTables applies
                // the same calls when it writes status.
                catalog = base.N(catalog);
                schema = base.C(schema);
                // A null type list is replaced by DefaultTableTypes.H(), so both the status loop
                // and the row query are limited to those types. InsertTables uses the same default
                // for its status rows.
                if (tableTypes == null) {
                    tableTypes = DefaultTableTypes.H();
                }
                string status = null;
                for (int idx = 0; idx < tableTypes.Length; idx++) {
                    // Each status row sits at type SCHEMA with the table type as subtype and a
                    // null name. BuildStatusSelect also lets a NULL-catalog or NULL-schema row
                    // answer.
                    string typeStatus = this.GetStatus(connection, catalog, schema, null, "SCHEMA", tableTypes[idx]);
                    // Example: types TABLE and VIEW with statuses "E" and "F" merge to "F"; "F"
                    // then "E" stays "F"; "E" then "E" stays "E". Any null status stops the loop
                    // with null.
                    status = DbMetadataStorage.MergeStatus(status, typeStatus);
                    if (status == null) {
                        break;
                    }
                }
                if (status == null) {
                    // Without a known list status, a table name still allows an exact lookup by
                    // catalog, schema, name and types. An empty result falls through to null, not
                    // to an empty array.
                    if (table != null) {
                        CachedQuery query = this.objectTable.GetTableQuery(catalog, schema, table, tableTypes);
                        TableInfo[] tables;
                        try {
                            IResultSet resultSet = query.Execute(connection);
                            tables = this.objectTable.ReadTables(resultSet);
                        } finally {
                            query.Close();
                        }
                        if (tables != null && tables.Length != 0) {
                            return tables;
                        }
                    }
                    return null;
                }
                if (StringUtil.TL("F", status)) {
                    // The "F" branch returns the query result even when it holds no rows. With a
                    // table name given, that is an empty answer for a single table of a list known
                    // to be non-empty.
                    CachedQuery query = this.objectTable.GetTableQuery(catalog, schema, table, tableTypes);
                    TableInfo[] tables;
                    try {
                        IResultSet resultSet = query.Execute(connection);
                        tables = this.objectTable.ReadTables(resultSet);
                    } finally {
                        query.Close();
                    }
                    return tables;
                }
                // "E" for every requested type, or "E" followed only by other "E" values, yields
                // an empty array without touching the object table.
                if (StringUtil.TL("E", status)) {
                    return new TableInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Reads procedure rows for the catalog, schema and optional name after N and C are applied
        /// to catalog and schema. When no rows come back, the SCHEMA/PROCEDURE status decides: "E"
        /// gives an empty array and anything else null.
        /// </summary>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            CacheConnection connection = this.GetReadConnection();
            try {
                catalog = base.N(catalog);
                schema = base.C(schema);
                // GetProcedureQuery embeds the names as string literals. Each null argument drops
                // its condition, so a null procedure returns every procedure in the scope.
                CachedQuery query = this.objectTable.GetProcedureQuery(catalog, schema, procedure);
                SpInfo[] procedures;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    procedures = this.objectTable.ReadProcedures(resultSet);
                } finally {
                    query.Close();
                }
                // A single matching name counts as a complete answer, even if the procedure list
                // of the schema was never stored as a whole.
                if (procedures != null && procedures.Length != 0) {
                    return procedures;
                }
                string status = null;
                if (HashUtil.eo(this.i, "Procedures")) {
                    status = this.GetGlobalStatus(connection, "Procedures", null, null);
                } else {
                    // The status is looked up with a null name even when a procedure name is
                    // given. An empty list stored for the whole schema therefore also answers a
                    // single-name lookup with an empty array.
                    status = this.GetStatus(connection, catalog, schema, null, "SCHEMA", "PROCEDURE");
                }
                if (StringUtil.TL("E", status)) {
                    return new SpInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Follows the same flow as GetProcedures against the function rows and the SCHEMA/FUNCTION
        /// status. eo is checked for "Functions" to choose the status row that has no catalog or
        /// schema.
        /// </summary>
        public override SpInfo[] GetFunctions(string catalog, string schema, string function) {
            CacheConnection connection = this.GetReadConnection();
            try {
                catalog = base.N(catalog);
                schema = base.C(schema);
                // Function rows share the object table with procedures and are told apart by the
                // ObjectType literal in the select's criteria.
                CachedQuery query = this.objectTable.GetFunctionQuery(catalog, schema, function);
                SpInfo[] functions;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    functions = this.objectTable.ReadFunctions(resultSet);
                } finally {
                    query.Close();
                }
                if (functions != null && functions.Length != 0) {
                    return functions;
                }
                string status = null;
                // The global row checked here is the one WriteFunctionStatus writes when eo
                // returns true for "Functions", so reads and writes agree on its shape.
                if (HashUtil.eo(this.i, "Functions")) {
                    status = this.GetGlobalStatus(connection, "Functions", null, null);
                } else {
                    status = this.GetStatus(connection, catalog, schema, null, "SCHEMA", "FUNCTION");
                }
                if (StringUtil.TL("E", status)) {
                    return new SpInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Returns the cached columns of a table, or, when none are cached, an answer based on the
        /// TABLE/COLUMNS status. Besides GetTables, it is the only reader that treats "F" without
        /// rows as an answer. It then returns the value it just read, which is null or has no
        /// entries.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            CacheConnection connection = this.GetReadConnection();
            try {
                catalog = base.N(catalog);
                schema = base.C(schema);
                // GetColumnQuery binds each non-null name as a parameter. With all three null it
                // returns every cached column row.
                CachedQuery query = this.columnTable.GetColumnQuery(catalog, schema, table);
                ColumnInfo[] columns;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    columns = this.columnTable.ReadColumns(resultSet);
                } finally {
                    query.Close();
                }
                if (columns != null && columns.Length != 0) {
                    return columns;
                }
                string status = null;
                // eo with "Columns" chooses the global status row, the same shape WriteColumns
                // writes when eo is true for "Columns".
                if (HashUtil.eo(this.i, "Columns")) {
                    status = this.GetGlobalStatus(connection, "Columns", null, null);
                } else {
                    // The scoped lookup names the table. BuildStatusSelect also matches status
                    // rows whose Name is NULL, so an entry without a table name applies to every
                    // table it otherwise matches.
                    status = this.GetStatus(connection, catalog, schema, table, "TABLE", "COLUMNS");
                }
                if (StringUtil.TL("F", status)) {
                    return columns;
                }
                // Reached when status is "E" and no rows were read. The result is an empty array,
                // never null.
                if (StringUtil.TL("E", status)) {
                    return new ColumnInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Reads the parameter rows of a procedure, ordered by their Index column, then falls back
        /// to the PROCEDURE/PROCEDUREPARAMETERS status. "E" gives an empty array and anything else
        /// null.
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            CacheConnection connection = this.GetReadConnection();
            try {
                catalog = base.N(catalog);
                schema = base.C(schema);
                // Parameter rows are filtered by CatalogName, SchemaName and ProcedureName with
                // bound parameters. A null argument widens the filter.
                CachedQuery query = this.procedureParameterTable.GetProcedureParameterQuery(catalog, schema, procedure);
                SpParameterInfo[] parameters;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    parameters = this.procedureParameterTable.ReadProcedureParameters(resultSet);
                } finally {
                    query.Close();
                }
                // Any parameter row returned is taken as the full list, since
                // InsertProcedureParameters deletes and rewrites the list for the same scope.
                if (parameters != null && parameters.Length != 0) {
                    return parameters;
                }
                string status = null;
                if (HashUtil.eo(this.i, "Procedures")) {
                    status = this.GetGlobalStatus(connection, "Procedures", null, null);
                } else {
                    // The scoped status row uses the procedure name as Name, matching what
                    // InsertProcedureParameters writes when eo is false for "SPParameters".
                    status = this.GetStatus(connection, catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
                }
                if (StringUtil.TL("E", status)) {
                    return new SpParameterInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Function counterpart of GetProcedureParameters. It reads the separate function-parameter
        /// table and the FUNCTION/FUNCTIONPARAMETERS status, and decides between an empty array and
        /// null in the same way.
        /// </summary>
        public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) {
            CacheConnection connection = this.GetReadConnection();
            try {
                catalog = base.N(catalog);
                schema = base.C(schema);
                // Filters by CatalogName, SchemaName and FunctionName. The reader fills missing
                // numeric and flag cells with defaults instead of failing on NULL.
                CachedQuery query = this.functionParameterTable.GetFunctionParameterQuery(catalog, schema, function);
                SpParameterInfo[] parameters;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    parameters = this.functionParameterTable.ReadFunctionParameters(resultSet);
                } finally {
                    query.Close();
                }
                if (parameters != null && parameters.Length != 0) {
                    return parameters;
                }
                string status = null;
                if (HashUtil.eo(this.i, "Functions")) {
                    status = this.GetGlobalStatus(connection, "Functions", null, null);
                } else {
                    // The scoped row names the function, as WriteFunctionParameterStatus writes it
                    // when eo is false for "FunctionParameters".
                    status = this.GetStatus(connection, catalog, schema, function, "FUNCTION", "FUNCTIONPARAMETERS");
                }
                if (StringUtil.TL("E", status)) {
                    return new SpParameterInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// IndexTable reuses the ColumnTable query builder. GetColumnQuery here filters the index
        /// rows by CatalogName, SchemaName and TableName and orders them by Index. Empty results
        /// fall back to the TABLE/INDEX status.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            CacheConnection connection = this.GetReadConnection();
            try {
                catalog = base.N(catalog);
                schema = base.C(schema);
                CachedQuery query = this.indexTable.GetColumnQuery(catalog, schema, table);
                IndexInfo[] indexes;
                try {
                    IResultSet resultSet = query.Execute(connection);
                    indexes = this.indexTable.ReadIndexes(resultSet);
                } finally {
                    query.Close();
                }
                // Rows for one table come back as one array built by IndexListBuilder. A table
                // with index rows never reaches the status check.
                if (indexes != null && indexes.Length != 0) {
                    return indexes;
                }
                string status = null;
                if (HashUtil.eo(this.i, "Indexes")) {
                    status = this.GetGlobalStatus(connection, "Indexes", null, null);
                } else {
                    // The scoped status row has type TABLE and subtype INDEX. WriteIndexes always
                    // writes it with catalog, schema and table, never as a global row.
                    status = this.GetStatus(connection, catalog, schema, table, "TABLE", "INDEX");
                }
                if (StringUtil.TL("E", status)) {
                    return new IndexInfo[] { };
                }
                return null;
            } finally {
                this.ReleaseReadConnection(connection);
            }
        }
        /// <summary>
        /// Keys are not cached. Both readers always return an empty array, never null, and the
        /// matching Insert methods do nothing.
        /// </summary>
        public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            return new PrimaryKeyInfo[] { };
        }
        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
            return new ForeignKeyInfo[] { };
        }
        /// <summary>
        /// Replaces the whole cached catalog list in one write transaction. All catalog rows are
        /// deleted, the new ones are batch-inserted, and the ROOT/CATALOG status is rewritten as
        /// "F" for a non-empty list or "E" for a null or empty one. Errors are passed to m.Log when
        /// m is set, rolled back and rethrown, and the write connection is released in every case.
        /// </summary>
        public override void InsertCatalogs(CatalogInfo[] catalogs) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    // A failure to begin is wrapped and thrown before the inner try, so no
                    // rollback is attempted for it. The finally block still releases the
                    // connection.
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    // The status and object tables are the two tables this method writes.
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.objectTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // Deleting before inserting keeps the list exact: catalogs that are no longer
                    // reported disappear from the cache.
                    CachedQuery query = this.objectTable.GetCatalogDeleteQuery();
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    // A null or empty list skips the insert entirely but still writes an "E"
                    // status below.
                    if (catalogs != null && catalogs.Length != 0) {
                        // Rows are written only when the connection implements IBatchOperationMgr.
                        // There is no row-by-row fallback in this method.
                        EvdeFen.Sql.SqlParser parser = this.objectTable.GetCatalogInsertParser();
                        if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                            // Parameter names p0 to p3 match the @p0 to @p3 placeholders of the
                            // catalog insert. ObjectType, Version and Edition are literals in that
                            // statement and need no parameter.
                            EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                            EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p1", 16, null);
                            EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                            // The p3 value is taken once here, so every row of this batch gets the
                            // same CreateTime. CheckExpiry later reads it from the first row
                            // returned.
                            EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p3", 6, DateTimeParts.i());
                            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(4);
                            parameters.Add(indexParam);
                            parameters.Add(nameParam);
                            parameters.Add(extraInfoParam);
                            parameters.Add(createTimeParam);
                            EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                            MetadataFormatter formatter = new MetadataFormatter();
                            // The same four parameter objects are reset for each catalog before
                            // AddBatch. Index starts at 1, so catalogs A and B get 1 and 2, and
                            // the select's order by Index returns them in input order.
                            for (int idx = 0; idx < catalogs.Length; idx++) {
                                indexParam.SetValue(1 + idx);
                                nameParam.SetValue(catalogs[idx].GetCatalogName());
                                // ExtraInfo is produced by MetadataFormatter.FormatExtraInfo.
                                // ReadCatalogs turns it back with ParseQuery.
                                extraInfoParam.SetValue(formatter.FormatExtraInfo(catalogs[idx]));
                                batch.AddBatch(null, parser, parameters);
                            }
                            // ClearBatch runs whether or not ExecuteBatch throws, so rows queued
                            // here are not left on a shared write connection for a later batch.
                            try {
                                batch.ExecuteBatch();
                            } finally {
                                batch.ClearBatch();
                            }
                        }
                    }
                    ItemList2<string> subTypes = new ItemList2<string>();
                    subTypes.Add("CATALOG");
                    // The delete and the insert below both use subtype "CATALOG", the key that
                    // GetCatalogs reads.
                    query = this.statusTable.BuildStatusDeleteForTypes(null, null, null, "ROOT", subTypes);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    // Example: five catalogs give "F". Null or an empty array gives "E", which
                    // GetCatalogs turns into an empty result instead of null.
                    string status = (catalogs != null && catalogs.Length != 0) ? "F" : "E";
                    // The insert uses the same ROOT/CATALOG key with null catalog, schema and name
                    // that the delete above removed. The table ends up with exactly one such row.
                    query = this.statusTable.BuildStatusInsert(null, null, null, "ROOT", "CATALOG", status);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert CatalogInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        // Rollback undoes the delete as well as any inserted rows, so the previous
                        // catalog list and its status remain.
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    // Bare throw keeps the original exception and stack trace for the caller.
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Has the same transaction shape as InsertCatalogs, for schema rows. Only the schemas of
        /// the given catalog are deleted first, or every schema row when catalog is null. The
        /// CATALOG/SCHEMA status row is then replaced for that catalog.
        /// </summary>
        public override void InsertSchemas(string catalog, SchemaInfo[] schemas) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    // The status and object tables are passed to rp here too; an rp failure is
                    // ignored as in InsertCatalogs.
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.objectTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // GetSchemaDeleteQuery adds a CatalogName condition only for a non-null
                    // catalog, with the value embedded as a literal.
                    CachedQuery query = this.objectTable.GetSchemaDeleteQuery(catalog);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    if (schemas != null && schemas.Length != 0) {
                        EvdeFen.Sql.SqlParser parser = this.objectTable.GetSchemaInsertParser();
                        if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                            EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                            EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p1", 16, null);
                            EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                            EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                            // One CreateTime value is shared by all rows of this call.
                            EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p4", 6, DateTimeParts.i());
                            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(5);
                            parameters.Add(indexParam);
                            parameters.Add(catalogParam);
                            parameters.Add(nameParam);
                            parameters.Add(extraInfoParam);
                            parameters.Add(createTimeParam);
                            EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                            MetadataFormatter formatter = new MetadataFormatter();
                            for (int idx = 0; idx < schemas.Length; idx++) {
                                // Index restarts at 1 on every call, so rows of different catalogs
                                // can share an Index value.
                                indexParam.SetValue(1 + idx);
                                // Each row takes its catalog from the SchemaInfo itself, not from
                                // the catalog argument used by the delete.
                                catalogParam.SetValue(schemas[idx].GetCatalogName());
                                nameParam.SetValue(schemas[idx].GetSchemaName());
                                extraInfoParam.SetValue(formatter.FormatExtraInfo(schemas[idx]));
                                batch.AddBatch(null, parser, parameters);
                            }
                            try {
                                batch.ExecuteBatch();
                            } finally {
                                batch.ClearBatch();
                            }
                        }
                    }
                    string statusCatalog;
                    // When eo returns true for i and "Schema", the status row is written with a
                    // null catalog, which BuildStatusSelect matches for any catalog. Otherwise the
                    // catalog goes through N first.
                    if (HashUtil.eo(this.i, "Schema")) {
                        statusCatalog = null;
                    } else {
                        statusCatalog = base.N(catalog);
                    }
                    ItemList2<string> subTypes = new ItemList2<string>();
                    subTypes.Add("SCHEMA");
                    // Removes only the CATALOG/SCHEMA row whose Catalog equals statusCatalog
                    // exactly, or is NULL when statusCatalog is null. Schema and Name must be
                    // NULL.
                    query = this.statusTable.BuildStatusDeleteForTypes(statusCatalog, null, null, "CATALOG", subTypes);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    // Example: an empty schema list for a catalog deletes its schema rows and
                    // records "E" for that catalog.
                    string status = (schemas != null && schemas.Length != 0) ? "F" : "E";
                    query = this.statusTable.BuildStatusInsert(statusCatalog, null, null, "CATALOG", "SCHEMA", status);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert CatalogInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Replaces the cached tables that match catalog, schema, optional table name and types in
        /// one transaction. Rows go in through a bulk writer when FO returns one, otherwise through
        /// a parameter batch. Status rows, one per table type, are rewritten only when no single
        /// table name is given; a single-table insert, as done by CacheTable, leaves status
        /// untouched.
        /// </summary>
        public override void InsertTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    // Status and object tables are the ones touched here.
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.objectTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // A null or empty tableTypes adds no Type condition, so table rows of every
                    // type in the scope are deleted.
                    CachedQuery query = this.objectTable.GetTableDeleteQuery(catalog, schema, table, tableTypes);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    if (tables != null && tables.Length != 0) {
                        // H and V are set to 4000 and 1800 on the options passed to FO. A null
                        // writer sends the rows through the batch path below instead.
                        CacheOptions options = new CacheOptions();
                        options.H = 4000;
                        options.V = 1800;
                        BulkCopyWriter writer = connection.FO(options);
                        if (writer != null) {
                            try {
                                // Fe, FJ and Fc are called in that order, with Mh of the
                                // connection, the object table, and the DataTable from
                                // ToTableDataTable. qO runs in finally whether or not they
                                // succeed.
                                writer.Fe(connection.Mh());
                                writer.FJ(this.objectTable.GetTable());
                                writer.Fc(this.objectTable.ToTableDataTable(tables));
                            } finally {
                                writer.qO();
                            }
                        } else {
                            EvdeFen.Sql.SqlParser parser = this.objectTable.GetTableInsertParser();
                            // As in the other writers, rows are only inserted on connections that
                            // implement IBatchOperationMgr.
                            if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                                // p0 to p9 line up with @p0 to @p9 of the table insert.
                                // ObjectType, Version and Edition are literals there.
                                EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                                EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p1", 16, null);
                                EvdeFen.Sql.QueryParameter schemaParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                                EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                                EvdeFen.Sql.QueryParameter typeParam = new EvdeFen.Sql.QueryParameter("p4", 16, null);
                                EvdeFen.Sql.QueryParameter propertiesParam = new EvdeFen.Sql.QueryParameter("p5", 16, null);
                                EvdeFen.Sql.QueryParameter remarkParam = new EvdeFen.Sql.QueryParameter("p6", 16, null);
                                EvdeFen.Sql.QueryParameter hiddenParam = new EvdeFen.Sql.QueryParameter("p7", 3, null);
                                EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p8", 16, null);
                                EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p9", 6, DateTimeParts.i());
                                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(10);
                                parameters.Add(indexParam);
                                parameters.Add(catalogParam);
                                parameters.Add(schemaParam);
                                parameters.Add(nameParam);
                                parameters.Add(typeParam);
                                parameters.Add(propertiesParam);
                                parameters.Add(remarkParam);
                                parameters.Add(hiddenParam);
                                parameters.Add(extraInfoParam);
                                parameters.Add(createTimeParam);
                                EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                                MetadataFormatter formatter = new MetadataFormatter();
                                // Index is 1-based input position, the same value ToTableDataTable
                                // stores on the bulk path. Both paths therefore read back in input
                                // order.
                                for (int idx = 0; idx < tables.Length; idx++) {
                                    indexParam.SetValue(1 + idx);
                                    catalogParam.SetValue(tables[idx].GetCatalogName());
                                    schemaParam.SetValue(tables[idx].GetSchemaName());
                                    nameParam.SetValue(tables[idx].GetTableName());
                                    typeParam.SetValue(tables[idx].GetTableType());
                                    propertiesParam.SetValue(tables[idx].GetProperties());
                                    remarkParam.SetValue(tables[idx].GetRemark());
                                    hiddenParam.SetValue(tables[idx].GetIsHidden());
                                    // ExtraInfo written here is read back through
                                    // MetadataFormatter.ParseQuery in ReadTables.
                                    extraInfoParam.SetValue(formatter.FormatExtraInfo(tables[idx]));
                                    batch.AddBatch(null, parser, parameters);
                                }
                                try {
                                    if (tables.Length != 0) {
                                        batch.ExecuteBatch();
                                    }
                                } finally {
                                    batch.ClearBatch();
                                }
                            }
                        }
                    }
                    // Only a whole-list insert records status, because a status says what is known
                    // about every table of a type in a schema.
                    if (table == null) {
                        string statusCatalog = base.N(catalog);
                        string statusSchema = base.C(schema);
                        // Defaulting the types here matches GetTables, which applies the same
                        // default before it reads status. The rows written and the rows read
                        // therefore use the same type list.
                        if (tableTypes == null) {
                            tableTypes = DefaultTableTypes.H();
                        }
                        ItemList2<string> subTypes = new ItemList2<string>();
                        for (int idx = 0; idx < tableTypes.Length; idx++) {
                            subTypes.Add(tableTypes[idx]);
                        }
                        // All status rows for the listed types in this catalog and schema go in
                        // one delete, with SubType IN (...) for several types or SubType = for
                        // one.
                        query = this.statusTable.BuildStatusDeleteForTypes(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
                        try {
                            query.Execute(connection);
                        } finally {
                            query.Close();
                        }
                        // A null tables array clears the status without writing new rows, so
                        // GetTables returns null for these types afterwards. An empty array writes
                        // "E" for each type.
                        if (tables != null) {
                            // Example: types TABLE and VIEW with three tables write two rows, both
                            // "F", even when all three tables have the same type.
                            string status = (tables.Length != 0) ? "F" : "E";
                            for (int idx = 0; idx < tableTypes.Length; idx++) {
                                query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, null, "SCHEMA", tableTypes[idx], status);
                                try {
                                    query.Execute(connection);
                                } finally {
                                    query.Close();
                                }
                            }
                        }
                    }
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    // Commits the row delete, the inserts and the status rows together.
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert TableInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Replaces the procedure rows for the catalog, schema and optional name in one
        /// transaction. When no single name is given, it also rewrites the SCHEMA/PROCEDURE status
        /// as "F" or "E".
        /// </summary>
        public override void InsertProcedures(string catalog, string schema, string procedure, SpInfo[] procedures) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.objectTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // Names are embedded as literals, and each null argument drops its condition.
                    // A null procedure therefore replaces every procedure row in the scope.
                    CachedQuery query = this.objectTable.GetProcedureDeleteQuery(catalog, schema, procedure);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    if (procedures != null && procedures.Length != 0) {
                        EvdeFen.Sql.SqlParser parser = this.objectTable.GetProcedureInsertParser();
                        if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                            // p0 to p7 line up with @p0 to @p7 of the procedure insert.
                            // ObjectType, Version and Edition are literals in that statement.
                            EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                            EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p1", 16, null);
                            EvdeFen.Sql.QueryParameter schemaParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                            EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                            EvdeFen.Sql.QueryParameter typeParam = new EvdeFen.Sql.QueryParameter("p4", 16, null);
                            EvdeFen.Sql.QueryParameter descriptionParam = new EvdeFen.Sql.QueryParameter("p5", 16, null);
                            EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p6", 16, null);
                            EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p7", 6, DateTimeParts.i());
                            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(10);
                            parameters.Add(indexParam);
                            parameters.Add(catalogParam);
                            parameters.Add(schemaParam);
                            parameters.Add(nameParam);
                            parameters.Add(typeParam);
                            parameters.Add(descriptionParam);
                            parameters.Add(extraInfoParam);
                            parameters.Add(createTimeParam);
                            EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                            MetadataFormatter formatter = new MetadataFormatter();
                            // Index is 1-based input position, which ReadProcedures returns in
                            // order through the select's order by Index.
                            for (int idx = 0; idx < procedures.Length; idx++) {
                                indexParam.SetValue(1 + idx);
                                catalogParam.SetValue(procedures[idx].GetCatalogName());
                                schemaParam.SetValue(procedures[idx].GetSchemaName());
                                nameParam.SetValue(procedures[idx].GetProcedureName());
                                typeParam.SetValue(procedures[idx].GetProcedureType());
                                descriptionParam.SetValue(procedures[idx].GetDescription());
                                extraInfoParam.SetValue(formatter.FormatExtraInfo(procedures[idx]));
                                batch.AddBatch(null, parser, parameters);
                            }
                            try {
                                batch.ExecuteBatch();
                            } finally {
                                batch.ClearBatch();
                            }
                        }
                    }
                    // A single-name insert updates rows only. The schema-wide status stays as it
                    // was.
                    if (procedure == null) {
                        string statusCatalog;
                        string statusSchema;
                        // When eo returns true for i and "Procedures", the status row is written
                        // without catalog or schema. That is the row GetGlobalStatus reads for
                        // "Procedures".
                        if (HashUtil.eo(this.i, "Procedures")) {
                            statusCatalog = null;
                            statusSchema = null;
                        } else {
                            statusCatalog = base.N(catalog);
                            statusSchema = base.C(schema);
                        }
                        ItemList2<string> subTypes = new ItemList2<string>();
                        subTypes.Add("PROCEDURE");
                        query = this.statusTable.BuildStatusDeleteForTypes(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
                        try {
                            query.Execute(connection);
                        } finally {
                            query.Close();
                        }
                        // Example: a null list and an empty list both give "E", so GetProcedures
                        // returns an empty array for this schema afterwards.
                        string status = (procedures != null && procedures.Length != 0) ? "F" : "E";
                        query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, null, "SCHEMA", "PROCEDURE", status);
                        try {
                            query.Execute(connection);
                        } finally {
                            query.Close();
                        }
                    }
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert TableInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Function counterpart of InsertProcedures. WriteFunctions handles the rows and
        /// WriteFunctionStatus the SCHEMA/FUNCTION status, both on the same transaction, so they
        /// commit or roll back together.
        /// </summary>
        public override void InsertRoutines(string catalog, string schema, string function, SpInfo[] functions) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.objectTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // Rows come first, then status. A failure in either reaches the catch below
                    // and rolls back both.
                    this.WriteFunctions(connection, catalog, schema, function, functions);
                    this.WriteFunctionStatus(connection, catalog, schema, function, functions);
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert TableInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Runs WriteColumns inside one write transaction after passing the status and column
        /// tables to rp. Commit, rollback and release follow the pattern of the other Insert
        /// methods.
        /// </summary>
        public override void InsertColumns(string catalog, string schema, string table, ColumnInfo[] columns) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    // The column table replaces the object table as the second table handed to rp.
                    lockedTables.Add(this.columnTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // WriteColumns handles delete, insert and status in one call. DeleteMetadata
                    // reuses it with a null list to clear a table's columns.
                    this.WriteColumns(connection, catalog, schema, table, columns);
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert ColumnInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Replaces the parameter rows of a procedure and updates its PROCEDURE/PROCEDUREPARAMETERS
        /// status in one transaction. The status row is either global or scoped to this procedure.
        /// </summary>
        public override void InsertProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameterInfos) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.procedureParameterTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // Deletes parameter rows with literal filters for each non-null name. A null
                    // procedure clears the parameters of every procedure in the scope.
                    CachedQuery query = this.procedureParameterTable.GetProcedureParameterDeleteQuery(catalog, schema, procedure);
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    if (parameterInfos != null && parameterInfos.Length != 0) {
                        EvdeFen.Sql.SqlParser parser = this.procedureParameterTable.GetProcedureParameterInsertParser();
                        if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                            // p0 to p17 follow the column order of the parameter insert, from
                            // Index through CreateTime. Version and Edition are literals there.
                            EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                            EvdeFen.Sql.QueryParameter ordinalParam = new EvdeFen.Sql.QueryParameter("p1", 11, null);
                            EvdeFen.Sql.QueryParameter idParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                            EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                            EvdeFen.Sql.QueryParameter schemaParam = new EvdeFen.Sql.QueryParameter("p4", 16, null);
                            EvdeFen.Sql.QueryParameter procedureParam = new EvdeFen.Sql.QueryParameter("p5", 16, null);
                            EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p6", 16, null);
                            EvdeFen.Sql.QueryParameter paramTypeParam = new EvdeFen.Sql.QueryParameter("p7", 11, null);
                            EvdeFen.Sql.QueryParameter dataTypeParam = new EvdeFen.Sql.QueryParameter("p8", 11, null);
                            EvdeFen.Sql.QueryParameter columnSizeParam = new EvdeFen.Sql.QueryParameter("p9", 11, null);
                            EvdeFen.Sql.QueryParameter precisionParam = new EvdeFen.Sql.QueryParameter("p10", 11, null);
                            EvdeFen.Sql.QueryParameter scaleParam = new EvdeFen.Sql.QueryParameter("p11", 11, null);
                            EvdeFen.Sql.QueryParameter nullableParam = new EvdeFen.Sql.QueryParameter("p12", 3, null);
                            EvdeFen.Sql.QueryParameter requiredParam = new EvdeFen.Sql.QueryParameter("p13", 3, null);
                            EvdeFen.Sql.QueryParameter dataTypeNameParam = new EvdeFen.Sql.QueryParameter("p14", 16, null);
                            EvdeFen.Sql.QueryParameter descriptionParam = new EvdeFen.Sql.QueryParameter("p15", 16, null);
                            EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p16", 16, null);
                            EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p17", 6, DateTimeParts.i());
                            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(18);
                            parameters.Add(indexParam);
                            parameters.Add(ordinalParam);
                            parameters.Add(idParam);
                            parameters.Add(catalogParam);
                            parameters.Add(schemaParam);
                            parameters.Add(procedureParam);
                            parameters.Add(nameParam);
                            parameters.Add(paramTypeParam);
                            parameters.Add(dataTypeParam);
                            parameters.Add(columnSizeParam);
                            parameters.Add(precisionParam);
                            parameters.Add(scaleParam);
                            parameters.Add(nullableParam);
                            parameters.Add(requiredParam);
                            parameters.Add(dataTypeNameParam);
                            parameters.Add(descriptionParam);
                            parameters.Add(extraInfoParam);
                            parameters.Add(createTimeParam);
                            EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                            MetadataFormatter formatter = new MetadataFormatter();
                            for (int idx = 0; idx < parameterInfos.Length; idx++) {
                                SpParameterInfo parameterInfo = parameterInfos[idx];
                                // Index is 1-based input position, the column the parameter select
                                // orders by, so reads return parameters in the order given here.
                                indexParam.SetValue(1 + idx);
                                ordinalParam.SetValue(parameterInfo.GetOrdinal());
                                idParam.SetValue(parameterInfo.GetId());
                                catalogParam.SetValue(parameterInfo.GetCatalogName());
                                schemaParam.SetValue(parameterInfo.GetSchemaName());
                                procedureParam.SetValue(parameterInfo.GetProcedureName());
                                nameParam.SetValue(parameterInfo.GetParameterName());
                                paramTypeParam.SetValue(parameterInfo.GetParamType());
                                dataTypeParam.SetValue(parameterInfo.GetDataType());
                                columnSizeParam.SetValue(parameterInfo.GetColumnSize());
                                precisionParam.SetValue(parameterInfo.GetPrecision());
                                scaleParam.SetValue(parameterInfo.GetScale());
                                nullableParam.SetValue(parameterInfo.GetIsNullable());
                                requiredParam.SetValue(parameterInfo.GetIsRequired());
                                dataTypeNameParam.SetValue(parameterInfo.GetDataTypeName());
                                descriptionParam.SetValue(parameterInfo.GetDescription());
                                extraInfoParam.SetValue(formatter.FormatExtraInfo(parameterInfo));
                                batch.AddBatch(null, parser, parameters);
                            }
                            try {
                                batch.ExecuteBatch();
                            } finally {
                                batch.ClearBatch();
                            }
                        }
                    }
                    // catalog and schema go through N and C for the status rows, as
                    // GetProcedureParameters applies them before its own lookup.
                    string statusCatalog = base.N(catalog);
                    string statusSchema = base.C(schema);
                    // eo with "SPParameters" decides the shape of the status row for both the
                    // delete and the "E" insert. It has no catalog, schema and name when true, and
                    // is scoped to this procedure otherwise.
                    bool globalStatus = HashUtil.eo(this.i, "SPParameters");
                    if (globalStatus) {
                        query = this.statusTable.BuildStatusDelete(null, null, null, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
                    } else {
                        query = this.statusTable.BuildStatusDelete(statusCatalog, statusSchema, procedure, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
                    }
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    // An "E" row is built only for an empty, non-null list. No "F" row is written,
                    // because GetProcedureParameters returns non-empty lists from their rows
                    // before it reads any status.
                    if (parameterInfos != null && parameterInfos.Length == 0) {
                        if (globalStatus) {
                            query = this.statusTable.BuildStatusInsert(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                        } else {
                            query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                        }
                    }
                    try {
                        query.Execute(connection);
                    } finally {
                        query.Close();
                    }
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert SpParameterInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Function counterpart of InsertProcedureParameters. WriteFunctionParameters and
        /// WriteFunctionParameterStatus run on one transaction, after the status and
        /// function-parameter tables are passed to rp.
        /// </summary>
        public override void InsertFunctionParameters(string catalog, string schema, string function, SpParameterInfo[] parameterInfos) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.functionParameterTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // Rows are replaced before the status, matching the order InsertRoutines uses
                    // for function rows.
                    this.WriteFunctionParameters(connection, catalog, schema, function, parameterInfos);
                    this.WriteFunctionParameterStatus(connection, catalog, schema, function, parameterInfos);
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert SpParameterInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Runs WriteIndexes inside one write transaction, with the same rp, Me, commit, rollback
        /// and release steps as the other Insert methods.
        /// </summary>
        public override void InsertIndexes(string catalog, string schema, string table, IndexInfo[] indexes) {
            CacheConnection connection = this.GetWriteConnection();
            try {
                try {
                    connection.BeginTransaction();
                } catch (System.Exception ex) {
                    throw new ConnectorException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.CJ(ex), ex);
                }
                try {
                    ItemList2<EvdeFen.Sql.SqlTable> lockedTables = new ItemList2<EvdeFen.Sql.SqlTable>();
                    lockedTables.Add(this.statusTable.GetTable());
                    lockedTables.Add(this.indexTable.GetTable());
                    try {
                        ((ChangeCaptureAccess)((object)connection)).rp(lockedTables, ChangeCaptureAccess.anu);
                    } catch (System.Exception) {
                    }
                    // WriteIndexes deletes the table's index rows, inserts the new ones and
                    // updates the scoped TABLE/INDEX status.
                    this.WriteIndexes(connection, catalog, schema, table, indexes);
                    try {
                        ((ChangeCaptureAccess)((object)connection)).Me();
                    } catch (System.Exception) {
                    }
                    connection.CommitTransaction();
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while insert IndexInfo into the cache database. " + StringUtil.CJ(ex), new object[] { });
                    }
                    try {
                        connection.RollbackTransaction();
                    } catch (System.Exception) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), "Error while rollback transaction. " + StringUtil.CJ(ex), new object[] { });
                        }
                    }
                    throw ;
                }
            } finally {
                this.ReleaseWriteConnection(connection);
            }
        }
        /// <summary>
        /// Primary and foreign keys are not stored. Both calls accept any input and do nothing,
        /// matching the readers above that return empty arrays.
        /// </summary>
        public override void InsertPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] primaryKeys) { }
        public override void InsertForeignKeys(string catalog, string schema, string table, int keyType, ForeignKeyInfo[] foreignKeys) { }
        /// <summary>
        /// Returns Bounds.Zero whatever the cache holds. Expiry is checked instead, row by row,
        /// through CheckExpiry in the table helpers.
        /// </summary>
        public override long GetCacheTimestamp() {
            return Bounds.Zero;
        }
        /// <summary>
        /// Returns what CreateValue of the lock holder gives for the four keys. The holder is
        /// fetched from referenceCache once, with the storageKey of that moment. The connection
        /// getters and CloseConnections lock on the object returned for ROOT.
        /// </summary>
        public override object GetCached(string catalog, string schema, string name, string type) {
            if (this.lockHolder == null) {
                this.lockHolder = referenceCache.Acquire(this.storageKey);
            }
            return this.lockHolder.CreateValue(catalog, schema, name, type);
        }
        /// <summary>
        /// Uses the same lazy holder setup as GetCached but returns CreateValueAlt of the holder
        /// for the four keys.
        /// </summary>
        public override object PutCached(string catalog, string schema, string name, string type) {
            if (this.lockHolder == null) {
                this.lockHolder = referenceCache.Acquire(this.storageKey);
            }
            return this.lockHolder.CreateValueAlt(catalog, schema, name, type);
        }
        /// <summary>
        /// Stores one table unless it is already cached. The lookup names the table and its single
        /// type, so GetTables finds the row even when the schema has no status. InsertTables then
        /// runs with the table name set, which writes the row but no status.
        /// </summary>
        public override void CacheTable(TableInfo table) {
            TableInfo[] cached = this.GetTables(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName(), new string[] { table.GetTableType() });
            if (cached != null && cached.Length != 0) {
                return;
            }
            // The delete inside InsertTables is narrowed to this catalog, schema, name and type,
            // so other cached tables are kept.
            this.InsertTables(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName(), new string[] { table.GetTableType() }, new TableInfo[] { table });
        }
        /// <summary>
        /// Stores columns for a table only when GetColumns returns null or an empty array. An "E"
        /// status yields an empty array, so a table recorded as having no columns is written again
        /// with the given list.
        /// </summary>
        public override void CacheColumns(EvdeFen.Sql.SqlTable table, ColumnInfo[] columns) {
            ColumnInfo[] cached = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            if (cached != null && cached.Length != 0) {
                return;
            }
            this.InsertColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), columns);
        }
        /// <summary>
        /// Folds the status of one more table type into the running result. A null next status
        /// yields null, which makes GetTables stop and treat the list as unknown. "F" from any type
        /// wins, and "E" is taken only as the first value; any other value keeps the current
        /// result, so "X" as the first status gives null.
        /// </summary>
        private static string MergeStatus(string current, string next) {
            if (next == null) {
                return null;
            }
            // The current value is null only at the first step, because GetTables stops merging
            // as soon as a step returns null.
            if (next.Equals("E") && current == null) {
                return "E";
            }
            if (next.Equals("F")) {
                return "F";
            }
            return current;
        }
        /// <summary>
        /// Replaces the cached column rows of one table on the caller's open transaction and
        /// updates the TABLE/COLUMNS status. Rows go through a bulk writer when FO returns one,
        /// otherwise through a parameter batch, and a null list only deletes. DeleteMetadata and
        /// InsertColumns both rely on it, so a change to its status rules affects both.
        /// </summary>
        private void WriteColumns(CacheConnection connection, string catalog, string schema, string table, ColumnInfo[] columns) {
            // The delete uses catalog, schema and table as passed, adding a literal condition for
            // each non-null value. A null table removes the columns of every table in the scope.
            CachedQuery query = this.columnTable.GetColumnDeleteQuery(catalog, schema, table);
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            if (columns != null && columns.Length != 0) {
                // These are the same writer options as the table path in InsertTables.
                // ToColumnDataTable supplies the rows.
                CacheOptions options = new CacheOptions();
                options.H = 4000;
                options.V = 1800;
                BulkCopyWriter writer = connection.FO(options);
                if (writer != null) {
                    try {
                        writer.Fe(connection.Mh());
                        writer.FJ(this.columnTable.GetTable());
                        writer.Fc(this.columnTable.ToColumnDataTable(columns));
                    } finally {
                        writer.qO();
                    }
                } else {
                    EvdeFen.Sql.SqlParser parser = this.columnTable.GetColumnInsertParser();
                    if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                        // p0 to p20 follow the insert column order from Ordinal through
                        // CreateTime. Index, DataTypeName and TableType are not in the insert and
                        // get no value from this path.
                        EvdeFen.Sql.QueryParameter ordinalParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                        EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p1", 16, null);
                        EvdeFen.Sql.QueryParameter schemaParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                        EvdeFen.Sql.QueryParameter tableParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                        EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p4", 16, null);
                        EvdeFen.Sql.QueryParameter columnSizeParam = new EvdeFen.Sql.QueryParameter("p5", 11, null);
                        EvdeFen.Sql.QueryParameter precisionParam = new EvdeFen.Sql.QueryParameter("p6", 11, null);
                        EvdeFen.Sql.QueryParameter scaleParam = new EvdeFen.Sql.QueryParameter("p7", 11, null);
                        EvdeFen.Sql.QueryParameter dataTypeParam = new EvdeFen.Sql.QueryParameter("p8", 11, null);
                        EvdeFen.Sql.QueryParameter binaryDataTypeParam = new EvdeFen.Sql.QueryParameter("p9", 11, null);
                        EvdeFen.Sql.QueryParameter dbGeneratedParam = new EvdeFen.Sql.QueryParameter("p10", 3, null);
                        EvdeFen.Sql.QueryParameter ownedByDbParam = new EvdeFen.Sql.QueryParameter("p11", 3, null);
                        EvdeFen.Sql.QueryParameter hiddenParam = new EvdeFen.Sql.QueryParameter("p12", 3, null);
                        EvdeFen.Sql.QueryParameter nullableParam = new EvdeFen.Sql.QueryParameter("p13", 3, null);
                        EvdeFen.Sql.QueryParameter readonlyParam = new EvdeFen.Sql.QueryParameter("p14", 3, null);
                        EvdeFen.Sql.QueryParameter keyParam = new EvdeFen.Sql.QueryParameter("p15", 3, null);
                        EvdeFen.Sql.QueryParameter autoIncrementParam = new EvdeFen.Sql.QueryParameter("p16", 3, null);
                        EvdeFen.Sql.QueryParameter descriptionParam = new EvdeFen.Sql.QueryParameter("p17", 16, null);
                        EvdeFen.Sql.QueryParameter referenceParam = new EvdeFen.Sql.QueryParameter("p18", 16, null);
                        EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p19", 16, null);
                        EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p20", 6, DateTimeParts.i());
                        EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(21);
                        parameters.Add(ordinalParam);
                        parameters.Add(catalogParam);
                        parameters.Add(schemaParam);
                        parameters.Add(tableParam);
                        parameters.Add(nameParam);
                        parameters.Add(columnSizeParam);
                        parameters.Add(precisionParam);
                        parameters.Add(scaleParam);
                        parameters.Add(dataTypeParam);
                        parameters.Add(binaryDataTypeParam);
                        parameters.Add(dbGeneratedParam);
                        parameters.Add(ownedByDbParam);
                        parameters.Add(hiddenParam);
                        parameters.Add(nullableParam);
                        parameters.Add(readonlyParam);
                        parameters.Add(keyParam);
                        parameters.Add(autoIncrementParam);
                        parameters.Add(descriptionParam);
                        parameters.Add(referenceParam);
                        parameters.Add(extraInfoParam);
                        parameters.Add(createTimeParam);
                        EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                        MetadataFormatter formatter = new MetadataFormatter();
                        for (int idx = 0; idx < columns.Length; idx++) {
                            ColumnInfo column = columns[idx];
                            // No running Index is set here. Ordinal comes from each ColumnInfo,
                            // and the column select has no order columns, so the read order is
                            // whatever the database returns.
                            ordinalParam.SetValue(column.GetOrdinal());
                            catalogParam.SetValue(column.GetCatalogName());
                            schemaParam.SetValue(column.GetSchemaName());
                            tableParam.SetValue(column.GetTableName());
                            nameParam.SetValue(column.GetColumnName());
                            columnSizeParam.SetValue(column.GetColumnSize());
                            precisionParam.SetValue(column.GetPrecision());
                            scaleParam.SetValue(column.GetScale());
                            dataTypeParam.SetValue(column.GetDataType());
                            binaryDataTypeParam.SetValue(column.GetBinaryDataType());
                            dbGeneratedParam.SetValue(column.GetIsDbGenerated());
                            ownedByDbParam.SetValue(column.GetIsOwnedByDB());
                            hiddenParam.SetValue(column.GetIsHidden());
                            nullableParam.SetValue(column.GetIsNullable());
                            readonlyParam.SetValue(column.GetIsReadonly());
                            keyParam.SetValue(column.GetIsKey());
                            autoIncrementParam.SetValue(column.GetIsAutoIncrement());
                            descriptionParam.SetValue(column.GetDescription());
                            referenceParam.SetValue(column.GetReference());
                            extraInfoParam.SetValue(formatter.FormatExtraInfo(column));
                            batch.AddBatch(null, parser, parameters);
                        }
                        try {
                            batch.ExecuteBatch();
                        } finally {
                            batch.ClearBatch();
                        }
                    }
                }
            }
            string statusCatalog = base.N(catalog);
            string statusSchema = base.C(schema);
            // eo with "Columns" picks the shape of the status row. When true, the delete targets
            // the TABLE/COLUMNS row that has no catalog, schema or name; otherwise it targets this
            // table's row.
            bool globalStatus = HashUtil.eo(this.i, "Columns");
            if (globalStatus) {
                query = this.statusTable.BuildStatusDelete(null, null, null, "TABLE", new string[] { "COLUMNS" });
            } else {
                query = this.statusTable.BuildStatusDelete(statusCatalog, statusSchema, table, "TABLE", new string[] { "COLUMNS" });
            }
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            // Outcomes: global and non-empty writes a global "F"; global and empty ends with the
            // scoped "E", because the assignment below replaces the global query. Non-global and
            // empty writes the scoped "E". Non-global and non-empty, or a null list, writes
            // nothing.
            query = null;
            if (globalStatus && columns != null) {
                if (columns.Length == 0) {
                    query = this.statusTable.BuildStatusInsert(null, null, null, "TABLE", "COLUMNS", "E");
                } else if (columns.Length != 0) {
                    query = this.statusTable.BuildStatusInsert(null, null, null, "TABLE", "COLUMNS", "F");
                }
            }
            if (columns != null && columns.Length == 0) {
                query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, table, "TABLE", "COLUMNS", "E");
            }
            // query is still null when no status is to be written, and this guard then skips the
            // insert.
            if (query != null) {
                try {
                    query.Execute(connection);
                } finally {
                    query.Close();
                }
            }
        }
        /// <summary>
        /// Replaces the cached index rows of one table on the caller's transaction and updates its
        /// scoped TABLE/INDEX status. It writes "E" only for an empty, non-null list. Unlike
        /// WriteColumns, it has no bulk writer path and no global status variant.
        /// </summary>
        private void WriteIndexes(CacheConnection connection, string catalog, string schema, string table, IndexInfo[] indexes) {
            // IndexTable inherits GetColumnDeleteQuery, so this filters by CatalogName, SchemaName
            // and TableName on the index table.
            CachedQuery query = this.indexTable.GetColumnDeleteQuery(catalog, schema, table);
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            if (indexes != null && indexes.Length != 0) {
                EvdeFen.Sql.SqlParser parser = this.indexTable.GetColumnInsertParser();
                if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                    // Parameters are addressed by position through Get: 0 Index, 1 Ordinal, 2 to 6
                    // the catalog, schema, table, column and index names, 7 sort order, 8 and 9
                    // the unique and primary flags, 10 type, 11 ExtraInfo and 12 CreateTime. These
                    // match @p0 to @p12 of the index insert.
                    EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(13);
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p0", 11, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p1", 11, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p2", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p3", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p4", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p5", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p6", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p7", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p8", 3, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p9", 3, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p10", 11, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p11", 16, null));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p12", 6, DateTimeParts.i()));
                    EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                    MetadataFormatter formatter = new MetadataFormatter();
                    for (int idx = 0; idx < indexes.Length; idx++) {
                        IndexInfo index = indexes[idx];
                        // Index is set to idx itself, so the first index row of a table is stored
                        // with 0. The order by Index on read still keeps the input order.
                        parameters.Get(0).SetValue(idx);
                        parameters.Get(1).SetValue(index.GetOrdinal());
                        parameters.Get(2).SetValue(index.GetCatalogName());
                        parameters.Get(3).SetValue(index.GetSchemaName());
                        parameters.Get(4).SetValue(index.GetTableName());
                        parameters.Get(5).SetValue(index.GetColumnName());
                        parameters.Get(6).SetValue(index.GetIndexName());
                        parameters.Get(7).SetValue(index.GetSortOrder());
                        parameters.Get(8).SetValue(index.GetIsUnique());
                        parameters.Get(9).SetValue(index.GetIsprimary());
                        parameters.Get(10).SetValue(index.GetType());
                        parameters.Get(11).SetValue(formatter.FormatExtraInfo(index));
                        batch.AddBatch(null, parser, parameters);
                    }
                    try {
                        batch.ExecuteBatch();
                    } finally {
                        batch.ClearBatch();
                    }
                }
            }
            string statusCatalog = base.N(catalog);
            string statusSchema = base.C(schema);
            // The status delete always targets the scoped row. A status row without catalog,
            // schema or name is not removed here.
            query = this.statusTable.BuildStatusDelete(statusCatalog, statusSchema, table, "TABLE", new string[] { "INDEX" });
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            if (indexes != null && indexes.Length == 0) {
                query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, table, "TABLE", "INDEX", "E");
                try {
                    query.Execute(connection);
                } finally {
                    query.Close();
                }
            }
        }
        /// <summary>
        /// Sets the expiry on every table helper, probes each table for columns through dataAccess,
        /// and creates the tables that returned none or failed, all in one write transaction. A
        /// probe failure is passed to m.Log as a warning and counts as missing. If creation fails,
        /// the transaction is rolled back and a ProviderException carrying the cause is thrown.
        /// </summary>
        private void EnsureTables(IDataAccess dataAccess, MetadataTable[] tables) {
            long expiry = 0;
            // DbCacheExpireTime is read in minutes and turned into milliseconds, so 30 gives 30 *
            // 60 * 1000 = 1,800,000. Zero or a negative value leaves expiry at 0, which
            // CheckExpiry treats as no expiry.
            long expireMinutes = this.i.GetIntProperty("DbCacheExpireTime", 0);
            if (expireMinutes > 0) {
                expiry = expireMinutes * 60 * 1000;
            }
            ItemList2<MetadataTable> missing = new ItemList2<MetadataTable>();
            for (int idx = 0; idx < tables.Length; idx++) {
                bool exists = false;
                MetadataTable metadataTable = tables[idx];
                try {
                    // The expiry is set before the probe, so it applies even when the probe throws
                    // and the table is recreated.
                    metadataTable.SetExpiry(expiry);
                    ColumnInfo[] columns = dataAccess.GetColumns(metadataTable.GetTable().GetCatalog(), metadataTable.GetTable().GetSchema(), metadataTable.GetTable().GetName(), null);
                    // A table counts as present only when the probe returns at least one column.
                    // Null or an empty array both mark it missing.
                    exists = columns != null && columns.Length != 0;
                } catch (System.Exception ex) {
                    if (this.m != null) {
                        this.m.Log(2, (LogModules.U).C("DbMetadataStorage"), "Warning. It\'s unable to find the table " + metadataTable.GetTable().GetFullName() + ". \r\n" + StringUtil.CJ(ex), new object[] { });
                    }
                }
                if (!exists) {
                    missing.Add(metadataTable);
                }
            }
            // missing is created above and is never null, so this block opens the write connection
            // and commits a transaction even when every table exists and the loop runs no times.
            if (missing != null) {
                CacheConnection connection = this.GetWriteConnection();
                try {
                    try {
                        connection.BeginTransaction();
                    } catch (System.Exception ex) {
                        throw new ProviderException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.CJ(ex), ex);
                    }
                    try {
                        // Each missing table is created in the order CreateTables passed it. A
                        // failure on any create sends control to the catch, which rolls back and
                        // wraps the error.
                        for (int idx = 0; idx < missing.Ux(); idx++) {
                            CachedQuery query = missing.VI(idx).GetCreateQuery();
                            try {
                                query.Execute(connection);
                            } finally {
                                query.Close();
                            }
                        }
                        connection.CommitTransaction();
                    } catch (System.Exception ex) {
                        if (this.m != null) {
                            this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), StringUtil.CJ(ex), new object[] { });
                        }
                        try {
                            connection.RollbackTransaction();
                        } catch (System.Exception) {
                            if (this.m != null) {
                                this.m.Log(1, (LogModules.U).C("DbMetadataStorage"), StringUtil.CJ(ex), new object[] { });
                            }
                        }
                        // The rethrown ProviderException carries CJ of the cause in its message
                        // and the cause as inner exception. CreateTables lets it propagate.
                        throw new ProviderException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.CJ(ex), ex);
                    }
                } finally {
                    this.ReleaseWriteConnection(connection);
                }
            }
        }
        /// <summary>
        /// Returns the Status value of the first row matched by BuildStatusSelect, or null when no
        /// row matches or the value is null. The select also matches rows whose Catalog, Schema or
        /// Name is NULL, so a broader row can answer a scoped lookup. The select has no ORDER BY,
        /// so when several rows match, the row order the database returns decides.
        /// </summary>
        private string GetStatus(CacheConnection connection, string catalog, string schema, string name, string type, string subType) {
            CachedQuery query = this.statusTable.BuildStatusSelect(catalog, schema, name, type, subType);
            try {
                IResultSet resultSet = query.Execute(connection);
                if (resultSet.Next()) {
                    // The result is cast to string. Only the first row is read, and any further
                    // matching rows are ignored.
                    string status = (string)(resultSet.GetValue(0, 16));
                    if (status != null) {
                        return status;
                    }
                }
            } finally {
                query.Close();
            }
            return null;
        }
        /// <summary>
        /// Maps a kind name to its fixed Type and SubType and reads the status row whose Catalog,
        /// Schema and Name are all NULL. "Tables" takes its subtype from the subType argument. An
        /// unknown kind throws System.Exception before any query runs.
        /// </summary>
        private string GetGlobalStatus(CacheConnection connection, string kind, string subType, string unused) {
            CachedQuery query;
            if (kind.Equals("Catalogs")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "ROOT", "CATALOG");
            }
            else if (kind.Equals("Schemas")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "CATALOG", "SCHEMA");
            } else if (kind.Equals("Tables")) {
                // Only this kind uses the subType argument, since table status rows carry the
                // table type as their subtype.
                query = this.statusTable.BuildStatusSelect(null, null, null, "SCHEMA", subType);
            } else if (kind.Equals("Columns")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "TABLE", "COLUMNS");
            } else if (kind.Equals("Procedures")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "SCHEMA", "PROCEDURE");
            } else if (kind.Equals("SPParameters")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
            } else if (kind.Equals("Functions")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "SCHEMA", "FUNCTION");
            } else if (kind.Equals("Indexes")) {
                query = this.statusTable.BuildStatusSelect(null, null, null, "TABLE", "INDEX");
            } else {
                throw new System.Exception("Unsupported.");
            }
            try {
                IResultSet resultSet = query.Execute(connection);
                if (resultSet.Next()) {
                    string status = (string)(resultSet.GetValue(0, 16));
                    if (status != null) {
                        return status;
                    }
                }
            } finally {
                query.Close();
            }
            return null;
        }
        private void WriteFunctions(CacheConnection connection, string catalog, string schema, string function, SpInfo[] functions) {
            CachedQuery query = this.objectTable.GetFunctionDeleteQuery(catalog, schema, function);
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            // A null or empty list only deletes. The status written afterwards is then "E".
            if (functions != null && functions.Length != 0) {
                EvdeFen.Sql.SqlParser parser = this.objectTable.GetFunctionInsertParser();
                if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                    EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                    EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p1", 16, null);
                    EvdeFen.Sql.QueryParameter schemaParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                    EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                    EvdeFen.Sql.QueryParameter typeParam = new EvdeFen.Sql.QueryParameter("p4", 16, null);
                    EvdeFen.Sql.QueryParameter descriptionParam = new EvdeFen.Sql.QueryParameter("p5", 16, null);
                    EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p6", 16, null);
                    // One CreateTime for every row in this call, read later by CheckExpiry from
                    // the first row returned.
                    EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p7", 6, DateTimeParts.i());
                    EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(10);
                    parameters.Add(indexParam);
                    parameters.Add(catalogParam);
                    parameters.Add(schemaParam);
                    parameters.Add(nameParam);
                    parameters.Add(typeParam);
                    parameters.Add(descriptionParam);
                    parameters.Add(extraInfoParam);
                    parameters.Add(createTimeParam);
                    EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                    MetadataFormatter formatter = new MetadataFormatter();
                    for (int idx = 0; idx < functions.Length; idx++) {
                        indexParam.SetValue(1 + idx);
                        catalogParam.SetValue(functions[idx].GetCatalogName());
                        schemaParam.SetValue(functions[idx].GetSchemaName());
                        nameParam.SetValue(functions[idx].GetProcedureName());
                        typeParam.SetValue(functions[idx].GetProcedureType());
                        descriptionParam.SetValue(functions[idx].GetDescription());
                        extraInfoParam.SetValue(formatter.FormatExtraInfo(functions[idx]));
                        batch.AddBatch(null, parser, parameters);
                    }
                    try {
                        batch.ExecuteBatch();
                    } finally {
                        batch.ClearBatch();
                    }
                }
            }
        }
        /// <summary>
        /// Computes "F" for a non-empty list and "E" for a null or empty one, and writes it only
        /// when no single function name was given, replacing the SCHEMA/FUNCTION row. With eo true
        /// for "Functions", the row has no catalog or schema, matching what GetFunctions reads
        /// through GetGlobalStatus.
        /// </summary>
        private void WriteFunctionStatus(CacheConnection connection, string catalog, string schema, string function, SpInfo[] functions) {
            string status = (functions != null && functions.Length != 0) ? "F" : "E";
            if (function == null) {
                CachedQuery query;
                string statusCatalog;
                string statusSchema;
                if (HashUtil.eo(this.i, "Functions")) {
                    statusCatalog = null;
                    statusSchema = null;
                } else {
                    statusCatalog = base.N(catalog);
                    statusSchema = base.C(schema);
                }
                ItemList2<string> subTypes = new ItemList2<string>();
                subTypes.Add("FUNCTION");
                // Deletes the existing row for the same key first, so exactly one SCHEMA/FUNCTION
                // row remains for this scope after the insert.
                query = this.statusTable.BuildStatusDeleteForTypes(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
                try {
                    query.Execute(connection);
                } finally {
                    query.Close();
                }
                query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, null, "SCHEMA", "FUNCTION", status);
                try {
                    query.Execute(connection);
                } finally {
                    query.Close();
                }
            }
        }
        /// <summary>
        /// Deletes the parameter rows of the function and batch-inserts the new ones. FunctionName
        /// is filled from GetProcedureName of each SpParameterInfo. The status row is handled
        /// afterwards by WriteFunctionParameterStatus.
        /// </summary>
        private void WriteFunctionParameters(CacheConnection connection, string catalog, string schema, string function, SpParameterInfo[] parameterInfos) {
            CachedQuery query = this.functionParameterTable.GetFunctionParameterDeleteQuery(catalog, schema, function);
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            if (parameterInfos != null && parameterInfos.Length != 0) {
                EvdeFen.Sql.SqlParser parser = this.functionParameterTable.GetFunctionParameterInsertParser();
                if (connection is EvdeFen.Sql.IBatchOperationMgr) {
                    // p0 to p17 follow the function-parameter insert from Index through
                    // CreateTime. Version and Edition are literals in the statement.
                    EvdeFen.Sql.QueryParameter indexParam = new EvdeFen.Sql.QueryParameter("p0", 11, null);
                    EvdeFen.Sql.QueryParameter ordinalParam = new EvdeFen.Sql.QueryParameter("p1", 11, null);
                    EvdeFen.Sql.QueryParameter idParam = new EvdeFen.Sql.QueryParameter("p2", 16, null);
                    EvdeFen.Sql.QueryParameter catalogParam = new EvdeFen.Sql.QueryParameter("p3", 16, null);
                    EvdeFen.Sql.QueryParameter schemaParam = new EvdeFen.Sql.QueryParameter("p4", 16, null);
                    EvdeFen.Sql.QueryParameter functionParam = new EvdeFen.Sql.QueryParameter("p5", 16, null);
                    EvdeFen.Sql.QueryParameter nameParam = new EvdeFen.Sql.QueryParameter("p6", 16, null);
                    EvdeFen.Sql.QueryParameter paramTypeParam = new EvdeFen.Sql.QueryParameter("p7", 11, null);
                    EvdeFen.Sql.QueryParameter dataTypeParam = new EvdeFen.Sql.QueryParameter("p8", 11, null);
                    EvdeFen.Sql.QueryParameter columnSizeParam = new EvdeFen.Sql.QueryParameter("p9", 11, null);
                    EvdeFen.Sql.QueryParameter precisionParam = new EvdeFen.Sql.QueryParameter("p10", 11, null);
                    EvdeFen.Sql.QueryParameter scaleParam = new EvdeFen.Sql.QueryParameter("p11", 11, null);
                    EvdeFen.Sql.QueryParameter nullableParam = new EvdeFen.Sql.QueryParameter("p12", 3, null);
                    EvdeFen.Sql.QueryParameter requiredParam = new EvdeFen.Sql.QueryParameter("p13", 3, null);
                    EvdeFen.Sql.QueryParameter dataTypeNameParam = new EvdeFen.Sql.QueryParameter("p14", 16, null);
                    EvdeFen.Sql.QueryParameter descriptionParam = new EvdeFen.Sql.QueryParameter("p15", 16, null);
                    EvdeFen.Sql.QueryParameter extraInfoParam = new EvdeFen.Sql.QueryParameter("p16", 16, null);
                    EvdeFen.Sql.QueryParameter createTimeParam = new EvdeFen.Sql.QueryParameter("p17", 6, DateTimeParts.i());
                    EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(18);
                    parameters.Add(indexParam);
                    parameters.Add(ordinalParam);
                    parameters.Add(idParam);
                    parameters.Add(catalogParam);
                    parameters.Add(schemaParam);
                    parameters.Add(functionParam);
                    parameters.Add(nameParam);
                    parameters.Add(paramTypeParam);
                    parameters.Add(dataTypeParam);
                    parameters.Add(columnSizeParam);
                    parameters.Add(precisionParam);
                    parameters.Add(scaleParam);
                    parameters.Add(nullableParam);
                    parameters.Add(requiredParam);
                    parameters.Add(dataTypeNameParam);
                    parameters.Add(descriptionParam);
                    parameters.Add(extraInfoParam);
                    parameters.Add(createTimeParam);
                    EvdeFen.Sql.IBatchOperationMgr batch = ((EvdeFen.Sql.IBatchOperationMgr)connection);
                    MetadataFormatter formatter = new MetadataFormatter();
                    for (int idx = 0; idx < parameterInfos.Length; idx++) {
                        SpParameterInfo parameterInfo = parameterInfos[idx];
                        // Index is 1-based input position, the order the parameter select sorts
                        // by.
                        indexParam.SetValue(1 + idx);
                        ordinalParam.SetValue(parameterInfo.GetOrdinal());
                        idParam.SetValue(parameterInfo.GetId());
                        catalogParam.SetValue(parameterInfo.GetCatalogName());
                        schemaParam.SetValue(parameterInfo.GetSchemaName());
                        functionParam.SetValue(parameterInfo.GetProcedureName());
                        nameParam.SetValue(parameterInfo.GetParameterName());
                        paramTypeParam.SetValue(parameterInfo.GetParamType());
                        dataTypeParam.SetValue(parameterInfo.GetDataType());
                        columnSizeParam.SetValue(parameterInfo.GetColumnSize());
                        precisionParam.SetValue(parameterInfo.GetPrecision());
                        scaleParam.SetValue(parameterInfo.GetScale());
                        nullableParam.SetValue(parameterInfo.GetIsNullable());
                        requiredParam.SetValue(parameterInfo.GetIsRequired());
                        dataTypeNameParam.SetValue(parameterInfo.GetDataTypeName());
                        descriptionParam.SetValue(parameterInfo.GetDescription());
                        extraInfoParam.SetValue(formatter.FormatExtraInfo(parameterInfo));
                        batch.AddBatch(null, parser, parameters);
                    }
                    try {
                        batch.ExecuteBatch();
                    } finally {
                        batch.ClearBatch();
                    }
                }
            }
        }
        /// <summary>
        /// Removes the FUNCTION/FUNCTIONPARAMETERS status row, either without catalog, schema and
        /// name or scoped to this function depending on eo for "FunctionParameters". It then builds
        /// an "E" row for an empty, non-null list.
        /// </summary>
        private void WriteFunctionParameterStatus(CacheConnection connection, string catalog, string schema, string function, SpParameterInfo[] parameterInfos) {
            CachedQuery query;
            string statusCatalog = base.N(catalog);
            string statusSchema = base.C(schema);
            bool globalStatus = HashUtil.eo(this.i, "FunctionParameters");
            if (globalStatus) {
                query = this.statusTable.BuildStatusDelete(null, null, null, "FUNCTION", new string[] { "FUNCTIONPARAMETERS" });
            } else {
                query = this.statusTable.BuildStatusDelete(statusCatalog, statusSchema, function, "FUNCTION", new string[] { "FUNCTIONPARAMETERS" });
            }
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
            // No "F" row is written, because GetFunctionParameters returns non-empty lists from
            // their rows before it reads any status.
            if (parameterInfos != null && parameterInfos.Length == 0) {
                if (globalStatus) {
                    query = this.statusTable.BuildStatusInsert(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS", "E");
                } else {
                    query = this.statusTable.BuildStatusInsert(statusCatalog, statusSchema, function, "FUNCTION", "FUNCTIONPARAMETERS", "E");
                }
            }
            try {
                query.Execute(connection);
            } finally {
                query.Close();
            }
        }
        /// <summary>
        /// Base for the table helpers. It holds the table, its column definitions and prebuilt
        /// create and delete-all statements, and supplies select, insert and delete builders, typed
        /// readers and the expiry check. Subclasses call Initialize first and then add their column
        /// definitions and statements.
        /// </summary>
        internal abstract class MetadataTable {
            /// <summary>
            /// Version and Edition come from ProviderInfo.j and are stored as literals in every
            /// insert, so each cached row records them.
            /// </summary>
            protected readonly string version;
            protected readonly string edition;
            protected EvdeFen.Sql.SqlTable table;
            protected EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions;
            protected EvdeFen.Sql.SqlDeleteStatement deleteStatement;
            protected EvdeFen.Sql.SqlCreateTableStatement createStatement;
            /// <summary>
            /// Milliseconds after CreateTime at which a row counts as expired. The default of 0
            /// turns the check off.
            /// </summary>
            protected long expiryMillis;
            protected MetadataTable() {
                this.version = ProviderInfo.j("Version");
                this.edition = ProviderInfo.j("Edition");
            }
            public void SetExpiry(long millis) {
                this.expiryMillis = millis;
            }
            public EvdeFen.Sql.SqlTable GetTable() {
                return this.table;
            }
            /// <summary>
            /// Each call wraps the stored statement in a new CachedQuery with no parameters. The
            /// statement and result-set state of one run is therefore not shared with later runs.
            /// </summary>
            public CachedQuery GetCreateQuery() {
                return new CachedQuery(new EvdeFen.Sql.SqlParser(this.createStatement), new EvdeFen.Sql.QueryParameterCollection());
            }
            public CachedQuery GetDeleteQuery() {
                return new CachedQuery(new EvdeFen.Sql.SqlParser(this.deleteStatement), new EvdeFen.Sql.QueryParameterCollection());
            }
            /// <summary>
            /// Builds a select of the given columns from this table, with filters joined by AND. A
            /// string value becomes a string literal, a SqlExpression is used as given, and a value
            /// of any other type adds no condition. All order columns sort ascending, and
            /// filterValues must be at least as long as filterColumns.
            /// </summary>
            protected EvdeFen.Sql.SqlSelectStatement BuildSelect(string[] columns, string[] filterColumns, object[] filterValues, string[] orderColumns) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.table);
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>(columns.Length);
                for (int idx = 0; idx < columns.Length; idx++) {
                    selectColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(columns[idx]));
                }
                statement.SetColumns(selectColumns);
                if (filterColumns != null && filterColumns.Length != 0) {
                    ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                    for (int idx = 0; idx < filterColumns.Length; idx++) {
                        object value = filterValues[idx];
                        if (value is string) {
                            conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(filterColumns[idx]), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, (string)value)));
                        } else if (value is EvdeFen.Sql.SqlExpression) {
                            conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(filterColumns[idx]), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)value));
                        }
                    }
                    statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                }
                if (orderColumns != null && orderColumns.Length != 0) {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>();
                    for (int idx = 0; idx < orderColumns.Length; idx++) {
                        orderBy.Add(new EvdeFen.Sql.SqlOrderSpec(new EvdeFen.Sql.SqlGeneralColumn(orderColumns[idx]), EvdeFen.Sql.SortOrder.Asc, false, false));
                    }
                    statement.SetOrderBy(orderBy);
                }
                return statement;
            }
            /// <summary>
            /// Builds a delete on this table with the same filter rules as BuildSelect. With no
            /// filter columns it has no criteria and removes every row.
            /// </summary>
            protected EvdeFen.Sql.SqlDeleteStatement BuildDelete(string[] filterColumns, object[] filterValues) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.table);
                if (filterColumns != null && filterColumns.Length != 0) {
                    ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                    for (int idx = 0; idx < filterColumns.Length; idx++) {
                        object value = filterValues[idx];
                        if (value is string) {
                            conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(filterColumns[idx]), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, (string)value)));
                        } else if (value is EvdeFen.Sql.SqlExpression) {
                            conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(filterColumns[idx]), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)value));
                        }
                    }
                    statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                }
                return statement;
            }
            protected EvdeFen.Sql.SqlInsertStatement BuildInsert(string[] columns, object[] values) {
                EvdeFen.Sql.SqlInsertStatement statement = new EvdeFen.Sql.SqlInsertStatement(null);
                statement.SetTable(this.table);
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> insertColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>(columns.Length);
                for (int idx = 0; idx < columns.Length; idx++) {
                    object value = values[idx];
                    if (value == null) {
                        insertColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(columns[idx], new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                    } else if (value is string) {
                        insertColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(columns[idx], new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, (string)value)));
                    } else if (value is EvdeFen.Sql.SqlValueExpression) {
                        insertColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(columns[idx], (EvdeFen.Sql.SqlValueExpression)value));
                    }
                }
                statement.SetColumns(insertColumns);
                return statement;
            }
            /// <summary>
            /// Sizes are passed as strings and may be null, as for the TIMESTAMP and several
            /// INTEGER columns.
            /// </summary>
            protected EvdeFen.Sql.SqlColumnDefinition CreateColumnDefinition(string name, string dataType, string size) {
                return new EvdeFen.Sql.SqlColumnDefinition() { ColumnName = name, DataType = dataType, ColumnSize = size };
            }
            protected string GetStringValue(IResultSet resultSet, int index, string defaultValue) {
                string value = (string)(resultSet.GetValue(index, 16));
                if (value == null) {
                    return defaultValue;
                }
                return value;
            }
            /// <summary>
            /// Both null and DBNull give defaultValue. The parameter readers rely on this so that
            /// NULL cells return their defaults instead of failing on the cast.
            /// </summary>
            protected bool GetBoolValue(IResultSet resultSet, int index, bool defaultValue) {
                object value = resultSet.GetValue(index, 3);
                if (value == null || value == (object)System.DBNull.Value) {
                    return defaultValue;
                }
                return (bool)value;
            }
            protected int GetIntValue(IResultSet resultSet, int index, int defaultValue) {
                object value = resultSet.GetValue(index, 11);
                if (value == null || value == (object)System.DBNull.Value) {
                    return defaultValue;
                }
                return (int)value;
            }
            /// <summary>
            /// Throws MetadataException when expiry is on and createTime plus expiryMillis is
            /// earlier than now, comparing the WF values. For example, with 1,800,000 ms, a row
            /// written at time t fails any read after t + 1,800,000. Values that are not
            /// DateTimeParts are not checked, and the readers call this for the first row only.
            /// </summary>
            protected void CheckExpiry(object createTime) {
                if (this.expiryMillis <= 0) {
                    return;
                }
                if (createTime is DateTimeParts) {
                    long now = DateTimeParts.i().WF();
                    if (((DateTimeParts)createTime).WF() + this.expiryMillis < now) {
                        throw new MetadataException("DbMetadataStorage", "Cache is expired.");
                    }
                }
            }
            /// <summary>
            /// Returns only the parameters that the statement's criteria refer to, in the order the
            /// criteria tree is walked. A statement without criteria gets an empty collection.
            /// </summary>
            protected EvdeFen.Sql.QueryParameterCollection BuildParameters(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection parameters) {
                if (statement == null || statement.GetCriteria() == null) {
                    return new EvdeFen.Sql.QueryParameterCollection(0);
                }
                EvdeFen.Sql.QueryParameterCollection used = new EvdeFen.Sql.QueryParameterCollection();
                this.CollectParameters(statement.GetCriteria(), parameters, used);
                return used;
            }
            /// <summary>
            /// Walks the criteria tree. A SqlCondition recurses into both sides; a SqlCriteria with
            /// a single value takes the first source parameter whose name matches under TL; a list
            /// value matches each of its items. Names starting with '@' go through StringUtil2.d
            /// with 1 before they are compared with names such as "CatalogName", which the builders
            /// add without '@'.
            /// </summary>
            protected void CollectParameters(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.QueryParameterCollection source, EvdeFen.Sql.QueryParameterCollection target) {
                if (expression is EvdeFen.Sql.SqlCondition) {
                    EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
                    EvdeFen.Sql.SqlExpression left = condition.GetLeft();
                    this.CollectParameters(left, source, target);
                    EvdeFen.Sql.SqlExpression right = condition.GetRight();
                    this.CollectParameters(right, source, target);
                    return;
                }
                if (expression is EvdeFen.Sql.SqlCriteria) {
                    EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
                    if (criteria.GetRight() is EvdeFen.Sql.SqlValueExpression) {
                        string name = ((EvdeFen.Sql.SqlValueExpression)criteria.GetRight()).GetParameterName();
                        name = StringUtil.Nm(name) ? name : name[0] == '@' ? StringUtil2.d(name, 1) : name;
                        for (int idx = 0; idx < source.Size(); idx++) {
                            if (StringUtil.TL(name, source.Get(idx).GetName())) {
                                target.Add(source.Get(idx));
                                // Returning after the first match means a duplicated name in
                                // source contributes once for each criterion that uses it.
                                return;
                            }
                        }
                        return;
                    }
                    if (criteria.GetRight() is EvdeFen.Sql.SqlExpressionList) {
                        foreach (EvdeFen.Sql.SqlExpression item in ((EvdeFen.Sql.SqlExpressionList)criteria.GetRight()).GetExprList()) {
                            if (item is EvdeFen.Sql.SqlValueExpression) {
                                string name = ((EvdeFen.Sql.SqlValueExpression)item).GetParameterName();
                                name = StringUtil.Nm(name) ? name : name[0] == '@' ? StringUtil2.d(name, 1) : name;
                                for (int idx = 0; idx < source.Size(); idx++) {
                                    if (StringUtil.TL(name, source.Get(idx).GetName())) {
                                        target.Add(source.Get(idx));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Initialize hands the still-empty columnDefinitions object to the create statement.
            /// The subclass constructors then add their definitions to that same object.
            /// </summary>
            protected void Initialize(EvdeFen.Sql.SqlTable sqlTable, int columnCount) {
                this.table = sqlTable;
                this.columnDefinitions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>(columnCount);
                this.createStatement = this.BuildCreateStatement();
                this.deleteStatement = this.BuildDeleteAllStatement();
            }
            private EvdeFen.Sql.SqlCreateTableStatement BuildCreateStatement() {
                EvdeFen.Sql.SqlCreateTableStatement statement = new EvdeFen.Sql.SqlCreateTableStatement(null);
                statement.SetTable(this.table);
                statement.SetColumnDefinition(this.columnDefinitions);
                return statement;
            }
            /// <summary>
            /// With no criteria, GetDeleteQuery empties the whole table. DeleteMetadata uses this
            /// for type ROOT.
            /// </summary>
            private EvdeFen.Sql.SqlDeleteStatement BuildDeleteAllStatement() {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.table);
                return statement;
            }
        }
        /// <summary>
        /// Status rows record, for each Catalog, Schema, Name, Type and SubType, whether a list was
        /// stored non-empty ("F") or empty ("E"). Queries are built per call. Deletes match NULL
        /// keys exactly with IS NULL, while selects for a given key also accept NULL in that
        /// column.
        /// </summary>
        internal sealed class StatusTable: MetadataTable {
            private readonly EvdeFen.Sql.SqlSelectStatement statusSelect;
            private readonly EvdeFen.Sql.SqlInsertStatement statusInsert;
            private readonly EvdeFen.Sql.SqlDeleteStatement statusDelete;
            public StatusTable(EvdeFen.Sql.SqlTable sqlTable) {
                this.Initialize(sqlTable, 6);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Catalog", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Schema", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Name", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Type", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SubType", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Status", "VARCHAR", "5"));
                // statusSelect only supplies the table and the Status column. BuildStatusSelect
                // copies them and adds its own criteria each time.
                this.statusSelect = base.BuildSelect(new string[] { "Status" }, null, null, null);
                // Catalog through Status take @p0 to @p5, which BuildStatusInsert binds in that
                // order.
                this.statusInsert = base.BuildInsert(new string[] { "Catalog", "Schema", "Name", "Type", "SubType", "Status" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6") });
                this.statusDelete = this.BuildDelete(null, null);
            }
            /// <summary>
            /// Binds p0 to p5 by position to catalog, schema, name, type, subType and status. A
            /// status row needs nothing else.
            /// </summary>
            public CachedQuery BuildStatusInsert(string catalog, string schema, string name, string type, string subType, string status) {
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(6);
                parameters.Add(new EvdeFen.Sql.QueryParameter("p0", catalog));
                parameters.Add(new EvdeFen.Sql.QueryParameter("p1", schema));
                parameters.Add(new EvdeFen.Sql.QueryParameter("p2", name));
                parameters.Add(new EvdeFen.Sql.QueryParameter("p3", type));
                parameters.Add(new EvdeFen.Sql.QueryParameter("p4", subType));
                parameters.Add(new EvdeFen.Sql.QueryParameter("p5", status));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(this.statusInsert), parameters);
            }
            /// <summary>
            /// Converts the list with H and delegates. A null list adds no SubType condition, so
            /// every subtype of the type in the scope is deleted.
            /// </summary>
            public CachedQuery BuildStatusDeleteForTypes(string catalog, string schema, string name, string type, ItemList2<string> subTypes) {
                string[] subTypeArray = null;
                if (subTypes != null) {
                    subTypeArray = subTypes.H();
                }
                return this.BuildStatusDelete(catalog, schema, name, type, subTypeArray);
            }
            /// <summary>
            /// Builds a delete on the status table: Type equals type; SubType equals the single
            /// value or is IN the list; Catalog, Schema and Name each equal the value, or IS NULL
            /// when null. Values are literals, so the query has no parameters. For example, (null,
            /// null, null, "ROOT", ["CATALOG"]) removes only the row whose three keys are all NULL.
            /// </summary>
            public CachedQuery BuildStatusDelete(string catalog, string schema, string name, string type, string[] subTypes) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.statusDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, type)));
                if (subTypes != null) {
                    if (subTypes.Length == 1) {
                        conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SubType"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, subTypes[0])));
                    }
                    else {
                        EvdeFen.Sql.SqlExpression[] values = new EvdeFen.Sql.SqlExpression[subTypes.Length];
                        for (int idx = 0; idx < subTypes.Length; idx++) {
                            values[idx] = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, subTypes[idx]);
                        }
                        conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SubType"), EvdeFen.Sql.ComparisonType.IN, new EvdeFen.Sql.SqlExpressionList(values)));
                    }
                }
                // Here a null key matches only NULL. A delete for one catalog therefore never
                // removes the row that was written without a catalog.
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                else {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                else {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                }
                if (name != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, name)));
                }
                else {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                }
                if (conditions.Ux() > 0) {
                    statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                }
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            /// <summary>
            /// Selects Status for one type and subtype. A null key matches only NULL; a given key
            /// matches that value or NULL, so a row written without that key answers any value. For
            /// example, catalog "Sales" with a null schema matches rows whose Catalog is 'Sales' or
            /// NULL and whose Schema is NULL.
            /// </summary>
            public CachedQuery BuildStatusSelect(string catalog, string schema, string name, string type, string subType) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.statusSelect.GetTable());
                statement.SetColumns(this.statusSelect.GetColumns());
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                if (catalog == null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                }
                else {
                    // The value is bound as @Catalog, and BuildParameters keeps the "Catalog"
                    // parameter because this criterion refers to it.
                    EvdeFen.Sql.SqlCondition condition = new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@Catalog")), EvdeFen.Sql.SqlLogicalOperator.Or, new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                    conditions.Add(condition);
                    parameters.Add(new EvdeFen.Sql.QueryParameter("Catalog", catalog));
                }
                if (schema == null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                }
                else {
                    EvdeFen.Sql.SqlCondition condition = new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@Schema")), EvdeFen.Sql.SqlLogicalOperator.Or, new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                    conditions.Add(condition);
                    parameters.Add(new EvdeFen.Sql.QueryParameter("Schema", schema));
                }
                if (name == null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                }
                else {
                    EvdeFen.Sql.SqlCondition condition = new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@Name")), EvdeFen.Sql.SqlLogicalOperator.Or, new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.IS, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
                    conditions.Add(condition);
                    parameters.Add(new EvdeFen.Sql.QueryParameter("Name", name));
                }
                // Type and SubType are literals and must match exactly; there is no NULL
                // alternative for them.
                conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, type)));
                conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SubType"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, subType)));
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), base.BuildParameters(statement, parameters));
            }
        }
        /// <summary>
        /// Stores catalogs, schemas, tables, procedures and functions in one table, told apart by
        /// the ObjectType column. Each kind has a fixed select, delete and insert built in the
        /// constructor. The query methods copy the fixed statement, keep its ObjectType criterion
        /// and add conditions for the given names, and rows are ordered by Index.
        /// </summary>
        internal sealed class ObjectTable: MetadataTable {
            private readonly EvdeFen.Sql.SqlSelectStatement catalogSelect;
            private readonly EvdeFen.Sql.SqlSelectStatement schemaSelect;
            private readonly EvdeFen.Sql.SqlSelectStatement tableSelect;
            private readonly EvdeFen.Sql.SqlSelectStatement procedureSelect;
            private readonly EvdeFen.Sql.SqlSelectStatement functionSelect;
            private readonly EvdeFen.Sql.SqlDeleteStatement catalogDelete;
            private readonly EvdeFen.Sql.SqlDeleteStatement schemaDelete;
            private readonly EvdeFen.Sql.SqlDeleteStatement tableDelete;
            private readonly EvdeFen.Sql.SqlDeleteStatement procedureDelete;
            private readonly EvdeFen.Sql.SqlDeleteStatement functionDelete;
            private readonly EvdeFen.Sql.SqlInsertStatement catalogInsert;
            private readonly EvdeFen.Sql.SqlInsertStatement schemaInsert;
            private readonly EvdeFen.Sql.SqlInsertStatement tableInsert;
            private readonly EvdeFen.Sql.SqlInsertStatement procedureInsert;
            private readonly EvdeFen.Sql.SqlInsertStatement functionInsert;
            public ObjectTable(EvdeFen.Sql.SqlTable sqlTable) {
                this.Initialize(sqlTable, 14);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Name", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Type", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Properties", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Remark", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsHidden", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ObjectType", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // The column order in each select is what the Read methods index into. For
                // catalogs, CreateTime is 0, Name 1 and ExtraInfo 2.
                this.catalogSelect = base.BuildSelect(new string[] { "CreateTime", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new string[] { "CATALOG" }, new string[] { "Index" });
                this.catalogDelete = base.BuildDelete(new string[] { "ObjectType" }, new string[] { "CATALOG" });
                // Index, Name, ExtraInfo and CreateTime come from @p0 to @p3. ObjectType is the
                // literal "CATALOG", and Version and Edition are string literals.
                this.catalogInsert = base.BuildInsert(new string[] { "Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), "CATALOG", new EvdeFen.Sql.SqlValueExpression("@p3"), this.version, this.edition });
                this.schemaSelect = base.BuildSelect(new string[] { "CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new string[] { "SCHEMA" }, new string[] { "Index" });
                this.schemaDelete = base.BuildDelete(new string[] { "ObjectType" }, new string[] { "SCHEMA" });
                this.schemaInsert = base.BuildInsert(new string[] { "Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), "SCHEMA", new EvdeFen.Sql.SqlValueExpression("@p4"), this.version, this.edition });
                // Table rows select ten columns, from CreateTime at 0 to ObjectType at 9.
                // ReadTables reads positions 0 to 8.
                this.tableSelect = base.BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType" }, new string[] { "ObjectType" }, new string[] { "TABLE" }, new string[] { "Index" });
                this.tableDelete = base.BuildDelete(new string[] { "ObjectType" }, new string[] { "TABLE" });
                this.tableInsert = base.BuildInsert(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), "TABLE", new EvdeFen.Sql.SqlValueExpression("@p9"), this.version, this.edition });
                // Procedure and function selects share one layout of seven columns, so
                // ReadProcedures and ReadFunctions use the same positions.
                this.procedureSelect = base.BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new string[] { "PROCEDURE" }, new string[] { "Index" });
                this.procedureDelete = base.BuildDelete(new string[] { "ObjectType" }, new string[] { "PROCEDURE" });
                this.procedureInsert = base.BuildInsert(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), "PROCEDURE", new EvdeFen.Sql.SqlValueExpression("@p7"), this.version, this.edition });
                this.functionSelect = base.BuildSelect(new string[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new string[] { "ObjectType" }, new string[] { "FUNCTION" }, new string[] { "Index" });
                this.functionDelete = base.BuildDelete(new string[] { "ObjectType" }, new string[] { "FUNCTION" });
                this.functionInsert = base.BuildInsert(new string[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), "FUNCTION", new EvdeFen.Sql.SqlValueExpression("@p7"), this.version, this.edition });
            }
            /// <summary>
            /// Returns every catalog row ordered by Index. The only criterion is ObjectType =
            /// 'CATALOG'.
            /// </summary>
            public CachedQuery GetCatalogQuery() {
                return new CachedQuery(new EvdeFen.Sql.SqlParser(this.catalogSelect), new EvdeFen.Sql.QueryParameterCollection(0));
            }
            public CachedQuery GetSchemaQuery(string catalog) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.schemaSelect.GetTable());
                statement.SetColumns(this.schemaSelect.GetColumns());
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                if (this.schemaSelect.GetCriteria() != null) {
                    conditions.Add(this.schemaSelect.GetCriteria());
                }
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalog));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                statement.SetOrderBy(this.schemaSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), base.BuildParameters(statement, parameters));
            }
            public CachedQuery GetTableQuery(string catalog, string schema, string table, string[] tableTypes) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.tableSelect.GetTable());
                statement.SetColumns(this.tableSelect.GetColumns());
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.tableSelect.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalog));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schema));
                }
                if (table != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@Name")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("Name", table));
                }
                if (tableTypes != null && tableTypes.Length != 0) {
                    if (tableTypes.Length == 1) {
                        conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@Type")));
                        parameters.Add(new EvdeFen.Sql.QueryParameter("Type", tableTypes[0]));
                    }
                    else {
                        EvdeFen.Sql.SqlExpression[] values = new EvdeFen.Sql.SqlExpression[tableTypes.Length];
                        for (int idx = 0; idx < tableTypes.Length; idx++) {
                            values[idx] = new EvdeFen.Sql.SqlValueExpression("@Type" + idx);
                            parameters.Add(new EvdeFen.Sql.QueryParameter("Type" + idx, tableTypes[idx]));
                        }
                        conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.IN, new EvdeFen.Sql.SqlExpressionList(values)));
                    }
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                statement.SetOrderBy(this.tableSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), base.BuildParameters(statement, parameters));
            }
            /// <summary>
            /// Unlike the table and schema queries, the names here are embedded as string literals
            /// and the parameter collection is empty.
            /// </summary>
            public CachedQuery GetProcedureQuery(string catalog, string schema, string procedure) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.procedureSelect.GetTable());
                statement.SetColumns(this.procedureSelect.GetColumns());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.procedureSelect.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (procedure != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, procedure)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                statement.SetOrderBy(this.procedureSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection(0));
            }
            /// <summary>
            /// Uses the same literal-based filter as GetProcedureQuery, over rows whose ObjectType
            /// is FUNCTION.
            /// </summary>
            public CachedQuery GetFunctionQuery(string catalog, string schema, string function) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.functionSelect.GetTable());
                statement.SetColumns(this.functionSelect.GetColumns());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.functionSelect.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (function != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, function)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                statement.SetOrderBy(this.functionSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection(0));
            }
            /// <summary>
            /// Deletes every catalog row, since InsertCatalogs always replaces the full catalog
            /// list.
            /// </summary>
            public CachedQuery GetCatalogDeleteQuery() {
                return new CachedQuery(new EvdeFen.Sql.SqlParser(this.catalogDelete), new EvdeFen.Sql.QueryParameterCollection());
            }
            public CachedQuery GetSchemaDeleteQuery(string catalog) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.schemaDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.schemaDelete.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            /// <summary>
            /// Uses literal filters. The type list becomes Type = or Type IN as in the select, and
            /// null names add no condition, which widens the delete.
            /// </summary>
            public CachedQuery GetTableDeleteQuery(string catalog, string schema, string table, string[] tableTypes) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.tableDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.tableDelete.GetCriteria());
                if (tableTypes != null && tableTypes.Length != 0) {
                    if (tableTypes.Length == 1) {
                        conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableTypes[0])));
                    }
                    else {
                        EvdeFen.Sql.SqlExpression[] values = new EvdeFen.Sql.SqlExpression[tableTypes.Length];
                        for (int idx = 0; idx < tableTypes.Length; idx++) {
                            values[idx] = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableTypes[idx]);
                        }
                        EvdeFen.Sql.SqlExpressionList valueList = new EvdeFen.Sql.SqlExpressionList(values);
                        conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.IN, valueList));
                    }
                }
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (table != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, table)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            /// <summary>
            /// Deletes procedure rows, narrowed by each non-null name. With all three arguments
            /// null, every procedure row is removed.
            /// </summary>
            public CachedQuery GetProcedureDeleteQuery(string catalog, string schema, string procedure) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.procedureDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.procedureDelete.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (procedure != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, procedure)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            /// <summary>
            /// Deletes function rows with the same narrowing rules as GetProcedureDeleteQuery.
            /// </summary>
            public CachedQuery GetFunctionDeleteQuery(string catalog, string schema, string function) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.functionDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.functionDelete.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (function != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, function)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            /// <summary>
            /// Each call returns a new SqlParser over the shared insert statement. The batch
            /// writers pass it to AddBatch together with their parameter collection.
            /// </summary>
            public EvdeFen.Sql.SqlParser GetCatalogInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.catalogInsert);
            }
            public EvdeFen.Sql.SqlParser GetSchemaInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.schemaInsert);
            }
            public EvdeFen.Sql.SqlParser GetTableInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.tableInsert);
            }
            public EvdeFen.Sql.SqlParser GetProcedureInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.procedureInsert);
            }
            public EvdeFen.Sql.SqlParser GetFunctionInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.functionInsert);
            }
            /// <summary>
            /// Reads rows in select order, checks expiry on the first row's CreateTime, and builds
            /// one CatalogInfo per row with ExtraInfo parsed by MetadataFormatter.ParseQuery. An
            /// expired first row throws before any row is built.
            /// </summary>
            public CatalogInfo[] ReadCatalogs(IResultSet resultSet) {
                ItemList2<CatalogInfo> catalogs = new ItemList2<CatalogInfo>();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(0, 6));
                        first = false;
                    }
                    string name = (string)(resultSet.GetValue(1, 16));
                    string extraInfo = (string)(resultSet.GetValue(2, 16));
                    catalogs.Add(new CatalogInfo(name, formatter.ParseQuery(extraInfo)));
                }
                return catalogs.H();
            }
            /// <summary>
            /// Works like ReadCatalogs, with CatalogName at 1, Name at 2 and ExtraInfo at 3.
            /// </summary>
            public SchemaInfo[] ReadSchemas(IResultSet resultSet) {
                ItemList2<SchemaInfo> schemas = new ItemList2<SchemaInfo>();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)(resultSet.GetValue(1, 16));
                    string name = (string)(resultSet.GetValue(2, 16));
                    string extraInfo = (string)(resultSet.GetValue(3, 16));
                    schemas.Add(new SchemaInfo(catalog, name, formatter.ParseQuery(extraInfo)));
                }
                return schemas.H();
            }
            /// <summary>
            /// Reads the ten-column table rows. IsHidden at 7 is cast to bool, and the trailing
            /// ObjectType column is not read.
            /// </summary>
            public TableInfo[] ReadTables(IResultSet resultSet) {
                ItemList2<TableInfo> tables = new ItemList2<TableInfo>();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)(resultSet.GetValue(1, 16));
                    string schema = (string)(resultSet.GetValue(2, 16));
                    string name = (string)(resultSet.GetValue(3, 16));
                    string type = (string)(resultSet.GetValue(4, 16));
                    string properties = (string)(resultSet.GetValue(5, 16));
                    string remark = (string)(resultSet.GetValue(6, 16));
                    bool isHidden = (bool)(resultSet.GetValue(7, 3));
                    string extraInfo = (string)(resultSet.GetValue(8, 16));
                    tables.Add(new TableInfo(catalog, schema, name, type, properties, remark, isHidden, formatter.ParseQuery(extraInfo)));
                }
                return tables.H();
            }
            /// <summary>
            /// Procedures and functions share SpInfo. Column 4 holds the procedure type and column
            /// 5 the description.
            /// </summary>
            public SpInfo[] ReadProcedures(IResultSet resultSet) {
                ItemList2<SpInfo> procedures = new ItemList2<SpInfo>();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)(resultSet.GetValue(1, 16));
                    string schema = (string)(resultSet.GetValue(2, 16));
                    string name = (string)(resultSet.GetValue(3, 16));
                    string type = (string)(resultSet.GetValue(4, 16));
                    string description = (string)(resultSet.GetValue(5, 16));
                    string extraInfo = (string)(resultSet.GetValue(6, 16));
                    procedures.Add(new SpInfo(catalog, schema, name, type, description, formatter.ParseQuery(extraInfo)));
                }
                return procedures.H();
            }
            /// <summary>
            /// Uses the same layout as ReadProcedures, applied to rows whose ObjectType is
            /// FUNCTION.
            /// </summary>
            public SpInfo[] ReadFunctions(IResultSet resultSet) {
                ItemList2<SpInfo> functions = new ItemList2<SpInfo>();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)(resultSet.GetValue(1, 16));
                    string schema = (string)(resultSet.GetValue(2, 16));
                    string name = (string)(resultSet.GetValue(3, 16));
                    string type = (string)(resultSet.GetValue(4, 16));
                    string description = (string)(resultSet.GetValue(5, 16));
                    string extraInfo = (string)(resultSet.GetValue(6, 16));
                    functions.Add(new SpInfo(catalog, schema, name, type, description, formatter.ParseQuery(extraInfo)));
                }
                return functions.H();
            }
            /// <summary>
            /// Builds the DataTable for the bulk writer, with one column per definition in
            /// definition order, typed through EdmTypeMapper.m and TypeNameResolver.R. Each row
            /// gets Index = position + 1, ObjectType "TABLE", CreateTime DateTime.Now, and this
            /// helper's Version and Edition. Description is not set and keeps the DBNull default.
            /// </summary>
            public DataTable ToTableDataTable(TableInfo[] tables) {
                DataTable dataTable = new DataTable();
                for (int idx = 0; idx < this.columnDefinitions.Count; idx++) {
                    EvdeFen.Sql.SqlColumnDefinition definition = this.columnDefinitions[idx];
                    int dataType = EdmTypeMapper.m(definition.DataType);
                    dataTable.Columns.Add(new DataColumn(definition.ColumnName, TypeNameResolver.R(dataType)));
                }
                MetadataFormatter formatter = new MetadataFormatter();
                for (int idx = 0; idx < tables.Length; idx++) {
                    TableInfo table = tables[idx];
                    DataRow row = dataTable.NewRow();
                    row["Index"] = idx + 1;
                    row["CatalogName"] = table.GetCatalogName();
                    row["SchemaName"] = table.GetSchemaName();
                    row["Name"] = table.GetTableName();
                    row["Type"] = table.GetTableType();
                    row["Properties"] = table.GetProperties();
                    row["Remark"] = table.GetRemark();
                    row["IsHidden"] = table.GetIsHidden();
                    row["ExtraInfo"] = formatter.FormatExtraInfo(table);
                    row["ObjectType"] = "TABLE";
                    row["CreateTime"] = System.DateTime.Now;
                    row["Version"] = this.version;
                    row["Edition"] = this.edition;
                    dataTable.Rows.Add(row);
                }
                return dataTable;
            }
        }
        /// <summary>
        /// Column rows, one per table column, keyed by CatalogName, SchemaName and TableName.
        /// IndexTable derives from this class and reuses its query builders against its own
        /// statements, which is why the fields are protected and a parameterless constructor
        /// exists.
        /// </summary>
        internal class ColumnTable: MetadataTable {
            protected EvdeFen.Sql.SqlSelectStatement columnSelect;
            protected EvdeFen.Sql.SqlDeleteStatement columnDelete;
            protected EvdeFen.Sql.SqlInsertStatement columnInsert;
            /// <summary>
            /// Lets IndexTable skip this column layout and call Initialize itself with its own
            /// table and definitions.
            /// </summary>
            protected ColumnTable() { }
            public ColumnTable(EvdeFen.Sql.SqlTable sqlTable) {
                this.Initialize(sqlTable, 26);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("TableName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsHidden", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsReadonly", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsKey", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Reference", "VARCHAR", "2000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("TableType", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // The select lists 23 columns: CreateTime is at 20 and Version and Edition at 21
                // and 22. ReadColumns reads 0 to 19, and no order columns are given.
                this.columnSelect = base.BuildSelect(new string[] { "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition" }, null, null, null);
                this.columnDelete = base.BuildDelete(null, null);
                this.columnInsert = base.BuildInsert(new string[] { "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), new EvdeFen.Sql.SqlValueExpression("@p13"), new EvdeFen.Sql.SqlValueExpression("@p14"), new EvdeFen.Sql.SqlValueExpression("@p15"), new EvdeFen.Sql.SqlValueExpression("@p16"), new EvdeFen.Sql.SqlValueExpression("@p17"), new EvdeFen.Sql.SqlValueExpression("@p18"), new EvdeFen.Sql.SqlValueExpression("@p19"), new EvdeFen.Sql.SqlValueExpression("@p20"), this.version, this.edition });
            }
            /// <summary>
            /// Builds a select with a bound condition for each non-null name; with all three null
            /// it has no criteria and returns every row. IndexTable calls this too, so the names
            /// used here must exist in both tables.
            /// </summary>
            public CachedQuery GetColumnQuery(string catalog, string schema, string table) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.columnSelect.GetTable());
                statement.SetColumns(this.columnSelect.GetColumns());
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalog));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schema));
                }
                if (table != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("TableName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@TableName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("TableName", table));
                }
                if (conditions.Ux() > 0) {
                    statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                }
                statement.SetOrderBy(this.columnSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), base.BuildParameters(statement, parameters));
            }
            /// <summary>
            /// Deletes the rows that match each non-null name, embedded as a literal. With all
            /// names null, no name condition limits the delete.
            /// </summary>
            public CachedQuery GetColumnDeleteQuery(string catalog, string schema, string table) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.columnDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.columnDelete.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (table != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("TableName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, table)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            public EvdeFen.Sql.SqlParser GetColumnInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.columnInsert);
            }
            /// <summary>
            /// Checks expiry at column 20 of the first row and builds one ColumnInfo per row,
            /// casting numeric and flag cells directly. The ColumnInfo constructor takes dataType
            /// and binaryDataType before columnSize, a different order from the select.
            /// </summary>
            public ColumnInfo[] ReadColumns(IResultSet resultSet) {
                ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(20, 6));
                        first = false;
                    }
                    int ordinal = (int)(resultSet.GetValue(0, 11));
                    string catalog = (string)(resultSet.GetValue(1, 16));
                    string schema = (string)(resultSet.GetValue(2, 16));
                    string table = (string)(resultSet.GetValue(3, 16));
                    string column = (string)(resultSet.GetValue(4, 16));
                    int columnSize = (int)(resultSet.GetValue(5, 11));
                    int precision = (int)(resultSet.GetValue(6, 11));
                    int scale = (int)(resultSet.GetValue(7, 11));
                    int dataType = (int)(resultSet.GetValue(8, 11));
                    int binaryDataType = (int)(resultSet.GetValue(9, 11));
                    bool isDbGenerated = (bool)(resultSet.GetValue(10, 3));
                    bool isOwnedByDb = (bool)(resultSet.GetValue(11, 3));
                    bool isHidden = (bool)(resultSet.GetValue(12, 3));
                    bool isNullable = (bool)(resultSet.GetValue(13, 3));
                    bool isReadonly = (bool)(resultSet.GetValue(14, 3));
                    bool isKey = (bool)(resultSet.GetValue(15, 3));
                    bool isAutoIncrement = (bool)(resultSet.GetValue(16, 3));
                    string description = (string)(resultSet.GetValue(17, 16));
                    string reference = (string)(resultSet.GetValue(18, 16));
                    string extraInfo = (string)(resultSet.GetValue(19, 16));
                    columns.Add(new ColumnInfo(ordinal, catalog, schema, table, column, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, formatter.ParseQuery(extraInfo)));
                }
                return columns.H();
            }
            /// <summary>
            /// Builds the bulk-writer DataTable from all 26 definitions. Index, DataTypeName and
            /// TableType are not filled and keep DBNull, and CreateTime is DateTime.Now for every
            /// row.
            /// </summary>
            public DataTable ToColumnDataTable(ColumnInfo[] columns) {
                DataTable dataTable = new DataTable();
                for (int idx = 0; idx < this.columnDefinitions.Count; idx++) {
                    EvdeFen.Sql.SqlColumnDefinition definition = this.columnDefinitions[idx];
                    int dataType = EdmTypeMapper.m(definition.DataType);
                    dataTable.Columns.Add(new DataColumn(definition.ColumnName, TypeNameResolver.R(dataType)));
                }
                MetadataFormatter formatter = new MetadataFormatter();
                for (int idx = 0; idx < columns.Length; idx++) {
                    ColumnInfo column = columns[idx];
                    DataRow row = dataTable.NewRow();
                    row["Ordinal"] = column.GetOrdinal();
                    row["CatalogName"] = column.GetCatalogName();
                    row["SchemaName"] = column.GetSchemaName();
                    row["TableName"] = column.GetTableName();
                    row["ColumnName"] = column.GetColumnName();
                    row["ColumnSize"] = column.GetColumnSize();
                    row["Precision"] = column.GetPrecision();
                    row["Scale"] = column.GetScale();
                    row["DataType"] = column.GetDataType();
                    row["BinaryDataType"] = column.GetBinaryDataType();
                    row["IsDbGenerated"] = column.GetIsDbGenerated();
                    row["IsOwnedByDB"] = column.GetIsOwnedByDB();
                    row["IsHidden"] = column.GetIsHidden();
                    row["IsNullable"] = column.GetIsNullable();
                    row["IsReadonly"] = column.GetIsReadonly();
                    row["IsKey"] = column.GetIsKey();
                    row["IsAutoIncrement"] = column.GetIsAutoIncrement();
                    row["Description"] = column.GetDescription();
                    row["Reference"] = column.GetReference();
                    row["ExtraInfo"] = formatter.FormatExtraInfo(column);
                    row["CreateTime"] = System.DateTime.Now;
                    row["Version"] = this.version;
                    row["Edition"] = this.edition;
                    dataTable.Rows.Add(row);
                }
                return dataTable;
            }
        }
        /// <summary>
        /// Parameter rows for procedures, ordered by Index. The reader uses GetIntValue,
        /// GetBoolValue and GetStringValue so that NULL cells fall back to defaults, and collects
        /// the results through StoredProcedureParameterCollection.
        /// </summary>
        internal sealed class ProcedureParameterTable: MetadataTable {
            private EvdeFen.Sql.SqlSelectStatement parameterSelect;
            private EvdeFen.Sql.SqlDeleteStatement parameterDelete;
            private EvdeFen.Sql.SqlInsertStatement parameterInsert;
            public ProcedureParameterTable(EvdeFen.Sql.SqlTable sqlTable) {
                this.Initialize(sqlTable, 20);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Id", "VARCHAR", "2000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ProcedureName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ParamType", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsRequired", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // CreateTime is the 17th selected column, at index 16, which the reader checks for
                // expiry.
                this.parameterSelect = base.BuildSelect(new string[] { "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime" }, null, null, new string[] { "Index" });
                this.parameterDelete = base.BuildDelete(null, null);
                this.parameterInsert = base.BuildInsert(new string[] { "Index", "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), new EvdeFen.Sql.SqlValueExpression("@p13"), new EvdeFen.Sql.SqlValueExpression("@p14"), new EvdeFen.Sql.SqlValueExpression("@p15"), new EvdeFen.Sql.SqlValueExpression("@p16"), new EvdeFen.Sql.SqlValueExpression("@p17"), this.version, this.edition });
            }
            /// <summary>
            /// Adds bound filters on CatalogName, SchemaName and ProcedureName for each non-null
            /// argument. With every argument null there are no criteria at all.
            /// </summary>
            public CachedQuery GetProcedureParameterQuery(string catalog, string schema, string procedure) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.parameterSelect.GetTable());
                statement.SetColumns(this.parameterSelect.GetColumns());
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalog));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schema));
                }
                if (procedure != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("ProcedureName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@ProcedureName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("ProcedureName", procedure));
                }
                if (conditions.Ux() > 0) {
                    statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                }
                statement.SetOrderBy(this.parameterSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), base.BuildParameters(statement, parameters));
            }
            /// <summary>
            /// The delete embeds non-null names as literals, so its collection stays empty.
            /// </summary>
            public CachedQuery GetProcedureParameterDeleteQuery(string catalog, string schema, string procedure) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.parameterDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.parameterDelete.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (procedure != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("ProcedureName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, procedure)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            public EvdeFen.Sql.SqlParser GetProcedureParameterInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.parameterInsert);
            }
            /// <summary>
            /// Defaults for NULL cells: ordinal 0, paramType 0, dataType 16, columnSize and
            /// precision 255, scale 0, nullable true, required false, and null for the strings.
            /// </summary>
            public SpParameterInfo[] ReadProcedureParameters(IResultSet resultSet) {
                StoredProcedureParameterCollection parameters = new StoredProcedureParameterCollection();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(16, 6));
                        first = false;
                    }
                    int ordinal = base.GetIntValue(resultSet, 0, 0);
                    string id = base.GetStringValue(resultSet, 1, null);
                    string catalog = base.GetStringValue(resultSet, 2, null);
                    string schema = base.GetStringValue(resultSet, 3, null);
                    string procedure = base.GetStringValue(resultSet, 4, null);
                    string name = base.GetStringValue(resultSet, 5, null);
                    int paramType = base.GetIntValue(resultSet, 6, 0);
                    int dataType = base.GetIntValue(resultSet, 7, 16);
                    int columnSize = base.GetIntValue(resultSet, 8, 255);
                    int precision = base.GetIntValue(resultSet, 9, 255);
                    int scale = base.GetIntValue(resultSet, 10, 0);
                    bool isNullable = base.GetBoolValue(resultSet, 11, true);
                    bool isRequired = base.GetBoolValue(resultSet, 12, false);
                    string dataTypeName = base.GetStringValue(resultSet, 13, null);
                    string description = base.GetStringValue(resultSet, 14, null);
                    string extraInfo = base.GetStringValue(resultSet, 15, null);
                    parameters.g(new SpParameterInfo(ordinal, id, catalog, schema, procedure, name, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, formatter.ParseQuery(extraInfo)));
                }
                return parameters.GetAllParameters();
            }
        }
        /// <summary>
        /// Has the same layout and behaviour as ProcedureParameterTable, with FunctionName in place
        /// of ProcedureName, stored in a separate table.
        /// </summary>
        internal sealed class FunctionParameterTable: MetadataTable {
            private EvdeFen.Sql.SqlSelectStatement parameterSelect;
            private EvdeFen.Sql.SqlDeleteStatement parameterDelete;
            private EvdeFen.Sql.SqlInsertStatement parameterInsert;
            public FunctionParameterTable(EvdeFen.Sql.SqlTable sqlTable) {
                this.Initialize(sqlTable, 20);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Id", "VARCHAR", "2000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("FunctionName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ParamType", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsRequired", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                this.parameterSelect = base.BuildSelect(new string[] { "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime" }, null, null, new string[] { "Index" });
                this.parameterDelete = base.BuildDelete(null, null);
                this.parameterInsert = base.BuildInsert(new string[] { "Index", "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), new EvdeFen.Sql.SqlValueExpression("@p13"), new EvdeFen.Sql.SqlValueExpression("@p14"), new EvdeFen.Sql.SqlValueExpression("@p15"), new EvdeFen.Sql.SqlValueExpression("@p16"), new EvdeFen.Sql.SqlValueExpression("@p17"), this.version, this.edition });
            }
            /// <summary>
            /// Filters on CatalogName, SchemaName and FunctionName with bound parameters. A null
            /// argument drops its condition.
            /// </summary>
            public CachedQuery GetFunctionParameterQuery(string catalog, string schema, string function) {
                EvdeFen.Sql.SqlSelectStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
                statement.SetTable(this.parameterSelect.GetTable());
                statement.SetColumns(this.parameterSelect.GetColumns());
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalog));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schema));
                }
                if (function != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("FunctionName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@FunctionName")));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("FunctionName", function));
                }
                if (conditions.Ux() > 0) {
                    statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                }
                statement.SetOrderBy(this.parameterSelect.GetOrderBy());
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), base.BuildParameters(statement, parameters));
            }
            public CachedQuery GetFunctionParameterDeleteQuery(string catalog, string schema, string function) {
                EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement(null);
                statement.SetTable(this.parameterDelete.GetTable());
                ItemList2<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
                conditions.Add(this.parameterDelete.GetCriteria());
                if (catalog != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalog)));
                }
                if (schema != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schema)));
                }
                if (function != null) {
                    conditions.Add(new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("FunctionName"), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, function)));
                }
                statement.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And));
                return new CachedQuery(new EvdeFen.Sql.SqlParser(statement), new EvdeFen.Sql.QueryParameterCollection());
            }
            public EvdeFen.Sql.SqlParser GetFunctionParameterInsertParser() {
                return new EvdeFen.Sql.SqlParser(this.parameterInsert);
            }
            /// <summary>
            /// The function name read from column 4 goes into the procedure-name position of
            /// SpParameterInfo, the same position WriteFunctionParameters reads it from through
            /// GetProcedureName.
            /// </summary>
            public SpParameterInfo[] ReadFunctionParameters(IResultSet resultSet) {
                StoredProcedureParameterCollection parameters = new StoredProcedureParameterCollection();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(16, 6));
                        first = false;
                    }
                    int ordinal = base.GetIntValue(resultSet, 0, 0);
                    string id = base.GetStringValue(resultSet, 1, null);
                    string catalog = base.GetStringValue(resultSet, 2, null);
                    string schema = base.GetStringValue(resultSet, 3, null);
                    string function = base.GetStringValue(resultSet, 4, null);
                    string name = base.GetStringValue(resultSet, 5, null);
                    int paramType = base.GetIntValue(resultSet, 6, 0);
                    int dataType = base.GetIntValue(resultSet, 7, 16);
                    int columnSize = base.GetIntValue(resultSet, 8, 255);
                    int precision = base.GetIntValue(resultSet, 9, 255);
                    int scale = base.GetIntValue(resultSet, 10, 0);
                    bool isNullable = base.GetBoolValue(resultSet, 11, true);
                    bool isRequired = base.GetBoolValue(resultSet, 12, false);
                    string dataTypeName = base.GetStringValue(resultSet, 13, null);
                    string description = base.GetStringValue(resultSet, 14, null);
                    string extraInfo = base.GetStringValue(resultSet, 15, null);
                    parameters.g(new SpParameterInfo(ordinal, id, catalog, schema, function, name, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, formatter.ParseQuery(extraInfo)));
                }
                return parameters.GetAllParameters();
            }
        }
        /// <summary>
        /// Index rows, one per indexed column, handled by the ColumnTable query builders. The
        /// constructor sets columnSelect, columnDelete and columnInsert to index statements, so
        /// GetColumnQuery, GetColumnDeleteQuery and GetColumnInsertParser act on the index table.
        /// </summary>
        internal sealed class IndexTable: ColumnTable {
            public IndexTable(EvdeFen.Sql.SqlTable sqlTable) {
                this.Initialize(sqlTable, 15);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("TableName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IndexName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsUnique", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsPrimary", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Type", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "TEXT", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // The select runs from Ordinal at 0 through ExtraInfo at 10, with CreateTime at
                // 11, and rows are ordered by Index.
                this.columnSelect = base.BuildSelect(new string[] { "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition" }, null, null, new string[] { "Index" });
                this.columnDelete = base.BuildDelete(null, null);
                this.columnInsert = base.BuildInsert(new string[] { "Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition" }, new object[] { new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), this.version, this.edition });
            }
            /// <summary>
            /// Checks expiry at column 11 of the first row and passes each IndexInfo to
            /// IndexListBuilder through g. The IndexInfo constructor takes the index name before
            /// the column name, unlike the select order.
            /// </summary>
            public IndexInfo[] ReadIndexes(IResultSet resultSet) {
                IndexListBuilder indexes = new IndexListBuilder();
                MetadataFormatter formatter = new MetadataFormatter();
                bool first = true;
                while (resultSet.Next()) {
                    if (first) {
                        this.CheckExpiry(resultSet.GetValue(11, 6));
                        first = false;
                    }
                    int ordinal = (int)(resultSet.GetValue(0, 11));
                    string catalog = (string)(resultSet.GetValue(1, 16));
                    string schema = (string)(resultSet.GetValue(2, 16));
                    string table = (string)(resultSet.GetValue(3, 16));
                    string column = (string)(resultSet.GetValue(4, 16));
                    string indexName = (string)(resultSet.GetValue(5, 16));
                    string sortOrder = (string)(resultSet.GetValue(6, 16));
                    bool isUnique = (bool)(resultSet.GetValue(7, 3));
                    bool isPrimary = (bool)(resultSet.GetValue(8, 3));
                    int type = (int)(resultSet.GetValue(9, 11));
                    string extraInfo = (string)(resultSet.GetValue(10, 16));
                    indexes.g(new IndexInfo(catalog, schema, table, indexName, column, isUnique, isPrimary, type, sortOrder, ordinal, formatter.ParseQuery(extraInfo)));
                }
                return indexes.N();
            }
        }
        /// <summary>
        /// Represents one use of a statement. Execute creates a statement from the parser and runs
        /// it with the stored parameters, keeping both the statement and the result set so that
        /// Close can release them. Close swallows errors from either close, and callers read the
        /// result set fully before calling it.
        /// </summary>
        internal sealed class CachedQuery {
            private readonly EvdeFen.Sql.SqlParser parser;
            private readonly EvdeFen.Sql.QueryParameterCollection parameters;
            private IDataStatement statement;
            private IResultSet resultSet;
            public CachedQuery(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters) {
                this.parser = parser;
                this.parameters = parameters;
            }
            public IResultSet Execute(IDataAccess dataAccess) {
                // SQLQuery is built with the parser and 1, and ExecuteQuery is called with 0.
                // Deletes, inserts and creates go through this same path as selects.
                this.statement = dataAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(this.parser, 1));
                this.resultSet = dataAccess.ExecuteQuery(this.statement, this.parameters, 0);
                return this.resultSet;
            }
            public void Close() {
                // The result set is closed before the statement. Each close has its own try, so a
                // failure in the first does not skip the second.
                if (this.resultSet != null) {
                    try {
                        this.resultSet.Close();
                    } catch (System.Exception) {
                    }
                }
                if (this.statement != null) {
                    try {
                        this.statement.Close();
                    } catch (System.Exception) {
                    }
                }
            }
        }
    }
}
