using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A bare top-level value that ends exactly at a chunk end, followed by another chunk.</summary>
	public class JsonTokenizerChunkTests
	{
		[Fact]
		public void ANumberEndingAtTheChunkEndTakesAFurtherChunk()
		{
			JsonTokenizer tokenizer = new JsonTokenizer(null, new object());
			tokenizer.SetThreadCulture("42");

			Exception error = Record.Exception(() => tokenizer.SetThreadCulture(" "));

			Assert.Null(error);
		}
	}
}
