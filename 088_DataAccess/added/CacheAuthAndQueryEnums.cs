namespace DataAccess
{
	// Enums that the cache, OAuth and query-analysis code names by their members only (no value of theirs is shown,
	// except that default(AuthMode) is the first).

	/// <summary>
	/// The kinds of metadata that the metadata caches keep and look up: the single objects (catalog, table, column,
	/// key, ...) that SqlMetadataCache, SchemaCache and CatalogCache lock and load, and the lists (Catalogs, Tables,
	/// Columns, ...) that SchemaCache2 and MetadataCacheProxy cache.
	/// </summary>
	internal enum MetadataKind
	{
		Root,
		Catalog,
		Schema,
		Table,
		View,
		Column,
		Index,
		PrimaryKey,
		ImportedForeignKey,
		ExportedForeignKey,
		Procedure,
		Parameter,
		Catalogs,
		Schemas,
		Tables,
		Columns,
		Indexes,
		PrimaryKeys,
		ImportedKeys,
		ExportedKeys,
		Procedures,
		ProcedureParameters,
		SpInfos,
		SpParameterInfos,
		Types,
		LoadMetadataInfo
	}

	/// <summary>The reason for which a data access authenticates before a request (None: no authentication).</summary>
	internal enum AuthMode
	{
		None,
		Read,
		Write,
		Metadata,
		Query,
		Refresh,
		Automatic,
		Silent,
		// RetryRunner's re-authentication after a request was refused for its token (the caller settles it: any mode but None authenticates)
		ACCEPTED
	}

	/// <summary>The state of a stored OAuth token.</summary>
	internal enum RefreshState
	{
		Unknown,
		Missing,
		Valid,
		ExpiringSoon,
		Expired
	}

	/// <summary>How far a source supports an operation of a statement.</summary>
	internal enum RankState
	{
		Unsupported,
		Partial,
		Supported
	}

	/// <summary>How closely a merged condition has to match. The three levels are QueryPlanner.cs's, in its order (CompareTo caps
	/// a level at DEFINE_ONE, a select-list comparison gets DEFINE_ZERO, a table's filter is read at DEFINE_TWO); Exact is
	/// DEFINE_TWO (SqlHelpers reads the filter at Exact where QueryPlanner.cs reads it at DEFINE_TWO, and Intersect admits only
	/// ONE and TWO), Full the level that keeps every criterion (FilterCondition's merge of two conditions' criteria).</summary>
	internal enum MatchLevel
	{
		DEFINE_ZERO,
		DEFINE_ONE,
		DEFINE_TWO,
		Full = DEFINE_ZERO,
		Exact = DEFINE_TWO
	}
}
