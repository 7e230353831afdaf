/*
 * Yields today's date: it reads the current moment once and builds a new DateTimeParts from only
 * its year, month and day, dropping the time of day.
 */
namespace ODataProvider
{
    internal class CurrentDateFunction : SqlFunctionBase
    {
        public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            DateTimeParts now = DateTimeParts.Now();
            return new DateTimeParts(now.GetYear(), now.GetMonth(), now.GetDay());
        }
    }
}
