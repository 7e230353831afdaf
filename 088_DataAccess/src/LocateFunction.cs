/*
 * Finds a substring's 1-based position by delegating to one IndexOfFormatter shared by all
 * instances, optionally starting from a 1-based start argument.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LocateFunction : FunctionBase {
    public LocateFunction() : base("LOCATE", 11, 2, 3) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      string target;
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;
      }
      string substr = x.GetValueAsString(function_args[0], null);
      string str = x.GetValueAsString(function_args[1], null);
      if (function_args.Length == 2) {
        target = formatter.Format(str, new string[] { substr });
      } else {
        // The start is made 0-based before it is passed on, so 3 becomes 2.
        int start = x.GetValueAsInt(function_args[2], 0) - 1;
        target = formatter.Format(str, new string[] { substr, start + "" });
      }
      // The formatter's text is read as an int and shifted back to 1-based, so 0 becomes 1 and -1
      // becomes 0.
      int ret = x.GetValueAsInt(target, -1) + 1;
      return ret;
    }
    private static IndexOfFormatter formatter = new IndexOfFormatter();
  }
}
