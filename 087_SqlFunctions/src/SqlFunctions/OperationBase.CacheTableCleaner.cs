namespace SqlFunctions
{
	// OperationBase's gt and UZ (src/SqlFunctions/ShortNames.QueryPlan.cs) under CacheTableCleaner's own names.
	internal sealed partial class CacheTableCleaner
	{
		public string gt() { return this.GetDescription(); }

		public void UZ(ConnectionProperties properties) { this.ProcessCacheRequest(properties); }
	}
}
