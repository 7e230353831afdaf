using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's SQL functions over FunctionBase: their results and the argument-count check.</summary>
	public class SqlFunctionTests
	{
		[Fact]
		public void LastMonthIsTodayOneMonthBackWithoutTime()
		{
			DateTime expected = DateTime.Today.AddMonths(-1);
			DateTimeValue result = Assert.IsType<DateTimeValue>(new LastMonthFunction().Evaluate(null, new object[0]));
			Assert.Equal(expected, result.iN());
		}

		[Fact]
		public void PiTakesNoArgument()
		{
			Assert.Equal(Math.PI, new PiFunction().Evaluate(null, new object[0]));
			Assert.ThrowsAny<Exception>(() => new PiFunction().Evaluate(null, new object[] { 1 }));
		}

		[Fact]
		public void LastDayOfMonthAfterAMonthOffset()
		{
			DateTimeValue result = Assert.IsType<DateTimeValue>(new LastDayOfMonthFunction().Evaluate(null, new object[] { "2024-01-15", 1 }));
			Assert.Equal(new DateTime(2024, 2, 29), result.iN());
		}

		[Fact]
		public void QuarterOfADateText()
		{
			Assert.Equal(3, new QuarterFunction().Evaluate(null, new object[] { "2024-08-01" }));
		}

		[Fact]
		public void LogIsNullWhereNotFinite()
		{
			Assert.Null(new LogFunction().Evaluate(null, new object[] { 0 }));
			Assert.Equal(3.0, (double)new Log10Function().Evaluate(null, new object[] { 1000 }), 10);
		}

		[Fact]
		public void ADateComparesWithADateTextAsATimestamp()
		{
			DateTimeValue date = new DateTimeValue(new DateTime(2024, 3, 5));
			date.ic(1);
			ValueComparer comparer = new ValueComparer(null);
			Assert.True(comparer.Compare(date, "2024-03-05", ComparisonType.EQUAL));
			Assert.False(comparer.Compare(date, "2024-03-06", ComparisonType.EQUAL));
		}

		[Fact]
		public void DateAddAddsThePartNamed()
		{
			DateTimeValue result = Assert.IsType<DateTimeValue>(new DateAddFunction().Evaluate(null, new object[] { "mi", 90, "2024-01-01" }));
			Assert.Equal(new DateTime(2024, 1, 1, 1, 30, 0), result.iN());
			Assert.ThrowsAny<Exception>(() => new DateAddFunction().Evaluate(null, new object[] { "fortnight", 1, "2024-01-01" }));
		}

		[Fact]
		public void PatIndexUnderscoreIsExactlyOneCharacter()
		{
			Assert.Equal(0, new PatIndexFunction().Evaluate(null, new object[] { "a_c%", "abbc" }));
			Assert.Equal(1, new PatIndexFunction().Evaluate(null, new object[] { "a_c%", "abc" }));
		}

		[Fact]
		public void JsonSumWithoutARangeSumsTheItemsOfItsPath()
		{
			Assert.Equal(16.5, new JsonSumFunction().Evaluate(null, new object[] { "{\"x\":[100],\"totals\":[10,2.5,4]}", "$.totals" }));
		}
	}
}
