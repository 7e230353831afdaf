namespace SqlFunctions
{
	/// <summary>The kind of metadata entry that the metadata cache holds or drops.</summary>
	internal enum CacheMetadataKind
	{
		Root,
		Catalogs,
		Catalog,
		Schemas,
		Schema,
		Tables,
		Table,
		Views,
		View,
		Columns,
		Column,
		Rows,
		PrimaryKeys,
		PrimaryKey,
		ForeignKeys,
		ImportedKeys,
		ImportedForeignKey,
		ExportedKeys,
		ExportedForeignKey,
		Indexes,
		Index,
		Procedures,
		Procedure,
		ProcedureParameters,
		ProcedureParameter,
		Parameter
	}

	/// <summary>
	/// Why a request runs: the execute modes (a query, a command, a field fetch, metadata) and the
	/// authentication modes (only for a query, refresh, refresh the token, test).
	/// </summary>
	internal enum ExecuteFlags
	{
		None = 0,
		FeQueryExecute = 1,
		Query = 1,
		FeCommandExecute = 2,
		FeFetchFields = 3,
		Metadata = 4,
		QueryOnly = 5,
		Refresh = 6,
		RefreshToken = 7,
		TestOnly = 8
	}
}
