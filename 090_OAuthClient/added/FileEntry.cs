namespace OAuthClient
{
	/// <summary>An entry of a directory listing (IFileService.Td); copy of the fields of src/FDN2_melmetro_Util.cs's FileEntry, which goes when that file builds.</summary>
	internal sealed partial class FileEntry
	{
		public string Name;
		public string FullPath;
		public string Type;
		public string Created;
		public string LastAccessed;
		public string LastWritten;
		public string Attributes;
		public long Size;
		public long LastModified;
	}
}
