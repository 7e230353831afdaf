/*
 * Adds a signed amount of a named date part to a date, with arguments in the order unit, amount,
 * date. The unit alias is lowercased and looked up in a static table that the static constructor
 * builds once. The resolved DatePart then picks which Add call runs on the converted date. A null
 * amount or date returns null, while a null or unknown unit, and microsecond or nanosecond units,
 * raise exceptions.
 */
using System;

namespace ODataProvider
{
    internal class DateAddFunction : SqlFunctionBase
    {
        /// <summary>
        /// Per-argument type codes reported through GetArgumentTypes; set once in the static
        /// constructor and shared by every instance.
        /// </summary>
        private static int[] argumentTypes;

        /// <summary>
        /// Maps a lowercase unit alias to a DatePart; a key absent from it leaves the lookup at
        /// DatePart.None.
        /// </summary>
        private static KeyValueMap<string, DatePart> datePartNames;

        public DateAddFunction() : base("DATEADD", 6, 3, 3)
        {
        }

        public override int[] GetArgumentTypes()
        {
            return argumentTypes;
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            // Null amount or date is checked before the unit. So DATEADD(NULL, 1, NULL) returns
            // null, while DATEADD(NULL, 1, d) throws.
            if (IsNullArgument(args[1]) || IsNullArgument(args[2]))
            {
                return null;
            }
            if (IsNullArgument(args[0]))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), new object[]
                {
                    GetName()
                });
            }
            long amount = SqlFunctionBase.converter.GetValueAsLong(args[1], 0L);
            // The date goes through the context's client converter, whereas the amount and unit
            // use the shared static converter.
            DateTimeParts dateTime = context.GetClientConverter().GetValueAsMIRORELDateTime(args[2], new DateTimeParts());
            // Lowercasing makes the lookup case-insensitive, so 'YYYY' and 'Qq' resolve like
            // 'yyyy' and 'qq'.
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], "").ToLower();
            DatePart datePart = DatePart.None;
            if (DateAddFunction.datePartNames.ContainsKey(text))
            {
                datePart = DateAddFunction.datePartNames.Get(text);
            }
            switch (datePart)
            {
                case DatePart.Year:
                    // The Year through Minute cases cast the long amount to int, while Second and
                    // Millisecond pass the long through as it is.
                    dateTime.AddYears((int)amount);
                    break;
                case DatePart.Quarter:
                    // Quarters are added as months: DATEADD('q', 2, d) calls AddMonths(6).
                    dateTime.AddMonths((int)amount * 3);
                    break;
                case DatePart.Month:
                    dateTime.AddMonths((int)amount);
                    break;
                case DatePart.DayOfYear:
                // Day, day-of-year and weekday aliases all add plain days, so 'dy', 'd' and 'dw'
                // give the same result.
                case DatePart.Day:
                case DatePart.Weekday:
                    dateTime.AddDays((int)amount);
                    break;
                case DatePart.Week:
                    // A week adds seven days per unit, so 3 weeks adds 21 days.
                    dateTime.AddDays(7 * (int)amount);
                    break;
                case DatePart.Hour:
                    dateTime.AddHours((int)amount);
                    break;
                case DatePart.Minute:
                    dateTime.AddMinutes((int)amount);
                    break;
                case DatePart.Second:
                    dateTime.AddSeconds(amount);
                    break;
                case DatePart.Millisecond:
                    dateTime.AddMilliseconds(amount);
                    break;
                case DatePart.Microsecond:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Microsecond is not yet supported."), new object[0]);

                case DatePart.Nanosecond:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Nanosecond is not yet supported."), new object[0]);

                // Reached for DatePart.None, which an alias missing from the table produces, such
                // as 'days' or 'yr'.
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date part string [{0}],", new object[]
                    {
                        text
                    }), new object[0]);
            }
            // The Add calls act on dateTime itself, and that same object is returned.
            return dateTime;
        }

        static DateAddFunction()
        {
            // Three entries, one per argument position of DATEADD.
            DateAddFunction.argumentTypes = new int[] { -99, -99, 6 };
            DateAddFunction.datePartNames = new KeyValueMap<string, DatePart>();
            // Keys must be lowercase because Evaluate lowercases the input before lookup. Note
            // that 'y' maps to DayOfYear, 'm' to Month and 'n' to Minute.
            DateAddFunction.datePartNames.Put("year", DatePart.Year);
            DateAddFunction.datePartNames.Put("yy", DatePart.Year);
            DateAddFunction.datePartNames.Put("yyyy", DatePart.Year);
            DateAddFunction.datePartNames.Put("quarter", DatePart.Quarter);
            DateAddFunction.datePartNames.Put("qq", DatePart.Quarter);
            DateAddFunction.datePartNames.Put("q", DatePart.Quarter);
            DateAddFunction.datePartNames.Put("month", DatePart.Month);
            DateAddFunction.datePartNames.Put("mm", DatePart.Month);
            DateAddFunction.datePartNames.Put("m", DatePart.Month);
            DateAddFunction.datePartNames.Put("dayofyear", DatePart.DayOfYear);
            DateAddFunction.datePartNames.Put("dy", DatePart.DayOfYear);
            DateAddFunction.datePartNames.Put("y", DatePart.DayOfYear);
            DateAddFunction.datePartNames.Put("day", DatePart.Day);
            DateAddFunction.datePartNames.Put("dd", DatePart.Day);
            DateAddFunction.datePartNames.Put("d", DatePart.Day);
            DateAddFunction.datePartNames.Put("week", DatePart.Week);
            DateAddFunction.datePartNames.Put("wk", DatePart.Week);
            DateAddFunction.datePartNames.Put("ww", DatePart.Week);
            DateAddFunction.datePartNames.Put("weekday", DatePart.Weekday);
            DateAddFunction.datePartNames.Put("dw", DatePart.Weekday);
            DateAddFunction.datePartNames.Put("hour", DatePart.Hour);
            DateAddFunction.datePartNames.Put("hh", DatePart.Hour);
            DateAddFunction.datePartNames.Put("minute", DatePart.Minute);
            DateAddFunction.datePartNames.Put("mi", DatePart.Minute);
            DateAddFunction.datePartNames.Put("n", DatePart.Minute);
            DateAddFunction.datePartNames.Put("second", DatePart.Second);
            DateAddFunction.datePartNames.Put("ss", DatePart.Second);
            DateAddFunction.datePartNames.Put("s", DatePart.Second);
            DateAddFunction.datePartNames.Put("millisecond", DatePart.Millisecond);
            DateAddFunction.datePartNames.Put("ms", DatePart.Millisecond);
            DateAddFunction.datePartNames.Put("microsecond", DatePart.Microsecond);
            DateAddFunction.datePartNames.Put("mcs", DatePart.Microsecond);
            DateAddFunction.datePartNames.Put("nanosecond", DatePart.Nanosecond);
            DateAddFunction.datePartNames.Put("ns", DatePart.Nanosecond);
        }
    }
}
