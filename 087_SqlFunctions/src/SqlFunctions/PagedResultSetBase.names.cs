namespace SqlFunctions
{
	/// <summary>The types whose conversion errors a result ignores, read from the connection's "ignoretypeerrors"
	/// (ParseColumnFilter, which the result's own constructor calls with that property), under the name the batch's
	/// result set builder calls with the same property (SqlFunctions.DataAccessBase.cs, d).</summary>
	internal static class PagedResultSetBaseNames
	{
		public static void d(this PagedResultSetBase result, string filter) { result.ParseColumnFilter(filter); }
	}
}
