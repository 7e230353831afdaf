/*
 * Implements DATE_TRUNC with mask-style unit codes such as CC, YYYY, Q, MM, WW, W, DD, DAY, HH and
 * MI. A static table maps each accepted code to a case number. Evaluate reads the date and takes
 * the code from the second argument, or uses DD when there is no second argument. It looks the
 * code up as given, with no case change, and switches to build a new DateValue with the lower
 * fields reset. A code not in the table raises an error, and a null date returns null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DateTruncFunction : SqlFunctionBase {

        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        static SynchronizedHashtable datePartFlags;

        public DateTruncFunction() : base("DATE_TRUNC", 
            6, 
            1, 
            2) {
        }
        static DateTruncFunction() {
            datePartFlags = new SynchronizedHashtable();
            // Several spellings share one case number. The numbers do not follow switch order: WW
            // is 6, W is 7 and DDD is 4.
            datePartFlags.Put("CC", (Object)0);
            datePartFlags.Put("SCC", (Object)0);
            datePartFlags.Put("SYYYY", (Object)1);
            datePartFlags.Put("YYYY", (Object)1);
            datePartFlags.Put("YEAR", (Object)1);
            datePartFlags.Put("SYEAR", (Object)1);
            datePartFlags.Put("YYY", (Object)1);
            datePartFlags.Put("YY", (Object)1);
            datePartFlags.Put("Y", (Object)1);
            datePartFlags.Put("Q", (Object)2);
            datePartFlags.Put("MONTH", (Object)3);
            datePartFlags.Put("MON", (Object)3);
            datePartFlags.Put("MM", (Object)3);
            datePartFlags.Put("RM", (Object)3);
            datePartFlags.Put("WW", (Object)6);
            datePartFlags.Put("W", (Object)7);
            datePartFlags.Put("DDD", (Object)4);
            datePartFlags.Put("DD", (Object)4);
            datePartFlags.Put("J", (Object)4);
            datePartFlags.Put("DAY", (Object)5);
            datePartFlags.Put("DY", (Object)5);
            datePartFlags.Put("D", (Object)5);
            datePartFlags.Put("HH", (Object)8);
            datePartFlags.Put("HH12", (Object)8);
            datePartFlags.Put("HH24", (Object)8);
            datePartFlags.Put("MI", (Object)9);
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            ValidateArgCount(args);

            if(IsNullValue(args[0])) {
                return null;
            }

            // The WW, W and DAY cases call AddDays on this value before reading its fields back.
            DateValue dateTime = Converter.GetValueAsMIRORELDateTime(args[0], new DateValue());

            String dateTimePart = null;
            if(args.Length > 1) {
                dateTimePart = Converter.GetValueAsString(args[1], null);
            } else {
                // With one argument, the date is truncated to the day.
                dateTimePart = "DD";
            }

            int dateTimePartFlag = -1;
            if(datePartFlags.ContainsKey(dateTimePart)) {
                dateTimePartFlag = ((int)datePartFlags.GetValue(dateTimePart));
            }

            switch(dateTimePartFlag) {
                // century
                case 0: {
                    int century = dateTime.GetYear();
                    if(century > 99) {
                        // Centuries start at years ending in 01: 2024 gives ((2023/100)*100)+1 =
                        // 2001, and 2000 gives 1901. Years up to 99 are kept unchanged.
                        century = (((century - 1) / 100) * 100) + 1;
                    }

                    return new DateValue(century, 1, 1, 0, 0, 0);
                }

                // year
                case 1: {
                    return new DateValue(dateTime.GetYear(), 1, 1, 0, 0, 0);
                }

                // quarter
                case 2: {
                    int month = dateTime.GetMonth();
                    // month - ((month-1) % 3) steps back to the first month of the quarter: 8
                    // gives 8-1 = 7, and 3 gives 3-2 = 1.
                    return new DateValue(dateTime.GetYear(), month - ((month - 1) % 3), 1, 0, 0, 0);
                }

                // month
                case 3: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), 1, 0, 0, 0);
                }

                // week
                case 6: {
                    DateValue baseDate = new DateValue(dateTime.GetYear(), 1, 1, 0, 0, 0);

                    // The date is shifted by the weekday difference, so the result falls on the
                    // same weekday as 1 January of its year. Example: 1 January on weekday 3 and
                    // the date on weekday 5 give -2, two days earlier.
                    int sundayAdd = (baseDate.GetDayOfWeek() - dateTime.GetDayOfWeek());
                    dateTime.AddDays(sundayAdd);

                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
                }

                // week of month
                case 7: {
                    DateValue monthBegin = new DateValue(dateTime.GetYear(), dateTime.GetMonth(), 1, 0, 0, 0);

                    // Same scheme as WW but measured against the first day of the month, so the
                    // result shares that day's weekday.
                    int dayAdd = (monthBegin.GetDayOfWeek() - dateTime.GetDayOfWeek());
                    dateTime.AddDays(dayAdd);

                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
                }

                // day
                case 4: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
                }

                // day week
                case 5: {
                    // Steps back by the weekday number, so the result has weekday 0; a date
                    // already on weekday 0 stays where it is.
                    dateTime.AddDays(-dateTime.GetDayOfWeek());
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), 0, 0, 0);
                }

                // hour
                case 8: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), 0, 0);
                }

                // minute
                case 9: {
                    return new DateValue(dateTime.GetYear(), dateTime.GetMonth(), dateTime.GetDay(), dateTime.GetHour(), dateTime.GetMinute(), 0);
                }

                default:
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
            }
        }
    }
}
