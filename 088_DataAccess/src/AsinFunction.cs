/*
 * Computes the SQL ASIN of one argument and passes the result through i. Unlike ACOS there is no
 * range check, and Math.Asin yields NaN for inputs outside [-1, 1].
 */
using System;

namespace DataAccess
{
internal class AsinFunction : FunctionBase {
        public AsinFunction() : base("ASIN", 8, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            return this.i(Math.Asin(x.GetValueAsDouble(args[0], 0.0)));
        }
    }
}
