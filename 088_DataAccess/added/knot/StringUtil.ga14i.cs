namespace DataAccess
{
	internal static partial class StringUtil
	{
		// Db2Provider/OracleProvider upper-case identifiers when the dialect stores them so; ax is StringUtil's invariant upper-casing.
		public static string ToUpper(string text) => ax(text);
		// OracleProvider's lower-cased procedure name; av is StringUtil's invariant lower-casing.
		public static string ToLower(string text) => av(text);
		// CacheSettings2: the cache file name joined to the cache location, as ResolveCacheFile joins them with o.
		public static string R(string directory, string fileName) => o(directory, fileName);
		// The criteria's column name trimmed before lookup: 087's twin (SqlFunctions.13.cs) calls StringUtil2.cR(name, true) at the same line.
		public static string Ih(string text, bool trim) => SqlFunctions.StringUtil2.cR(text, trim);
		// ReplicateStatusTable.BuildKey: "Names are lower-cased"; Normalize lower-cases one name.
		public static string[] Normalize(string[] names)
		{
			string[] result = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
				result[i] = Normalize(names[i]);
			return result;
		}
		// OracleProvider reads the version's parts as numbers; Kh is StringUtil's parse with a default.
		public static int ParseInt(string text) => Kh(text, 0);
	}
}
