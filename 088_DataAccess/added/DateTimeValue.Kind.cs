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

		public int iE() { return value.Millisecond; }
		public DateTime iN() { return value; }
		public DateTimeValue dZ() { return ToUtc(); }

		public string D(string format, bool forceUtc, CultureInfo culture)
		{
			return (forceUtc ? value.ToUniversalTime() : value).ToString(format, culture);
		}

		/// <summary>The value moved from the given offset to the local one (the local offset now, as 087's ShiftByOffset).</summary>
		public DateTimeValue o(int hours, int minutes, int seconds)
		{
			long local = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Ticks;
			long given = new TimeSpan(0, hours, minutes, seconds, 0).Ticks;
			return new DateTimeValue(value.Add(new TimeSpan(local - given)));
		}
	}
}
