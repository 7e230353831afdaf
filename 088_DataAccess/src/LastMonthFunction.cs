/*
 * Copies the J, f and b parts of DateTimeValue.U() into a new DateTimeValue, so a(-1) is applied
 * to that new object rather than to today, and returns it.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LastMonthFunction : FunctionBase {
    public LastMonthFunction() : base("LAST_MONTH", 6, 0, 0) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);

      DateTimeValue today = DateTimeValue.U();
      DateTimeValue last_month = new DateTimeValue(today.J(), today.f(), today.b());
      last_month.a(-1);
      return last_month;
    }
  }
}
