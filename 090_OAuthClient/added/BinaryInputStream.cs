using System.IO;

namespace OAuthClient
{
	/// <summary>A stream read by chunks: k fills a buffer and gives the count read, -1 at the end (ConfigParser.FeedStream).</summary>
	internal abstract class ContentStream : Stream
	{
		public int k(byte[] buffer)
		{
			int read = this.Read(buffer, 0, buffer.Length);
			return read == 0 && buffer.Length > 0 ? -1 : read;
		}
	}

	/// <summary>The content of a local file, read from its start.</summary>
	internal sealed class BinaryInputStream : ContentStream
	{
		private readonly FileStream file;

		public BinaryInputStream(string path)
		{
			this.file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		public BinaryInputStream(PathSeparatorHolder file) : this(file.k())
		{
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return this.file.CanSeek; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { return this.file.Length; } }
		public override long Position { get { return this.file.Position; } set { this.file.Position = value; } }
		public override int Read(byte[] buffer, int offset, int count) { return this.file.Read(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { return this.file.Seek(offset, origin); }
		public override void Flush() { }
		public override void SetLength(long value) { throw new System.NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.file.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
