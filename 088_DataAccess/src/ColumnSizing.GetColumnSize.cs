namespace DataAccess
{
	internal static partial class ColumnSizing
	{
		// The precision-style size of a length (q) under the name SqlServerDataAccess2 calls; 088's SqlServerDataAccess
		// calls it GetPrecision and 087's SqlServerDataProvider DataTypeSizing.w at the same place
		public static int GetColumnSize(int dataType, int length) { return q(dataType, length); }
	}
}
