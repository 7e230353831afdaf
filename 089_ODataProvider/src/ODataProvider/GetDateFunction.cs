/*
 * Implements GETDATE by delegating to a new CurrentTimestampFunction with the same context and
 * arguments, so its result follows that function's rules.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class GetDateFunction : SqlFunctionBase {
        public GetDateFunction()
            : base("GETDATE", 6, 0, 0) {
        } // GetDateFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return new CurrentTimestampFunction().Evaluate(context, args);
        } // Evaluate
    } // GetDateFunction
}
