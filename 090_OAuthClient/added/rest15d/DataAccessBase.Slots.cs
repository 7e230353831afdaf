global using SqlDialect = OAuthClient.ReplicationBase;
global using ColumnChangeResult = OAuthClient.ReplicationResult;
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	// The slots of 087's RealDbDataAccessBase that the data-access subclasses override, moved out of
	// added/rest14/knot with 087's base bodies (each name chained to the next as the subclasses call them).
	// SqlDialect is RedshiftMetadataConnector's and TeradataProvider's name of ReplicationBase, ColumnChangeResult
	// MySqlDataAccess's, RedshiftMetadataConnector's and SynapseProvider's name of ReplicationResult.
	internal abstract partial class DataAccessBase
	{
		// 087 CreateCacheHandler: the cache writer, logging at the connection's Verbosity (else the error level).
		protected internal virtual ReplicationBase CreateLogger() => GetDialect();
		protected internal virtual ReplicationBase GetDialect() => CreateColumnTypeChanger();
		protected internal virtual SqlDialect CreateColumnTypeChanger()
		{
			string verbosity = amo.GetConnectionProperty("Verbosity");
			int level = ame;
			if (!StringUtil2.Tk(verbosity))
			{
				try { level = StringUtil2.kW(verbosity, level); } catch (MelmeTro.MIRORELException) { }
			}
			return new TableReplicator(this, amo.GetLogger(), level);
		}

		// 087 MergeRows: not supported unless a provider merges.
		public virtual void MergeTable(SqlTable target, SqlTable source, CastContext context) => MergeTables(target, source, context);
		public virtual void MergeTables(SqlTable target, SqlTable source, CastContext context) => MergeTableData(target, source, context);
		public virtual void MergeTableData(SqlTable target, SqlTable source, CastContext context) => MergeTempTable(target, source, context);
		public virtual void MergeTempTable(SqlTable target, SqlTable source, CastContext context) => throw hL("The merge operation is not supported in " + GetProviderName() + " data base.");

		// 087 CreateTempTable: not supported unless a provider creates temp tables.
		public virtual SqlTable CreateEmptyCopy(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => CreateTableLike(source, target, dropExisting, context);
		public virtual SqlTable CreateTableLike(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => CreateTempTable(source, target, dropExisting, context);
		public virtual SqlTable CreateTempTable(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => CreateLocalTempTable(source, target, dropExisting, context);
		public virtual SqlTable CreateLocalTempTable(SqlTable source, SqlTable target, bool dropExisting, CastContext context) => throw hL("The create temp table operation is not supported in " + GetProviderName() + " data base.");
		private ReplicationBase replicator;

		// 087 ApplyColumnTypeChanges: checks the back end allows the transfer mode (the temp-table mode 4 first unless J is
		// set), names the key columns for a pseudo key (apg 1), and hands the rows to the cache writer.
		public virtual ReplicationResult PrepareResultSet(IResultSet results, SqlTable table, CastContext context) => nQ(results, table, context);
		public virtual ColumnChangeResult nQ(IResultSet results, SqlTable table, CastContext context) => ApplyColumnAlterationRules(results, table, context);
		public virtual ColumnChangeResult ApplyColumnAlterationRules(IResultSet results, SqlTable table, CastContext context) => ApplyKeyMetadata(results, table, context);
		public virtual ReplicationResult ApplyKeyMetadata(IResultSet results, SqlTable table, CastContext context)
		{
			if (replicator == null) replicator = CreateLogger();
			TableReplicator writer = (TableReplicator)replicator;
			CastContext options = context.k();
			writer.SetActionOverride(context.apc);
			int requested = writer.GetAction();
			bool applied = false;
			if (!options.J)
			{
				Exception ex = ValidateTransferMode(4, options);
				if (ex == null)
				{
					writer.SetActionOverride(4);
					applied = true;
				}
				else
				{
					options.J = true;
					N(T, "Forced to apply the 'INCREMENTAL MODE' option. {0}", StringUtil2.wZ(ex));
				}
			}
			else
			{
				writer.SetActionOverride(0);
			}
			if (!applied)
			{
				Exception ex2 = ValidateTransferMode(requested, options);
				if (ex2 != null) throw ex2;
			}
			if (context.apg == 1)
			{
				ItemList<string> keys = new ItemList<string>();
				foreach (ColumnInfo column in results.GetMetadata() ?? new ColumnInfo[0])
				{
					if (column.GetIsKey()) keys.Add(column.GetColumnAlias() ?? column.GetColumnName());
				}
				options.api = keys.ToArray();
			}
			return writer.Replicate(results, table, options);
		}

		// 087 ValidateTransferMode: the error naming the first capability the mode lacks, else null.
		protected internal Exception ValidateTransferMode(int mode, CastContext options)
		{
			if (options.Y(2))
			{
				switch (mode)
				{
					case 2:
						if (!HasDmlCapability(8)) return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
						break;
					case 3:
						if (!HasDmlCapability(1)) return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
						break;
					case 4:
						if (!k(7) || !HasDmlCapability(1)) return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
						break;
					default:
						if (!k(5) || !HasDmlCapability(16)) return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
						break;
				}
			}
			if (options.Y(4) && !HasDmlCapability(4)) return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
			if (options.m != 0)
			{
				if (options.Y(1) && options.x(1) && !k(6)) return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
				if (options.Y(2) && options.P(1) && (!k(5) || !HasDmlCapability(1))) return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
			}
			return null;
		}

		// 087 HasDmlCapability: 1 INSERT, 2 UPDATE, 4 DELETE, 8 UPSERT, 16 MERGE, each in the settings' statement kinds (none listed allows all).
		public bool HasDmlCapability(int flags)
		{
			string[] kinds = LO().n;
			if (kinds == null) return true;
			string[] names = { "INSERT", "UPDATE", "DELETE", "UPSERT", "MERGE" };
			for (int bit = 0; bit < names.Length; bit++)
			{
				if ((flags & (1 << bit)) > 0 && !StringUtil2.ki(kinds, names[bit])) return false;
			}
			return (flags & ~31) == 0;
		}

		// 087 MergeRowsByKey: not supported unless a provider merges by key.
		public virtual void SyncTable(SqlTable target, SqlTable source, CastContext context) => SyncTables(target, source, context);
		public virtual void SyncTables(SqlTable target, SqlTable source, CastContext context) => ApplySyncChanges(target, source, context);
		public virtual void ApplySyncChanges(SqlTable target, SqlTable source, CastContext context) => ExecuteMerge(target, source, context);
		public virtual void ExecuteMerge(SqlTable target, SqlTable source, CastContext context) => ApplyChanges(target, source, context);
		public virtual void ApplyChanges(SqlTable target, SqlTable source, CastContext context) => throw hL("The merge operation is not supported in " + GetProviderName() + " data base.");

		// 088's MergeTablesByColumns: not supported unless a provider merges.
		public virtual void UpsertRows(SqlTable target, SqlTable source, ColumnInfo[] columns, ColumnInfo[] tableColumns, CastContext context) => ExecuteMerge(target, source, columns, tableColumns, context);
		public virtual void ExecuteMerge(SqlTable target, SqlTable source, ColumnInfo[] columns, ColumnInfo[] tableColumns, CastContext context) => throw hL("The merge operation is not supported in " + GetProviderName() + " data base.");

		// 087 CreateTempTableAs: CREATE [TEMPORARY] TABLE t AS (select).
		public virtual void CreateTempCopy(SqlTable table, string select, string groupBy, bool temporary) => CreateTempTableAs(table, select, groupBy, temporary);
		public virtual void CreateTempTableAs(SqlTable table, string select, string groupBy, bool temporary) => CreateTempTableFromQuery(table, select, groupBy, temporary);
		public virtual void CreateTempTableFromQuery(SqlTable table, string select, string groupBy, bool temporary)
		{
			string fullName = table.GetFullName();
			try
			{
				i(new SQLQuery(new SqlParser("CREATE " + (temporary ? GetTempKeyword(true) : "") + " TABLE " + fullName + " AS (" + select + ")", null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw hL("Failed to create the temp table, table: '" + fullName + "', error: " + StringUtil2.wZ(ex));
			}
		}

		// 087 DropTable: DROP TABLE [IF EXISTS] t.
		public virtual void DropTempTable(SqlTable table, bool ifExists)
		{
			try
			{
				i(new SQLQuery(new SqlParser("DROP TABLE " + (ifExists ? "IF EXISTS " : "") + table.GetFullName(), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw hL("Failed to drop table '" + table.GetFullName() + "', error: " + StringUtil2.wZ(ex));
			}
		}

		// 087 GetDeletedRowTable: none unless a provider keeps deleted rows.
		public virtual SqlTable CreateTempTable(SqlTable table, string select, ItemList<string> keys) => null;

		// 087 GetTempTableKeyword.
		public virtual string GetTemporaryKeyword(bool temporary) => GetTempKeyword(temporary);
		public virtual string GetTempKeyword(bool temporary) => "TEMPORARY";

		// 087 BuildUpdateJoin: UPDATE t SET column = true FROM (sql) DR WHERE t.key = DR.key AND ...
		public virtual string BuildUpdateJoin(SqlTable table, string column, string select, ItemList<string> keys) => BuildUpdateWhereExists(table, column, select, keys);
		public virtual string BuildUpdateWhereExists(SqlTable table, string column, string select, ItemList<string> keys)
		{
			string fullName = table.GetFullName();
			System.Text.StringBuilder builder = new System.Text.StringBuilder("UPDATE ").Append(fullName).Append(" SET ").Append(column).Append(" = ").Append(ConvertValue(true, 3, 0)).Append(" FROM (").Append(select).Append(") DR WHERE ");
			for (int n = 0; n < keys.Count; n++)
			{
				builder.Append(n > 0 ? " AND " : "").Append(fullName).Append(".").Append(keys[n]).Append(" = DR.").Append(keys[n]);
			}
			return builder.ToString();
		}

		// 088's IsLocalDateTimeType.
		protected internal virtual bool IsTimestampNtzType(string typeName) => false;

		// No 087 slot: the text a provider appends to the identifier of a check column (SynapseProvider's is "" too).
		public virtual string GetIdentifierSuffix(bool withSchema) => "";

		// No 087 slot: the default catalog and schema from the sys_options (RedshiftMetadataConnector, SynapseProvider); none by default.
		protected internal virtual string[] GetDefaultCatalogAndSchema() => GetCatalogAndSchemaNames();
		protected internal virtual string[] GetCatalogAndSchemaNames() => null;
	}
}
