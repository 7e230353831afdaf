/*
 * Returns the logarithm of the first argument in the base given by the optional second argument,
 * with e as the default base; a null first argument gives null.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class LogFunction : FunctionBase {
    public LogFunction() : base("LOG", 8, 1, 2) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }
      double arg1 = x.GetValueAsDouble(function_args[0], 1);
      double arg2 = Math.E;

      if (function_args.Length > 1) {
        arg2 = x.GetValueAsDouble(function_args[1], Math.E);
      }
      // 戻り値の計算方式が違っているので、Math.Logを変形して適用しました。
      return ConvertRet(Math.Log(arg1) / Math.Log(arg2));
    }
  }
}
