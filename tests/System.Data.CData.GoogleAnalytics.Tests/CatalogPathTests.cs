using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>DataAccessBase.CombinePath joins a catalog path and a schema file name.</summary>
	public class CatalogPathTests
	{
		[Fact]
		public void ADbRscCatalogGivesOneSlash()
		{
			Assert.Equal("cat/x.rsd", DataAccessBase.CombinePath("cat/db.rsc", "x.rsd"));
		}
	}
}
