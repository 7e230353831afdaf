using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The DATEDIFF formatter of the script engine (the difference of two dates in an interval).</summary>
	public class DateDiffFormatterTests
	{
		[Fact]
		public void TheDifferenceIsCountedInTheGivenInterval()
		{
			DateDiff2 formatter = new DateDiff2();
			Assert.Equal("2", formatter.Evaluate("2024-01-03", new[] { "day", "2024-01-01" }));
			Assert.Equal("-48", formatter.Evaluate("2024-01-01", new[] { "Hour", "2024-01-03" }));
		}

		[Fact]
		public void AnUnknownIntervalIsRefused()
		{
			Assert.Throws<ProviderException>(() => new DateDiff2().Evaluate("2024-01-03", new[] { "fortnight", "2024-01-01" }));
		}
	}
}
