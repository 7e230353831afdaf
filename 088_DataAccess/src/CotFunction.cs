/*
 * Computes the cotangent as cos divided by sin of the argument. At 0 the sine is 0, so the double
 * division gives positive infinity rather than throwing, and that value is then passed to i.
 */
using System;

namespace DataAccess
{
internal class CotFunction : FunctionBase {
        public CotFunction() : base("COT", 8, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            double valueAsDouble = x.GetValueAsDouble(args[0], 0.0);
            return this.i(Math.Cos(valueAsDouble) / Math.Sin(valueAsDouble));
        }
    }
}
