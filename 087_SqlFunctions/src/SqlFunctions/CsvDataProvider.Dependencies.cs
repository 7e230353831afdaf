using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// What CsvDataProvider names and its twin 088's CsvDataAccess has from its base (the inner service V, the processor E, the
	/// five keys), as CsvDataProvider calls them: StoreValueAsCaseSensitive is, in this class, the inner access every call
	/// is forwarded to (the base's flag of that name stays the base's), given to the constructor; queryExecutor the executor
	/// made on first use; the five setting keys its static constructor assigns.
	/// </summary>
	internal partial class CsvDataProvider
	{
		// 088's CsvDataAccess.V: the inner access the catalog, schema, table, query and connect calls pass to
		private new EvdeFen.Sql.IDataAccess StoreValueAsCaseSensitive;

		// 088's CsvDataAccess.E: the executor made on the first ApplyColumnTypeChanges
		private CsvQueryExecutor queryExecutor;

		// 088's CsvDataAccess.B, I, lockFlag, N, T
		internal static string PreferredDateFormatsKey;
		internal static string FileNameKey;
		internal static string ConnectionKey;
		internal static string DelimiterKey;
		internal static string OutputBomKey;

		// RealDbDataAccessBase's constructor, with the inner access the calls are forwarded to
		internal CsvDataProvider(EvdeFen.Sql.IDataConnection dataConnection, EvdeFen.Sql.IDataAccess inner) : base(dataConnection)
		{
			this.StoreValueAsCaseSensitive = inner;
		}
	}

	internal static class CsvQueryExecutorNames
	{
		// 088's ResultSetProcessor.MapRow at CsvDataAccess's same place: CsvQueryExecutor's only member of that shape, CopyRows
		public static ValidationResult ApplyColumnTypeChanges(this CsvQueryExecutor executor, IResultSet source, SqlTable table, ParseOptions options)
		{
			return executor.CopyRows(source, table, options);
		}
	}
}
