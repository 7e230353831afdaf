/*
 * Returns the argument's string form in lower case, or null for a null argument; String.ToLower
 * uses the current culture, so results can depend on the thread's culture.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class LowerFunction : FunctionBase {
    public LowerFunction() : base("LOWER", 16, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }

      return x.GetValueAsString(function_args[0], "").ToLower();
    }
  }
}
