using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>CAST to bigint of a 64-bit integer keeps every digit.</summary>
	public class CastToBigintTests
	{
		[Fact]
		public void ALongPast2To53KeepsItsLowDigits()
		{
			Assert.Equal(9007199254740993L, new CastFunction().Evaluate(null, new object[] { 9007199254740993L, "bigint" }));
			Assert.Equal(long.MaxValue, new CastFunction().Evaluate(null, new object[] { long.MaxValue, "bigint" }));
		}
	}
}
