/*
 * Splits a pattern string into PatternChar items in one pass and builds an unescaped copy from
 * them. Tokenize must run before Unescape, which otherwise returns null because the list is still
 * empty. Once built, Unescape caches its result.
 */
namespace DataAccess
{
  internal sealed class PatternParser
  {
    private string text;
    private int length;
    private int position;
    private ItemList2<PatternChar> chars;
    private string unescaped;

    public PatternParser(string text)
    {
      this.text = text;
      this.position = 0;
      // A null text throws here, which is why FilterCriterion checks for null before constructing
      // the parser.
      this.length = text.Length;
      this.chars = new ItemList2<PatternChar>();
    }

    public PatternChar[] Tokenize()
    {
      bool escaped = false;
      while (this.position < this.length)
      {
        bool isWildcard = false;
        bool isEscape = false;
        char ch = this.text[this.position];
        // The escape flag follows only the previous character. In "\\%", the second backslash is
        // marked escaped but still sets the flag, so the '%' also counts as escaped.
        if (ch == '\\')
          isEscape = true;
        else if (ch == '%')
          isWildcard = true;
        this.chars.Add(new PatternChar(ch, isWildcard, escaped));
        escaped = isEscape;
        ++this.position;
      }
      return this.chars.ToArray();
    }

    public string Unescape()
    {
      if (this.unescaped == null)
      {
        TextBuffer builder = new TextBuffer();
        // This returns before caching, so a call made before Tokenize does not block a later call
        // from building the result.
        if (this.chars == null || this.chars.GetCount() == 0)
          return null;
        for (int index = 0; index < this.chars.GetCount(); ++index)
        {
          PatternChar patternChar = this.chars.GetAt(index);
          char c = patternChar.GetCharacter();
          // An unescaped backslash followed by one of % _ [ \ ] ^ is dropped and the next
          // character kept. For example, "a\%b" becomes "a%b", while "a\x" and a trailing
          // backslash stay as they are.
          if (patternChar.GetCharacter() == '\\' && !patternChar.IsEscaped() && index + 1 < this.chars.GetCount())
          {
            switch (this.chars.GetAt(index + 1).GetCharacter())
            {
              case '%':
              case '_':
              case '[':
              case '\\':
              case ']':
              case '^':
                continue;
            }
          }
          builder.Append(c);
        }
        this.unescaped = builder.ToString();
      }
      return this.unescaped;
    }
  }
}
