using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class BacktickSqlDialect
	{
		// OdbcDialect takes its connection; the other dialects over it (FileMakerDialect, FirebirdDialect,
		// SqlServerMetaDataProvider) pass theirs on in the same one-line constructor.
		public BacktickSqlDialect(IDataConnection connection) : base(connection)
		{
		}
	}
}
