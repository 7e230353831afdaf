namespace DataAccess
{
	/// <summary>
	/// A layout (version) of the replication status table EVDEFEN_SYNC_STATUS, as SyncStatusManager drives it under short
	/// names; its readable twin is 087's StatusTableVersion, which StatusTableManager drives through the same steps in the
	/// same order: Xyc IsLatestVersion, XyF MatchesColumns (the table's columns are this layout's), Ks CreateVersion (the
	/// handler of a table of this layout), XyL CreateTable, Xys DropTable, rL FindRow (the row of a REPLICATE statement and
	/// its source and destination), XyA InsertRow, XyP UpdateRow. Its implementers StatusTableV1 to V4 and the row StatusRow
	/// follow 087's in StatusTables.cs.
	/// </summary>
	internal interface IStatusTableVersion
	{
		bool Xyc();
		bool XyF(EvdeFen.Sql.ColumnInfo[] columns);
		IStatusTableVersion Ks(ProviderConnection connection, EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlTable table, CacheSettings cacheSettings);
		void XyL();
		void Xys();
		StatusRow rL(EvdeFen.Sql.SqlReplicateStatement statement, string source, string destination);
		void XyA(StatusRow row);
		void XyP(StatusRow row);
	}
}
