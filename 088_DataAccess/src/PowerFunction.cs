/*
 * Raises the first argument to the power of the second with Math.Pow on doubles, whatever the
 * input types, so POWER(2, 10) returns 1024.0; a null in either argument gives null.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class PowerFunction : FunctionBase {
    public PowerFunction() : base("POWER", -99, 2, 2) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;  // C#のときはnullを返す
      }

      double arg1 = x.GetValueAsDouble(function_args[0], 0);
      double arg2 = x.GetValueAsDouble(function_args[1], 0);
      return Math.Pow(arg1, arg2);
    }
  }
}
