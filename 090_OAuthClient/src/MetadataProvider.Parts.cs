using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The options of a procedure's parameter lookup that MetadataProvider gives (its five flags U, V, j, A, i, which no
	/// caller or twin names). The data access chain of this build takes none of them, as it takes none of
	/// ColumnQueryOptions': the lookup gives the procedure's parameters as the chain lists them.
	/// </summary>
	internal sealed class ProcedureParameterOptions
	{
		public bool U;
		public bool V;
		public bool j;
		public bool A;
		public bool i;
	}

	/// <summary>A list of tables or views of the connection (087's TableInfoCollection): V the list as an array.</summary>
	internal sealed class TableInfoCollection
	{
		private readonly TableInfo[] tables;

		public TableInfoCollection(TableInfo[] tables) { this.tables = tables ?? new TableInfo[0]; }

		public TableInfo[] V() { return this.tables; }
	}

	/// <summary>
	/// MetadataProvider's lookups on the connection (087's ProviderConnection2 GetTableListFiltered, GetViewListFiltered and
	/// its parameter list): F the tables, D the views, LL a procedure's parameters; the flag of F and D (087's hidden
	/// tables, ExecutionFlags.IsVisible) and the parameter options are not taken by the chain the connection runs on.
	/// </summary>
	internal static class MetadataProviderNames
	{
		public static TableInfoCollection F(this IConnection connection, string catalog, string schema, string table, bool includeHidden) { return new TableInfoCollection(connection.GetTables(catalog, schema, table)); }

		public static TableInfoCollection D(this IConnection connection, string catalog, string schema, string view, bool includeHidden) { return new TableInfoCollection(connection.GetViews(catalog, schema, view)); }

		public static SpParameterInfo[] LL(this IConnection connection, string catalog, string schema, string procedure, ProcedureParameterOptions options) { return connection.GetProcedureParameters(catalog, schema, procedure); }
	}
}
