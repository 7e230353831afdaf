using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>JSON_SUM and JSON_MAX over JSON text, read by JsonTokenizer (a path with every item, an index range).</summary>
	public class JsonAggregateTests
	{
		[Fact]
		public void SumsAndMaxesTheSelectedArrayItems()
		{
			string json = "{\"a\":[{\"v\":1},{\"v\":2.5},{\"v\":4}]}";
			Assert.Equal(7.5, new JsonSumFunction().Evaluate(null, new object[] { json, "$.a[x].v" }));
			Assert.Equal(6.5, new JsonSumFunction().Evaluate(null, new object[] { json, "$.a[1..2].v" }));
			Assert.Equal(4.0, new JsonMaxFunction().Evaluate(null, new object[] { json, "$.a[x].v" }));
			Assert.Throws<ProviderException>(() => new JsonSumFunction().Evaluate(null, new object[] { "{\"a\":[{\"v\":\"x\"}]}", "$.a[x].v" }));
		}
	}
}
