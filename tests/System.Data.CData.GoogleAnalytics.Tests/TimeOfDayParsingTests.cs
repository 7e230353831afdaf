using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>CoreTypeConverter.ParseTimeWithOffset: the optional 'T' prefix and short zone offsets.</summary>
	public class TimeOfDayParsingTests
	{
		[Fact]
		public void ALeadingTPrefixIsSkipped()
		{
			DateTimeValue time = CoreTypeConverter.ParseTimeWithOffset("T12:30", 0, false);
			Assert.Equal(12, time.GetHour());
			Assert.Equal(30, time.GetMinute());
		}

		[Fact]
		public void ASingleDigitOffsetIsWholeHours()
		{
			Assert.Equal(CoreTypeConverter.ParseTimeWithOffset("12:00:00+0500", 0, true).GetTicks(), CoreTypeConverter.ParseTimeWithOffset("12:00:00+5", 0, true).GetTicks());
		}
	}
}
