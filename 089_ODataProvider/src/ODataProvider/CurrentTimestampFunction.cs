/*
 * Returns the current date and time exactly as DateTimeParts.Now gives it, with no truncation of
 * the time part.
 */
namespace ODataProvider
{
    internal class CurrentTimestampFunction : SqlFunctionBase
    {
        public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            return DateTimeParts.Now();
        }
    }
}
