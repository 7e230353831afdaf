using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DataAccess
{
	// String helpers under the names that the Google Analytics readers, request builders and handlers call.
	internal static partial class StringUtil
	{
		/// <summary>The number in the text, or the default when it is none.</summary>
		public static int ToInteger(string text, int defaultValue) { return Kh(text, defaultValue); }

		public static int ToInt32(string text) { return ToInteger(text, 0); }

		public static string FormatInt(int value) { return ay(value); }

		public static bool ContainsText(string text, string part, bool ignoreCase) { return CQ(text, part, ignoreCase); }

		public static bool StartsWithText(string text, string prefix, bool ignoreCase) { return CS(text, prefix, ignoreCase); }

		public static bool EndsWithText(string text, string suffix, bool ignoreCase) { return CC(text, suffix, ignoreCase); }

		/// <summary>A date text in the given format; a text that is no date ("today", "30daysAgo") stays as it is.</summary>
		public static string FormatDate(string text, string format)
		{
			DateTime date;
			if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return date.ToString(format, CultureInfo.InvariantCulture);
			return text;
		}

		/// <summary>The lower-case form under which names and keys are compared (the callers restore "daysAgo" after it).</summary>
		public static string NormalizeName(string name) { return aw(name); }

		public static string NormalizeKey(string key) { return NormalizeName(key); }

		public static string[] SplitString(string text, string separator) { return StringUtil2.SplitString(text, separator); }

		/// <summary>The parts of the text between separators, trimmed; empty parts left out when asked.</summary>
		public static string[] SplitAndTrim(string text, bool removeEmpty, string separator)
		{
			if (text == null)
				return new string[0];
			List<string> parts = new List<string>();
			foreach (string part in text.Split(new[] { separator }, StringSplitOptions.None))
			{
				string trimmed = part.Trim();
				if (!removeEmpty || trimmed.Length > 0)
					parts.Add(trimmed);
			}
			return parts.ToArray();
		}

		public static string Replace(string text, string from, string to) { return text == null ? null : text.Replace(from, to); }

		public static string ReplaceText(string text, string from, string to) { return Replace(text, from, to); }

		public static string ReplaceIgnoreCase(string text, string from, string to)
		{
			return text == null ? null : Regex.Replace(text, Regex.Escape(from), to.Replace("$", "$$"), RegexOptions.IgnoreCase);
		}

		public static string UrlEncode(string text) { return Uri.EscapeDataString(text ?? ""); }

		public static int IndexOf(string[] values, string value) { return values == null ? -1 : Array.IndexOf(values, value); }

		public static string GetExceptionMessage(Exception error) { return sw(error); }

		/// <summary>Whether the text matches the pattern of '*', '?' and sets (WildcardMatcher; ignoring case when asked).</summary>
		public static bool WildcardMatch(string pattern, string text, bool ignoreCase) { return ignoreCase ? WildcardMatcher.Matches(text, pattern) : WildcardMatcher.MatchesCore(text, pattern); }
	}
}
