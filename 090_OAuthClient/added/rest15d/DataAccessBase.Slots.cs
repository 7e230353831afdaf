global using SqlDialect = OAuthClient.ReplicationBase;
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	// The slots of 087's RealDbDataAccessBase that the data-access subclasses override, moved out of
	// added/rest14/knot with 087's base bodies (each name chained to the next as the subclasses call them).
	// SqlDialect is RedshiftMetadataConnector's and TeradataProvider's name of ReplicationBase.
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
	}
}
