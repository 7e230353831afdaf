/*
 * Returns the day of the month of its single argument as an integer, or null when that argument is
 * null; the value is converted through the shared converter.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class DayFunction : SqlFunctionBase 
    {


        public DayFunction()
            : base("DAY", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]))
                return null;

            DateTimeParts dt = converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts());
            return dt.GetDayOfMonth();

        }




    }
}
