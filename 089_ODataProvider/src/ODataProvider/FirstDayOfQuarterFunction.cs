/*
 * Implements FDQUARTER: shifts a date by an optional number of quarters and returns day 1 of the
 * quarter it then falls in.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class FirstDayOfQuarterFunction : SqlFunctionBase {
        public FirstDayOfQuarterFunction()
            : base("FDQUARTER", 5, 1, 2) {
        } // FirstDayOfQuarterFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            DateTimeParts date = SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[0], DateTimeParts.Now());
            if (args.Length >= 2) {
                int offset = SqlFunctionBase.converter.GetValueAsInt(args[1], 0);
                date.AddMonths(offset * 3);
            }
            // Steps back (month - 1) % 3 months to the quarter's first month. Month 8 gives 7 % 3
            // = 1, so month 7. With offset 1, month 8 first moves to 11 and then back to 10.
            date.AddMonths(-1 * ((date.GetMonth() - 1) % 3));
            return new DateTimeParts(date.GetYear(), date.GetMonth(), 1);
        } // Evaluate
    } // FirstDayOfQuarterFunction
}
