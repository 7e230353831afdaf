/*
 * Expands a leading %APPDATA% or %PROGRAMFILES% token in a path into the matching system folder.
 * The token table is built once, under a lock, on the first call that gets past the StringUtil2.Tk
 * check. ResolvePath matches tokens against an upper-cased copy but takes the remainder from the
 * path itself. It then joins the folder, the separator from PathSeparatorHolder.q and that
 * remainder. A path that starts with no known token comes back after the StringUtil2.jV step.
 */
using System;

namespace OAuthClient
{
	internal class PathResolver2
	{
		private static ItemList<PathMapping> _path_list;
		private static object _path_lock = new object();

		public static string GetAppDataPath() {
			string platform = StringUtil2.k();
			string appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			// On Windows, when the Tk check holds for the folder path, it falls back to a relative
			// ./app_data/ folder.
			if (StringUtil2.Tk(appPath) && platform.Equals("Windows"))
				appPath = "./app_data/";

			return appPath;
		}
		public static string ResolvePath(string p) {
			if (StringUtil2.Tk(p))
				return p;

			// The lock covers only the one-time table build; the list is read later without it.
			lock (_path_lock)
			{
				if (_path_list == null) {
					_path_list = new ItemList<PathMapping>();
					_path_list.Add(new PathMapping("%APPDATA%", GetAppDataPath()));
					_path_list.Add(new PathMapping("%PROGRAMFILES%", GetProgramFilesPath()));
				}
			}

			p = StringUtil2.jV(p);
			string upperPath = p.ToUpper();
			using (ItemEnumerator<PathMapping> enumerator = _path_list.a())
			{
				while (enumerator.MoveNext()) {
					PathMapping mapping = enumerator.Current;
					// Tokens are stored upper-case, so comparing against upperPath makes the match
					// case-insensitive. The remainder is taken from p, so the caller's casing is
					// kept. Example: "%appdata%\x.txt" matches and leaves "\x.txt", then "x.txt".
					if (upperPath.StartsWith(mapping.token)) {
						// %APPDATA%
						string s = StringHelper.S(p, mapping.token.Length);
						if (s.Length > 0) {
							// skip /
							if (s[0] == '/' || s[0] == '\\') {
								s = StringHelper.S(s, 1);
							}
							else {
								// A token followed directly by another character, as in
								// "%APPDATA%X", is not substituted.
								return p;
							}
						}
						string realDir = mapping.root;

						if (StringUtil2.Tk(realDir))
							return s;

						// Trimming a trailing separator from the root avoids a doubled one.
						// Example: root "C:\Data\" and "x.txt" give "C:\Data", then the separator,
						// then "x.txt".
						return TrimTrailingSeparator(realDir) + PathSeparatorHolder.q() + s;
					}
				}
			}

			return p;
		}
		private static string GetProgramFilesPath() {
			return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
		}
		private static string TrimTrailingSeparator(string path) {
			if (path.EndsWith("/") || path.EndsWith("\\")) {
				path = StringHelper.S(path, 0, path.Length - 1);
			}
			return path;
		}
	}

	internal sealed class PathMapping
	{
		public readonly string token;
		public readonly string root;
		public PathMapping(string token, string root) {
			this.token = token;
			this.root = root;
		}
	}
}
