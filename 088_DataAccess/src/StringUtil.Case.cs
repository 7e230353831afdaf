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
		// The criteria's column name trimmed before lookup: 087's twin (SqlFunctions.VirtualDataAccess.cs) calls StringUtil2.cR(name, true) at the same line.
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
		// CacheReplicator fills the configured query's {table} and {time_check_column}; 087's twin ReplicateCommand does it with StringUtil2.ReplaceTokens: each "{name}" (case ignored) replaced by its value.
		public static string aL(string text, ColumnIndex values)
		{
			if (text == null || values == null)
				return text;
			foreach (System.Collections.DictionaryEntry entry in values)
			{
				string token = "{" + entry.Key + "}";
				int at;
				while ((at = text.IndexOf(token, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					text = text.Substring(0, at) + System.Convert.ToString(entry.Value) + text.Substring(at + token.Length);
			}
			return text;
		}
		// ConnectionHierarchyTable reads a definition from the "HierarchyData" resources: StringUtil2.Qa, which 087's LocalInfoConnect calls there.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static object ae(string baseName, string name) => SqlFunctions.StringUtil2.Qa(baseName, name);
		// LoggedBatchManager walks the batch map's statement types with XtN/XtX: a cursor over the map's keys, KeyValueMap.GetCursor.
		public static DictionaryEnumerator ii<TKey, TValue>(KeyValueMap<TKey, TValue> map) => map.GetCursor();
		// ColumnOptions.ParseModes splits its comma list with one separator character; Split(text, trim, separators) takes them as text.
		public static string[] Split(string text, bool trim, char separator) => Split(text, trim, separator.ToString());
		// Statements' date-time parameter log format; 087's SqlStatementExecutor logs it in StringUtil2.DefaultDateFormat at the same place.
		public const string DateTimeFormat = SqlFunctions.StringUtil2.DefaultDateFormat;
		// The six call-stack lines logged after a failed query; 087's twin SqlStatementExecutor calls StringUtil2.GetStackTraceLines(6) there.
		public static string[] GetCallStacks(int count) => SqlFunctions.StringUtil2.GetStackTraceLines(count);
		// findParameter compares two parameter names past their "@"; 087's twin calls StringUtil2.EqualsFrom at the same line.
		public static bool AreEqual(string text, int offset, string other, int otherOffset) => SqlFunctions.StringUtil2.EqualsFrom(text, offset, other, otherOffset);
		// ParseHttpMethods and IsFeatureEnabled split a comma list (true, ",", true) into its words: SplitAndTrim's removal of
		// empty words under the first flag, each word trimmed under the last; a null list gives no words ("Missing methods give 0").
		public static string[] x(string text, bool removeEmpty, string separator, bool trim)
		{
			if (trim || text == null)
				return SplitAndTrim(text, removeEmpty, separator);
			return text.Split(new[] { separator }, removeEmpty ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None);
		}
		// StatementAnalyzer normalises schema and table names under SupportMetaQueryFilter; UserViewDataAccess: "In case of using metadata filter, the query is converted to upper case": ax.
		public static string MZ(string name) => ax(name);
	}
}
