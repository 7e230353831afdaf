namespace DataAccess
{
	/// <summary>
	/// Exact string comparison used by the settings' name switches: 0 when the names are equal.
	/// </summary>
	internal static class StringUtil3
	{
		public static int Compare(string a, string b) { return string.CompareOrdinal(a, b); }
	}
}
