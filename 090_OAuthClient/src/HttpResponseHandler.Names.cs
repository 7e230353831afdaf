using System;

namespace OAuthClient
{
	/// <summary>
	/// HttpResponseHandler under the storages' names: E the body bytes received (GetHeaders: RetryingStorage's progress),
	/// W the local file stream (setLocalDisk), SetStorage the storage to cancel (setParent), kkg the first error
	/// (PendingException), kkf the cancelled flag (no retry once cancelled).
	/// </summary>
	internal partial class HttpResponseHandler
	{
		public long E() { return this.GetHeaders(); }

		public void W(IDataStream stream) { this.setLocalDisk(stream); }

		public void SetStorage(StorageBase storage) { this.setParent(storage); }

		public Exception kkg { get { return this.PendingException; } set { this.PendingException = value; } }

		public bool kkf { get { return this.m_is_cancelled; } }
	}
}

namespace OAuthClient
{
	/// <summary>More of HttpResponseHandler's names: SetOutput the local file stream (setLocalDisk), N whether a completed transfer closes the response (setCloseOnComplete: a ranged download keeps it open), SetGzipEncoded the gzip flag of the body FileReader reads.</summary>
	internal partial class HttpResponseHandler
	{
		public void SetOutput(IDataStream stream) { this.setLocalDisk(stream); }

		public void N(bool closeOnComplete) { this.setCloseOnComplete(closeOnComplete); }

		private GzipChunkDecoder gzip;

		/// <summary>Whether the body read is a gzip file (FileReader: a .gz path, set for the one read): its chunks are then decompressed as they come (V).</summary>
		public void SetGzipEncoded(bool value) { gzip = value ? new GzipChunkDecoder() : null; }

		/// <summary>A chunk of a local file read (LocalFileProvider): to ProcessChunk, decompressed first when the body is gzip.</summary>
		public void V(int id, long position, int length, byte[] data, int offset, int count)
		{
			if (gzip == null)
			{
				this.ProcessChunk(id, position, length, data, offset, count);
				return;
			}
			gzip.Feed(data, offset, count, (buffer, size, total) => this.ProcessChunk(id, total, length, buffer, 0, size));
		}
	}

	/// <summary>
	/// A gzip body decompressed chunk by chunk as it is read: its header (RFC 1952: the fixed ten bytes, then the extra
	/// field, name, comment and header CRC its flags announce) is skipped, the deflate data inflated over BouncyCastle's
	/// ZStream (raw inflate), the trailer after the deflate end ignored.
	/// </summary>
	internal sealed class GzipChunkDecoder
	{
		private readonly Org.BouncyCastle.Utilities.Zlib.ZStream inflater = new Org.BouncyCastle.Utilities.Zlib.ZStream();
		private readonly System.IO.MemoryStream header = new System.IO.MemoryStream();
		private readonly byte[] output = new byte[16384];
		private bool inBody;
		private bool finished;
		private long total;

		public GzipChunkDecoder()
		{
			inflater.inflateInit(true);
		}

		public void Feed(byte[] data, int offset, int count, Action<byte[], int, long> emit)
		{
			if (finished)
			{
				return;
			}
			if (!inBody)
			{
				header.Write(data, offset, count);
				int length = HeaderLength(header.GetBuffer(), (int)header.Length, out _);
				if (length < 0)
				{
					return;
				}
				inBody = true;
				byte[] rest = header.ToArray();
				Inflate(rest, length, rest.Length - length, emit);
				return;
			}
			Inflate(data, offset, count, emit);
		}

		private void Inflate(byte[] data, int offset, int count, Action<byte[], int, long> emit)
		{
			inflater.next_in = data;
			inflater.next_in_index = offset;
			inflater.avail_in = count;
			while (!finished)
			{
				inflater.next_out = output;
				inflater.next_out_index = 0;
				inflater.avail_out = output.Length;
				int result = inflater.inflate(Org.BouncyCastle.Utilities.Zlib.JZlib.Z_NO_FLUSH);
				int produced = output.Length - inflater.avail_out;
				if (produced > 0)
				{
					total += produced;
					emit((byte[])output.Clone(), produced, total);
				}
				if (result == Org.BouncyCastle.Utilities.Zlib.JZlib.Z_STREAM_END)
				{
					finished = true;
				}
				else if (result != Org.BouncyCastle.Utilities.Zlib.JZlib.Z_OK && result != Org.BouncyCastle.Utilities.Zlib.JZlib.Z_BUF_ERROR)
				{
					throw new System.IO.InvalidDataException("The gzip data is not valid: " + inflater.msg);
				}
				else if (inflater.avail_in == 0 && inflater.avail_out != 0)
				{
					break;
				}
			}
		}

		/// <summary>The header's length once the bytes hold all of it, -1 while more are needed; not gzip is refused; name: its FNAME once read.</summary>
		internal static int HeaderLength(byte[] bytes, int count, out string name)
		{
			name = "";
			if (count < 10)
			{
				return -1;
			}
			if (bytes[0] != 0x1F || bytes[1] != 0x8B || bytes[2] != 8)
			{
				throw new System.IO.InvalidDataException("The file is not gzip data.");
			}
			int flags = bytes[3];
			int at = 10;
			if ((flags & 4) != 0)
			{
				if (count < at + 2)
				{
					return -1;
				}
				at += 2 + (bytes[at] | (bytes[at + 1] << 8));
			}
			for (int flag = 8; flag <= 16; flag += 8)
			{
				if ((flags & flag) != 0)
				{
					int end = at < count ? Array.IndexOf(bytes, (byte)0, at, count - at) : -1;
					if (end < 0)
					{
						return -1;
					}
					name = flag == 8 ? System.Text.Encoding.Latin1.GetString(bytes, at, end - at) : name;
					at = end + 1;
				}
			}
			if ((flags & 2) != 0)
			{
				at += 2;
			}
			return at <= count ? at : -1;
		}
	}
}
