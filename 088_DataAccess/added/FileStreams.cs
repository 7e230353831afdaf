using System.IO;

namespace DataAccess
{
	internal partial class DataStream
	{
		/// <summary>Writes all the bytes.</summary>
		public virtual void vr(byte[] a) { Write(a, 0, a.Length); }

		/// <summary>Flushes what was written.</summary>
		public virtual void LB() { Flush(); }

		/// <summary>Skips n bytes forward; returns the new position.</summary>
		public virtual long uy(long n) { return Seek(n); }
	}

	/// <summary>A file opened for reading (others may still write it).</summary>
	internal class FileReadStream2 : DataStream
	{
		public FileReadStream2(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
		}

		public FileReadStream2(TempFile file) : this(file.Pw())
		{
		}
	}

	/// <summary>A file opened for writing: created anew, or appended to.</summary>
	internal class FileByteStream : DataStream
	{
		public FileByteStream(string path) : this(path, false)
		{
		}

		public FileByteStream(string path, bool append) : base(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read))
		{
		}

		public FileByteStream(TempFile file) : this(file.Pw())
		{
		}

		public FileByteStream(TempFile file, bool append) : this(file.Pw(), append)
		{
		}
	}

	/// <summary>Reads bytes held in memory.</summary>
	internal class MemoryInputStream : DataStream
	{
		public MemoryInputStream(byte[] data) : base(new MemoryStream(data, false))
		{
		}

		public MemoryInputStream(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count, false))
		{
		}
	}

	/// <summary>Collects written bytes in memory; ToArray gives them.</summary>
	internal class MemoryOutputStream : DataStream
	{
		public MemoryOutputStream() : base(new MemoryStream())
		{
		}

		public byte[] ToArray()
		{
			return ((MemoryStream)InnerStream).ToArray();
		}
	}
}
