namespace DataAccess
{
	internal abstract partial class RealDbDataAccess
	{
		// Db2Provider's level of its "Invoking ..." lines; 087's twin Db2DataContext logs them at DebugLogLevel, SqlServerDataAccess at infoLogLevel.
		public static int apiLogLevel => verboseLogLevel;
		// DriverDataAccess.GetCatalogs: 087's twin ReplicationDataAccess reads the same query through ReadCatalogs.
		protected internal EvdeFen.Sql.CatalogInfo[] b(TableReader reader) => ReadCatalogs(reader);
		// The DDL capability check (1 create, 2 alter, 4 drop): 087's twin calls HasDdlCapability(6)/(7) at the same backup-manager lines.
		public bool R(int operations) => SupportsDdl(operations);
		// The DML capability check (8 bulk upsert, 16 merge): 087's twin ReplicationDataAccess.GetSyncMode calls HasDmlCapability(16)/(8).
		public bool C(int operations) => SupportsDml(operations);
		// KafkaAccess logs a level, a module, a format and its arguments under Log, the shape of WriteLog (its siblings call i/LogMessage there).
		public void Log(int level, EvdeFen.Sql.ILogModule module, string format, params object[] args) => WriteLog(level, module, format, args);
		// CdcTempTableWriter's second pass after MergeInsertUpdateRows on the same key: the third merge of that shape, MergeDeletedRows.
		public void W(EvdeFen.Sql.SqlTable source, EvdeFen.Sql.ColumnInfo[] columns, string timeCheckColumn, EvdeFen.Sql.SqlTable target, ConnectionSettings settings) => MergeDeletedRows(source, columns, timeCheckColumn, target, settings);
		// TeradataDataAccess runs its DROP TABLE without a behaviour; the back-ends' other calls pass 0 (ExecuteQuery's two-argument form in RealDbDataAccess.Names.cs).
		protected internal void ExecuteUpdate(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters) { ExecuteUpdate(query, parameters, 0); }
	}
}
