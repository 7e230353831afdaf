namespace SqlFunctions
{
	// OperationBase's gt and UZ (added/knot/Knot.connect8.cs) under CreateSchemaOperation's own names (connect8; out of the build with
	// the knot; one file for each implementer, so that the knot trial's file graph ties no two of them together).
	internal partial class CreateSchemaOperation
	{
		public string gt() { return this.GetDescription(); }

		public void UZ(ConnectionProperties properties) { this.Execute(properties); }
	}
}
