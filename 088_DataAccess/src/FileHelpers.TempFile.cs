using System.IO;

namespace DataAccess
{
	/// <summary>TempFile under the Java File names FileHelpers calls (no twin holds them; each as its caller reads it).</summary>
	internal partial class TempFile
	{
		// whether the path is the root of its volume ("/", "C:\")
		public bool IsRoot() { string full = Pw(); return Path.GetPathRoot(full) == full; }

		// the absolute path, "." and ".." resolved
		public string GetCanonicalPath() { return Pw(); }

		// whether the file exists and may be written (not read-only)
		public bool CanWrite() { return File.Exists(path) ? (File.GetAttributes(path) & FileAttributes.ReadOnly) == 0 : Directory.Exists(path); }

		// the last write time in Unix milliseconds (E)
		public long GetLastModified() { return E(); }

		// sets the last write time from Unix milliseconds (M(long))
		public void SetLastModified(long milliseconds) { M(milliseconds); }
	}

	internal partial class TextBuffer2
	{
		// FileHelpers.SerializeAttributes appends numbers as their decimal text
		public TextBuffer2 Append(long value) { return Append(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	internal static partial class DictionaryUtil
	{
		// FileHelpers's join of a local base path and a path (the unix-style branch beside it joins with "/")
		public static string CombinePath(string basePath, string path) { return Path.Combine(basePath ?? "", path ?? ""); }
	}
}

namespace DataAccess
{
	sealed partial class FileHelpers
	{
		// the local file of an upload (SftpChannel's and SftpFileSystem's LocalFileOpener.f, whose class no part holds):
		// opened for reading at offset, its length in size[0]; one that cannot be opened is error 303 as ScpTransferClient's upload says it
		public static DataStream OpenLocalFile(string path, long[] size, long offset)
		{
			try
			{
				System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				size[0] = stream.Length;
				if (offset > 0) stream.Seek(offset, System.IO.SeekOrigin.Begin);
				return new DataStream(stream);
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(303, "Cannot open LocalFile: " + EdiException.J(ex));
			}
		}
	}
}
