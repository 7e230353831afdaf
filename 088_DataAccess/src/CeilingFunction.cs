/*
 * Computes CEILING by rounding the double form of the first argument up and converting the result
 * to an int, so 2.1 gives 3 and -2.1 gives -2. Only the first argument is read.
 */
using System;

namespace DataAccess
{
internal class CeilingFunction : FunctionBase {
        public CeilingFunction() : base("CEILING", 11, 1, 255) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            double valueAsDouble = x.GetValueAsDouble(args[0], 0.0);
            return x.GetValueAsInt(Math.Ceiling(valueAsDouble), 0);
        }
    }
}
