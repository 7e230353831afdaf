using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// What a value holds (0 a date and time, 1 a date, 2 a time of day), under the names its callers read and set it
	/// by: a reader sets 1 for a DATE column and 2 for a TIME column or a TimeSpan, CAST and the time-span conversion
	/// test 2 for a time and 1 for a date, a date is written "yyyy-MM-dd". Its parts and forms under the names the
	/// converters call: iE the millisecond (after iH/iP/im, as CAST rebuilds a time), iN the .NET value, dZ the value in
	/// UTC (the converters' shift to GMT), o shifted by an offset (087's DateValue twin
	/// ShiftByOffset).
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
		public void q(int days) { AddDays(days); }
		public void SetDayOffset(int days) { q(days); }
		/// <summary>Hours added in place ("pm" adds 12).</summary>
		public void V(int hours) { AddHours(hours); }
		/// <summary>Months added in place (LastMonthFunction steps back one month through it).</summary>
		public void a(int months) { AddMonths(months); }
		/// <summary>Years added in place (LastYearFunction steps back one year through it).</summary>
		public void iY(int years) { AddYears(years); }
		/// <summary>Milliseconds added in place (the timestamp scale drops the excess ones).</summary>
		public void E(int milliseconds) { AddMilliseconds(milliseconds); }
		/// <summary>The value in milliseconds since the Unix epoch (the metadata cache's expiry adds 1,800,000 to it: 30 minutes).</summary>
		public long ir() { return new DateTimeOffset(value).ToUnixTimeMilliseconds(); }

		/// <summary>Whether two timestamps are the same instant (the cache check compares a source row's with the cache's).</summary>
		public bool Matches(DateTimeValue other) { return other != null && ii(other) == 0; }

		public int iE() { return GetMillisecond(); }
		public DateTime iN() { return value; }
		public DateTimeValue dZ() { return ToUtc(); }

		/// <summary>The value moved from the given offset to the local one (the local offset now, as 087's ShiftByOffset).</summary>
		public DateTimeValue o(int hours, int minutes, int seconds)
		{
			long local = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Ticks;
			long given = new TimeSpan(0, hours, minutes, seconds, 0).Ticks;
			return new DateTimeValue(value.Add(new TimeSpan(local - given)));
		}
	}
}
