/*
 * Copies the J, f and b parts of DateTimeValue.U() into a new DateTimeValue, applies iY(-1) to
 * that new object rather than to today, and returns it.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LastYearFunction : FunctionBase {
    public LastYearFunction() : base("LAST_YEAR", 6, 0, 0) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);

      DateTimeValue today = DateTimeValue.U();
      DateTimeValue last_year = new DateTimeValue(today.J(), today.f(), today.b());
      last_year.iY(-1);
      return last_year;
    }
  }
}
