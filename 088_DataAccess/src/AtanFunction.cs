/*
 * Computes the SQL ATAN of one argument. An argument for which n holds gives null; otherwise its
 * double form goes through Math.Atan and the result through i.
 */
using System;

namespace DataAccess
{
internal class AtanFunction : FunctionBase {
        public AtanFunction() : base("ATAN", 8, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            return this.i(Math.Atan(x.GetValueAsDouble(args[0], 0.0)));
        }
    }
}
