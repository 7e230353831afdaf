/*
 * Measures the difference between a start and an end date in a named unit, with arguments in the
 * order unit, start, end. The unit alias is lowercased and resolved through a static table that
 * the static constructor fills once. The resulting DatePart selects an integer code for
 * endDate.Diff(startDate, code), whose result is returned as it is. Null dates give null; a null,
 * unknown, microsecond or nanosecond unit throws.
 */
using System;

namespace ODataProvider
{
    internal class DateDiffFunction : SqlFunctionBase
    {
        /// <summary>
        /// Maps a lowercase alias to a DatePart; it is kept apart from DateAddFunction's table,
        /// though it holds the same keys.
        /// </summary>
        private static KeyValueMap<string, DatePart> datePartNames;

        public DateDiffFunction() : base("DATEDIFF", 12, 3, 3)
        {
        }

        static DateDiffFunction()
        {
            // Filled once when the type is first used; after that, Evaluate only reads it.
            DateDiffFunction.datePartNames = new KeyValueMap<string, DatePart>();
            DateDiffFunction.datePartNames.Put("year", DatePart.Year);
            DateDiffFunction.datePartNames.Put("yy", DatePart.Year);
            DateDiffFunction.datePartNames.Put("yyyy", DatePart.Year);
            DateDiffFunction.datePartNames.Put("quarter", DatePart.Quarter);
            DateDiffFunction.datePartNames.Put("qq", DatePart.Quarter);
            DateDiffFunction.datePartNames.Put("q", DatePart.Quarter);
            DateDiffFunction.datePartNames.Put("month", DatePart.Month);
            DateDiffFunction.datePartNames.Put("mm", DatePart.Month);
            DateDiffFunction.datePartNames.Put("m", DatePart.Month);
            DateDiffFunction.datePartNames.Put("dayofyear", DatePart.DayOfYear);
            DateDiffFunction.datePartNames.Put("dy", DatePart.DayOfYear);
            // 'y' resolves to DayOfYear, not Year, so DATEDIFF('y', a, b) measures days.
            DateDiffFunction.datePartNames.Put("y", DatePart.DayOfYear);
            DateDiffFunction.datePartNames.Put("day", DatePart.Day);
            DateDiffFunction.datePartNames.Put("dd", DatePart.Day);
            DateDiffFunction.datePartNames.Put("d", DatePart.Day);
            DateDiffFunction.datePartNames.Put("week", DatePart.Week);
            DateDiffFunction.datePartNames.Put("wk", DatePart.Week);
            DateDiffFunction.datePartNames.Put("ww", DatePart.Week);
            DateDiffFunction.datePartNames.Put("weekday", DatePart.Weekday);
            DateDiffFunction.datePartNames.Put("dw", DatePart.Weekday);
            DateDiffFunction.datePartNames.Put("hour", DatePart.Hour);
            DateDiffFunction.datePartNames.Put("hh", DatePart.Hour);
            DateDiffFunction.datePartNames.Put("minute", DatePart.Minute);
            DateDiffFunction.datePartNames.Put("mi", DatePart.Minute);
            DateDiffFunction.datePartNames.Put("n", DatePart.Minute);
            DateDiffFunction.datePartNames.Put("second", DatePart.Second);
            DateDiffFunction.datePartNames.Put("ss", DatePart.Second);
            DateDiffFunction.datePartNames.Put("s", DatePart.Second);
            DateDiffFunction.datePartNames.Put("millisecond", DatePart.Millisecond);
            DateDiffFunction.datePartNames.Put("ms", DatePart.Millisecond);
            DateDiffFunction.datePartNames.Put("microsecond", DatePart.Microsecond);
            DateDiffFunction.datePartNames.Put("mcs", DatePart.Microsecond);
            DateDiffFunction.datePartNames.Put("nanosecond", DatePart.Nanosecond);
            DateDiffFunction.datePartNames.Put("ns", DatePart.Nanosecond);
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            // Either date being null returns null before the unit is checked at all.
            if (IsNullArgument(args[1]) || IsNullArgument(args[2]))
            {
                return null;
            }
            // Both dates are converted with DateTimeParts(0L) as fallback, and this happens before
            // the unit is validated.
            DateTimeParts startDate = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[1], new DateTimeParts(0L));
            DateTimeParts endDate = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[2], new DateTimeParts(0L));
            // A null unit throws, and the message names this function through GetName().
            if (IsNullArgument(args[0]))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), new object[]
                {
                    GetName()
                });
            }
            // Lowercasing lets 'MONTH', 'Mm' and 'mm' all find the same entry.
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], "").ToLower();
            DatePart datePart = DatePart.None;
            if (DateDiffFunction.datePartNames.ContainsKey(text))
            {
                datePart = DateDiffFunction.datePartNames.Get(text);
            }
            switch (datePart)
            {
                case DatePart.Year:
                    // Diff is called on the end date with the start date as its argument, the
                    // reverse of the order in which they are passed to the function.
                    return endDate.Diff(startDate, 8);

                case DatePart.Quarter:
                    return endDate.Diff(startDate, 7);

                case DatePart.Month:
                    return endDate.Diff(startDate, 6);

                case DatePart.DayOfYear:
                // Day, day-of-year and weekday share one code, so 'd', 'dy' and 'dw' return the
                // same difference.
                case DatePart.Day:
                case DatePart.Weekday:
                    return endDate.Diff(startDate, 0);

                case DatePart.Week:
                    return endDate.Diff(startDate, 5);

                case DatePart.Hour:
                    return endDate.Diff(startDate, 1);

                case DatePart.Minute:
                    return endDate.Diff(startDate, 2);

                case DatePart.Second:
                    return endDate.Diff(startDate, 3);

                case DatePart.Millisecond:
                    return endDate.Diff(startDate, 4);

                case DatePart.Microsecond:
                    // Microsecond and nanosecond names are found in the table but rejected here,
                    // unlike an unknown name, which falls to the default case.
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Microsecond is not yet supported."), new object[0]);

                case DatePart.Nanosecond:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Nanosecond is not yet supported."), new object[0]);

                // DatePart.None lands here, so a misspelt unit shows its lowercased text in the
                // message.
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date part string [{0}],", new object[]
                    {
                        text
                    }), new object[0]);
            }
        }
    }
}
