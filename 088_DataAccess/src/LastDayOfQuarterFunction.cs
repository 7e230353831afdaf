/*
 * Converts the first argument with DateTimeValue.U() as default, passes three times the optional
 * offset to dt.a, adjusts again from dt.f(), and builds the result from J, f and iV.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LastDayOfQuarterFunction : FunctionBase {
    public LastDayOfQuarterFunction() : base("LDQUARTER", 5, 1, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      CheckRequiredArgument(function_args);

      DateTimeValue dt = x.GetValueAsMIRORELDateTime(function_args[0], DateTimeValue.U());

      if (function_args.Length >= 2) {
        int offset = x.GetValueAsInt(function_args[1], 0);
        dt.a(offset * 3);
      }

      // This runs after the offset, so it sees the shifted value. A dt.f() of 1, 2 or 3 passes 2,
      // 1 or 0, and 4 passes 2 again.
      dt.a(2 - (dt.f() - 1) % 3);

      return new DateTimeValue(dt.J(), dt.f(), dt.iV());
    }
  }
}
