/*
 * Returns the weekday of its single argument as GetDayOfWeek() plus one, so day number 0 becomes
 * 1; a null argument gives null.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class DayOfWeekFunction : SqlFunctionBase
    {


        public DayOfWeekFunction()
            : base("DAYOFWEEK", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]))
                return null;
            return converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetDayOfWeek() + 1;

        }




    }
}
