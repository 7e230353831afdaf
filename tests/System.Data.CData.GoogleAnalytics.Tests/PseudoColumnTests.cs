using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The Pseudo Columns connection option (PseudoColumnFilter).</summary>
	public class PseudoColumnTests
	{
		[Fact]
		public void AColumnIsPseudoForItsTableOrForEveryTableUnderAStar()
		{
			PseudoColumnFilter filter = PseudoColumnFilter.Parse("Ventes=Id,Region;*=Jour");

			Assert.True(filter.IsPseudoColumn("Ventes", "region"));
			Assert.True(filter.IsPseudoColumn("Autre", "Jour"));
			Assert.False(filter.IsPseudoColumn("Autre", "Id"));
		}

		[Fact]
		public void AnEntryWithoutAnEqualsSignIsRefused()
		{
			Assert.ThrowsAny<Exception>(() => PseudoColumnFilter.Parse("Ventes"));
		}
	}
}
