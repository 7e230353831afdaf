/*
 * Backs up a table by copying its rows into a separate backup table, and restores it by emptying
 * the original and copying the rows back. Each step runs in a verify transaction, and every
 * failure is logged with the table name and rethrown, which rolls that transaction back.
 * CreateBackup acts only in Idle state, and RestoreBackup acts only after a backup exists.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Backs up a table by copying its rows into a backup table.
	/// </summary>
	internal sealed class MergeBackupStrategy : BackupStrategy {
		
		/// <summary>
		/// The base class keeps its own copy private, so this one is what the subclass passes to
		/// the transaction helpers.
		/// </summary>
		private bool nestedTransaction;

		public MergeBackupStrategy(RealDbDataAccess connection, bool nested, ILogger logger
		) : base(connection, nested, logger) {
			nestedTransaction = nested;
		}

		
		public override void CreateBackup(SqlTable sqlTable)
		{
			if(!this.HasState(BackupStrategy.IdleState))
			{
				return;
			}
			BackupTable = BackupTableName(sqlTable);
			bool bModified = true;
			try {			
				TableHelper.BeginVerifyTransaction(Context, true, nestedTransaction, Logger);		
				try {
					// BackupTable is replaced by the table CreateTempTableFrom returns, which
					// RestoreBackup later copies from.
					BackupTable = Context.CreateTempTableFrom(sqlTable,
						BackupTable, true, null);
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(2, LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()), 
							"Unable to create the backup table of the '{0}' for backup. Error: {1}",
							new object[]{
								sqlTable.GetFullName(), 
								StringUtil.sw(e)
							});
					}
					throw;
				}
				try {
					TableHelper.CopyTableData(Context, sqlTable, BackupTable);
					// State moves to BackupCreated only once the rows are copied, so a failed copy
					// leaves RestoreBackup as a no-op.
					this.State = BackupCreatedState;
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(2, LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()), 
							"Unable to merge the original table '{0}' to the backup table for backup. Error: {1}",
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
					// Emptying the original first means it holds only the backed-up rows after the
					// copy.
					TableHelper.DeleteAllRows(Context, sqlTable);
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(2, LogEntry2.SqlTransaction.WithChannel(Context.GetUserName()), 
							"Unable to clear rows of the original table '{0}'. Error: {1}",
							new object[]{
								sqlTable.GetFullName(), 
								StringUtil.sw(e)
							});
					}
					throw;
				}
				try {
					TableHelper.CopyTableData(Context, BackupTable, sqlTable);
					// DropBackup nests its own verify transaction inside this one and swallows its
					// own failures, so the next line is what guarantees Idle when the drop fails.
					DropBackup(sqlTable);
					this.State = IdleState;
				} catch (Exception e) {
					if (Logger != null) {
						Logger.Log(2, LogEntry2.SqlBulk.WithChannel(Context.GetUserName()), 
							"Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}",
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
