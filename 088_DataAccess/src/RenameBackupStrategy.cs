/*
 * Backs up a table by renaming it to the backup name, and restores it by dropping whatever now
 * holds the original name and renaming the backup back. CreateBackup runs only in Idle state and
 * RestoreBackup only in BackupCreated state; each runs in one verify transaction that is rolled
 * back and rethrown on failure. BackupTable is never set here, so a later DropBackup derives the
 * name itself.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Backs up a table by renaming it.
	/// </summary>
	internal sealed class RenameBackupStrategy : BackupStrategy {
		
		private bool nestedTransaction;

		public RenameBackupStrategy(RealDbDataAccess connection, bool nested, ILogger logger) : base(connection, nested, logger) {
			nestedTransaction = nested;
		}
		
		public override void CreateBackup(SqlTable sqlTable)
		{
			if(!this.HasState(BackupStrategy.IdleState))
			{
				return;
			}
			SqlTable newTable = BackupTableName(sqlTable);
			bool bModified = true;
			try {
				TableHelper.BeginVerifyTransaction(Context, true, nestedTransaction, Logger);

				// Any table already under the backup name is dropped first so that the rename has
				// a free target. A failed drop, as when no such table exists, is logged at level 5
				// and ignored.
				try {
					TableHelper.DropTable(Context, newTable);
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(5, LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()), 
							"Unable to drop the table '{0}' for backup. Error: {1}",
							new object[]{
								sqlTable.GetFullName(), 
								StringUtil.sw(e)
							});
					}
				}

				try {
					TableHelper.RenameTable(Context, sqlTable, newTable);
					this.State = BackupCreatedState;
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(2, 
							LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
							"Unable to rename the table '{0}' for backup. Error: {1}",
							new object[]{
								sqlTable.GetFullName(), 
								StringUtil.sw(e)
							});
					}
					throw;
				}
				TableHelper.CommitVerifyTransaction(Context, true, nestedTransaction, Logger);
			} catch (Exception e) {
				TableHelper.RollbackVerifyTransaction(Context, true, nestedTransaction, Logger, e);
				throw;
			} finally {
				TableHelper.NoOpHook(Context, bModified);
			}
		}
		
		public override void RestoreBackup(SqlTable sqlTable)
		{
			if(!this.HasState(BackupStrategy.BackupCreatedState))
			{
				return;
			}
			bool bModified = true;
			try {
				TableHelper.BeginVerifyTransaction(Context, true, nestedTransaction, Logger);

				try {
					// The table under the original name holds the data written since the backup
					// and must be gone before the backup can take that name, so a failure here
					// aborts the restore.
					TableHelper.DropTable(Context, sqlTable);
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(5, LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()), 
							"Unable to drop the table '{0}' for restoration. Error: {1}",
							new object[]{
								sqlTable.GetFullName(), 
								StringUtil.sw(e)
							});
					}
					throw;
				}

				SqlTable newTable = BackupTableName(sqlTable);
				try {
					TableHelper.RenameTable(Context, newTable, sqlTable);
					// RestoreBackup sets Idle itself and does not call DropBackup, because the
					// backup table has been renamed away.
					this.State = IdleState;
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(2, LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()), 
							"Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}",
							new object[]{
								sqlTable.GetFullName(), 
								StringUtil.sw(e)
							});
					}
					throw;
				}
				TableHelper.CommitVerifyTransaction(Context, true, nestedTransaction, Logger);
			} catch (Exception e) {
				TableHelper.RollbackVerifyTransaction(Context, true, nestedTransaction, Logger, e);
				throw;
			} finally {
				TableHelper.NoOpHook(Context, bModified);
			}
		}
	}
}
