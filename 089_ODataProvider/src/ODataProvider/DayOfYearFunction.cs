/*
 * Returns the day of the year of its single argument, as reported by DateTimeParts.GetDayOfYear,
 * or null when the argument is null.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class DayOfYearFunction : SqlFunctionBase 
    {


        public DayOfYearFunction()
            : base("DAYOFYEAR", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]))
                return null;
            return converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetDayOfYear();

        }




    }
}
