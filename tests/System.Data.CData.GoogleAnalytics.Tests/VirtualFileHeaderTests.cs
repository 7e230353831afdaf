using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The time stamps of OFTP virtual files.</summary>
	public class VirtualFileHeaderTests
	{
		[Fact]
		public void ShortDateAndTimeAreReadAsThisCentury()
		{
			Assert.Equal("2020-12-12 13:05:09", VirtualFileHeader.ParseTimestamp("201212", "130509", "yyyy-MM-dd HH:mm:ss"));
		}

		[Fact]
		public void AnUnreadableStampIsError680()
		{
			EdiException error = Assert.Throws<EdiException>(() => VirtualFileHeader.ParseTimestamp("2012", "xx", "yyyy"));
			Assert.Equal(680, error.n());
		}
	}
}
