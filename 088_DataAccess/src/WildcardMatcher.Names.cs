namespace DataAccess
{
	/// <summary>
	/// WildcardMatcher's match (src/WildcardMatcher.cs) under the name and members the SSH, SCP, SFTP and server components
	/// call, one line each: a(text, pattern, ignoreCase) chooses by its flag (ScpTransferClient's and the SFTP
	/// masks' ignoreMaskCase); matches(host, pattern) is SecureServer's allowed and blocked client hosts, whose names have
	/// no case (Matches); S(text, pattern) SshTransport's algorithm names and the SFTP listing's file name filter, matched
	/// as written (MatchesCore).
	/// </summary>
	internal static class WildcardMatcher2
	{
		public static bool a(string text, string pattern, bool ignoreCase) { return ignoreCase ? WildcardMatcher.Matches(text, pattern) : WildcardMatcher.MatchesCore(text, pattern); }

		public static bool matches(string host, string pattern) { return WildcardMatcher.Matches(host, pattern); }

		public static bool S(string text, string pattern) { return WildcardMatcher.MatchesCore(text, pattern); }
	}

	internal partial class TempFile
	{
		/// <summary>Whether the path is a folder (ScpTransferSession's isDirectory = new TempFile(path).Pt(); SftpSession and
		/// ScpTransferClient recurse into such entries).</summary>
		public bool Pt() { return System.IO.Directory.Exists(path); }

		/// <summary>Whether the path is a file (ListFormatter answers "is a file, not a directory" when PM(); the FTP server
		/// opens a download when PM(); OAuthAuthorizer reads its token cache only when w() and PM()).</summary>
		public bool PM() { return System.IO.File.Exists(path); }
	}
}
