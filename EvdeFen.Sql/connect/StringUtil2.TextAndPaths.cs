using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// String, path and encoding helpers that the Connect driver (087) calls, each from its callers: the UTF-8 text of
	/// bytes and back (Qh/Decode, QQ/ToBytes/StringToBytes: token salts, decrypted passwords, request bodies), Base64 of a
	/// text and back (oI/oN: the base64encode/base64decode formatters, "Basic " credentials), the URL encoding of a name and
	/// its decoding (gz: "ensure URI-encoded names" of request values and output columns; gf: the values of a token answer
	/// "access_token=..."), the scheme of a location (Qe: "file", "http"), a location as a full path (QB; gQ the folder a
	/// location names, QD a path taken from the application's folder when relative), a folder made (m) and tested (go), a
	/// SQL LIKE pattern as the glob that GlobMatcher.H reads (gc: % any run, _ one character, the glob's own characters escaped), a leading character taken off
	/// (Se: "@id" and "id" look up the same procedure parameter), an integer text (gP, IsInteger), the readable helpers
	/// whose names say their work (SameText, ParseLong, NullToEmpty, DefaultIfNull, TrimChar, ToFloat, ToShort, ToLowerKey,
	/// FormatOne, FormatMessage, RemoveDuplicates, Base64UrlEncode(String), UrlEncode, Now, AddSeconds, Compare, GetOSName).
	/// SafeSubstring and the parameterless statement constructors below go with them.
	/// </summary>
	public static partial class StringUtil2
	{
		public static string Qh(byte[] bytes) { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }

		public static string Decode(byte[] bytes) { return Qh(bytes); }

		public static byte[] QQ(string text) { return text == null ? null : Encoding.UTF8.GetBytes(text); }

		public static byte[] ToBytes(string text) { return QQ(text); }

		public static byte[] StringToBytes(string text) { return QQ(text); }

		public static string oI(string text) { return text == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }

		public static string oN(string base64) { return base64 == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(base64.Trim())); }

		public static string gz(string name) { return name == null ? null : Uri.EscapeDataString(name); }

		public static string UrlEncode(string text) { return gz(text); }

		public static string gf(string text) { return text == null ? null : Uri.UnescapeDataString(text.Replace('+', ' ')); }

		/// <summary>The scheme of a location ("file", "http", "https", ...), "" for a plain path.</summary>
		public static string Qe(string location)
		{
			if (string.IsNullOrEmpty(location))
			{
				return "";
			}
			int colon = location.IndexOf("://", StringComparison.Ordinal);
			if (colon <= 1)
			{
				return location.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? "file" : "";
			}
			return location.Substring(0, colon).ToLowerInvariant();
		}

		/// <summary>A location as a full path: environment variables and a leading "~" (the user's folder) expanded; null for
		/// none; a URL is left as it is.</summary>
		public static string QB(string location)
		{
			if (string.IsNullOrEmpty(location))
			{
				return location;
			}
			if (location.IndexOf("://", StringComparison.Ordinal) > 1)
			{
				return location;
			}
			string path = Environment.ExpandEnvironmentVariables(location);
			if (path.StartsWith("~", StringComparison.Ordinal))
			{
				path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
			}
			return Path.GetFullPath(path);
		}

		/// <summary>The folder that a location names: the location itself when it is a folder or has no extension, else the
		/// file's folder; "" for none.</summary>
		public static string gQ(string location)
		{
			if (string.IsNullOrEmpty(location))
			{
				return "";
			}
			string path = QB(location);
			if (Directory.Exists(path) || !Path.HasExtension(path))
			{
				return path;
			}
			return Path.GetDirectoryName(path) ?? "";
		}

		/// <summary>A path taken from the application's folder when it is relative (a file name next to the assembly, a
		/// location given without a folder); the file flag tells a file from a folder, whose full path ends without a
		/// separator.</summary>
		public static string QD(string path, bool isFile)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			string full = Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
			return isFile ? full : full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		/// <summary>Creates the folder (and its parents).</summary>
		public static void m(string folder) { Directory.CreateDirectory(folder); }

		public static bool go(string folder) { return !string.IsNullOrEmpty(folder) && Directory.Exists(folder); }

		/// <summary>A SQL LIKE pattern as a glob: % any run of characters, _ one character; the glob's own * and ? taken literally
		/// are escaped with a backslash.</summary>
		public static string gc(string like)
		{
			if (like == null)
			{
				return null;
			}
			StringBuilder b = new StringBuilder(like.Length);
			foreach (char c in like)
			{
				switch (c)
				{
					case '%': b.Append('*'); break;
					case '_': b.Append('?'); break;
					case '*':
					case '?':
					case '[':
					case '\\': b.Append('\\').Append(c); break;
					default: b.Append(c); break;
				}
			}
			return b.ToString();
		}

		public static string Se(string text, char c) { return text == null ? null : text.TrimStart(c); }

		public static string TrimChar(string text, char c) { return text == null ? null : text.Trim(c); }

		public static bool gP(string text) { return IsInteger(text); }

		public static bool IsInteger(string text) { int value; return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value); }

		public static bool SameText(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public static long ParseLong(string text, long defaultValue)
		{
			long value;
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float ToFloat(string text, float defaultValue)
		{
			float value;
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static short ToShort(string text, int defaultValue)
		{
			short value;
			return short.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (short)defaultValue;
		}

		public static string NullToEmpty(string text) { return text ?? ""; }

		public static string DefaultIfNull(string text, string defaultValue) { return text ?? defaultValue; }

		public static string ToLowerKey(string name) { return name == null ? null : name.ToLowerInvariant(); }

		/// <summary>A table or column name in the form under which names are compared and keyed, lower case (a view's
		/// columns when the connection normalizes names, the tables of an update's WHERE filter; 088's StringUtil has the
		/// same).</summary>
		public static string NormalizeName(string name) { return ToLowerKey(name); }

		/// <summary>When a file was last written, in milliseconds since 1970 (UTC), 0 for no file (a file token store's lock:
		/// a lock older than the wait is taken away, a newer one restarts the wait).</summary>
		public static long Q(string path)
		{
			return path != null && File.Exists(path) ? new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;
		}

		/// <summary>A value set on a row under a key only when it is some text (OAuthHelper copies the connection's OAuth
		/// settings to the names the OAuth component reads, leaving out those not given).</summary>
		public static void SetIfNotEmpty(INamedText row, string key, string value)
		{
			if (!string.IsNullOrEmpty(value))
				row.SetText(key, value);
		}

		public static string FormatOne(string format, string value) { return string.Format(CultureInfo.InvariantCulture, format, value); }

		public static string FormatMessage(string format, string[] values) { return string.Format(CultureInfo.InvariantCulture, format, values); }

		public static string FormatArray(string format, string[] values) { return FormatMessage(format, values); }

		/// <summary>The texts without the repeats, in their first order.</summary>
		public static string[] RemoveDuplicates(string[] values)
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			foreach (string v in values)
			{
				if (!list.Contains(v))
				{
					list.Add(v);
				}
			}
			return list.ToArray();
		}

		public static string Base64UrlEncode(byte[] bytes) { return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }

		public static string Base64UrlEncodeString(string text) { return Base64UrlEncode(Encoding.UTF8.GetBytes(text)); }

		public static DateTime Now() { return DateTime.Now; }

		public static DateTime AddSeconds(DateTime time, int seconds) { return time.AddSeconds(seconds); }

		/// <summary>-1, 0 or 1 as the first time is before, at or after the second.</summary>
		public static int Compare(DateTime a, DateTime b) { return Math.Sign(a.CompareTo(b)); }

		public static bool IsAfter(DateTime a, DateTime b) { return a > b; }

		public static bool IsBefore(DateTime a, DateTime b) { return a < b; }

		/// <summary>The operating system's name, as the OAuth browser launch tells Windows, Mac and Linux apart.</summary>
		public static string GetOSName()
		{
			if (OperatingSystem.IsWindows())
			{
				return "Windows";
			}
			return OperatingSystem.IsMacOS() ? "Mac" : "Linux";
		}
	
		/// <summary>A JSON string token's value: its quotes taken off when asked (and when it has them) and its escapes decoded;
		/// the JSON readers give a string value so unless they keep raw values.</summary>
		public static string cX(string token, bool unquote)
		{
			if (token != null && unquote && token.Length >= 2 && token[0] == '"' && token[token.Length - 1] == '"')
			{
				token = token.Substring(1, token.Length - 2);
			}
			return oh(token);
		}

		public static string Unescape(string token, bool unquote) { return cX(token, unquote); }

		/// <summary>Whether two names (paths) are the same, in any case when asked.</summary>
		public static bool os(string a, string b, bool ignoreCase) { return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }

		public static string EscapeJson(string text, bool asciiOnly) { return ce(text, asciiOnly); }

		/// <summary>The texts joined by the separator, empty ones left out when asked (Join's order of arguments).</summary>
		public static string oa(string separator, string[] values, bool skipEmpty) { return Join(separator, values, skipEmpty); }

		/// <summary>Whether a path is absolute (a relative log file or library is taken from the working folder).</summary>
		public static bool gA(string path) { return !string.IsNullOrEmpty(path) && Path.IsPathRooted(path); }

		/// <summary>The folder part of an archive entry's path ("" for an entry at the root; "META-INF" for
		/// "META-INF/MANIFEST.MF"), as the profile reader tells its root scripts from its signature files.</summary>
		public static string gh(string path)
		{
			if (path == null)
			{
				return null;
			}
			int slash = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
			return slash < 0 ? "" : path.Substring(0, slash);
		}

		/// <summary>The file name of a path (a profile's file name, whose extension the caller takes off).</summary>
		public static string v(string path) { return path == null ? null : Path.GetFileName(path.Replace('\\', '/')); }

		/// <summary>The text without its padding (Firebird's system tables give their names in space-padded CHAR columns).</summary>
		public static string oe(string text) { return text == null ? null : text.Trim(); }

		/// <summary>The text without its leading blanks (LTRIM).</summary>
		public static string oD(string text) { return text == null ? null : text.TrimStart(); }

		/// <summary>Waits on the lock's monitor (taking the lock, as c) for the time given, in milliseconds.</summary>
		public static bool Wait(object monitor, int milliseconds, bool exitContext) { c(monitor, milliseconds); return true; }

		/// <summary>Whether the name is one of the names, in any case (a user among the users a script allows).</summary>
		public static bool cD(string name, string[] names) { return names != null && ContainsIgnoreCase(names, name); }

		/// <summary>The texts as a list.</summary>
		public static ItemList<string> oz(string[] values) { return values == null ? null : new ItemList<string>(values); }

		/// <summary>A value as text (null for none).</summary>
		public static string gl(object value) { return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture); }

		/// <summary>The keys of a table read one by one (GetKeyEnumerator's other names: the alias keyword's aliases, the batch
		/// operations by statement type, the markup parser's name table).</summary>
		public static ItemEnumerator QY<K, V>(TypedHashtable<K, V> table) { return GetKeyEnumerator(table); }

		public static ItemEnumerator QT<K, V>(TypedHashtable<K, V> table) { return GetKeyEnumerator(table); }

		public static ItemEnumerator QI(System.Collections.Hashtable table) { return new CollectionReader(table.Keys); }

		/// <summary>Waits on the lock's monitor (the lock file's retry), as Wait.</summary>
		public static bool G(object monitor, int milliseconds, bool exitContext) { return Wait(monitor, milliseconds, exitContext); }

		/// <summary>Whether the rest of a text from an offset equals the rest of another from its offset, in any case (a parameter
		/// name with or without its marker against a procedure parameter's name).</summary>
		public static bool e(string text, int offset, string other, int otherOffset)
		{
			if (text == null || other == null || offset > text.Length || otherOffset > other.Length)
			{
				return false;
			}
			return string.Compare(text, offset, other, otherOffset, System.Math.Max(text.Length - offset, other.Length - otherOffset), StringComparison.OrdinalIgnoreCase) == 0;
		}

		public static bool EqualsFrom(string text, int offset, string other, int otherOffset) { return e(text, offset, other, otherOffset); }

		/// <summary>The text of a file in the named encoding.</summary>
		public static string u(string path, string encoding) { return File.ReadAllText(path, Encoding.GetEncoding(encoding)); }

		/// <summary>Writes a text to a file, after what it holds when asked (the recorded HTTP exchanges of a test file).</summary>
		public static void u(string text, string path, bool append)
		{
			if (append)
			{
				File.AppendAllText(path, text);
			}
			else
			{
				File.WriteAllText(path, text);
			}
		}

		/// <summary>The stack trace of an error for a log line ("" for none).</summary>
		public static string GetStackTrace(Exception ex) { return ex == null ? "" : ex.StackTrace ?? ""; }

		/// <summary>A text split on a separator, each part trimmed when asked (a comma-separated list, an attribute name and its
		/// index after '#'), as SQ does for commas.</summary>
		public static string[] SplitByString(string text, bool trim, string separator)
		{
			string[] parts = (text ?? "").Split(new string[] { separator }, StringSplitOptions.None);
			if (trim)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim();
				}
			}
			return parts;
		}

		public static string[] SplitBy(string text, bool trim, char separator) { return SplitByString(text, trim, separator.ToString()); }

		public static string TrimText(string text) { return text == null ? null : text.Trim(); }

		public static string GetFileName(string path) { return path == null ? null : Path.GetFileName(path); }

		/// <summary>The files of a folder that match a wildcard pattern (the log's backups), none when the folder is missing.</summary>
		public static string[] ListFiles(string folder, string pattern)
		{
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
			{
				return null;
			}
			return Directory.GetFiles(folder, pattern);
		}

		/// <summary>A text escaped for XML (&amp;, &lt;, &gt;, quotes): the XML writers' attribute values and text.</summary>
		public static string oo(string text) { return text == null ? null : System.Security.SecurityElement.Escape(text); }

		/// <summary>The files of a folder that match a wildcard pattern, none (an empty list) when the folder is missing (the
		/// folder of the provider's assemblies is found by its *.dll files).</summary>
		public static string[] P(string folder, string pattern) { return ListFiles(folder, pattern) ?? new string[0]; }

		/// <summary>A random token: a random 64-bit value in 16 hexadecimal digits (from a cryptographic source); five
		/// of them make a PKCE code verifier (43 to 128 unreserved characters), one an OAuth 1.0 nonce (Y).</summary>
		public static string RandomToken()
		{
			byte[] bytes = System.Security.Cryptography.RandomNumberGenerator.GetBytes(8);
			return BitConverter.ToUInt64(bytes, 0).ToString("x16", CultureInfo.InvariantCulture);
		}

		public static string Y() { return RandomToken(); }
}
}

namespace SqlFunctions
{
	internal partial class StringHelper
	{
		/// <summary>The text from start up to (not including) end, both kept within the text (a name cut to a length).</summary>
		internal static string SafeSubstring(string s, int start, int end)
		{
			if (s == null)
			{
				return null;
			}
			start = System.Math.Max(0, System.Math.Min(start, s.Length));
			end = System.Math.Max(start, System.Math.Min(end, s.Length));
			return s.Substring(start, end - start);
		}
	}
}

namespace EvdeFen.Sql
{
	// The statements as the drivers' strategies build them by hand, with no dialect (the builder's default writing).
	public partial class SqlInsertStatement
	{
		public SqlInsertStatement() : this((Dialect)null) { }
	}

	public partial class SqlUpdateStatement
	{
		public SqlUpdateStatement() : this((Dialect)null) { }
	}

	public partial class SqlDeleteStatement
	{
		public SqlDeleteStatement() : this((Dialect)null) { }
	}

	public partial class SqlSelectStatement
	{
		public SqlSelectStatement() : this((Dialect)null) { }
	}
}
