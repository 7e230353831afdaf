using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>SyncBlockParser: an empty column element after another column is read as an empty value.</summary>
	public class SyncBlockEmptyColumnTests
	{
		[Fact]
		public void AnEmptyColumnAfterAnotherIsAnEmptyValue()
		{
			SyncBlock[] blocks = new SyncBlockParser("<sync><after><Account><City>Lyon</City><Name></Name></Account></after></sync>").ParseBlocks();

			ChangeStatementBuilder row = Assert.Single(blocks).GetChange(0);
			Assert.Equal(2, row.afterColumns.GetCount());
			Assert.Equal("Lyon", row.afterColumns.GetAt(0).value);
			Assert.Equal("", row.afterColumns.GetAt(1).value);
		}
	}
}
