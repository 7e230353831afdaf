/*
 * Wraps one path string and the FileInfo built from it, and answers questions about existence,
 * size, name, deletion, creation, moves and directory listings. A null or empty path, or one that
 * FileInfo rejects, leaves fileInfo null. Most queries then return false, 0, "" or null, while
 * Create, GetFullPath and Duplicate throw the FileNotFoundException prepared in the constructor.
 * Failures inside file-system calls are mostly caught and returned as false or null rather than
 * thrown.
 */
namespace DataAccess
{

internal partial class ContentInspector
{

	/// <summary>
	/// Set by every constructor call, with any FileInfo failure as its inner exception; Create and
	/// GetFullPath throw it when fileInfo is null.
	/// </summary>
	private System.IO.FileNotFoundException notFoundError;
	private System.IO.FileInfo fileInfo;
	private string path;

	internal ContentInspector(string a)
	{
		path = a;
		System.Exception b = null;
		if (string.IsNullOrEmpty(a))
		{
			this.fileInfo = null;
		}
		else
		{
			try
			{
				this.fileInfo = new System.IO.FileInfo(a);
			}
			catch (System.Exception d)
			{

				this.fileInfo = null;
				b = d;
			}
		}
		// This is built even for a valid path; for a null path the message has an empty name.
		notFoundError = new System.IO.FileNotFoundException("File " + a + " not found.", b);
	}

	internal ContentInspector(string a, string b) : this(CombinePaths(a, b))
	{
	}

	/// <summary>
	/// A null a throws NullReferenceException at Equals; two empty parts give "", which leaves
	/// fileInfo null.
	/// </summary>
	private static string CombinePaths(string a, string b)
	{
		if (a.Equals("") && b.Equals(""))
		{
			return "";
		}
		return System.IO.Path.Combine(a, b);
	}

	internal string GetDirectory()
	{
		if (this.fileInfo != null)
		{
			return this.fileInfo.DirectoryName;
		}
		return "";
	}

	internal string GetName()
	{
		if (this.fileInfo == null)
		{
			// Without a FileInfo the name comes from the raw path, and a null path yields null
			// here.
			return System.IO.Path.GetFileName(path);
		}
		return this.fileInfo.Name;
	}

	internal string GetPath()
	{
		return path;
	}

	internal bool Exists()
	{
		if (this.fileInfo == null)
		{
			return false;
		}
		// FileInfo.Exists is false for a directory, so the directory check is needed for folders
		// to count as existing.
		return this.fileInfo.Exists || IsDirectory();
	}

	internal bool Delete()
	{
		if (this.fileInfo == null)
		{
			return false;
		}
		try
		{
			// Directory.Delete without the recursive flag fails on a non-empty folder; that
			// exception becomes false.
			if (IsDirectory())
			{
				System.IO.Directory.Delete(this.fileInfo.FullName);
			}
			else
			{
				this.fileInfo.Delete();
			}
			return true;
		}
		catch (System.Exception)
		{
			return false;
		}
	}

	internal long GetSize()
	{
		try
		{
			// A missing file, an empty file and a failed read all give 0.
			return this.fileInfo != null && this.fileInfo.Exists ? this.fileInfo.Length : 0L;
		}
		catch (System.Exception)
		{
			return 0L;
		}
	}

	internal long GetLastModified()
	{
		if (this.fileInfo == null)
		{
			return 0L;
		}
		// LastWriteTime is in local time; ToUnixMilliseconds converts it to UTC before subtracting
		// the epoch.
		return UnixTime.ToUnixMilliseconds(this.fileInfo.LastWriteTime.Ticks);
	}

	public static string GetSeparator()
	{
		return System.IO.Path.DirectorySeparatorChar.ToString() ?? "";
	}

	internal bool Create()
	{
		if (this.fileInfo == null)
		{
			if (this.notFoundError != null)
			{
				throw this.notFoundError;
			}
			return false;
		}
		// FileInfo caches its state, so this may reflect an earlier check; the catch below
		// refreshes it before deciding.
		if (this.fileInfo.Exists)
		{
			return false;
		}
		try
		{
			// CreateNew fails if the file already exists, and the stream is closed at once,
			// leaving an empty file.
			new System.IO.FileStream(this.fileInfo.FullName, System.IO.FileMode.CreateNew).Close();
			return true;
		}
		catch (System.IO.IOException b)
		{
			// If the file exists now, the IOException is returned as false; other IO failures
			// propagate.
			this.fileInfo.Refresh();
			if (this.fileInfo.Exists)
			{
				return false;
			}
			throw b;
		}
	}

	internal bool MoveTo(ContentInspector a)
	{
		if (this.fileInfo == null)
		{
			return false;
		}
		try
		{
			// The target's GetFullPath throws when the target has no FileInfo; like any failed
			// move, that becomes false.
			System.IO.File.Move(this.fileInfo.FullName, a.GetFullPath());
			// Refresh re-reads the old path, so afterwards this instance reports the moved file as
			// missing.
			this.fileInfo.Refresh();
		}
		catch (System.Exception)
		{
			return false;
		}
		return true;
	}

	internal string GetFullPath()
	{
		if (this.fileInfo == null)
		{
			if (this.notFoundError != null)
			{
				throw this.notFoundError;
			}
			return "";
		}
		return this.fileInfo.FullName;
	}

	internal ContentInspector Duplicate()
	{
		// Throws the stored FileNotFoundException when this instance has no FileInfo.
		return new ContentInspector(GetFullPath());
	}

	internal string GetDisplayPath()
	{
		if (this.fileInfo != null)
		{
			return this.fileInfo.FullName;
		}
		// Falls back to the raw path instead of throwing, unlike GetFullPath.
		return path;
	}

	internal bool IsDirectory()
	{
		if (this.fileInfo == null)
		{
			return false;
		}
		return System.IO.Directory.Exists(this.fileInfo.FullName);
	}

	internal bool IsFile()
	{
		if (this.fileInfo == null)
		{
			return false;
		}
		return System.IO.File.Exists(this.fileInfo.FullName);
	}

	internal bool EnsureDirectory()
	{
		if (this.fileInfo == null)
		{
			return false;
		}
		try
		{
			// Creates any missing parent folders and succeeds when the folder already exists; a
			// failure, such as a file at that path, gives false.
			System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(this.fileInfo.FullName));
		}
		catch (System.Exception)
		{
			return false;
		}
		return true;
	}

	internal string[] ListNames()
	{
		try
		{
			// Null means either that there is no FileInfo or that the listing failed; callers
			// cannot tell the two apart.
			return ListNamesCore();
		}
		catch (System.Exception)
		{
			return null;
		}
	}

	private string[] ListNamesCore()
	{
		if (this.fileInfo == null)
		{
			return null;
		}
		string[] a = System.IO.Directory.GetFileSystemEntries(this.fileInfo.FullName);
		string[] b = new string[a.Length];
		for (int d = 0; d < b.Length; d++)
		{
			b[d] = StringSlicer.OrEmpty(a[d]);
			// Keeps only the text after the last '/' and then after the last '\\', so
			// "dir\\sub\\a.txt" becomes "a.txt" whichever separator was used.
			int e = b[d].LastIndexOf('/');
			b[d] = b[d].Substring(e + 1);
			int f = b[d].LastIndexOf('\\');
			b[d] = b[d].Substring(f + 1);
		}
		return b;
	}

	internal string[] ListFiltered(IKeyMatcher a)
	{
		try
		{
			return ListFilteredCore(a);
		}
		catch (System.Exception)
		{
			return null;
		}
	}

	private string[] ListFilteredCore(IKeyMatcher a)
	{
		if (this.fileInfo == null)
		{
			return null;
		}
		string[] b = System.IO.Directory.GetFileSystemEntries(this.fileInfo.FullName);
		System.Collections.ArrayList d = new System.Collections.ArrayList();
		for (int e = 0; e < b.Length; e++)
		{
			string f = StringSlicer.OrEmpty(b[e]);
			int g = f.LastIndexOf('/');
			f = f.Substring(g + 1);
			int h = f.LastIndexOf('\\');
			f = f.Substring(h + 1);
			// The matcher receives this inspector as the directory, plus the bare entry name.
			if (a.Matches(this, f))
			{
				d.Add(f);
			}
		}
		string[] i = new string[d.Count];
		for (int j = 0; j < i.Length; j++)
		{
			i[j] = (string)d[j];
		}
		return i;
	}

	/// <summary>
	/// A static helper that opens a FileStream with the given mode, access and share flags, apart
	/// from any instance.
	/// </summary>
	internal static System.IO.Stream OpenStream(string a, System.IO.FileMode b, System.IO.FileAccess d, System.IO.FileShare e)
	{
		return new System.IO.FileStream(a, b, d, e);
	}
}

}
