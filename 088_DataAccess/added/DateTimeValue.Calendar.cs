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

		/// <summary>The value as yyyy-MM-ddTHH:mm:ss, which StringUtil.FormatDate reads back.</summary>
		public override string ToString() { return value.ToString("s", CultureInfo.InvariantCulture); }
	}
}
