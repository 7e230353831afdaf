using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The frames of a QUIC packet payload are read one after another.</summary>
	public class QuicFrameParseTests
	{
		[Fact]
		public void AFinOnlyStreamFrameWithLengthZeroLeavesTheNextFrame()
		{
			// STREAM with length and FIN bits (0x0B), stream 4, length 0, then a PING (0x01).
			var frames = Frame.ParseFrames(new byte[] { 0x0B, 0x04, 0x00, 0x01 });

			Assert.Equal(2, frames.Count);
			Assert.Empty(((StreamFrame)frames[0]).Data);
			Assert.IsType<PingFrame>(frames[1]);
		}
	}
}
