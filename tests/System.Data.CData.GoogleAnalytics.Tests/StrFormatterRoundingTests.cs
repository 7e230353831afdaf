using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The STR formatter rounds its last fraction digit and carries into the integer part; ROUND keeps a zero integer part.</summary>
	public class StrFormatterRoundingTests
	{
		[Theory]
		[InlineData("1.15", "10", "2", "1.15")]
		[InlineData("9.996", "10", "2", "10.00")]
		public void TheLastFractionDigitIsRounded(string number, string length, string decimals, string expected)
		{
			Assert.Equal(expected, new StrFunction2().Evaluate(new[] { number, length, decimals }));
		}

		[Fact]
		public void RoundKeepsTheZeroBeforeAFraction()
		{
			Assert.Equal("0.460", new RoundFunction2().Evaluate(new[] { "0.456", "2" }));
		}
	}
}
