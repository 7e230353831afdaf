using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The string helpers that the callers reach under StringUtil (names as the callers use them).
	/// </summary>
	internal static partial class StringUtil
	{
		public static bool IsNullOrEmpty(string a) { return a == null || a.Length == 0; }

		/// <summary>XML text with its entity and character references (&amp;lt; &amp;#65; &amp;#x41; ...) replaced by the characters.</summary>
		public static string aU(string a)
		{
			if (a == null || a.IndexOf('&') < 0)
			{
				return a;
			}
			StringBuilder sb = new StringBuilder(a.Length);
			for (int i = 0; i < a.Length; i++)
			{
				int end = a[i] == '&' ? a.IndexOf(';', i + 1) : -1;
				if (end < 0)
				{
					sb.Append(a[i]);
					continue;
				}
				string name = a.Substring(i + 1, end - i - 1);
				string text = null;
				switch (name)
				{
					case "lt": text = "<"; break;
					case "gt": text = ">"; break;
					case "amp": text = "&"; break;
					case "quot": text = "\""; break;
					case "apos": text = "'"; break;
					default:
						int code;
						if (name.StartsWith("#x", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						{
							text = char.ConvertFromUtf32(code);
						}
						else if (name.StartsWith("#", StringComparison.Ordinal) && int.TryParse(name.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
						{
							text = char.ConvertFromUtf32(code);
						}
						break;
				}
				if (text == null)
				{
					sb.Append(a[i]);
					continue;
				}
				sb.Append(text);
				i = end;
			}
			return sb.ToString();
		}

		/// <summary>The values joined with the separator (a null value counts as empty).</summary>
		public static string Ya(string separator, string[] values) { return values == null ? "" : string.Join(separator, values); }

		/// <summary>The items of a collection of texts as an array, in the collection's order.</summary>
		public static string[] ML(System.Collections.Generic.ICollection<string> items)
		{
			string[] array = new string[items.Count];
			items.CopyTo(array, 0);
			return array;
		}

		public static bool EqualsIgnoreCase(string a, string b) { return a == null ? b == null : string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool Iq(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool IL(string a, string b) { return EqualsIgnoreCase(a, b); }
		public static bool Gd(string a, string b) { return EqualsIgnoreCase(a, b); }

		/// <summary>Ordinal comparison of two names, as a sort order.</summary>
		public static int IZ(string a, string b) { return string.CompareOrdinal(a, b); }

		/// <summary>Whether the rest of a from index ao equals the rest of b from index bo, ignoring case.</summary>
		public static bool C(string a, int ao, string b, int bo) { return string.Equals(a.Substring(ao), b.Substring(bo), StringComparison.OrdinalIgnoreCase); }

		public static bool Im(string[] a, string b) { return a != null && Array.Exists(a, x => EqualsIgnoreCase(x, b)); }
		public static bool Contains(string[] a, string b) { return Im(a, b); }

		/// <summary>Identifier to lower case (unquoted names, option keys).</summary>
		public static string av(string a) { return a == null ? null : a.ToLowerInvariant(); }
		public static string aw(string a) { return a == null ? null : a.ToLowerInvariant(); }
		/// <summary>Text to upper case, for case-free comparisons.</summary>
		public static string ax(string a) { return a == null ? null : a.ToUpperInvariant(); }

		/// <summary>The key under which a connection option is looked up and the one under which it is stored: the same compact lower-case name.</summary>
		public static string ToLookupKey(string a) { return aw(a); }
		public static string ToOptionName(string a) { return aw(a); }

		public static string aB(string a) { return a == null ? "" : a; }
		public static string II(string a, string b) { return IsNullOrEmpty(a) ? b : a; }
		public static string CH(string a, string b, string c) { return a.Replace(b, c); }

		public static string Format(string a, params object[] b) { return string.Format(CultureInfo.InvariantCulture, a, b); }
		public static string YR(string a, params object[] b) { return Format(a, b); }

		public static string sw(Exception a) { return a == null ? "" : a.Message; }

		public static string ay(int a) { return a.ToString(CultureInfo.InvariantCulture); }
		public static string aJ(double a) { return a == Math.Floor(a) && Math.Abs(a) < 1e15 ? ((long) a).ToString(CultureInfo.InvariantCulture) : a.ToString("R", CultureInfo.InvariantCulture); }

		public static int Kh(string a, int b)
		{
			int result;
			return a != null && int.TryParse(a.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : b;
		}

		public static int aM(string a) { return int.Parse(a.Trim(), CultureInfo.InvariantCulture); }

		/// <summary>Whether the text is made of digits only.</summary>
		public static bool aH(string a)
		{
			if (IsNullOrEmpty(a)) return false;
			foreach (char c in a) if (!char.IsDigit(c)) return false;
			return true;
		}

		public static double Kq(string a, double b)
		{
			// The default for no text only: unreadable text throws, as JSON_SUM ("is not a numeric") and ParameterNode catch it.
			return string.IsNullOrEmpty(a) ? b : double.Parse(a.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static double Kp(object a, double b)
		{
			if (a == null) return b;
			if (a is string) return Kq((string) a, b);
			try { return Convert.ToDouble(a, CultureInfo.InvariantCulture); } catch (Exception) { return b; }
		}

		public static bool ToBoolean(string a, bool b)
		{
			if (a == null) return b;
			a = a.Trim();
			if (EqualsIgnoreCase(a, "true") || a == "1") return true;
			if (EqualsIgnoreCase(a, "false") || a == "0") return false;
			return b;
		}

		/// <summary>A value read as a boolean; text that is neither a boolean nor a number throws FormatException.</summary>
		public static bool Id(object a, bool b)
		{
			if (a == null) return b;
			if (a is bool) return (bool) a;
			string s = a as string;
			if (s == null) return Convert.ToDouble(a, CultureInfo.InvariantCulture) != 0;
			s = s.Trim();
			if (EqualsIgnoreCase(s, "true")) return true;
			if (EqualsIgnoreCase(s, "false")) return false;
			return double.Parse(s, CultureInfo.InvariantCulture) != 0;
		}

		public static string[] Split(string a, string b) { return a.Split(new string[] { b }, StringSplitOptions.None); }
		public static string[] Yd(string a, string b) { return Split(a, b); }

		/// <summary>Splits on a character; with b set the parts are trimmed.</summary>
		public static string[] CX(string a, bool b, char c)
		{
			string[] parts = a.Split(c);
			if (b) for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
			return parts;
		}

		public static bool IsLike(string a, string b)
		{
			return a != null && b != null && EvdeFen.Sql.SqlExecutor.Like(a, b);
		}

		public static byte[] sM(string a) { return Encoding.UTF8.GetBytes(a); }
		public static byte[] Yu(string a, string b) { return Encoding.GetEncoding(b).GetBytes(a); }
		public static string bf(byte[] a, int b, int c, string d) { return Encoding.GetEncoding(d).GetString(a, b, c); }

		/// <summary>The name under which a formatter or function is called: its class name in lower case. The formatters that
		/// report errors under it (Formatters.cs) keep their class names, which are their error codes.</summary>
		public static string iH(object a) { return a.GetType().Name.ToLowerInvariant(); }
		public static string GetFormatterName(object a) { return iH(a); }
		public static string GetFunctionName(object a) { return iH(a); }

		public static int ParseInt(string a, int b) { return Kh(a, b); }

		public static bool HJ(string a) { return Directory.Exists(a); }
		public static bool C(string a) { return Directory.Exists(a) || File.Exists(a); }
		public static string Hp(string a) { return Path.GetFullPath(a); }

		public static bool ParseBoolean(string a, bool b) { return ToBoolean(a, b); }

		/// <summary>A new GUID as text ("xxxxxxxx-xxxx-...").</summary>
		public static string S() { return Guid.NewGuid().ToString(); }

		public static string EncodeBase64(string a) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(a)); }
		public static string EncodeBase64(byte[] a) { return Convert.ToBase64String(a); }
		/// <summary>The UTF-8 text of Base64 data.</summary>
		public static string DecodeBase64(string a) { return Encoding.UTF8.GetString(Convert.FromBase64String(a)); }

		public static string Ha(string a) { return Path.GetDirectoryName(a); }
		public static string HR(string a) { return Path.GetPathRoot(a); }

		/// <summary>A CSV field: quoted, with quotes doubled, when it holds a comma, a quote or a line break.</summary>
		public static string EscapeCsv(string a)
		{
			if (a == null) return "";
			return a.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0 ? a : "\"" + a.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>HTML-escaped text; with b set, spaces become &amp;nbsp; too.</summary>
		public static string HtmlEncode(string a, bool b) { string r = System.Net.WebUtility.HtmlEncode(a); return b ? r.Replace(" ", "&nbsp;") : r; }
		public static string HtmlDecode(string a) { return System.Net.WebUtility.HtmlDecode(a); }

		/// <summary>JSON string content: quotes, backslashes and control characters escaped.</summary>
		public static string JsonEscape(string a)
		{
			if (a == null) return "";
			string quoted = System.Text.Json.JsonSerializer.Serialize(a, new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			return quoted.Substring(1, quoted.Length - 2);
		}

		/// <summary>A single-line JavaScript string literal's content (quotes, backslashes and line breaks escaped), in double quotes when b is set.</summary>
		public static string JsEscape(string a, bool b)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in a ?? "")
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: sb.Append(c); break;
				}
			}
			return b ? "\"" + sb + "\"" : sb.ToString();
		}

		public static string GetPlatformName() { return Environment.OSVersion.Platform.ToString(); }

		public static string a(string a) { return Path.GetFileName(a); }
		public static string HU(string a) { return Path.GetDirectoryName(Path.GetFullPath(a)); }
		public static void Hn(string a) { File.Delete(a); }

		/// <summary>The files of a directory that match a wildcard pattern, or null if the directory is missing.</summary>
		public static string[] C(string a, string b) { return Directory.Exists(a) ? Directory.GetFiles(a, b) : null; }

		/// <summary>Moves a file aside under its name with a time stamp before the extension ("app.log" to "app20260101120000.log").</summary>
		public static void n(string a)
		{
			if (!File.Exists(a)) return;
			string target = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(a)), Path.GetFileNameWithoutExtension(a) + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + Path.GetExtension(a));
			File.Move(a, target);
		}
	}
}
