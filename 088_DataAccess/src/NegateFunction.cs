/*
 * Returns the arithmetic negation of a numeric argument, choosing the branch by its exact runtime
 * type. Null gives null, and any other type raises an "Invalid dataTypes" error.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class NegateFunction : FunctionBase {
    public NegateFunction() : base("NEGATE", -99, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }

      if (function_args[0] is short) {
        short arg1 = (Int16) function_args[0];
        // C# promotes short arithmetic to int, so this branch returns a boxed int rather than a
        // short; the float branch stays float.
        return 0 - arg1; //Short
      } else if (function_args[0] is int) {
        int arg1 = (Int32) function_args[0];
        return 0 - arg1; // Int
      } else if (function_args[0] is long) {
        long arg1 = (Int64) function_args[0];
        return 0 - arg1; // Long
      } else if (function_args[0] is double) {
        double arg1 = (Double) function_args[0];
        return 0 - arg1; // Double
      } else if (function_args[0] is float) {
        float arg1 = (Single) function_args[0];
        return 0 - arg1; // Float
      } else if (function_args[0] is decimal) {
        decimal arg1 = (decimal) function_args[0];
        // Decimal subtraction keeps the scale, so 1.50m becomes -1.50m.
        return decimal.Zero - arg1; // Decimal
      } else {
        throw ErrorFactory3.Y("Function", ErrorFactory3.E("Invalid dataTypes for Function NEGATE.", new object[0]));
      }
    }
  }
}
