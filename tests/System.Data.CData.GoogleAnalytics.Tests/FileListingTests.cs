using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Directory listings read by a column pattern.</summary>
	public class FileListingTests
	{
		[Fact]
		public void ListingLineIsReadByThePatternColumns()
		{
			FileListingParser parser = new FileListingParser("filesize filetime filetime filetime filename");
			parser.ParseLine("1024 Jan  5 12:00;report.csv extra");

			Assert.Equal(1024L, parser.GetFileSize());
			Assert.Equal("Jan 5 12:00", parser.GetFileTime());
			Assert.Equal("report.csv", parser.GetFileName());
		}

		[Fact]
		public void NonNumericSizeIsAnError()
		{
			FileListingParser parser = new FileListingParser("filesize filename");
			Assert.Throws<FormatException>(() => parser.ParseLine("big report.csv"));
		}
	}
}
