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

		// ExtraInfoFormatter's _EF_GET_SCALE_ of a type code: 087's MDTable takes SqlMetadataHelpers.NormalizeNumericTypeCode there
		// (089's twin the same), 6 for a decimal or double, else 0.
		public static int q(int typeCode)
		{
			return typeCode == (int)System.Data.DbType.Decimal || typeCode == (int)System.Data.DbType.Double ? (int)System.Data.DbType.DateTime : 0;
		}
	}
}
