/*
 * Carries a status row across changes in the layout of the sync status table. FindStatusTable
 * matches a table's columns against the known layouts in statusVersions and returns an object for
 * the first match. Replicate uses these objects to move an older status table to the backup name
 * and to copy the row for the statement, group and batch into a status table. Both tables use the
 * cache catalog and schema taken from the connection at construction. Each failing step is
 * rethrown with a message and the original exception attached.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    class SyncStatusManager
	{
		private static string statusTableName = "EVDEFEN_SYNC_STATUS";
		private static string backupTableName = "EVDEFEN_SYNC_STATUS_BACKUP";

		/// <summary>
		/// Order matters: FindStatusTable takes the first layout whose XyF accepts the columns, and
		/// LatestStatusVersion returns the first entry.
		/// </summary>
		private static IStatusTableVersion[] statusVersions = { new StatusTableV1(), new StatusTableV2(), new StatusTableV3(), new StatusTableV4() };

		private ProviderConnection connection;
		private EvdeFen.Sql.IDataAccess dataAccess;
		private EvdeFen.Sql.SqlTable statusTable;
		private EvdeFen.Sql.SqlTable backupTable;

		private CacheSettings cacheSettings;

		public SyncStatusManager(ProviderConnection connectionIn, EvdeFen.Sql.IDataAccess capiIn, CacheSettings publisherIn)
		{
			connection = connectionIn;
			cacheSettings = publisherIn;
			dataAccess = capiIn;

			string catlg = connection.GetCacheCatalog();
			string schma = connection.GetCacheSchema();

			statusTable = new SqlTable(catlg, schma, statusTableName);
			backupTable = new SqlTable(catlg, schma, backupTableName);
		}

		/// <summary>
		/// Returns 1 when a row read from the backup table was passed to UpdateStatus, otherwise 0.
		/// If a status table exists with Xyc() false, it is first backed up and a new table is
		/// built from the backup row. If it exists with Xyc() true, it is updated from any backup
		/// row. If there is no status table, one is built from any backup row.
		/// </summary>
		public int Replicate(SqlReplicateStatement repStmt, string groupName, string batchName)
		{
			int status = 0;

			IStatusTableVersion oldSyncer = FindStatusTable(statusTable);

			if (oldSyncer != null)
			{
				if (!oldSyncer.Xyc())
				{
					// Rename the old table.
					IStatusTableVersion bakSyncer = FindStatusTable(backupTable);

					if (bakSyncer != null)
					{
						// Xys is called on an existing backup table before the status table is
						// backed up under the same name.
						bakSyncer.Xys();
						bakSyncer = null;
					}

					try
					{
						bakSyncer = BackupStatusTable(oldSyncer);
						// Clearing oldSyncer sends UpdateStatus down its create path, because the
						// old table is now bound to the backup name.
						oldSyncer = null;
					}
					catch (System.Exception e)
					{
						throw new System.Exception("Failed to backup the old status row.", e);
					}

					StatusRow row;

					try
					{
						row = bakSyncer.rL(repStmt, groupName, batchName);
					}
					catch (System.Exception e)
					{
						throw new System.Exception("Unable to query the status table.", e);
					}

					if (row != null)
					{
						try
						{
							status = this.UpdateStatus(oldSyncer, row, repStmt, groupName, batchName);
						}
						catch (System.Exception e)
						{
							throw new System.Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
						}
					}
				}
				else
				{
					IStatusTableVersion bakSyncer = FindStatusTable(backupTable);

					if (bakSyncer != null)
					{
						StatusRow row;

						try
						{
							row = bakSyncer.rL(repStmt, groupName, batchName);
						}
						catch (System.Exception e)
						{
							throw new System.Exception("Unable to query the status table.", e);
						}

						if (row != null)
						{
							try
							{
								status = this.UpdateStatus(oldSyncer, row, repStmt, groupName, batchName);
							}
							catch (System.Exception e)
							{
								throw new System.Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
							}
						}
					}
				}
			}
			else
			{
				IStatusTableVersion bakSyncer = FindStatusTable(backupTable);

				if (bakSyncer != null)
				{
					StatusRow row;

					try
					{
						row = bakSyncer.rL(repStmt, groupName, batchName);
					}
					catch (System.Exception e)
					{
						throw new System.Exception("Unable to query the status table.", e);
					}

					if (row != null)
					{
						try
						{
							status = this.UpdateStatus(oldSyncer, row, repStmt, groupName, batchName);
						}
						catch (System.Exception e)
						{
							throw new System.Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
						}
					}
				}
			}

			return status;
		}

		/// <summary>
		/// True only when a status table exists, matches a known layout, and its Xyc() is false.
		/// </summary>
		public bool NeedsUpgrade()
		{
			IStatusTableVersion syncer = FindStatusTable(statusTable);
			return syncer != null && !syncer.Xyc();
		}

		internal static IStatusTableVersion LatestStatusVersion()
		{
			return statusVersions[0];
		}

		private IStatusTableVersion FindStatusTable(EvdeFen.Sql.SqlTable table)
		{
			EvdeFen.Sql.ColumnInfo[] colInfo;

			try
			{
				colInfo = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			}
			catch (System.Exception)
			{
				// Ret null since the 'EVDEFEN_SYNC_STATUS' table does not exist.
				return null;
			}

			// Instantiate the first version that matches the table.
			foreach (IStatusTableVersion syncer in statusVersions)
			{
				// Column info that matches no known layout also yields null, which callers treat
				// the same as a missing table.
				if (syncer.XyF(colInfo))
				{
					return syncer.Ks(connection, dataAccess, table, cacheSettings);
				}
			}

			return null;
		}

		/// <summary>
		/// With no syncer, an object built from LatestStatusVersion gets XyL and then XyA with the
		/// row. With a syncer whose Xyc() is true, the row goes to XyP if rL finds a current row,
		/// and to XyA otherwise. Any other syncer is an internal error. Returns 1 whenever it does
		/// not throw.
		/// </summary>
		private int UpdateStatus(IStatusTableVersion syncer, StatusRow row, EvdeFen.Sql.SqlReplicateStatement repStmt, string groupName, string batchName)
		{
			if (syncer == null)
			{
				// There was no 'EVDEFEN_SYNC_STATUS' table or was renamed, so create a new one and do a clean insert.
				syncer = LatestStatusVersion().Ks(connection, dataAccess, statusTable, cacheSettings);
				syncer.XyL();
				syncer.XyA(row);
			}
			else if (syncer.Xyc())
			{
				StatusRow current = syncer.rL(repStmt, groupName, batchName);

				// The previous status 'EVDEFEN_SYNC_STATUS' is the latest version.
				if (current != null)
					syncer.XyP(row);
				else
					syncer.XyA(row);
			}
			else
			{
				throw new System.Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table is not the latest version.");
			}

			return 1;
		}

		/// <summary>
		/// Calls ColumnDefinitionFactory.o with the status and backup tables, then returns an
		/// object of the same layout bound to the backup table. Valid only for an existing table
		/// whose Xyc() is false.
		/// </summary>
		private IStatusTableVersion BackupStatusTable(IStatusTableVersion syncer)
		{
			if (syncer == null)
				throw new System.Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table does not exist.");

			if (syncer.Xyc())
				throw new System.Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table is already the latest version.");

			// Rename the acutal table.
			ColumnDefinitionFactory.o(dataAccess, statusTable, backupTable);

			return syncer.Ks(connection, dataAccess, backupTable, cacheSettings);
		}
	}
}
