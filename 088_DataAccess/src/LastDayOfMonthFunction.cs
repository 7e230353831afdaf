/*
 * Converts the first argument to a DateTimeValue, with DateTimeValue.U() as the conversion
 * default, and passes an optional integer second argument to dt.a. It returns a new value built
 * from dt.J(), dt.f() and dt.iV().
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LastDayOfMonthFunction : FunctionBase {
    public LastDayOfMonthFunction() : base("LDMONTH", 5, 1, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      CheckRequiredArgument(function_args);

      DateTimeValue dt = x.GetValueAsMIRORELDateTime(function_args[0], DateTimeValue.U());

      if (function_args.Length >= 2) {
        int offset = x.GetValueAsInt(function_args[1], 0);
        dt.a(offset);
      }

      return new DateTimeValue(dt.J(), dt.f(), dt.iV());
    }
  }
}
