using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	/// <summary>
	/// A raw inflater (RFC 1951) that is fed input and drained of output, the counterpart of added/Deflater.cs's DefaultDeflater.
	/// Its callers read and skip the zlib header themselves (AS2Sender's compressed content, SshTransport's "zlib" packets) or
	/// give raw deflate (WebSocketClient's permessage-deflate messages), and keep one Inflater across inputs, so the state (the
	/// window) lasts from one input to the next. SetInput inflates what it is given at once; Inflate takes the inflated bytes
	/// out; GetRemaining tells how many are still to be taken (the callers loop on Inflate while it is above 0).
	/// </summary>
	internal sealed class Inflater
	{
		private readonly InputQueue input = new InputQueue();
		private readonly DeflateStream inflater;
		private readonly MemoryStream inflated = new MemoryStream();
		private int taken;

		public Inflater()
		{
			inflater = new DeflateStream(input, CompressionMode.Decompress, true);
		}

		public void SetInput(byte[] data, int offset, int count)
		{
			input.Add(data, offset, count);
			byte[] buffer = new byte[8192];
			int n;
			while ((n = inflater.Read(buffer, 0, buffer.Length)) > 0)
			{
				inflated.Write(buffer, 0, n);
			}
		}

		public int Inflate(byte[] output, int offset, int count)
		{
			int n = Math.Min(count, GetRemaining());
			Array.Copy(inflated.GetBuffer(), taken, output, offset, n);
			taken += n;
			if (taken == inflated.Length)
			{
				inflated.SetLength(0);
				taken = 0;
			}
			return n;
		}

		public int GetRemaining()
		{
			return (int)inflated.Length - taken;
		}

		// SshTransport's names
		public void C(byte[] data, int offset, int count) { SetInput(data, offset, count); }

		public int k(byte[] output, int offset, int count) { return Inflate(output, offset, count); }

		public int h() { return GetRemaining(); }

		/// <summary>WebSocketClient's form: one whole message in, all it inflates to out.</summary>
		public byte[] f(byte[] data, int offset, int count)
		{
			SetInput(data, offset, count);
			byte[] result = new byte[GetRemaining()];
			Inflate(result, 0, result.Length);
			return result;
		}

		/// <summary>The input given so far, read by the deflate stream; it reads 0 when all is used, and goes on when more is given.</summary>
		private sealed class InputQueue : Stream
		{
			private byte[] data = new byte[0];
			private int position;

			public void Add(byte[] buffer, int offset, int count)
			{
				byte[] joined = new byte[data.Length - position + count];
				Array.Copy(data, position, joined, 0, data.Length - position);
				Array.Copy(buffer, offset, joined, data.Length - position, count);
				data = joined;
				position = 0;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = Math.Min(count, data.Length - position);
				Array.Copy(data, position, buffer, offset, n);
				position += n;
				return n;
			}
		}
	}
}
