/*
 * Returns the weekday of its one argument for DAYOFWEEK, or null when the argument is null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DayOfWeekFunction : SqlFunctionBase {

        public DayOfWeekFunction() : base("DAYOFWEEK", 11, 1, 
            1) {
        }

        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {
            ValidateArgCount(args);

            if(IsNullValue(args[0])) {
                return null;
            }

            DateValue dt = Converter.GetValueAsMIRORELDateTime(args[0], new DateValue());
            // Shifts GetDayOfWeek up by one, so 0 becomes 1 and 6 becomes 7.
            return dt.GetDayOfWeek() + 1;
        }
    }
}
