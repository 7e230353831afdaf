using System.Data.CData.GoogleAnalytics;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>GoogleAnalyticsParameter over ParameterBase: the type of a parameter read from its value (ProviderHelpers.ToDbType).</summary>
	public class GoogleAnalyticsParameterTests
	{
		[Fact]
		public void TheTypeIsReadFromTheValue()
		{
			GoogleAnalyticsParameterCollection parameters = new GoogleAnalyticsParameterCollection();
			parameters.Add("@sessions", 12L);
			parameters.Add("@duration", TimeSpan.FromMinutes(5));
			parameters.Add("@name", (object)null);
			Assert.Equal(DbType.Int64, parameters[parameters.IndexOf("@sessions")].DbType);
			Assert.Equal(DbType.Time, parameters[parameters.IndexOf("@duration")].DbType);
			Assert.Equal(DbType.Object, parameters[parameters.IndexOf("@name")].DbType);
		}
	}
}
