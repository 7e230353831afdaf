using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The connection string read pair by pair (ConnectionStringParser).</summary>
	public class ConnectionStringParserTests
	{
		[Fact]
		public void PairsAreReadInOrderWithQuotedValues()
		{
			ConnectionStringParser parser = new ConnectionStringParser("Profile=ga4; Timeout='30 s'");

			ProviderInfo2 first = parser.ReadPair();
			ProviderInfo2 second = parser.ReadPair();

			Assert.Equal("Profile", first.Name);
			Assert.Equal("ga4", first.Location);
			Assert.Equal("Timeout", second.Name);
			Assert.Equal("30 s", second.Location);
			Assert.Null(parser.ReadPair());
		}

		[Fact]
		public void AKeyWithoutValueIsAnError()
		{
			ConnectionStringParser parser = new ConnectionStringParser("Profile");

			ProviderException error = Assert.Throws<ProviderException>(() => parser.ReadPair());

			Assert.Equal("ConnectionStringException", error.GetErrorCode());
		}
	}
}
