/*
 * Converts the argument to a DateTimeValue, passing a new DateTimeValue() as the conversion
 * default, and returns its f() value; a null argument gives null.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class MonthFunction : FunctionBase {
    public MonthFunction() : base("MONTH", 11, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      if (IsNullValue(function_args[0])) {
        return null;
      }

      return x.GetValueAsMIRORELDateTime(function_args[0], new DateTimeValue()).f();
    }
  }
}
