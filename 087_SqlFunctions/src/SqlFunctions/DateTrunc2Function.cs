/*
 * Implements DATE_TRUNC2, which moves a date back to the start of a named unit, from millennium
 * down to second. An optional third argument names the weekday that weeks start on. A static
 * table, filled once in the static constructor, maps lower-case unit names to case numbers.
 * Evaluate lower-cases the requested unit, looks it up and switches on the number, building a new
 * DateValue from the fields it keeps. An unknown unit falls to the default case and raises an
 * error, and a null date returns null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DateTrunc2Function : SqlFunctionBase {
        /// <summary>
        /// Shared by all instances; after the static constructor fills it, it is only read.
        /// </summary>
        static SynchronizedHashtable datePartFlags;

        public DateTrunc2Function() : base("DATE_TRUNC2", 
            6, 
            2, 
            3) {
        }

        static DateTrunc2Function() {
            datePartFlags = new SynchronizedHashtable();
            datePartFlags.Put("millennium", (Object)0);
            datePartFlags.Put("century", (Object)1);
            datePartFlags.Put("decade", (Object)2);
            datePartFlags.Put("year", (Object)3);
            datePartFlags.Put("quarter", (Object)4);
            datePartFlags.Put("month", (Object)5);
            datePartFlags.Put("week", (Object)6);
            datePartFlags.Put("dayofyear", (Object)7);
            // dayofyear, weekday and day share case 7, so all three truncate to the day.
            datePartFlags.Put("weekday", (Object)7);
            datePartFlags.Put("day", (Object)7);
            datePartFlags.Put("hour", (Object)8);
            datePartFlags.Put("minute", (Object)9);
            datePartFlags.Put("second", (Object)10);
        }
        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            ValidateArgCount(args);

            // A null or empty unit is an error. It is checked before the date, so it is reported
            // even when the date is null.
            if(IsNullValue(args[0]) || Converter.GetValueAsString(args[0], null).Length <= 0) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The date part cannot be null."));
            }

            if(IsNullValue(args[1])) {
                return null;
            }

            // Defaults to 0, the number given to Sunday. A name that none of the checks accept
            // also leaves 0.
            var weekDayInt = 0;
            if(args.Length > 2 && !IsNullValue(args[2])) {

                var weekDayVal = Converter.GetValueAsString(args[2], null);

                // StringUtil2.ch decides each match, and the first name it accepts wins.
                if(StringUtil2.ch(weekDayVal, "sunday")) {
                    weekDayInt = 0;
                } else if(StringUtil2.ch(weekDayVal, "monday")) {
                    weekDayInt = 1;
                } else if(StringUtil2.ch(weekDayVal, "tuesday")) {
                    weekDayInt = 2;
                } else if(StringUtil2.ch(weekDayVal, "wednesday")) {
                    weekDayInt = 3;
                } else if(StringUtil2.ch(weekDayVal, "thursday")) {
                    weekDayInt = 4;
                } else if(StringUtil2.ch(weekDayVal, "friday")) {
                    weekDayInt = 5;
                } else if(StringUtil2.ch(weekDayVal, "saturday")) {
                    weekDayInt = 6;
                }
            }

            // The converter gets a new DateValue() as its second argument.
            DateValue dateTime = Converter.GetValueAsMIRORELDateTime(args[1], new DateValue());

            var dateTimePartFlag = -1;
            var flagStr = Converter.GetValueAsString(args[0], null).ToLower();
            if(datePartFlags.ContainsKey(flagStr)) {
                // When the unit is missing from the table, -1 remains and the switch sends it to
                // the error.
                dateTimePartFlag = ((int)datePartFlags.GetValue(flagStr.ToLower()));
            }

            switch(dateTimePartFlag) {
                // millennium
                case 0: {
                    // Integer division drops the low digits: year 2024 gives 2000 here, 2000 for
                    // century and 2020 for decade.
                    var millennium = 1000 * (dateTime.GetYear() / 1000);
                    return new DateValue(millennium, 1, 1);
                }

                // century
                case 1: {
                    var century = 100 * (dateTime.GetYear() / 100);
                    return new DateValue(century, 1, 1);
                }

                // decade
                case 2: {
                    var decade = 10 * (dateTime.GetYear() / 10);
                    return new DateValue(decade, 1, 1);
                }

                // year
                case 3: {
                    return new DateValue(dateTime.GetYear(), 1, 1);
                }

                // quarter
                case 4: {
                    // Zero-based quarter index: month 8 gives (8-1)/3 = 2, so the result starts in
                    // month 2*3+1 = 7.
                    var quarter = (dateTime.GetMonth() - 1) / 3;
                    return new DateValue(dateTime.GetYear(), (quarter * 3 + 1), 1);
                }

                // month
                case 5: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), 1);
                }

                // week
                case 6: {
                    // backupDays is how many days to step back to reach weekDayInt. Example:
                    // Wednesday (3) with a Monday (1) start gives 2; Sunday (0) with a Monday
                    // start gives 0-1+7 = 6; equal days give 0.
                    var weekDay = dateTime.GetDayOfWeek();

                    var backupDays = 0;
                    if(weekDay > weekDayInt) {
                        backupDays = weekDay - weekDayInt;
                    } else if(weekDay < weekDayInt) {
                        backupDays = (weekDay - weekDayInt + 7);
                    }

                    // Rebuilt from year, month and day only, so the time of day is dropped before
                    // AddDays is called with the negated count.
                    var weekDate = new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay());
                    weekDate.AddDays(-1 * backupDays);

                    return weekDate;
                }

                // day of year
                case 7: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay());
                }

                // hour
                case 8: {
                    // The hour, minute and second cases keep the fields down to the unit and pass
                    // 0 for the rest.
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(),
                                                                 dateTime.GetHour(),
                                                                 0,
                                                                 0);
                }

                // minute
                case 9: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(),
                                                                 dateTime.GetHour(),
                                                                 dateTime.GetMinute(),
                                                                 0);
                }

                // second
                case 10: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(),
                                                                 dateTime.GetHour(),
                                                                 dateTime.GetMinute(),
                                                                 dateTime.GetSecond());
                }

                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
            }
        }
    }
}
