/*
 * Converts the single argument with x.GetValueAsString and returns what StringUtil.Md gives for
 * it.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class LeftTrimFunction : FunctionBase {
    public LeftTrimFunction() : base("LTRIM", 16, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);

      string argb = x.GetValueAsString(function_args[0], null);
      return StringUtil.Md(argb);
    }
  }
}
