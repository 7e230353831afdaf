using System;
namespace SqlFunctions {
  /// <summary>
  /// Returns the caller's ifspace string when the value is non-empty and made only of white-space
  /// characters, otherwise the ifnotspace string.
  /// </summary>
  internal class IsWhiteSpaceFormatter : AttributeFormatterBase, TableLoader {
    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></mirorel:info>";
    }

    public override String Format(String value, String[] args) {
      // Return true (or ifspace) if there are only white-space characters in the
      //  attribute value and there is at least one character, false (or
      //  ifnotspace) otherwise.

      String ifSpace = (args != null && args.Length >= 1) ? args[0] : "true";
      // Each result string falls back on its own, so passing only ifspace keeps "false" for the
      // other outcome. A null args array is allowed.
      String ifNotSpace = (args != null && args.Length > 1) ? args[1] : "false";
      if (StringUtil2.ge(value)) return ifNotSpace;
      // The first non-white-space character decides the result. Reaching the end means every
      // character passed Char.IsWhiteSpace.
      for (int i = 0; i < value.Length; i++) {
        if (!Char.IsWhiteSpace(value[i])) return ifNotSpace;
      }
      return ifSpace;
    }
  } // IsWhiteSpaceFormatter

  /// <summary>
  /// Chooses between two caller-supplied strings by testing every letter of the value with
  /// Char.IsUpper.
  /// </summary>
  internal class IsUpperFormatter : AttributeFormatterBase, TableLoader {
    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></mirorel:info>";
    }

    public override String Format(String value, String[] args) {
      // Returns true (or ifupper) if all letters in the attribute value are uppercase
      //  and there is at least one character that is a letter, false (or ifnotupper)
      //  otherwise.

      String ifUpper = (args != null && args.Length >= 1) ? args[0] : "true";
      String ifNotUpper = (args != null && args.Length > 1) ? args[1] : "false";
      if (StringUtil2.ge(value)) return ifNotUpper;
      bool hasLetter = false;
      for (int i = 0; i < value.Length; i++) {
        if (Char.IsLetter(value[i]) && !Char.IsUpper(value[i])) return ifNotUpper;
        hasLetter |= Char.IsLetter(value[i]);
      }
      return hasLetter ? ifUpper : ifNotUpper;
    }
  } // IsUpperFormatter
  /// <summary>
  /// Declares nothing of its own and behaves exactly as Implode.
  /// </summary>
  internal class LegacyTextFormatter : Implode { }
}
