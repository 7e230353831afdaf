/*
 * Returns the English weekday name for DAYNAME, or null for a null or empty argument. A DateValue
 * argument is used directly, and anything else goes through the converter.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DayNameFunction : SqlFunctionBase {
        static String[] dayNames = new String[] {"Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"};

        public DayNameFunction() : base("DAYNAME", 
            16, 
            1, 
            1) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {

            if(IsNullValue(args[0]) || Converter.GetValueAsString(args[0], null).Length <= 0) {
                return null;
            }

            DateValue date;
            if(args[0] is DateValue) {
                date = (DateValue)args[0];
            } else {
                date = Converter.GetValueAsMIRORELDateTime(args[0], new DateValue());
            }

            const int CALENDAR_DAY = 1;

            int weekDay = date.GetDayOfWeek();
            // Weekdays 1 to 6 index the table after subtracting 1, so 3 gives Wednesday. Weekday 0
            // gives index 6-0 = 6, Sunday, because the table starts at Monday.
            if(weekDay >= CALENDAR_DAY) {
                return dayNames[weekDay - CALENDAR_DAY];
            } else {
                return dayNames[6 - weekDay];
            }
        }
    }
}
