/*
 * Returns the leading part of a string up to a count. A null in either argument gives null, and a
 * negative count raises an error.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
  internal class LeftFunction : FunctionBase {
    public LeftFunction() : base("LEFT", 16, 2, 2) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;  // C#のときはnullを返す
      }

      string source = x.GetValueAsString(function_args[0], null);
      int len = -1;
      len = x.GetValueAsInt(function_args[1], 0);
      if (len < 0) {
        throw ErrorFactory3.Y("Function", ErrorFactory3.E("The count value requires a positive number.", new object[0]));
      }
      // Math.Min caps the end position at the string length, so "abc" with a count of 5 passes 3.
      return StringSlicer.T(source, 0, Math.Min(source.Length, len));
    }
  }
}
