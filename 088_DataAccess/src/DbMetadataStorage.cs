/*
 * Keeps database schema metadata (catalogs, schemas, tables, procedures, columns, procedure
 * parameters and indexes) in five tables of a separate cache database, and records for each level
 * whether it was stored. The Get methods read rows through a TableQuery built by one of the nested
 * table classes and combine them with a status row: "E" means known empty and yields an empty
 * array, while no usable status yields null, so the caller knows to fetch from the source. The Set
 * methods that store data run delete, insert and status update in one transaction on a write
 * session with auto-commit off. Sessions are opened per call when the cache database pools
 * connections; otherwise one read and one write session are shared, created lazily under a lock
 * taken on what LookupEntry returns for "ROOT". LoadCapabilities must run first, because it sets
 * storeKey, which LookupEntry needs, and it also creates missing tables and gives them their
 * expiry window.
 */
using System;
using System.Data;
using EvdeFen.Sql;
namespace DataAccess{
#region functional class
	/// <summary>
	/// Metadata cache kept in tables of the cache database.
	/// </summary>
	internal sealed class DbMetadataStorage: SchemaMetadataProvider
	{
		#region inner fields
		/// <summary>
		/// Status rows keyed by catalog, schema, name, type and subtype. The "F" or "E" each holds
		/// is what lets the Get methods tell a level that is known to be empty from one that was
		/// never fetched.
		/// </summary>
		private StatusTable statusTable;
		/// <summary>
		/// One physical table holding catalogs, schemas, tables and procedures, told apart by its
		/// ObjectType column.
		/// </summary>
		private ObjectTable objectsTable;
		/// <summary>
		/// Column rows per table. Declared as ColumnTableBase, the class IndexTable also derives
		/// from.
		/// </summary>
		private ColumnTableBase columnsTable;
		/// <summary>
		/// Procedure parameter rows, one per parameter, ordered by their position in the stored
		/// array.
		/// </summary>
		private ParameterTable spParamsTable;
		/// <summary>
		/// Index rows per table. IndexTable reuses the column-table select and delete builders with
		/// its own templates.
		/// </summary>
		private IndexTable indexesTable;
		#endregion

		#region variables
		/// <summary>
		/// Catalog and schema of the cache database in which the five tables live, read from
		/// connection properties in the constructor and passed to every SqlTable.
		/// </summary>
		private string cacheCatalog;
		private string cacheSchema;
		/// <summary>
		/// When true, each operation opens and disconnects its own session. When false, the two
		/// singleton sessions below are reused for the life of the object until Reset disconnects
		/// them.
		/// </summary>
		private bool isRealDbSupportPooling;
		/// <summary>
		/// Shared read session in non-pooling mode. It is created on first use by GetRealDB under
		/// the ROOT lock and is never disconnected by ReleaseRealDB.
		/// </summary>
		private ISessionAccess singletonRealDb; //for ROOT
		/// <summary>
		/// Shared write session in non-pooling mode, with auto-commit off. Each Set method begins
		/// and ends its own transaction on it, so only one such transaction can be open on it at a
		/// time.
		/// </summary>
		private ISessionAccess singletonRealDbWrite; //for ROOT
		/// <summary>
		/// Entry from the static storage registry for storeKey. LookupEntry and LookupObject
		/// acquire it lazily on their first call.
		/// </summary>
		private RefCountedEntry cacheStorage = null;
		/// <summary>
		/// Digest of the connection string, computed in LoadCapabilities. It keys the shared
		/// storage entry, so instances built on the same connection string resolve to the same key.
		/// </summary>
		protected internal string storeKey;
		#endregion

		#region constructor

		/// <summary>
		/// Builds the five table wrappers from connection settings. No database work happens here:
		/// tables are checked and created only when LoadCapabilities runs.
		/// </summary>
		public DbMetadataStorage(IConnectionHost owner, string name):
			  base(owner)
		{
			cacheCatalog = connection.GetConnectionProperty("cachecatalog");
			cacheSchema = connection.GetConnectionProperty("cacheschema");
			// Defaults to false when the setting is absent, which selects the shared-session mode.
			isRealDbSupportPooling = connection.GetBoolSetting("CacheDbHasPoolingEnabled", false);
			//set the instance to tables
			string prefix = StringUtil.IsNullOrEmpty(name)? "":name+"_";
			// A non-empty name prefixes every table name, so the name "a" gives
			// "a_sys_metadata_status". A null or empty name leaves the bare names. The five tables
			// are built in the same catalog and schema.
			statusTable = new StatusTable(new EvdeFen.Sql.SqlTable(cacheCatalog, cacheSchema, prefix+"sys_metadata_status"));
			columnsTable = new ColumnTableBase(new EvdeFen.Sql.SqlTable(cacheCatalog, cacheSchema, prefix+"sys_metadata_columns"));
			objectsTable = new ObjectTable(new EvdeFen.Sql.SqlTable(cacheCatalog,cacheSchema, prefix+"sys_metadata_objects"));
			indexesTable = new IndexTable(new EvdeFen.Sql.SqlTable(cacheCatalog, cacheSchema, prefix+"sys_metadata_indexes"));
			spParamsTable = new ParameterTable(new EvdeFen.Sql.SqlTable(cacheCatalog, cacheSchema, prefix+"sys_metadata_spparams"));
			singletonRealDb = null;//prepare for lazy initialization
			singletonRealDbWrite = null;//prepare for lazy initialization
		}

		#endregion

		#region inner methods

		/// <summary>
		/// In pooling mode this returns a fresh connected session with its timeout set, which
		/// ReleaseRealDB later disconnects. Otherwise it returns the shared session, created once
		/// by double-checked locking.
		/// </summary>
		private ISessionAccess GetRealDB()
		{
			if(isRealDbSupportPooling)
			{
				// Only pooled sessions get a timeout, taken from RealDbDataAccess.flagZero. The
				// shared session below is connected without one.
				ISessionAccess realDb = connection.CreateSession(true);
				realDb.Connect();
				realDb.SetTimeout(RealDbDataAccess.flagZero);
				return realDb;
			}
			// The unlocked check skips the lock once the session exists. The second check inside
			// the lock stops two threads that both saw null from each creating a session.
			if(singletonRealDb==null)
			{
				// LookupEntry acquires the storage entry by storeKey, so this path depends on
				// LoadCapabilities having set storeKey first.
				lock(LookupEntry("ROOT", null, null, null))
				{
					if(singletonRealDb==null)
					{
						singletonRealDb = connection.CreateSession(true);
						singletonRealDb.Connect();
					}
				}
			}
			return singletonRealDb;
		}

		/// <summary>
		/// Disconnects only the sessions GetRealDB created for a single call. In shared mode the
		/// session stays open until Reset.
		/// </summary>
		private void ReleaseRealDB(ISessionAccess realDb)
		{
			if(isRealDbSupportPooling)
			{
				realDb.Disconnect();
			}
			//else do nothing
		}

		/// <summary>
		/// Mirrors GetRealDB for writes: a new transactional session per call when pooling,
		/// otherwise one shared session built by DoGetRealDBWrite under the ROOT lock and kept for
		/// later calls.
		/// </summary>
		private ISessionAccess GetRealDBWrite()
		{
			if(isRealDbSupportPooling)
			{
				return DoGetRealDBWrite();
			}
			if(singletonRealDbWrite==null)
			{
				lock(LookupEntry("ROOT", null, null, null))
				{
					if(singletonRealDbWrite==null)
						singletonRealDbWrite = DoGetRealDBWrite();
				}
			}
			return singletonRealDbWrite;
		}

		/// <summary>
		/// Opens a session ready for the transactional writes: it connects, requires GetCache().v
		/// to be true, and turns auto-commit off. Each failure is rethrown as ProviderException,
		/// and the finally block disconnects the half-built session so that a failed call leaves no
		/// open connection behind.
		/// </summary>
		private ISessionAccess DoGetRealDBWrite()
		{
			//the coming operations must run in a transaction, so auto-commit is disabled
			ISessionAccess realDbWrite = null;
			// Cleared only after every step has succeeded. Until then the finally block treats any
			// exit as a failure.
			bool throwEx = true;
			try
			{
				try
				{
					realDbWrite = connection.CreateSession(true);
					realDbWrite.Connect();
				}
				catch(Exception e)
				{   
					throw new ProviderException("DbMetadataStorage", "Error while connect to the write realDb: "+StringUtil.sw(e), e);
				}
				// When this is false the session is refused: the message is logged, if a logger is
				// set, and thrown as ProviderException.
				if(!realDbWrite.GetCache().v)
				{
					String message = "The realDB doesn't support transaction! The metadata cache failed!";
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), message);
					throw new ProviderException("DbMetadataStorage", message);
				}
				try
				{
					// The Set methods call BeginTransaction, CommitTransaction and
					// RollbackTransaction themselves, and they rely on auto-commit being off so
					// their statements do not commit one by one.
					realDbWrite.SetAutoCommit(false);
				}
				catch(Exception autoCommitException)
				{
					throw new ProviderException("DbMetadataStorage", "Unable to disable the auto-commit feature. "+StringUtil.sw(autoCommitException), autoCommitException);
				}
				throwEx = false;
				return realDbWrite;
			}
			finally
			{
				// Runs on every failure path after the session object exists, including a failed
				// Connect, since realDbWrite is assigned before Connect is called.
				if(throwEx && realDbWrite!=null)
				{
					realDbWrite.Disconnect();
				}
			}
		}

		/// <summary>
		/// Counterpart of ReleaseRealDB for write sessions. The shared write session is kept open
		/// with auto-commit off.
		/// </summary>
		private void ReleaseRealDBWrite(ISessionAccess realDbWrite)
		{
			if(isRealDbSupportPooling)
			{
				realDbWrite.Disconnect();
			}
			//else do nothing
		}

		#endregion

		/// <summary>
		/// Runs the base setup, derives storeKey, then creates any missing cache tables. storeKey
		/// must be set before GetRealDB is called, because in non-pooling mode GetRealDB locks on
		/// an object from LookupEntry, which acquires the storage entry by that key.
		/// </summary>
		public override void LoadCapabilities() 
		{
			base.LoadCapabilities();
			Hasher128 hasher = new Hasher128();
			// The digest covers the whole string returned by GetOAuthConnectionString, so any
			// difference in it gives a different storeKey and so a different storage entry.
			hasher.WriteString(((ProviderConnection)connection).GetOAuthConnectionString());
			storeKey = hasher.GetDigestString();
			// Serializes the table check and creation with any other code that locks on this same
			// instance.
			lock(this)
			{
				ISessionAccess localRealDb = GetRealDB();
				try
				{
					// The read session only checks which tables exist. createTables opens its own
					// write session for any table it must create and sets the expiry window on all
					// five.
					createTables(localRealDb, new MetadataTableBase[]{statusTable, objectsTable, columnsTable, spParamsTable, indexesTable});
				}
				finally
				{
					// Releases the read session even when createTables throws its EngineException.
					ReleaseRealDB(localRealDb);
				}
			}
		}

        /// <summary>
        /// In non-pooling mode this disconnects both shared sessions under the ROOT lock and then
        /// releases the storage entry for storeKey. In pooling mode there is no shared session to
        /// close, and it returns without releasing the entry.
        /// </summary>
        public override void Reset()
		{
			if(isRealDbSupportPooling)
			{
				return;
			}
			if(singletonRealDb != null)
			{
				lock(LookupEntry("ROOT", null, null, null))
				{
					// The disconnect happens under the same lock that guards creation, so it does
					// not run while GetRealDB is creating the session.
					singletonRealDb.Disconnect();
				}
			}
			if(singletonRealDbWrite != null)
			{
				lock(LookupEntry("ROOT", null, null, null))
				{
					singletonRealDbWrite.Disconnect();
				}
			}
			// Releases the registry entry that LookupEntry or LookupObject acquired with the same
			// key.
			storage.Release(storeKey);
		}

		/// <summary>
		/// Clear the existing metadata records, either all of them ("ROOT") or those of one table ("TABLE").
		/// </summary>
        public override void LoadObjects(string cat, string sch, string tab, string objType, string objSubType)
        {
			// Runs in one transaction on the write session. On any failure it logs, tries a
			// rollback and rethrows; the finally block releases the session in every case.
			ISessionAccess realDbWrite = GetRealDBWrite();
            try
            {
                try {
                    realDbWrite.BeginTransaction(); //make sure the "clear" process is added into a single transaction
                } catch(Exception beginException) {
                    throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
                }
				// objType must not be null. "ROOT" empties all five cache tables, status rows
				// included, so every later Get returns null, meaning not cached, until data is
				// stored again.
				if(objType.Equals("ROOT"))
				{
					// Each delete-all statement is closed right after it runs, so the same
					// TableQuery variable can be reused for the next table.
					TableQuery pStmt = this.statusTable.CreateDeleteQuery();
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					pStmt = this.objectsTable.CreateDeleteQuery();
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					pStmt = this.columnsTable.CreateDeleteQuery();
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					pStmt = this.indexesTable.CreateDeleteQuery();
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					pStmt = this.spParamsTable.CreateDeleteQuery();
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
				}
				else if(objType.Equals("TABLE"))
				{
					// Only the TABLE branch needs a subtype. A null subtype is rejected with the
					// error from ErrorFactory.Y, and the catch below rolls back the transaction
					// already begun.
					if(objSubType==null)
						throw ErrorFactory.Y("DbMetadataStorage", "Not Support.");
					// Passing null arrays to the insert helpers deletes the rows and the status
					// row of this table without writing new ones, so later GetColumns or
					// GetIndexes calls report it as not cached. "*" clears both, "INDEXES" or
					// "COLUMNS" clears one, and any other subtype changes nothing.
					if(objSubType.Equals("*"))
					{
						InsertColumnInfo(realDbWrite, cat, sch, tab, null);
						InsertIndexInfo(realDbWrite, cat, sch, tab, null);
					}
					else if(objSubType.Equals("INDEXES"))
					{
						InsertIndexInfo(realDbWrite, cat, sch, tab, null);
					}
					else if(objSubType.Equals("COLUMNS"))
					{
						InsertColumnInfo(realDbWrite, cat, sch, tab, null);
					}
				}
                // Also reached with nothing deleted when objType is neither "ROOT" nor "TABLE";
                // the empty transaction is still committed.
                realDbWrite.CommitTransaction();
			}
			catch(Exception e)
			{
				if(Logger!=null)
					Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert IndexInfo into the cache database. "+StringUtil.sw(e));
				try {
					// A failed rollback is only logged, so the exception rethrown is always the
					// one that caused the failure.
					realDbWrite.RollbackTransaction();
				} catch(Exception) {
					if(Logger!=null){
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
					}
				}
				// A throw without an operand keeps the original stack trace for the caller.
				throw;
			}
			finally
			{
				// Disconnects only in pooling mode; in shared mode the session stays open for the
				// next write.
				ReleaseRealDBWrite(realDbWrite);
			}
        }


        public override void LoadIndexes()
        {
            // Passes "ROOT", which empties all five cache tables; the "*" subtype plays no part in
            // that branch.
            LoadObjects(null, null, null, "ROOT", "*");
        }
		

		/// <summary>
		/// Get the catalog information.
		/// </summary>
		/// <returns>An array of CatalogInfo, or <B>null</B> if catalog is not cached before.</returns>
		public override CatalogInfo[] GetCatalogs()
		{
			// Cached rows are returned as soon as any exist; the status row is read only when none
			// come back.
			ISessionAccess realDbRead = GetRealDB();
			try
			{	
				//try to query from metadata tables.
				CatalogInfo[] catalogs;
				// Selects the rows with ObjectType "CATALOG", ordered by Index, which is the order
				// in which SetCatalogs inserted them.
				TableQuery pStmt = this.objectsTable.CreateSelectAllQuery();
				try
				{
					IResultSet resultSet = pStmt.Execute(realDbRead);
					// ReadCatalogs checks expiry against the first row's CreateTime and throws
					// MetadataException when it is too old. The finally blocks still close the
					// query and release the session as the exception propagates.
					catalogs = this.objectsTable.ReadCatalogs(resultSet);
				}
				finally
				{
					pStmt.Close();
				}
				//if successful, return them, otherwise query from host
				if(catalogs!=null && catalogs.Length>0)
					return catalogs;
				string status;
				// Both branches read the same status row, keyed ROOT/CATALOG with null names; the
				// first goes through the name-based overload of GetFetchStatus.
				if(ProviderHelpers.QueryFullMetadataContains(connection, "Catalogs"))
				{
					status = GetFetchStatus(realDbRead, "Catalogs", null, null);
				}
				else
				{
					status = GetFetchStatus(realDbRead, null, null, null, "ROOT", "CATALOG");
				}
				// Only "E", known empty, yields an empty array. An "F" status with no rows, or no
				// status at all, gives null, which tells the caller that the catalogs must be
				// fetched.
				if(StringUtil.Iq("E", status))
				{
					return new CatalogInfo[0];//empty array
				}
				return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Get the schema information by catalog name.
		/// </summary>
		/// <param name="catalogName">Catalog name which schemas belongs to.</param>
		/// <returns>An array of SchemaInfo, blank if the schemas are known to be empty, or <B>null</B> if they are not cached.</returns>
		public override SchemaInfo[] GetSchemas(string catalogName)
		{
			ISessionAccess realDbRead = GetRealDB();
			try
			{	
				//try to query from metadata tables.
				SchemaInfo[] schemas;
				// BuildCatalogSelect filters schema rows, not catalog rows, by CatalogName. A null
				// catalogName returns the schemas of every catalog.
				TableQuery pStmt = this.objectsTable.BuildCatalogSelect(catalogName);
				try
				{
					schemas = this.objectsTable.ReadSchemas(pStmt.Execute(realDbRead));
				}
				finally
				{
					pStmt.Close();
				}
				if(schemas!=null && schemas.Length>0)
					return schemas;
				string status;
				// With the "Schemas" flag the status row is keyed CATALOG/SCHEMA with a null
				// catalog; otherwise it is keyed by the given catalog name. A non-null name still
				// matches a status row whose catalog is null, as BuildSelectByKey accepts either.
				if(ProviderHelpers.QueryFullMetadataContains(connection, "Schemas"))
				{
					status = GetFetchStatus(realDbRead, "Schemas", null, null);
				}
				else
				{
					status = GetFetchStatus(realDbRead, catalogName, null, null, "CATALOG", "SCHEMA");
				}
				// Same rule as for catalogs: only "E" becomes an empty array, and anything else
				// without rows becomes null.
				if(StringUtil.Iq("E", status))
				{
					return new SchemaInfo[0];//empty array
				}
				return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Get the table information by catalog name, schema name and table name.
		/// The last parameter types is used to filter the result set.  
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="tableName">Table name.</param>
		/// <param name="tableTypes">Table types; all allowed types when null.</param>
		/// <returns>An array of TableInfo, blank if the tables are known to be empty, or <B>null</B> if they are not cached.</returns>
		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			ISessionAccess realDbRead = GetRealDB();
			try
			{
				// Names are resolved through the base class first, and both the status lookup and
				// the row query below use the resolved names.
				catalogName = ResolveCatalog(catalogName);
				schemaName = ResolveSchema(schemaName);
				if(tableTypes==null)
				{
					// A null types array means every allowed type, and each of them then needs its
					// own status row for the tables to count as cached.
					tableTypes = AllowedTypes.T();
				}
				//determine the table/schema/catalog's status
				string tableStatus = null;
				// Combines the per-type statuses through aggregateTableStatus. One missing type
				// row makes the whole result null.
				for(int i=0; i<tableTypes.Length; i++)
				{
					// Keyed by schema with the table type as subtype, matching the rows SetTables
					// writes per type when it is called without a table name.
					String status = GetFetchStatus(realDbRead, catalogName, schemaName, null, "SCHEMA", tableTypes[i]);
					tableStatus = aggregateTableStatus(tableStatus, status);
					// Breaking here makes one missing type final: without it, a later "F" or "E"
					// would overwrite the null and the tables would wrongly count as cached.
					if(tableStatus==null) break;
				}
				// With no complete status, a request for all tables returns null. A request for
				// one table can still be answered from a row stored by LoadTable or by SetTables
				// with a table name, since those calls store rows without a status.
				if(tableStatus==null)
				{//the upper cache structure does not exist, return null directly
					if(tableName==null) //we can say that "ALL" tables are not cached.
						return null;
					else 
					{
						TableInfo[] tmp = null;
						// The requested types are part of the filter, so a single-table row stored
						// under another type is not found.
						TableQuery pStmt = this.objectsTable.BuildTableSelect(catalogName, schemaName, tableName, tableTypes);
						try
						{
							tmp = this.objectsTable.ReadTables(pStmt.Execute(realDbRead));
						}
						finally
						{
							pStmt.Close();
						}
						// An empty result here is reported as not cached rather than as known
						// empty.
						if(tmp==null || tmp.Length==0)
							return null;
						else
							return tmp;
					}
				}
				else if(StringUtil.Iq("F", tableStatus))
				{//full cached, we should read all the tables from the cache storage
					// At least one type is fully cached. The query still filters by every
					// requested type, so types recorded only as "E" add no rows, and a given
					// tableName narrows it to that table.
					TableQuery pStmt = this.objectsTable.BuildTableSelect(catalogName, schemaName, tableName, tableTypes);
					try
					{	
						return this.objectsTable.ReadTables(pStmt.Execute(realDbRead));
					}
					finally
					{
						pStmt.Close();
					}
				}
				else if(StringUtil.Iq("E", tableStatus))
				{	//null table
					// Every requested type was recorded as empty.
					return new TableInfo[0];
				}
				else
					return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Get the procedure information by catalog name, schema name and procedure name.
		/// </summary>
		/// <returns>An array of SpInfo, blank if the procedures are known to be empty, or <B>null</B> if they are not cached.</returns>
		public override SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			ISessionAccess realDbRead = GetRealDB();
			try
			{
				catalogName = ResolveCatalog(catalogName);
				schemaName = ResolveSchema(schemaName);
				SpInfo[] procedures;
				// Names are placed into the statement as literals, so this query carries no
				// parameters.
				TableQuery pStmt = this.objectsTable.BuildProcedureSelect(catalogName, schemaName, procedureName);
				try
				{
					IResultSet resultSet = pStmt.Execute(realDbRead);
					procedures = this.objectsTable.ReadProcedures(resultSet);
				}
				finally
				{
					pStmt.Close();
				}
				if(procedures!=null && procedures.Length>0)
					return procedures;
				string status;
				// With the "Procedures" flag the status key has null names; otherwise it is the
				// resolved catalog and schema under SCHEMA/PROCEDURE.
				if(ProviderHelpers.QueryFullMetadataContains(connection, "Procedures"))
				{
					status = GetFetchStatus(realDbRead, "Procedures", null, null);
				}
				else
				{
					status = GetFetchStatus(realDbRead, catalogName, schemaName, null, "SCHEMA", "PROCEDURE");
				}
				if(StringUtil.Iq("E", status))
				{
					return new SpInfo[0];//empty array
				}
				return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Get the column information by catalog name, schema name and table name.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="tableName">Table name.</param>
		/// <returns>An array of ColumnInfo, blank if the columns are known to be empty, or <B>null</B> if they are not cached.</returns>
		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			ISessionAccess realDbRead = GetRealDB();
			try
			{
				catalogName = ResolveCatalog(catalogName);
				schemaName = ResolveSchema(schemaName);
				ColumnInfo[] columns;
				// Any name still null after resolution drops its filter, so a null table name
				// reads the cached columns of every table in scope.
				TableQuery pStmt = this.columnsTable.BuildColumnSelect(catalogName, schemaName, tableName);
				try
				{
					IResultSet resultSet = pStmt.Execute(realDbRead);
					columns = this.columnsTable.ReadColumns(resultSet);
				}
				finally
				{
					pStmt.Close();
				}
				if(columns!=null && columns.Length>0)
					return columns;
				string status;
				// With the "Columns" flag the status is read from the all-null TABLE/COLUMNS key
				// that InsertColumnInfo writes under the same flag; otherwise from the key for
				// this one table.
				if(ProviderHelpers.QueryFullMetadataContains(connection, "Columns"))
				{
					status = GetFetchStatus(realDbRead, "Columns", null, null);
				}
				else
				{
					status = GetFetchStatus(realDbRead, catalogName, schemaName, tableName, "TABLE", "COLUMNS");
				}
				// An "F" status here returns the array just read, which has no elements at this
				// point.
				if(StringUtil.Iq("F", status))
				{
					return columns;
				}
				else if(StringUtil.Iq("E", status))
				{
					return new ColumnInfo[0];//empty array
				}
				return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Get the procedure parameters information by catalog name, schema name and procedure name.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="procedureName">Procedure name.</param>
		/// <returns>An array of SpParameterInfo, blank if the parameters are known to be empty, or <B>null</B> if they are not cached.</returns>
		public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			ISessionAccess realDbRead = GetRealDB();
			try
			{
				catalogName = ResolveCatalog(catalogName);
				schemaName = ResolveSchema(schemaName);
				SpParameterInfo[] params_;
				// Null names drop their filter, as in BuildColumnSelect; the ProcedureName column
				// takes the place of TableName.
				TableQuery pStmt = spParamsTable.BuildParameterSelect(catalogName, schemaName, procedureName);
				try
				{
					IResultSet resultSet = pStmt.Execute(realDbRead);
					params_ = spParamsTable.ReadParameters(resultSet);
				}
				finally
				{
					pStmt.Close();
				}
				if(params_!=null && params_.Length>0)
					return params_;
				string status;
				// When the "Procedures" flag is set, this reads the SCHEMA/PROCEDURE status;
				// otherwise the PROCEDURE/PROCEDUREPARAMETERS status of this procedure. Only "E"
				// turns into an empty array.
				if(ProviderHelpers.QueryFullMetadataContains(connection, "Procedures"))
				{
					status = GetFetchStatus(realDbRead, "Procedures", null, null);
				}
				else
				{
					status = GetFetchStatus(realDbRead, catalogName, schemaName, procedureName, "PROCEDURE", "PROCEDUREPARAMETERS");
				}
				if(StringUtil.Iq("E", status))
				{
					return new SpParameterInfo[0];//empty array
				}
				return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Get the index information by catalog name, schema name and table name.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="tableName">Table name.</param>
		/// <returns>An array of IndexInfo, blank if the indexes are known to be empty, or <B>null</B> if they are not cached.</returns>
		public override IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			ISessionAccess realDbRead = GetRealDB();
			try
			{
				catalogName = ResolveCatalog(catalogName);
				schemaName = ResolveSchema(schemaName);
				IndexInfo[] indexes;
				// IndexTable reuses the column-table select builder, which works because its
				// CatalogName, SchemaName and TableName columns carry the same names.
				TableQuery pStmt = indexesTable.BuildColumnSelect(catalogName, schemaName, tableName);
				try
				{
					IResultSet resultSet = pStmt.Execute(realDbRead);
					indexes = indexesTable.ReadIndexes(resultSet);
				}
				finally
				{
					pStmt.Close();
				}
				if(indexes!=null && indexes.Length>0)
					return indexes;
				// InsertIndexInfo always writes index status per table under subtype "INDEX", with
				// or without the full-metadata flag. The subtype strings are compared exactly.
				string status = GetFetchStatus(realDbRead, catalogName, schemaName, tableName, "TABLE", "INDEX");

				if(StringUtil.Iq("E", status))
				{
					return new IndexInfo[0];//empty array
				}
				return null;
			}
			finally
			{
				ReleaseRealDB(realDbRead);
			}
		}


		/// <summary>
		/// Primary keys are not cached; always returns an empty array.
		/// </summary>
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalogName, string schemaName, string tableName)
		{
			return new PrimaryKeyInfo[0];
		}

		/// <summary>
		/// Foreign keys are not cached; always returns an empty array.
		/// </summary>
		public override ForeignKeyInfo[] GetForeignKeys(string catalogName, string schemaName, string tableName, int foreignKeyType)
		{
			return new ForeignKeyInfo[0];
		}


		/// <summary>
		/// Insert catalog information.
		/// </summary>
		/// <param name="catalogInfos">catalog info</param>
		public override void SetCatalogs(CatalogInfo[] catalogInfos)
		{
			// Replaces every cached catalog in one transaction: lock, delete all catalog rows,
			// batch insert, then replace the ROOT/CATALOG status. Any failure rolls back, leaving
			// the previous rows and status in place.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					// Locks the status table and the object table. The cast to RealDbDataAccess or
					// the lock itself may fail on other session types; such failures are ignored
					// and the write goes on without the lock.
					lockTables.Add(statusTable.GetTable());
					// The cast to MetadataTableBase calls the base GetTable, which returns the
					// SqlTable. ObjectTable hides it with a GetTable that returns the schema
					// insert parser instead.
					lockTables.Add(((MetadataTableBase)objectsTable).GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}
					// Deletes every catalog row before inserting, so the stored set is exactly the
					// array passed in.
					TableQuery pStmt = this.objectsTable.BuildCatalogDelete();
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//insert
					if(catalogInfos!=null && catalogInfos.Length>0)
					{
						SqlParser parser = this.objectsTable.CatalogInsertParser();
						// Rows are written only when the session implements IBatchOperationMgr;
						// otherwise the delete and the status update still happen.
						if(realDbWrite is IBatchOperationMgr)
						{
							QueryParameter qp1 = new QueryParameter("p0", 11, null);
							QueryParameter qp2 = new QueryParameter("p1", 16, null);
							QueryParameter qp3 = new QueryParameter("p2", 16, null);
							// The timestamp is taken once, when the parameter is built, so every
							// row in this batch gets the same CreateTime.
							QueryParameter qp4 = new QueryParameter("p3", 6, DateTimeValue.U());
							QueryParameterCollection collection = new QueryParameterCollection(4);
							collection.Add(qp1);
							collection.Add(qp2);
							collection.Add(qp3);
							collection.Add(qp4);
							IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
							ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
							for(int i=0; i<catalogInfos.Length; i++)
							{
								// Index is 1-based: three catalogs get 1, 2 and 3, which is also
								// the order in which ReadCatalogs returns them.
								qp1.SetValue(1+i);
								qp2.SetValue(catalogInfos[i].GetCatalogName());
								qp3.SetValue(stringOper.SerializeExtraInfo(catalogInfos[i]));
								// The same parameter objects receive new values for each row
								// before AddBatch is called.
								batchOperator.AddBatch(null, parser, collection);
							}
							try
							{
								batchOperator.ExecuteBatch();
							}
							finally
							{
								// ClearBatch runs even when ExecuteBatch throws, so the session's
								// batch is empty for the next caller.
								batchOperator.ClearBatch();
							}
						}
					}
					//update the status for root
					ItemList2<string> includedTypes = new ItemList2<string>();
					includedTypes.Add("CATALOG");
					// Removes the old ROOT/CATALOG status before inserting the new one, so exactly
					// one such row exists after the commit.
					pStmt = this.statusTable.CreateDeleteByKeysQuery(null, null, null, "ROOT", includedTypes);
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					// A null or empty array is recorded as "E", so a later GetCatalogs returns an
					// empty array instead of null.
					string status = (catalogInfos!=null && catalogInfos.Length>0)? "F":"E";
					pStmt = this.statusTable.CreateInsertQuery(null, null, null, "ROOT", "CATALOG", status);
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//commit
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					// The commit follows the unlock attempt; both run only when every step above
					// has succeeded.
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					// Logs, tries a rollback and rethrows; a failed rollback is only logged.
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert CatalogInfo into the cache database. "+StringUtil.sw(e));
					
					try {
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null) {
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				// Disconnects only in pooling mode; the shared write session stays open with
				// auto-commit off.
				ReleaseRealDBWrite(realDbWrite);
			}
		}


		/// <summary>
		/// Insert schema information.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaInfos">Schema info.</param>
		public override void SetSchemas(string catalogName, SchemaInfo[] schemaInfos)
		{
			// Same transaction, lock and replace pattern as SetCatalogs, limited to the schema
			// rows of one catalog.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					lockTables.Add(statusTable.GetTable());
					lockTables.Add(((MetadataTableBase)objectsTable).GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}

					// Deletes only the schema rows of this catalog; a null catalogName deletes
					// every schema row.
					TableQuery pStmt = this.objectsTable.BuildSchemaDelete(catalogName);
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//insert
					if(schemaInfos!=null && schemaInfos.Length>0)
					{
						// This GetTable is ObjectTable's own method, so it returns the parser for
						// the schema insert statement and not the SqlTable.
						SqlParser parser = this.objectsTable.GetTable();
						if(realDbWrite is IBatchOperationMgr)
						{
							QueryParameter qp1 = new QueryParameter("p0", 11, null);
							QueryParameter qp2 = new QueryParameter("p1", 16, null);
							QueryParameter qp3 = new QueryParameter("p2", 16, null);
							QueryParameter qp4 = new QueryParameter("p3", 16, null);
							QueryParameter qp5 = new QueryParameter("p4", 6, DateTimeValue.U());
							QueryParameterCollection collection = new QueryParameterCollection(5);
							collection.Add(qp1);
							collection.Add(qp2);
							collection.Add(qp3);
							collection.Add(qp4);
							collection.Add(qp5);
							IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
							ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
							for(int i=0; i<schemaInfos.Length; i++)
							{
								// Index is 1-based per call, so the schemas of one catalog come
								// back from GetSchemas in array order.
								qp1.SetValue(1+i);
								qp2.SetValue(schemaInfos[i].GetCatalogName());
								qp3.SetValue(schemaInfos[i].GetSchemaName());
								qp4.SetValue(stringOper.SerializeExtraInfo(schemaInfos[i]));
								batchOperator.AddBatch(null, parser, collection);
							}
							try
							{
								batchOperator.ExecuteBatch();
							}
							finally
							{
								batchOperator.ClearBatch();
							}
						}
					}
					
					//update the status
					string realCat;
					// Under the "Schema" flag the status row gets a null catalog, which
					// BuildSelectByKey matches for any catalog name; otherwise it is keyed by the
					// resolved catalog.
					if(ProviderHelpers.QueryFullMetadataContains(connection, "Schema"))
					{
						realCat = null;
					}
					else
					{
						realCat = ResolveCatalog(catalogName);
					}
					ItemList2<string> includedTypes = new ItemList2<string>();
					includedTypes.Add("SCHEMA");
					pStmt = this.statusTable.CreateDeleteByKeysQuery(realCat, null, null, "CATALOG", includedTypes);//update cata's
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					// A null or empty array records "E", turning a later empty GetSchemas result
					// into an empty array instead of null.
					string status = (schemaInfos!=null && schemaInfos.Length>0)? "F":"E";
					pStmt = this.statusTable.CreateInsertQuery(realCat, null, null, "CATALOG", "SCHEMA", status);//update cata's
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//commit
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert CatalogInfo into the cache database. "+StringUtil.sw(e));
					try 
					{
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null){
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseRealDBWrite(realDbWrite);
			}
		}


		/// <summary>
		/// Insert table information.
		/// The status is only updated when no single table name is given.
		/// </summary>
		/// <param name="types">Table types; all allowed types when null.</param>
		/// <param name="tableInfos">Table info.</param>
		public override void SetTables(string cat, string sch, string tab, string[] types, TableInfo[] tableInfos)
		{
			// Replaces table rows in one transaction. Status rows are written only when tab is
			// null, that is, for a request that covers every table of the given types.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					lockTables.Add(statusTable.GetTable());
					lockTables.Add(((MetadataTableBase)objectsTable).GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}

					// Deletes the table rows matching the given names and types before inserting;
					// null names and null types widen the delete. These names are used as passed,
					// while the status keys below are resolved.
					TableQuery pStmt = this.objectsTable.BuildTableDelete(cat, sch, tab, types);
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//insert
					if(tableInfos!=null && tableInfos.Length>0)
					{
						// When the session provides a table builder, the rows are bulk-loaded from
						// a DataTable inside the open transaction; otherwise they go through the
						// batch insert.
						ConnectionSettings cacheQueryDataTable = new ConnectionSettings();
						cacheQueryDataTable.t = 4000;
						cacheQueryDataTable.K = 1800;
						ITableBuilder queryString = realDbWrite.CreateTableBuilder(cacheQueryDataTable);
						if(queryString!=null)
						{
							try
							{
								// Binding the builder to the current transaction keeps the bulk
								// load inside the same commit or rollback as the delete above.
								queryString.SetTransaction(realDbWrite.GetTransaction());
								queryString.AddTable(((MetadataTableBase)objectsTable).GetTable());
								queryString.LoadTable(this.objectsTable.TablesToDataTable(tableInfos));
							}
							finally
							{
								// ClearTable runs whether or not the load succeeded.
								queryString.ClearTable();
							}
						}
						else
						{
							// Batch fallback used when the session offers no table builder; rows
							// are written only if the session implements IBatchOperationMgr.
							SqlParser parser = this.objectsTable.TableInsertParser();
							if(realDbWrite is IBatchOperationMgr)
							{
								QueryParameter qp1 = new QueryParameter("p0", 11, null);
								QueryParameter qp2 = new QueryParameter("p1", 16, null);
								QueryParameter qp3 = new QueryParameter("p2", 16, null);
								QueryParameter qp4 = new QueryParameter("p3", 16, null);
								QueryParameter qp5 = new QueryParameter("p4", 16, null);
								QueryParameter qp6 = new QueryParameter("p5", 16, null);
								QueryParameter qp7 = new QueryParameter("p6", 16, null);
								QueryParameter qp8 = new QueryParameter("p7", 3, null);
								QueryParameter qp9 = new QueryParameter("p8", 16, null);
								QueryParameter qp10 = new QueryParameter("p9", 6, DateTimeValue.U());
								QueryParameterCollection collection = new QueryParameterCollection(10);
								collection.Add(qp1);
								collection.Add(qp2);
								collection.Add(qp3);
								collection.Add(qp4);
								collection.Add(qp5);
								collection.Add(qp6);
								collection.Add(qp7);
								collection.Add(qp8);
								collection.Add(qp9);
								collection.Add(qp10);
								IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
								ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
								for(int i=0; i<tableInfos.Length; i++)
								{
									// Index is 1-based, matching the values TablesToDataTable
									// writes on the builder path.
									qp1.SetValue(1+i);
									qp2.SetValue(tableInfos[i].GetCatalogName());
									qp3.SetValue(tableInfos[i].GetSchemaName());
									qp4.SetValue(tableInfos[i].GetTableName());
									qp5.SetValue(tableInfos[i].GetTableType());
									qp6.SetValue(tableInfos[i].GetProperties());
									qp7.SetValue(tableInfos[i].GetRemark());
									qp8.SetValue(tableInfos[i].GetIsHidden());
									qp9.SetValue(stringOper.SerializeExtraInfo(tableInfos[i]));
									batchOperator.AddBatch(null, parser, collection);
								}
								try
								{
									if(tableInfos.Length > 0) {
										batchOperator.ExecuteBatch();
									}
								}
								finally
								{
									batchOperator.ClearBatch();
								}
							}
						}
					}
					//update the status
					if(tab==null)
					{
						// Status rows are written only for a request covering all tables of the
						// schema. A single-table store leaves the status alone, and GetTables then
						// finds such a row by its name.
						cat = ResolveCatalog(cat);
						sch = ResolveSchema(sch);
						// Null types default to every allowed type, so the status rows cover the
						// same set that GetTables checks for a null types array.
						if(types==null)
							types = AllowedTypes.T();
						ItemList2<string> includedTypes = new ItemList2<string>();
						for(int i=0; i<types.Length; i++)
						{
							includedTypes.Add(types[i]);
						}
						pStmt = this.statusTable.CreateDeleteByKeysQuery(cat, sch, null, "SCHEMA", includedTypes);
						try
						{
							pStmt.Execute(realDbWrite);
						}
						finally
						{
							pStmt.Close();
						}
						// With null tableInfos the old status rows are deleted and none are
						// inserted, leaving those types uncached. Any array, even an empty one,
						// gets one status row per type: types ["TABLE","VIEW"] with no tables give
						// two "E" rows.
						if(tableInfos!=null)
						{
							string status = (tableInfos.Length>0)? "F":"E";
							for(int i=0; i<types.Length; i++)
							{
								pStmt = this.statusTable.CreateInsertQuery(cat, sch, null, "SCHEMA", types[i], status);
								try
								{
									pStmt.Execute(realDbWrite);
								}
								finally
								{
									pStmt.Close();
								}
							}
						}
					}
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert TableInfo into the cache database. "+StringUtil.sw(e));
					
					try {
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null) {
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseRealDBWrite(realDbWrite);
			}
		}


		/// <summary>
		/// Insert procedure information.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="procedureName">Procedure name.</param>
		/// <param name="procedureInfos">Procedure info.</param>
		public override void SetProcedures(string catalogName, string schemaName, string procedureName, SpInfo[] procedureInfos)
		{
			// Same pattern as SetTables for procedure rows, always through the batch insert.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					lockTables.Add(statusTable.GetTable());
					lockTables.Add(((MetadataTableBase)objectsTable).GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}

					// Deletes the procedure rows matching the given names; a null name drops that
					// filter.
					TableQuery pStmt = this.objectsTable.BuildProcedureDelete(catalogName, schemaName, procedureName);
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//insert
					if(procedureInfos!=null && procedureInfos.Length>0)
					{
						SqlParser parser = this.objectsTable.ProcedureInsertParser();
						if(realDbWrite is IBatchOperationMgr)
						{
							QueryParameter qp1 = new QueryParameter("p0", 11, null);
							QueryParameter qp2 = new QueryParameter("p1", 16, null);
							QueryParameter qp3 = new QueryParameter("p2", 16, null);
							QueryParameter qp4 = new QueryParameter("p3", 16, null);
							QueryParameter qp5 = new QueryParameter("p4", 16, null);
							QueryParameter qp6 = new QueryParameter("p5", 16, null);
							QueryParameter qp7 = new QueryParameter("p6", 16, null);
							QueryParameter qp8 = new QueryParameter("p7", 6, DateTimeValue.U());
							QueryParameterCollection collection = new QueryParameterCollection(10);
							collection.Add(qp1);
							collection.Add(qp2);
							collection.Add(qp3);
							collection.Add(qp4);
							collection.Add(qp5);
							collection.Add(qp6);
							collection.Add(qp7);
							collection.Add(qp8);
							IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
							ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
							for(int i=0; i<procedureInfos.Length; i++)
							{
								// Index is 1-based, so ReadProcedures returns the procedures in
								// array order.
								qp1.SetValue(1+i);
								qp2.SetValue(procedureInfos[i].GetCatalogName());
								qp3.SetValue(procedureInfos[i].GetSchemaName());
								qp4.SetValue(procedureInfos[i].GetProcedureName());
								qp5.SetValue(procedureInfos[i].GetProcedureType());
								qp6.SetValue(procedureInfos[i].GetDescription());
								qp7.SetValue(stringOper.SerializeExtraInfo(procedureInfos[i]));
								batchOperator.AddBatch(null, parser, collection);
							}
							try
							{
								batchOperator.ExecuteBatch();
							}
							finally
							{
								batchOperator.ClearBatch();
							}
						}
					}

					// As with SetTables, status is written only when no single procedure name is
					// given.
					if(procedureName==null)
					{
						string realCat;
						string realSch;
						// Under the "Procedures" flag the status key has null catalog and schema,
						// which is the key GetProcedures reads when the same flag is set.
						if(ProviderHelpers.QueryFullMetadataContains(connection, "Procedures"))
						{
							realCat = null;
							realSch = null;
						}
						else
						{
							realCat = ResolveCatalog(catalogName);
							realSch = ResolveSchema(schemaName);
						}
						ItemList2<string> includedTypes = new ItemList2<string>();
						includedTypes.Add("PROCEDURE");
						pStmt = this.statusTable.CreateDeleteByKeysQuery(realCat, realSch, null, "SCHEMA", includedTypes);//update schema's
						try
						{
							pStmt.Execute(realDbWrite);
						}
						finally
						{
							pStmt.Close();
						}
						// A null or empty array records "E"; any procedures record "F".
						string status = (procedureInfos!=null && procedureInfos.Length>0)? "F":"E";
						pStmt = this.statusTable.CreateInsertQuery(realCat, realSch, null, "SCHEMA", "PROCEDURE", status);//update schema's
						try
						{
							pStmt.Execute(realDbWrite);
						}
						finally
						{
							pStmt.Close();
						}
					}
					//commit
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert TableInfo into the cache database. "+StringUtil.sw(e));
					
					try {
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null){
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseRealDBWrite(realDbWrite);
			}
		}


		/// <summary>
		/// Insert column information.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="tableName">Table name.</param>
		/// <param name="columnInfos">An array of column info.</param>
		public override void SetColumns(string catalogName, string schemaName, string tableName, ColumnInfo[] columnInfos)
		{
			// Wraps InsertColumnInfo in its own transaction and lock. LoadObjects calls the same
			// helper inside its own transaction instead.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					lockTables.Add(statusTable.GetTable());
					// Locks the status table and the column table, the two tables InsertColumnInfo
					// writes.
					lockTables.Add(columnsTable.GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}

					InsertColumnInfo(realDbWrite, catalogName, schemaName, tableName, columnInfos);
					//commit
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert ColumnInfo into the cache database. "+StringUtil.sw(e));
					
					try {
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null){
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseRealDBWrite(realDbWrite);
			}
		}


		/// <summary>
		/// Insert procedure params information.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="procedureName">Procedure name.</param>
		/// <param name="params_">An array of procedure params info.</param>
		public override void SetProcedureParameters(string catalogName, string schemaName, string procedureName, SpParameterInfo[] params_)
		{
			// Replaces the parameters of one procedure, or of a wider set when names are null,
			// together with their PROCEDURE/PROCEDUREPARAMETERS status, in one transaction.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					lockTables.Add(statusTable.GetTable());
					lockTables.Add(spParamsTable.GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}
					// Deletes the parameter rows for the given names before inserting; null names
					// widen the delete.
					TableQuery pStmt = spParamsTable.BuildParameterDelete(catalogName, schemaName, procedureName);
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					//insert
					if(params_!=null && params_.Length>0)
					{
						SqlParser parser = spParamsTable.ParameterInsertParser();
						if(realDbWrite is IBatchOperationMgr)
						{
							// p0 holds the 1-based position in the array and p1 the parameter's
							// own ordinal; ReadParameters orders its rows by the first.
							QueryParameter qpOrdinal = new QueryParameter("p0", 11, null);
							QueryParameter qpParameterIdx = new QueryParameter("p1", 11, null);
							QueryParameter qpId = new QueryParameter("p2", 16, null);
							QueryParameter qpCatalogName = new QueryParameter("p3", 16, null);
							QueryParameter qpSchemaName = new QueryParameter("p4", 16, null);
							QueryParameter qpProcedureName = new QueryParameter("p5", 16, null);
							QueryParameter qpParameterName = new QueryParameter("p6", 16, null);
							QueryParameter qpParamType = new QueryParameter("p7", 11, null);
							QueryParameter qpDataType = new QueryParameter("p8", 11, null);
							QueryParameter qpColumnSize = new QueryParameter("p9", 11, null);
							QueryParameter qpPrecision = new QueryParameter("p10", 11, null);
							QueryParameter qpScale = new QueryParameter("p11", 11, null);
							QueryParameter qpNullable = new QueryParameter("p12", 3, null);
							QueryParameter qpRequired = new QueryParameter("p13", 3, null);
							QueryParameter qpDataTypeName = new QueryParameter("p14", 16, null);
							QueryParameter qpDescription = new QueryParameter("p15", 16, null);
							QueryParameter qpExtraInfo = new QueryParameter("p16", 16, null);
							QueryParameter qpTime = new QueryParameter("p17", 6, DateTimeValue.U());
							QueryParameterCollection collection = new QueryParameterCollection(18);
							collection.Add(qpOrdinal);
							collection.Add(qpParameterIdx);
							collection.Add(qpId);
							collection.Add(qpCatalogName);
							collection.Add(qpSchemaName);
							collection.Add(qpProcedureName);
							collection.Add(qpParameterName);
							collection.Add(qpParamType);
							collection.Add(qpDataType);
							collection.Add(qpColumnSize);
							collection.Add(qpPrecision);
							collection.Add(qpScale);
							collection.Add(qpNullable);
							collection.Add(qpRequired);
							collection.Add(qpDataTypeName);
							collection.Add(qpDescription);
							collection.Add(qpExtraInfo);
							collection.Add(qpTime);
							IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
							ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
							for(int i=0; i<params_.Length; i++)
							{
								SpParameterInfo parameter = params_[i];
								qpOrdinal.SetValue(1+i);
								qpParameterIdx.SetValue(parameter.GetOrdinal());
								qpId.SetValue(parameter.GetId());
								qpCatalogName.SetValue(parameter.GetCatalogName());
								qpSchemaName.SetValue(parameter.GetSchemaName());
								qpProcedureName.SetValue(parameter.GetProcedureName());
								qpParameterName.SetValue(parameter.GetParameterName());
								qpParamType.SetValue(parameter.GetParamType());
								qpDataType.SetValue(parameter.GetDataType());
								qpColumnSize.SetValue(parameter.GetColumnSize());
								qpPrecision.SetValue(parameter.GetPrecision());
								qpScale.SetValue(parameter.GetScale());
								qpNullable.SetValue(parameter.GetIsNullable());
								qpRequired.SetValue(parameter.GetIsRequired());
								qpDataTypeName.SetValue(parameter.GetDataTypeName());
								qpDescription.SetValue(parameter.GetDescription());
								qpExtraInfo.SetValue(stringOper.SerializeExtraInfo(parameter));
								batchOperator.AddBatch(null, parser, collection);
							}
							try
							{
								batchOperator.ExecuteBatch();
							}
							finally
							{
								batchOperator.ClearBatch();
							}
						}
					}
					string realCat = ResolveCatalog(catalogName);
					string realSch = ResolveSchema(schemaName);
					//clear those ones even not existing
					bool allowedOverAllRequests = ProviderHelpers.QueryFullMetadataContains(connection, "SPParameters");
					if(allowedOverAllRequests)
					{
						pStmt = statusTable.BuildDeleteByKey(null, null, null, "PROCEDURE", new string[]{"PROCEDUREPARAMETERS"});
					}
					else
					{
						pStmt = statusTable.BuildDeleteByKey(realCat, realSch, procedureName, "PROCEDURE", new string[]{"PROCEDUREPARAMETERS"});
					}
					try
					{
						pStmt.Execute(realDbWrite);
					}
					finally
					{
						pStmt.Close();
					}
					// params_ must not be null at this point. An empty array records "E" under the
					// same key the delete used, so that GetProcedureParameters can return an empty
					// array.
					if(params_.Length==0)
					{
						if(allowedOverAllRequests)
						{
							pStmt = this.statusTable.CreateInsertQuery(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
						else
						{
							pStmt = this.statusTable.CreateInsertQuery(realCat, realSch, procedureName, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
					}
					try
					{
						pStmt.Execute(realDbWrite);

					}
					finally
					{
						pStmt.Close();
					}
					//commit
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert SpParameterInfo into the cache database. "+StringUtil.sw(e));
					
					try {
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null){
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseRealDBWrite(realDbWrite);
			}
		}



		/// <summary>
		/// Insert index information.
		/// </summary>
		/// <param name="catalogName">Catalog name.</param>
		/// <param name="schemaName">Schema name.</param>
		/// <param name="tableName">Table name.</param>
		/// <param name="indexInfos">An array of index info.</param>
		public override void SetIndexes(string catalogName, string schemaName, string tableName, IndexInfo[] indexInfos)
		{
			// Same transaction and lock pattern as SetColumns, with the index table locked and
			// InsertIndexInfo doing the work.
			ISessionAccess realDbWrite = GetRealDBWrite();
			try
			{
				try 
				{
					realDbWrite.BeginTransaction(); //make sure the below process is added into a single transaction
				} 
				catch(Exception beginException) 
				{   
					throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "+StringUtil.sw(beginException), beginException);
				}
				try
				{
					//clear all the related tables
					ItemList2<SqlTable> lockTables = new ItemList2<SqlTable>();
					lockTables.Add(statusTable.GetTable());
					lockTables.Add(indexesTable.GetTable());
					try {
						((RealDbDataAccess)realDbWrite).LockTables(lockTables, RealDbDataAccess.deleteFlag);
					} catch(Exception) {
						//ignore, does not support notice lock.
					}

					InsertIndexInfo(realDbWrite, catalogName, schemaName, tableName, indexInfos);
					//commit
					try {
						((RealDbDataAccess)realDbWrite).UnlockTables();
					} catch(Exception) {
						//ignore, does not support commit and notice.
					}
					realDbWrite.CommitTransaction();
				}
				catch(Exception e)
				{
					if(Logger!=null)
						Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while insert IndexInfo into the cache database. "+StringUtil.sw(e));
					
					try {
						realDbWrite.RollbackTransaction();
					} catch(Exception){
						if(Logger!=null){
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Error while rollback transaction. "+StringUtil.sw(e));
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseRealDBWrite(realDbWrite);
			}
		}

		/// <summary>
		/// Primary keys are not cached.
		/// </summary>
		public override void SetPrimaryKeys(string catalogName, string schemaName, string tableName, PrimaryKeyInfo[] primaryKeyInfos)
		{
		}


		/// <summary>
		/// Foreign keys are not cached.
		/// </summary>
		public override void SetForeignKeys(string catalogName, string schemaName, string tableName, int foreignKeyType, ForeignKeyInfo[] foreignKeyInfos)
		{
		}



		/// <summary>
		/// Get the version timestamp of metadata.
		/// </summary>
		/// <returns>A long indicates the version.</returns>
		public override long GetCacheStamp()
		{
			// Returns the same minimum constant on every call, so the reported stamp never
			// changes.
			return IntegerLimits.MinimumValue;
		}

        /// <summary>
        /// Acquires the storage entry for storeKey on first use and keeps it in cacheStorage;
        /// storeKey must already be set by LoadCapabilities. GetRealDB, GetRealDBWrite and Reset
        /// lock on what this returns for "ROOT".
        /// </summary>
        public override object LookupEntry(string objtype, string cat, string sch, string tab)
        {
			if(cacheStorage==null)
				cacheStorage = storage.Acquire(storeKey);
			return cacheStorage.CreateFirst(objtype, cat, sch, tab);
        }

        /// <summary>
        /// Same lazy acquisition as LookupEntry, then delegates to CreateSecond.
        /// </summary>
        public override object LookupObject(string objtype, string cat, string sch, string tab)
        {
			if(cacheStorage==null)
				cacheStorage = storage.Acquire(storeKey);
			return cacheStorage.CreateSecond(objtype, cat, sch, tab);
        }

        public override void LoadTable(TableInfo table)
        {
			// Looks up just this table under its own type. A null result and an empty array both
			// lead to the store below.
			TableInfo[] tables = GetTables(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName(), new string[]{table.GetTableType()});
            if(tables!=null && tables.Length>0)
                return;
            // The store passes a table name, so SetTables writes no status row, and GetTables
            // finds this row later through its by-name lookup.
            SetTables(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName(), new string[]{table.GetTableType()}, new TableInfo[]{table});
        }

        public override void LoadColumns(SqlTable table, ColumnInfo[] cols)
        {
			// Stores the given columns only when none are cached for the table; a null result and
			// an empty one both lead to SetColumns.
			ColumnInfo[] cIfos = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			if(cIfos!=null && cIfos.Length>0)
				return;//already cached
			SetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), cols);
        }



		/*inner prototypes*/

		private static string aggregateTableStatus(string existingOne, string newOne)
		{
			// Worked example over types in order: ["E","F"] gives "F", ["F","E"] gives "F",
			// and ["F",null] or [null,"E"] gives null, as the caller stops at the first null.
			if(newOne==null) return null;
			// The first "E" sets the result only while nothing is set yet; "F" always wins; any
			// other value keeps the current result, so ["E","E"] gives "E".
			if(newOne.Equals("E") && existingOne==null) 
				return "E";
			if(newOne.Equals("F")) 
				return "F";
			return existingOne;
		}


		/// <summary>
		/// Replaces the cached columns and the TABLE/COLUMNS status for one table, or for a wider
		/// set when names are null, inside the caller's transaction; it neither begins nor commits.
		/// A null array clears rows and status and records nothing, an empty array records "E", and
		/// a non-empty array writes rows plus, in full-metadata mode for all tables, an "F".
		/// </summary>
		private void InsertColumnInfo(ISessionAccess realDbWrite, string catalogName, string schemaName, string tableName, ColumnInfo[] columnInfos)
		{
			//we will have to clear all the related tables first
			TableQuery pStmt = columnsTable.BuildColumnDelete(catalogName, schemaName, tableName);
			try
			{
				pStmt.Execute(realDbWrite);
			}
			finally
			{
				pStmt.Close();
			}
			if(columnInfos!=null && columnInfos.Length>0)
			{
				ConnectionSettings cacheQueryDataTable = new ConnectionSettings();
				cacheQueryDataTable.t = 4000;
				cacheQueryDataTable.K = 1800;
				// A null builder selects the batch path; the builder path does not need
				// IBatchOperationMgr.
				ITableBuilder queryString = realDbWrite.CreateTableBuilder(cacheQueryDataTable);
				if(queryString!=null)
				{
					try
					{
						queryString.SetTransaction(realDbWrite.GetTransaction());
						queryString.AddTable(columnsTable.GetTable());
						// ColumnsToDataTable fills every column except Index, DataTypeName and
						// TableType, which stay unset in each row.
						queryString.LoadTable(columnsTable.ColumnsToDataTable(columnInfos));
					}
					finally
					{
						queryString.ClearTable();
					}
				}
				else
				{
					SqlParser parser = columnsTable.ColumnInsertParser();
					if(realDbWrite is IBatchOperationMgr)
					{
						QueryParameter qpOrdinal = new QueryParameter("p0", 11, null);
						QueryParameter qpCat = new QueryParameter("p1", 16, null);
						QueryParameter qpSch = new QueryParameter("p2", 16, null);
						QueryParameter qpTable = new QueryParameter("p3", 16, null);
						QueryParameter qpColumn = new QueryParameter("p4", 16, null);
						QueryParameter qpColumnSize = new QueryParameter("p5", 11, null);
						QueryParameter qpPrecision = new QueryParameter("p6", 11, null);
						QueryParameter qpScale = new QueryParameter("p7", 11, null);
						QueryParameter qpDataType = new QueryParameter("p8", 11, null);
						QueryParameter qpBinaryDataType = new QueryParameter("p9", 11, null);
						QueryParameter qpDbGenerated = new QueryParameter("p10", 3, null);
						QueryParameter qpOwnedByDB = new QueryParameter("p11", 3, null);
						QueryParameter qpHidden = new QueryParameter("p12", 3, null);
						QueryParameter qpNullable = new QueryParameter("p13", 3, null);
						QueryParameter qpReadonly = new QueryParameter("p14", 3, null);
						QueryParameter qpKey = new QueryParameter("p15", 3, null);
						QueryParameter qpAutoIncre = new QueryParameter("p16", 3, null);
						QueryParameter qpDescription = new QueryParameter("p17", 16, null);
						QueryParameter qpReference = new QueryParameter("p18", 16, null);
						QueryParameter qpExtraInfo = new QueryParameter("p19", 16, null);
						// Built once per call, so every column row in this batch shares one
						// CreateTime.
						QueryParameter qpTime = new QueryParameter("p20", 6, DateTimeValue.U());
						QueryParameterCollection collection = new QueryParameterCollection(21);
						collection.Add(qpOrdinal);
						collection.Add(qpCat);
						collection.Add(qpSch);
						collection.Add(qpTable);
						collection.Add(qpColumn);
						collection.Add(qpColumnSize);
						collection.Add(qpPrecision);
						collection.Add(qpScale);
						collection.Add(qpDataType);
						collection.Add(qpBinaryDataType);
						collection.Add(qpDbGenerated);
						collection.Add(qpOwnedByDB);
						collection.Add(qpHidden);
						collection.Add(qpNullable);
						collection.Add(qpReadonly);
						collection.Add(qpKey);
						collection.Add(qpAutoIncre);
						collection.Add(qpDescription);
						collection.Add(qpReference);
						collection.Add(qpExtraInfo);
						collection.Add(qpTime);
						IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
						ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
						for(int i=0; i<columnInfos.Length; i++)
						{
							ColumnInfo column = columnInfos[i];
							// The first value is the column's own ordinal, not its position in the
							// array as with object rows.
							qpOrdinal.SetValue(column.GetOrdinal());
							qpCat.SetValue(column.GetCatalogName());
							qpSch.SetValue(column.GetSchemaName());
							qpTable.SetValue(column.GetTableName());
							qpColumn.SetValue(column.GetColumnName());
							qpColumnSize.SetValue(column.GetColumnSize());
							qpPrecision.SetValue(column.GetPrecision());
							qpScale.SetValue(column.GetScale());
							qpDataType.SetValue(column.GetDataType());
							qpBinaryDataType.SetValue(column.GetBinaryDataType());
							qpDbGenerated.SetValue(column.GetIsDbGenerated());
							qpOwnedByDB.SetValue(column.GetIsOwnedByDB());
							qpHidden.SetValue(column.GetIsHidden());
							qpNullable.SetValue(column.GetIsNullable());
							qpReadonly.SetValue(column.GetIsReadonly());
							qpKey.SetValue(column.GetIsKey());
							qpAutoIncre.SetValue(column.GetIsAutoIncrement());
							qpDescription.SetValue(column.GetDescription());
							qpReference.SetValue(column.GetReference());
							qpExtraInfo.SetValue(stringOper.SerializeExtraInfo(column));
							batchOperator.AddBatch(null, parser, collection);
						}
						try
						{
							batchOperator.ExecuteBatch();
						}
						finally
						{
							batchOperator.ClearBatch();
						}
					}
				}
			}

			//update the status
			string realCat = ResolveCatalog(catalogName);
			string realSch = ResolveSchema(schemaName);
			//clear those ones even not existing
			bool allowedOverAllRequests = ProviderHelpers.QueryFullMetadataContains(connection, "Columns");
			if(allowedOverAllRequests)
			{
				pStmt = statusTable.BuildDeleteByKey(null, null, null, "TABLE", new string[]{"COLUMNS"});
			}
			else
			{
				// Deletes the status for exactly this key; a null table name matches only a status
				// row whose Name is null.
				pStmt = statusTable.BuildDeleteByKey(realCat, realSch, tableName, "TABLE", new string[]{"COLUMNS"});
			}
			try
			{
				pStmt.Execute(realDbWrite);

			}
			finally
			{
				pStmt.Close();
			}
			// Reset so that nothing is executed when no branch below picks a statement.
			pStmt = null;
			if(allowedOverAllRequests)
			{
				// In full-metadata mode an empty array marks all columns "E", and a non-empty
				// array given without a table name marks them "F"; a non-empty array for one table
				// writes no status.
				if(columnInfos!=null && columnInfos.Length==0)
				{
					pStmt = statusTable.CreateInsertQuery(null, null, null, "TABLE", "COLUMNS", "E");
				}
				else if(columnInfos!=null && columnInfos.Length > 0 && tableName==null)
				{
					pStmt = statusTable.CreateInsertQuery(null, null, null, "TABLE", "COLUMNS", "F");
				}
			}
			// An empty array always records "E" under the resolved key, replacing any statement
			// chosen above; in full-metadata mode with an empty array, the "E" row therefore
			// carries the resolved names rather than nulls.
			if(columnInfos!=null && columnInfos.Length==0)
			{
				pStmt = statusTable.CreateInsertQuery(realCat, realSch, tableName, "TABLE", "COLUMNS", "E");
			}
			if(pStmt!=null)
			{
				try
				{
					pStmt.Execute(realDbWrite);
				}
				finally
				{
					pStmt.Close();
				}
			}
		}

		/// <summary>
		/// Replaces the cached indexes and the TABLE/INDEX status for one table inside the caller's
		/// transaction. Only an empty array writes a status row, "E"; rows alone mark a table as
		/// cached, since GetIndexes returns them before it looks at any status.
		/// </summary>
		private void InsertIndexInfo(ISessionAccess realDbWrite, string catalogName, string schemaName, string tableName, IndexInfo[] indexInfos)
		{
			string realSch;
			string realCat;
			//we will have to clear all the related tables first
			TableQuery pStmt = indexesTable.BuildColumnDelete(catalogName, schemaName, tableName);
			try
			{
				pStmt.Execute(realDbWrite);
			}
			finally
			{
				pStmt.Close();
			}
			if(indexInfos!=null && indexInfos.Length > 0)
			{
				SqlParser parser = indexesTable.ColumnInsertParser();
				if(realDbWrite is IBatchOperationMgr)
				{
					// The parameters are addressed by position through collection.Get, so their
					// order must match p0 to p12 of the index insert statement.
					QueryParameterCollection collection = new QueryParameterCollection(13);
					collection.Add(new QueryParameter("p0", 11, null));
					collection.Add(new QueryParameter("p1", 11, null));
					collection.Add(new QueryParameter("p2", 16, null));
					collection.Add(new QueryParameter("p3", 16, null));
					collection.Add(new QueryParameter("p4", 16, null));
					collection.Add(new QueryParameter("p5", 16, null));
					collection.Add(new QueryParameter("p6", 16, null));
					collection.Add(new QueryParameter("p7", 16, null));
					collection.Add(new QueryParameter("p8", 3, null));
					collection.Add(new QueryParameter("p9", 3, null));
					collection.Add(new QueryParameter("p10", 11, null));
					collection.Add(new QueryParameter("p11", 16, null));
					collection.Add(new QueryParameter("p12", 6, DateTimeValue.U()));
					IBatchOperationMgr batchOperator = (IBatchOperationMgr)realDbWrite;
					ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
					for(int i=0; i<indexInfos.Length; i++)
					{
						IndexInfo index = indexInfos[i];
						// p0 is the zero-based array position and fills Index, which orders the
						// ReadIndexes output; p1 is the index's own ordinal.
						collection.Get(0).SetValue(i);
						collection.Get(1).SetValue(index.GetOrdinal());
						collection.Get(2).SetValue(index.GetCatalogName());
						collection.Get(3).SetValue(index.GetSchemaName());
						collection.Get(4).SetValue(index.GetTableName());
						collection.Get(5).SetValue(index.GetColumnName());
						collection.Get(6).SetValue(index.GetIndexName());
						collection.Get(7).SetValue(index.GetSortOrder());
						collection.Get(8).SetValue(index.GetIsUnique());
						collection.Get(9).SetValue(index.GetIsprimary());
						collection.Get(10).SetValue(index.GetType());
						collection.Get(11).SetValue(stringOper.SerializeExtraInfo(index));
						batchOperator.AddBatch(null, parser, collection);
					}
					try
					{
						batchOperator.ExecuteBatch();
					}
					finally
					{
						batchOperator.ClearBatch();
					}
				}
			}
			//update the status
			realCat = ResolveCatalog(catalogName);
			realSch = ResolveSchema(schemaName);
			// Unlike the column status, this key always uses the resolved names and has no
			// full-metadata variant.
			pStmt = statusTable.BuildDeleteByKey(realCat, realSch, tableName, "TABLE", new string[]{"INDEX"});
			try
			{
				pStmt.Execute(realDbWrite);

			}
			finally
			{
				pStmt.Close();
			}
			// A null array leaves the table with neither rows nor status, so GetIndexes reports it
			// as not cached.
			if(indexInfos!=null && indexInfos.Length==0)
			{
				pStmt = statusTable.CreateInsertQuery(realCat, realSch, tableName, "TABLE", "INDEX", "E");
				try
				{
					pStmt.Execute(realDbWrite);
				}
				finally
				{
					pStmt.Close();
				}
			}
		}

		/// <summary>
		/// Checks each cache table and creates the missing ones in one transaction on a write
		/// session. It also gives every table its expiry window, so reads check row age only after
		/// this has run.
		/// </summary>
		private void createTables(EvdeFen.Sql.IDataAccess realDb, MetadataTableBase[] tables)
		{
			long timeout = 0;
			long optionTimeout = connection.GetIntSetting("DbCacheExpireTime", 0);
			if(optionTimeout>0)
			{
				// A positive setting is multiplied by 60*1000, so 30 gives 1,800,000; zero or a
				// negative value leaves 0, which CheckExpiry treats as no expiry.
				timeout = optionTimeout*60*1000;
			}
			ItemList2<MetadataTableBase> createList = new ItemList2<MetadataTableBase>();
			for(int i=0; i<tables.Length; i++)
			{
				bool exist = false;
				MetadataTableBase table = tables[i];
				try
				{
					// Expiry is set before the existence check, so it applies to tables that
					// already exist as well.
					table.SetExpiry(timeout);
					EvdeFen.Sql.ColumnInfo[] cols = realDb.GetColumns(table.GetTable().GetCatalog(), table.GetTable().GetSchema(), table.GetTable().GetName(), null);
					// A table counts as present only when the column lookup returns at least one
					// column; a lookup that throws is logged as a warning and the table is queued
					// for creation.
					exist = cols!=null && cols.Length>0;
				}
				catch(Exception ex) 
				{
					if(Logger!=null)
						Logger.Log(2, LogEntry2.Blank.WithPayload("DbMetadataStorage"), "Warning. It's unable to find the table "+table.GetTable().GetFullName()+". \r\n"+StringUtil.sw(ex));
				}
				if(!exist)
				{
					if(createList==null)
						createList = new ItemList2<MetadataTableBase>();
					createList.Add(table);
				}
			}
			if(createList!=null)
			{
				// Creation uses the write session so that all CREATE statements commit or roll
				// back together; any failure ends as an EngineException.
				ISessionAccess localRealDb = GetRealDBWrite();
				try
				{
					try 
					{
						localRealDb.BeginTransaction(); //make sure the below process is added into a single transaction
					} 
					catch(Exception beginException) 
					{   
						throw new EngineException("DbMetadataStorage", "Unable to create cache tables. "+StringUtil.sw(beginException), beginException);
					}
					try
					{
						for(int i=0; i<createList.tG(); i++)
						{
							TableQuery pStmt = createList.yG(i).CreateTableQuery();
							try
							{
								pStmt.Execute(localRealDb);
							}
							finally
							{
								pStmt.Close();
							}
						}
						localRealDb.CommitTransaction();
					}
					catch(Exception e)
					{
						if(Logger!=null)
							Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), StringUtil.sw(e));
						
						try {
							localRealDb.RollbackTransaction();
						} catch(Exception){
							if(Logger!=null){
								Logger.Log(1, LogEntry2.Blank.WithPayload("DbMetadataStorage"), StringUtil.sw(e));
							}
						}
						// The caller, LoadCapabilities, lets this propagate, so a cache that
						// cannot create its tables fails at setup.
						throw new EngineException("DbMetadataStorage", "Unable to create cache tables. "+StringUtil.sw(e), e);
					}
				}
				finally
				{
					ReleaseRealDBWrite(localRealDb);
				}
			}
		}

		/// <summary>
		/// Returns the Status of the first matching status row, or null when none matches. Non-null
		/// names also match rows stored with a null name; see BuildSelectByKey.
		/// </summary>
		private string GetFetchStatus(ISessionAccess realDb, string cat, string sch, string tab, string objType, string objSubType)
		{
			TableQuery pStmt = statusTable.BuildSelectByKey(cat, sch, tab, objType, objSubType);
			try
			{
				EvdeFen.Sql.IResultSet rs = pStmt.Execute(realDb);
				if(rs.Next())
				{
					// Only the first row is read; when several rows match, whichever the database
					// returns first decides the result.
					return (string)rs.GetValue(0, 16);
				}
			}
			finally
			{
				pStmt.Close();
			}
			return null;
		}

		/// <summary>
		/// Maps a metadata kind to a fixed status key with null catalog, schema and name, the form
		/// written in full-metadata mode. "Tables" uses schemaName as the subtype, tableName is
		/// never read, and a name outside the six handled throws before any query is built.
		/// </summary>
		private string GetFetchStatus(ISessionAccess realDb, string instanceName, string schemaName, string tableName)
		{
			TableQuery pStmt;
			if(instanceName.Equals("Catalogs"))
			{
				pStmt = statusTable.BuildSelectByKey(null, null, null, "ROOT", "CATALOG");
			}
			else if(instanceName.Equals("Schemas"))
			{
				pStmt = statusTable.BuildSelectByKey(null, null, null, "CATALOG", "SCHEMA");
			}
			else if(instanceName.Equals("Tables"))
			{
				pStmt = statusTable.BuildSelectByKey(null, null, null, "SCHEMA", schemaName);
			}
			else if(instanceName.Equals("Columns"))
			{
				pStmt = statusTable.BuildSelectByKey(null, null, null, "TABLE", "COLUMNS");
			}
			else if(instanceName.Equals("Procedures"))
			{
				pStmt = statusTable.BuildSelectByKey(null, null, null, "SCHEMA", "PROCEDURE");
			}
			else if(instanceName.Equals("SPParameters"))
			{
				pStmt = statusTable.BuildSelectByKey(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
			}
			else 
			{
				throw new System.Exception("Unsupported.");
			}
			try
			{
				EvdeFen.Sql.IResultSet rs = pStmt.Execute(realDb);
				if(rs.Next())
				{
					return (string)rs.GetValue(0, 16);
				}
			}
			finally
			{
				pStmt.Close();
			}
			return null;
		}

		#region constant

		/// <summary>
		/// Static, so one registry is shared by every instance in the process; its entries are
		/// keyed by storeKey.
		/// </summary>
		private static SessionRegistry storage = new SessionRegistry();

		#endregion

		#region inner classes
		/// <summary>
		/// Base of the five cache table wrappers: it holds the SqlTable, its column definitions,
		/// prebuilt create and delete-all statements and the expiry window, plus helpers that build
		/// select, delete and insert statements, read typed values with defaults, and pick the
		/// parameters a statement uses.
		/// </summary>
		internal abstract class MetadataTableBase
		{
			/// <summary>
			/// Read once per instance from ProviderSettings and written into the Version and
			/// Edition columns of inserted object, column, parameter and index rows.
			/// </summary>
			protected readonly string productVersion;
			protected readonly string productEdition;
			protected EvdeFen.Sql.SqlTable sqlTable;
			protected EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions;
			protected EvdeFen.Sql.SqlDeleteStatement deleteStatement;
			protected EvdeFen.Sql.SqlCreateTableStatement createStatement;
			/// <summary>
			/// Age limit applied by CheckExpiry; it stays 0, which disables the check, until
			/// SetExpiry is called.
			/// </summary>
			protected long expiryTicks;
			protected MetadataTableBase()
			{
				productVersion = ProviderSettings.GetPropertyValue("Version");
				productEdition = ProviderSettings.GetPropertyValue("Edition");
			}
			public void SetExpiry(long timeout)
			{
				this.expiryTicks = timeout;
			}
			public EvdeFen.Sql.SqlTable GetTable()
			{
				return sqlTable;
			}
			/// <summary>
			/// The statement uses the column definitions the subclass added after Initialize.
			/// </summary>
			public DbMetadataStorage.TableQuery CreateTableQuery()
			{
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(createStatement), new EvdeFen.Sql.QueryParameterCollection());
			}
			/// <summary>
			/// Deletes every row of the table with no criteria; LoadObjects uses it for "ROOT".
			/// </summary>
			public DbMetadataStorage.TableQuery CreateDeleteQuery()
			{
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(deleteStatement), new EvdeFen.Sql.QueryParameterCollection());
			}
			/// <summary>
			/// Builds SELECT columns FROM table with equality filters joined by AND and an
			/// ascending ORDER BY. whereCloseParameters is read in step with whereCloseColumns: a
			/// string becomes a string literal, an SqlExpression is used as is, and any other value
			/// adds no filter for that column.
			/// </summary>
			protected EvdeFen.Sql.SqlSelectStatement BuildSelect(string[] columns, string[] whereCloseColumns, object[] whereCloseParameters, string[] orderByClauses)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(sqlTable);
				//transform Column
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>(columns.Length);
				for(int i=0; i<columns.Length; i++)
				{
					sqlColumns.Add((EvdeFen.Sql.SqlColumn)new EvdeFen.Sql.SqlGeneralColumn(columns[i]));
				}
				select.SetColumns(sqlColumns);
				//
				if(whereCloseColumns!=null && whereCloseColumns.Length>0)
				{
					ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
					for(int i=0; i<whereCloseColumns.Length; i++)
					{
						object where = whereCloseParameters[i];
						if(where is string)
						{
							nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn(whereCloseColumns[i]), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ((string)where))));
						}
						else if(where is EvdeFen.Sql.SqlExpression)
						{
							nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn(whereCloseColumns[i]), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)where));
						}
					}
					select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				}
				//
				if(orderByClauses!=null && orderByClauses.Length>0)
				{
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> customs = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>();
					for(int i=0; i<orderByClauses.Length; i++)
					{
						customs.Add(new EvdeFen.Sql.SqlOrderSpec(new EvdeFen.Sql.SqlGeneralColumn(orderByClauses[i]), EvdeFen.Sql.SortOrder.Asc, false, false));
					}
					select.SetOrderBy(customs);
				}
				return select;
			}
			/// <summary>
			/// Same filter rules as BuildSelect; with no filter columns the result deletes every
			/// row of the table.
			/// </summary>
			protected EvdeFen.Sql.SqlDeleteStatement BuildDelete(string[] whereCloseColumns, object[] whereCloseParameters)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(sqlTable);
				//
				if(whereCloseColumns!=null && whereCloseColumns.Length>0)
				{
					ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
					for(int i=0; i<whereCloseColumns.Length; i++)
					{
						object where = whereCloseParameters[i];
						if(where is string)
						{
							nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn(whereCloseColumns[i]), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ((string)where))));
						}
						else if(where is EvdeFen.Sql.SqlExpression)
						{
							nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn(whereCloseColumns[i]), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)where));
						}
					}
					delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				}
				return delete;
			}
			protected EvdeFen.Sql.SqlInsertStatement BuildInsert(string[] columns, object[] values)
			{
				EvdeFen.Sql.SqlInsertStatement insert = new EvdeFen.Sql.SqlInsertStatement(null);
				insert.SetTable(sqlTable);
				//
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>(columns.Length);
				for(int i=0; i<columns.Length; i++)
				{
					object value = values[i];
					if(value==null)
					{
						sqlColumns.Add((EvdeFen.Sql.SqlColumn)new EvdeFen.Sql.SqlGeneralColumn(columns[i], (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
					}
					else if(value is string)
					{
						sqlColumns.Add((EvdeFen.Sql.SqlColumn)new EvdeFen.Sql.SqlGeneralColumn(columns[i], (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ((string)value))));
					}
					else if(value is EvdeFen.Sql.SqlValueExpression)
					{
						sqlColumns.Add((EvdeFen.Sql.SqlColumn)new EvdeFen.Sql.SqlGeneralColumn(columns[i], (EvdeFen.Sql.SqlExpression)(EvdeFen.Sql.SqlValueExpression)value));
					}
				}
				insert.SetColumns(sqlColumns);
				return insert;
			}
			protected EvdeFen.Sql.SqlColumnDefinition NewColumnDefinition(string name, string type, string size)
			{
				EvdeFen.Sql.SqlColumnDefinition columnP = new EvdeFen.Sql.SqlColumnDefinition();
				columnP.ColumnName = name;
				columnP.DataType = type;
				columnP.ColumnSize = size;
				return columnP;
			}
			/// <summary>
			/// Returns defVal only for null; any other value is cast to string.
			/// </summary>
			protected string GetStringValue(EvdeFen.Sql.IResultSet result, int index, string defVal)
			{
				string tmp = (string)result.GetValue(index, 16);
				if(tmp==null)
					return defVal;
				return tmp;
			}
			/// <summary>
			/// Treats both null and DBNull as missing and returns defVal for them.
			/// </summary>
			protected bool GetBoolValue(EvdeFen.Sql.IResultSet result, int index, bool defVal)
			{
				object tmp = result.GetValue(index, 3);
				if(tmp==null || tmp==System.DBNull.Value)
					return defVal;
				return (bool)tmp;
			}
			/// <summary>
			/// Same null and DBNull handling as GetBoolValue; any other value must unbox as int.
			/// </summary>
			protected int GetIntValue(EvdeFen.Sql.IResultSet result, int index, int defVal)
			{
				object tmp = result.GetValue(index, 11);
				if(tmp==null || tmp==System.DBNull.Value)
					return defVal;
				return (int)tmp;
			}
			/// <summary>
			/// Throws MetadataException when the stored stamp's ir() value plus expiryTicks is
			/// below the current one. A value that is not a DateTimeValue, or an expiryTicks of
			/// zero or less, passes without any check.
			/// </summary>
			protected void CheckExpiry(object vts)
			{
				if(expiryTicks<=0)
				{
					return;
				}
				if(vts is DateTimeValue)
				{
					long nowTs = DateTimeValue.U().ir();
					if(((DateTimeValue)vts).ir()+expiryTicks<nowTs)
					{
						throw new MetadataException("DbMetadataStorage", "Cache is expired.");
					}
				}
			}
			/*param functions*/

			protected EvdeFen.Sql.QueryParameterCollection BuildParameters(EvdeFen.Sql.SqlStatement stmt, EvdeFen.Sql.QueryParameterCollection actualValues)
			{
				// Returns the subset of actualValues referenced by the statement's criteria, in
				// the order their placeholders appear in the tree; with no criteria it returns an
				// empty collection.
				if(stmt==null || stmt.GetCriteria()==null)
					return new EvdeFen.Sql.QueryParameterCollection(0);
				EvdeFen.Sql.QueryParameterCollection newValues = new EvdeFen.Sql.QueryParameterCollection();
				AddCriteriaParameters(stmt.GetCriteria(), actualValues, newValues);
				return newValues;
			}
			protected void AddCriteriaParameters(EvdeFen.Sql.SqlExpression criteria, EvdeFen.Sql.QueryParameterCollection actualValues, EvdeFen.Sql.QueryParameterCollection newValues)
			{
				// Visits the left side of an SqlCondition before the right, so placeholders are
				// collected in left-to-right order.
				if(criteria is EvdeFen.Sql.SqlCondition)
				{
					EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)criteria;
					EvdeFen.Sql.SqlExpression left = condition.GetLeft();
					AddCriteriaParameters(left, actualValues, newValues);
					EvdeFen.Sql.SqlExpression right = condition.GetRight();
					AddCriteriaParameters(right, actualValues, newValues);
				}
				else if(criteria is EvdeFen.Sql.SqlCriteria)
				{
					EvdeFen.Sql.SqlCriteria co = (EvdeFen.Sql.SqlCriteria)criteria;
					if(co.GetRight() is EvdeFen.Sql.SqlValueExpression)
					{
						string name = ((EvdeFen.Sql.SqlValueExpression)co.GetRight()).GetParameterName();
						// A leading '@' is stripped, so "@CatalogName" matches the parameter named
						// "CatalogName"; only the first matching value is added.
						name = StringUtil.IsNullOrEmpty(name)? name : name[0]=='@'? StringSlicer.T(name, 1): name;
						for(int i=0; i<actualValues.Size(); i++)
						{
							if(StringUtil.Iq(name, actualValues.Get(i).GetName()))
							{
								newValues.Add(actualValues.Get(i));
								return;
							}
						}
					}
					else if(co.GetRight() is EvdeFen.Sql.SqlExpressionList)
					{
						// Each element of an IN list is matched on its own, so "@Type0" and
						// "@Type1" pick up Type0 and Type1 in list order.
						EvdeFen.Sql.SqlExpression[] exprs = ((EvdeFen.Sql.SqlExpressionList)co.GetRight()).GetExprList();
						for(int i=0; i<exprs.Length; i++)
						{
							if(exprs[i] is EvdeFen.Sql.SqlValueExpression)
							{
								string name = ((EvdeFen.Sql.SqlValueExpression)exprs[i]).GetParameterName();
								name = StringUtil.IsNullOrEmpty(name)? name : name[0]=='@'? StringSlicer.T(name, 1): name;
								for(int j=0; j<actualValues.Size(); j++)
								{
									if(StringUtil.Iq(name, actualValues.Get(j).GetName()))
									{
										newValues.Add(actualValues.Get(j));
										break;
									}
								}
							}
						}
					}
				}
			}
			/*inner privates*/

			protected void Initialize(EvdeFen.Sql.SqlTable vts, int count)
			{
				// Must run first in each subclass constructor: it sets the table, creates the
				// empty definition collection that the subclass fills afterwards, and prebuilds
				// the create and delete-all statements from them.
				sqlTable = vts;
				//prepare the columns
				columnDefinitions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>(count);

				createStatement = BuildCreateStatement();
				deleteStatement = BuildDeleteAllStatement();
			}

			private EvdeFen.Sql.SqlCreateTableStatement BuildCreateStatement()
			{
				EvdeFen.Sql.SqlCreateTableStatement stmt = new EvdeFen.Sql.SqlCreateTableStatement(null);
				stmt.SetTable(sqlTable);
				stmt.SetColumnDefinition(columnDefinitions);
				return stmt;
			}

			private EvdeFen.Sql.SqlDeleteStatement BuildDeleteAllStatement()
			{
				EvdeFen.Sql.SqlDeleteStatement stmt = new EvdeFen.Sql.SqlDeleteStatement(null);
				stmt.SetTable(sqlTable);
				return stmt;
			}
		}

		/// <summary>
		/// Status table with one row per cached level, keyed by Catalog, Schema, Name, Type and
		/// SubType, and holding a short status string such as "F" or "E".
		/// </summary>
		internal sealed class StatusTable : DbMetadataStorage.MetadataTableBase
		{
			private readonly EvdeFen.Sql.SqlSelectStatement statusSelect;
			private readonly EvdeFen.Sql.SqlInsertStatement inserter;
			private readonly EvdeFen.Sql.SqlDeleteStatement deleter;

			public StatusTable(EvdeFen.Sql.SqlTable o)
			{
				Initialize(o, 6);
				columnDefinitions.Add(NewColumnDefinition("Catalog", "VARCHAR", "512"));
				columnDefinitions.Add(NewColumnDefinition("Schema", "VARCHAR", "512"));
				columnDefinitions.Add(NewColumnDefinition("Name", "VARCHAR", "512"));
				columnDefinitions.Add(NewColumnDefinition("Type", "VARCHAR", "50"));
				columnDefinitions.Add(NewColumnDefinition("SubType", "VARCHAR", "50"));
				columnDefinitions.Add(NewColumnDefinition("Status", "VARCHAR", "5"));
				// Template used only for its table and its single Status column; BuildSelectByKey
				// adds the criteria for each lookup.
				statusSelect = BuildSelect(new string[]{"Status"}, null, null, null);
				inserter = BuildInsert(new string[]{"Catalog", "Schema", "Name", "Type", "SubType", "Status"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6")});
				// Only its table is reused, by BuildDeleteByKey.
				this.deleter = this.BuildDelete(null, null);
			}
			/// <summary>
			/// Binds the key parts and the status to p0 to p5 in key order, followed by status.
			/// </summary>
			public DbMetadataStorage.TableQuery CreateInsertQuery(string catalogName, string schemaName, string tableName, string tableType, string tableSubType, string status)
			{
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection(6);
				parameters.Add(new EvdeFen.Sql.QueryParameter("p0", catalogName));
				parameters.Add(new EvdeFen.Sql.QueryParameter("p1", schemaName));
				parameters.Add(new EvdeFen.Sql.QueryParameter("p2", tableName));
				parameters.Add(new EvdeFen.Sql.QueryParameter("p3", tableType));
				parameters.Add(new EvdeFen.Sql.QueryParameter("p4", tableSubType));
				parameters.Add(new EvdeFen.Sql.QueryParameter("p5", status));
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(inserter), parameters);
			}
			/// <summary>
			/// Converts the subtype list to an array and defers to BuildDeleteByKey; a null list
			/// deletes the status rows of every subtype for the key.
			/// </summary>
			public DbMetadataStorage.TableQuery CreateDeleteByKeysQuery(string catalogName, string schemaName, string tableName, string objType, ItemList2<string> includedSubTypes)
			{
				string[] includedArr = null;
				if(includedSubTypes != null)
				{
					includedArr = includedSubTypes.T();
				}
				return BuildDeleteByKey(catalogName, schemaName, tableName, objType, includedArr);
			}
			/// <summary>
			/// Deletes rows of one Type whose Catalog, Schema and Name equal the given values
			/// exactly, with null matched by IS NULL, unlike BuildSelectByKey. One subtype gives an
			/// equality test, several an IN list, and null no subtype filter. Values are inlined as
			/// literals, so the parameter collection stays empty.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildDeleteByKey(string catalogName, string schemaName, string tableName, string objType, string[] includedArr)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(this.deleter.GetTable());
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, objType)));
				if(includedArr != null)
				{
					if(includedArr.Length==1)
					{
						nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SubType"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, includedArr[0])));
					}
					else
					{
						EvdeFen.Sql.SqlExpression[] valArr = new EvdeFen.Sql.SqlExpression[includedArr.Length];
						for(int i=0; i<includedArr.Length; i++)
						{
							valArr[i] = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, includedArr[i]);
						}
						nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SubType"), EvdeFen.Sql.ComparisonType.IN, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlExpressionList(valArr)));
					}
				}
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				else
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schemaName)));
				}
				else
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
				}
				if(tableName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableName)));
				}
				else
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
				}
				if(nodes.tG() > 0)
				{
					delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				}
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(delete), parameters);
			}
			/// <summary>
			/// Builds a status lookup in which a null name matches only IS NULL, while a non-null
			/// name matches that name or NULL. A row ("TABLE","COLUMNS") with all names null
			/// therefore answers a lookup for any catalog, schema and table; this is how
			/// full-metadata status rows apply everywhere. Type and SubType must match exactly.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildSelectByKey(string catalogName, string schemaName, string tableName, string objType, string subType)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(this.statusSelect.GetTable());
				//
				select.SetColumns(this.statusSelect.GetColumns());
				//create parameters
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				if(catalogName==null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
				}
				else
				{
					EvdeFen.Sql.SqlCondition orC = new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@Catalog")), EvdeFen.Sql.SqlLogicalOperator.Or, new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Catalog"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
					nodes.Add(orC);
					parameters.Add(new EvdeFen.Sql.QueryParameter("Catalog", catalogName));
				}
				if(schemaName==null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
				}
				else
				{
					EvdeFen.Sql.SqlCondition orC = new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@Schema")), EvdeFen.Sql.SqlLogicalOperator.Or, new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Schema"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
					nodes.Add(orC);
					parameters.Add(new EvdeFen.Sql.QueryParameter("Schema", schemaName));
				}
				if(tableName==null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
				}
				else
				{
					EvdeFen.Sql.SqlCondition orC = new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@Name")), EvdeFen.Sql.SqlLogicalOperator.Or, new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.IS, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance())));
					nodes.Add(orC);
					parameters.Add(new EvdeFen.Sql.QueryParameter("Name", tableName));
				}
				nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, objType)));
				nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SubType"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, subType)));
				select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				// BuildParameters keeps only the named values the criteria use, in the order they
				// appear.
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(select), BuildParameters(select, parameters));
			}
		}

		/// <summary>
		/// One table stores catalogs, schemas, tables and procedures, told apart by ObjectType.
		/// Each kind has prebuilt select, delete and insert statements whose criteria filter on
		/// that value, and the Build methods copy a template and join further filters onto it with
		/// AND.
		/// </summary>
		internal sealed class ObjectTable : DbMetadataStorage.MetadataTableBase
		{
			private readonly EvdeFen.Sql.SqlSelectStatement catalogSelect;
			private readonly EvdeFen.Sql.SqlSelectStatement schemaSelect;
			private readonly EvdeFen.Sql.SqlSelectStatement tableSelect;
			private readonly EvdeFen.Sql.SqlSelectStatement procedureSelect;
			private readonly EvdeFen.Sql.SqlDeleteStatement catalogDelete;
			private readonly EvdeFen.Sql.SqlDeleteStatement schemaDelete;
			private readonly EvdeFen.Sql.SqlDeleteStatement tableDelete;
			private readonly EvdeFen.Sql.SqlDeleteStatement procedureDelete;
			private readonly EvdeFen.Sql.SqlInsertStatement catalogInsert;
			private readonly EvdeFen.Sql.SqlInsertStatement schemaInsert;
			private readonly EvdeFen.Sql.SqlInsertStatement tableInsert;
			private readonly EvdeFen.Sql.SqlInsertStatement procedureInsert;
			public ObjectTable(EvdeFen.Sql.SqlTable o)
			{
				// Fourteen definitions give the created table every column any of the four kinds
				// uses.
				Initialize(o, 14);
				columnDefinitions.Add(NewColumnDefinition("Index", "INTEGER", "10"));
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
				// Each select list starts with CreateTime, which the Read methods pass to
				// CheckExpiry, followed by the fields they read by position.
				string[] cols = new string[]{"CreateTime", "Name", "ExtraInfo", "ObjectType"};
				string[] cds = new string[]{"ObjectType"};
				object[] vls = new string[]{"CATALOG"};
				catalogSelect = BuildSelect(cols, cds, vls, new string[]{"Index"});
				string[] cls2 = new string[]{"ObjectType"};
				vls = new string[]{"CATALOG"};
				catalogDelete = this.BuildDelete(cls2, vls);
				// ObjectType, Version and Edition are fixed in the statement; p0 to p3 fill Index,
				// Name, ExtraInfo and CreateTime, matching the four parameters SetCatalogs binds.
				this.catalogInsert = BuildInsert(new string[]{"Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), "CATALOG", new EvdeFen.Sql.SqlValueExpression("@p3"), productVersion, productEdition});
				string[] cls3 = new string[]{"CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType"};
				string[] cds3 = new string[]{"ObjectType"};
				vls = new string[]{"SCHEMA"};
				schemaSelect = BuildSelect(cls3, cds3, vls, new string[]{"Index"});
				string[] vls3 = new string[]{"ObjectType"};
				vls = new string[]{"SCHEMA"};
				schemaDelete = this.BuildDelete(vls3, vls);
				// p0 to p4 fill Index, CatalogName, Name, ExtraInfo and CreateTime; the schema
				// name goes into Name.
				this.schemaInsert = BuildInsert(new string[]{"Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), "SCHEMA", new EvdeFen.Sql.SqlValueExpression("@p4"), productVersion, productEdition});
				this.tableSelect = BuildSelect(new string[]{"CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType"}, new string[]{"ObjectType"}, new object[]{"TABLE"}, new string[]{"Index"});
				tableDelete = this.BuildDelete(new string[]{"ObjectType"}, new object[]{"TABLE"});
				// p0 to p9 match the ten parameters of the batch path in SetTables, with IsHidden
				// in p7 and CreateTime in p9.
				this.tableInsert = BuildInsert(new string[]{"Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), "TABLE", new EvdeFen.Sql.SqlValueExpression("@p9"), productVersion, productEdition});
				procedureSelect = BuildSelect(new string[]{"CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo"}, new string[]{"ObjectType"}, new object[]{"PROCEDURE"}, new string[]{"Index"});
				procedureDelete = this.BuildDelete(new string[]{"ObjectType"}, new object[]{"PROCEDURE"});
				// p0 to p7 match the eight parameters SetProcedures binds.
				this.procedureInsert = BuildInsert(new string[]{"Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), "PROCEDURE", new EvdeFen.Sql.SqlValueExpression("@p7"), productVersion, productEdition});
			}
			public DbMetadataStorage.TableQuery CreateSelectAllQuery()
			{
				// Returns every catalog row; the parameter collection is empty because the
				// template has only literal criteria.
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(catalogSelect), new EvdeFen.Sql.QueryParameterCollection(0));
			}
			/// <summary>
			/// Copies the schema template's table, columns, ObjectType filter and Index ordering,
			/// then adds a CatalogName placeholder when a name is given.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildCatalogSelect(string catalogName)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(schemaSelect.GetTable());
				//
				select.SetColumns(schemaSelect.GetColumns());
				//reproduce criteria
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				if(schemaSelect.GetCriteria()!=null)
				{
					nodes.Add(schemaSelect.GetCriteria());
				}
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalogName));
				}
				select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				//
				select.SetOrderBy(schemaSelect.GetOrderBy());

				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(select), BuildParameters(select, parameters));
			}
			public DbMetadataStorage.TableQuery BuildTableSelect(string catalogName, string schemaName, string tableName, string[] tableTypes)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(tableSelect.GetTable());
				//
				select.SetColumns(tableSelect.GetColumns());
				//reproduce criteria
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				// The template criteria are added here without the null check BuildCatalogSelect
				// makes.
				nodes.Add(tableSelect.GetCriteria());
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalogName));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schemaName));
				}
				if(tableName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@Name")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("Name", tableName));
				}
				if(tableTypes!=null && tableTypes.Length>0)
				{
					if(tableTypes.Length==1)
					{
						nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@Type")));
						parameters.Add(new EvdeFen.Sql.QueryParameter("Type", tableTypes[0]));
					}
					else
					{
						EvdeFen.Sql.SqlExpression[] vals = new EvdeFen.Sql.SqlExpression[tableTypes.Length];
						for(int i=0; i<tableTypes.Length; i++)
						{
							vals[i] = new EvdeFen.Sql.SqlValueExpression("@Type"+i);
							parameters.Add(new EvdeFen.Sql.QueryParameter("Type"+i, tableTypes[i]));
						}
						nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.IN, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlExpressionList(vals)));
					}
				}
				select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				//
				select.SetOrderBy(tableSelect.GetOrderBy());

				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(select), BuildParameters(select, parameters));
			}
			/// <summary>
			/// Inlines the names as literals rather than placeholders, so it passes an empty
			/// parameter collection.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildProcedureSelect(string catalogName, string schemaName, string procedureName)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(procedureSelect.GetTable());
				//
				select.SetColumns(procedureSelect.GetColumns());
				//reproduce criteria
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(procedureSelect.GetCriteria());
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schemaName)));
				}
				if(procedureName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, procedureName)));
				}
				select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				//
				select.SetOrderBy(procedureSelect.GetOrderBy());

				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(select), new EvdeFen.Sql.QueryParameterCollection(0));
			}
			/// <summary>
			/// Deletes all catalog rows through the prebuilt template.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildCatalogDelete()
			{
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(catalogDelete), new EvdeFen.Sql.QueryParameterCollection());
			}
			public DbMetadataStorage.TableQuery BuildSchemaDelete(string catalogName)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(schemaDelete.GetTable());
				//reproduce criteria
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(schemaDelete.GetCriteria());
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(delete), new EvdeFen.Sql.QueryParameterCollection());
			}
			/// <summary>
			/// Filters are literal values. Null names and a null or empty type array add no filter,
			/// so BuildTableDelete(null, null, null, null) removes every table row.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildTableDelete(string catalogName, string schemaName, string tableName, string[] tableTypes)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(tableDelete.GetTable());
				//reproduce criteria
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(tableDelete.GetCriteria());
				if(tableTypes!=null && tableTypes.Length>0)
				{
					if(tableTypes.Length==1)
					{
						nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableTypes[0])));
					}
					else
					{
						EvdeFen.Sql.SqlExpression[] vals = new EvdeFen.Sql.SqlExpression[tableTypes.Length];
						for(int i=0; i<tableTypes.Length; i++)
						{
							vals[i] = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableTypes[i]);
						}
						EvdeFen.Sql.SqlExpressionList sse = new EvdeFen.Sql.SqlExpressionList(vals);
						nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Type"), EvdeFen.Sql.ComparisonType.IN, (EvdeFen.Sql.SqlExpression)sse));
					}
				}
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schemaName)));
				}
				if(tableName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableName)));
				}
				delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(delete), new EvdeFen.Sql.QueryParameterCollection());
			}
			/// <summary>
			/// Literal filters as in BuildTableDelete; null names widen the delete.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildProcedureDelete(string catalogName, string schemaName, string procedureName)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(procedureDelete.GetTable());
				//reproduce criteria
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(procedureDelete.GetCriteria());
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schemaName)));
				}
				if(procedureName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("Name"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, procedureName)));
				}
				delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(delete), new EvdeFen.Sql.QueryParameterCollection());
			}
			public EvdeFen.Sql.SqlParser CatalogInsertParser()
			{
				return new EvdeFen.Sql.SqlParser(catalogInsert);
			}
			/// <summary>
			/// Hides the base GetTable: through an ObjectTable reference it returns a parser for
			/// the schema insert statement, while a MetadataTableBase reference still yields the
			/// SqlTable.
			/// </summary>
			public new EvdeFen.Sql.SqlParser GetTable()
			{
				return new EvdeFen.Sql.SqlParser(schemaInsert);
			}
			public EvdeFen.Sql.SqlParser TableInsertParser()
			{
				return new EvdeFen.Sql.SqlParser(tableInsert);
			}
			public EvdeFen.Sql.SqlParser ProcedureInsertParser()
			{
				return new EvdeFen.Sql.SqlParser(procedureInsert);
			}
			/// <summary>
			/// Reads rows in the catalog select's column order. CheckExpiry runs once, on the first
			/// row, and throws if that row is too old; the ExtraInfo text is parsed with
			/// ParseQuery.
			/// </summary>
			public EvdeFen.Sql.CatalogInfo[] ReadCatalogs(EvdeFen.Sql.IResultSet resultSet)
			{
				ItemList2<EvdeFen.Sql.CatalogInfo> res = new ItemList2<EvdeFen.Sql.CatalogInfo>();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				// The flag skips no row; it only limits the expiry check to the first row.
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(0, 6));
						shouldSkipOne = false;
					}
					string catalogName = (string)resultSet.GetValue(1, 16);
					string properties = (string)resultSet.GetValue(2, 16);
					res.Add(new EvdeFen.Sql.CatalogInfo(catalogName, stringOper.ParseQuery(properties)));
				}
				return res.T();
			}
			/// <summary>
			/// Same pattern as ReadCatalogs, with the catalog name at 1, the schema name at 2 and
			/// ExtraInfo at 3.
			/// </summary>
			public EvdeFen.Sql.SchemaInfo[] ReadSchemas(EvdeFen.Sql.IResultSet resultSet)
			{
				ItemList2<EvdeFen.Sql.SchemaInfo> res = new ItemList2<EvdeFen.Sql.SchemaInfo>();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(0, 6));
						shouldSkipOne = false;
					}
					string catalogName = (string)resultSet.GetValue(1, 16);
					string schemaName = (string)resultSet.GetValue(2, 16);
					string properties = (string)resultSet.GetValue(3, 16);
					res.Add(new EvdeFen.Sql.SchemaInfo(catalogName, schemaName, stringOper.ParseQuery(properties)));
				}
				return res.T();
			}
			public EvdeFen.Sql.TableInfo[] ReadTables(EvdeFen.Sql.IResultSet resultSet)
			{
				ItemList2<EvdeFen.Sql.TableInfo> res = new ItemList2<EvdeFen.Sql.TableInfo>();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(0, 6));
						shouldSkipOne = false;
					}
					string catalogName = (string)resultSet.GetValue(1, 16);
					string schemaName = (string)resultSet.GetValue(2, 16);
					string tableName = (string)resultSet.GetValue(3, 16);
					string tableType = (string)resultSet.GetValue(4, 16);
					string properties = (string)resultSet.GetValue(5, 16);
					string remark = (string)resultSet.GetValue(6, 16);
					// The cast needs IsHidden to be non-null; both insert paths in SetTables write
					// it from a bool.
					bool tmp = (bool)resultSet.GetValue(7, 3);
					string extra = (string)resultSet.GetValue(8, 16);
					res.Add(new EvdeFen.Sql.TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, tmp, stringOper.ParseQuery(extra)));
				}
				return res.T();
			}
			public EvdeFen.Sql.SpInfo[] ReadProcedures(EvdeFen.Sql.IResultSet resultSet)
			{
				ItemList2<EvdeFen.Sql.SpInfo> res = new ItemList2<EvdeFen.Sql.SpInfo>();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(0, 6));
						shouldSkipOne = false;
					}
					string catalogName = (string)resultSet.GetValue(1, 16);
					string schemaName = (string)resultSet.GetValue(2, 16);
					string procedureName = (string)resultSet.GetValue(3, 16);
					string procedureType = (string)resultSet.GetValue(4, 16);
					string description = (string)resultSet.GetValue(5, 16);
					string extra = (string)resultSet.GetValue(6, 16);
					res.Add(new EvdeFen.Sql.SpInfo(catalogName, schemaName, procedureName, procedureType, description, stringOper.ParseQuery(extra)));
				}
				return res.T();
			}
			/// <summary>
			/// Builds a DataTable with one column per definition, typed from that definition's
			/// DataType, and one row per table info, for the builder path in SetTables. Index is
			/// 1-based, CreateTime comes from the local clock for each row, and Description is left
			/// unset.
			/// </summary>
			public System.Data.DataTable TablesToDataTable(EvdeFen.Sql.TableInfo[] tableInfos)
			{
				System.Data.DataTable dataTable = new System.Data.DataTable();
				for(int i = 0; i < columnDefinitions.Count; i++)
				{
					EvdeFen.Sql.SqlColumnDefinition columnP = columnDefinitions[i];
					int type = TypeNames.a(columnP.DataType);
					dataTable.Columns.Add(new System.Data.DataColumn(columnP.ColumnName, ColumnSizing.b(type)));
				}
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				for(int i = 0; i < tableInfos.Length; i++)
				{
					EvdeFen.Sql.TableInfo tableInfo = tableInfos[i];
					System.Data.DataRow dataRow = dataTable.NewRow();
					dataRow["Index"] = i+1;
					dataRow["CatalogName"] = tableInfo.GetCatalogName();
					dataRow["SchemaName"] = tableInfo.GetSchemaName();
					dataRow["Name"] = tableInfo.GetTableName();
					dataRow["Type"] = tableInfo.GetTableType();
					dataRow["Properties"] = tableInfo.GetProperties();
					dataRow["Remark"] = tableInfo.GetRemark();
					dataRow["IsHidden"] = tableInfo.GetIsHidden();
					dataRow["ExtraInfo"] = stringOper.SerializeExtraInfo(tableInfo);
					dataRow["ObjectType"] = "TABLE";
					dataRow["CreateTime"] = System.DateTime.Now;
					dataRow["Version"] = productVersion;
					dataRow["Edition"] = productEdition;
					dataTable.Rows.Add(dataRow);
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Column cache table. Its protected select, delete and insert templates are replaced by
		/// IndexTable, which reuses the Build and Read helpers below.
		/// </summary>
		internal class ColumnTableBase : DbMetadataStorage.MetadataTableBase
		{
			protected EvdeFen.Sql.SqlSelectStatement columnSelect;
			protected EvdeFen.Sql.SqlDeleteStatement columnDelete;
			protected EvdeFen.Sql.SqlInsertStatement columnInsert;

			/// <summary>
			/// Lets IndexTable call Initialize itself with its own table layout.
			/// </summary>
			protected ColumnTableBase()
			{
			}

			public ColumnTableBase(EvdeFen.Sql.SqlTable o)
			{
				// Twenty-six definitions; the select and insert lists below cover a subset and
				// leave out Index, DataTypeName and TableType.
				Initialize(o, 26);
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
				columnDefinitions.Add(NewColumnDefinition("Reference", "VARCHAR", "2000"));
				columnDefinitions.Add(NewColumnDefinition("ExtraInfo", "TEXT", "5000"));
				columnDefinitions.Add(NewColumnDefinition("TableType", "VARCHAR", "50"));
				columnDefinitions.Add(NewColumnDefinition("CreateTime", "TIMESTAMP", null));
				columnDefinitions.Add(NewColumnDefinition("Version", "VARCHAR", "50"));
				columnDefinitions.Add(NewColumnDefinition("Edition", "VARCHAR", "50"));
				columnSelect = BuildSelect(new string[]{"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition"}, null, null, null);
				columnDelete = this.BuildDelete(null, null);
				// p0 to p20 match the 21 parameters InsertColumnInfo binds, ending with CreateTime
				// in p20.
				columnInsert = BuildInsert(new string[]{"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), new EvdeFen.Sql.SqlValueExpression("@p13"), new EvdeFen.Sql.SqlValueExpression("@p14"), new EvdeFen.Sql.SqlValueExpression("@p15"), new EvdeFen.Sql.SqlValueExpression("@p16"), new EvdeFen.Sql.SqlValueExpression("@p17"), new EvdeFen.Sql.SqlValueExpression("@p18"), new EvdeFen.Sql.SqlValueExpression("@p19"), new EvdeFen.Sql.SqlValueExpression("@p20"), productVersion, productEdition});
			}
			/// <summary>
			/// Filters use named placeholders; null names add none, and with no names at all the
			/// select has no criteria and returns every row.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildColumnSelect(string catalogName, string schemaName, string tableName)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(columnSelect.GetTable());

				select.SetColumns(columnSelect.GetColumns());
				//reproduce criteria
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalogName));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schemaName));
				}
				if(tableName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("TableName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@TableName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("TableName", tableName));
				}
				if(nodes.tG() > 0)
				{
					select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				}
				select.SetOrderBy(columnSelect.GetOrderBy());
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(select), BuildParameters(select, parameters));
			}
			/// <summary>
			/// Starts from the template's criteria and adds literal filters for the non-null names.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildColumnDelete(string catalogName, string schemaName, string tableName)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(columnDelete.GetTable());
				//reproduce criteria
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(columnDelete.GetCriteria());
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schemaName)));
				}
				if(tableName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("TableName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, tableName)));
				}
				delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(delete), new EvdeFen.Sql.QueryParameterCollection());
			}
			public EvdeFen.Sql.SqlParser ColumnInsertParser()
			{
				return new EvdeFen.Sql.SqlParser(columnInsert);
			}
			/// <summary>
			/// Reads by position in the select order. CheckExpiry runs on CreateTime at position
			/// 20, for the first row only, and the casts need the integer and flag columns to be
			/// non-null.
			/// </summary>
			public EvdeFen.Sql.ColumnInfo[] ReadColumns(EvdeFen.Sql.IResultSet resultSet)
			{
				ItemList2<EvdeFen.Sql.ColumnInfo> res = new ItemList2<EvdeFen.Sql.ColumnInfo>();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(20, 6));
						shouldSkipOne = false;
					}

					int ordinal = (int)resultSet.GetValue(0, 11);
					string catalogName = (string)resultSet.GetValue(1, 16);
					string schemaName = (string)resultSet.GetValue(2, 16);
					string tableName = (string)resultSet.GetValue(3, 16);
					string columnName = (string)resultSet.GetValue(4, 16);
					int columnSize = (int)resultSet.GetValue(5, 11);
					int precision = (int)resultSet.GetValue(6, 11);
					int scale = (int)resultSet.GetValue(7, 11);
					
					int jdbcDataType = (int)resultSet.GetValue(8, 11);
					int binaryDataType = (int)resultSet.GetValue(9, 11);
					bool isDbGenerated = (bool)resultSet.GetValue(10, 3);
					bool isOwnedByDB = (bool)resultSet.GetValue(11, 3);
					bool isHidden = (bool)resultSet.GetValue(12, 3);
					bool isNullable = (bool)resultSet.GetValue(13, 3);
					bool isReadonly = (bool)resultSet.GetValue(14, 3);
					bool isKey = (bool)resultSet.GetValue(15, 3);
					bool isAutoIncrement = (bool)resultSet.GetValue(16, 3);
					string description = (string)resultSet.GetValue(17, 16);
					string reference = (string)resultSet.GetValue(18, 16);
					string extra = (string)resultSet.GetValue(19, 16);
					res.Add(new EvdeFen.Sql.ColumnInfo(ordinal, 
							catalogName, 
							schemaName, 
							tableName, 
							columnName, 
							jdbcDataType,
							binaryDataType, 
							columnSize, 
							precision, 
							scale, 
							isDbGenerated, 
							isOwnedByDB, 
							isHidden, 
							isNullable, 
							isReadonly, 
							isKey, 
							isAutoIncrement,
							description, 
							reference, 
							stringOper.ParseQuery(extra)));
				}
				return res.T();
			}
			/// <summary>
			/// Builds the DataTable for the builder path in InsertColumnInfo, with columns typed
			/// from the definitions and CreateTime taken from the local clock for each row.
			/// </summary>
			public System.Data.DataTable ColumnsToDataTable(EvdeFen.Sql.ColumnInfo[] columnInfos)
			{
				System.Data.DataTable dataTable = new System.Data.DataTable();
				for(int i = 0; i < columnDefinitions.Count; i++)
				{
					EvdeFen.Sql.SqlColumnDefinition columnP = columnDefinitions[i];
					int type = TypeNames.a(columnP.DataType);
					dataTable.Columns.Add(new System.Data.DataColumn(columnP.ColumnName, ColumnSizing.b(type)));
				}
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				for(int i = 0; i < columnInfos.Length; i++)
				{
					EvdeFen.Sql.ColumnInfo columnInfo = columnInfos[i];
					System.Data.DataRow dataRow = dataTable.NewRow();
					dataRow["Ordinal"] = columnInfo.GetOrdinal();
					dataRow["CatalogName"] = columnInfo.GetCatalogName();
					dataRow["SchemaName"] = columnInfo.GetSchemaName();
					dataRow["TableName"] = columnInfo.GetTableName();
					dataRow["ColumnName"] = columnInfo.GetColumnName();
					dataRow["ColumnSize"] = columnInfo.GetColumnSize();
					dataRow["Precision"] = columnInfo.GetPrecision();
					dataRow["Scale"] = columnInfo.GetScale();
					dataRow["DataType"] = columnInfo.GetDataType();
					dataRow["BinaryDataType"] = columnInfo.GetBinaryDataType();
					dataRow["IsDbGenerated"] = columnInfo.GetIsDbGenerated();
					dataRow["IsOwnedByDB"] = columnInfo.GetIsOwnedByDB();
					dataRow["IsHidden"] = columnInfo.GetIsHidden();
					dataRow["IsNullable"] = columnInfo.GetIsNullable();
					dataRow["IsReadonly"] = columnInfo.GetIsReadonly();
					dataRow["IsKey"] = columnInfo.GetIsKey();
					dataRow["IsAutoIncrement"] = columnInfo.GetIsAutoIncrement();
					dataRow["Description"] = columnInfo.GetDescription();
					dataRow["Reference"] = columnInfo.GetReference();
					dataRow["ExtraInfo"] = stringOper.SerializeExtraInfo(columnInfo);
					dataRow["CreateTime"] = System.DateTime.Now;
					dataRow["Version"] = productVersion;
					dataRow["Edition"] = productEdition;
					dataTable.Rows.Add(dataRow);
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Procedure parameter cache table; its reads tolerate null values by substituting
		/// defaults.
		/// </summary>
		internal sealed class ParameterTable : DbMetadataStorage.MetadataTableBase
		{
			private EvdeFen.Sql.SqlSelectStatement parameterSelect;
			private EvdeFen.Sql.SqlDeleteStatement parameterDelete;
			private EvdeFen.Sql.SqlInsertStatement inserter;
			
			public ParameterTable(EvdeFen.Sql.SqlTable o)
			{
				Initialize(o, 20);
				columnDefinitions.Add(NewColumnDefinition("Index", "INTEGER", null));
				columnDefinitions.Add(NewColumnDefinition("Ordinal", "INTEGER", null));
				columnDefinitions.Add(NewColumnDefinition("Id", "VARCHAR", "2000"));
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
			
				// Ordered by Index, the array position that SetProcedureParameters stores.
				parameterSelect = BuildSelect(new string[]{"Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime"}, null, null, new string[]{"Index"});
				parameterDelete = this.BuildDelete(null, null);
				// p0 to p17 match the 18 parameters SetProcedureParameters binds, with CreateTime
				// in p17.
				inserter = BuildInsert(new string[]{"Index", "Ordinal", "Id", "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), new EvdeFen.Sql.SqlValueExpression("@p13"), new EvdeFen.Sql.SqlValueExpression("@p14"), new EvdeFen.Sql.SqlValueExpression("@p15"), new EvdeFen.Sql.SqlValueExpression("@p16"), new EvdeFen.Sql.SqlValueExpression("@p17"),productVersion, productEdition});
			}
			/// <summary>
			/// Same pattern as BuildColumnSelect, filtering on ProcedureName instead of TableName.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildParameterSelect(string catalogName, string schemaName, string procedureName)
			{
				EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
				select.SetTable(parameterSelect.GetTable());
				//
				select.SetColumns(parameterSelect.GetColumns());
				//reproduce criteria
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				if(catalogName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@CatalogName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("CatalogName", catalogName));
				}
				if(schemaName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@SchemaName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("SchemaName", schemaName));
				}
				if(procedureName!=null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("ProcedureName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@ProcedureName")));
					parameters.Add(new EvdeFen.Sql.QueryParameter("ProcedureName", procedureName));
				}
				if(nodes.tG() > 0)
				{
					select.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				}
				select.SetOrderBy(parameterSelect.GetOrderBy());

				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(select), BuildParameters(select, parameters));
			}
			/// <summary>
			/// Literal filters on the template's criteria; null names widen the delete.
			/// </summary>
			public DbMetadataStorage.TableQuery BuildParameterDelete(string catalogName, string schemaName, string procedureName)
			{
				EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
				delete.SetTable(parameterDelete.GetTable());
				//
				ItemList2<EvdeFen.Sql.SqlConditionNode> nodes = new ItemList2<EvdeFen.Sql.SqlConditionNode>();
				nodes.Add(parameterDelete.GetCriteria());
				if(catalogName != null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("CatalogName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, catalogName)));
				}
				if(schemaName != null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("SchemaName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, schemaName)));
				}
				if(procedureName != null)
				{
					nodes.Add(new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn("ProcedureName"), EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, procedureName)));
				}
				delete.SetCriteria(EvdeFen.Sql.SqlUtilities.JoinConditions(nodes, EvdeFen.Sql.SqlLogicalOperator.And));
				return new DbMetadataStorage.TableQuery(new EvdeFen.Sql.SqlParser(delete), new EvdeFen.Sql.QueryParameterCollection());
			}
			public EvdeFen.Sql.SqlParser ParameterInsertParser()
			{
				return new EvdeFen.Sql.SqlParser(inserter);
			}
			/// <summary>
			/// CheckExpiry uses CreateTime at position 16. Null values fall back to defaults:
			/// ordinal, parameter type and scale 0, data type 16, size and precision 255, nullable
			/// true, required false, and strings null.
			/// </summary>
			public EvdeFen.Sql.SpParameterInfo[] ReadParameters(EvdeFen.Sql.IResultSet resultSet)
			{
				ProcedureParameterCollection res = new ProcedureParameterCollection();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(16, 6));
						shouldSkipOne = false;
					}
					int ordinal = GetIntValue(resultSet, 0, 0);
					string id = GetStringValue(resultSet, 1, null);
					string catalogName = GetStringValue(resultSet, 2, null);
					string schemaName = GetStringValue(resultSet, 3, null);
					string procedureName = GetStringValue(resultSet, 4, null);
					string parameterName = GetStringValue(resultSet, 5, null);
					int paramType = GetIntValue(resultSet, 6, 0);
				
					int jdbcDataType = GetIntValue(resultSet, 7, 16);
					int size = GetIntValue(resultSet, 8, 255);
					int precision = GetIntValue(resultSet, 9, 255);
					int scale = GetIntValue(resultSet, 10, 0);
					bool isNullable = GetBoolValue(resultSet, 11, true);
					bool isRequired = GetBoolValue(resultSet, 12, false);
					string dataTypeName = GetStringValue(resultSet, 13, null);
					string description = GetStringValue(resultSet, 14, null);
					string extra = GetStringValue(resultSet, 15, null);
					res.f(new EvdeFen.Sql.SpParameterInfo(ordinal, 
							id, 
							catalogName, 
							schemaName, 
							procedureName, 
							parameterName, 
							paramType, 
							jdbcDataType, 
							size, 
							precision, 
							scale, 
							isNullable, 
							isRequired, 
							dataTypeName, 
							description, 
							stringOper.ParseQuery(extra)));
				}
				return res.GetParameters();
			}
		}

		/// <summary>
		/// Index cache table. It calls Initialize with its own layout and replaces the inherited
		/// select, delete and insert templates, so BuildColumnSelect, BuildColumnDelete and
		/// ColumnInsertParser work on index rows.
		/// </summary>
		internal sealed class IndexTable : DbMetadataStorage.ColumnTableBase
		{

			/// <summary>
			/// The implicit base call is the parameterless ColumnTableBase constructor, which
			/// builds nothing, so everything is set up here.
			/// </summary>
			public IndexTable(EvdeFen.Sql.SqlTable o)
			{
				Initialize(o, 15);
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
				//
				columnSelect = BuildSelect(new string[]{"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition"}, null, null, new string[]{"Index"});
				// Has no filters, so BuildColumnDelete adds only the name filters to it.
				columnDelete = this.BuildDelete(null, null);
				// p0 to p12 match the 13 positional parameters of InsertIndexInfo.
				columnInsert = BuildInsert(new string[]{"Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition"}, new object[]{new EvdeFen.Sql.SqlValueExpression("@p0"), new EvdeFen.Sql.SqlValueExpression("@p1"), new EvdeFen.Sql.SqlValueExpression("@p2"), new EvdeFen.Sql.SqlValueExpression("@p3"), new EvdeFen.Sql.SqlValueExpression("@p4"), new EvdeFen.Sql.SqlValueExpression("@p5"), new EvdeFen.Sql.SqlValueExpression("@p6"), new EvdeFen.Sql.SqlValueExpression("@p7"), new EvdeFen.Sql.SqlValueExpression("@p8"), new EvdeFen.Sql.SqlValueExpression("@p9"), new EvdeFen.Sql.SqlValueExpression("@p10"), new EvdeFen.Sql.SqlValueExpression("@p11"), new EvdeFen.Sql.SqlValueExpression("@p12"), productVersion, productEdition});
			}

			/// <summary>
			/// CheckExpiry reads CreateTime at position 11 of the first row; Version and Edition at
			/// 12 and 13 are selected but not read.
			/// </summary>
			public EvdeFen.Sql.IndexInfo[] ReadIndexes(EvdeFen.Sql.IResultSet resultSet)
			{
				IndexInfoCollection res = new IndexInfoCollection();
				ExtraInfoFormatter stringOper = new ExtraInfoFormatter();
				bool shouldSkipOne = true;
				while(resultSet.Next())
				{
					if(shouldSkipOne)
					{
						CheckExpiry(resultSet.GetValue(11, 6));
						shouldSkipOne = false;
					}

					int ordinal = (int)resultSet.GetValue(0, 11);
					string catalogName = (string)resultSet.GetValue(1, 16);
					string schemaName = (string)resultSet.GetValue(2, 16);
					string tableName = (string)resultSet.GetValue(3, 16);
					string columnName = (string)resultSet.GetValue(4, 16);
					string indexName = (string)resultSet.GetValue(5, 16);
					string sortOrder = (string)resultSet.GetValue(6, 16);
					bool isUnique = (bool)resultSet.GetValue(7, 3);
					bool isPrimary = (bool)resultSet.GetValue(8, 3);
					int type = (int)resultSet.GetValue(9, 11);
					string extra = (string)resultSet.GetValue(10, 16);
					// The IndexInfo constructor takes the index name before the column name and
					// the ordinal near the end, unlike the order of the columns read.
					res.f(new EvdeFen.Sql.IndexInfo(catalogName, 
							schemaName, 
							tableName, 
							indexName, 
							columnName, 
							isUnique, 
							isPrimary, 
							type, 
							sortOrder, 
							ordinal, 
							stringOper.ParseQuery(extra)));
				}
				return res.GetAll();
			}
		}

		/// <summary>
		/// Pairs a parsed statement with its parameters. Every statement, including DELETE, INSERT
		/// and CREATE, runs through ExecuteQuery, and only the latest statement and result are kept
		/// for Close to release.
		/// </summary>
		internal sealed class TableQuery
		{
			private readonly EvdeFen.Sql.SqlParser stmtParser;
			private readonly EvdeFen.Sql.QueryParameterCollection parameters;
			private EvdeFen.Sql.IDataStatement stmt;
			private EvdeFen.Sql.IResultSet result;
			public TableQuery(EvdeFen.Sql.SqlParser stmt, EvdeFen.Sql.QueryParameterCollection p)
			{
				this.stmtParser = stmt;
				this.parameters = p;
			}
			public EvdeFen.Sql.IResultSet Execute(EvdeFen.Sql.IDataAccess realDb)
			{
				// The statement is created for each call from the parser, and the result set is
				// kept so that Close can release it.
				stmt = realDb.CreateStatement(new EvdeFen.Sql.SQLQuery(stmtParser, 1));
				result = realDb.ExecuteQuery(stmt, parameters, 0);
				return result;
			}
			/// <summary>
			/// Closes the result before the statement and swallows errors from either, so it can
			/// run in finally blocks without hiding the exception that caused the exit.
			/// </summary>
			public void Close()
			{
				if(result!=null)
				{
					try
					{
						result.Close();
					}
					catch(Exception)
					{
					}
				}
				if(stmt!=null)
				{
					try
					{
						stmt.Close();
					}
					catch(Exception)
					{
					}
				}
			}
		}
		#endregion

	}
#endregion
}
