/*
 * Copies the J, f and b parts of DateTimeValue.U() into a new DateTimeValue, applies q(-7) to that
 * new object rather than to today, and returns it.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LastWeekFunction : FunctionBase {
    public LastWeekFunction() : base("LAST_WEEK", 6, 0, 0) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);

      DateTimeValue today = DateTimeValue.U();
      DateTimeValue last_week = new DateTimeValue(today.J(), today.f(), today.b());
      last_week.q(-7);
      return last_week;
    }
  }
}
