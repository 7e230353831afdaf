namespace DataAccess
{
	/// <summary>A reader that knows the native type name of each column, which DataReaderResultSet and SqliteProvider ask for when
	/// a reader is one (087's DataTypeNameReader at the same places).</summary>
	internal interface ExtendedDataReader
	{
		string GetDataTypeName(int ordinal);
	}
}
