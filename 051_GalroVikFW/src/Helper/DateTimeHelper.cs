/*
 * Week numbering within a month and within a year, plus extension methods that format a DateTime
 * as text; three of them return an empty string for DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace GalroVik.FW.Helper
{
    public static class DateTimeHelper
    {
        #region Methods

        /// <summary>
        /// Moves the date forward to the Sunday that ends its Monday-based week, then counts whole
        /// weeks from the first of the month. Example: Monday 8 January 2024 becomes Sunday 14,
        /// which is 13 days after the 1st; 13 / 7 truncates to 1, giving week 2.
        /// </summary>
        public static int WeekOfTheMonth(DateTime date)
        {
            DateTime beginningOfMonth = new DateTime(date.Year, date.Month, 1);

            if (date.Date.DayOfWeek != DayOfWeek.Sunday)
            {
                while (date.Date.AddDays(1).DayOfWeek != DayOfWeek.Monday)
                    date = date.AddDays(1);
            }

            return (int)Math.Truncate((double)date.Subtract(beginningOfMonth).TotalDays / 7f) + 1;
        }

        /// <summary>
        /// Shifting Monday to Wednesday forward three days makes GetWeekOfYear return ISO 8601 week
        /// numbers; without it, Monday 31 December 2007 would give 53 rather than ISO week 1.
        /// </summary>
        public static int WeekOfTheYear(DateTime date)
        {
            var calendar = System.Globalization.CultureInfo.InvariantCulture.Calendar;
            var day = calendar.GetDayOfWeek(date);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                date = date.AddDays(3);
            }

            return calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static string ToDateAvecHeures(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ToShortDateAndTimeString(this DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return string.Empty;
            }

            return date.ToShortDateString() + ", " + date.ToLongTimeString();
        }

        public static string ToShortDateAndLongTimeString(this DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return string.Empty;
            }

            return date.ToShortDateString() + ", " + date.ToLongTimeString();
        }

        public static string ToShortDateAndTimeAndMillisecondString(this DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return string.Empty;
            }

            // Milliseconds are padded to three digits, so 7 ms appends ":007".
            return ToShortDateAndTimeString(date) + ":" + date.Millisecond.ToString("D3");
        }
        #endregion Methods
    }
}
