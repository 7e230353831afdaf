using System.IO;

namespace SqlFunctions
{
	/// <summary>
	/// Bytes of an archive read at any position (a file, bytes in memory or a transfer stream), like 088's SeekableSource,
	/// under the names that ZipFile and SliceStream call: i(position) goes to an absolute position, i() tells it, c() the
	/// length, d() reads a byte (-1 at the end), a() reads into a buffer (-1 at the end), r() closes.
	/// </summary>
	internal sealed class SeekableSource
	{
		private readonly Stream stream;

		public SeekableSource(byte[] data)
		{
			stream = new MemoryStream(data, false);
		}

		/// <summary>Over a transfer stream, first read into memory (it cannot seek).</summary>
		public SeekableSource(IDataStream input)
		{
			MemoryStream copy = new MemoryStream();
			byte[] buffer = new byte[8192];
			int n;
			while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				copy.Write(buffer, 0, n);
			}
			copy.Position = 0;
			stream = copy;
		}

		public void i(long position)
		{
			stream.Position = position;
		}

		public long i()
		{
			return stream.Position;
		}

		public long c()
		{
			return stream.Length;
		}

		public int d()
		{
			return stream.ReadByte();
		}

		public int a(byte[] buffer, int offset, int count)
		{
			int n = stream.Read(buffer, offset, count);
			return n == 0 && count > 0 ? -1 : n;
		}

		public void r()
		{
			stream.Dispose();
		}
	}
}
