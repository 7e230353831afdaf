using System.Collections.Generic;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		// 090's StringUtil2.Eu at CreateSchemaOperation3's places: a name escaped for an XML attribute of a generated schema
		// (aL, the escape of the values beside it); the two flags are not told by the callers.
		public static string Ca(string text, bool first, bool second) { return aL(text); }

		// 090's StringUtil2.cj: the keys of the map (the column widths' attribute names), to read in a foreach.
		public static IEnumerable<string> Hw<V>(KeyValueMap<string, V> map) { return map.GetKeyList(); }

		// 090's StringUtil2.wE: the extra info names of a table, none as an empty array.
		public static string[] MC(string[] values) { return values ?? new string[0]; }
	}
}
