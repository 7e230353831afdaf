/*
 * Converts the first argument with DateTimeValue.U() as default, applies two dt.q steps, and
 * builds the result from J, f and b.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LastDayOfWeekFunction : FunctionBase {
    public LastDayOfWeekFunction() : base("LDWEEK", 5, 1, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      CheckRequiredArgument(function_args);

      DateTimeValue dt = x.GetValueAsMIRORELDateTime(function_args[0], DateTimeValue.U());

      // If dt.iY() returns 2, dt.q receives 4. This runs before the optional step, so an offset of
      // 2 then adds dt.q(14).
      dt.q(7 - (dt.iY() + 1));

      if (function_args.Length >= 2) {
        dt.q(7 * x.GetValueAsInt(function_args[1], 0));
      }

      return new DateTimeValue(dt.J(), dt.f(), dt.b());
    }
  }
}
