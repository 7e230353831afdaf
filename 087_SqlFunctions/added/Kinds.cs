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

	/// <summary>Which rows of a pseudo column's table a criteria names: all, a range, or specific values.</summary>
	internal enum PseudoColumnKind
	{
		All,
		Range,
		Specific
	}

	/// <summary>The operational status of a network interface (IF_OPER_STATUS of the IP helper API).</summary>
	internal enum IfOperStatus
	{
		Up = 1,
		Down = 2,
		Testing = 3,
		Unknown = 4,
		Dormant = 5,
		NotPresent = 6,
		LowerLayerDown = 7
	}

	/// <summary>Where an IP address prefix comes from (IP_PREFIX_ORIGIN of the IP helper API).</summary>
	internal enum PrefixOrigin
	{
		Other = 0,
		Manual = 1,
		WellKnown = 2,
		Dhcp = 3,
		RouterAdvertisement = 4
	}
}
