using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A table change named under a schema the catalog cache does not hold.</summary>
	public class UncachedMetadataChangeTests
	{
		[Fact]
		public void AChangeInAnUncachedSchemaIsIgnored()
		{
			CatalogCache cache = new CatalogCache(null, null);

			cache.Apply(MetadataKind.Table, "absent", "t");

			Assert.Null(cache.GetSchema("absent"));
		}
	}
}
