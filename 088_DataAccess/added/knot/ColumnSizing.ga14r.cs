namespace DataAccess
{
	internal static partial class ColumnSizing
	{
		// StatementColumnResolver's constant column: its result stands in ColumnInfo's precision place, after the size: q (as U(int, int)).
		public static int GetDefaultColumnScale(int dataType, int length) { return q(dataType, length); }

		// StatementColumnResolver's constant column: its result stands in ColumnInfo's scale place: GetDefaultScale (as U(int)).
		public static int GetDefaultColumnPrecision(int dataType) { return GetDefaultScale(dataType); }
	}
}
