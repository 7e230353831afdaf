namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under PagedQueryOperation's own names
	// (one file for each implementer, so that no two of them share a file).
	internal sealed partial class PagedQueryOperation
	{
		public string gt() { return this.GetDefaultPrefix(); }

		public void UZ(ConnectionProperties properties) { this.ExecuteOperation(properties); }
	}
}
