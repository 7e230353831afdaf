namespace DataAccess
{
	/// <summary>
	/// The value that stands in a row for an explicit NULL, told apart from a column that was never set (the inserted rows of
	/// System.Data.EvdeFen.GoogleAnalytics.StatementHandlers.cs store it for a null value; RowSetReader reads it back as NULL; LoggedBatchManager
	/// logs it as EXPLICIT_NULL). It is compared by reference, so it is a text of its own that no row value is.
	/// </summary>
	internal static partial class ExplicitNullMarker
	{
		public static readonly string O = new string(new char[] { '\0' });
	}
}
