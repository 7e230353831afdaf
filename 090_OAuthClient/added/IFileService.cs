using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The file service of the script operations (context service "file.service"), beyond MIRORELFileService:
	/// the calls that take a mode ("f": force/overwrite) and the directory listing. DefaultScriptLoader and
	/// LocalFileService (FDN2_melmetro_Util.cs) implement it.
	/// </summary>
	internal interface IFileService : MIRORELFileService
	{
		/// <summary>Moves a file or directory.</summary>
		void TI(string source, string target, string mode);

		/// <summary>Copies a file.</summary>
		void Te(string source, string target, string mode);

		/// <summary>Deletes a file or directory.</summary>
		void GC(string path, string mode);

		/// <summary>Creates a directory.</summary>
		void Gp(string path, string mode);

		/// <summary>The entries of a directory that match the mask; kind is "file", "dir" or "all".</summary>
		FileEntry[] Td(string path, string mask, string kind);

		/// <summary>True when the path exists.</summary>
		bool GI(string path, string mode);

		/// <summary>The kind of the path: "file", "dir" or "unknown".</summary>
		string Ge(string path, string mode);
	}

	/// <summary>An entry of a directory listing (IFileService.Td).</summary>
	internal sealed class FileEntry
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
