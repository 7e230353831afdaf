namespace DataAccess
{
	/// <summary>
	/// The engine's errors by code ("SqlException", "Column Ambiguous Exception", ...) with their message's arguments put
	/// in, as the rewriters and the table-valued functions throw them: ErrorFactory.Y under the name they call.
	/// </summary>
	internal static partial class SqlErrors
	{
		public static ProviderException a(string code, string message, params object[] args) { return ErrorFactory.Y(code, message, args); }
	}
}
