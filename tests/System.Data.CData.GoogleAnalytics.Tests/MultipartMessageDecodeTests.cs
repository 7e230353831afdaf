using System.Collections.Generic;
using System.Text;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>MultipartMessage's decode of a message held in bytes: the main headers and each part's run up to the blank line,
	/// reading the body in between, and the part index of header events.</summary>
	public class MultipartMessageDecodeTests
	{
		private const string Message = "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
			"--b1\r\nContent-Description: first\r\nContent-Type: text/plain\r\n\r\nhello\r\n--b1--\r\n";

		private sealed class HeaderRecorder : MultipartMessage
		{
			public readonly List<string> Events = new List<string>();

			public HeaderRecorder() : base(null, null) { }

			public override void NotifyHeaderWritten(int p0, string p1, byte[] p2)
			{
				Events.Add(p0 + ":" + p1);
			}
		}

		[Fact]
		public void DecodeReadsTheWholeHeaderBlockOfTheMessageAndOfEachPart()
		{
			MultipartMessage message = new MultipartMessage(null, null);
			message.SetBodyBytes(Encoding.ASCII.GetBytes(Message));
			message.ProcessBytesSource();
			Assert.Equal("b1", message.GetBoundary());
			Assert.Single(message.GetParts());
			Assert.Equal("text/plain", message.GetPart(0).GetContentType());
			Assert.Equal("hello", Encoding.ASCII.GetString(message.GetPartData(0)));
		}

		[Fact]
		public void ReadingTheBodyKeepsTheSourceForTheNextDecode()
		{
			MultipartMessage message = new MultipartMessage(null, null);
			message.SetBodyBytes(Encoding.ASCII.GetBytes(Message));
			message.ProcessBytesSource();
			message.GetBodyBytes();
			message.ProcessBytesSource();
			Assert.Single(message.GetParts());
			Assert.Equal("hello", Encoding.ASCII.GetString(message.GetPartData(0)));
		}

		[Fact]
		public void PartHeadersAreReportedWithThePartIndex()
		{
			HeaderRecorder message = new HeaderRecorder();
			message.SetBodyBytes(Encoding.ASCII.GetBytes(Message));
			message.ProcessBytesSource();
			Assert.Contains("-1:MIME-Version", message.Events);
			Assert.Contains("0:Content-Description", message.Events);
		}
	}
}
