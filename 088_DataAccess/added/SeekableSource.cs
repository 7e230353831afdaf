using System.IO;

namespace DataAccess
{
	internal partial class DataStream
	{
		/// <summary>The bytes left to read (see Available).</summary>
		public virtual int GetRemaining() { return Available(); }
	}

	/// <summary>
	/// Bytes read at any position (an archive file, a stream or bytes in memory): Seek() goes to an absolute
	/// position, ReadByte()/Read() read from there (-1 at the end).
	/// </summary>
	internal sealed partial class SeekableSource
	{
		private readonly Stream stream;

		/// <summary>Over a stream; one that cannot seek is first read into memory.</summary>
		public SeekableSource(Stream input)
		{
			if (input.CanSeek)
			{
				stream = input;
			}
			else
			{
				MemoryStream copy = new MemoryStream();
				input.CopyTo(copy);
				copy.Position = 0;
				stream = copy;
			}
		}

		/// <summary>Over a file, opened for reading ("r").</summary>
		public SeekableSource(string path, string mode)
		{
			stream = new FileStream(path, FileMode.Open, mode == "r" ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);
		}

		public SeekableSource(byte[] data)
		{
			stream = new MemoryStream(data, false);
		}

		public void Seek(long position)
		{
			stream.Position = position;
		}

		public int ReadByte()
		{
			return stream.ReadByte();
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			int n = stream.Read(buffer, offset, count);
			return n == 0 && count > 0 ? -1 : n;
		}

		public void Close()
		{
			stream.Dispose();
		}
	}
}
