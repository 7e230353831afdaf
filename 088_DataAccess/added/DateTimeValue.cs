using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// Date and time values of the engine; U() is the current local time. XOr formats with a .NET
	/// format string ("s" is yyyy-MM-ddTHH:mm:ss), or "file" for the Windows file time.
	/// </summary>
	internal partial class DateTimeValue
	{
		private DateTime value;

		public DateTimeValue(DateTime value)
		{
			this.value = value;
		}

		/// <summary>The current local time.</summary>
		public DateTimeValue() : this(DateTime.Now)
		{
		}

		/// <summary>The current local time (DATEDIFF keeps it in a variable it later sets to another DateTimeValue).</summary>
		public static DateTimeValue U() { return new DateTimeValue(DateTime.Now); }

		/// <summary>A value of the current time (of the same kind of clock).</summary>
		public virtual DateTimeValue Refresh() { return new DateTimeValue(DateTime.Now); }

		/// <summary>The value formatted with a .NET format string.</summary>
		public virtual string Format(string format) { return value.ToString(format, CultureInfo.InvariantCulture); }

		public static bool IsLeapYear(int year) { return DateTime.IsLeapYear(year); }

		public string XOr(string format)
		{
			return format == "file" ? value.ToFileTime().ToString(CultureInfo.InvariantCulture) : value.ToString(format, CultureInfo.InvariantCulture);
		}
	}

	internal static class DateTimeValueExtensions
	{
		/// <summary>XOr on the DateTime that U() gives.</summary>
		public static string XOr(this DateTime a, string format) { return new DateTimeValue(a).XOr(format); }
	}
}
