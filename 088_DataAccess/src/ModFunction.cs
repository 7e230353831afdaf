/*
 * Returns the C# remainder of two arguments, choosing the arithmetic by runtime type: double comes
 * first, then float, then long, then short, and anything else is read as int. A null in either
 * argument gives null.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class ModFunction : FunctionBase {
    public ModFunction() : base("MOD", -99, 2, 2) {
    }

    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;  // C#のときはnullを返す
      }

      if (function_args[0] is double || function_args[1] is double) {
        double arg1 = x.GetValueAsDouble(function_args[0], 0);
        double arg2 = x.GetValueAsDouble(function_args[1], 0);
        // The sign follows the dividend, so -7 % 3 is -1. A zero divisor gives NaN here and in the
        // float branch, but throws DivideByZeroException in the integer branches.
        return arg1 % arg2;
      } else if (function_args[0] is float || function_args[1] is float) {
        float arg1 = x.GetValueAsFloat(function_args[0], 0);
        float arg2 = x.GetValueAsFloat(function_args[1], 0);
        return arg1 % arg2;
      } else if (function_args[0] is long || function_args[1] is long) {
        long arg1 = x.GetValueAsLong(function_args[0], 0);
        long arg2 = x.GetValueAsLong(function_args[1], 0);
        return arg1 % arg2;
      } else if (function_args[0] is short || function_args[1] is short) {
        short arg1 = x.GetValueAsShort(function_args[0], (short) 0);
        short arg2 = x.GetValueAsShort(function_args[1], (short) 0);
        // C# computes short % short as int, so this branch returns an int.
        return arg1 % arg2;
      } else {
        int arg1 = x.GetValueAsInt(function_args[0], 0);
        int arg2 = x.GetValueAsInt(function_args[1], 0);
        return arg1 % arg2;
      }
    }
  }
}
