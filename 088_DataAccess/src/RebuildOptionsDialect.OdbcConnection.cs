namespace DataAccess
{
	internal partial class RebuildOptionsDialect
	{
		// The connection every OdbcProvider is made over (SqlServerOdbcMetadata's constructor, SqlBulkCopyWriter.cs).
		public RebuildOptionsDialect(EvdeFen.Sql.IDataConnection connection) : base(connection) { }
	}
}
