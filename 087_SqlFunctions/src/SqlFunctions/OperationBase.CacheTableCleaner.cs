namespace SqlFunctions
{
	// OperationBase's gt and UZ (added/knot/Knot.connect8.cs) under CacheTableCleaner's own names.
	internal sealed partial class CacheTableCleaner
	{
		public string gt() { return this.GetDescription(); }

		public void UZ(ConnectionProperties properties) { this.ProcessCacheRequest(properties); }
	}
}
