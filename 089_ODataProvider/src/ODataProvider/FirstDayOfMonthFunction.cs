/*
 * Implements FDMONTH: converts the first argument to a date, shifts it by an optional whole-month
 * offset, and returns day 1 of the resulting month with no time part.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class FirstDayOfMonthFunction : SqlFunctionBase {
        public FirstDayOfMonthFunction()
            : base("FDMONTH", 5, 1, 2) {
        } // FirstDayOfMonthFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            DateTimeParts date = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[0], DateTimeParts.Now());
            if (args.Length >= 2) {
                int offset = SqlFunctionBase.converter.GetValueAsInt(args[1], 0);
                // The shift happens before the day is reset, so month 3 with offset -2 gives day 1
                // of month 1 in the same year.
                date.AddMonths(offset);
            }
            return new DateTimeParts(date.GetYear(), date.GetMonth(), 1);
        } // Evaluate
    } // FirstDayOfMonthFunction
}
