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
	}
}
