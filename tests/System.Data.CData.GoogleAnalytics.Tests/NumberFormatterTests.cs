using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The script's decimal formatters over BigNumber (DecimalHelper) and the date-part formatters.</summary>
	public class NumberFormatterTests
	{
		[Fact]
		public void CeilingRoundsTowardPositiveInfinity()
		{
			Assert.Equal("3", new Ceiling2().Invoke("2.1", new string[0]));
			Assert.Equal("-2", new Ceiling2().Invoke("-2.1", new string[0]));
		}

		[Fact]
		public void TheArrayAverageDropsTrailingZeros()
		{
			Assert.Equal("2.5", new ArrayAverage().Invoke(new[] { "1.50", "3.5" }, null));
		}

		[Fact]
		public void AddCountsAnEmptyValueAsZero()
		{
			Assert.Equal("1", new Add2().Invoke("", null));
		}

		[Fact]
		public void TheModeIsTheMostFrequentValueByIndex()
		{
			Assert.Equal("3", new ArrayMode().Invoke(new[] { "1", "2", "2", "3", "3" }, new[] { "2" }));
		}

		[Fact]
		public void TextThatIsNoNumberIsAnError()
		{
			Assert.Throws<TimeParseException>(() => DecimalHelper.ParseDecimal("abc", BigNumber.Zero));
		}

		[Fact]
		public void DayNameAndDayOfYearReadTheDate()
		{
			Assert.Equal("Sunday", new DayOfWeekName().Evaluate("2026-12-13", new[] { "yyyy-MM-dd" }));
			Assert.Equal("347", new DayOfYear().Evaluate("2026-12-13", new[] { "yyyy-MM-dd" }));
		}

		[Fact]
		public void YearAndTrimRunTheirFormattersAndNeedOneArgument()
		{
			Assert.Equal("2026", new Year().Evaluate(new[] { "2026-12-13" }));
			Assert.Equal("a b", new Trim().Evaluate(new[] { "  a b " }));
			Assert.Throws<ProviderException>(() => new Year().Evaluate(new string[0]));
		}

		[Fact]
		public void AnExpressionIsEvaluatedAndABadOneShowsWhereItFails()
		{
			Assert.Equal("7", new MathExpression().Evaluate(null, new[] { "1+2*3" }));

			TimeParseException error = Assert.Throws<TimeParseException>(() => new MathExpression().Evaluate(null, new[] { "1+*3" }));
			Assert.StartsWith("Invalid expression syntax.", error.Message);
		}

		[Fact]
		public void DivideGivesTenDecimalsAndHalvesByDefault()
		{
			Assert.Equal("0.3333333333", new Divide().Evaluate("1", new[] { "3" }));
			Assert.Equal("2.5", new Divide().Evaluate("5", null));
			Assert.Throws<DivideByZeroException>(() => new Divide().Evaluate("1", new[] { "0" }));
		}

		[Fact]
		public void FloorRoundsTowardNegativeInfinity()
		{
			Assert.Equal("2", new Floor().Evaluate("2.9", null));
			Assert.Equal("-3", new Floor().Evaluate("-2.1", null));
		}

		[Fact]
		public void DecimalAndCurrencyGroupTheDigitsInEnUs()
		{
			Assert.Equal("1,234.57", new FormatDecimal().Evaluate("1234.565", null));
			Assert.Equal("-$1,234.50", new Currency().Invoke("-1234.5", null));
			Assert.Equal("$0.12", new Currency().Invoke("0.125", null));
		}

		[Fact]
		public void ModulusKeepsTheSignOfTheValueAndPercentScalesByAHundred()
		{
			Assert.Equal("1", new ModulusFormatter().Evaluate("5", new[] { "2" }));
			Assert.Equal("-1", new ModulusFormatter().Evaluate("-5", new[] { "2" }));
			Assert.Equal("25.0%", new PercentageFormatter().Evaluate("0.25", new[] { "1" }));
			Assert.Throws<ProviderException>(() => new ModulusFormatter().Evaluate("5", new string[0]));
		}

		[Fact]
		public void SplitCountsFromTheLeftAndRightSplitFromTheRight()
		{
			Assert.Equal("b", new SplitFormatter().Evaluate("a,b,c", new[] { ",", "2" }));
			Assert.Equal("c", new SplitFormatter().Evaluate("a,b,c", new[] { ",", "-1" }));
			Assert.Equal("c", new RightSplitFormatter().Evaluate("a,b,c", new[] { ",", "1" }));
			Assert.Equal("", new SplitFormatter().Evaluate("a,b,c", new[] { ",", "4" }));
		}
	}
}
