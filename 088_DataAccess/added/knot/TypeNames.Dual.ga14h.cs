namespace DataAccess
{
	internal static partial class TypeNames
	{
		// DualTableQuery's columns of DUAL: 087's MDTable takes SqlMetadataHelpers.CreateDummyColumns there, one placeholder
		// string column DUMMY, made as its CreateColumn (here F) makes it.
		public static EvdeFen.Sql.ColumnInfo[] V(string catalog, string schema, string tableName)
		{
			return new EvdeFen.Sql.ColumnInfo[] { F(catalog, schema, tableName, "DUMMY", "255", 0, "string", false, true, null, "", "", "", false, null, false) };
		}
	}
}
