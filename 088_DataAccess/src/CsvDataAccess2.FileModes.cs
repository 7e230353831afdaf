namespace DataAccess
{
	/// <summary>The protection levels CsvDataAccess2 opens its files at: 087's twin CsvDataAccess passes level 2 (plain) at both places.</summary>
	internal static class DataMode
	{
		public const int INPUT = 2;
		public const int OVERWRITE = 2;
	}

	internal partial class FileWriter
	{
		// 087's SecureFile.OpenRead (its CsvDataAccess reads the file so): OpenProtectedRead.
		public static System.IO.Stream g(FileUtilitiesOptions options, string path, int level) { return OpenProtectedRead(options, path, level); }
	}

	internal static partial class StringUtil
	{
		// 087's StringUtil2.oH (089's StringUtil.Nr at the same place of its CSV writer): the values joined with the separator.
		public static string QC(System.Collections.IList values, string separator, bool skipEmpty) { return SqlFunctions.StringUtil2.oH(values, separator, skipEmpty); }
	}
}
