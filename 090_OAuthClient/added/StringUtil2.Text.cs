using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>Encoding, array, exception and file helpers of StringUtil2.</summary>
	public static partial class StringUtil2
	{
		// Text and bytes.
		public static byte[] uC(string s, string charset) { return Encoding.GetEncoding(jw(charset)).GetBytes(s ?? ""); }
		public static byte[] wk(string s) { return Encoding.UTF8.GetBytes(s ?? ""); }
		public static byte[] toBytes(string s) { return wk(s); }
		public static string uy(byte[] data, string charset) { return Encoding.GetEncoding(jw(charset)).GetString(data); }
		public static string EJ(byte[] data, int offset, int count, string charset) { return Encoding.GetEncoding(jw(charset)).GetString(data, offset, count); }
		public static string JS(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }
		public static string Ez(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }
		public static string BytesToString(byte[] data) { return wq(data); }

		/// <summary>The bytes of all arrays, one after the other.</summary>
		public static byte[] ck(byte[][] parts)
		{
			MemoryStream stream = new MemoryStream();
			foreach (byte[] part in parts)
			{
				stream.Write(part, 0, part.Length);
			}
			return stream.ToArray();
		}

		public static string EL(byte[] data) { return Convert.ToBase64String(data); }
		public static string Base64Encode(string s) { return Convert.ToBase64String(wk(s)); }
		public static string EncodeBase64(string s) { return Base64Encode(s); }
		public static string Base64EncodeString(string s) { return Base64Encode(s); }
		public static string EncodeStringToBase64(string s) { return Base64Encode(s); }
		public static string Ef(string s) { return s == null ? null : Convert.ToBase64String(wk(s)); }
		public static byte[] EZ(string s) { return Convert.FromBase64String(s); }
		public static string Base64Decode(string s) { return wq(Convert.FromBase64String(s)); }
		public static string DecodeBase64(string s) { return Base64Decode(s); }

		/// <summary>Percent-encodes a text for a URL.</summary>
		public static string Tq(string s) { return s == null ? "" : Uri.EscapeDataString(s); }
		public static string TZ(string s) { return Tq(s); }
		public static string UrlEncode(string s) { return Tq(s); }
		/// <summary>Percent-encodes a text; without encodeSlash, '/' stays as it is.</summary>
		public static string Lu(string s, bool encodeSlash)
		{
			string encoded = Tq(s);
			return encodeSlash ? encoded : encoded.Replace("%2F", "/");
		}
		public static string UrlDecode(string s) { return Tx(s); }

		/// <summary>Escapes the characters that XML text and attributes may not hold.</summary>
		public static string EE(string s) { return s == null ? null : System.Security.SecurityElement.Escape(s); }
		public static string xmlEncode(string s) { return EE(s); }

		public static string Format(string format, params string[] values) { return ut(format, values); }
		public static string ui(string format, string value) { return ut(format, new string[] { value }); }
		public static string FormatWith(string format, string value) { return ui(format, value); }
		public static string FormatString(string format, string value) { return ui(format, value); }

		public static string Lx(string separator, string[] values) { return string.Join(separator, values); }
		public static string Tj(long value) { return value.ToString(CultureInfo.InvariantCulture); }
		public static string IntToString(int value) { return TE(value); }

		public static bool EA(string s, string suffix, bool ignoreCase)
		{
			if (s == null || suffix == null)
			{
				return false;
			}
			return s.EndsWith(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		/// <summary>Compares the rest of a from index ai with the rest of b from index bi, ignoring case.</summary>
		public static bool S(string a, int ai, string b, int bi)
		{
			if (a == null || b == null || a.Length - ai != b.Length - bi)
			{
				return false;
			}
			return string.Compare(a, ai, b, bi, a.Length - ai, StringComparison.OrdinalIgnoreCase) == 0;
		}

		public static bool IsEmpty(string s) { return string.IsNullOrEmpty(s); }
		public static bool IsEqual(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }
		public static bool AreEqual(string a, string b) { return IsEqual(a, b); }
		public static bool SameText(string a, string b) { return kC(a, b); }
		public static bool kB(string s, bool defaultValue) { return kd(s, defaultValue); }
		public static bool ParseBoolean(string s, bool defaultValue) { return kd(s, defaultValue); }
		public static bool ToBoolean(string s, bool defaultValue) { return kd(s, defaultValue); }
		public static bool getBooleanSafe(string s, bool defaultValue) { return kd(s, defaultValue); }
		public static string IfNullOrEmpty(string s, string defaultValue) { return kq(s, defaultValue); }
		public static string nvl(string s, string defaultValue) { return kq(s, defaultValue); }

		/// <summary>True when the text is a whole number.</summary>
		public static bool Ij(string s)
		{
			long value;
			return s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}
		public static bool IsInteger(string s) { return Ij(s); }
		public static bool IsDigits(string s) { return !string.IsNullOrEmpty(s) && s.All(char.IsDigit); }
		public static bool IsDigit(string s) { return IsDigits(s); }
		public static bool IsNumeric(string s)
		{
			double value;
			return s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		// Splitting and searching arrays.
		/// <summary>Splits on a character; with trim, parts are trimmed and empty ones dropped.</summary>
		public static string[] EK(string s, bool trim, char separator) { return EY(s, trim, separator.ToString()); }
		public static string[] SplitTrimmed(string s, bool trim, char separator) { return EK(s, trim, separator); }
		public static string[] SplitTrimmed(string s, bool trim, string separators) { return EY(s, trim, separators); }
		public static string[] SplitPath(string s, bool trim, char separator) { return EK(s, trim, separator); }
		public static string[] SplitTokens(string s, bool trim, string separators) { return EY(s, trim, separators); }
		public static string[] SplitBy(string s, bool trim, string separators) { return EY(s, trim, separators); }
		public static string[] SplitList(string s, string separators) { return EY(s, true, separators); }

		public static string uB(string s, char c) { return s == null ? null : s.TrimStart(c); }

		public static int kA(string[] values, string value) { return values == null ? -1 : Array.IndexOf(values, value); }
		public static bool ki(string[] values, string value) { return kA(values, value) >= 0; }
		/// <summary>True when the array holds the value.</summary>
		public static bool ET(string[] values, string value, bool ignoreCase)
		{
			if (values == null)
			{
				return false;
			}
			foreach (string v in values)
			{
				if (ignoreCase ? kC(v, value) : string.Equals(v, value, StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}
		public static bool ArrayContains(string[] values, string value, bool ignoreCase) { return ET(values, value, ignoreCase); }
		public static bool ContainsIgnoreCase(string[] values, string value) { return ET(values, value, true); }

		/// <summary>Matches a text against a pattern where * stands for any run and ? for one character.</summary>
		public static bool JB(string pattern, string s, bool ignoreCase)
		{
			if (pattern == null || s == null)
			{
				return false;
			}
			string regex = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return Regex.IsMatch(s, regex, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
		}
		public static bool MatchesWildcard(string pattern, string s) { return JB(pattern, s, true); }
		public static bool WildcardMatch(string pattern, string s) { return JB(pattern, s, true); }
		public static bool HasWildcard(string s) { return s != null && (s.IndexOf('*') >= 0 || s.IndexOf('?') >= 0); }

		/// <summary>Every occurrence of a text replaced (its callers, PathResolver, UriParser and SchemaIni, give separators and "." as plain texts).</summary>
		public static string ReplaceAll(string s, string text, string replacement) { return s == null ? null : s.Replace(text, replacement); }
		public static string RegexReplace(string s, string pattern, string replacement) { return s == null ? null : Regex.Replace(s, pattern, replacement); }
		public static string ReplaceString(string s, string oldValue, string newValue) { return JE(s, oldValue, newValue); }

		/// <summary>The keys of a table, to read one by one.</summary>
		public static AttributeEnumerator jd(Hashtable table) { return new AttributeEnumerator(table.Keys); }

		// Exceptions.
		/// <summary>The exception, or the first of its inner exceptions, that is of the type; null when none is.</summary>
		public static Exception Ed(Exception e, Type type)
		{
			for (Exception x = e; x != null; x = x.InnerException)
			{
				if (type.IsInstanceOfType(x))
				{
					return x;
				}
			}
			return null;
		}
		public static bool Em(Exception e, Type type) { return Ed(e, type) != null; }
		public static bool IsExceptionOfType(Exception e, Type type) { return Em(e, type); }
		public static string GetExceptionMessage(Exception e) { return wZ(e); }
		public static string GetExceptionDetails(Exception e) { return wZ(e); }
		public static string GetErrorDetails(Exception e) { return wZ(e); }
		public static string Ic(Exception e) { return wZ(e); }
		public static string getMessage(Exception e) { return wZ(e); }

		// Items.
		/// <summary>Sets the attribute when the value is not empty.</summary>
		public static void CopyAttr(MIRORELItem item, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				item.SetAttr(name, value);
			}
		}
		public static void CopyAttributes(MIRORELItem source, MIRORELItem target, bool overwrite) { Ji(source, target, overwrite); }
		public static void CopyItem(MIRORELItem source, MIRORELItem target, bool overwrite) { Ji(source, target, overwrite); }

		// Files and paths.
		public static string GetTempPath() { return Path.GetTempPath(); }
		public static string GetTempFolder() { return Path.GetTempPath(); }
		public static bool FileExists(string path) { return File.Exists(path); }
		public static bool Exists(string path) { return File.Exists(path) || Directory.Exists(path); }
		public static bool DirectoryExists(string path) { return Directory.Exists(path); }
		public static bool IsDirectory(string path) { return Directory.Exists(path); }
		public static void DeleteFile(string path)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		public static bool ch(string path) { bool had = File.Exists(path); DeleteFile(path); return had; }
		public static void DeleteDirectory(string path)
		{
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
		}
		public static string GetFileName(string path) { return Path.GetFileName(path); }
		public static string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }
		public static string GetFileNameWithoutExtension(string path) { return Path.GetFileNameWithoutExtension(path); }
		public static string GetBaseFilename(string path) { return Path.GetFileNameWithoutExtension(path); }
		public static string cn(string path) { return Path.GetExtension(path); }
		public static string GetExtension(string path) { return Path.GetExtension(path); }
		public static string GetFileExtension(string path) { return Path.GetExtension(path); }
		public static string CombinePaths(string path, string name) { return V(path, name); }
		public static string NewGuid() { return q(); }
		public static string NewUuid() { return q(); }
		public static string NewUniqueName() { return q(); }
	}
}
