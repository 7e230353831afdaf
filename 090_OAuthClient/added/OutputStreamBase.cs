using System.IO;

namespace OAuthClient
{
	/// <summary>
	/// A stream that is only written to, one byte array or one byte at a time (CacheFileWriter, CacheTeeStream):
	/// its writers override Write(byte[]) and WriteByte(int), and the Stream calls lead to them.
	/// </summary>
	internal abstract class OutputStreamBase : Stream
	{
		public virtual void Write(byte[] data)
		{
			foreach (byte b in data)
			{
				this.WriteByte((int)b);
			}
		}

		public virtual void WriteByte(int value)
		{
			this.Write(new byte[] { (byte)value });
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] part = new byte[count];
			System.Array.Copy(buffer, offset, part, 0, count);
			this.Write(part);
		}

		public override void WriteByte(byte value) { this.WriteByte((int)value); }
		public override void Flush() { }
		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new System.NotSupportedException(); } }
		public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
		public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
		public override void SetLength(long value) { throw new System.NotSupportedException(); }
	}
}
