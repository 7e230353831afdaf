using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// What a value holds (0 a date and time, 1 a date, 2 a time of day), under the names its callers read and set it
	/// by: a reader sets 1 for a DATE column and 2 for a TIME column or a TimeSpan, CAST and the time-span conversion
	/// test 2 for a time and 1 for a date, a date is written "yyyy-MM-dd". Its parts and forms under the names the
	/// converters call: iE the millisecond (after iH/iP/im, as CAST rebuilds a time), iN the .NET value, dZ the value in
	/// UTC (the converters' shift to GMT), D formatted in a culture, o shifted by an offset (087's DateValue twins:
	/// FormatInCulture, ShiftByOffset).
	/// </summary>
	internal partial class DateTimeValue
	{
		private int kind;

		public void SetValueKind(int k) { kind = k; }
		public void SetKind(int k) { kind = k; }
		public int ix() { return kind; }
		public int GetKind() { return kind; }
		public int GetValueType() { return kind; }
		public int GetDataType() { return kind; }
		/// <summary>Sets the kind (CreateTimeOfDay and the parsers set 1, 2 or 0 after building the value).</summary>
		public void ic(int k) { kind = k; }

		/// <summary>Whole days added to a time of day (26 hours are 02:00 and one day: q and SetDayOffset at the same step).</summary>
		public void q(int days) { value = value.AddDays(days); }
		public void SetDayOffset(int days) { q(days); }
		/// <summary>Hours added in place ("pm" adds 12).</summary>
		public void V(int hours) { value = value.AddHours(hours); }
		/// <summary>Milliseconds added in place (the timestamp scale drops the excess ones).</summary>
		public void E(int milliseconds) { value = value.AddMilliseconds(milliseconds); }
		/// <summary>The value in milliseconds since the Unix epoch (the metadata cache's expiry adds 1,800,000 to it: 30 minutes).</summary>
		public long ir() { return new DateTimeOffset(value).ToUnixTimeMilliseconds(); }
		/// <summary>
		/// The difference from another value in an interval (087's DateValue.DifferenceIn, the same codes: 0 days, 1 hours,
		/// 2 minutes, 3 seconds, 4 milliseconds, truncated toward zero; 5 week boundaries crossed, 6 months, 7 quarters and
		/// 8 years counted on the calendar); another code is refused.
		/// </summary>
		public long q(DateTimeValue other, int interval)
		{
			TimeSpan span = value.Subtract(other.value);
			switch (interval)
			{
				case 8: return value.Year - other.value.Year;
				case 7: return ((value.Month - 1) / 3 - (other.value.Month - 1) / 3) + (value.Year - other.value.Year) * 4;
				case 6: return (value.Month - other.value.Month) + (value.Year - other.value.Year) * 12;
				case 5:
					if (span.TotalDays > 0 && (int)value.DayOfWeek < (int)other.value.DayOfWeek)
					{
						return (long)span.TotalDays / 7 + 1;
					}
					if (span.TotalDays < 0 && (int)value.DayOfWeek > (int)other.value.DayOfWeek)
					{
						return (long)span.TotalDays / 7 - 1;
					}
					return (long)span.TotalDays / 7;
				case 0: return (long)span.TotalDays;
				case 1: return (long)span.TotalHours;
				case 2: return (long)span.TotalMinutes;
				case 3: return (long)span.TotalSeconds;
				case 4: return (long)span.TotalMilliseconds;
			}
			throw new ProviderException("", "An unsupported interval type was specified.");
		}

		/// <summary>Whether two timestamps are the same instant (the cache check compares a source row's with the cache's).</summary>
		public bool Matches(DateTimeValue other) { return other != null && value.Ticks == other.value.Ticks; }
		/// <summary>A value parsed exactly in a .NET format.</summary>
		public static DateTimeValue i(string text, string format) { return Parse(text, format); }

		public int iE() { return value.Millisecond; }
		public DateTime iN() { return value; }
		public DateTimeValue dZ() { return ToUtc(); }

		public string D(string format, bool forceUtc, CultureInfo culture)
		{
			return (forceUtc ? value.ToUniversalTime() : value).ToString(format, culture);
		}
		/// <summary>
		/// The value formatted with the invariant culture, in UTC when asked (087's DateValue.FormatInvariant): the casts of
		/// a cache write format a date in the options' date-time format and their StoreGmtDateTime switch.
		/// </summary>
		public string V(string format, bool forceUtc) { return D(format, forceUtc, CultureInfo.InvariantCulture); }

		/// <summary>The value moved from the given offset to the local one (the local offset now, as 087's ShiftByOffset).</summary>
		public DateTimeValue o(int hours, int minutes, int seconds)
		{
			long local = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Ticks;
			long given = new TimeSpan(0, hours, minutes, seconds, 0).Ticks;
			return new DateTimeValue(value.Add(new TimeSpan(local - given)));
		}
	}
}
