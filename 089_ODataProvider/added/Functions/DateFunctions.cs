using System;
using System.Globalization;

using EvdeFen.Sql;

namespace ODataProvider {
    // The date functions of FunctionRegistry (J to Y) that have no class in src/, on
    // the pattern of DAY, HOUR, FDMONTH and DATEFROMPARTS: dates are DateTimeParts, read by the
    // converter; a null date gives null (the LD* functions take now, as their FD* twins do).

    internal class YearFunction : SqlFunctionBase {
        public YearFunction() : base("YEAR", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : (object)converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetYear();
        }
    }

    internal class MonthFunction : SqlFunctionBase {
        public MonthFunction() : base("MONTH", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : (object)converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetMonth();
        }
    }

    internal class MinuteFunction : SqlFunctionBase {
        public MinuteFunction() : base("MINUTE", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : (object)converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetMinute();
        }
    }

    internal class SecondFunction : SqlFunctionBase {
        public SecondFunction() : base("SECOND", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : (object)converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetSecond();
        }
    }

    /// <summary>The quarter, 1 to 4, as DATENAME(quarter) counts it.</summary>
    internal class QuarterFunction : SqlFunctionBase {
        public QuarterFunction() : base("QUARTER", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : (object)((converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetMonth() - 1) / 3 + 1);
        }
    }

    /// <summary>The week of the year (weeks start on Sunday, the first holds January 1), or the ISO week when the mode is 1.</summary>
    internal class WeekFunction : SqlFunctionBase {
        public WeekFunction() : base("WEEK", 11, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            DateTimeParts date = converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts());
            return args.Length > 1 && converter.GetValueAsInt(args[1], 0) == 1 ? date.GetIsoWeek() : date.GetWeekOfYear();
        }
    }

    /// <summary>The month's name in the formatting culture, as DATENAME(month).</summary>
    internal class MonthNameFunction : SqlFunctionBase {
        public MonthNameFunction() : base("MONTHNAME", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || converter.GetValueAsString(args[0], "").Length == 0) {
                return null;
            }
            return converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).ToFormattedString("MMMM");
        }
    }

    /// <summary>LDMONTH(date [, months]): the last day of the month that FDMONTH starts.</summary>
    internal class LastDayOfMonthFunction : SqlFunctionBase {
        public LastDayOfMonthFunction() : base("LDMONTH", 5, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            DateTimeParts date = (DateTimeParts)new FirstDayOfMonthFunction().Evaluate(context, args);
            date.AddMonths(1);
            date.AddDays(-1);
            return date;
        }
    }

    /// <summary>LDQUARTER(date [, quarters]): the last day of the quarter that FDQUARTER starts.</summary>
    internal class LastDayOfQuarterFunction : SqlFunctionBase {
        public LastDayOfQuarterFunction() : base("LDQUARTER", 5, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            DateTimeParts date = (DateTimeParts)new FirstDayOfQuarterFunction().Evaluate(context, args);
            date.AddMonths(3);
            date.AddDays(-1);
            return date;
        }
    }

    /// <summary>LDWEEK(date [, weeks]): the last day of the week that FDWEEK starts.</summary>
    internal class LastDayOfWeekFunction : SqlFunctionBase {
        public LastDayOfWeekFunction() : base("LDWEEK", 5, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            DateTimeParts date = (DateTimeParts)new FirstDayOfWeekFunction().Evaluate(context, args);
            date.AddDays(6);
            return date;
        }
    }

    /// <summary>
    /// LAST_WEEK(date), LAST_MONTH(date), LAST_YEAR(date): 1 when the date falls in the week, month or
    /// year before the current one (as FDWEEK/FDMONTH with -1 start them), else 0.
    /// </summary>
    internal abstract class LastPeriodFunction : SqlFunctionBase {
        protected LastPeriodFunction(string name) : base(name, 11, 1, 1) { }

        protected abstract DateTime Start(DateTime today);

        protected abstract DateTime Next(DateTime start);

        public override bool IsPreEvaluatable() {
            return false;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return 0;
            }
            DateTime date = converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).ToDateTime();
            DateTime start = Start(DateTime.Today);
            return date >= start && date < Next(start) ? 1 : 0;
        }
    }

    internal class LastWeekFunction : LastPeriodFunction {
        public LastWeekFunction() : base("LAST_WEEK") { }

        protected override DateTime Start(DateTime today) { return today.AddDays(-(int)today.DayOfWeek - 7); }

        protected override DateTime Next(DateTime start) { return start.AddDays(7); }
    }

    internal class LastMonthFunction : LastPeriodFunction {
        public LastMonthFunction() : base("LAST_MONTH") { }

        protected override DateTime Start(DateTime today) { return new DateTime(today.Year, today.Month, 1).AddMonths(-1); }

        protected override DateTime Next(DateTime start) { return start.AddMonths(1); }
    }

    internal class LastYearFunction : LastPeriodFunction {
        public LastYearFunction() : base("LAST_YEAR") { }

        protected override DateTime Start(DateTime today) { return new DateTime(today.Year - 1, 1, 1); }

        protected override DateTime Next(DateTime start) { return start.AddYears(1); }
    }

    /// <summary>MAKEDATE(year, day of year): null when the day is below 1; past the year's end it runs on.</summary>
    internal class MakeDateFunction : SqlFunctionBase {
        public MakeDateFunction() : base("MAKEDATE", 5, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            int year = converter.GetValueAsInt(args[0], 0);
            int day = converter.GetValueAsInt(args[1], 0);
            if (day < 1 || year < 1 || year > 9999) {
                return null;
            }
            DateTimeParts date = new DateTimeParts(year, 1, 1);
            date.AddDays(day - 1);
            return date;
        }
    }

    /// <summary>SMALLDATETIMEFROMPARTS(year, month, day, hour, minute): seconds are 0.</summary>
    internal class SmallDateTimeFromPartsFunction : SqlFunctionBase {
        public SmallDateTimeFromPartsFunction() : base("SMALLDATETIMEFROMPARTS", 6, 5, 5) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            foreach (object a in args) {
                if (IsNullArgument(a)) {
                    return null;
                }
            }
            object[] parts = { args[0], args[1], args[2], args[3], args[4], 0, 0 };
            return new DateTimeFromPartsFunction().Evaluate(context, parts);
        }
    }

    /// <summary>TIMEFROMPARTS(hour, minute, seconds, fractions, precision): fractions counts units of 10^-precision seconds.</summary>
    internal class TimeFromPartsFunction : SqlFunctionBase {
        public TimeFromPartsFunction() : base("TIMEFROMPARTS", 17, 5, 5) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            for (int i = 0; i < 4; i++) {
                if (IsNullArgument(args[i])) {
                    return null;
                }
            }
            int hour = converter.GetValueAsInt(args[0], -1), minute = converter.GetValueAsInt(args[1], -1), second = converter.GetValueAsInt(args[2], -1);
            long fractions = converter.GetValueAsLong(args[3], 0);
            int precision = converter.GetValueAsInt(args[4], -1);
            if (precision < 0 || precision > 7) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Precision is not a valid value."), new object[0]);
            }
            long ticksPerUnit = (long)Math.Pow(10, 7 - precision);
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 59 || fractions < 0 || fractions * ticksPerUnit >= TimeSpan.TicksPerSecond) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Cannot construct data type time, some of the arguments have values which are not valid."), new object[0]);
            }
            return new TimeSpan(0, hour, minute, second).Add(TimeSpan.FromTicks(fractions * ticksPerUnit));
        }
    }

    /// <summary>STRTODATE(text, format): the text read by the date format (as ISDATE reads it).</summary>
    internal class StrToDateFunction : SqlFunctionBase {
        public StrToDateFunction() : base("STRTODATE", 6, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string text = converter.GetValueAsString(args[0], "");
            string format = converter.GetValueAsString(args[1], "");
            try {
                return format.Length > 0 ? DateTimeParts.ParseExact(text, format) : DateTimeParts.Parse(text);
            } catch (FormatException) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value {0} does not match the date format {1}.", text, format), new object[0]);
            }
        }
    }

    /// <summary>The current date and time, as GETDATE.</summary>
    internal class SysDateTimeFunction : SqlFunctionBase {
        public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return DateTimeParts.Now();
        }
    }

    /// <summary>TO_DAYS(date): the day number that FROM_DAYS reads back (from year 0, 578101 being 1582-10-15).</summary>
    internal class ToDaysFunction : SqlFunctionBase {
        public ToDaysFunction() : base("TO_DAYS", 12, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            DateTime date = converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).ToDateTime().Date;
            return 578101L + (long)(date - new DateTime(1582, 10, 15)).TotalDays;
        }
    }
}
