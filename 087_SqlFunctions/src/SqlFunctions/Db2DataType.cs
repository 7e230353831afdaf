namespace SqlFunctions
{
	/// <summary>
	/// The DB2 provider's column type (IBM.Data.Db2's DB2Type, the ProviderType of its schema table), the members that
	/// Db2MetadataAdapter maps, with the provider's values (read from the package Net.IBM.Data.Db2-lnx 9.0.0.200); the
	/// provider itself is loaded at run time by name (DataProvider.GetProvider("IBM.Data.DB2")).
	/// </summary>
	internal enum Db2DataType
	{
		Invalid = 0,
		SmallInt = 1,
		Integer = 2,
		BigInt = 3,
		Real = 4,
		Double = 5,
		Float = 6,
		Decimal = 7,
		Numeric = 8,
		Date = 9,
		Time = 10,
		Timestamp = 11,
		Char = 12,
		VarChar = 13,
		LongVarChar = 14,
		Binary = 15,
		VarBinary = 16,
		LongVarBinary = 17,
		Graphic = 18,
		VarGraphic = 19,
		LongVarGraphic = 20,
		Clob = 21,
		Blob = 22,
		DbClob = 23,
		Datalink = 24,
		RowId = 25,
		Xml = 26,
		Real370 = 27,
		DecimalFloat = 28
	}
}
