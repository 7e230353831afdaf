namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under SchemaScriptBase's own names
	// (one file for each implementer, so that no two of them share a file).
	internal abstract partial class SchemaScriptBase
	{
		public string gt() { return this.GetDescription(); }

		public void UZ(ConnectionProperties properties) { this.Execute(properties); }
	}
}
