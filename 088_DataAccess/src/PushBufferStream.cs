/*
 * Adapts an IDataChannel into a write-only Stream: writes collect in a ByteBuffer2 and go to the
 * channel through my once 0x20000 bytes or more are held, or on Flush, after which the buffer is
 * emptied with l(). Close sends any remaining data, then calls my once more with the emptied
 * buffer.
 */
using System.IO;

namespace DataAccess
{
	internal sealed class PushBufferStream : Stream
	{
		private IDataChannel channel;

		private ByteBuffer2 buffer = new ByteBuffer2();

		internal PushBufferStream(IDataChannel v)
		{
			this.channel = v;
		}

		public override void Write(byte[] data, int off, int len)
		{
			this.buffer.n(StringUtil2.a(data, off, len), len);

			// One large write can pass the threshold by any amount; the whole buffer goes out in
			// one my call.
			if (this.buffer.k() >= 0x20000)
			{
				Flush();
			}
		}

		public override void Flush()
		{
			if (this.buffer.k() > 0)
			{
				this.channel.my(this.buffer);
				this.buffer.l();
			}
		}

		public override void Close()
		{
			this.Flush();
			this.buffer.l();
			this.channel.my(this.buffer);
		}

		public override int Read(byte[] b, int off, int len)
		{
			throw new EdiException(508, "Not implemented");
		}

		public override long Seek(long n, SeekOrigin d)
		{
			throw new EdiException(508, "Not implemented");
		}

		public override void SetLength(long n)
		{
			throw new EdiException(508, "Not implemented");
		}

		public override bool CanRead
		{
			get
			{
				return false;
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
				return true;
			}
		}

		public override long Length
		{
			get
			{
				return 0;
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
	}
}
