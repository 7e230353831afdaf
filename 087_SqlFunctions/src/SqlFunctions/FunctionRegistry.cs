/*
 * Holds the single table that maps SQL function names to the objects that implement them.
 * GetFunctions builds the table on its first call, under a static lock, with a current-culture
 * case-insensitive comparer. Later calls return that same instance. Each name is passed to
 * functions.Jy with a new function object, and a few implementations are listed under two names,
 * each with its own instance.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {
    internal class FunctionRegistry {
        /// <summary>
        /// Built on first use, under a lock, so no thread sees the map before it is full.
        /// </summary>
        private static FunctionTable<String, IFunction> functions;

        /// <summary>
        /// Guards both the null check and the whole build. Every call to GetFunctions takes it,
        /// even after the table exists.
        /// </summary>
        private static readonly object functionsLock = new object();

        /// <summary>
        /// The function objects in the returned table are shared by all callers and threads, so an
        /// implementation must not keep per-call state in its fields.
        /// </summary>
        public static FunctionTable<String, IFunction> GetFunctions() {
            lock(functionsLock) {
            // Only the first caller finds null and builds the table; every later caller goes
            // straight to the return.
            if(functions == null) {
                // Built with StringComparer.CurrentCultureIgnoreCase as its comparer, under which
                // "abs" and "ABS" compare equal.
                functions = new FunctionTable<String, IFunction>(
                        (IComparer<String>)StringComparer.CurrentCultureIgnoreCase);

                // The key given here is what the table is built with. Prepare instead puts the
                // object's own GetName into the metadata it returns.
                functions.Jy("ABS", new AbsFunction());
                functions.Jy("EXPR", new ExpressionFunction());
                functions.Jy("SUBSTRING", new SubstringFunction());

                // json
                functions.Jy("JSON_EXTRACT", new JsonExtractFunction());
                functions.Jy("JSON_AVG", new JsonAverageFunction());
                functions.Jy("JSON_COUNT", new JsonCountFunction());
                functions.Jy("JSON_MAX", new JsonMaxFunction());
                functions.Jy("JSON_MIN", new JsonMinFunction());
                functions.Jy("JSON_SUM", new JsonSumFunction());

                // String functions follow. ENDSWITH maps to EndsWithFunction2, which returns 1 or
                // 0 rather than a bool.
                functions.Jy("CONCAT", new ConcatFunction2());
                functions.Jy("UPPER", new UpperFunction());
                functions.Jy("ASCII", new AsciiFunction());
                functions.Jy("CHAR", new CharFunction2());
                functions.Jy("CHARINDEX", new CharIndexFunction2());
                functions.Jy("INDEXOF", new IndexOfFunction());
                functions.Jy("CONTAINS", new ContainsFunction2());
                functions.Jy("LEN", new LenFunction());
                functions.Jy("LTRIM", new LtrimFunction());
                functions.Jy("NCHAR", new NcharFunction2());
                functions.Jy("SOUNDEX", new SoundexFunction());
                functions.Jy("SPACE", new SpaceFunction());
                functions.Jy("TRIM", new TrimFunction());
                functions.Jy("RTRIM", new RtrimFunction());
                functions.Jy("UNICODE", new UnicodeFunction());
                functions.Jy("PATINDEX", new PatIndexFunction2());
                functions.Jy("STR", new StrFunction());
                functions.Jy("QUOTENAME", new QuoteNameFunction());
                functions.Jy("STUFF", new StuffFunction());
                functions.Jy("REPLACE", new ReplaceFunction());
                functions.Jy("FORMAT", new FormatFunction());
                functions.Jy("REPLICATE", new ReplicateFunction());
                functions.Jy("LEFT", new LeftFunction2());
                functions.Jy("REVERSE", new ReverseFunction());
                functions.Jy("RIGHT", new RightFunction());
                functions.Jy("LOWER", new LowerFunction2());
                functions.Jy("STARTSWITH", new StartsWithFunction());
                functions.Jy("ENDSWITH", new EndsWithFunction2());
                functions.Jy("XML_EXTRACT", new XmlExtractFunction());
                functions.Jy("TOSTRING", new ToStringFunction());

                functions.Jy("CURRENT_TIMESTAMP", new CurrentTimestampFunction2());
                functions.Jy("DATEFROMPARTS", new DateFromPartsFunction2());
                functions.Jy("DATENAME", new DateNameFunction2());
                functions.Jy("DATEPART", new DatePartFunction2());
                // DATETIME2FROMPARTS needs eight arguments and DATETIMEFROMPARTS, below, needs
                // seven. Both raise a named error for a part that does not convert.
                functions.Jy("DATETIME2FROMPARTS", new Datetime2FromPartsFunction());
                functions.Jy("EOMONTH", new EoMonthFunction());
                // LAST_DAY gets a second EoMonthFunction, whose GetName still returns "EOMONTH",
                // so metadata from Prepare carries that name rather than LAST_DAY.
                functions.Jy("LAST_DAY", new EoMonthFunction());
                functions.Jy("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());
                functions.Jy("ISDATE", new IsDateFunction());
                functions.Jy("SYSUTCDATETIME", new SysUtcDateTimeFunction());

                functions.Jy("DATETIMEFROMPARTS", new DateTimeFromPartsFunction2());
                functions.Jy("TIMEFROMPARTS", new TimeFromPartsFunction());
                functions.Jy("YEAR", new YearFunction());
                functions.Jy("MONTH", new MonthFunction2());

                // DAY and DAYOFMONTH, further down, give the same results, because
                // DayOfMonthFunction forwards to its own DayFunction2.
                functions.Jy("DAY", new DayFunction2());
                functions.Jy("DATEDIFF", new DateDiffFunction2());
                functions.Jy("DATEADD", new DateAddFunction2());
                functions.Jy("FROM_UNIXTIME", new FromUnixTimeFunction());

                functions.Jy("ACOS", new AcosFunction());
                functions.Jy("ASIN", new AsinFunction());
                functions.Jy("ATAN", new AtanFunction());
                functions.Jy("ATN2", new Atn2Function());
                functions.Jy("CEILING", new CeilingFunction());
                // CEIL is a second key for CeilingFunction, with a separate instance.
                functions.Jy("CEIL", new CeilingFunction());
                functions.Jy("COS", new CosFunction2());
                functions.Jy("COT", new CotFunction2());
                // DEGREES and EXP return null for a null argument and a double otherwise.
                functions.Jy("DEGREES", new DegreesFunction2());
                functions.Jy("EXP", new ExpFunction2());
                functions.Jy("FLOOR", new FloorFunction());
                functions.Jy("LOG", new LogFunction2());
                functions.Jy("LOG10", new Log10Function2());
                functions.Jy("PI", new PiFunction2());
                functions.Jy("POWER", new PowerFunction2());
                functions.Jy("RADIANS", new RadiansFunction());
                functions.Jy("RAND", new RandFunction());
                functions.Jy("ROUND", new RoundFunction());
                functions.Jy("SIGN", new SignFunction());
                functions.Jy("SIN", new SinFunction());
                functions.Jy("SQRT", new SqrtFunction());
                functions.Jy("SQUARE", new SquareFunction());
                functions.Jy("TAN", new TanFunction());

                functions.Jy("CURRENT_DATE", new CurrentDateFunction2());
                functions.Jy("GETDATE", new GetDateFunction());
                functions.Jy("GETUTCDATE", new GetUtcDateFunction());
                functions.Jy("SYSDATETIME", new SysDateTimeFunction());
                functions.Jy("STRTODATE", new StrToDateFunction());

                functions.Jy("HEX", new HexFunction());

                functions.Jy("FDQUARTER", new FirstDayOfQuarterFunction());
                functions.Jy("LDQUARTER", new LdQuarterFunction());

                functions.Jy("FDMONTH", new FirstDayOfMonthFunction());
                functions.Jy("LDMONTH", new LdMonthFunction());

                functions.Jy("FDWEEK", new FirstDayOfWeekFunction());
                functions.Jy("LDWEEK", new LdWeekFunction());

                functions.Jy("NEGATE", new NegateFunction());
                functions.Jy("QUARTER", new QuarterFunction());
                functions.Jy("MOD", new ModFunction());
                functions.Jy("WEEK", new WeekFunction());
                functions.Jy("HOUR", new HourFunction());
                functions.Jy("MINUTE", new MinuteFunction());
                functions.Jy("SECOND", new SecondFunction());
                // DAYOFWEEK returns one more than GetDayOfWeek, and DAYOFYEAR returns the day of
                // the year; both return null for a null argument.
                functions.Jy("DAYOFWEEK", new DayOfWeekFunction());
                functions.Jy("DAYOFMONTH", new DayOfMonthFunction());
                functions.Jy("DAYOFYEAR", new DayOfYearFunction());
                functions.Jy("LOCATE", new LocateFunction());
                functions.Jy("ATAN2", new Atan2Function());
                functions.Jy("CHAR_LENGTH", new CharLengthFunction());
                functions.Jy("OCTET_LENGTH", new OctetLengthFunction());
                // DATE_FORMAT raises an error for the %D and %M specifiers and returns null for an
                // unreadable date.
                functions.Jy("DATE_FORMAT", new DateFormatFunction());
                functions.Jy("TRUNC", new TruncateFunction());
                // DATE_TRUNC takes the date first, then a mask-style code such as YYYY or MM.
                // DATE_TRUNC2 takes a unit name first, matched after lower-casing, then the date,
                // then an optional week start day.
                functions.Jy("DATE_TRUNC", new DateTruncFunction());
                functions.Jy("DATE_TRUNC2", new DateTrunc2Function());
                functions.Jy("DATE", new DateFunction());
                functions.Jy("FILESIZE", new FileSizeFunction());
                functions.Jy("FILEMODIFIEDTIME", new FileModifiedTimeFunction());
                functions.Jy("TO_DAYS", new ToDaysFunction());
                functions.Jy("LAST_WEEK", new LastWeekFunction());
                functions.Jy("LAST_MONTH", new LastMonthFunction());
                functions.Jy("LAST_YEAR", new LastYearFunction());

                functions.Jy("GREATEST", new GreatestFunction());
                functions.Jy("LEAST", new LeastFunction());
                functions.Jy("FROM_DAYS", new FromDaysFunction());
                functions.Jy("_ROW_NUMBER_", new RowNumberFunction());

                functions.Jy("HASHBYTES", new HashBytesFunction());
                functions.Jy("MASK", new MaskFunction());
                functions.Jy("EXTRACT", new ExtractFunction());
                functions.Jy("POSITION", new PositionFunction());

                functions.Jy("CURRENT_TIME", new CurrentTimeFunction());
                functions.Jy("DAYNAME", new DayNameFunction());
                functions.Jy("MONTHNAME", new MonthNameFunction());
                functions.Jy("MAKEDATE", new MakeDateFunction());

                functions.Jy("SPLIT", new SplitFunction());
            }
            }
            // Read after the lock is released. The field is assigned only inside the lock, so by
            // this point it holds the finished table.
            return functions;
        }
    }
}
