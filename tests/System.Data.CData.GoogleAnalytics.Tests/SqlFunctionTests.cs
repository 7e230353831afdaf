using DataAccess;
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
	}
}
