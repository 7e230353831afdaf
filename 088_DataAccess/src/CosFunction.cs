/*
 * Computes COS of the double form of one argument. Unlike the other trigonometric functions here,
 * it returns the Math.Cos result directly instead of passing it through i.
 */
using System;

namespace DataAccess
{
internal class CosFunction : FunctionBase {
        public CosFunction() : base("COS", 8, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            return Math.Cos(x.GetValueAsDouble(args[0], 0.0));
        }
    }
}
