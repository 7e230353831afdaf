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
		public void ANameTakenWithItsParentTakesTheNextParentInFront()
		{
			ColumnFlattener flattener = new ColumnFlattener();
			flattener.PushPath("/row/A");
			flattener.AddColumn("/row/A/id", "1");
			flattener.PushPath("/row/B");
			flattener.AddColumn("/row/B/id", "2");
			flattener.PushPath("/row/X/B");
			flattener.AddColumn("/row/X/B/id", "3");
			Assert.True(flattener.GetColumnIndex().ContainsKey("b.id"));
			Assert.True(flattener.GetColumnIndex().ContainsKey("x.b.id"));
		}

		[Fact]
		public void AColumnNameHasItsJsonEscapesDecoded()
		{
			Assert.Equal("a\"b", StringUtil.aZ("a\\\"b"));
			Assert.Equal("plain", StringUtil.aZ("plain"));
		}
	}
}
