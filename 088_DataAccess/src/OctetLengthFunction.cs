/*
 * Counts the UTF-8 bytes of the argument's string form, so "abc" gives 3 and "é" gives 2; null
 * gives null.
 */
using System;
using System.Text;

using EvdeFen.Sql;

namespace DataAccess {
  internal class OctetLengthFunction : FunctionBase {
    public OctetLengthFunction() : base("OCTET_LENGTH", 11, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return null;  // C#のときはnullを返す
      }

      string arg1 = x.GetValueAsString(function_args[0], "");

      try {
        return Encoding.UTF8.GetByteCount(arg1);
      } catch (Exception) {
        throw ErrorFactory3.Y("Function", ErrorFactory3.E("It doesn't support to convert the '{0}' to '{1}'.", new object[] {
          function_args[0].GetType().ToString(), "BINARY"
        }));
      }
    }
  }
}
