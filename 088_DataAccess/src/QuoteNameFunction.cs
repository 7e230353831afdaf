/*
 * Wraps a name of 1 to 128 characters in delimiters, doubling every closing delimiter inside it,
 * so "a]b" becomes "[a]]b]". The optional second argument picks the delimiter by its first
 * character, with ']' as the default. Either half of [], <>, () or {} selects that pair, a single
 * quote, double quote or backquote is used on both sides, and any other character gives null.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal class QuoteNameFunction : FunctionBase {
    public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2) {
    }


    public override object Evaluate(FunctionEvaluationContext context, object[] function_args) {
      // 引数チェック
      CheckRequiredArgument(function_args);
      // 引数に1つでもDBNullがあれば結果もDBNull  
      if (IsNullValue(function_args[0]) || x.GetValueAsString(function_args[0], null).Length <= 0 || x.GetValueAsString(function_args[0], null).Length > 128) {
        return null;  // C#のときはnullを返す
      }
      // 第一引数：文字列
      string string_1_st = x.GetValueAsString(function_args[0], null);
      // 第二引数：デリミタ(若しくは閉じデリミタ)
      char delimiterChar;
      // A missing, null or empty second argument falls back to brackets.
      if (function_args.Length <= 1 || IsNullValue(function_args[1]) || x.GetValueAsString(function_args[1], null).Length <= 0) {
        delimiterChar = ']';
      } else {
        delimiterChar = x.GetValueAsString(function_args[1], null)[0];
      }
      TextBuffer result_string = new TextBuffer();
      // Each bracket pair sets delimiterChar to its closing half, which is used for doubling and
      // as the last character, while the opening half is appended now; for example, '(' and ')'
      // both give "(name)".
      if (delimiterChar == '[' || delimiterChar == ']') {
        if (delimiterChar == '[') {
          delimiterChar = ']';
        }
        if (delimiterChar == ']') {
          result_string.Append('[');
        } else {
          result_string.Append(delimiterChar);
        }
      } else if (delimiterChar == '<' || delimiterChar == '>') {
        if (delimiterChar == '<') {
          delimiterChar = '>';
        }
        if (delimiterChar == '>') {
          result_string.Append('<');
        } else {
          result_string.Append(delimiterChar);
        }
      } else if (delimiterChar == '(' || delimiterChar == ')') {
        if (delimiterChar == '(') {
          delimiterChar = ')';
        }
        if (delimiterChar == ')') {
          result_string.Append('(');
        } else {
          result_string.Append(delimiterChar);
        }
      } else if (delimiterChar == '{' || delimiterChar == '}') {
        if (delimiterChar == '{') {
          delimiterChar = '}';
        }
        if (delimiterChar == '}') {
          result_string.Append('{');
        } else {
          result_string.Append(delimiterChar);
        }
      } else if (delimiterChar == '\'') {
        result_string.Append('\'');
      } else if (delimiterChar == '"') {
        result_string.Append('"');
      } else if (delimiterChar == '`') {
        result_string.Append('`');
      } else {
        return null;
      }

      // Only the closing delimiter is doubled; with <> as the pair, "a<b>" becomes "<a<b>>>".
      for (int i = 0; i < string_1_st.Length; i++) {
        char currentChar = string_1_st[i];
        if (currentChar == delimiterChar) {
          result_string.Append(currentChar).Append(currentChar);
        } else {
          result_string.Append(currentChar);
        }
      }
      result_string.Append(delimiterChar);

      return result_string.ToString();
    }
  }
}
