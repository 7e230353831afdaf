using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// A point in time of the protocol components (local time), with its text forms. The default text form ("" as
	/// the pattern) is yyyyMMddHHmmssffff, the OFTP time stamp; other patterns are .NET format strings. V() is the
	/// time in milliseconds since 1970 (UTC); M() and h() give a time so many seconds or milliseconds later;
	/// J() compares two times.
	/// </summary>
	internal sealed partial class DateFormatter
	{
		private const string DefaultPattern = "yyyyMMddHHmmssffff";
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private DateTime value;

		public DateFormatter() : this(DateTime.Now)
		{
		}

		public DateFormatter(DateTime value)
		{
			this.value = value;
		}

		/// <summary>The time that many milliseconds after 1970-01-01 UTC.</summary>
		public DateFormatter(long milliseconds) : this(Epoch.AddMilliseconds(milliseconds).ToLocalTime())
		{
		}

		/// <summary>The time that the text gives in the pattern.</summary>
		public DateFormatter(string text, string pattern) : this(DateTime.ParseExact(text, pattern, CultureInfo.InvariantCulture))
		{
		}

		/// <summary>The current time.</summary>
		public static DateFormatter U() { return new DateFormatter(); }

		public int GetYear() { return value.Year; }

		/// <summary>The value.</summary>
		public DateTime q() { return value; }

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public long V() { return (long)(value.ToUniversalTime() - Epoch).TotalMilliseconds; }

		/// <summary>The time that many seconds later.</summary>
		public DateFormatter M(int seconds) { return new DateFormatter(value.AddSeconds(seconds)); }

		/// <summary>The time that many milliseconds later.</summary>
		public DateFormatter h(int milliseconds) { return new DateFormatter(value.AddMilliseconds(milliseconds)); }

		/// <summary>Negative, zero or positive as this time is before, equal to or after the other.</summary>
		public int J(DateFormatter other) { return value.CompareTo(other.value); }

		/// <summary>The text form in the pattern ("" for the default).</summary>
		public string Format(string pattern)
		{
			return value.ToString(pattern.Length == 0 ? DefaultPattern : pattern, CultureInfo.InvariantCulture);
		}

		public string U(string pattern) { return Format(pattern); }
		public string a(string pattern) { return Format(pattern); }

		/// <summary>The text form in the pattern, of the time in UTC.</summary>
		public string FormatUniversal(string pattern)
		{
			return new DateFormatter(value.ToUniversalTime()).Format(pattern);
		}

		/// <summary>
		/// The time that a text gives: the default form, else any form that .NET reads; utc tells that the text is in
		/// UTC (the result is local time).
		/// </summary>
		public static DateTime Parse(string text, bool utc)
		{
			DateTimeStyles styles = utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AssumeLocal;
			DateTime result;
			if (!DateTime.TryParseExact(text, DefaultPattern, CultureInfo.InvariantCulture, styles, out result))
			{
				result = DateTime.Parse(text, CultureInfo.InvariantCulture, styles);
			}
			return utc ? result.ToLocalTime() : result;
		}

		public static DateTime Y(string text, bool utc) { return Parse(text, utc); }

		/// <summary>The time that a text gives in one of the patterns.</summary>
		public static DateTime f(string text, string[] patterns, bool utc)
		{
			DateTimeStyles styles = utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AssumeLocal;
			DateTime result = DateTime.ParseExact(text, patterns, CultureInfo.InvariantCulture, styles);
			return utc ? result.ToLocalTime() : result;
		}

		/// <summary>The current time in the pattern ("" for the default).</summary>
		public static string x(string pattern) { return new DateFormatter().Format(pattern); }

		/// <summary>The current time in the default form.</summary>
		public static string Y() { return x(""); }
		public static string FormatCurrentDate() { return x(""); }

		/// <summary>The time in the pattern.</summary>
		public static string E(DateTime time, string pattern) { return new DateFormatter(time).Format(pattern); }

		/// <summary>The time that a text gives (see Parse).</summary>
		public static DateTime w(string text) { return Parse(text, false); }
	}
}
