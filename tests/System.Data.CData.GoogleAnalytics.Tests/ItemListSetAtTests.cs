using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ItemList's SetAt replaces the element at an index.</summary>
	public class ItemListSetAtTests
	{
		[Fact]
		public void SetAtReplacesTheElementInPlace()
		{
			ItemList<string> list = new ItemList<string>();
			list.Append("a");
			list.Append("b");
			list.Append("c");

			list.SetAt(1, "x");

			Assert.Equal("[a, x, c]", list.ToString());
		}
	}
}
