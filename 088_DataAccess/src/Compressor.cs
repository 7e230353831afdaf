using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	/// <summary>
	/// The zlib stream of the protocol components, held by no part, over System.IO.Compression's ZLibStream: data
	/// sent is compressed and flushed at the end of each piece, so the peer can read it whole (x: each XMPP request after
	/// "&lt;compress ...&gt;&lt;method&gt;zlib&lt;/method&gt;", XEP-0138; i: each chunk of an FTP MODE Z transfer, at the
	/// level q sets, DataConnection's 0-9 taken to 0-6, before the first chunk); data received is inflated as it comes, a
	/// piece possibly split over several reads (h: XmppClient's and DataConnection's received bytes, all that the data so
	/// far gives; p and D: MimeContentDecoder's compressed content fed in and the inflated bytes read out until D gives 0);
	/// U ends both when the connection or the content ends.
	/// </summary>
	internal sealed class Compressor
	{
		private readonly MemoryStream deflated = new MemoryStream();
		private ZLibStream deflater;
		private int level = 6;
		private readonly ReceivedBytes received = new ReceivedBytes();
		private readonly ZLibStream inflater;

		public Compressor()
		{
			inflater = new ZLibStream(received, CompressionMode.Decompress, true);
		}

		/// <summary>The compression level (zlib's 0-9 scale; it applies from the first piece compressed).</summary>
		public void q(int value) { level = value; }

		/// <summary>The piece compressed and flushed (a zlib sync flush), as sent.</summary>
		public byte[] i(byte[] data, int offset, int length)
		{
			if (deflater == null)
			{
				deflater = new ZLibStream(deflated, new ZLibCompressionOptions { CompressionLevel = Math.Max(0, Math.Min(9, level)) }, true);
			}
			deflated.SetLength(0);
			deflater.Write(data, offset, length);
			deflater.Flush();
			return deflated.ToArray();
		}

		public byte[] x(byte[] data) { return i(data, 0, data.Length); }

		/// <summary>The bytes received inflated: all that the data so far gives.</summary>
		public byte[] h(byte[] data, int offset, int length)
		{
			p(data, offset, length);
			MemoryStream result = new MemoryStream();
			byte[] buffer = new byte[4096];
			int count;
			while ((count = D(buffer, 0, buffer.Length)) > 0)
			{
				result.Write(buffer, 0, count);
			}
			return result.ToArray();
		}

		/// <summary>Compressed bytes fed to the inflater.</summary>
		public void p(byte[] data, int offset, int length) { received.Add(data, offset, length); }

		/// <summary>Inflated bytes read into the buffer; 0 when the data fed so far gives no more.</summary>
		public int D(byte[] buffer, int offset, int length) { return inflater.Read(buffer, offset, length); }

		public void U()
		{
			if (deflater != null)
			{
				deflater.Dispose();
			}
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
