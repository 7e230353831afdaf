using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The numeric comparison formatters of the script engine (isequal, isgreater, isless, isbetween).</summary>
	public class NumericComparisonFormatterTests
	{
		[Fact]
		public void NumbersAreComparedAsDecimalsNotStrings()
		{
			Assert.Equal("true", new IsEqualFormatter().Format("2", new[] { "2.00" }));
			Assert.Equal("no", new IsEqualFormatter().Format("2", new[] { "3", "yes", "no" }));
			Assert.Equal("true", new IsGreaterFormatter().Format("10", new[] { "9" }));
			Assert.Equal("false", new IsLessFormatter().Format("10", new[] { "9" }));
			Assert.Equal("true", new LessFormatterAlias().Format("9", new[] { "10" }));
		}

		[Fact]
		public void BothEndsOfTheRangeAreInclusive()
		{
			IsBetweenFormatter formatter = new IsBetweenFormatter();
			Assert.Equal("true", formatter.Format("1", new[] { "1", "5" }));
			Assert.Equal("true", formatter.Format("5.0", new[] { "1", "5" }));
			Assert.Equal("out", formatter.Format("6", new[] { "1", "5", "in", "out" }));
		}

		[Fact]
		public void AMissingParameterIsRefused()
		{
			Assert.Throws<ProviderException>(() => new IsEqualFormatter().Format("1", new string[0]));
			Assert.Throws<ProviderException>(() => new IsBetweenFormatter().Format("1", new[] { "1" }));
		}
	}
}
