using System;
using System.IO;

namespace DataAccess
{
	/// <summary>
	/// The file service of the script operations ("file.service") over the local file system: the local twin of
	/// HttpFileSystem (src/DataAccess.Wrappers.cs), which serves the same IServiceLocator over HTTP. A mode holds 'r' to read,
	/// 'w' to write, '+' to append and 'f' to force (the missing folders of a file written are made); a write without append
	/// replaces the file when asked (truncate). The operations
	/// (ReadFileAction, WriteFileAction, ReadLineAction, MoveAction, ...) cast the context's "file.service" to it.
	/// </summary>
	internal partial class FileSystemOpener : IStorageProvider
	{
		internal CacheContext Context;

		public FileSystemOpener(CacheContext context)
		{
			Context = context;
		}

		public Stream OpenStream(string path, string mode, bool truncate)
		{
			bool append = mode.IndexOf('+') >= 0;
			bool write = append || mode.IndexOf('w') >= 0;
			if (!write)
			{
				return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			if (mode.IndexOf('f') >= 0)
			{
				string folder = Path.GetDirectoryName(Path.GetFullPath(path));
				if (!string.IsNullOrEmpty(folder))
				{
					Directory.CreateDirectory(folder);
				}
			}
			FileMode fileMode = append ? FileMode.Append : (truncate ? FileMode.Create : FileMode.OpenOrCreate);
			FileAccess access = !append && mode.IndexOf('r') >= 0 ? FileAccess.ReadWrite : FileAccess.Write;
			return new FileStream(path, fileMode, access, FileShare.Read);
		}

		public Stream OpenWriteStream(string path, string mode, bool truncate)
		{
			return OpenStream(path, mode + "w", truncate);
		}

		public void MoveFile(string source, string destination)
		{
			File.Move(source, destination);
		}

		public void DeleteFile(string path)
		{
			File.Delete(path);
		}

		public void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		public string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}

		public bool RecordExists(string path, string key)
		{
			return File.Exists(path) || Directory.Exists(path);
		}

		public string ReadValue(string path, string key)
		{
			return Directory.Exists(path) ? "dir" : (File.Exists(path) ? "file" : "unknown");
		}

		public void UpdateRecord(string path, string flags)
		{
			string parent = Path.GetDirectoryName(Path.GetFullPath(path));
			if ((flags == null || flags.IndexOf('f') < 0) && !string.IsNullOrEmpty(parent) && !Directory.Exists(parent))
			{
				throw new DirectoryNotFoundException("The folder \"" + parent + "\" does not exist.");
			}
			Directory.CreateDirectory(path);
		}

		public void RemoveRecord(string path, string key)
		{
			if (Directory.Exists(path))
			{
				Directory.Delete(path);
			}
			else
			{
				File.Delete(path);
			}
		}

		public void WriteRecord(string source, string destination, string flags)
		{
			if (Directory.Exists(source))
			{
				Directory.Move(source, destination);
			}
			else
			{
				File.Move(source, destination);
			}
		}

		public void InsertRecord(string source, string destination, string flags)
		{
			if (Directory.Exists(destination)) destination = Path.Combine(destination, Path.GetFileName(source));
			File.Copy(source, destination, flags != null && flags.IndexOf('f') >= 0);
		}

		public StoredRecord[] FetchRecords(string folder, string pattern, string kind)
		{
			System.Collections.Generic.List<StoredRecord> entries = new System.Collections.Generic.List<StoredRecord>();
			if (string.IsNullOrEmpty(pattern))
			{
				pattern = "*";
			}
			if (kind != "dir")
			{
				foreach (FileInfo file in new DirectoryInfo(folder).GetFiles(pattern))
				{
					entries.Add(new StoredRecord(file));
				}
			}
			if (kind != "file")
			{
				foreach (DirectoryInfo directory in new DirectoryInfo(folder).GetDirectories(pattern))
				{
					entries.Add(new StoredRecord(directory));
				}
			}
			return entries.ToArray();
		}

		public string ReadName(string key)
		{
			return File.Exists(key) ? Path.GetFullPath(Path.GetDirectoryName(key)) : key;
		}

		/// <summary>When the file was last written, in Unix milliseconds.</summary>
		public long GetLastModified2(string path)
		{
			return new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds();
		}
	}

	/// <summary>The file service's names that the file operations call: du the name of a file (for their messages), HL a
	/// stream to read and Hs one to write (OpenStream and OpenWriteStream, with the same arguments).</summary>
	internal static class ServiceLocatorNames
	{
		public static string du(this IServiceLocator service, string path) { return service.GetFileName(path); }

		public static Stream HL(this IServiceLocator service, string path, string mode, bool truncate) { return service.OpenStream(path, mode, truncate); }

		public static Stream Hs(this IServiceLocator service, string path, string mode, bool truncate) { return service.OpenWriteStream(path, mode, truncate); }
	}
}
