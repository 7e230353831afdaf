using System;
using System.Globalization;

namespace DataAccess
{
	// The date arithmetic of the report date ranges: the value moves by days or months in place.
	internal partial class DateTimeValue
	{
		public static DateTimeValue GetNow() { return new DateTimeValue(DateTime.Now); }

		/// <summary>Today at midnight (local time).</summary>
		public static DateTimeValue Today() { return new DateTimeValue(DateTime.Today); }

		public void AddDays(int days) { value = value.AddDays(days); }

		public void AddMonths(int months) { value = value.AddMonths(months); }
		/// <summary>The other intervals of DATEADD, changing the value in place as AddDays and AddMonths do.</summary>
		public void AddYears(int years) { value = value.AddYears(years); }
		public void AddHours(int hours) { value = value.AddHours(hours); }
		public void AddMinutes(int minutes) { value = value.AddMinutes(minutes); }
		public void AddSeconds(int seconds) { value = value.AddSeconds(seconds); }
		public void AddMilliseconds(int milliseconds) { value = value.AddMilliseconds(milliseconds); }

		/// <summary>The value as yyyy-MM-ddTHH:mm:ss, which StringUtil.FormatDate reads back.</summary>
		public override string ToString() { return value.ToString("s", CultureInfo.InvariantCulture); }
	}
}
