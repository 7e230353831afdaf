/*
 * Returns the current time of day. When the connection's UseMIRORELTime option is on it is an
 * IntervalValue; otherwise it is a tick-based DateTimeParts set to kind 2.
 */
namespace ODataProvider
{
    internal class CurrentTimeFunction : SqlFunctionBase
    {
        public CurrentTimeFunction() : base("CURRENT_TIME", 17, 0, 0)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            DateTimeParts now = DateTimeParts.Now();
            if (GetBoolDbOption(context.GetConnection(), EvdeFen.Sql.DbOptions.UseMIRORELTime, false))
            {
                return IntervalValue.FromTime(now.GetHour(), now.GetMinute(), now.GetSecond(), now.GetMillisecond());
            }
            // Ticks count 10,000,000 per second, and the long literals keep the sum out of int
            // range. For example, 13:05:07.250 gives 471,072,500,000 before TimeBaseTicks is
            // added.
            DateTimeParts time = new DateTimeParts(now.GetHour() % 24 * 10000000L * 3600L + now.GetMinute() * 10000000L * 60L + now.GetSecond() * 10000000L + now.GetMillisecond() * 10000L + EdmTypeMapper.TimeBaseTicks, false);
            time.SetKind(2);
            return time;
        }
    }
}
