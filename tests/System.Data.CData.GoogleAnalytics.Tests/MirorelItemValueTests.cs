using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Values of a MelmeTro item: setting after clearing, and its text form.</summary>
	public class MirorelItemValueTests
	{
		[Fact]
		public void ValueSetAfterClearingANullValueIsSingle()
		{
			MirorelItem item = new MirorelItem(false);
			item.SetValue("a", null);
			item.ClearValues(null);
			item.SetValue("a", "x");
			Assert.Equal("x", item.GetValue("a"));
		}

		[Fact]
		public void TextFormShowsAnAttributeWithSeveralValues()
		{
			MirorelItem item = new MirorelItem(false);
			item.SetValue("a", "x");
			item.SetValue("a", "y");
			Assert.Contains("[0]=x, y", item.ToString());
		}
	}
}
