/*
 * Implements DATEADD(datepart, number, date). The date part name is lowercased and looked up in a
 * static alias table, the number is read as a long, and the date becomes a new DateTimeValue that
 * is shifted and returned. If n holds for the number or the date, the result is null before the
 * date part is ever checked. A date part for which n holds, or one that is unknown, microsecond or
 * nanosecond, throws through ErrorFactory3.
 */
using System;

namespace DataAccess
{
internal class DateAddFunction : FunctionBase {
        /// <summary>
        /// Shared array returned by GetParameterCounts, with one entry per DATEADD argument.
        /// </summary>
        private static int[] ParameterTypes = new int[]
		{
			-99,
			-99,
			6
		};
        private static ColumnIndex DatePartMap;
        /// <summary>
        /// Fills DatePartMap once per process. Aliases with the same code are interchangeable:
        /// "year", "yy" and "yyyy" all reach case 0. Note that "y" maps to day of year (3), not
        /// year, "m" maps to month, and "mi" and "n" map to minutes.
        /// </summary>
        static DateAddFunction() {
            DatePartMap = new ColumnIndex();
            DatePartMap.Y("year", 0);
            DatePartMap.Y("yy", 0);
            DatePartMap.Y("yyyy", 0);
            DatePartMap.Y("quarter", 1);
            DatePartMap.Y("qq", 1);
            DatePartMap.Y("q", 1);
            DatePartMap.Y("month", 2);
            DatePartMap.Y("mm", 2);
            DatePartMap.Y("m", 2);
            DatePartMap.Y("dayofyear", 3);
            DatePartMap.Y("dy", 3);
            DatePartMap.Y("y", 3);
            DatePartMap.Y("day", 4);
            DatePartMap.Y("dd", 4);
            DatePartMap.Y("d", 4);
            DatePartMap.Y("week", 5);
            DatePartMap.Y("wk", 5);
            DatePartMap.Y("ww", 5);
            DatePartMap.Y("weekday", 6);
            DatePartMap.Y("dw", 6);
            DatePartMap.Y("hour", 7);
            DatePartMap.Y("hh", 7);
            DatePartMap.Y("minute", 8);
            DatePartMap.Y("mi", 8);
            DatePartMap.Y("n", 8);
            DatePartMap.Y("second", 9);
            DatePartMap.Y("ss", 9);
            DatePartMap.Y("s", 9);
            DatePartMap.Y("millisecond", 10);
            DatePartMap.Y("ms", 10);
            DatePartMap.Y("microsecond", 11);
            DatePartMap.Y("mcs", 11);
            DatePartMap.Y("nanosecond", 12);
            DatePartMap.Y("ns", 12);
        }
        public DateAddFunction() : base("DATEADD", 6, 3, 3) {
        }
        public override int[] GetParameterCounts() {
            return DateAddFunction.ParameterTypes;
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            // This check comes before args[0] is inspected, so a null-like date returns null even
            // when the date part string is invalid.
            if (this.n(args[1]) || this.n(args[2])) {
                return null;
            }
            // The amount is read as a long, but every case except seconds and milliseconds narrows
            // it with an (int) cast. In the default unchecked context that cast keeps only the low
            // 32 bits.
            long valueAsLong = x.GetValueAsLong(args[1], 0L);
            DateTimeValue date;
            // A DateTimeValue argument is not shifted directly: a new instance is built from its x
            // value first. Other types are converted, with a fresh DateTimeValue as the fallback.
            if (args[2] is DateTimeValue) {
                date = new DateTimeValue(((DateTimeValue)args[2]).x());
            } else {
                date = x.GetValueAsMIRORELDateTime(args[2], new DateTimeValue());
            }
            if (this.n(args[0])) {
                throw ErrorFactory3.Y("Function", ErrorFactory3.E("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[]
				{
					this.GetName()
				});
            }
            // ToLower lets "YEAR" or "Yy" match the lowercase keys. An unknown key leaves datePart
            // at -1 and falls to the default case, which puts the key in the message.
            string key = x.GetValueAsString(args[0], "").ToLower();
            int datePart = -1;
            if (DateAddFunction.DatePartMap.ContainsKey(key)) {
                datePart = (int)DateAddFunction.DatePartMap.T(key);
            }
            switch (datePart) {
                case 0:
                    date.iY((int)valueAsLong);
                    break;
                // A quarter is added as three months, so DATEADD('q', 2, d) calls a with 6.
                case 1:
                    date.a((int)valueAsLong * 3);
                    break;
                case 2:
                    date.a((int)valueAsLong);
                    break;
                // Day of year, day and weekday each add whole days through q. Weeks add seven days
                // each, so 'wk' with 2 passes 14.
                case 3:
                    date.q((int)valueAsLong);
                    break;
                case 4:
                    date.q((int)valueAsLong);
                    break;
                case 5:
                    date.q(7 * (int)valueAsLong);
                    break;
                case 6:
                    date.q((int)valueAsLong);
                    break;
                // Hours, minutes, seconds and milliseconds go to V, J, f and x in turn. Only
                // seconds and milliseconds receive the full long.
                case 7:
                    date.V((int)valueAsLong);
                    break;
                case 8:
                    date.J((int)valueAsLong);
                    break;
                case 9:
                    date.f(valueAsLong);
                    break;
                case 10:
                    date.x(valueAsLong);
                    break;
                // Microsecond and nanosecond are recognised names, yet both throw with their own
                // message.
                case 11:
                    throw ErrorFactory3.Y("Function", ErrorFactory3.E("Microsecond is not yet supported.", new object[0]), new object[0]);
                case 12:
                    throw ErrorFactory3.Y("Function", ErrorFactory3.E("Nanosecond is not yet supported.", new object[0]), new object[0]);
                default:
                    throw ErrorFactory3.Y("Function", ErrorFactory3.E("Invalid date part string [{0}],", new object[]
					{
						key
					}), new object[0]);
            }
            return date;
        }
    }
}
