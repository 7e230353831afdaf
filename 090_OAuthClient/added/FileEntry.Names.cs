namespace OAuthClient
{
	/// <summary>The short names under which the script operations read an entry of a directory listing.</summary>
	internal sealed partial class FileEntry
	{
		// The short names that the script operations read.
		public string B { get { return this.Name; } }
		public string N { get { return this.FullPath; } }
		public string V { get { return this.Type; } }
		public string I { get { return this.Created; } }
		public string q { get { return this.LastAccessed; } }
		public string K { get { return this.LastWritten; } }
		public string a { get { return this.Attributes; } }
		public long Q { get { return this.Size; } }
		public long n { get { return this.LastModified; } }
	}
}
