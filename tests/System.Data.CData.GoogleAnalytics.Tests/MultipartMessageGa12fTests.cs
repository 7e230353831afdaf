using System.Text;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>MultipartMessage's decode of a message held in bytes: the main headers and each part's run up to the blank line.</summary>
	public class MultipartMessageGa12fTests
	{
		[Fact]
		public void DecodeReadsTheWholeHeaderBlockOfTheMessageAndOfEachPart()
		{
			MultipartMessage message = new MultipartMessage(null, null);
			message.SetBodyBytes(Encoding.ASCII.GetBytes("MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
				"--b1\r\nContent-Description: first\r\nContent-Type: text/plain\r\n\r\nhello\r\n--b1--\r\n"));
			message.ProcessBytesSource();
			Assert.Equal("b1", message.GetBoundary());
			Assert.Single(message.GetParts());
			Assert.Equal("text/plain", message.GetPart(0).GetContentType());
			Assert.Equal("hello", Encoding.ASCII.GetString(message.GetPartData(0)));
		}
	}
}
