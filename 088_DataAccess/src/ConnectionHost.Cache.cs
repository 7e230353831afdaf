namespace DataAccess
{
	/// <summary>
	/// The host's cache session and write access under the names the statement executors call: 087's IDataContext declares
	/// GetReadAccess, GetWriteAccess, GetBatchScheduler, CreateTransaction, GetParserFactory, GetConnectionProperty in the order of
	/// IConnectionHost's GetPrimaryAccess, GetSecondaryAccess, GetSessionState, CreateSession, GetStatementCache,
	/// GetConnectionProperty, and 087's twin zJD calls GetWriteAccess and GetBatchScheduler where QueryExecutionBase calls Hc and HL.
	/// </summary>
	internal partial interface IConnectionHost
	{
		// QueryExecutionBase's function-table path: 087's zJD gives QueryRouterDataAccess Host.GetWriteAccess().
		EvdeFen.Sql.IDataAccess Hc() => GetSecondaryAccess();

		// QueryExecutionBase.ReplicateTable: 087's zJD fills the cache provider and connection from Host.GetBatchScheduler().
		CacheSettings2 HL() => GetSessionState();
	}

	internal partial class ProviderConnection
	{
		// The same HL on the connection (the GoogleAnalytics insert and delete handlers read its local access).
		public CacheSettings2 HL() => GetSessionState();

		// QueryExecutionBase's schema-only columns: 087's zJD hands its ColumnMetaBuilder Host.GetConnectionProperty("PseudoColumns").
		public string UH() => GetConnectionProperty("PseudoColumns");

		// StoredProcedureStatement's procedure lookup (catalog, schema, name, true): ListProcedures, the one member of that shape.
		internal ProcedureInfoCollection n(string catalog, string schema, string procedure, bool includeHidden) => ListProcedures(catalog, schema, procedure, includeHidden);
	}

	/// <summary>087's CacheManager names at the same calls: G the cache provider, w the cache connection string (k, the local access, is i).</summary>
	internal partial class CacheSettings2
	{
		// ReplicateTable's cache provider (087: GetBatchScheduler().G()).
		public string w() => GetProviderName();

		// ReplicateTable's cache connection (087: GetBatchScheduler().w()).
		public string n() => GetConnectionString();
	}
}

namespace DataAccess
{
	/// <summary>The local access's table operations under the names the GoogleAnalytics insert/create/delete/drop handler calls,
	/// each the one member of that shape (D, GetTable, stands in PseudoTableMetadataAccess.TableRows.cs; 087's MemoryBatchManager and insert path call the same operations on the batch
	/// scheduler's access).</summary>
	partial class PseudoTableMetadataAccess
	{
		// CREATE TABLE on the local access.
		public void w(EvdeFen.Sql.SqlCreateTableStatement statement) => CreateTable(statement);

		// DELETE on the local access.
		public void g(EvdeFen.Sql.SqlDeleteStatement statement) => DeleteRows(statement);

		// DROP TABLE on the local access.
		public void Y(EvdeFen.Sql.SqlDropStatement statement) => DropTable(statement);
	}
}
