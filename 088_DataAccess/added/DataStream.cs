using System.IO;

namespace DataAccess
{
	/// <summary>
	/// The byte stream of the protocol and file code, Java style: reads return -1 at the end.
	/// It wraps a System.IO.Stream; a subclass that has none overrides ReadByte (or ud) and Write.
	/// The short names are the same operations: ud read a byte, NQ/rG read into a buffer,
	/// uP the bytes available, uZ close, Nu write.
	/// </summary>
	internal partial class DataStream
	{
		protected internal Stream InnerStream;

		/// <summary>The bytes written through this stream's own Write and WriteByte (StreamConnection's source length when its
		/// memory stream reads empty).</summary>
		private long bytesWritten;

		public long GetBytesWritten() { return bytesWritten; }

		public DataStream() { }

		public DataStream(Stream a) { InnerStream = a; }

		public static implicit operator Stream(DataStream a) { return a == null ? null : a.InnerStream; }

		public static implicit operator DataStream(Stream a) { return a == null ? null : new DataStream(a); }

		public virtual int ReadByte() { return InnerStream.ReadByte(); }

		public virtual int ud() { return ReadByte(); }

		public virtual int Read(byte[] a, int b, int c)
		{
			if (c == 0) return 0;
			if (InnerStream != null)
			{
				int n = InnerStream.Read(a, b, c);
				return n == 0 ? -1 : n;
			}
			int i = 0;
			for (; i < c; i++)
			{
				int v = ud();
				if (v == -1) break;
				a[b + i] = (byte) v;
			}
			return i == 0 ? -1 : i;
		}

		public virtual int Read(byte[] a) { return Read(a, 0, a.Length); }
		public virtual int ReadAll(byte[] a) { return Read(a, 0, a.Length); }
		public virtual int ReadRange(byte[] a, int b, int c) { return Read(a, b, c); }
		public virtual int NQ(byte[] a, int b, int c) { return Read(a, b, c); }
		public virtual int rG(byte[] a) { return NQ(a, 0, a.Length); }

		/// <summary>The rest of the stream read in blocks of blockSize into target (the CMS, S/MIME and OFTP filters
		/// read their whole input so).</summary>
		internal void CopyToEnd(Stream target, int blockSize = 65536)
		{
			byte[] block = new byte[blockSize];
			int read;
			while ((read = Read(block, 0, block.Length)) > 0)
			{
				target.Write(block, 0, read);
			}
		}

		/// <summary>The rest of the stream's bytes (CopyToEnd into memory).</summary>
		internal byte[] ReadToEndBytes(int blockSize = 65536)
		{
			MemoryStream buffer = new MemoryStream();
			CopyToEnd(buffer, blockSize);
			return buffer.ToArray();
		}

		/// <summary>Bytes left to read without blocking: what a seekable stream still holds, else 0.</summary>
		public virtual int Available() { return InnerStream != null && InnerStream.CanSeek ? (int) (InnerStream.Length - InnerStream.Position) : 0; }
		public virtual int uP() { return Available(); }

		public virtual int Position() { return (int) InnerStream.Position; }

		/// <summary>Moves a bytes forward (back if negative) and returns the new position.</summary>
		public virtual long Seek(long a) { return InnerStream.Seek(a, SeekOrigin.Current); }

		public virtual void Reset() { InnerStream.Position = 0; }

		public virtual void WriteByte(int a) { InnerStream.WriteByte((byte) a); bytesWritten++; }
		public virtual void Write(byte[] a, int b, int c) { InnerStream.Write(a, b, c); bytesWritten += c; }
		public virtual void WriteRange(byte[] a, int b, int c) { Write(a, b, c); }
		public virtual void WriteAll(byte[] a) { Write(a, 0, a.Length); }
		public virtual void Nu(byte[] a, int b, int c) { Write(a, b, c); }

		public virtual void Flush() { if (InnerStream != null) InnerStream.Flush(); }
		public virtual void Close() { if (InnerStream != null) InnerStream.Close(); }
		public virtual void uZ() { Close(); }
	}
}
