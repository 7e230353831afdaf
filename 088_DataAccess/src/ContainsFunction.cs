/*
 * Tests whether the second argument's string form occurs in the first's and returns the int 1 or
 * 0. If n holds for the first argument the result is 0, not null, while the same condition on the
 * second argument raises an error through ErrorFactory3. String.IndexOf with a string argument
 * compares culture-sensitively, and an empty search string yields 1.
 */
using System;

namespace DataAccess
{
internal class ContainsFunction : FunctionBase {
        public ContainsFunction() : base("CONTAINS", 11, 1, 3) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return 0;
            }
            if (this.n(args[1])) {
                throw ErrorFactory3.Y("Function", ErrorFactory3.E("The parameter is not a valid value.", new object[0]), new object[0]);
            }
            string valueAsString = x.GetValueAsString(args[0], null);
            string valueAsString2 = x.GetValueAsString(args[1], null);
            int result;
            if (valueAsString.IndexOf(valueAsString2) < 0)
                result = 0;
            else
                result = 1;
            return result;
        }
    }
}
