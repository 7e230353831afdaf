/*
 * MatchText looks text up in a table only for Messages.AlternateCulture. It returns the original
 * text for any other culture, or when StringUtil2.Tk holds for the lookup result. WrapError turns
 * any exception into a MIRORELException with code "300". The table starts empty in the
 * constructor.
 */
using System;
using MelmeTro;

namespace OAuthClient {
internal class ErrorTranslator : ITextMatcher {
  VariableDictionary<string, string> translations ;
  protected internal ErrorTranslator () : base () {
    this .translations = new VariableDictionary<string, string> ();
  }
  public string MatchText (string culture, string text) {
    string result = text;
    if (culture .Equals (Messages .AlternateCulture)) {
      string translated = this .translations .N (text);
      if (!StringUtil2 .Tk (translated)) result = translated;
    }
    return result;
  }
  public static MIRORELException WrapError (Exception error) {
    return new MIRORELException ("300", StringUtil2 .wZ (error));
  }
  public static ErrorTranslator Default = new ErrorTranslator () ;
}
}
