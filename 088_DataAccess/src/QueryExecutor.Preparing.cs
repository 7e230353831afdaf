namespace DataAccess
{
	internal abstract partial class QueryExecutor
	{
		// DataSourceQuery's PrepareStatement sets ivh around the same steps where QueryExecutor's own sets Preparing.
		protected internal bool ivh { get => Preparing; set => Preparing = value; }
	}
}
