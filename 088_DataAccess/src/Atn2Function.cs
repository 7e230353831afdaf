/*
 * Computes ATN2 from two arguments and returns null if n holds for either one. Otherwise
 * Math.Atan2 takes the first argument as y and the second as x, so ATN2(1, 0) gives pi/2 before i
 * is applied.
 */
using System;

namespace DataAccess
{
internal class Atn2Function : FunctionBase {
        public Atn2Function() : base("ATN2", 8, 2, 2) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0]) || this.n(args[1])) {
                return null;
            }
            double valueAsDouble = x.GetValueAsDouble(args[0], 0.0);
            double valueAsDouble2 = x.GetValueAsDouble(args[1], 0.0);
            return this.i(Math.Atan2(valueAsDouble, valueAsDouble2));
        }
    }
}
