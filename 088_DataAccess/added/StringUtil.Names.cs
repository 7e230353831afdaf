using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// StringUtil's helpers under the short names that their callers use (the readable twins are 087's
	/// StringUtil2 in EvdeFen.Sql/connect/StringUtil2.TextAndPaths.cs): the scheme of a location (in: "file", "http"; 087's Qe), a
	/// location as a full path (ie; 087's QB), a path taken from the application's folder when relative (as(path, isFile);
	/// 087's QD), a folder made (U), a SQL LIKE pattern as the glob that WildcardMatcher reads (aG, GetValueAsPattern; 087's
	/// gc), the error or inner error of a type (aG(error, type): the retry causes), URL decoding (ad, Decode) and encoding
	/// (Encode: the OAuth state), UTF-8 text and bytes (sx: the key and secret of the OAuth decoding), Base64 (the
	/// Base64* names), hexadecimal (Ms: the LSN and type texts of CDC), a comma list split and
	/// trimmed (YI), a file's last write in Unix milliseconds (M(path): the token store's lock), its deletion (x(path)), its
	/// text ("" when missing: q, ReadFile), the platform's name (M()), list and array copies (ML, MO, Yo), a regular
	/// expression replaced (CL, ReplaceAll), a value as text (as(value)), a formatter's name in its documentation (Id(formatter),
	/// iH), a name matched with a wildcard pattern of '*' and '?' (aj: the metadata filters, the certificate rules, the XML
	/// wildcard paths), a wait on a lock's monitor (S(monitor, milliseconds, exitContext): the token stores' lock file retry;
	/// 087's StringUtil2.Wait), the position of a name among names in any case (Is: the QueryFullMetadata option), the
	/// PKCE verifier's random pieces (RandomString: ten letters or digits, as the fixed verifier is five times ten
	/// characters), and the readable names.
	/// </summary>
	internal static partial class StringUtil
	{
		public static string @as(object value) { return AsString(value); }

		public static string @as(string path, bool isFile)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			string full = Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
			return isFile ? full : full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		/// <summary>The scheme of a location ("file", "http", "https", ...), "" for a plain path.</summary>
		public static string @in(string location)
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

		/// <summary>A location as a full path: environment variables and a leading "~" (the user's folder) expanded; a URL stays.</summary>
		public static string ie(string location)
		{
			if (string.IsNullOrEmpty(location) || location.IndexOf("://", StringComparison.Ordinal) > 1)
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

		public static void U(string folder) { Directory.CreateDirectory(folder); }

		/// <summary>A SQL LIKE pattern as a glob: % any run of characters, _ one character; the glob's own characters escaped.</summary>
		public static string aG(string like)
		{
			if (like == null)
			{
				return null;
			}
			StringBuilder glob = new StringBuilder(like.Length);
			foreach (char c in like)
			{
				switch (c)
				{
				case '%':
					glob.Append('*');
					break;
				case '_':
					glob.Append('?');
					break;
				case '*':
				case '?':
				case '[':
				case '\\':
					glob.Append('\\').Append(c);
					break;
				default:
					glob.Append(c);
					break;
				}
			}
			return glob.ToString();
		}

		public static string GetValueAsPattern(string like) { return aG(like); }

		/// <summary>The error itself or its first inner error of the type; null for none.</summary>
		public static Exception aG(Exception error, Type type) { return SqlFunctions.StringUtil2.QW(error, type); }

		public static string ad(string text) { return UrlDecode(text); }

		public static string Decode(string text) { return UrlDecode(text); }

		public static string Encode(string text) { return UrlEncode(text); }

		public static byte[] sx(string text) { return text == null ? null : Encoding.UTF8.GetBytes(text); }

		public static string sx(byte[] bytes) { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }

		public static byte[] Base64DecodeBytes(string base64) { return StringUtil2.FromBase64(base64); }

		public static string Base64DecodeString(string base64) { return DecodeBase64(base64); }

		public static string Base64EncodeBytes(byte[] bytes) { return EncodeBase64(bytes); }

		public static string Base64EncodeString(string text) { return EncodeBase64(text); }

		public static string BytesToString(byte[] bytes) { return StringUtil2.FromBytes(bytes); }

		public static string Ms(byte[] bytes) { return ToHexString(bytes); }

		/// <summary>The items of a comma list, each trimmed when asked; none for no text.</summary>
		public static string[] YI(string text, bool trim) { return string.IsNullOrEmpty(text) ? new string[0] : SqlFunctions.StringUtil2.SQ(text, trim); }

		/// <summary>When the file was last written, in Unix milliseconds; 0 for no file.</summary>
		public static long M(string path)
		{
			return File.Exists(path) ? new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;
		}

		public static string M() { return GetPlatformName(); }

		public static void x(string path)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>The text of a file in the character set (UTF-8 when none is named), "" when there is no file.</summary>
		public static string q(string charset, string path)
		{
			if (!File.Exists(path))
			{
				return "";
			}
			return File.ReadAllText(path, string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset));
		}

		public static string ReadFile(string path, string charset) { return q(charset, path); }

		public static ItemList2<string> MO(string[] items)
		{
			ItemList2<string> list = new ItemList2<string>();
			Yo<string>(list, items);
			return list;
		}

		public static void Yo<T>(System.Collections.Generic.ICollection<T> list, T[] items)
		{
			for (int index = 0; items != null && index < items.Length; index++)
			{
				list.Add(items[index]);
			}
		}

		/// <summary>Waits on the monitor of the lock (taking it) for the time given, in milliseconds.</summary>
		public static bool S(object monitor, int milliseconds, bool exitContext) { SqlFunctions.StringUtil2.c(monitor, milliseconds); return true; }

		public static int Is(string[] names, string name)
		{
			for (int index = 0; names != null && index < names.Length; index++)
			{
				if (EqualsIgnoreCase(names[index], name))
				{
					return index;
				}
			}
			return -1;
		}

		public static string Join(string separator, string[] values) { return Ya(separator, values); }

		/// <summary>Whether the rest of a from ao equals the rest of b from bo, in any case ("@id" from 1 and "id").</summary>
		public static bool RegionMatches(string a, int ao, string b, int bo) { return C(a, ao, b, bo); }

		/// <summary>Whether length characters of a from ao equal those of b from bo.</summary>
		public static bool RegionMatches(string a, int ao, string b, int bo, int length)
		{
			return ao >= 0 && bo >= 0 && ao + length <= a.Length && bo + length <= b.Length && string.CompareOrdinal(a, ao, b, bo, length) == 0;
		}

		public static string RandomString()
		{
			const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			char[] text = new char[10];
			for (int index = 0; index < text.Length; index++)
			{
				text[index] = characters[System.Security.Cryptography.RandomNumberGenerator.GetInt32(characters.Length)];
			}
			return new string(text);
		}

		/// <summary>The stack trace of an error (RowWriterBase's failure message): GetStackTrace.</summary>
		public static string sn(Exception error) { return GetStackTrace(error); }

		/// <summary>A new instance of a type (a cache handler named by its type).</summary>
		public static object iJ(Type type) { return Activator.CreateInstance(type); }

		/// <summary>Whether length characters of a from ao equal those of b from bo in any case (the "GMT" of a time zone).</summary>
		public static bool f(string a, int ao, string b, int bo, int length) { return SqlFunctions.StringUtil2.P(a, ao, b, bo, length); }

		public static string CL(string text, string pattern, string replacement) { return RegexReplace(text, pattern, replacement); }

		public static string ReplaceAll(string text, string pattern, string replacement) { return RegexReplace(text, pattern, replacement); }
	}
}
