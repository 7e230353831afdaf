namespace DataAccess
{
	internal partial class ConnectionSettings4
	{
		// QueryExecutor3/QueryExecutionBase skip the table refresh and the parse-based rewrites under it, as Statements.ModifyQuery does under QueryPassthrough.
		public bool i() => QueryPassthrough();
		// UserViewDataAccess: "When this state is set, the catalog, schema and view names are reported in upper case": UpperCaseIdentifiers.
		public bool V() => UpperCaseIdentifiers();
	}
}
