// ValidationException, held by no part; its one caller: SqlQueryRewriter.ValidateTables throws it with the
// code TablesMissedInFrom when the planner's PlanNestedJoin hands back a nested join plan (it gives one only when it took
// the two tables in the other order than the query names them); the message is the code and the plan's two tables.
namespace ODataProvider {
    internal sealed class ValidationException : System.Exception {
        internal enum ErrorCode { TablesMissedInFrom }

        public ValidationException(ErrorCode code, NestedPlan plan) : base(code + ": " + plan) { }
    }
}
