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

		/// <summary>The text of a file (a script's source).</summary>
		string nyC(string path);
	}
}
