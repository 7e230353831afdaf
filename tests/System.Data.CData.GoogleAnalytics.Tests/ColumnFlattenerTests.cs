using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ColumnFlattener: the columns of a flattened document, named from the paths of their values.</summary>
	public class ColumnFlattenerTests
	{
		[Fact]
		public void AValueUnderTheCurrentNodeIsNamedByItsLastStep()
		{
			ColumnFlattener flattener = new ColumnFlattener();
			flattener.PushPath("/row");
			flattener.AddColumn("/row/Name", "x");
			Assert.True(flattener.GetColumnIndex().ContainsKey("name"));
		}

		[Fact]
		public void AColumnNameHasItsJsonEscapesDecoded()
		{
			Assert.Equal("a\"b", StringUtil.aZ("a\\\"b"));
			Assert.Equal("plain", StringUtil.aZ("plain"));
		}
	}
}
