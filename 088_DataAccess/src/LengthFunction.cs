/*
 * Returns the character count of the argument's string form. Null stays null, an empty string
 * gives 0, and otherwise String.Length counts UTF-16 code units, so a surrogate pair counts as 2.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LengthFunction : FunctionBase {
    public LengthFunction() : base("LEN", 11, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }

      string arg1 = x.GetValueAsString(function_args[0], null);
      if (StringUtil.IsNullOrEmpty(arg1)) {
        return 0;
      }

      return arg1.Length;
    }
  }
}
