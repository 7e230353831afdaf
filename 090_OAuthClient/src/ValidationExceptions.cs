/*
 * Creates localized MIROREL exceptions. Create passes the category, message template and arguments
 * to Messages.CreateException with the single private instance as the text matcher. For the
 * alternate culture, MatchText returns the table entry when Tk rejects it, and the original text
 * otherwise.
 */
namespace OAuthClient
{
  using System;
  using MelmeTro;

  internal class ValidationExceptions : ITextMatcher
  {
    private static ValidationExceptions instance = new ValidationExceptions();
    private VariableDictionary<string, string> translations;

    private ValidationExceptions()
    {
      this.translations = new VariableDictionary<string, string>();
      this.translations.S("Column {0} is required", "");
      this.translations.S("Operator {0} not supported", "");
    }

    public static MIRORELException Create(string category, string message, params object[] args) => Messages.CreateException(ValidationExceptions.instance, category, message, args);

    public string MatchText(string culture, string text)
    {
      string str = text;
      if (culture.Equals(Messages.AlternateCulture))
      {
        string strB = this.translations.N(text);
        if (!StringUtil2.Tk(strB))
          str = strB;
      }
      return str;
    }
  }
}
