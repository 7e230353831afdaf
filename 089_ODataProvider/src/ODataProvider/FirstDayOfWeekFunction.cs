/*
 * Implements FDWEEK: moves a date back to the day whose GetDayOfWeek value is 0, optionally shifts
 * it by whole weeks, and returns that day without a time part.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class FirstDayOfWeekFunction : SqlFunctionBase {
        public FirstDayOfWeekFunction()
            : base("FDWEEK", 5, 1, 2) {
        } // FirstDayOfWeekFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            DateTimeParts date = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[0], DateTimeParts.Now());
            // Subtracting the day-of-week number lands on the value-0 day of the same week. The
            // offset then adds 7 days per unit.
            date.AddDays(-date.GetDayOfWeek());
            if (args.Length >= 2) {
                int offset = SqlFunctionBase.converter.GetValueAsInt(args[1], 0);
                date.AddDays(7 * offset);
            }
            return new DateTimeParts(date.GetYear(), date.GetMonth(), date.GetDay());
        } // Evaluate
    } // FirstDayOfWeekFunction
}
