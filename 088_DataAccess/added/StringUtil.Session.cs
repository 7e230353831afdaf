using System.Globalization;

namespace DataAccess
{
	internal static partial class StringUtil
	{
		/// <summary>A number as text (DATEDIFF's result, a tracked table's version).</summary>
		public static string ae(long value) { return value.ToString(CultureInfo.InvariantCulture); }
		/// <summary>
		/// A name read from a JSON document with its escapes decoded: ColumnFlattener names a column from a path with
		/// it where 087's twin (EvdeFen.Connect.cs, the same flattener) calls StringUtil2.oh, the shared JSON unescape
		/// (\", \\, \n, \uXXXX, ...; a text without a backslash as it is). CertificateRuleSet's codes and messages go
		/// through it too.
		/// </summary>
		public static string aZ(string text) { return SqlFunctions.StringUtil2.oh(text); }
	}
}
