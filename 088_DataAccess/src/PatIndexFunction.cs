/*
 * Returns the 1-based position of the first regex match of a %-wrapped pattern in the second
 * argument, or 0 when there is no match or the pattern has no % at either end. A null or empty
 * pattern gives null.
 */
using System;

using EvdeFen.Sql;
using System.Text.RegularExpressions;

namespace DataAccess {
  internal class PatIndexFunction : FunctionBase {
    public PatIndexFunction() : base("PATINDEX", 11, 1, 2) {
    }
    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || x.GetValueAsString(function_args[0], null).Length <= 0) {
        return null;  // C#のときはnullを返す
      }

      string arg1 = x.GetValueAsString(function_args[0], null);
      bool hasPrefix = false;
      bool hasSuffix = false;
      if (arg1.StartsWith("%")) {
        hasPrefix = true;
      }
      if (arg1.EndsWith("%")) {
        hasSuffix = true;
      }

      // A leading % alone anchors the rest to the end with "$", and a trailing % alone anchors it
      // to the start with "^"; with both, no anchor is added. The positions given to
      // StringSlicer.T skip the % characters.
      if (hasPrefix && hasSuffix) {
        arg1 = StringSlicer.T(arg1, 1, arg1.Length - 1);
      } else if (hasPrefix && !hasSuffix) {
        arg1 = StringSlicer.T(arg1, 1) + "$";
      } else if (!hasPrefix && hasSuffix) {
        arg1 = "^" + StringSlicer.T(arg1, 0, arg1.Length - 1);
      } else {
        return 0;
      }

      // Each '_' becomes ".", which matches exactly one character. Other characters go into the
      // regex unescaped, so regex metacharacters keep their regex meaning.
      TextBuffer pattern = new TextBuffer();
      for (int i = 0; i < arg1.Length; i++) {
        char currentChar = arg1[i];
        if (currentChar == '_') {
          pattern.Append(".");
        } else {
          pattern.Append(currentChar);
        }
      }
      arg1 = pattern.ToString();
      // Singleline lets the "." made from "_" also match a newline. Match.Index is 0-based, hence
      // the + 1.
      Regex regex = new Regex(arg1, RegexOptions.Singleline);
      Match matchResult = regex.Match(x.GetValueAsString(function_args[1], null));
      if (matchResult.Success) {
        return matchResult.Index + 1;
      }

      return 0;
    }
  }
}
