using System.IO;

namespace DataAccess
{
	internal partial class DataStream
	{
		/// <summary>Writes all the bytes.</summary>
		public virtual void vr(byte[] a) { Write(a, 0, a.Length); }

		public virtual void vr(int a) { WriteByte(a); }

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

		public byte[] T() { return ToArray(); }
	}
}

namespace DataAccess
{
	/// <summary>
	/// A file read and written at any position (mode "r" reads, "w" writes a new file, "rw" reads and writes, creating
	/// it when missing): g() moves to a position, D() is the file's length, x()/q() write, a() reads, f() sets the
	/// length, T() closes.
	/// </summary>
	internal sealed partial class FileWriter2
	{
		private readonly FileStream stream;

		public FileWriter2(string path, string mode)
		{
			switch (mode)
			{
				case "r":
					stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					break;
				case "w":
					stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
					break;
				default:
					stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
					break;
			}
		}

		public void x(byte[] data, int offset, int count) { stream.Write(data, offset, count); }
		public void q(byte[] data) { x(data, 0, data.Length); }

		/// <summary>Reads into the buffer; the count read, -1 at the end.</summary>
		public int a(byte[] buffer)
		{
			int n = stream.Read(buffer, 0, buffer.Length);
			return n == 0 && buffer.Length > 0 ? -1 : n;
		}

		public void g(long position) { stream.Position = position; }
		public long D() { return stream.Length; }
		public void f(long length) { stream.SetLength(length); }
		public void T() { stream.Dispose(); }
	}
}
