namespace SqlFunctions
{
	// For the callers named on each member.
	public static partial class StringUtil2
	{
		/// <summary>The first lines of the current call stack, which ProviderConnection2 logs when it connects (089's twin
		/// ODataConnection2 calls StringUtil.H(3) at the same place, 088's ProviderConnection StringUtil.p(3), as 088's
		/// statements log StringUtil.GetCallStacks(6)).</summary>
		public static string[] Y(int count)
		{
			return GetStackTraceLines(count);
		}

		/// <summary>A folder inside another: the schema's folder under the location (ProviderConnection2.GetSchemaLocation,
		/// MetadataCacheManager's relative schema directory), the two joined as k joins them; 089's twin StringUtil.d(folder,
		/// name, flag) does the same at the same place of ODataConnection2; the flag, false at both calls, is not read.</summary>
		public static string a(string folder, string name, bool flag)
		{
			return k(folder, name);
		}
	}
}
