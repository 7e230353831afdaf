using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	/// <summary>String helpers that the Connect driver's formatters and option readers call, from their callers.</summary>
	public static partial class StringUtil2
	{
		/// <summary>A size in bytes from its text: a number with an optional unit B, KB, MB or GB (1024 each), as a log's maximum
		/// file size holds it ("100MB", "10 MB"); none (0, no limit) for an empty text. As 090's StringUtil2.q reads it.</summary>
		public static long s(string size)
		{
			if (string.IsNullOrWhiteSpace(size))
			{
				return 0;
			}
			string text = size.Trim().ToUpperInvariant();
			long unit = 1;
			string[] units = { "KB", "MB", "GB", "B" };
			long[] factors = { 1024L, 1024L * 1024, 1024L * 1024 * 1024, 1 };
			for (int i = 0; i < units.Length; i++)
			{
				if (text.EndsWith(units[i], System.StringComparison.Ordinal))
				{
					unit = factors[i];
					text = text.Substring(0, text.Length - units[i].Length).Trim();
					break;
				}
			}
			return (long)(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture) * unit);
		}

		/// <summary>A number as the expression evaluator writes it: a whole number without decimals, another in its shortest
		/// round-trip form (as 090's copy of the evaluator, ExpressionText.FormatNumber).</summary>
		public static string FormatNumber(double number)
		{
			if (number == System.Math.Floor(number) && System.Math.Abs(number) < 1e15)
			{
				return ((long)number).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return number.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The text's UTF-8 bytes (the engine's text to bytes: log sizes, byte writers).</summary>
		public static byte[] GetBytes(string text)
		{
			return System.Text.Encoding.UTF8.GetBytes(text ?? "");
		}

		/// <summary>The text with every occurrence of a value replaced (ordinal); null stays null.</summary>
		public static string Replace(string text, string oldValue, string newValue)
		{
			return text == null || string.IsNullOrEmpty(oldValue) ? text : text.Replace(oldValue, newValue ?? "");
		}

		/// <summary>Adds each of the items to the list, in order (none when there are none).</summary>
		public static void SX(ItemList<string> list, string[] items)
		{
			if (items != null)
			{
				foreach (string item in items)
				{
					list.Add(item);
				}
			}
		}

		/// <summary>Deletes the file (e tells whether it exists).</summary>
		public static void gg(string path)
		{
			System.IO.File.Delete(path);
		}

		/// <summary>The text with every match of the regular expression replaced.</summary>
		public static string oI(string text, string pattern, string replacement)
		{
			return System.Text.RegularExpressions.Regex.Replace(text, pattern, replacement);
		}

		/// <summary>Whether the text matches a LIKE pattern as the metadata filters give it: % any text, _ one character,
		/// \ takes the next character as it is; case ignored. No text matches.</summary>
		public static bool Qu(string pattern, string text)
		{
			if (text == null || pattern == null)
			{
				return false;
			}
			System.Text.StringBuilder rx = new System.Text.StringBuilder("^");
			for (int i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				if (c == '\\' && i + 1 < pattern.Length)
				{
					rx.Append(System.Text.RegularExpressions.Regex.Escape(pattern[++i].ToString()));
				}
				else if (c == '%')
				{
					rx.Append(".*");
				}
				else if (c == '_')
				{
					rx.Append('.');
				}
				else
				{
					rx.Append(System.Text.RegularExpressions.Regex.Escape(c.ToString()));
				}
			}
			return System.Text.RegularExpressions.Regex.IsMatch(text, rx.Append('$').ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
		}

		/// <summary>A format with two values put in ({0}, {1}), as QG does with a list.</summary>
		public static string QG(string format, string first, string second)
		{
			return QG(format, new string[] { first, second });
		}

		/// <summary>A name in capitals, as the registries of the script operations key them (the import resolvers' name gY).</summary>
		public static string gY(string s)
		{
			return ToUpper(s);
		}

		// Names that the callers (cache, replication, metadata and binlog code) use for helpers of this class.
		public static bool AreEqual(string a, string b) { return EqualsIgnoreCase(a, b); }

		/// <summary>Whether the text begins with the prefix, with or without case; a null text or prefix does not.</summary>
		public static bool StartsWith(string s, string prefix, bool ignoreCase)
		{
			return s != null && prefix != null && s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool StartsWith(string s, string prefix) { return StartsWith(s, prefix, false); }


		public static bool MatchesIgnoreCase(string a, string b) { return EqualsIgnoreCase(a, b); }

		public static bool CaseSensitiveCompare(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }

		public static bool ContainsIgnoreCase(string s, string part) { return s != null && part != null && s.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0; }

		public static string[] SplitByChar(string s, bool trim, char separator) { return Split(s, trim, separator); }

		public static string[] SplitString(string s, bool trim, string separators) { return Split(s, trim, separators); }

		public static int ToInt32(string s, int defaultValue) { return z(s, defaultValue); }

		public static byte[] GetUtf8Bytes(string s) { return QJ(s); }

		public static string BytesToString(byte[] data) { return GetString(data); }

		public static string DecodeBytes(byte[] data, int offset, int count, string encoding) { return hT(data, offset, count, encoding); }

		/// <summary>The bytes as lower-case hexadecimal text.</summary>
		public static string ToHexString(byte[] data) { return data == null ? null : Encoding.ASCII.GetString(EncodeHex(data, true)); }

		public static string ToStringValue(object value) { return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture); }

		public static string ExceptionMessage(Exception ex) { return QA(ex); }

		public static bool FileExists(string path) { return !string.IsNullOrEmpty(path) && System.IO.File.Exists(path); }

		public static void DeleteFile(string path)
		{
			if (FileExists(path))
			{
				System.IO.File.Delete(path);
			}
		}

		/// <summary>The bytes as base64 text (an encrypted value as stored).</summary>
		public static string oY(byte[] data) { return ToBase64(data); }

		/// <summary>Bytes read as text in the named encoding.</summary>
		public static string QQ(byte[] data, string encoding) { return data == null ? null : hT(data, 0, data.Length, encoding); }

		/// <summary>Whether the error is of the type (or derives from it).</summary>
		public static bool QP(Exception ex, Type type) { return ex != null && type.IsInstanceOfType(ex); }

		public static bool cY(string a, string b) { return EqualsIgnoreCase(a, b); }

		/// <summary>Whether the list holds the value, whatever the case.</summary>
		public static bool cY(string[] values, string value) { return ck(values, value) > -1; }

		public static int ck(string[] values, string value) { return values == null ? -1 : IndexOfIgnoreCase(values, value); }

		public static string[] Sc(string s, char separator) { return Split(s, separator); }

		/// <summary>Whether s contains part (whatever the case when ignoreCase).</summary>
		public static bool Q(string s, string part, bool ignoreCase) { return s != null && part != null && s.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0; }

		public static string gT(bool value) { return value ? "true" : "false"; }

		public static bool cl(string a, string b) { return EqualsIgnoreCase(a, b); }

		public static bool co(string a, string b) { return EqualsIgnoreCase(a, b); }

		/// <summary>The items of a list as text, joined by the separator (empty texts left out when skipEmpty).</summary>
		public static string Join(System.Collections.IList items, string separator, bool skipEmpty)
		{
			string[] values = new string[items.Count];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = items[i] == null ? null : items[i].ToString();
			}
			return Join(separator, values, skipEmpty);
		}

		public static string LongToString(long value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>A Windows file time (100 ns since 1601) as a date; the fallback when the text is no number.</summary>
		public static DateValue ParseFileTime(string text, DateValue fallback)
		{
			long ticks;
			if (string.IsNullOrEmpty(text) || !long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
			{
				return fallback;
			}
			return new DateValue(ticks, true);
		}

		public static string EscapeRegex(string text)
		{
			return text == null ? null : Regex.Escape(text);
		}

		/// <summary>A JavaScript string literal body on one line (quotes, backslash and control characters escaped), in double quotes when asked.</summary>
		public static string cT(string value, bool padWithQuotes)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in value ?? "")
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\'': sb.Append("\\'"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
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
			return padWithQuotes ? "\"" + sb + "\"" : sb.ToString();
		}

		/// <summary>An option value without the quotes around it ('x' or "x").</summary>
		public static string og(string value)
		{
			if (value != null && value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
			{
				return value.Substring(1, value.Length - 2);
			}
			return value;
		}

		/// <summary>Splits a URL query (a=1&amp;b=2) into its decoded names and values; a pair without '=' gets an empty value.</summary>
		internal static void on(string query, ObjectList names, ObjectList values)
		{
			if (string.IsNullOrEmpty(query))
			{
				return;
			}
			foreach (string pair in query.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				names.Add(Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' ')));
				values.Add(eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' ')));
			}
		}

		/// <summary>A path with one kind of separator (the system's) and no trailing separator except at the root.</summary>
		public static string NormalizePath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			string p = path.Replace('\\', System.IO.Path.DirectorySeparatorChar).Replace('/', System.IO.Path.DirectorySeparatorChar);
			string root = System.IO.Path.GetPathRoot(p) ?? "";
			while (p.Length > root.Length && p.EndsWith(System.IO.Path.DirectorySeparatorChar))
			{
				p = p.Substring(0, p.Length - 1);
			}
			return p;
		}
		/// <summary>Hexadecimal characters of the bytes, as ASCII bytes (lower case when asked).</summary>
		public static byte[] ToHex(byte[] data, bool lower)
		{
			string hex = Convert.ToHexString(data ?? new byte[0]);
			return Encoding.ASCII.GetBytes(lower ? hex.ToLowerInvariant() : hex);
		}

		/// <summary>Bytes of ASCII text as the string a formatter returns.</summary>
		public static string ToOutputString(byte[] data)
		{
			return data == null ? null : Encoding.ASCII.GetString(data);
		}

		public static string ToBase64(byte[] data)
		{
			return data == null ? null : Convert.ToBase64String(data);
		}

		/// <summary>Binary data as text (base64).</summary>
		public static string oU(byte[] data)
		{
			return ToBase64(data);
		}

		/// <summary>Base64 text as bytes.</summary>
		public static byte[] oR(string text)
		{
			return text == null ? null : Convert.FromBase64String(text.Trim());
		}

		/// <summary>Hexadecimal characters (as bytes of text) as the bytes they spell.</summary>
		public static byte[] ok(byte[] hexText)
		{
			return hexText == null ? null : Convert.FromHexString(Encoding.ASCII.GetString(hexText).Trim());
		}

		/// <summary>A byte read in the culture; the default when the text is empty.</summary>
		public static byte m(string text, byte defaultValue, CultureInfo culture)
		{
			return string.IsNullOrEmpty(text) ? defaultValue : byte.Parse(text.Trim(), NumberStyles.Integer, culture ?? CultureInfo.InvariantCulture);
		}

		/// <summary>Whether length characters of text at offset equal those of other at otherOffset, in any case.</summary>
		public static bool P(string text, int offset, string other, int otherOffset, int length)
		{
			if (text == null || other == null || offset < 0 || otherOffset < 0 || offset + length > text.Length || otherOffset + length > other.Length)
			{
				return false;
			}
			return string.Compare(text, offset, other, otherOffset, length, StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>The local path of a file:// URI; any other path as it is.</summary>
		public static string w(string path)
		{
			if (path != null && path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				return new Uri(path).LocalPath;
			}
			return path;
		}
		/// <summary>The key under which a connection option is stored (upper case, as ConnectConnection looks them up).</summary>
		public static string NormalizeKey(string name)
		{
			return name == null ? null : name.ToUpperInvariant();
		}

		public static bool IsEmpty(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		/// <summary>The text, or the fallback when it is empty.</summary>
		public static string IfEmpty(string s, string fallback)
		{
			return ValueOrDefault(s, fallback);
		}

		/// <summary>The position of value in the array, in any case; -1 when it is not there.</summary>
		public static int IndexOfIgnoreCase(string[] array, string value)
		{
			for (int i = 0; array != null && i < array.Length; i++)
			{
				if (string.Equals(array[i], value, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		public static int IndexOf(string[] array, string value)
		{
			return array == null ? -1 : Array.IndexOf(array, value);
		}

		public static bool Contains(string[] array, string value)
		{
			return IndexOf(array, value) > -1;
		}

		/// <summary>Whether the exception or one of its inner exceptions is of the type.</summary>
		public static bool IsCausedBy(Exception e, Type type)
		{
			for (; e != null; e = e.InnerException)
			{
				if (type.IsInstanceOfType(e))
				{
					return true;
				}
			}
			return false;
		}

		public static string CombinePath(string folder, string name)
		{
			return System.IO.Path.Combine(folder ?? "", name);
		}

		/// <summary>The parts joined with the separator (CustomSqlDialect joins a table's quoted name parts with the dot).</summary>
		public static string Sk(string separator, System.Collections.Generic.IEnumerable<string> parts)
		{
			return string.Join(separator, parts);
		}

		/// <summary>The stack trace of an exception (BulkTransferBase writes it after "StackTrace:").</summary>
		public static string Qw(Exception e)
		{
			return e.StackTrace;
		}

		/// <summary>An encoding name as Encoding.GetEncoding takes it: trimmed, UTF-8 when none is given (StreamDecoder; its twins
		/// 088's TextDecoderSink call it StringUtil.NormalizeEncodingName, 089's StringUtil.CA).</summary>
		public static string Qm(string encodingName)
		{
			return string.IsNullOrWhiteSpace(encodingName) ? "utf-8" : encodingName.Trim();
		}

		/// <summary>Waits on an object for a number of milliseconds (WorkerPool polls a thread's end every 20 ms this way).</summary>
		public static void c(object o, int milliseconds)
		{
			lock (o)
			{
				System.Threading.Monitor.Wait(o, milliseconds);
			}
		}
	
		/// <summary>Whether the array holds the value, case ignored (OAuthManager tests a grant type against the names it knows).</summary>
		public static bool ContainsIgnoreCase(string[] array, string value)
		{
			return value != null && IndexOfIgnoreCase(array, value) > -1;
		}

		/// <summary>The value, or the default when it is null or empty (an encoding name, UTF-8 when none is given).</summary>
		public static string DefaultIfEmpty(string value, string defaultValue)
		{
			return ValueOrDefault(value, defaultValue);
		}

		/// <summary>The value, or the other when it is null (a table's owner, else the schema asked for).</summary>
		public static string Coalesce(string value, string other)
		{
			return value ?? other;
		}

		public static bool Contains(string text, string part, bool ignoreCase)
		{
			return Q(text, part, ignoreCase);
		}

		public static bool EndsWith(string text, string suffix, bool ignoreCase)
		{
			return text != null && suffix != null && text.EndsWith(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool IsNullOrWhitespace(string text)
		{
			return string.IsNullOrWhiteSpace(text);
		}

		/// <summary>Whether the text is a non-empty run of digits (a JSON path's array index, as against a name in brackets).</summary>
		public static bool IsNumeric(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			foreach (char c in text)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Every match of the regular expression replaced (a column name's '#' by '_').</summary>
		public static string ReplaceAll(string text, string pattern, string replacement)
		{
			return oI(text, pattern, replacement);
		}

		/// <summary>The folder for temporary files (the binlog files that the server's dump writes).</summary>
		public static string GetTempFolder()
		{
			return System.IO.Path.GetTempPath();
		}
	
		/// <summary>Whether the text ends with the suffix (a file's extension, a cache key's table part), case ignored or not.</summary>
		public static bool k(string text, string suffix, bool ignoreCase)
		{
			return EndsWith(text, suffix, ignoreCase);
		}

		/// <summary>A message or statement with its one argument in place of {0}.</summary>
		public static string Qc(string format, object argument)
		{
			return string.Format(format, argument);
		}
	
		/// <summary>The items of a comma-separated list (status codes, error names, URL parameters), trimmed when asked.</summary>
		public static string[] SQ(string list, bool trim)
		{
			return Split(list, trim, ",");
		}

		/// <summary>The exception of the type among the exception and its causes, or null (a transient error or a retry rule
		/// behind a provider error).</summary>
		public static Exception QW(Exception e, Type type)
		{
			for (; e != null; e = e.InnerException)
			{
				if (type.IsInstanceOfType(e))
				{
					return e;
				}
			}
			return null;
		}
	
		/// <summary>A message with its values in place of {0}, {1}, ... (the metadata calls that a provider logs).</summary>
		public static string QG(string format, string first, params string[] rest)
		{
			string[] values = new string[rest.Length + 1];
			values[0] = first;
			rest.CopyTo(values, 1);
			return QG(format, values);
		}
	
		/// <summary>A JSON string's text with its escapes decoded (\", \\, \/, \b, \f, \n, \r, \t, \uXXXX): the JSON readers
		/// take a scalar token's quotes off and give its value so; a text without a backslash is given as it is.</summary>
		public static string oh(string s)
		{
			if (s == null || s.IndexOf('\\') < 0)
			{
				return s;
			}
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length)
				{
					b.Append(c);
					continue;
				}
				char n = s[++i];
				switch (n)
				{
					case 'b': b.Append('\b'); break;
					case 'f': b.Append('\f'); break;
					case 'n': b.Append('\n'); break;
					case 'r': b.Append('\r'); break;
					case 't': b.Append('\t'); break;
					case 'u':
						if (i + 4 < s.Length && int.TryParse(s.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
						{
							b.Append((char)code);
							i += 4;
						}
						else
						{
							b.Append('\\').Append(n);
						}
						break;
					default: b.Append(n); break;
				}
			}
			return b.ToString();
		}
}
}

namespace SqlFunctions
{
	/// <summary>Something that holds text under a name (087's rows, DataRow2, are).</summary>
	public interface INamedText
	{
		void SetText(string key, string value);
	}
}
