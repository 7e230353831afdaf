using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's BackupStrategy: JL backs the table up, JU restores it, N drops the backup (DropBackupTable).
	internal abstract class TableBackupBase
	{
		protected internal DataAccessBase Provider;
		protected internal bool UseTransaction;
		protected internal ILogger Logger;
		protected internal bool BackedUp;
		public TableBackupBase(DataAccessBase provider, bool useTransaction, ILogger logger) { Provider = provider; UseTransaction = useTransaction; Logger = logger; }
		public abstract void JL(SqlTable table);
		public abstract void JU(SqlTable table);

		public void N(SqlTable table)
		{
			if (!BackedUp) return;
			try { CacheHelper.Drop(Provider, Backup(table)); BackedUp = false; }
			catch (Exception ex) { Log("Unable to drop the backup table of '{0}'. Error: {1}", table, ex); }
		}

		// 087 CreateBackupTable.
		protected internal static SqlTable Backup(SqlTable table) => new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "_evdefen_backup_table_");

		protected internal void Log(string format, SqlTable table, Exception ex) => Logger?.Log(DataAccessBase.T, LogCategory.SqlTransaction.WithLabel(Provider.UA()), format, new object[] { table.GetFullName(), StringUtil2.wZ(ex) });
	}

	// 087's RenameBackupStrategy (BulkCacheWriter's backup before a table is rebuilt): the table is renamed to its backup name and back.
	internal sealed class TableBackup : TableBackupBase
	{
		public TableBackup(DataAccessBase provider, bool useTransaction, ILogger logger) : base(provider, useTransaction, logger) { }

		public override void JL(SqlTable table)
		{
			if (BackedUp) return;
			try { CacheHelper.Drop(Provider, Backup(table)); } catch (Exception) { }
			try { CacheHelper.Rename(Provider, table, Backup(table)); BackedUp = true; }
			catch (Exception ex) { Log("Unable to rename the table '{0}' for backup. Error: {1}", table, ex); throw; }
		}

		public override void JU(SqlTable table)
		{
			if (!BackedUp) return;
			try { CacheHelper.Drop(Provider, table); CacheHelper.Rename(Provider, Backup(table), table); BackedUp = false; }
			catch (Exception ex) { Log("Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", table, ex); throw; }
		}
	}

	// 087's CopyBackupStrategy (BulkCacheWriter's backup before a truncate): the rows are copied to a backup table and back.
	internal sealed class TruncateBackup : TableBackupBase
	{
		public TruncateBackup(DataAccessBase provider, bool useTransaction, ILogger logger) : base(provider, useTransaction, logger) { }

		public override void JL(SqlTable table)
		{
			if (BackedUp) return;
			try { CacheHelper.Drop(Provider, Backup(table)); } catch (Exception) { }
			try { CacheHelper.Execute(Provider, "CREATE TABLE " + Provider.BuildTableName(Backup(table)) + " AS SELECT * FROM " + Provider.BuildTableName(table)); BackedUp = true; }
			catch (Exception ex) { Log("Unable to copy the table '{0}' for backup. Error: {1}", table, ex); throw; }
		}

		public override void JU(SqlTable table)
		{
			if (!BackedUp) return;
			try
			{
				CacheHelper.c(Provider, table);
				CacheHelper.Execute(Provider, "INSERT INTO " + Provider.BuildTableName(table) + " SELECT * FROM " + Provider.BuildTableName(Backup(table)));
				N(table);
			}
			catch (Exception ex) { Log("Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", table, ex); throw; }
		}
	}
}
