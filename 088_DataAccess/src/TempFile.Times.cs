using System;
using System.IO;

namespace DataAccess
{
	/// <summary>TempFile's times and listing as the SFTP and SCP clients call them (E, the last write time, is its own).</summary>
	internal partial class TempFile
	{
		/// <summary>The last access time in milliseconds since 1970 (SftpFileSystem's SetAccessTime(localInfo.g()), beside E).</summary>
		public long g() { return new DateTimeOffset(File.GetLastAccessTimeUtc(path)).ToUnixTimeMilliseconds(); }

		/// <summary>The creation time in milliseconds since 1970 (SftpFileSystem's SetChangeTime(localInfo.f()); Y(long) sets it).</summary>
		public long f() { return new DateTimeOffset(File.GetCreationTimeUtc(path)).ToUnixTimeMilliseconds(); }

		/// <summary>Sets the last write time (SftpFileSystem's SetLocalFileTimes: modified; ScpTransferClient's preserved time).</summary>
		public void M(long milliseconds) { File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime); }

		/// <summary>Sets the last access time (SftpFileSystem's SetLocalFileTimes: accessed).</summary>
		public void i(long milliseconds) { File.SetLastAccessTimeUtc(path, DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime); }

		/// <summary>Sets the creation time (SftpFileSystem's SetLocalFileTimes: created).</summary>
		public void Y(long milliseconds) { File.SetCreationTimeUtc(path, DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime); }

		/// <summary>The same path made absolute (ScpTransferClient opens the local folder with it and reports an IOException as "Cannot open LocalFile").</summary>
		public TempFile PY() { return new TempFile(Path.GetFullPath(path)); }

		/// <summary>The names in the folder, null when it is no folder or cannot be read (ScpTransferClient: "A null listing ... sends nothing").</summary>
		public string[] Pa()
		{
			try {
				if (!Directory.Exists(path)) {
					return null;
				}
				string[] entries = Directory.GetFileSystemEntries(path);
				for (int i = 0; i < entries.Length; i++) {
					entries[i] = Path.GetFileName(entries[i]);
				}
				return entries;
			} catch (IOException) {
				return null;
			} catch (UnauthorizedAccessException) {
				return null;
			}
		}
	}
}
