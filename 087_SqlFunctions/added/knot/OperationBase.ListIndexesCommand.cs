namespace SqlFunctions
{
	// OperationBase's gt and UZ (added/knot/Knot.connect8.cs) under ListIndexesCommand's own names (connect8; in the build since
	// bringin11; one file for each implementer, so that the knot trial's file graph ties no two of them together).
	internal partial class ListIndexesCommand
	{
		public string gt() { return this.GetCommandText(); }

		public void UZ(ConnectionProperties properties) { this.Execute(properties); }
	}
}
