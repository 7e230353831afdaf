using System.IO;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>DmD.cs's names: a schema.ini section's columns x (GetColumns, as CsvReadOperation reads them) and a simple column name En (SimplifyColumnName, as CsvReadOperation makes one for the same UseSimpleColumnNames setting).</summary>
	internal static class DmDNames
	{
		public static ItemList<MIRORELItem> x(this SchemaIni schema) { return schema.GetColumns(); }
	}

	public static partial class StringUtil2
	{
		internal static string En(string name) { return SimplifyColumnName(name); }

		/// <summary>A name joined to a path (CsvFileWriter.AppendPath; the flag, false there, changes nothing).</summary>
		internal static string S(string path, string name, bool flag) { return V(path, name); }

		/// <summary>The folder of a path (CsvFileWriteOperation and UpdateOperation take it of a URI that is not a folder; DmD.cs of the file whose batch folder it removes).</summary>
		internal static string cq(string path) { return cE(path); }

		/// <summary>The folders in a folder that match a pattern (beside P, its files: the batch folder is removed only when it holds nothing else).</summary>
		internal static string[] j(string folder, string pattern) { return Directory.Exists(folder) ? Directory.GetDirectories(folder, pattern) : new string[0]; }
	}

	internal static class DmDRequestNames
	{
		/// <summary>A local file posted as a form part under a name (DmD's file:name inputs).</summary>
		public static void F(this HttpRequestProcessor request, string name, string file) { request.AddFilePart(name, Path.GetFileName(file), File.ReadAllBytes(file)); }
	}
}
