using System;
using System.IO;

namespace DataAccess
{
	/// <summary>
	/// An entry of a folder as the file service lists it (IStorageProvider.FetchRecords): o its name, m its kind ("file" or
	/// "dir"), t its full path; MoveAction moves each entry of a folder by them, FileCopyOperation and FileDeleteOperation
	/// read the same under the names Name, Type and Path. ListDirectoryAction lists them with f, L and J, the times the entry
	/// was created, last read and last written (as FileOperationUtilities writes a time: DateTimeValue's "s" format), b its
	/// attributes, c a file's size in bytes, and e the last write in Unix milliseconds, which its rss:guid appends to the full
	/// path so that a written file gets a new one.
	/// </summary>
	internal sealed class StoredRecord
	{
		internal string o;
		internal string m;
		internal string t;
		internal string f;
		internal string L;
		internal string J;
		internal string b;
		internal long c;
		internal long e;

		public string Name { get { return o; } }

		public string Type { get { return m; } }

		public string Path { get { return t; } }

		public StoredRecord(string name, string kind, string path)
		{
			o = name;
			m = kind;
			t = path;
		}

		/// <summary>The entry of a file or folder on disk, with its times, attributes and size.</summary>
		public StoredRecord(FileSystemInfo entry)
			: this(entry.Name, entry is DirectoryInfo ? "dir" : "file", entry.FullName)
		{
			f = new DateTimeValue(entry.CreationTime).Format("s");
			L = new DateTimeValue(entry.LastAccessTime).Format("s");
			J = new DateTimeValue(entry.LastWriteTime).Format("s");
			b = "IsReadOnly:" + ((entry.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) + " IsHidden:" + ((entry.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) + " IsArchive:" + ((entry.Attributes & FileAttributes.Archive) == FileAttributes.Archive) + " IsSystem:" + ((entry.Attributes & FileAttributes.System) == FileAttributes.System);
			c = entry is FileInfo ? ((FileInfo)entry).Length : 0;
			e = new DateTimeOffset(entry.LastWriteTimeUtc).ToUnixTimeMilliseconds();
		}
	}
}
