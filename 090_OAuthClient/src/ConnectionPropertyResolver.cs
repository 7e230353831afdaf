/*
 * Text matcher reached through the shared Instance. For the alternate culture it returns the
 * translations entry for the text when Tk rejects that entry, and otherwise the input text; the
 * constructor creates the table empty.
 */
namespace OAuthClient
{
  using System;

  internal class ConnectionPropertyResolver : ITextMatcher
  {
    public static ConnectionPropertyResolver Instance = new ConnectionPropertyResolver();
    private VariableDictionary<string, string> translations;

    protected internal ConnectionPropertyResolver()
    {
      this.translations = new VariableDictionary<string, string>();
    }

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
