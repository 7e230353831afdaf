/*
 * Formats a date for the DATE_FORMAT SQL function by turning each format letter into part of the
 * date and passing that text to a TextBuilder. Evaluate first checks the argument count. It
 * returns null when the date is null, when StringUtil2.ge flags the format, or when the first
 * argument cannot be read as a DateValue. Otherwise it walks the format string once, character by
 * character. Letters map to .NET custom format strings, DateValue getters or calendar week
 * numbers; %D and %M raise an error, and characters without a case are copied unchanged.
 */
using System;
using EvdeFen.Sql;
using System.Globalization;

namespace SqlFunctions {
    internal class DateFormatFunction : SqlFunctionBase {

        /// <summary>
        /// Registers with return data type code 16 and exactly two arguments, so ValidateArgCount
        /// takes its equal-bounds branch.
        /// </summary>
        public DateFormatFunction() : base("DATE_FORMAT", 
            16, 
            2, 
            2) {
        }

        // args: datetime, format string
        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {

            ValidateArgCount(args);

            // A null date gives SQL NULL rather than an error.
            if(IsNullValue(args[0])) {
                return null;
            }

            // The format is read as a string with null as the fallback; when StringUtil2.ge
            // returns true for it, the whole result is null.
            var formatVal = Converter.GetValueAsString(args[1], null);
            if(StringUtil2.ge(formatVal)) {
                return null;
            }

            Object dateTimeObj = args[0];
            DateValue dateTime = null;

            // A string that DateValue.Parse rejects is swallowed, leaving dateTime null so the
            // call returns null instead of raising. Values that are neither String nor DateValue
            // also leave dateTime null.
            if(dateTimeObj is String) {
                try {
                    dateTime = DateValue.Parse((String)dateTimeObj);
                } catch(Exception) { /* ignore */ }
            } else if(dateTimeObj is DateValue) {
                dateTime = (DateValue)dateTimeObj;
            }

            if(dateTime == null) {
                return null;
            }

            var buf = new TextBuilder();
            var escapeFlag = false;

            // One pass over the format. Example: "%Y-%m" gives '%' (flag set, nothing written),
            // 'Y' (four-digit year), '-' (default branch, copied), '%' (flag set), 'm' (two-digit
            // month).
            for(var i = 0; i < formatVal.Length; i++) {
                var ch = formatVal[i];

                // Only a '%' that does not follow an unconsumed '%' sets the flag; any other
                // character clears it and goes on to the switch, so "%%" reaches case '%' and
                // writes one percent sign.
                if(ch == '%' && escapeFlag == false) {
                    escapeFlag = true;
                    continue;
                } else {
                    escapeFlag = false;
                }

                switch(ch) {
                    case 'a':
                        buf.oS(dateTime.Format("ddd"));
                        break;

                    case 'b':
                        buf.oS(dateTime.Format("MMM"));
                        break;

                    case 'c':
                        // Month, day and hour from the getters are written without zero padding,
                        // unlike %m, %d and %H.
                        buf.oS(dateTime.GetMonth());
                        break;

                    case 'D':
                        // %D and %M end the whole call with an error instead of writing anything.
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", "%D"));

                    case 'd':
                        buf.oS(dateTime.Format("dd"));
                        break;

                    case 'e':
                        buf.oS(dateTime.GetDay());
                        break;

                    case 'f':
                        // Six fractional-second digits taken from the underlying DateTime.
                        buf.oS(dateTime.GetDateTime().ToString("ffffff"));
                        break;

                    case 'H':
                        buf.oS(dateTime.Format("HH"));
                        break;

                    case 'h':
                        buf.oS(dateTime.Format("hh"));
                        break;

                    case 'I':
                        buf.oS(dateTime.Format("hh"));
                        break;

                    case 'i':
                        buf.oS(dateTime.Format("mm"));
                        break;

                    case 'j':
                        // Day of year padded to three digits, so 45 becomes "045".
                        buf.oS(String.Format("{0:000}", dateTime.GetDayOfYear()));
                        break;

                    case 'k':
                        buf.oS(dateTime.GetHour());
                        break;

                    case 'l':
                        // The leading '%' makes .NET read the single 'h' as a custom specifier:
                        // the 12-hour hour without padding.
                        buf.oS(dateTime.GetDateTime().ToString("%h"));
                        break;

                    case 'M':
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", "%M"));

                    case 'm':
                        buf.oS(dateTime.Format("MM"));
                        break;

                    case 'p':
                        // Hours 12 to 23 give PM, and 0 to 11 give AM.
                        if(dateTime.GetHour() >= 12) {
                            buf.oS("PM");
                        } else {
                            buf.oS("AM");
                        }
                        break;

                    case 'r':
                        // Format gets an empty pattern, and the AM/PM suffix follows it after a
                        // space.
                        buf.oS(dateTime.Format(""));
                        if(dateTime.GetHour() >= 12) {
                            buf.oS(" PM");
                        } else {
                            buf.oS(" AM");
                        }
                        break;

                    case 'S':
                        buf.oS(dateTime.Format("ss"));
                        break;

                    case 's':
                        buf.oS(dateTime.Format("ss"));
                        break;

                    case 'T':
                        buf.oS(dateTime.Format(""));
                        break;

                    case 'U':
                        // DateValue.GetWeekOfYear minus one, two digits, so a week 1 result prints
                        // "00".
                        buf.oS(String.Format("{0:00}",
                                                    (dateTime.GetWeekOfYear() - 1)));
                        break;

                    case 'u':

                        // Week number from the current culture's calendar, with Monday-start weeks
                        // under FirstFullWeek, minus one; the result therefore follows that
                        // calendar rather than DateValue.GetWeekOfYear.
                        buf.oS(String.Format("{0:00}",
                                                    (DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateTime.GetDateTime(),
                                                                                                           CalendarWeekRule.FirstFullWeek,
                                                                                                           DayOfWeek.Monday) - 1)));
                        break;

                    case 'V':
                        buf.oS(String.Format("{0:00}",
                                                    (dateTime.GetWeekOfYear())));

                        break;

                    case 'v':
                        buf.oS(String.Format("{0:00}",
                                                    (DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateTime.GetDateTime(),
                                                                                                           CalendarWeekRule.FirstFullWeek,
                                                                                                           DayOfWeek.Monday))));
                        break;

                    case 'W':
                        buf.oS(dateTime.Format("dddd"));
                        break;

                    case 'w':
                        buf.oS(dateTime.GetDayOfWeek());
                        break;

                    case 'X':
                        // Four-digit padding, so week 7 prints "0007".
                        buf.oS(String.Format("{0:0000}", dateTime.GetWeekOfYear()));
                        break;

                    case 'x':
                        buf.oS(String.Format("{0:0000}",
                                                    (DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateTime.GetDateTime(),
                                                                                                           CalendarWeekRule.FirstFullWeek,
                                                                                                           DayOfWeek.Monday))));
                        break;

                    case 'Y':
                        buf.oS(dateTime.Format("yyyy"));
                        break;

                    case 'y':
                        buf.oS(dateTime.Format("yy"));
                        break;

                    case '%':
                        buf.oS("%");
                        break;

                    default:
                        // A character with no case, such as '-', ':' or a space, is copied as it
                        // is.
                        buf.oS(ch.ToString());
                        break;
                }
            }

            return buf.ToString();
        }
    }
}
