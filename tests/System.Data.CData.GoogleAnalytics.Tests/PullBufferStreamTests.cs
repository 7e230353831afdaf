using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The pull buffer stream read to its end as a .NET stream.</summary>
	public class PullBufferStreamTests
	{
		private sealed class OneBlockChannel : IDataChannel
		{
			private byte[] block;

			public OneBlockChannel(byte[] block)
			{
				this.block = block;
			}

			public void my(ByteBuffer2 block)
			{
			}

			public void mN(ByteBuffer2 target)
			{
				if (block != null)
				{
					target.q(block);
					block = null;
				}
			}
		}

		[Fact]
		public void CopyToEndsAtTheDrainedChannel()
		{
			PullBufferStream stream = new PullBufferStream(new OneBlockChannel(new byte[] { 1, 2, 3 }));
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
			Assert.Equal(0, stream.Read(new byte[4], 0, 4));
		}
	}
}
