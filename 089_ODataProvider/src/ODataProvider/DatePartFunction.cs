/*
 * Extracts one part of a date as a number, with an optional third argument from 1 to 7 giving the
 * first day of the week. The unit alias is lowercased and resolved through a static table. Besides
 * the common aliases, that table also knows tzoffset and the ISO week, weekday and year names. The
 * date is used directly when it is already a DateTimeParts and is parsed from text otherwise. The
 * datefirst value is remapped before the week and weekday cases use it.
 */
using System;
using System.Globalization;

namespace ODataProvider
{
    internal class DatePartFunction : SqlFunctionBase
    {
        /// <summary>
        /// Maps a lowercase alias to a DatePart; of these tables, it is the only one holding the
        /// ISO aliases.
        /// </summary>
        private static KeyValueMap<string, DatePart> datePartNames;

        public DatePartFunction() : base("DATEPART", 11, 2, 3)
        {
        }

        static DatePartFunction()
        {
            DatePartFunction.datePartNames = new KeyValueMap<string, DatePart>();
            DatePartFunction.datePartNames.Put("year", DatePart.Year);
            DatePartFunction.datePartNames.Put("yy", DatePart.Year);
            DatePartFunction.datePartNames.Put("yyyy", DatePart.Year);
            DatePartFunction.datePartNames.Put("quarter", DatePart.Quarter);
            DatePartFunction.datePartNames.Put("qq", DatePart.Quarter);
            DatePartFunction.datePartNames.Put("q", DatePart.Quarter);
            DatePartFunction.datePartNames.Put("month", DatePart.Month);
            DatePartFunction.datePartNames.Put("mm", DatePart.Month);
            DatePartFunction.datePartNames.Put("m", DatePart.Month);
            DatePartFunction.datePartNames.Put("dayofyear", DatePart.DayOfYear);
            DatePartFunction.datePartNames.Put("dy", DatePart.DayOfYear);
            DatePartFunction.datePartNames.Put("y", DatePart.DayOfYear);
            DatePartFunction.datePartNames.Put("day", DatePart.Day);
            DatePartFunction.datePartNames.Put("dd", DatePart.Day);
            DatePartFunction.datePartNames.Put("d", DatePart.Day);
            DatePartFunction.datePartNames.Put("week", DatePart.Week);
            DatePartFunction.datePartNames.Put("wk", DatePart.Week);
            DatePartFunction.datePartNames.Put("ww", DatePart.Week);
            DatePartFunction.datePartNames.Put("weekday", DatePart.Weekday);
            DatePartFunction.datePartNames.Put("dw", DatePart.Weekday);
            DatePartFunction.datePartNames.Put("hour", DatePart.Hour);
            DatePartFunction.datePartNames.Put("hh", DatePart.Hour);
            DatePartFunction.datePartNames.Put("minute", DatePart.Minute);
            DatePartFunction.datePartNames.Put("mi", DatePart.Minute);
            DatePartFunction.datePartNames.Put("n", DatePart.Minute);
            DatePartFunction.datePartNames.Put("second", DatePart.Second);
            DatePartFunction.datePartNames.Put("ss", DatePart.Second);
            DatePartFunction.datePartNames.Put("s", DatePart.Second);
            DatePartFunction.datePartNames.Put("millisecond", DatePart.Millisecond);
            DatePartFunction.datePartNames.Put("ms", DatePart.Millisecond);
            DatePartFunction.datePartNames.Put("microsecond", DatePart.Microsecond);
            DatePartFunction.datePartNames.Put("mcs", DatePart.Microsecond);
            DatePartFunction.datePartNames.Put("nanosecond", DatePart.Nanosecond);
            DatePartFunction.datePartNames.Put("ns", DatePart.Nanosecond);
            DatePartFunction.datePartNames.Put("tzoffset", DatePart.TzOffset);
            DatePartFunction.datePartNames.Put("tz", DatePart.TzOffset);
            // Four spellings reach IsoWeek, while 'isodow' and 'isoyear' have one each.
            DatePartFunction.datePartNames.Put("iso_week", DatePart.IsoWeek);
            DatePartFunction.datePartNames.Put("isowk", DatePart.IsoWeek);
            DatePartFunction.datePartNames.Put("isoww", DatePart.IsoWeek);
            DatePartFunction.datePartNames.Put("isoweek", DatePart.IsoWeek);
            DatePartFunction.datePartNames.Put("isodow", DatePart.IsoWeekday);
            DatePartFunction.datePartNames.Put("isoyear", DatePart.IsoYear);
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            // A null or empty unit throws before the date is examined. An unknown non-empty unit
            // is only rejected at the end, so DATEPART('xyz', NULL) returns null.
            if (IsNullArgument(args[0]) || SqlFunctionBase.converter.GetValueAsString(args[0], null).Length <= 0)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The date part cannot be null."), new object[0]);
            }
            string datePartName = SqlFunctionBase.converter.GetValueAsString(args[0], null).ToLower();
            if (IsNullArgument(args[1]))
            {
                return null;
            }
            DateTimeParts dateTime;
            // An existing DateTimeParts skips text conversion; otherwise, empty date text returns
            // null rather than being parsed.
            if (args[1] is DateTimeParts)
            {
                dateTime = (DateTimeParts)args[1];
            }
            else
            {
                string dateText = SqlFunctionBase.converter.GetValueAsString(args[1], null);
                if (StringUtil.IsNullOrEmpty(dateText))
                {
                    return null;
                }
                dateTime = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(dateText, new DateTimeParts());
            }
            string dateFirstText = "";
            if (args.Length > 2)
            {
                dateFirstText = SqlFunctionBase.converter.GetValueAsString(args[2], null);
            }
            // 7 is the default when no datefirst is given or its text is empty.
            int dateFirst = 7;
            bool valid = false;
            try
            {
                // int.Parse failures land in the catch, so text such as 'abc' gets the same range
                // error as 0 or 8.
                if (dateFirstText != null && dateFirstText.Length > 0)
                {
                    dateFirst = int.Parse(dateFirstText);
                }
                if (dateFirst >= 1 && dateFirst <= 7)
                {
                    valid = true;
                }
            }
            catch (Exception)
            {
                valid = false;
            }
            if (!valid)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The datefirst parameter must be an integer from 1 to 7."), new object[0]);
            }
            // Shifts datefirst one step forward with wraparound: 7 becomes 1, 1 becomes 2 and 6
            // becomes 7.
            dateFirst = dateFirst % 7 + 1;
            DatePart datePart = DatePart.None;
            if (DatePartFunction.datePartNames.ContainsKey(datePartName))
            {
                datePart = DatePartFunction.datePartNames.Get(datePartName);
            }
            switch (datePart)
            {
                case DatePart.Year:
                    return dateTime.GetYear();

                case DatePart.Quarter:
                    // Integer division maps months 1-3 to 1, 4-6 to 2 and so on; month 11 gives 10
                    // / 3 + 1 = 4.
                    return (dateTime.GetMonth() - 1) / 3 + 1;

                case DatePart.Month:
                    return dateTime.GetMonth();

                case DatePart.DayOfYear:
                    return dateTime.GetDayOfYear();

                case DatePart.Day:
                    return dateTime.GetDay();

                case DatePart.Week:
                    // Week is returned as text, unlike the other cases. It uses the current
                    // culture's calendar with CalendarWeekRule.FirstDay and first weekday
                    // (DayOfWeek)(dateFirst - 1), so the default 7 gives Sunday and 1 gives
                    // Monday.
                    return string.Concat(CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dateTime.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, (System.DayOfWeek)(dateFirst - 1)));

                case DatePart.Weekday:
                    {
                        // Shifts GetDayOfWeek up by one and rotates it so that position dateFirst
                        // counts as 1. With dateFirst 2, weekday 3 gives 3 - 2 + 1 = 2 and weekday
                        // 1 gives 1 - 2 + 8 = 7, keeping results within 1 through 7.
                        int weekday = dateTime.GetDayOfWeek() + 1;
                        if (weekday >= dateFirst)
                        {
                            return weekday - dateFirst + 1;
                        }
                        return weekday - dateFirst + 8;
                    }
                case DatePart.Hour:
                    return dateTime.GetHour();

                case DatePart.Minute:
                    return dateTime.GetMinute();

                case DatePart.Second:
                    return dateTime.GetSecond();

                case DatePart.Millisecond:
                    return dateTime.GetMillisecond();

                case DatePart.Microsecond:
                    // The formatted fraction text is parsed back to an int with 0 as fallback; a
                    // nine-digit value still fits, being below int.MaxValue.
                    return StringUtil.ParseInt(dateTime.ToFormattedString("ffffff"), 0);

                case DatePart.Nanosecond:
                    return StringUtil.ParseInt(dateTime.ToFormattedString("fffffff00"), 0);

                case DatePart.TzOffset:
                    // tzoffset is found in the table but always throws here.
                    throw ErrorMessages.CreateException("Function", ErrorMessages.Format("TZoffset is not yet supported."), new object[0]);

                case DatePart.IsoWeek:
                    // ISO parts are computed entirely by DateTimeParts.
                    return dateTime.GetIsoWeek();

                case DatePart.IsoWeekday:
                    return dateTime.GetIsoWeekday();

                case DatePart.IsoYear:
                    return dateTime.GetIsoYear();
            }
            // DatePart.None from an unknown alias ends here, with a generic message that does not
            // echo the alias.
            throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid date-part string."), new object[0]);
        }
    }
}
