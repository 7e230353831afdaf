/*
 * Returns the English weekday name of a date, or null for a null or empty value. A DateTimeParts
 * argument is used as is, and anything else is converted first.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class DayNameFunction : SqlFunctionBase
    {


        public DayNameFunction()
            : base("DAYNAME", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {


            if (IsNullArgument(args[0]) || converter.GetValueAsString(args[0], null).Length <= 0)
                return null;

            DateTimeParts dt;

            if (args[0] is DateTimeParts)
                dt = (DateTimeParts)args[0];
            else
                dt = converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts());

            int start_day = 1;


            int day = dt.GetDayOfWeek();

            // Maps day numbers 1 to 6 onto days_ starting from Monday and wraps 0 to the last
            // entry, so 0 gives "Sunday" and 3 gives "Wednesday".
            if(day >= start_day)
                return days_[day-start_day];
            
            return days_[6 - day];

        }

        private static String[] days_ = {"Monday","Tuesday","Wednesday","Thursday","Friday","Saturday","Sunday"};



    }
}
