namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under QueryExecutorBase2's own names
	// (one file for each implementer, so that no two of them share a file).
	internal abstract partial class QueryExecutorBase2
	{
		public string gt() { return this.GetCommandText(); }

		public void UZ(ConnectionProperties properties) { this.Execute(properties); }
	}
}
