namespace DataAccess
{
	// ContentInspector's members under the short names of the file streams, the file sink and the log handle.
	internal partial class ContentInspector
	{
		/// <summary>The file opened in a mode, access and sharing (OpenStream; FileReadStream and FileWriteStream open so).</summary>
		internal static System.IO.Stream R(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) { return OpenStream(path, mode, access, share); }

		/// <summary>The directory separator (GetSeparator).</summary>
		internal static string GetPathSeparator() { return GetSeparator(); }

		/// <summary>The path resolved to its full form (GetFullPath: the log handle resolves file targets so; the read stream opens it).</summary>
		internal string Xtu() { return GetFullPath(); }

		/// <summary>The file's size in bytes (GetSize: the file sink starts its count from it).</summary>
		internal long XtK() { return GetSize(); }

		// The configuration parser's names, those of a file path as Java names them (exists, can read, absolute file,
		// parent, name, is a directory, path, list): it reads a file when it exists and can be read, adds the absolute
		// file's parent to its include folders, looks a bare name up in them (a name without a folder has no parent) and
		// includes the entries of a folder by name.
		internal bool Xtt() { return Exists(); }
		internal bool Xtc()
		{
			if (!IsFile())
			{
				return false;
			}
			try
			{
				using (System.IO.File.OpenRead(GetFullPath()))
				{
				}
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		internal ContentInspector Xte() { return Duplicate(); }
		internal string XtX() { return System.IO.Path.GetDirectoryName(GetPath()); }
		internal string XtN() { return GetName(); }
		internal bool XtW() { return IsDirectory(); }
		internal string Xty() { return GetPath(); }
		internal string[] Xts() { return ListNames(); }
	}
}
