/*
 * Builds a date from a year and a day number. It returns null for null arguments, a day below 1, a
 * year outside 0 to 9999, or a day number minus one that exceeds endDate.q(varDate, 0).
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class MakeDateFunction : FunctionBase {
    public MakeDateFunction() : base("MAKEDATE", 5, 2, 2) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;  // C#のときはnullを返す
      }

      int varYear = StringUtil.Kh(function_args[0] + "", -1);
      int arg2 = StringUtil.Kh(function_args[1] + "", -1);
      if (arg2 < 1 || varYear < 0 || varYear > 9999) {
        return null;
      }
      // Two-digit years are widened: 5 becomes 2005 and 85 becomes 1985. Because the first step
      // lifts 0 to 69 past 2000, the second test never matches them.
      if (varYear < 70) {
        varYear += 2000;
      }
      if (varYear >= 70 && varYear <= 99) {
        varYear += 1900;
      }

      DateTimeValue endDate = new DateTimeValue(9999, 12, 31);
      DateTimeValue varDate = new DateTimeValue(varYear, 1, 1);

      if (arg2 - 1 > endDate.q(varDate, 0)) {
        return null;
      } else {
        varDate.q(arg2 - 1);
      }
      return varDate;
    }
  }
}
