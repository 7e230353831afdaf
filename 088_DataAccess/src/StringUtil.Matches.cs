namespace DataAccess
{
	internal static partial class StringUtil
	{
		// AreEqual under the name SqlServerDataAccess2's FindDataType calls (088's SqlServerDataAccess uses AreEqual there)
		public static bool Matches(string a, string b) { return AreEqual(a, b); }
	}
}
