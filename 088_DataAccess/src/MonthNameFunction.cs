/*
 * Looks up a name in MONTHS for a date argument; null or empty input gives null. A DateTimeValue
 * is used directly and anything else is converted, and the index is f() - 1, so 3 gives "March"
 * and a value outside 1 to 12 throws IndexOutOfRangeException.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class MonthNameFunction : FunctionBase {
    public MonthNameFunction() : base("MONTHNAME", 16, 1, 1) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || x.GetValueAsString(function_args[0], null).Length <= 0) {
        return null;  // C#のときはnullを返す
      }
      DateTimeValue date;
      if (function_args[0] is DateTimeValue) {
        date = (DateTimeValue) function_args[0];
      } else {
        date = x.GetValueAsMIRORELDateTime(function_args[0], null);
      }

      return MONTHS[date.f() - 1];
    }

    /// <summary>
    /// The static constructor fills MONTHS before any member of the class is used, so Evaluate
    /// never sees it null.
    /// </summary>
    static MonthNameFunction() {
      MONTHS = new string[] {
        "January",
        "February",
        "March",
        "April",
        "May",
        "June",
        "July",
        "August"
        ,
        "September",
        "October",
        "November",
        "December"
      };
    }

    private static string[] MONTHS;
  }
}
