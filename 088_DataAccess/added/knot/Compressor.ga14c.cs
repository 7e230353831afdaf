using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	/// <summary>
	/// The stream compression of XmppClient (ga14c), held by no part: after the server accepts
	/// "&lt;compress ...&gt;&lt;method&gt;zlib&lt;/method&gt;" (StartCompression, XEP-0138), each request sent goes through x
	/// (zlib, flushed at the end of each request so the server can read it whole), the bytes received through h (inflated as
	/// they come, a request possibly split over several reads), and U ends both when the connection closes (yA), over
	/// System.IO.Compression's ZLibStream.
	/// </summary>
	internal sealed class Compressor
	{
		private readonly MemoryStream deflated = new MemoryStream();
		private readonly ZLibStream deflater;
		private readonly ReceivedBytes received = new ReceivedBytes();
		private readonly ZLibStream inflater;

		public Compressor()
		{
			deflater = new ZLibStream(deflated, CompressionLevel.Optimal, true);
			inflater = new ZLibStream(received, CompressionMode.Decompress, true);
		}

		/// <summary>The request compressed and flushed (a zlib sync flush), as sent.</summary>
		public byte[] x(byte[] data)
		{
			deflated.SetLength(0);
			deflater.Write(data, 0, data.Length);
			deflater.Flush();
			return deflated.ToArray();
		}

		/// <summary>The bytes received inflated: all that the data so far gives.</summary>
		public byte[] h(byte[] data, int offset, int length)
		{
			received.Add(data, offset, length);
			MemoryStream result = new MemoryStream();
			byte[] buffer = new byte[4096];
			int count;
			while ((count = inflater.Read(buffer, 0, buffer.Length)) > 0)
			{
				result.Write(buffer, 0, count);
			}
			return result.ToArray();
		}

		public void U()
		{
			deflater.Dispose();
			inflater.Dispose();
		}

		/// <summary>The compressed bytes received and not yet inflated; a read with none gives 0 until more are added.</summary>
		private sealed class ReceivedBytes : Stream
		{
			private byte[] pending = new byte[0];
			private int position;

			public void Add(byte[] data, int offset, int length)
			{
				byte[] joined = new byte[pending.Length - position + length];
				Array.Copy(pending, position, joined, 0, pending.Length - position);
				Array.Copy(data, offset, joined, pending.Length - position, length);
				pending = joined;
				position = 0;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = Math.Min(count, pending.Length - position);
				Array.Copy(pending, position, buffer, offset, n);
				position += n;
				return n;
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
		}
	}
}
