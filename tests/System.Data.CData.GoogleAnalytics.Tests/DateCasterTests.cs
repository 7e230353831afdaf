using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The casts of a cache write that put dates and times in the options' date-time format.</summary>
	public class DateCasterTests
	{
		[Fact]
		public void ADateIsWrittenInTheOptionsFormatOrTheDefaultOne()
		{
			ConnectionSettings options = new ConnectionSettings();
			DateTime value = new DateTime(2024, 1, 2, 13, 45, 0);

			Assert.Equal("2024-01-02", new DateCaster().MapValue(value, options));
			options.arz = "dd/MM/yyyy HH:mm";
			Assert.Equal("02/01/2024 13:45", new DateCaster().MapValue(value, options));
			Assert.Equal(DBNull.Value, new DateCaster().MapValue(null, options));
		}

		[Fact]
		public void AValueThatIsNoDateIsRefused()
		{
			Assert.Throws<ProviderException>(() => new DateCaster().MapValue("2024-01-02", new ConnectionSettings()));
		}
	}
}
