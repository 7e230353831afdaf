/*
 * Truncates a date to the start of a unit chosen by a format code, defaulting to "DD" (the day)
 * when only the date is given. Codes are looked up in a static map of code strings to DatePart.
 * The switch then rebuilds a DateTimeParts with the lower fields reset to their first value and
 * the time cleared. Unknown codes raise an error, and a null date yields null.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class DateTruncFunction : SqlFunctionBase
    {
        /// <summary>
        /// Several codes share one unit. The year has seven spellings, and HH, HH12 and HH24 all
        /// truncate to the hour.
        /// </summary>
        private static KeyValueMap<string, DatePart> Dict;
        
        static DateTruncFunction()
        {
            Dict = new KeyValueMap<string, DatePart>();
            Dict.Put("CC", DatePart.CC);
            Dict.Put("SCC", DatePart.CC);
            Dict.Put("SYYYY", DatePart.YEAR);
            Dict.Put("YYYY", DatePart.YEAR);
            Dict.Put("YEAR", DatePart.YEAR);
            Dict.Put("SYEAR", DatePart.YEAR);
            Dict.Put("YYY", DatePart.YEAR);
            Dict.Put("YY", DatePart.YEAR);
            Dict.Put("Y", DatePart.YEAR);
            Dict.Put("Q", DatePart.QUARTER);
            Dict.Put("MONTH", DatePart.MONTH);
            Dict.Put("MON", DatePart.MONTH);
            Dict.Put("MM", DatePart.MONTH);
            Dict.Put("RM", DatePart.MONTH);
            Dict.Put("WW", DatePart.WEEK7);
            Dict.Put("W", DatePart.WEEK1);
            Dict.Put("DDD", DatePart.DAY);
            Dict.Put("DD", DatePart.DAY);
            Dict.Put("J", DatePart.DAY);
            Dict.Put("DAY", DatePart.WEEKDAY);
            Dict.Put("DY", DatePart.WEEKDAY);
            Dict.Put("D", DatePart.WEEKDAY);
            Dict.Put("HH", DatePart.HOUR);
            Dict.Put("HH12", DatePart.HOUR);
            Dict.Put("HH24", DatePart.HOUR);
            Dict.Put("MI", DatePart.MINUTE);
        }

        public DateTruncFunction() : base("DATE_TRUNC", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]))
                return null;
            DateTimeParts dt = converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts());

            String part = null;
            // With only one argument the code defaults to "DD", a plain truncation to midnight.
            if (args.Length > 1)
                part = converter.GetValueAsString(args[1], null);
            else
                part = "DD";

            DatePart ps = DatePart.NONE;

            if (Dict.ContainsKey(part))
                ps = Dict.Get(part);

            

            switch (ps)
            {
                case DatePart.CC:
                    int y = dt.GetYear();
                    // A century starts in its year 01, so 2000 gives 1901 and 2001 gives 2001.
                    // Years up to 99 are kept as they are.
                    if (y > 99)
                        y = ((y - 1) / 100) * 100 + 1;
                    return new DateTimeParts(y, 1, 1, 0,0,0);
                case DatePart.YEAR:
                    return new DateTimeParts(dt.GetYear(), 1, 1, 0, 0, 0);
                case DatePart.QUARTER:
                    int m2 = dt.GetMonthOfYear();
                    // Steps back to the first month of the quarter: month 8 gives 8 - (7 % 3) = 7.
                    return new DateTimeParts(dt.GetYear(),m2-((m2-1)%3),1,0,0,0);
                case DatePart.MONTH:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), 1,0,0,0);
                case DatePart.WEEK7:
                    // WW weeks start on the weekday of January 1 of the date's year.
                    DateTimeParts dt2 = new DateTimeParts(dt.GetYear(), 1, 1, 0, 0, 0);
                    // Counts the days back to the last occurrence of that weekday, wrapped into 0
                    // to 6. For example, January 1 on day 2 and a date on day 5 give 3 days back.
                    // The step never passes January 1, because that day itself has the target
                    // weekday.
                    int daysBack7 = dt.GetDayOfWeek() - dt2.GetDayOfWeek();
                    if (daysBack7 < 0)
                        daysBack7 += 7;
                    // AddDays moves dt in place, and the result is then built from its shifted
                    // fields with the time cleared.
                    dt.AddDays(-daysBack7);
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(),0,0,0);
                case DatePart.WEEK1:
                    // W weeks start on the weekday of the first of the date's month, using the
                    // same wrap as WW.
                    DateTimeParts dt3 = new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), 1, 0, 0, 0);
                    int daysBack1 = dt.GetDayOfWeek() - dt3.GetDayOfWeek();
                    if (daysBack1 < 0)
                        daysBack1 += 7;
                    dt.AddDays(-daysBack1);
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), 0, 0, 0);
                case DatePart.DAY:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), 0, 0, 0);
                case DatePart.WEEKDAY:
                    // Goes back GetDayOfWeek() days, to the day numbered 0 in the same week.
                    dt.AddDays(-dt.GetDayOfWeek());
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), 0, 0, 0);
                case DatePart.HOUR:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), dt.GetHour24(), 0,0);
                case DatePart.MINUTE:
                    return new DateTimeParts(dt.GetYear(), dt.GetMonthOfYear(), dt.GetDayOfMonth(), dt.GetHour24(), dt.GetMinute(), 0);
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date-part string."));
            }

        }
    }

}
