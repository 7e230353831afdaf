/*
 * Adapts an IDataChannel into a read-only Stream. RefillBuffer asks the channel to fill the
 * pending ByteBuffer2 through mN only when pending is empty, then moves at most 0x20000 bytes into
 * buffer; NextByte and Read consume buffer and refill when it runs out. Write, Seek, SetLength and
 * Flush throw error 508, and Length and Position always report 0.
 */
using System.IO;

namespace DataAccess
{
	internal sealed class PullBufferStream : Stream
	{
		private int position;

		private int count;

		private IDataChannel channel;

		private ByteBuffer2 pending = new ByteBuffer2();

		private byte[] buffer = new byte[0x20000];

		internal PullBufferStream(IDataChannel sc)
		{
			this.position = 0;
			this.count = 0;
			this.channel = sc;
		}

		public int NextByte()
		{
			int result = -1;

			if (this.position >= this.count)
			{
				this.RefillBuffer();
				if (this.count == 0)
				{
					return result;
				}
			}
			result = buffer[this.position++] & 0xff;

			return result;
		}

		/// <summary>
		/// Returns 0 at end of data as Stream requires; otherwise keeps refilling until len bytes
		/// are copied or a refill comes back empty, so the count can be short.
		/// </summary>
		public override int Read(byte[] b, int off, int len)
		{
			int rb = this.NextByte();
			if (rb == -1)
			{
				return 0;
			}
			b[off] = (byte)rb;
			rb = 1;
			len--;

			int numBytesAvailable = 0;
			while (len > 0)
			{
				if (this.position >= this.count)
				{
					this.RefillBuffer();
					if (this.count == 0)
					{
						return rb;
					}
				}

				numBytesAvailable = len < this.count - this.position ? len : this.count - this.position;
				OpenPgpUtil.CopyBlock(buffer, position, b, (rb + off), numBytesAvailable);
				len -= numBytesAvailable;
				position += numBytesAvailable;
				rb += numBytesAvailable;
			}
			return rb;
		}

		public int GetUnknownLength()
		{
			return 0;
		}

		public override void Flush()
		{
			throw new EdiException(508, "Not implemented");
		}

		public override long Seek(long n, SeekOrigin d)
		{
			throw new EdiException(508, "Not implemented");
		}

		public override void SetLength(long l)
		{
			throw new EdiException(508, "Not implemented");

		}

		public override void Write(byte[] buf, int off, int len)
		{
			throw new EdiException(508, "Not implemented");
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override long Length
		{
			get
			{
				return this.GetUnknownLength();
			}
		}

		public override long Position
		{
			get
			{
				return 0;
			}
			set
			{

			}
		}
		internal void RefillBuffer()
		{
			position = 0;
			count = 0;
			if (pending.k() <= 0)
			{
				this.channel.mN(this.pending);
			}

			if (pending.k() > 0)
			{
				count = pending.k();
				// E.g. pending holding 300000 bytes is drained as 131072, 131072 and 37856 over
				// three refills before mN is called again.
				if (count >= 0x20000)
				{
					count = 0x20000;
				}
				OpenPgpUtil.CopyBlock(pending.M(), 0, buffer, 0, count);
				pending.qR(count);
			}
		}
	}
}
