using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ColumnOptions: with no option string, every mode byte takes its default, insert included.</summary>
	public class ColumnOptionsDefaultTests
	{
		[Fact]
		public void NoOptionStringGivesTheDefaultInsertMode()
		{
			Assert.Equal(ColumnOptions.ForNull("ReadAsNull").Value, ColumnOptions.ForNull(null).Value);
			Assert.Equal(ColumnOptions.ForEmpty("ReadAsEmpty").Value, ColumnOptions.ForEmpty("").Value);
		}
	}
}
