/*
 * Returns the base-10 logarithm of the argument through ConvertRet, or null for a null argument;
 * Math.Log10 gives NaN for negatives and negative infinity for 0.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class Log10Function : FunctionBase {
    public Log10Function() : base("LOG10", 8, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      if (IsNullValue(function_args[0])) {
        return null;
      }
      double arg1 = x.GetValueAsDouble(function_args[0], 1);
      return ConvertRet(Math.Log10(arg1));
    }
  }
}
