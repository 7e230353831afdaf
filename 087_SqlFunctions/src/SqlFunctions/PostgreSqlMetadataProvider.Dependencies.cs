namespace SqlFunctions
{
	/// <summary>
	/// What PostgreSqlMetadataProvider lacks, like its in-build twin PostgreSqlProvider, which does the same at
	/// the same places: the constructor on the connection, the connected database as the one catalog (its databaseName) and
	/// whether merges run as one statement (its useOnConflict), both set when the default connection opens.
	/// </summary>
	internal partial class PostgreSqlMetadataProvider
	{
		// PostgreSqlProvider.databaseName
		private string CatalogName;

		// PostgreSqlProvider.useOnConflict
		private bool UseMergeStatement;

		// PostgreSqlProvider(IDataConnection)
		public PostgreSqlMetadataProvider(EvdeFen.Sql.IDataConnection connection) : base(connection)
		{
		}

		// RealDbDataAccessBase.GetUserConnectionId, the id PostgreSqlProvider's log lines carry at the same place
		public string GetLogContextId() { return this.GetUserConnectionId(); }
	}

	/// <summary>The provider type codes of PostgreSqlMetadataProvider's type names: PostgreSqlProvider gives the
	/// same names the same SP_ColumnType codes (int2 and smallint Int16, int4 and integer Int32, float4 Single, ...).</summary>
	internal enum SqlTypeEF
	{
		VARCHAR = SP_ColumnType.StringType,
		BIT = SP_ColumnType.BooleanType,
		BINARY = SP_ColumnType.ByteArray,
		BIGINT = SP_ColumnType.Int64,
		SHORT = SP_ColumnType.Int32,
		ST = SP_ColumnType.Int16,
		REAL = SP_ColumnType.SingleType,
		DOUBLE = SP_ColumnType.DoubleType,
		DECIMAL = SP_ColumnType.DecimalType,
		DATE = SP_ColumnType.DateTimeType,
		TIME = SP_ColumnType.DBTimeType,
		TIMESTAMP = SP_ColumnType.DBTimestampType
	}
}
