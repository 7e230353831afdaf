/*
 * Converts the argument to a DateTimeValue, passing a new DateTimeValue() as the conversion
 * default, and returns its iP() value; a null argument gives null.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class MinuteFunction : FunctionBase {
    public MinuteFunction() : base("MINUTE", 11, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }

      return x.GetValueAsMIRORELDateTime(function_args[0], new DateTimeValue()).iP();
    }
  }
}
