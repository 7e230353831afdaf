using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The SQL functions and comparisons over the driver's value converter (ValueConverterAdapter over CoreTypeConverter).</summary>
	public class ValueConverterTests
	{
		[Fact]
		public void MonthNameReadsADateText()
		{
			Assert.Equal("March", new MonthNameFunction().Evaluate(null, new object[] { "2024-03-05" }));
			Assert.Null(new MonthNameFunction().Evaluate(null, new object[] { "" }));
		}

		[Fact]
		public void LocateIsOneBasedFromItsStart()
		{
			Assert.Equal(4, new LocateFunction().Evaluate(null, new object[] { "b", "abcb", 3 }));
			Assert.Equal(0, new LocateFunction().Evaluate(null, new object[] { "z", "abc" }));
		}

		[Fact]
		public void ModConvertsTextsToIntegers()
		{
			Assert.Equal(1, new ModFunction().Evaluate(null, new object[] { "7", "3" }));
			Assert.Equal(1.5, new ModFunction().Evaluate(null, new object[] { 7.5, 3 }));
		}

		[Fact]
		public void ANumberAndATextCompareAsNumbers()
		{
			ComparisonEvaluator evaluator = new ComparisonEvaluator();
			Assert.True(evaluator.Evaluate(10, "9", ComparisonType.BIGGER));
			Assert.False(evaluator.Evaluate("10", "9", ComparisonType.BIGGER));
		}

		[Fact]
		public void BinaryToTextIsHexAndOtherPairsPassThrough()
		{
			Assert.Equal("0x0AFF", (string)ValueConverterFactory.SelectConverter(1, 16).MapValue(new byte[] { 10, 255 }, null), ignoreCase: true);
			Assert.Same(ValueConverterFactory.PassThroughConverter, ValueConverterFactory.SelectConverter(16, 1));
		}
	}
}
