using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A JSON text read by the driver's JsonReader (over EvdeFen.Sql's JsonTree), the document walked by "$" and "/json" paths.</summary>
	public class JsonReaderTests
	{
		[Fact]
		public void TheDocumentIsWalkedByJsonPathAndXPath()
		{
			JsonReader reader = new JsonReader();
			reader.ProcessText("{\"a\":{\"b\":[10,\"x\\ny\"]}}");

			Assert.True(reader.T("$.a.b.[1]"));
			Assert.Equal("\"x\\ny\"", reader.E());
			Assert.Equal("/json/a/b/[2]", reader.V());
			Assert.True(reader.T("/json/a/b/[1]"));
			Assert.Equal("10", reader.E());
			Assert.False(reader.a("$.a.c"));
		}

		[Fact]
		public void AnUnfinishedTextIsRefused()
		{
			FormatException error = Assert.Throws<FormatException>(() => new JsonReader().ProcessText("{\"a\":"));

			Assert.StartsWith("Invalid JSON", error.Message);
		}
	}
}
