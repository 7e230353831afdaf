using System.IO;

namespace OAuthClient
{
	/// <summary>
	/// A file opened for random access (DelimitedFileProcessor reads the last byte of an output file; held by no part):
	/// made with a path and a mode ("r" reads, others read and write), B its length, c a
	/// position, E reads into a buffer (the count read, -1 at the end), M sets its length, q closes it.
	/// </summary>
	internal sealed class FileHandle
	{
		private readonly FileStream file;

		public FileHandle(string path, string mode)
		{
			this.file = mode == "r" ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
		}

		public long B() { return this.file.Length; }

		public void c(long position) { this.file.Seek(position, SeekOrigin.Begin); }

		public int E(byte[] buffer)
		{
			int read = this.file.Read(buffer, 0, buffer.Length);
			return read == 0 && buffer.Length > 0 ? -1 : read;
		}

		/// <summary>Cuts (or extends) the file to a length (TransactionOperation's rollback of a batch's writes).</summary>
		public void M(long length) { this.file.SetLength(length); }

		public void q() { this.file.Dispose(); }
	}

	/// <summary>DelimitedFileProcessor's names for a data stream and its file helpers.</summary>
	internal static class DataStreamNames
	{
		public static int nwv(this IDataStream stream, byte[] buffer) { return stream.ReadBuffer(buffer); }

		public static void On(this IDataStream stream) { stream.CloseSource(); }
	}

	public static partial class StringUtil2
	{
		/// <summary>A file's length in bytes, 0 for a file that is not there (CsvFileWriteOperation's batch file, which its rollback deletes when it held nothing before).</summary>
		public static long cc(string path) { FileInfo file = new FileInfo(path); return file.Exists ? file.Length : 0L; }

		/// <summary>Moves a file to a new path.</summary>
		public static void i(string source, string target) { File.Move(source, target, true); }
	}
}
