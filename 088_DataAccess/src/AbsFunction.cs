/*
 * Implements the SQL ABS function on its first argument. If n holds for it, the result is null.
 * Int, double, long and float inputs keep their own type, and any other value is converted with
 * x.GetValueAsDouble before Math.Abs is applied.
 */
using System;

namespace DataAccess
{
internal class AbsFunction : FunctionBase {
        public AbsFunction() : base("ABS", -99, 1, 1) {
        }
        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext functionEvaluationContext, object[] args) {
            this.f(args);
            if (this.n(args[0])) {
                return null;
            }
            object value = args[0];
            // Math.Abs throws OverflowException for int.MinValue and long.MinValue, because their
            // positive value does not fit the type.
            if (value is int) {
                return Math.Abs((int)value);
            }
            if (value is double) {
                return Math.Abs((double)value);
            }
            if (value is long) {
                return Math.Abs((long)value);
            }
            if (value is float) {
                return Math.Abs((float)value);
            }
            return Math.Abs(x.GetValueAsDouble(args[0], 0.0));
        }
    }
}
