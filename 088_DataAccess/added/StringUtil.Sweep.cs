using System;
using System.Globalization;

namespace DataAccess
{
	// StringUtil helpers under the short names of the script functions, metadata filters and file actions.
	internal static partial class StringUtil
	{
		/// <summary>Whether the text matches a LIKE pattern, '%' any run and '_' one character (JsonStream's repeating paths), case ignored (every caller asks it): StringUtil.IsLike.</summary>
		public static bool MatchesPattern(string pattern, string text, bool ignoreCase)
		{
			return IsLike(text, pattern);
		}

		/// <summary>Whether the text matches a LIKE pattern (JsonXmlWriter's row paths; MatchesPattern with the text first).</summary>
		public static bool QY(string text, string pattern, bool ignoreCase) { return MatchesPattern(pattern, text, ignoreCase); }

		/// <summary>A name matched against a '*'/'?' pattern, case ignored (CertificateRuleSet's allowed and excluded names).</summary>
		public static bool aj(string pattern, string name) { return WildcardMatch(pattern, name, true); }

		/// <summary>A date read in the format, or the fallback (DAYOFMONTH, DAYOFYEAR, DAYNAME, DATEDIFF: ParseDateTime under their name).</summary>
		public static DateTimeValue k(string text, DateTimeValue fallback, string format) { return ParseDateTime(text, fallback, format); }

		/// <summary>A Windows file time given as text (FROMFILETIME), or the fallback when the text is empty or no number.</summary>
		public static DateTimeValue IK(string text, DateTimeValue fallback)
		{
			long ticks;
			if (string.IsNullOrEmpty(text) || !long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)) return fallback;
			return new DateTimeValue(ticks, true);
		}

		/// <summary>The parts of the text between the separator characters (Split on a text separator, for one character).</summary>
		public static string[] Split(string text, char separator) { return Split(text, separator.ToString()); }

		/// <summary>A wait of some milliseconds on the object (LockHelper.Wait; 087's twin StringUtil2.c: WorkerPool polls a thread so).</summary>
		public static void a(object syncRoot, int milliseconds) { LockHelper.Wait(syncRoot, milliseconds); }

		/// <summary>
		/// The line with its arguments put in (Format): LoggerAdapter's and StreamLogger's name, as 089's FilteredLogger calls its
		/// twin StringUtil.TZ; the flag, true at every call, is not read (the callers do not show what it means).
		/// </summary>
		public static string Ct(string format, bool flag, object[] args) { return Format(format, args); }

		/// <summary>
		/// A size in bytes from its text: a number with an optional unit B, KB, MB or GB (1024 each), as a log file's size limit
		/// is written ("100MB", "10 MB"; LogHandle's, as 090's twin StringUtil2.q reads MaxLogFileSize).
		/// </summary>
		public static long J(string size)
		{
			string text = size.Trim().ToUpperInvariant();
			long unit = 1;
			string[] units = { "KB", "MB", "GB", "B" };
			long[] factors = { 1024L, 1024L * 1024, 1024L * 1024 * 1024, 1 };
			for (int i = 0; i < units.Length; i++)
			{
				if (text.EndsWith(units[i]))
				{
					unit = factors[i];
					text = text.Substring(0, text.Length - units[i].Length).Trim();
					break;
				}
			}
			return (long) (double.Parse(text, CultureInfo.InvariantCulture) * unit);
		}

		/// <summary>A whole number's text as an int (0 when it is none: ToInt with that default).</summary>
		public static int ToInt(string text) { return ToInt(text, 0); }

		/// <summary>The text escaped for a JSON string and written to the buffer, between quotes when quote is set (EscapeJson).</summary>
		public static void Cd(string text, bool quote, TextBuffer buffer) { buffer.Append(EscapeJson(text, quote)); }

		/// <summary>The text as a JSON string, escaped and between quotes (SyncBlockParser writes "name":{ with it).</summary>
		public static string aC(string text) { return EscapeJson(text, true); }

		/// <summary>The line separator of the texts the driver writes (sync blocks, expression error messages).</summary>
		public static readonly string ioe = Environment.NewLine;

		/// <summary>The text, or its substitute when it is empty (II: the JSON markup's prefix, by default "json").</summary>
		public static string Substitute(string text, string substitute) { return II(text, substitute); }

		/// <summary>
		/// The values joined with the separator; a value that is itself a list gives its own values in place. With quote each
		/// value stands in double quotes; with skipEmpty empty values are left out (090's twin, StringUtil2.Ec, called the same way
		/// by the same XPATHFLATTEN formatter).
		/// </summary>
		public static string bP(System.Collections.ICollection values, string separator, bool quote, bool skipEmpty)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			bool first = true;
			bP(text, values, separator, quote, skipEmpty, ref first);
			return text.ToString();
		}

		private static void bP(System.Text.StringBuilder text, System.Collections.ICollection values, string separator, bool quote, bool skipEmpty, ref bool first)
		{
			foreach (object value in values)
			{
				if (value is System.Collections.ICollection inner && !(value is string))
				{
					bP(text, inner, separator, quote, skipEmpty, ref first);
					continue;
				}
				string item = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
				if (skipEmpty && item.Length == 0) continue;
				if (!first) text.Append(separator);
				first = false;
				text.Append(quote ? "\"" + item + "\"" : item);
			}
		}

		/// <summary>The text escaped for XML content or an attribute value (&amp;, &lt;, &gt;, quotes).</summary>
		public static string aL(string text) { return System.Security.SecurityElement.Escape(text); }
	}
}
