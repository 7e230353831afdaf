/*
 * Tracks one backup of a table through a two-bit State, Idle (1) or BackupCreated (2), which
 * subclasses move between in CreateBackup and RestoreBackup. DropBackup removes the backup table
 * in its own verify transaction and then returns the strategy to Idle.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Base class for backing up and restoring a table.
	/// </summary>
	internal abstract class BackupStrategy {
		protected internal RealDbDataAccess Context;
		protected internal ILogger Logger;
		/// <summary>
		/// Holds IdleState or BackupCreatedState. HasState tests it with a bitwise AND, so
		/// HasState(3) is true in either state.
		/// </summary>
		protected internal int State;
		protected internal SqlTable BackupTable;
		private bool nestedTransaction;
		public static readonly int IdleState = 1;
		public static readonly int BackupCreatedState = 2;
		
		public BackupStrategy(RealDbDataAccess connection, bool nested, ILogger lg) {
			Context = connection;
			Logger = lg;
			this.nestedTransaction = nested;
			this.State = IdleState;
		}
		
		public abstract void CreateBackup(SqlTable sqlTable);
		
		public abstract void RestoreBackup(SqlTable sqlTable);
		
		public void DropBackup(SqlTable sqlTable) {
			if (!this.HasState(BackupCreatedState)) {
				return;
			}
			// A subclass may never set BackupTable, so the name is derived from the source table
			// here.
			if (BackupTable == null) {
				BackupTable = BackupTableName(sqlTable);
			}
			try {
				bool bModified = true;
				try {
					TableHelper.BeginVerifyTransaction(Context, true, this.nestedTransaction, Logger);
					TableHelper.DropTable(Context, BackupTable);
					TableHelper.CommitVerifyTransaction(Context, true, this.nestedTransaction, Logger);
				} catch (Exception e) {
					TableHelper.RollbackVerifyTransaction(Context, true, this.nestedTransaction, Logger, e);
					throw;
				} finally {
					TableHelper.NoOpHook(Context, bModified);
				}
				this.State = IdleState;
			} catch (Exception e) {
				if (Logger != null) {
					Logger.Log(2, LogEntry2.SqlTransaction.WithChannel(
						Context.GetUserName()), 
						"Unable to drop the backup table of '{0}'. Error: {1}",
						new object[]{
							sqlTable.GetFullName(), 
							StringUtil.sw(e)
						});
				}
			}
		}
		
		public bool HasState(int aks)
		{
			return (aks & this.State) > 0;
		}
		
		/// <summary>
		/// Keeps the same catalog and schema and adds a suffix to the name: table Orders gives
		/// Orders_evdefen_backup_table_.
		/// </summary>
		protected internal static SqlTable BackupTableName(SqlTable sqlTable) {
			return new SqlTable(sqlTable.GetCatalog(), 
				sqlTable.GetSchema(), 
				sqlTable.GetName() + "_evdefen_backup_table_");
		}
	}
}
