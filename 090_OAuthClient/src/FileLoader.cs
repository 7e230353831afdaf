using System.IO;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The file writes of the schema operations (CreateSchemaOperation3, CreateSchemaBaseOperation, CreateSchemaOperation):
	/// V writes a generated text to a file, replacing it, in UTF-8, its folder made when missing. Every caller of V gives the
	/// same mode and flag (2, false), which no caller or twin tells: they change nothing here. l opens a file to read it (the
	/// Box upload's content, BoxhcExecuter.cs), with the same mode 2. The other members that other files name (x, Y, u, F,
	/// OpenFile, WriteToOutputStream) are not written: their files are out.
	/// </summary>
	internal static partial class FileLoader
	{
		public static void V(MIRORELContext context, string text, string path, int mode, bool flag)
		{
			D(context, new UTF8Encoding(false).GetBytes(text ?? ""), path, mode);
		}

		public static Stream l(MIRORELContext context, string path, int mode)
		{
			return File.OpenRead(Path.GetFullPath(path));
		}
	}
}
