using System;
using System.Globalization;

namespace DataAccess
{
	// The parts of a DateTimeValue under the names that the engine's conversions and functions call.
	internal partial class DateTimeValue
	{
		/// <summary>A .NET time is a DateTimeValue.</summary>
		public static implicit operator DateTimeValue(DateTime a) { return new DateTimeValue(a); }

		/// <summary>A time of so many ticks (100 ns) since 0001-01-01.</summary>
		public DateTimeValue(long ticks) : this(new DateTime(ticks))
		{
		}

		/// <summary>With asFileTicks the ticks count from 1601 UTC (a file time) and give the local time; else as above (087's DateValue does the same).</summary>
		public DateTimeValue(long ticks, bool asFileTicks) : this(asFileTicks ? DateTime.FromFileTimeUtc(ticks).ToLocalTime() : new DateTime(ticks))
		{
		}

		/// <summary>As the two-argument form, labelled a local time or (forceLocal false) a UTC time without moving the clock.</summary>
		public DateTimeValue(long ticks, bool asFileTicks, bool forceLocal) : this(DateTime.SpecifyKind(new DateTimeValue(ticks, asFileTicks).value, forceLocal ? DateTimeKind.Local : DateTimeKind.Utc))
		{
		}

		public DateTimeValue(int year, int month, int day) : this(new DateTime(year, month, day))
		{
		}

		public DateTimeValue(int year, int month, int day, int hour, int minute, int second, int millisecond)
			: this(new DateTime(year, month, day, hour, minute, second, millisecond))
		{
		}

		public static DateTimeValue Now() { return new DateTimeValue(DateTime.Now); }

		public static DateTimeValue Parse(string text) { return new DateTimeValue(DateTime.Parse(text, CultureInfo.InvariantCulture)); }
		public static DateTimeValue Y(string text) { return Parse(text); }
		/// <summary>A date in the given .NET format, or read as any date when no format is given (DATEDIFF's input format).</summary>
		public static DateTimeValue Parse(string text, string format)
		{
			return string.IsNullOrEmpty(format) ? Parse(text) : new DateTimeValue(DateTime.ParseExact(text, format, CultureInfo.InvariantCulture));
		}
		public int CompareTo(DateTimeValue other) { return ii(other); }

		/// <summary>Below zero when this time is before the other, zero when equal, above zero when after.</summary>
		public int ii(DateTimeValue other) { return value.CompareTo(other.value); }

		/// <summary>The ticks (100 ns) since 0001-01-01.</summary>
		public long x() { return value.Ticks; }
		public long GetTicks() { return value.Ticks; }

		/// <summary>The year, month and day.</summary>
		public int J() { return value.Year; }
		public int f() { return value.Month; }
		public int b() { return value.Day; }

		public int GetHour() { return value.Hour; }
		public int GetMinute() { return value.Minute; }
		public int GetSecond() { return value.Second; }
		public int GetMillisecond() { return value.Millisecond; }
		/// <summary>The zone offset in seconds: a local time's offset from UTC, none for a UTC or unlabelled time.</summary>
		public int GetZoneOffsetSeconds() { return value.Kind == DateTimeKind.Local ? (int) TimeZoneInfo.Local.GetUtcOffset(value).TotalSeconds : 0; }
		/// <summary>The day of the week, Sunday 0 to Saturday 6 (DAYNAME turns Sunday's 0 into its last index).</summary>
		public int iY() { return (int) value.DayOfWeek; }
		/// <summary>The day of the year, from 1.</summary>
		public int ic() { return value.DayOfYear; }
		public int iH() { return value.Hour; }
		public int iP() { return value.Minute; }
		public int im() { return value.Second; }

		public DateTimeValue ToUtc() { return new DateTimeValue(value.ToUniversalTime()); }
	}
}
