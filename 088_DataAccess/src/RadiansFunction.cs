/*
 * Reads the argument as a double, whatever its type, and converts degrees to radians, so 180 gives
 * Math.PI; null gives null.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class RadiansFunction : FunctionBase {
    public RadiansFunction() : base("RADIANS", 8, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }
      // 1度 = π / 180 ラジアン
      // 64度 → 64 * π / 180 ラジアン
      return x.GetValueAsDouble(function_args[0], 0) * (Math.PI / 180);
    }
  }
}
