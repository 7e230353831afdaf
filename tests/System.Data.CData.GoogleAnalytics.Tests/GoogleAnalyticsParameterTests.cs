using System.Data.CData.GoogleAnalytics;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>GoogleAnalyticsParameter over ParameterBase: the type of a parameter read from its value unless one is set.</summary>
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

		[Fact]
		public void ASetTypeIsKept()
		{
			GoogleAnalyticsParameter parameter = new GoogleAnalyticsParameter("@date", DbType.Date);
			parameter.Value = "2026-12-14";
			Assert.Equal(DbType.Date, parameter.DbType);
		}

		[Fact]
		public void AValueOfNoKnownTypeIsRefused()
		{
			Assert.Throws<SystemException>(() => new GoogleAnalyticsParameter("@c", (object)'x'));
		}
	}
}
