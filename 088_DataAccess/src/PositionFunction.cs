/*
 * Returns the 1-based position of the first argument inside the second, or 0 when it is absent
 * since IndexOf gives -1; an empty first argument gives 1, and a null in either argument gives
 * null.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class PositionFunction : FunctionBase {
    public PositionFunction() : base("POSITION", 11, 2, 2) {
    }
    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;  // C#のときはnullを返す
      }

      string arg2 = x.GetValueAsString(function_args[1], null);
      string arg1 = x.GetValueAsString(function_args[0], null);
      return arg2.IndexOf(arg1, 0) + 1;
    }
  }
}
