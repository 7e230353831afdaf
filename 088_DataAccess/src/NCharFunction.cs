/*
 * Turns an integer code into a one-character string, so 65 gives "A". Codes outside 0 to 0xFFFF
 * give null, while a null argument gives the string "\0" rather than null.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class NCharFunction : FunctionBase {
    public NCharFunction() : base("NCHAR", 16, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0])) {
        return "\0";  
      }
      // 引数が文字列の場合、intに変換してINTによって戻り値を決める
      int arg1 = x.GetValueAsInt(function_args[0], -1);
      if ((arg1 < 0) || (arg1 > 0xFFFF)) {
        return null;  
      }

      return ((char) arg1) + "";
    }
  }
}
