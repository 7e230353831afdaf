namespace OAuthClient
{
	/// <summary>
	/// The names under which the JSON stream readers call src/XPathBuilder.cs's comparisons (the class got the word partial):
	/// JsonStreamRow's i and JsonStream.cs's SamePath are PathEquals, g and MatchesWildcard are SameDepth (a LIKE match
	/// that keeps the number of steps), MatchesAny and q are ContainsPath, EndsWithIndex and S(path, escape) are EndsWithMarker, XmlStream's S(path, name, escape)
	/// is ReplaceLast (the trailing % marker of a wildcard path replaced by the element's name).
	/// </summary>
	internal partial class XPathBuilder
	{
		public static bool i(string left, string right) { return PathEquals(left, right); }

		public static bool g(string path, string pattern, bool escape) { return SameDepth(path, pattern, escape); }

		public static bool SamePath(string left, string right) { return PathEquals(left, right); }

		public static bool MatchesWildcard(string path, string pattern, bool escape) { return SameDepth(path, pattern, escape); }

		public static bool MatchesAny(PathList paths, string path) { return ContainsPath(paths, path); }

		public static bool q(PathList paths, string path) { return ContainsPath(paths, path); }

		public static bool S(string path, bool escape) { return EndsWithMarker(path, escape); }

		public static string S(string path, string name, bool escape) { return ReplaceLast(path, name, escape); }

		public static bool EndsWithIndex(string path, bool escape) { return EndsWithMarker(path, escape); }
	}
}
