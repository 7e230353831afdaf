using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// A date and time value of the provider (kept in UTC ticks) with its kind: date-time (0), date (1)
	/// or time (2). Reads, formats and shifts dates for the SQL functions, formatters and requests.
	/// </summary>
	public partial class DateParser
	{
		public const int KindDateTime = 0;
		public const int KindDate = 1;
		public const int KindTime = 2;

		private DateTime value;
		private int kind;

		/// <summary>The current time.</summary>
		public DateParser() : this(DateTime.Now)
		{
		}

		public DateParser(DateTime value)
		{
			this.value = value;
		}

		public DateParser(long ticks)
		{
			this.value = new DateTime(ticks, DateTimeKind.Utc);
		}

		/// <summary>A value from ticks, or from file time (100 ns since 1601 UTC) with fileTicks.</summary>
		public DateParser(long ticks, bool fileTicks)
		{
			this.value = fileTicks ? DateTime.FromFileTimeUtc(ticks) : new DateTime(ticks, DateTimeKind.Utc);
		}

		/// <summary>A value from ticks; with local, the ticks are local time and are turned into UTC.</summary>
		public DateParser(long ticks, bool local, bool dateOnly)
		{
			DateTime t = new DateTime(ticks, local ? DateTimeKind.Local : DateTimeKind.Utc);
			this.value = local ? t.ToUniversalTime() : t;
			this.kind = dateOnly ? KindDate : KindDateTime;
		}

		public DateParser(int year, int month, int day)
		{
			this.value = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
			this.kind = KindDate;
		}

		public DateParser(int year, int month, int day, int hour, int minute, int second)
			: this(year, month, day, hour, minute, second, 0)
		{
		}

		public DateParser(int year, int month, int day, int hour, int minute, int second, int millisecond)
		{
			this.value = new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);
		}

		// Current time and reading.
		public static DateParser E() { return new DateParser(DateTime.UtcNow); }
		public static DateParser D() { return new DateParser(DateTime.UtcNow); }
		public static DateParser Now() { return new DateParser(DateTime.UtcNow); }

		/// <summary>Reads a date in any of the usual forms (ISO 8601, RFC 1123, ...).</summary>
		public static DateParser F(string text)
		{
			return new DateParser(DateTime.Parse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
		}
		public static DateParser Parse(string text) { return F(text); }
		public static DateParser k(string text, bool dateOnly)
		{
			DateParser d = F(text);
			if (dateOnly)
			{
				d.kind = KindDate;
			}
			return d;
		}

		/// <summary>Reads a date written in the given pattern (Java-style letters are accepted).</summary>
		public static DateParser Parse(string text, string pattern)
		{
			if (string.IsNullOrEmpty(pattern))
			{
				return F(text);
			}
			DateTime t;
			if (DateTime.TryParseExact(text.Trim(), ToNetPattern(pattern), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
			{
				return new DateParser(t);
			}
			return F(text);
		}

		/// <summary>Reads a date in the named form: UNIX (seconds), UNIXMILIS (milliseconds), FILE (file time) or a pattern.</summary>
		public static DateParser u(string text, string form)
		{
			if (StringUtil2.kC(form, "UNIXMILIS"))
			{
				return new DateParser(DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(text, CultureInfo.InvariantCulture)).UtcDateTime);
			}
			if (StringUtil2.kC(form, "UNIX"))
			{
				return new DateParser(DateTimeOffset.FromUnixTimeSeconds(long.Parse(text, CultureInfo.InvariantCulture)).UtcDateTime);
			}
			if (StringUtil2.kC(form, "FILE"))
			{
				return new DateParser(DateTime.FromFileTimeUtc(long.Parse(text, CultureInfo.InvariantCulture)));
			}
			return Parse(text, form);
		}

		/// <summary>The date of a Unix time, in seconds when seconds is set, else in milliseconds.</summary>
		public static DateParser S(long unixTime, bool seconds)
		{
			return new DateParser(seconds ? DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime : DateTimeOffset.FromUnixTimeMilliseconds(unixTime).UtcDateTime);
		}

		/// <summary>The date of a time in milliseconds since 1970.</summary>
		public static DateParser B(long unixMillis, bool utc)
		{
			DateParser d = S(unixMillis, false);
			return utc ? d : new DateParser(d.value.ToLocalTime().Ticks);
		}

		public static bool IsLeapYear(int year) { return DateTime.IsLeapYear(year); }

		/// <summary>Java-style pattern letters in their .NET form.</summary>
		private static string ToNetPattern(string pattern)
		{
			return pattern.Replace("EEEE", "dddd").Replace("EEE", "ddd").Replace("SSS", "fff").Replace("a", "tt").Replace("Z", "zzz").Replace(" z", " 'GMT'");
		}

		// Parts.
		public int k() { return this.value.Year; }
		public int S() { return this.value.Month; }
		public int Z() { return this.value.Day; }
		public int EG() { return this.value.Hour; }
		public int Et() { return this.value.Minute; }
		public int EI() { return this.value.Second; }
		public int Eq() { return this.value.Millisecond; }
		/// <summary>The date in the given .NET pattern, invariant culture.</summary>
		public string FormatDate(string pattern) { return this.value.ToString(pattern, System.Globalization.CultureInfo.InvariantCulture); }
		public int GetHour() { return this.value.Hour; }
		public int GetMinute() { return this.value.Minute; }
		public int GetSecond() { return this.value.Second; }
		public int GetMillisecond() { return this.value.Millisecond; }
		public int EX() { return this.value.DayOfYear; }
		/// <summary>The day of the week, 1 for Sunday to 7 for Saturday.</summary>
		public int Ec() { return (int)this.value.DayOfWeek + 1; }
		public int GetOffsetSeconds() { return 0; }

		public long N() { return this.value.Ticks; }
		public long GetTicks() { return this.value.Ticks; }
		public DateTime EA() { return this.value; }
		public long Ey() { return new DateTimeOffset(this.value, TimeSpan.Zero).ToUnixTimeMilliseconds(); }
		public long ToUnixTime() { return new DateTimeOffset(this.value, TimeSpan.Zero).ToUnixTimeSeconds(); }
		public long ToEpochSeconds() { return this.ToUnixTime(); }
		public DateParser zf() { return this; }

		// Kind.
		public int Ek() { return this.kind; }
		public void LS(int kind) { this.kind = kind; }
		public void SetSubtype(int kind) { this.kind = kind; }

		// Shifts in place.
		public void LD(int years) { this.value = this.value.AddYears(years); }
		public void V(int months) { this.value = this.value.AddMonths(months); }
		public void r(int days) { this.value = this.value.AddDays(days); }
		public void M(int hours) { this.value = this.value.AddHours(hours); }
		public void Y(int minutes) { this.value = this.value.AddMinutes(minutes); }
		public void x(int seconds) { this.value = this.value.AddSeconds(seconds); }
		public void S(int milliseconds) { this.value = this.value.AddMilliseconds(milliseconds); }
		public void AddYears(int n) { this.LD(n); }
		public void AddMonths(int n) { this.V(n); }
		public void AddDays(int n) { this.r(n); }
		public void AddHours(int n) { this.M(n); }
		public void AddMinutes(int n) { this.Y(n); }
		public void AddSeconds(int n) { this.x(n); }
		public void AddMilliseconds(int n) { this.S(n); }

		/// <summary>-1, 0 or 1 as this date is before, equal to or after the other.</summary>
		public int Lt(DateParser other) { return Math.Sign(this.value.Ticks.CompareTo(other.value.Ticks)); }
		public int CompareTo(DateParser other) { return this.Lt(other); }

		/// <summary>Whole days (0), hours (1), minutes (2), seconds (3) or milliseconds (4) from this date to the other.</summary>
		public long Difference(DateParser other, int unit)
		{
			TimeSpan span = other.value - this.value;
			switch (unit)
			{
			case 0: return (long)span.TotalDays;
			case 1: return (long)span.TotalHours;
			case 2: return (long)span.TotalMinutes;
			case 3: return (long)span.TotalSeconds;
			case 4: return (long)span.TotalMilliseconds;
			default: throw new ArgumentException("Unknown date part " + unit + ".");
			}
		}

		// Formatting.
		/// <summary>The date in the pattern: "file" gives the file time, "s" the sortable form, empty the ISO form.</summary>
		public string nQp(string pattern)
		{
			if (string.IsNullOrEmpty(pattern))
			{
				return this.ToString();
			}
			if (StringUtil2.kC(pattern, "file"))
			{
				return this.value.ToFileTimeUtc().ToString(CultureInfo.InvariantCulture);
			}
			if (pattern.Length == 1)
			{
				return this.value.ToString(pattern, CultureInfo.InvariantCulture);
			}
			return this.value.ToString(ToNetPattern(pattern), CultureInfo.InvariantCulture);
		}
		public string Format(string pattern) { return this.nQp(pattern); }
		/// <summary>The date in the pattern, in UTC or in local time.</summary>
		public string W(string pattern, bool utc)
		{
			if (utc)
			{
				return this.nQp(pattern);
			}
			return new DateParser(this.value.ToLocalTime().Ticks).nQp(pattern);
		}

		public override string ToString()
		{
			switch (this.kind)
			{
			case KindDate:
				return this.value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			case KindTime:
				return this.value.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
			default:
				return this.value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture);
			}
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>Reads a date in the given pattern (any usual form when there is none).</summary>
		public static DateParser Ec(string text, DateParser now, string pattern) { return DateParser.Parse(text, pattern); }
		/// <summary>Reads a date written as a file time.</summary>
		public static DateParser km(string text, DateParser now) { return DateParser.u(text, "FILE"); }
		public static DateParser ParseDate(string text, DateParser now, string pattern) { return Ec(text, now, pattern); }
	}
}
