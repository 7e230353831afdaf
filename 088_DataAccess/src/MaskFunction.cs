/*
 * Builds a masked string: the string's length, less the optional start and end counts, decides how
 * many mask characters go between the part StringSlicer.T takes before start and the part it takes
 * from Length - end. Null or empty inputs give null, while a mask longer than one character or a
 * negative count raises an error.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class MaskFunction : FunctionBase {
    public MaskFunction() : base("MASK", 16, 2, 4) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || IsNullValue(function_args[1])) {
        return null;  // C#のときはnullを返す
      }

      string str = x.GetValueAsString(function_args[0], null);
      if (StringUtil.IsNullOrEmpty(str)) {
        return null;
      }
      string maskCharacter = x.GetValueAsString(function_args[1], null);
      if (StringUtil.IsNullOrEmpty(maskCharacter)) {
        return null;
      }
      if (maskCharacter.Length > 1) {
        throw ErrorFactory3.Y("Function", ErrorFactory3.E("The value for mask_character must be a single character", new object[0]));
      }

      int arg3 = 0;
      if (function_args.Length > 2) {
        arg3 = x.GetValueAsInt(function_args[2], 0);
        if (arg3 < 0) {
          throw ErrorFactory3.Y("Function", ErrorFactory3.E("You must provide a positive number for {0} index.", new object[] {
            "start"
          }));
        }
      }

      int arg4 = 0;
      if (function_args.Length > 3) {
        arg4 = x.GetValueAsInt(function_args[3], 0);
        if (arg4 < 0) {
          throw ErrorFactory3.Y("Function", ErrorFactory3.E("You must provide a positive number for {0} index.", new object[] {
            "end"
          }));
        }
      }

      // Example: a 10-character string with start 2 and end 3 gives a count of 5, so five mask
      // characters are appended. If start plus end reaches the length, count is below 1 and the
      // string comes back unchanged.
      int count = str.Length - arg4 - arg3;
      if (count < 1) {
        return str;
      }
      TextBuffer mask = new TextBuffer(StringSlicer.T(str, 0, arg3));

      for (int i = 0; i < count; i++) {
        mask.Append(maskCharacter);
      }

      // Skipped when end is 0, so no trailing part is appended.
      if (arg4 > 0) {
        mask.Append(StringSlicer.T(str, str.Length - arg4));
      }
      return mask.ToString();
    }
  }
}
