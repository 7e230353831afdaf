using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The cache options written as text and read back.</summary>
	public class CacheOptionsTextTests
	{
		[Fact]
		public void ContinueOnErrorSetOffStaysOffWhenItsTextIsReadBack()
		{
			CacheSettings settings = new CacheSettings();
			settings.ContinueOnError = false;
			KeyValueMap<string, string> options = new KeyValueMap<string, string>();

			CacheSettings.ParseOptionList(settings.ToString(), options);

			Assert.False(CacheSettings.Parse("", options, null).ContinueOnError);
		}
	}
}
