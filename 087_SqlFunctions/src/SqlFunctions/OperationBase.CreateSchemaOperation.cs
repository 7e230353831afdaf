namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under CreateSchemaOperation's own names
	// (one file for each implementer, so that no two of them share a file).
	internal partial class CreateSchemaOperation
	{
		public string gt() { return this.GetDescription(); }

		public void UZ(ConnectionProperties properties) { this.Execute(properties); }
	}
}
