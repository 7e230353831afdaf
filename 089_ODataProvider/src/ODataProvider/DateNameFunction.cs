/*
 * Returns a named part of a date as text, with arguments in the order unit, date. The unit alias
 * is lowercased and resolved through a static table. The date argument is turned into text and
 * then into a DateTimeParts. The matched DatePart then selects either a numeric part rendered by
 * string.Concat or a formatted string. A null, empty or unknown unit throws, as does tzoffset,
 * while a null date gives null.
 */
namespace ODataProvider
{
    internal class DateNameFunction : SqlFunctionBase
    {
        /// <summary>
        /// Holds the same aliases as the DATEADD and DATEDIFF tables plus tzoffset and tz, all as
        /// lowercase keys.
        /// </summary>
        private static KeyValueMap<string, DatePart> datePartNames;

        public DateNameFunction() : base("DATENAME", 16, 2, 2)
        {
        }

        static DateNameFunction()
        {
            // Built once when the type is first used. As in the sibling tables, 'y' maps to
            // DayOfYear and 'n' to Minute.
            DateNameFunction.datePartNames = new KeyValueMap<string, DatePart>();
            DateNameFunction.datePartNames.Put("year", DatePart.Year);
            DateNameFunction.datePartNames.Put("yy", DatePart.Year);
            DateNameFunction.datePartNames.Put("yyyy", DatePart.Year);
            DateNameFunction.datePartNames.Put("quarter", DatePart.Quarter);
            DateNameFunction.datePartNames.Put("qq", DatePart.Quarter);
            DateNameFunction.datePartNames.Put("q", DatePart.Quarter);
            DateNameFunction.datePartNames.Put("month", DatePart.Month);
            DateNameFunction.datePartNames.Put("mm", DatePart.Month);
            DateNameFunction.datePartNames.Put("m", DatePart.Month);
            DateNameFunction.datePartNames.Put("dayofyear", DatePart.DayOfYear);
            DateNameFunction.datePartNames.Put("dy", DatePart.DayOfYear);
            DateNameFunction.datePartNames.Put("y", DatePart.DayOfYear);
            DateNameFunction.datePartNames.Put("day", DatePart.Day);
            DateNameFunction.datePartNames.Put("dd", DatePart.Day);
            DateNameFunction.datePartNames.Put("d", DatePart.Day);
            DateNameFunction.datePartNames.Put("week", DatePart.Week);
            DateNameFunction.datePartNames.Put("wk", DatePart.Week);
            DateNameFunction.datePartNames.Put("ww", DatePart.Week);
            DateNameFunction.datePartNames.Put("weekday", DatePart.Weekday);
            DateNameFunction.datePartNames.Put("dw", DatePart.Weekday);
            DateNameFunction.datePartNames.Put("hour", DatePart.Hour);
            DateNameFunction.datePartNames.Put("hh", DatePart.Hour);
            DateNameFunction.datePartNames.Put("minute", DatePart.Minute);
            DateNameFunction.datePartNames.Put("mi", DatePart.Minute);
            DateNameFunction.datePartNames.Put("n", DatePart.Minute);
            DateNameFunction.datePartNames.Put("second", DatePart.Second);
            DateNameFunction.datePartNames.Put("ss", DatePart.Second);
            DateNameFunction.datePartNames.Put("s", DatePart.Second);
            DateNameFunction.datePartNames.Put("millisecond", DatePart.Millisecond);
            DateNameFunction.datePartNames.Put("ms", DatePart.Millisecond);
            DateNameFunction.datePartNames.Put("microsecond", DatePart.Microsecond);
            DateNameFunction.datePartNames.Put("mcs", DatePart.Microsecond);
            DateNameFunction.datePartNames.Put("nanosecond", DatePart.Nanosecond);
            DateNameFunction.datePartNames.Put("ns", DatePart.Nanosecond);
            DateNameFunction.datePartNames.Put("tzoffset", DatePart.TzOffset);
            DateNameFunction.datePartNames.Put("tz", DatePart.TzOffset);
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            // The unit is checked before the date, so DATENAME(NULL, NULL) throws rather than
            // returning null.
            if (IsNullArgument(args[0]) || SqlFunctionBase.converter.GetValueAsString(args[0], null).Length <= 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The date part cannot be null."), new object[0]);
            }
            if (IsNullArgument(args[1]))
            {
                return null;
            }
            // Every date, even one already held as a DateTimeParts, is turned into text first and
            // then parsed back, with an empty DateTimeParts as the fallback.
            string dateText = SqlFunctionBase.converter.GetValueAsString(args[1], null);
            DateTimeParts dateTime = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(dateText, new DateTimeParts());
            DatePart datePart = DatePart.None;
            // The unit text is converted and lowercased twice, once for the key test and once for
            // the fetch.
            if (DateNameFunction.datePartNames.ContainsKey(SqlFunctionBase.converter.GetValueAsString(args[0], null).ToLower()))
            {
                datePart = DateNameFunction.datePartNames.Get(SqlFunctionBase.converter.GetValueAsString(args[0], null).ToLower());
            }
            switch (datePart)
            {
                case DatePart.Year:
                    return string.Concat(dateTime.GetYear());

                case DatePart.Quarter:
                    // Months map to quarters by integer division: month 8 gives (8 - 1) / 3 + 1 =
                    // 3.
                    return string.Concat((dateTime.GetMonth() - 1) / 3 + 1);

                case DatePart.Month:
                    // Month and weekday are the only parts returned as names, through the patterns
                    // "MMMM" and "dddd", rather than as numbers.
                    return dateTime.ToFormattedString("MMMM");

                case DatePart.DayOfYear:
                    return string.Concat(dateTime.GetDayOfYear());

                case DatePart.Day:
                    // string.Concat on an int gives its plain decimal text, so day 5 becomes "5"
                    // with no padding.
                    return string.Concat(dateTime.GetDay());

                case DatePart.Week:
                    // Week numbers use the Gregorian calendar with CalendarWeekRule.FirstDay and
                    // Sunday as the first day. So January 1 is always week 1, and each later
                    // Sunday starts a new week.
                    return string.Concat(new System.Globalization.GregorianCalendar().GetWeekOfYear(dateTime.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday));

                case DatePart.Weekday:
                    return dateTime.ToFormattedString("dddd");

                case DatePart.Hour:
                    return string.Concat(dateTime.GetHour());

                case DatePart.Minute:
                    return string.Concat(dateTime.GetMinute());

                case DatePart.Second:
                    return string.Concat(dateTime.GetSecond());

                case DatePart.Millisecond:
                    return string.Concat(dateTime.GetMillisecond());

                case DatePart.Microsecond:
                    // Unlike the millisecond case, sub-millisecond parts are read through format
                    // patterns, so their text, leading zeros included, is whatever
                    // ToFormattedString produces.
                    return dateTime.ToFormattedString("ffffff");

                case DatePart.Nanosecond:
                    return dateTime.ToFormattedString("fffffff00");

                case DatePart.TzOffset:
                    // tzoffset is found in the table but is always rejected.
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("TZoffset is not yet supported."), new object[0]);
            }
            // Reached for DatePart.None from an unknown alias, and for any DatePart value the
            // switch does not list.
            throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date-part string."), new object[0]);
        }
    }
}
