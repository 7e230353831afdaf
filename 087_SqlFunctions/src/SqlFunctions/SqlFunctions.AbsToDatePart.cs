/*
 * Defines exceptions that carry a provider error code and a SQLSTATE, and scalar SQL functions
 * from ABS to DATEPART. Each function class hands its SQL name and three numbers to
 * SqlFunctionBase and overrides Evaluate. Evaluate starts with ValidateArgCount, usually returns
 * null when a needed argument is SQL NULL, and converts arguments through the shared
 * SqlFunctionBase.Converter. DATEADD, DATEDIFF, DATENAME and DATEPART lower-case their date-part
 * name, look it up in a static alias table filled by their static constructor, and switch on the
 * resulting code. Names the table lacks raise an error through ErrorMessages.CreateException.
 */
using System;
using System.Globalization;
using System.Text;

using EvdeFen.Sql;
using System.Runtime.Serialization;

namespace SqlFunctions
{
    [Serializable]
	class ConnectionFailedException : SqlErrorException 
	{
		/// <summary>
		/// Fixes the error code at 1 and the SQLSTATE at 08001, the standard state for a client
		/// that cannot establish a connection. No inner exception is kept.
		/// </summary>
		public ConnectionFailedException(string message, string details) : base(1, "08001", message, details, null) {
		}
	}

    [Serializable]
    abstract class SqlErrorException : ProviderException
    {
        /// <summary>
        /// Stores the numeric code and the SQLSTATE string next to the message, details and inner
        /// exception that ProviderException receives.
        /// </summary>
        public SqlErrorException(int code, string state, string message, string details, Exception ex) : base(message, details, ex)
        {
            this.errorCode = code;
            this.sqlState = state;
        }

        protected internal int errorCode;

        protected internal string sqlState;

        public int ErrorCode() {
            return errorCode;
        }

        public string SqlStateValue() {
            return sqlState;
        }

        /// <summary>
        /// Adds the code and SQLSTATE under the keys GetExceptionType and GetSqlState before the
        /// base class writes its own data. A null info is rejected before anything is written.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            info.AddValue("GetExceptionType", ErrorCode());
            info.AddValue("GetSqlState", SqlStateValue());

            base.GetObjectData(info, context);
        }
    }
    sealed class ReservedMarker
    {
        public ReservedMarker() {
        }
    }
    class AbsFunction : SqlFunctionBase
    {
        public AbsFunction() : base("ABS", 8, 1,1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // A NULL argument yields null. Any other value goes through GetValueAsDouble, so the
            // result is a double: -2.5 becomes 2.5, and an integer -3 becomes 3.0.
            if (IsNullValue(columns[0]))
                return (Object)null;
            return Math.Abs((Double)SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0));
        }
    }
    class AcosFunction : SqlFunctionBase
    {
        public AcosFunction() : base("ACOS", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            float value = SqlFunctionBase.Converter.GetValueAsFloat(columns[0], -2);
            // Math.Acos returns NaN outside -1..1, so such inputs return null here before it is
            // called.
            if ((-1 > value) || (value > 1))
                return null;
            return NullIfNotFinite(Math.Acos(value));
        }
    }
    class AsciiFunction : SqlFunctionBase
    {
        public AsciiFunction() : base("ASCII", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            String value = SqlFunctionBase.Converter.GetValueAsString(columns[0], "\u0000");
            // An empty string gives 0. Otherwise the result is the UTF-16 code of the first
            // character, so 'Abc' gives 65.
            return (value.Length <= 0) ? (Object)0 : (Object)(int)value[0];
        }
    }
    class AsinFunction : SqlFunctionBase
    {
        internal static char[] whitespaceChars = null;

        public AsinFunction() : base("ASIN", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            // Unlike ACOS, there is no range check here. Math.Asin returns NaN for values outside
            // -1..1, and that value is handed to NullIfNotFinite.
            Double value = SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0);
            return NullIfNotFinite(Math.Asin(value));
        }
    }
    class AtanFunction : SqlFunctionBase
    {
        public AtanFunction() : base("ATAN", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            Double value = SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0);
            return NullIfNotFinite(Math.Atan(value));
        }
    }
    class Atan2Function : SqlFunctionBase
    {
        private Atn2Function inner;

        public Atan2Function() : base("ATAN2", 8, 2, 2)
        {
            inner = new Atn2Function();
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            // ATAN2 keeps its own Atn2Function instance and forwards every call to it, so argument
            // checking and the result are those of ATN2.
            return inner.Evaluate(context, columns);
        }
    }
    class Atn2Function : SqlFunctionBase
    {
        public Atn2Function() : base("ATN2", 8, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0]) || IsNullValue(columns[1])) return null;
            // The first argument is y and the second is x, matching Math.Atan2(y, x). For example,
            // (1, 0) gives pi/2 and (0, -1) gives pi.
            Double y = SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0);
            Double x = SqlFunctionBase.Converter.GetValueAsDouble(columns[1], 0);
            return NullIfNotFinite(Math.Atan2(y, x));
        }
    }
    class CeilingFunction : SqlFunctionBase
    {
        public CeilingFunction() : base("CEILING", 11, 1, 255)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            // Only the first argument is read. The ceiling is taken as a double and then converted
            // to int, so 2.1 gives 3 and -2.1 gives -2.
            Double value = SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0);
            return SqlFunctionBase.Converter.GetValueAsInt(Math.Ceiling(value), 0);
        }
    }
    class CharFunction2 : SqlFunctionBase
    {
        public CharFunction2() : base("CHAR", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            int code = SqlFunctionBase.Converter.GetValueAsInt(columns[0], -1);
            // Codes 0 to 255 become a one-character string, so 65 gives "A". Any other code,
            // including negative ones, gives null.
            return (code >= 0) && (code <= 255) ? ((char)code).ToString() : null;
        }
    }
    class CharIndexFunction2 : SqlFunctionBase
    {
        private static IndexOfFormatter formatter = new IndexOfFormatter();

        public CharIndexFunction2() : base("CHARINDEX", 11, 2, 3)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0]) || IsNullValue(columns[1])) return null;
            string start;
            // The formatter receives the second argument as its input and the first argument, plus
            // the third when present, as parameters. Whatever string it produces is converted to
            // int for the result.
            if (columns.Length == 2)
                start = formatter.Format(SqlFunctionBase.Converter.GetValueAsString(columns[1], null), new string[] { SqlFunctionBase.Converter.GetValueAsString(columns[0], null) });
            else
                start = formatter.Format(SqlFunctionBase.Converter.GetValueAsString(columns[1], null), new string[] { SqlFunctionBase.Converter.GetValueAsString(columns[0], null), SqlFunctionBase.Converter.GetValueAsString(columns[2], null) });
            return SqlFunctionBase.Converter.GetValueAsInt(start, -1);
        }
    }
    class CharLengthFunction : SqlFunctionBase
    {
        public CharLengthFunction() : base("CHAR_LENGTH", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // Only a string is measured here, in UTF-16 code units. Every other value, including
            // null, is passed unchanged to a new OctetLengthFunction, which decides the result.
            if (columns[0] is String) return ((String)columns[0]).Length;
            return new OctetLengthFunction().Evaluate(context, columns);
        }
    }
    class ConcatFunction2 : SqlFunctionBase
    {
        public ConcatFunction2() : base("CONCAT", 16, 1, -1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            StringBuilder result = new StringBuilder();
            // Arguments are appended in order after string conversion, but a single NULL anywhere
            // makes the whole result null. CONCAT('a', NULL, 'b') gives null, not 'ab'.
            for (int i = 0; i < columns.Length; i++)
            {
                object o = columns[i];
                if (IsNullValue(o)) return null;
                result.Append(SqlFunctionBase.Converter.GetValueAsString(o, ""));
            }
            return result.ToString();
        }
    }
    class ContainsFunction2 : SqlFunctionBase
    {
        public ContainsFunction2() : base("CONTAINS", 11, 1, 3)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // A NULL text counts as not found and gives 0, while a NULL search string raises an
            // error. Otherwise the result is 1 or 0 from String.IndexOf(string), which compares
            // using the current culture.
            if (IsNullValue(columns[0])) return 0;
            if (IsNullValue(columns[1])) throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not a valid value.", new object[0]), new object[0]);
            String text = SqlFunctionBase.Converter.GetValueAsString(columns[0], null);
            String search = SqlFunctionBase.Converter.GetValueAsString(columns[1], null);
            return (text.IndexOf(search) >= 0) ? 1 : 0;
        }
    }
    class CosFunction2 : SqlFunctionBase
    {
        public CosFunction2() : base("COS", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            // Unlike ATAN or COT, the result is returned directly without going through
            // NullIfNotFinite.
            return Math.Cos(SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0));
        }
    }
    class CotFunction2 : SqlFunctionBase
    {
        public CotFunction2() : base("COT", 8, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[0])) return null;
            Double value = SqlFunctionBase.Converter.GetValueAsDouble(columns[0], 0);
            // The cotangent is computed as cos/sin. At 0 this is 1/0, which is positive infinity
            // in double arithmetic, and that value goes to NullIfNotFinite.
            return NullIfNotFinite(Math.Cos(value) / Math.Sin(value));
        }
    }
    class CurrentDateFunction2 : SqlFunctionBase
    {
        public CurrentDateFunction2() : base("CURRENT_DATE", 5, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // The clock is read once and rebuilt from its year, month and day, so the time of day
            // is dropped.
            DateValue now = DateValue.Now();
            return new DateValue(now.GetYear(), now.GetMonth(), now.GetDay());
        }
    }
    class CurrentTimeFunction : SqlFunctionBase
    {
        public CurrentTimeFunction() : base("CURRENT_TIME", 17, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            DateValue now = DateValue.Now();
            // The UseMIRORELTime connection option, false when unset, picks the result type. It is
            // either a TimeBase built from the clock parts or a DateValue holding only the time of
            // day.
            if (GetBoolDbOption(context.GetConnection(), DbOptions.UseMIRORELTime, false))
                return TimeBase.FromParts(now.GetHour(), now.GetMinute(), now.GetSecond(), now.GetMillisecond());
            else
            {
                // The constants count 10,000,000 ticks per second and 10,000 per millisecond. For
                // 01:02:03.004 this gives 36,000,000,000 + 1,200,000,000 + 30,000,000 + 40,000 =
                // 37,230,040,000, and SqlMetadataHelpers.UnixEpochTicks is added on top.
                DateValue time = new DateValue(now.GetHour() % 24 * 10000000L * 3600L + (long)(now.GetMinute()) * (10000000L * 60L) + (long)(now.GetSecond()) * (10000000L) + (long)(now.GetMillisecond()) * 10000L + SqlMetadataHelpers.UnixEpochTicks, false);
                time.SetTag(2);
                return time;
            }
        }
    }
    class CurrentTimestampFunction2 : SqlFunctionBase
    {
        public CurrentTimestampFunction2() : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // Unlike CURRENT_DATE and CURRENT_TIME, the clock value is returned whole, with both
            // date and time.
            return DateValue.Now();
        }
    }
    class DateFunction : SqlFunctionBase
    {
        public DateFunction() : base("DATE", 5, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            DateValue cal = null;
            // A DateValue argument is used as is. Anything else is converted, and any exception
            // from the conversion is swallowed, so an unreadable value gives null instead of an
            // error.
            if (columns[0] is DateValue) {
                cal = (DateValue)columns[0];
            }
            else {
                try {
                    cal = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(columns[0], null);
                }
                catch (Exception) {
                }
            }
            if (cal == null)
                return null;
            // Rebuilding from year, month and day drops the time part, and the tag is set on the
            // new object rather than on the argument.
            cal = new DateValue(cal.GetYear(), cal.GetMonth(), cal.GetDay());
            cal.SetTag(1);
            return cal;
        }
    }
    class DateAddFunction2 : SqlFunctionBase
    {
        /// <summary>
        /// One entry per DATEADD argument, handed out by GetArgumentTypes.
        /// </summary>
        private static int[] argumentTypes = new int[] { -99, -99, 6 };

        /// <summary>
        /// Shared by all DATEADD instances and filled once by the static constructor. Several
        /// aliases map to one code; for example, year, yy and yyyy all map to 0.
        /// </summary>
        private static SynchronizedHashtable datePartCodes = new SynchronizedHashtable();

        public DateAddFunction2() : base("DATEADD", 6, 3, 3)
        {
        }

        public override int[] GetArgumentTypes()
        {
            return argumentTypes;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // A NULL amount or date returns null before the date part is checked, so a NULL amount
            // gives null even when the part is NULL.
            if (IsNullValue(columns[1]) || IsNullValue(columns[2])) return null;
            long amount = SqlFunctionBase.Converter.GetValueAsLong(columns[1], 0);
            DateValue date;
            // A DateValue argument is copied through its ticks, so the Add calls below change the
            // new object, not the caller's value.
            if (columns[2] is DateValue){
                date = new DateValue(((DateValue)columns[2]).GetTicks());
            } else {
                date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(columns[2], new DateValue());
            }
            if (IsNullValue(columns[0]))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[] {
                    GetName()
                });
            }
            // Part names match case-insensitively through lower-casing. A name missing from the
            // table leaves code at -1 and reaches the default error.
            String part = SqlFunctionBase.Converter.GetValueAsString(columns[0], "").ToLower();
            int code = -1;
            if (datePartCodes.ContainsKey(part))
                code = (int)datePartCodes.GetValue(part);
            switch (code)
            {
                // Amounts are cast from long to int for years through minutes, while seconds and
                // milliseconds take the full long.
                case 0:
                    date.AddYears((int)amount);
                    break;
                case 1:
                    // A quarter is three months, so amount 2 adds 6 months.
                    date.AddMonths((int)amount * 3);
                    break;
                case 2:
                    date.AddMonths((int)amount);
                    break;
                // dayofyear, day and weekday all add whole days, so DATEADD('dy', 5, d) and
                // DATEADD('dd', 5, d) give the same date.
                case 3:
                    date.AddDays((int)amount);
                    break;
                case 4:
                    date.AddDays((int)amount);
                    break;
                case 5:
                    // A week adds seven days per unit, so amount 3 adds 21 days.
                    date.AddDays(7 * (int)amount);
                    break;
                case 6:
                    date.AddDays((int)amount);
                    break;
                case 7:
                    date.AddHours((int)amount);
                    break;
                case 8:
                    date.AddMinutes((int)amount);
                    break;
                case 9:
                    date.AddSeconds(amount);
                    break;
                case 10:
                    date.AddMilliseconds(amount);
                    break;
                case 11:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Microsecond is not yet supported.", new object[0]), new object[0]);
                case 12:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Nanosecond is not yet supported.", new object[0]), new object[0]);
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date part string [{0}],", new object[] {
                        part
                    }), new object[0]);
            }
            return date;
        }

        /// <summary>
        /// Builds the alias table once, before any DATEADD use. The microsecond and nanosecond
        /// aliases are present, but their codes lead to the not-supported errors in Evaluate.
        /// </summary>
        static DateAddFunction2()
        {
            datePartCodes.Put("year", 0);
            datePartCodes.Put("yy", 0);
            datePartCodes.Put("yyyy", 0);
            datePartCodes.Put("quarter", 1);
            datePartCodes.Put("qq", 1);
            datePartCodes.Put("q", 1);
            datePartCodes.Put("month", 2);
            datePartCodes.Put("mm", 2);
            datePartCodes.Put("m", 2);
            datePartCodes.Put("dayofyear", 3);
            datePartCodes.Put("dy", 3);
            datePartCodes.Put("y", 3);
            datePartCodes.Put("day", 4);
            datePartCodes.Put("dd", 4);
            datePartCodes.Put("d", 4);
            datePartCodes.Put("week", 5);
            datePartCodes.Put("wk", 5);
            datePartCodes.Put("ww", 5);
            datePartCodes.Put("weekday", 6);
            datePartCodes.Put("dw", 6);
            datePartCodes.Put("hour", 7);
            datePartCodes.Put("hh", 7);
            datePartCodes.Put("minute", 8);
            datePartCodes.Put("mi", 8);
            datePartCodes.Put("n", 8);
            datePartCodes.Put("second", 9);
            datePartCodes.Put("ss", 9);
            datePartCodes.Put("s", 9);
            datePartCodes.Put("millisecond", 10);
            datePartCodes.Put("ms", 10);
            datePartCodes.Put("microsecond", 11);
            datePartCodes.Put("mcs", 11);
            datePartCodes.Put("nanosecond", 12);
            datePartCodes.Put("ns", 12);
        }
    }
    class DateDiffFunction2 : SqlFunctionBase
    {
        private static SynchronizedHashtable datePartCodes;

        public DateDiffFunction2() : base("DATEDIFF", 12, 3, 3)
        {
        }

        /// <summary>
        /// Uses the same aliases and codes as DATEADD, kept in a separate table for DATEDIFF.
        /// </summary>
        static DateDiffFunction2() {
            datePartCodes = new SynchronizedHashtable();
            datePartCodes.Put("year", 0);
            datePartCodes.Put("yy", 0);
            datePartCodes.Put("yyyy", 0);
            datePartCodes.Put("quarter", 1);
            datePartCodes.Put("qq", 1);
            datePartCodes.Put("q", 1);
            datePartCodes.Put("month", 2);
            datePartCodes.Put("mm", 2);
            datePartCodes.Put("m", 2);
            datePartCodes.Put("dayofyear", 3);
            datePartCodes.Put("dy", 3);
            datePartCodes.Put("y", 3);
            datePartCodes.Put("day", 4);
            datePartCodes.Put("dd", 4);
            datePartCodes.Put("d", 4);
            datePartCodes.Put("week", 5);
            datePartCodes.Put("wk", 5);
            datePartCodes.Put("ww", 5);
            datePartCodes.Put("weekday", 6);
            datePartCodes.Put("dw", 6);
            datePartCodes.Put("hour", 7);
            datePartCodes.Put("hh", 7);
            datePartCodes.Put("minute", 8);
            datePartCodes.Put("mi", 8);
            datePartCodes.Put("n", 8);
            datePartCodes.Put("second", 9);
            datePartCodes.Put("ss", 9);
            datePartCodes.Put("s", 9);
            datePartCodes.Put("millisecond", 10);
            datePartCodes.Put("ms", 10);
            datePartCodes.Put("microsecond", 11);
            datePartCodes.Put("mcs", 11);
            datePartCodes.Put("nanosecond", 12);
            datePartCodes.Put("ns", 12);
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            if (IsNullValue(columns[1]) || IsNullValue(columns[2]))
                return null;
            // The second and third arguments are the start and end. The difference is computed on
            // end relative to start, so swapping them changes the sign of the result.
            DateValue start = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(columns[1], new DateValue(0L));
            DateValue end = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(columns[2], new DateValue(0L));
            if (IsNullValue(columns[0]))
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[] {
                    GetName()
                });
            String part = SqlFunctionBase.Converter.GetValueAsString(columns[0], "").ToLower();
            int code = -1;
            if (datePartCodes.ContainsKey(part))
                code = (int)datePartCodes.GetValue(part);
            // Each code picks a unit number for DateValue.DifferenceIn. dayofyear, day and weekday
            // all pass 0, so they give the same count.
            switch (code) {
                case 0:
                    return end.DifferenceIn(start, 8);
                case 1:
                    return end.DifferenceIn(start, 7);
                case 2:
                    return end.DifferenceIn(start, 6);
                case 3:
                    return end.DifferenceIn(start, 0);
                case 4:
                    return end.DifferenceIn(start, 0);
                case 5:
                    return end.DifferenceIn(start, 5);
                case 6:
                    return end.DifferenceIn(start, 0);
                case 7:
                    return end.DifferenceIn(start, 1);
                case 8:
                    return end.DifferenceIn(start, 2);
                case 9:
                    return end.DifferenceIn(start, 3);
                case 10:
                    return end.DifferenceIn(start, 4);
                case 11:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Microsecond is not yet supported.", new object[0]), new object[0]);
                case 12:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Nanosecond is not yet supported.", new object[0]), new object[0]);
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date part string [{0}],", new object[] { part }), new object[0]);
            }
        }
    }
    class DateFromPartsFunction2 : SqlFunctionBase
    {
        public DateFromPartsFunction2() : base("DATEFROMPARTS", 5, 3, 3)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // Any NULL part yields null. Otherwise the three values are converted to int and
            // passed to the DateValue constructor in year, month, day order.
            if (IsNullValue(columns[0]) || IsNullValue(columns[1]) || IsNullValue(columns[2])) return null;
            int year = SqlFunctionBase.Converter.GetValueAsInt(columns[0], 0);
            int month = SqlFunctionBase.Converter.GetValueAsInt(columns[1], 0);
            int day = SqlFunctionBase.Converter.GetValueAsInt(columns[2], 0);
            return new DateValue(year, month, day);
        }
    }
    class DateNameFunction2 : SqlFunctionBase
    {
        private static SynchronizedHashtable datePartCodes;

        public DateNameFunction2() : base("DATENAME", 16, 2, 2)
        {
        }

        /// <summary>
        /// Uses the same aliases as DATEADD, plus tzoffset and tz mapped to 13.
        /// </summary>
        static DateNameFunction2()
        {
            datePartCodes = new SynchronizedHashtable();
            datePartCodes.Put("year", 0);
            datePartCodes.Put("yy", 0);
            datePartCodes.Put("yyyy", 0);
            datePartCodes.Put("quarter", 1);
            datePartCodes.Put("qq", 1);
            datePartCodes.Put("q", 1);
            datePartCodes.Put("month", 2);
            datePartCodes.Put("mm", 2);
            datePartCodes.Put("m", 2);
            datePartCodes.Put("dayofyear", 3);
            datePartCodes.Put("dy", 3);
            datePartCodes.Put("y", 3);
            datePartCodes.Put("day", 4);
            datePartCodes.Put("dd", 4);
            datePartCodes.Put("d", 4);
            datePartCodes.Put("week", 5);
            datePartCodes.Put("wk", 5);
            datePartCodes.Put("ww", 5);
            datePartCodes.Put("weekday", 6);
            datePartCodes.Put("dw", 6);
            datePartCodes.Put("hour", 7);
            datePartCodes.Put("hh", 7);
            datePartCodes.Put("minute", 8);
            datePartCodes.Put("mi", 8);
            datePartCodes.Put("n", 8);
            datePartCodes.Put("second", 9);
            datePartCodes.Put("ss", 9);
            datePartCodes.Put("s", 9);
            datePartCodes.Put("millisecond", 10);
            datePartCodes.Put("ms", 10);
            datePartCodes.Put("microsecond", 11);
            datePartCodes.Put("mcs", 11);
            datePartCodes.Put("nanosecond", 12);
            datePartCodes.Put("ns", 12);
            datePartCodes.Put("tzoffset", 13);
            datePartCodes.Put("tz", 13);
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // The date part is checked first, so a NULL or empty part raises an error even when
            // the date is NULL. Only after that does a NULL date return null.
            if (IsNullValue(columns[0]) || SqlFunctionBase.Converter.GetValueAsString(columns[0], null).Length <= 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);
            }
            if (IsNullValue(columns[1])) return null;
            // The date is always turned into a string and parsed again, even when it is already a
            // DateValue.
            String text = SqlFunctionBase.Converter.GetValueAsString(columns[1], null);
            DateValue date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(text, new DateValue());
            int code = -1;
            if (datePartCodes.ContainsKey(SqlFunctionBase.Converter.GetValueAsString(columns[0], null).ToLower()))
                code = (int)datePartCodes.GetValue(SqlFunctionBase.Converter.GetValueAsString(columns[0], null).ToLower());
            switch (code)
            {
                case 0:
                    return "" + date.GetYear();
                case 1:
                    // Numeric parts are returned as strings by concatenation with "". Quarter is
                    // (month - 1) / 3 + 1 in integer division, so May gives 4 / 3 = 1, plus 1,
                    // which is 2.
                    return "" + ((date.GetMonth() - 1) / 3 + 1);
                case 2:
                    return date.Format("MMMM");
                case 3:
                    return "" + date.GetDayOfYear();
                case 4:
                    return "" + date.GetDay();
                case 5:
                    // Week numbers use the Gregorian calendar with weeks starting on Sunday, and
                    // week 1 is the week that holds 1 January, whatever the current culture.
                    return "" + (new GregorianCalendar().GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday));
                case 6:
                    return date.Format("dddd");
                case 7:
                    return "" + date.GetHour();
                case 8:
                    return "" + date.GetMinute();
                case 9:
                    return "" + date.GetSecond();
                case 10:
                    return "" + date.GetMillisecond();
                case 11:
                    return date.Format("");
                case 12:
                    return date.Format("");
                case 13:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("TZoffset is not yet supported.", new object[0]), new object[0]);
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
            }
        }
    }
    class DatePartFunction2 : SqlFunctionBase
    {
        private static SynchronizedHashtable datePartCodes;

        public DatePartFunction2() : base("DATEPART", 11, 2, 3)
        {
        }

        /// <summary>
        /// Extends the DATENAME aliases with the ISO week, ISO weekday and ISO year codes 14 to 16.
        /// </summary>
        static DatePartFunction2()
        {
            datePartCodes = new SynchronizedHashtable();
            datePartCodes.Put("year", 0);
            datePartCodes.Put("yy", 0);
            datePartCodes.Put("yyyy", 0);
            datePartCodes.Put("quarter", 1);
            datePartCodes.Put("qq", 1);
            datePartCodes.Put("q", 1);
            datePartCodes.Put("month", 2);
            datePartCodes.Put("mm", 2);
            datePartCodes.Put("m", 2);
            datePartCodes.Put("dayofyear", 3);
            datePartCodes.Put("dy", 3);
            datePartCodes.Put("y", 3);
            datePartCodes.Put("day", 4);
            datePartCodes.Put("dd", 4);
            datePartCodes.Put("d", 4);
            datePartCodes.Put("week", 5);
            datePartCodes.Put("wk", 5);
            datePartCodes.Put("ww", 5);
            datePartCodes.Put("weekday", 6);
            datePartCodes.Put("dw", 6);
            datePartCodes.Put("hour", 7);
            datePartCodes.Put("hh", 7);
            datePartCodes.Put("minute", 8);
            datePartCodes.Put("mi", 8);
            datePartCodes.Put("n", 8);
            datePartCodes.Put("second", 9);
            datePartCodes.Put("ss", 9);
            datePartCodes.Put("s", 9);
            datePartCodes.Put("millisecond", 10);
            datePartCodes.Put("ms", 10);
            datePartCodes.Put("microsecond", 11);
            datePartCodes.Put("mcs", 11);
            datePartCodes.Put("nanosecond", 12);
            datePartCodes.Put("ns", 12);
            datePartCodes.Put("tzoffset", 13);
            datePartCodes.Put("tz", 13);
            datePartCodes.Put("iso_week", 14);
            datePartCodes.Put("isowk", 14);
            datePartCodes.Put("isoww", 14);
            datePartCodes.Put("isoweek", 14);
            datePartCodes.Put("isodow", 15);
            datePartCodes.Put("isoyear", 16);
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] columns)
        {
            ValidateArgCount(columns);
            // As in DATENAME, the part must be present before a NULL date is allowed to return
            // null.
            if (IsNullValue(columns[0]) || SqlFunctionBase.Converter.GetValueAsString(columns[0], null).Length <= 0)
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);
            String part = SqlFunctionBase.Converter.GetValueAsString(columns[0], null).ToLower();
            if (IsNullValue(columns[1])) return null;
            DateValue date;
            // A DateValue is used directly. Other values are read as text, where a null or empty
            // string returns null before any parsing.
            if (columns[1] is DateValue)
                date = (DateValue)columns[1];
            else {
                String text = SqlFunctionBase.Converter.GetValueAsString(columns[1], null);
                if (StringUtil2.IsNullOrEmpty(text))
                    return null;
                date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(text, new DateValue());
            }
            // The optional third argument sets the first day of the week, 1 to 7, and defaults to
            // 7 when absent or empty. Text that is not an integer, or is out of range, raises the
            // error below.
            String dateFirstText = "";
            if (columns.Length > 2)
                dateFirstText = SqlFunctionBase.Converter.GetValueAsString(columns[2], null);
            int dateFirst = 7;
            bool valid = false;
            try {
                if (dateFirstText != null && dateFirstText.Length > 0)
                    dateFirst = Int32.Parse(dateFirstText);
                if (dateFirst >= 1 && dateFirst <= 7)
                    valid = true;
            }
            catch(Exception) {
                valid = false;
            }
            if (!valid)
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);
            // The setting is rotated so that dateFirst - 1 is a System.DayOfWeek value. A setting
            // of 7 becomes 1 (Sunday), and 1 becomes 2 (Monday).
            dateFirst = (dateFirst % 7) + 1;
            int code = -1;
            if (datePartCodes.ContainsKey(part))
                code = (int)datePartCodes.GetValue(part);
            switch (code)
            {
                case 0:
                    return date.GetYear();
                case 1:
                    return (date.GetMonth() - 1) / 3 + 1;
                case 2:
                    return date.GetMonth();
                case 3:
                    return date.GetDayOfYear();
                case 4:
                    return date.GetDay();
                case 5:
                    // Week numbers follow the current culture's calendar, with week 1 holding 1
                    // January and weeks starting on the chosen first day. The number is returned
                    // as a string, not an int.
                    return ""+CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstDay, (System.DayOfWeek)(dateFirst-1));
                case 6:
                    // The weekday is shifted so the chosen first day counts as 1, wrapping with
                    // +8. With dateFirst 2, weekday 1 gives 1 - 2 + 8 = 7 and weekday 2 gives 1.
                    int weekday = date.GetDayOfWeek() + 1;
                    if (weekday >= dateFirst)
                        return weekday - dateFirst + 1;
                    else
                        return weekday - dateFirst + 8;
                case 7:
                    return date.GetHour();
                case 8:
                    return date.GetMinute();
                case 9:
                    return date.GetSecond();
                case 10:
                    return date.GetMillisecond();
                case 11:
                    return StringUtil2.ToInt(date.Format(""), 0);
                case 12:
                    return StringUtil2.ToInt(date.Format(""), 0);
                case 13:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("TZoffset is not yet supported.", new object[0]), new object[0]);
                case 14:
                    return date.GetIsoWeek();
                case 15:
                    return date.GetIsoDayOfWeek();
                case 16:
                    return date.GetIsoYear();
                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
            }
        }
    }
}
