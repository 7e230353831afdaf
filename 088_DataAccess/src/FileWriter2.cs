using System.IO;

namespace DataAccess
{
	internal sealed partial class FileWriter2
	{
		// A file given as a TempFile (DataAccess_SftpHandle, AS2Receiver's restart file, JarOS's zip): its full path.
		public FileWriter2(TempFile file, string mode) : this(file.Pw(), mode) { }

		// A file already open (DataAccess_SftpHandle's long-path fallback, TempFile.E).
		public FileWriter2(FileStream opened) { stream = opened; }
	}

	internal partial class TempFile
	{
		// DataAccess_SftpHandle's fallback when the path is too long for FileWriter2: the file opened in FileWriter2's modes
		// ("r" reads, "w" writes a new file, else reads and writes) under its extended-length form on Windows (\\?\).
		public FileStream E(string mode)
		{
			string full = (Path.DirectorySeparatorChar == '\\' ? @"\\?\" : "") + Pw();
			switch (mode)
			{
				case "r": return new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				case "w": return new FileStream(full, FileMode.Create, FileAccess.Write, FileShare.Read);
				default: return new FileStream(full, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
			}
		}
	}
}
