/*
 * Holds the single process-wide table that maps SQL function names to IFunction instances.
 * GetFunctions builds the table on its first call and returns the same map on every later call.
 * One instance of each registered object therefore serves every query that uses its name. Names
 * are matched without regard to case under the current culture. Some names share a class, each
 * receiving its own instance.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class FunctionRegistry
    {
        /// <summary>
        /// Built on first use, under a lock, so no thread sees the map before it is full.
        /// </summary>
        private static FunctionMap<String, IFunction> Dict;

        /// <summary>
        /// Guards both the null check and the filling of Dict. Every GetFunctions call takes it, so
        /// a second caller waits until the first has added all entries.
        /// </summary>
        private static readonly object DictLock = new object();

        /// <summary>
        /// Returns the shared map itself, so any change a caller makes to it is seen by all later
        /// callers.
        /// </summary>
        public static FunctionMap<String, IFunction> GetFunctions()
        {

            lock (DictLock)
            {
            // Only the first call finds Dict null and fills it; later calls go straight to the
            // return.
            if (Dict == null)
            {
                // Case-insensitive keys let a query write abs, Abs or ABS and reach the same
                // function.
                Dict = new FunctionMap<string, IFunction>(StringComparer.CurrentCultureIgnoreCase);
                // Each Add stores one object that is reused for every call of that name. Per-call
                // state kept in instance fields would therefore carry over between calls and
                // threads.
                Dict.Add("ABS", new AbsFunction());
                Dict.Add("EXPR", new ExpressionFunction());
                Dict.Add("SUBSTRING", new SubstringFunction());
                Dict.Add("JSON_ESCAPE", new JsonEscapeFunction());
                Dict.Add("JSON_EXTRACT", new JsonExtractFunction());
                Dict.Add("JSON_AVG", new JsonAverageFunction());
                Dict.Add("JSON_COUNT", new JsonCountFunction());
                Dict.Add("JSON_MAX", new JsonMaxFunction());
                Dict.Add("JSON_MIN", new JsonMinFunction());
                Dict.Add("JSON_SUM", new JsonCollectionFactory());
                Dict.Add("CONCAT", new ConcatFunction());
                Dict.Add("UPPER", new UpperFunction());
                Dict.Add("ASCII", new AsciiFunction());
                Dict.Add("CHAR", new CharFunction());
                Dict.Add("CHARINDEX", new CharIndexFunction());
                Dict.Add("INDEXOF", new IndexOfFunction());
                Dict.Add("CONTAINS", new ContainsFunction());
                Dict.Add("LEN", new LenFunction());
                Dict.Add("LTRIM", new LTrimFunction());
                Dict.Add("NCHAR", new NCharFunction());
                Dict.Add("SOUNDEX", new SoundexFunction());
                Dict.Add("SPACE", new SpaceFunction());
                Dict.Add("TRIM", new TrimFunction());
                Dict.Add("RTRIM", new RTrimFunction());
                Dict.Add("UNICODE", new UnicodeFunction());
                Dict.Add("PATINDEX", new PatIndexFunction());
                Dict.Add("STR", new StrFunction());
                Dict.Add("QUOTENAME", new QuoteNameFunction());
                Dict.Add("STUFF", new StuffFunction());
                Dict.Add("REPLACE", new ReplaceFunction());
                Dict.Add("FORMAT", new FormatFunction());
                Dict.Add("REPLICATE", new ReplicateFunction());
                Dict.Add("LEFT", new LeftFunction());
                Dict.Add("REVERSE", new ReverseFunction());
                Dict.Add("RIGHT", new RightFunction());
                Dict.Add("LOWER", new LowerFunction());
                Dict.Add("STARTSWITH", new StartsWithFunction());
                Dict.Add("ENDSWITH", new EndsWithFunction());
                Dict.Add("XML_ESCAPE", new XmlEscapeFunction());
                Dict.Add("XML_EXTRACT", new XmlExtractFunction());
                Dict.Add("TOSTRING", new ToStringFunction());
                Dict.Add("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
                Dict.Add("DATEFROMPARTS", new DateFromPartsFunction());
                Dict.Add("DATENAME", new DateNameFunction());
                Dict.Add("DATEPART", new DatePartFunction());
                Dict.Add("DATETIME2FROMPARTS", new DateTime2FromPartsFunction());
                // EOMONTH and LAST_DAY are two separate EomonthFunction instances with the same
                // behaviour. Both report EOMONTH through GetName, which also names the result
                // column built in Prepare.
                Dict.Add("EOMONTH", new EomonthFunction());
                Dict.Add("LAST_DAY", new EomonthFunction());
                Dict.Add("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());
                Dict.Add("ISALPHABETIC", new IsAlphabeticFunction());
                Dict.Add("ISALPHANUMERIC", new IsAlphanumericFunction());
                Dict.Add("ISDATE", new IsDateFunction());
                Dict.Add("ISNUMERIC", new IsNumericFunction());
                Dict.Add("SYSUTCDATETIME", new SysUtcDateTimeFunction());
                Dict.Add("DATETIMEFROMPARTS", new DateTimeFromPartsFunction());
                Dict.Add("TIMEFROMPARTS", new TimeFromPartsFunction());
                Dict.Add("YEAR", new YearFunction());
                Dict.Add("MONTH", new MonthFunction());
                // DAY is registered here and DAYOFMONTH further down; DAYOFMONTH wraps a private
                // DayFunction of its own rather than this instance.
                Dict.Add("DAY", new DayFunction());
                Dict.Add("DATEDIFF", new DateDiffFunction());
                Dict.Add("DATEADD", new DateAddFunction());
                Dict.Add("FROM_UNIXTIME", new FromUnixTimeFunction());
                Dict.Add("ACOS", new AcosFunction());
                Dict.Add("ASIN", new AsinFunction());
                Dict.Add("ATAN", new AtanFunction());
                Dict.Add("ATN2", new Atn2Function());
                // CEIL gets its own CeilingFunction instance, so the two names behave alike.
                Dict.Add("CEILING", new CeilingFunction());
                Dict.Add("CEIL", new CeilingFunction());
                Dict.Add("COS", new CosFunction());
                Dict.Add("COT", new CotFunction());
                Dict.Add("DEGREES", new DegreesFunction());
                Dict.Add("EXP", new ExpFunction());
                Dict.Add("FLOOR", new FloorFunction());
                Dict.Add("LOG", new LogFunction());
                Dict.Add("LOG10", new Log10Function());
                Dict.Add("PI", new PiFunction());
                Dict.Add("POWER", new PowerFunction());
                Dict.Add("RADIANS", new RadiansFunction());
                Dict.Add("RAND", new RandFunction());
                Dict.Add("ROUND", new RoundFunction());
                Dict.Add("SIGN", new SignFunction());
                Dict.Add("SIN", new SinFunction());
                Dict.Add("SQRT", new SqrtFunction());
                Dict.Add("SQUARE", new SquareFunction());
                Dict.Add("TAN", new TanFunction());
                Dict.Add("CURRENT_DATE", new CurrentDateFunction());
                Dict.Add("GETDATE", new GetDateFunction());
                Dict.Add("GETUTCDATE", new GetUtcDateFunction());
                Dict.Add("SYSDATETIME", new SysDateTimeFunction());
                Dict.Add("STRTODATE", new StrToDateFunction());
                Dict.Add("HEX", new HexFunction());
                Dict.Add("FDQUARTER", new FirstDayOfQuarterFunction());
                Dict.Add("LDQUARTER", new LastDayOfQuarterFunction());
                Dict.Add("FDMONTH", new FirstDayOfMonthFunction());
                Dict.Add("LDMONTH", new LastDayOfMonthFunction());
                Dict.Add("FDWEEK", new FirstDayOfWeekFunction());
                Dict.Add("LDWEEK", new LastDayOfWeekFunction());
                Dict.Add("NEGATE", new NegateFunction());
                Dict.Add("QUARTER", new QuarterFunction());
                Dict.Add("MOD", new ModFunction());
                Dict.Add("WEEK", new WeekFunction());
                Dict.Add("HOUR", new HourFunction());
                Dict.Add("MINUTE", new MinuteFunction());
                Dict.Add("SECOND", new SecondFunction());
                // DAYOFWEEK returns a day number one higher than the GetDayOfWeek value used
                // inside the truncation functions.
                Dict.Add("DAYOFWEEK", new DayOfWeekFunction());
                Dict.Add("DAYOFMONTH", new DayOfMonthFunction());
                Dict.Add("DAYOFYEAR", new DayOfYearFunction());
                Dict.Add("LOCATE", new LocateFunction());
                Dict.Add("ATAN2", new Atan2Function());
                Dict.Add("CHAR_LENGTH", new CharLengthFunction());
                Dict.Add("OCTET_LENGTH", new GenericFunction2());
                // These three date functions differ in their arguments. DATE_FORMAT takes a date
                // and a %-code pattern. DATE_TRUNC takes the date first, then a format code such
                // as YYYY or MM. DATE_TRUNC2 takes a lower-case unit name first, then the date.
                Dict.Add("DATE_FORMAT", new DateFormatFunction());
                Dict.Add("TRUNC", new TruncFunction());
                Dict.Add("DATE_TRUNC", new DateTruncFunction());
                Dict.Add("DATE_TRUNC2", new DateTrunc2Function());
                Dict.Add("DATE", new DateFunction());
                Dict.Add("FILESIZE", new FileSizeFunction());
                Dict.Add("FILEMODIFIEDTIME", new FileModifiedTimeFunction());
                Dict.Add("TO_DAYS", new ToDaysFunction());
                Dict.Add("LAST_WEEK", new LastWeekFunction());
                Dict.Add("LAST_MONTH", new LastMonthFunction());
                Dict.Add("LAST_YEAR", new LastYearFunction());
                Dict.Add("GREATEST", new GreatestFunction());
                Dict.Add("LEAST", new LeastFunction());
                Dict.Add("FROM_DAYS", new FromDaysFunction());
                Dict.Add("_ROW_NUMBER_", new RowNumberFunction());
                Dict.Add("HASHBYTES", new HashBytesFunction());
                Dict.Add("MASK", new MaskFunction());
                Dict.Add("EXTRACT", new ExtractFunction());
                Dict.Add("POSITION", new PositionFunction());
                Dict.Add("CURRENT_TIME", new CurrentTimeFunction());
                Dict.Add("DAYNAME", new DayNameFunction());
                Dict.Add("MONTHNAME", new MonthNameFunction());
                Dict.Add("MAKEDATE", new MakeDateFunction());
                Dict.Add("SPLIT", new SplitFunction());
                Dict.Add("STRING_COMPARE", new StringCompareFunction());
            }
            }

            // The return sits outside the lock, but by then Dict is fully built, because it is
            // assigned and filled inside that same lock.
            return Dict;

        }
    }

}
