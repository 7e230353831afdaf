using System.Collections.Generic;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		// ProviderConnection's open log: the first lines of the call stack, as its twin 087 ProviderConnection2 logs StringUtil2.Y(3) there.
		public static string[] p(int count) { return SqlFunctions.StringUtil2.Y(count); }

		// ProviderConnection's schema folder under the location: 087's StringUtil2.a, whose comment names this call.
		public static string M(string folder, string name, bool flag) { return SqlFunctions.StringUtil2.a(folder, name, flag); }

		// ProviderConnection's log file test (a rooted path is kept as given): 087's ProviderConnection2 asks StringUtil2.gA there.
		public static bool HC(string path) { return SqlFunctions.StringUtil2.gA(path); }

		// ProviderConnection's and ExtraInfoFormatter's string[] option as text: 087's ProviderConnection2 joins it with StringUtil2.oa(",", v, true).
		public static string CI(string separator, string[] values, bool skipEmpty) { return SqlFunctions.StringUtil2.Join(separator, values, skipEmpty); }

		// ProviderConnection's table types asked for, keyed upper-case (it tests "TABLE", "VIEW"): 089's twin StringUtil.Nk at the same place.
		public static IDictionary<string, string> ai(string[] types)
		{
			if (types == null)
			{
				return null;
			}
			Dictionary<string, string> set = new Dictionary<string, string>();
			foreach (string type in types)
			{
				if (type != null)
				{
					set[type.ToUpperInvariant()] = type;
				}
			}
			return set;
		}

		// ProviderConnection's logged connection property: a sensitive one is masked, as 089's twin StringUtil.NT at the same place.
		public static string CO(string name, string value, string[] masked) { return IG(masked, name) > -1 ? "*****" : value; }
	}
}
