using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A "_persist_" key of the connection string builder reads as found, as often as it is read.</summary>
	public class PersistKeyReadTests
	{
		[Fact]
		public void APersistKeyCanBeReadTwice()
		{
			GoogleAnalyticsConnectionStringBuilder builder = new GoogleAnalyticsConnectionStringBuilder();
			object value;
			Assert.True(builder.TryGetValue("_persist_oauthaccesstoken", out value));
			Assert.True(builder.TryGetValue("_persist_oauthaccesstoken", out value));
			Assert.Null(value);
		}
	}
}
