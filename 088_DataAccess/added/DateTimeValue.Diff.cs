using System;
using System.Globalization;

namespace DataAccess
{
	/// <summary>DATEDIFF's parse and difference, and the casters' formats (087's DateValue twins: DifferenceIn, FormatInvariant, FormatInCulture).</summary>
	internal partial class DateTimeValue
	{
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

		/// <summary>A value parsed exactly in a .NET format.</summary>
		public static DateTimeValue i(string text, string format) { return Parse(text, format); }

		public string D(string format, bool forceUtc, CultureInfo culture)
		{
			return (forceUtc ? value.ToUniversalTime() : value).ToString(format, culture);
		}
		/// <summary>
		/// The value formatted with the invariant culture, in UTC when asked (087's DateValue.FormatInvariant): the casts of
		/// a cache write format a date in the options' date-time format and their StoreGmtDateTime switch.
		/// </summary>
		public string V(string format, bool forceUtc) { return D(format, forceUtc, CultureInfo.InvariantCulture); }
	}
}
