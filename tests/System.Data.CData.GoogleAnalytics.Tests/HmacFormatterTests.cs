using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The script formatters: HMAC (HmacFormatterBase.ComputeHmac) and implode, run through IFormatter.</summary>
	public class HmacFormatterTests
	{
		[Fact]
		public void Sha256GivesTheHexDigestWhenBase64IsOff()
		{
			string hash = new HmacSha256Formatter().Format("The quick brown fox jumps over the lazy dog", new[] { "key", "false" });

			Assert.Equal("f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8", hash);
		}

		[Fact]
		public void AMissingKeyIsAnError()
		{
			Assert.Throws<ProviderException>(() => new HmacSha1Formatter().Format("abc", new string[0]));
		}

		[Fact]
		public void ImplodeJoinsTheValuesAndAMissingAttributeIsAnError()
		{
			IFormatter implode = new ImplodeFormatter();

			Assert.Equal("a,b", implode.Evaluate(new[] { "a", "b" }, new[] { "," }));
			Assert.Throws<ProviderException>(() => implode.Evaluate(null, new[] { "," }));
		}

		[Fact]
		public void TheMathFunctionsReadNumbersAndRefuseOthers()
		{
			Assert.Equal("2.5", new AbsFunction2().Evaluate(new[] { "-2.5" }));
			Assert.Throws<ProviderException>(() => new AbsFunction2().Evaluate(new[] { "abc" }));
			Assert.Throws<ProviderException>(() => new Atan2Function2().Evaluate(new[] { "-1", "1" }));
		}

		[Fact]
		public void ContainsGivesOneOrZeroAndNeedsTwoArguments()
		{
			Assert.Equal("1", new ContainsFunction2().Evaluate(new[] { "analytics", "lyt" }));
			Assert.Equal("0", new ContainsFunction2().Evaluate(new[] { "analytics", "LYT" }));
			Assert.Throws<ProviderException>(() => new ContainsFunction2().Evaluate(new[] { "analytics" }));
		}

		[Fact]
		public void DateDiffTellsWhichDateIsLaterInTheInputFormat()
		{
			Assert.Equal("-1", new DateDiff().Invoke("02/01/2020", new[] { "01/01/2020", "dd/MM/yyyy" }));
			Assert.Equal("1", new DateDiff().Invoke("2019-12-31", new[] { "2020-01-01" }));
		}

		[Fact]
		public void DateAddMovesTheDateByTheIntervalAndRefusesAnUnknownOne()
		{
			Assert.Equal("2021-01-31 10:00", new DateAdd().Invoke("2020-01-31 10:00", new[] { "year", "1", "yyyy-MM-dd HH:mm" }));
			Assert.Throws<ProviderException>(() => new DateAdd().Invoke("2020-01-31", new[] { "fortnight", "1" }));
		}
	}
}
