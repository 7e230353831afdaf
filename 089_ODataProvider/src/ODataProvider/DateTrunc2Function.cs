/*
 * Truncates a date down to the start of a named unit, from millennium down to second, and returns
 * a new DateTimeParts. The arguments are the unit name, the date, and an optional first day of the
 * week that only the "week" unit uses. A static map turns lower-case unit names into DatePart
 * values. Evaluate then switches on that value and builds the truncated date from the components
 * it keeps.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class DateTrunc2Function : SqlFunctionBase
    {
        /// <summary>
        /// Maps lower-case unit names to DatePart. The names dayofyear, weekday and day all share
        /// the day-level truncation.
        /// </summary>
        private static KeyValueMap<string, DatePart> Dict;

        static DateTrunc2Function()
        {
            Dict = new KeyValueMap<string, DatePart>();
            Dict.Put("millennium", DatePart.CC2);
            Dict.Put("century", DatePart.CC3);
            Dict.Put("decade", DatePart.CC4);
            Dict.Put("year", DatePart.YEAR);
            Dict.Put("quarter", DatePart.QUARTER);
            Dict.Put("month", DatePart.MONTH);
            Dict.Put("week", DatePart.WEEK);
            Dict.Put("dayofyear", DatePart.DAY);
            Dict.Put("weekday", DatePart.DAY);
            Dict.Put("day", DatePart.DAY);
            Dict.Put("hour", DatePart.HOUR);
            Dict.Put("minute", DatePart.MINUTE);
            Dict.Put("second", DatePart.SECOND);
        }

        public DateTrunc2Function() : base("DATE_TRUNC2", 6, 2, 3)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            // A null or empty unit name is an error, whereas a null date below simply yields null.
            if (IsNullArgument(args[0]) || converter.GetValueAsString(args[0], null).Length <= 0)
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The date part cannot be null."));
            if (IsNullArgument(args[1]))
                return null;

            // Week start on a 0 to 6 scale beginning at Sunday. It stays 0 when the third argument
            // is missing, null, or not a recognised day name.
            int day_start = 0;
            if (args.Length > 2 && !IsNullArgument(args[2]))
            {
                string day = converter.GetValueAsString(args[2], null);
                if (StringUtil.EqualsIgnoreCase(day, "sunday"))
                    day_start = 0;
                else if (StringUtil.EqualsIgnoreCase(day, "monday"))
                    day_start = 1;
                else if (StringUtil.EqualsIgnoreCase(day, "tuesday"))
                    day_start = 2;
                else if (StringUtil.EqualsIgnoreCase(day, "wednesday"))
                    day_start = 3;
                else if (StringUtil.EqualsIgnoreCase(day, "thursday"))
                    day_start = 4;
                else if (StringUtil.EqualsIgnoreCase(day, "friday"))
                    day_start = 5;
                else if (StringUtil.EqualsIgnoreCase(day, "saturday"))
                    day_start = 6;
            }
            
            DateTimeParts dt = converter.GetValueAsMIRORELDateTime(args[1], new DateTimeParts());

            

            // Lower-casing lets the unit name match the map keys however the caller wrote it.
            String part = converter.GetValueAsString(args[0], null).ToLower();

            DatePart ps = DatePart.NONE;

            if (Dict.ContainsKey(part))
                ps = Dict.Get(part.ToLower());

            switch (ps)
            {
                case DatePart.CC2:
                    // Integer division floors the year, so year 1987 gives 1000, 1900 and 1980 for
                    // millennium, century and decade.
                    return new DateTimeParts(1000*(dt.GetYear()/1000),1, 1);
                case DatePart.CC3:
                    return new DateTimeParts(100 * (dt.GetYear() / 100), 1, 1);
                case DatePart.CC4:
                    return new DateTimeParts(10 * (dt.GetYear() / 10), 1, 1);
                case DatePart.YEAR:
                    return new DateTimeParts(dt.GetYear(), 1, 1);
                case DatePart.QUARTER:
                    // Zero-based quarter index: month 8 gives q = 7 / 3 = 2, and the result starts
                    // in month 2 * 3 + 1 = 7.
                    int q = (dt.GetMonthOfYear() - 1) / 3;
                    return new DateTimeParts(dt.GetYear(), q * 3 + 1, 1);
                case DatePart.MONTH:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), 1);
                case DatePart.WEEK:
                    // dadj is the number of days back to the most recent week-start day, compared
                    // on the same scale as day_start. With a Monday start (1), day 3 goes back 2
                    // days, day 0 goes back 0 - 1 + 7 = 6, and equal numbers give 0.
                    int d1 = dt.GetDayOfWeek();
                    int dadj = 0;
                    if(d1 > day_start)
                        dadj = d1 - day_start;
                    else if(d1 < day_start)
                        dadj = d1 - day_start + 7;
                    // The copy keeps only year, month and day, so the time of day is dropped
                    // before stepping back.
                    DateTimeParts dt2 = new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth());
                    dt2.AddDays(-dadj);
                    return dt2;
                case DatePart.DAY:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth());
                case DatePart.HOUR:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), dt.GetHour24(), 0, 0);
                case DatePart.MINUTE:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), dt.GetHour24(), dt.GetMinute(), 0);
                case DatePart.SECOND:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), dt.GetHour24(), dt.GetMinute(), dt.GetSecond());
                default:
                    // Any name not found in the map leaves ps at NONE and ends here with an error.
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date-part string."));
            }

        }
    }

}
