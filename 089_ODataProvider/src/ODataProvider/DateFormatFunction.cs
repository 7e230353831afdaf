/*
 * Formats a date according to a pattern of letter codes and returns the result as a string.
 * Evaluate takes exactly two arguments, the date and the pattern. A null date, a blank pattern, a
 * string that DateTimeParts.Parse rejects, or a value of any other type gives null. The pattern is
 * walked one character at a time. Each letter that maps to a date part has that part appended to a
 * SqlStringBuilder, and characters with no mapping are copied through unchanged.
 */
using System;
using System.Globalization;

using EvdeFen.Sql;

namespace ODataProvider
{
    class DateFormatFunction : SqlFunctionBase
    {


        public DateFormatFunction() : base("DATE_FORMAT", 16, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            // Throws unless exactly two arguments are given, since both bounds passed to the base
            // constructor are 2.
            ValidateArguments(args);


            if (IsNullArgument(args[0]))
                return null;

            // A blank or missing pattern yields null rather than an empty string.
            string format = converter.GetValueAsString(args[1], null);

            if (StringUtil.IsNullOrWhiteSpace(format))
                return null;

            object val1 = args[0];

            DateTimeParts dt = null;

            if (val1 is string)
            {
                // Parse failures are swallowed, so an unparsable date string falls through to the
                // null return below instead of raising an error.
                try
                {
                    dt = DateTimeParts.Parse((string)val1);
                }
                catch (Exception) { }

            }
            else if (val1 is DateTimeParts)
            {
                dt = (DateTimeParts)(val1);
            }

            if (dt == null)
                return null;

            SqlStringBuilder sb = new SqlStringBuilder();


            // Records whether the previous character was a '%' consumed as a prefix; this is what
            // lets '%%' produce a single literal percent sign.
            bool prevReplacementCharacter = false;

            for (int i = 0; i < format.Length; i++)
            {

                char c = format[i];

                // A '%' that follows no pending prefix is consumed and emits nothing, so a '%' at
                // the very end of the pattern is dropped.
                if (c == '%' && !prevReplacementCharacter)
                {
                    prevReplacementCharacter = true;
                    continue;
                }
                else
                {
                    prevReplacementCharacter = false;
                }

                // The switch runs for every character not consumed as a prefix, whether or not a
                // '%' came before it. In "%Y-%m", 'Y' and 'm' become the four-digit year and
                // two-digit month, and '-' falls to the default and is copied.
                switch (c)
                {
                    case 'a':
                        sb.append(dt.Format("ddd"));
                        break;
                    case 'b':
                        sb.append(dt.Format("MMM"));
                        break;
                    case 'c':
                        sb.append(dt.GetMonthOfYear());
                        break;
                    case 'D':
                        // %D and %M raise a function error instead of being formatted.
                        throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The format '{0}' in DATE_FORMAT function is not yet supported.", "%D"));
                    case 'd':
                        sb.append(dt.Format("dd"));
                        break;
                    case 'e':
                        sb.append(dt.GetDayOfMonth());
                        break;
                    case 'f':
                        // Microseconds are taken from the .NET DateTime as six fraction digits.
                        sb.append(dt.ToDateTime().ToString("ffffff"));
                        break;
                    case 'H':
                        sb.append(dt.Format("HH"));
                        break;
                    case 'h':
                        sb.append(dt.Format("hh"));
                        break;
                    case 'I':
                        sb.append(dt.Format("hh"));
                        break;
                    case 'i':
                        sb.append(dt.Format("mm"));
                        break;
                    case 'j':
                        // Day of year is padded to three digits, so day 5 becomes "005".
                        sb.append(String.Format("{0:000}", dt.GetDayOfYear()));
                        break;
                    case 'k':
                        sb.append(dt.GetHour24());
                        break;
                    case 'l':
                        // The "%h" custom format gives the 12-hour value without a leading zero;
                        // the '%' stops .NET from reading a lone 'h' as a standard format
                        // specifier.
                        sb.append(dt.ToDateTime().ToString("%h"));
                        break;
                    case 'M':
                        throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The format '{0}' in DATE_FORMAT function is not yet supported.", "%M"));
                    case 'm':
                        sb.append(dt.Format("MM"));
                        break;
                    case 'p':
                        // Hours 12 through 23 give PM and 0 through 11 give AM, judged from the
                        // 24-hour value.
                        if (dt.GetHour24() >= 12)
                            sb.append("PM");
                        else
                            sb.append("AM");
                        break;
                    case 'r':
                        sb.append(dt.Format("hh:mm:ss"));
                        if (dt.GetHour24() >= 12)
                            sb.append(" PM");
                        else
                            sb.append(" AM");
                        break;
                    case 'S':
                        sb.append(dt.Format("ss"));
                        break;
                    case 's':
                        sb.append(dt.Format("ss"));
                        break;
                    case 'T':
                        sb.append(dt.Format("HH:mm:ss"));
                        break;
                    case 'U':
                        // The DateTimeParts week number minus one, padded to two digits, so week 1
                        // prints as "00".
                        sb.append(String.Format("{0:00}", dt.GetWeekOfYear() - 1));
                        break;
                    case 'u':
                        // Unlike %U, this uses the current culture's calendar, with weeks starting
                        // on Monday and week 1 being the first full week, and then subtracts one.
                        sb.append(String.Format("{0:00}", DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dt.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) - 1));
                        break;
                    case 'V':
                        sb.append(String.Format("{0:00}", dt.GetWeekOfYear()));
                        break;
                    case 'v':
                        sb.append(String.Format("{0:00}", DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dt.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
                        break;
                    case 'W':
                        sb.append(dt.Format("dddd"));
                        break;
                    case 'w':
                        sb.append(dt.GetDayOfWeek());
                        break;
                    case 'X':
                        // Same week number as %V, but padded to four digits.
                        sb.append(String.Format("{0:0000}", dt.GetWeekOfYear()));
                        break;
                    case 'x':
                        sb.append(String.Format("{0:0000}", DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dt.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
                        break;
                    case 'Y':
                        sb.append(dt.Format("yyyy"));
                        break;
                    case 'y':
                        sb.append(dt.Format("yy"));
                        break;
                    // Reached only as the second of two '%' characters, because a first '%' is
                    // consumed above; it emits one literal '%'.
                    case '%':
                        sb.append("%");
                        break;
                    default:
                        sb.append(c);
                        break;
                }
            }

            return sb.ToString();
        }

    }

}
