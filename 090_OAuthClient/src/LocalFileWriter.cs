using System.IO;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// A file's byte stream handed on as the provider's BinaryValue (IniFile.Load, FtpClient2's upload source; held
	/// by no part): it reads through the stream it wraps and closes it with itself.
	/// </summary>
	internal sealed class LocalFileWriter : Stream
	{
		private readonly Stream inner;

		public LocalFileWriter(Stream inner)
		{
			this.inner = inner;
		}

		public override bool CanRead { get { return true; } }

		public override bool CanSeek { get { return false; } }

		public override bool CanWrite { get { return false; } }

		public override long Length { get { return this.inner.Length; } }

		public override long Position { get { return this.inner.Position; } set { throw new System.NotSupportedException(); } }

		public override int Read(byte[] buffer, int offset, int count) { return this.inner.Read(buffer, offset, count); }

		public override void Flush() { }

		public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }

		public override void SetLength(long value) { throw new System.NotSupportedException(); }

		public override void Write(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>A file opened for reading through the context's file service ("file.service").</summary>
		public static Stream k(MIRORELContext context, string path)
		{
			MIRORELFileService service = (MIRORELFileService)context.GetService("file.service");
			return service.Open(path, "r", false);
		}
	}
}
