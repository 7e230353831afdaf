using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A quoted connection string value after a space behind the equals sign.</summary>
	public class QuotedConnectionValueTests
	{
		[Fact]
		public void AQuotedValueAfterASpaceKeepsItsSeparator()
		{
			ConnectionStringParser parser = new ConnectionStringParser("Password= 'a;b'; User=u");

			Assert.Equal("a;b", parser.ReadPair().Location);
			Assert.Equal("u", parser.ReadPair().Location);
		}
	}
}
