using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace OAuthClient
{
	/// <summary>More of StringUtil2: the names that further callers use.</summary>
	public static partial class StringUtil2
	{
		public static bool isNullOrEmpty(string s) { return string.IsNullOrEmpty(s); }
		public static bool equals(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }
		public static bool nullSafeEquals(string a, string b, bool ignoreCase) { return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }
		public static string nq(string s) { return s == null ? null : s.ToLowerInvariant(); }
		public static string ToLowerKey(string s) { return nq(s); }
		public static string GetName(object formatter) { return Iq(formatter); }

		public static string format(string format, params string[] values) { return ut(format, values); }
		public static string longToString(long value) { return Tj(value); }
		public static long longValueOf(string s, long defaultValue)
		{
			long value;
			if (s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return defaultValue;
		}
		public static int getNumberSafe(string s, int defaultValue) { return kW(s, defaultValue); }
		public static string getStackTrace(Exception e) { return e == null ? "" : e.ToString(); }

		public static string GetString(byte[] data, string charset) { return uy(data, charset); }
		public static string ToBase64String(byte[] data) { return Convert.ToBase64String(data); }
		public static string ToBase64(byte[] data) { return Convert.ToBase64String(data); }
		public static string ToBase64(string s) { return Base64Encode(s); }
		public static byte[] FromBase64String(string s) { return Convert.FromBase64String(s); }
		public static string byteArrayToHex(byte[] data) { return Convert.ToHexString(data).ToLowerInvariant(); }
		public static string XmlEncode(string s) { return EE(s); }
		public static string XmlDecode(string s)
		{
			return EU(s);
		}

		/// <summary>A text as a JSON string literal, quotes included.</summary>
		public static string Ew(string s)
		{
			if (s == null)
			{
				return "null";
			}
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
				}
			}
			return sb.Append('"').ToString();
		}

		public static string[] splitStringByDelimiter(string s, string separator) { return LN(s, separator); }
		public static string[] ConvertToStringArray(string s, bool trim, string separators) { return EY(s, trim, separators); }
		public static string[] ConvertToStringArray(string s, string separators) { return EY(s, true, separators); }

		/// <summary>The files of a folder whose names match the pattern.</summary>
		public static string[] P(string folder, string pattern) { return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern) : new string[0]; }
		public static void cd(string folder) { Directory.CreateDirectory(folder); }
		/// <summary>The name of a file without folder and extension, as a table name.</summary>
		public static string cw(string path) { return Path.GetFileNameWithoutExtension(path); }

		/// <summary>Adds the values to the list.</summary>
		public static void um<T>(ItemList<T> list, T[] values) { list.AddRange(values); }
		public static void AddAll<T>(ItemList<T> list, T[] values) { list.AddRange(values); }

		public static AttributeEnumerator jc<K, V>(VariableDictionary<K, V> map) { return map.W(); }
		public static AttributeEnumerator GetKeys<K, V>(VariableDictionary<K, V> map) { return map.W(); }
		/// <summary>The keys of the dictionary, to read in a foreach.</summary>
		public static IEnumerable<string> cj<V>(VariableDictionary<string, V> map)
		{
			List<string> keys = new List<string>();
			for (AttributeEnumerator e = map.W(); e.nwb();)
			{
				keys.Add((string)e.nwm());
			}
			return keys;
		}

		/// <summary>True when HTTP requests use the platform's own client: on Google App Engine (V, IsGae).</summary>
		public static bool UseNative() { return V(); }
		/// <summary>True when running on Google App Engine.</summary>
		public static bool IsGae() { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAE_APPLICATION")); }
		public static string GetPlatform() { return RuntimeInformation.FrameworkDescription; }
	}
}
