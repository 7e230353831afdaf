namespace DataAccess
{
	internal partial class FileWriter
	{
		// 087's SecureFile.SaveTextUtf8 (the schema writers' call, as ReportSchemaBuilder's): UTF-8 text through the context's options.
		public static void f(CacheContext context, string text, string path, int level, bool append) { WriteText(context, text, path, level, append); }

		// 087's SecureFile.SaveFileDefault, which UserDefinedViewReader calls where SyncBlockParser calls Y: UTF-8 text.
		public static void Y(FileUtilitiesOptions options, string text, string path, int level, bool append) { WriteUtf8Text(options, text, path, level, append); }
	}
}
