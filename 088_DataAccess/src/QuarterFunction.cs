/*
 * Maps the f() value of the converted date to a quarter number, so 5 gives 2 and 12 gives 4; a
 * null argument gives null.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class QuarterFunction : FunctionBase {
    public QuarterFunction() : base("QUARTER", 11, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }

      int month = x.GetValueAsMIRORELDateTime(function_args[0], new DateTimeValue()).f();
      // A value of 0 or below and a value above 12 both raise the same "Month is not a valid
      // value" error.
      if (month > 0) {
        if (month <= 3) {
          return 1;
        } else if (month <= 6) {
          return 2;
        } else if (month <= 9) {
          return 3;
        } else if (month <= 12) {
          return 4;
        } else {
          throw ErrorFactory3.Y("Function", ErrorFactory3.E("Month is not a valid value.", new object[0]));
        }
      }
      throw ErrorFactory3.Y("Function", ErrorFactory3.E("Month is not a valid value.", new object[0]));
    }
  }
}
