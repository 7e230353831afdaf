using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class CsvDataAccess
	{
		// 090's CsvDataAccess.accessor: the CSV driver every lookup and query goes to
		internal IDataAccess V;

		// 090's CsvDataAccess.replicator: the row mapper made on the first MapRow
		private ResultSetProcessor E;

		// the connection property keys the CSV driver reads (CsvDataAccess2.Connect: filename, _connection, delimiter, OutputBom)
		internal static string B, I, lockFlag, N, T;

		// 090's CsvDataAccess(connection, properties): the CSV driver CsvDataAccess2 reads its settings from the same connection
		public CsvDataAccess(IDataConnection connection) : base(connection)
		{
			V = new CsvDataAccess2((IConnectionHost)connection);
		}
	}

	partial class CsvDataAccess2
	{
		// the connection host CsvDataAccess2.Connect reads filename, _connection, delimiter and OutputBom from (CsvDataAccess's constructor)
		public CsvDataAccess2(IConnectionHost host)
		{
			this.host = host;
		}
	}

	// 090's CsvDataAccess replicator (ky): the row mapper RealDbDataAccess.CreateTransferLogger makes, over the access's logger
	internal sealed class ResultSetProcessor : CacheTableSynchronizer
	{
		public ResultSetProcessor(RealDbDataAccess access) : base(access, access.dataConnection.GetLogger(), RealDbDataAccess.errorLogLevel)
		{
		}
	}
}
