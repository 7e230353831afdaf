/*
 * Gives DAYOFMONTH the same behaviour as DAY by handing every call to a private DayFunction,
 * including its argument check and null handling.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class DayOfMonthFunction : SqlFunctionBase 
    {
        private DayFunction dayFunction;

        public DayOfMonthFunction() : base("DAYOFMONTH", 11, 1, 1)
        {
            this.dayFunction = new DayFunction();
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {


            return dayFunction.Evaluate(context, args);

        }
    }
}
