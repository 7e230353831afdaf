using System;

namespace OAuthClient
{
	/// <summary>
	/// The column names of a table's schema sorted (uq), when the connection's "sorttablecolumns" input asks it (the callers,
	/// XmlStreamTablesParser, ColumnsParser and GetColumnsOperation, test that input): "sorttablecolumnsordinal" chooses
	/// the ordinal comparison of the names (or paths) over the default one.
	/// </summary>
	public static partial class StringUtil2
	{
		public static string[] uq(string[] names, bool ordinal)
		{
			Array.Sort(names, ordinal ? StringComparer.Ordinal : StringComparer.CurrentCulture);
			return names;
		}
	}
}
