/*
 * Implements HOUR, which returns the hour of a date-time argument converted through the shared
 * converter, or null when the argument is null.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class HourFunction : SqlFunctionBase {
        public HourFunction()
            : base("HOUR", 11, 1, 1) {
        } // HourFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            return SqlFunctionBase.converter.GetValueAsMIRORELDateTime(args[0], new DateTimeParts()).GetHour();
        } // Evaluate
    } // HourFunction
}
