using System;
using System.IO;

namespace SqlFunctions
{
	// For the callers named on each member.
	public static partial class StringUtil2
	{
		/// <summary>An object of the type (its constructor without arguments), as SchemaConnection makes the test-connection
		/// operation that the connection's option names by its type.</summary>
		public static object Qz(Type type)
		{
			return Activator.CreateInstance(type);
		}

		/// <summary>The full path of a file, as the metadata cache names a schema file in its "Invalid object name" line.</summary>
		public static string gv(string path)
		{
			return Path.GetFullPath(path);
		}

		/// <summary>A log file that reached its size moved aside: the file keeps its folder and extension and takes the time
		/// of the move after its name ("app.log" to "app_20261214063012345.log"), so that the rotating log's backup pattern
		/// ("app*.log", GetBackupPattern) finds it; the log then opens a new file under the name. No file, no move.</summary>
		public static void RotateFile(string path)
		{
			if (!File.Exists(path))
			{
				return;
			}
			string backup = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(path));
			File.Move(path, backup);
		}

		/// <summary>Whether a text matches a LIKE pattern (% any run, _ one character, case ignored: the engine's
		/// SqlExecutor.Like), as a metadata list filters its items by a pattern with a wildcard inside (LikePattern's kind 5);
		/// no text, no match.</summary>
		public static bool MatchesPattern(string pattern, string text)
		{
			return text != null && pattern != null && EvdeFen.Sql.SqlExecutor.Like(text, pattern);
		}

		/// <summary>The file taken away when it is there (a file token store's lock: a stale one before the wait, and the lock
		/// itself when its owner lets it go, Remove).</summary>
		public static void P(string path)
		{
			DeleteFile(path);
		}

		/// <summary>The lock of a file taken: its lock file (the file's name with ".lock") made anew, holding the owner (this
		/// process when none is named), and the owner given back; "" when another holds the lock (the file token store waits
		/// until it gets it, SetNumber).</summary>
		public static string Q(string owner, string fileName)
		{
			string lockOwner = string.IsNullOrEmpty(owner) ? Environment.ProcessId.ToString() : owner;
			try
			{
				using (FileStream stream = new FileStream(fileName + ".lock", FileMode.CreateNew, FileAccess.Write, FileShare.None))
				{
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(lockOwner);
					stream.Write(bytes, 0, bytes.Length);
				}
				return lockOwner;
			}
			catch (IOException)
			{
				return "";
			}
		}
	
		/// <summary>The platform the driver runs on, as the cache picks its default SQLite provider by it: "Mac", "Unix" (any
		/// other system but Windows) or "Windows" (GetOSName's, with the name the cache compares for Linux).</summary>
		public static string P()
		{
			string name = GetOSName();
			return name == "Linux" ? "Unix" : name;
		}

		/// <summary>A file's path in a folder (the cache's database file in the cache location), as k gives it.</summary>
		public static string m(string folder, string fileName)
		{
			return k(folder, fileName);
		}
	
		/// <summary>Splits on one separator character, parts trimmed with trim, empty parts dropped with skipEmpty (the XPath
		/// readers' steps: "/a//b" gives a, b), as a does on a separator text.</summary>
		public static string[] v(string s, bool trim, char separator, bool skipEmpty)
		{
			return a(s, trim, separator.ToString(), skipEmpty);
		}
	}
}
