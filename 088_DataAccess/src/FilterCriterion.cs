/*
 * Turns a filter string into a kind code, a literal prefix and the unescaped pattern. A null value
 * gives kind 0, and with wildcards off the value is kind 1 as given. Otherwise PatternParser
 * tokenizes it, and the placement of unescaped '%' characters picks the kind: any interior one
 * gives 5, both ends 4, leading only 3, trailing only 2, none 1.
 */
namespace DataAccess
{
  internal partial class FilterCriterion
  {
    public readonly int Kind;
    public readonly string Prefix;
    public readonly string Pattern;
    public readonly string Escape;

    public FilterCriterion(int kind, string prefix, string pattern, string escape)
    {
      this.Kind = kind;
      this.Prefix = prefix;
      this.Pattern = pattern;
      this.Escape = escape;
    }

    public static FilterCriterion Parse(string value, string escape, bool useWildcards)
    {
      if (value == null)
        return new FilterCriterion(0, null, null, escape);
      if (!useWildcards)
        return new FilterCriterion(1, value, value, escape);
      PatternParser parser = new PatternParser(value);
      PatternChar[] chars = parser.Tokenize();
      string unescaped = parser.Unescape();
      // An empty string gives no tokens and falls to kind 0, the same as null.
      if (chars == null || chars.Length == 0)
        return new FilterCriterion(0, null, null, escape);
      int kind;
      string prefix;
      if (chars.Length == 1)
      {
        // A lone '%' gives kind 0 with no prefix, and any other single character gives kind 1.
        if (chars[0].IsWildcard())
        {
          kind = 0;
          prefix = null;
        }
        else
        {
          kind = 1;
          prefix = unescaped;
        }
      }
      else
      {
        int length = unescaped.Length;
        int num = chars.Length;
        // The first character can never be marked escaped, since the parser starts with escaped
        // false. For example, "\%a" is kind 1: its '%' is interior but escaped, neither end is a
        // wildcard, and the prefix is the unescaped "%a".
        bool leading = chars[0].IsWildcard() && !chars[0].IsEscaped();
        bool trailing = chars[num - 1].IsWildcard() && !chars[num - 1].IsEscaped();
        bool inner = false;
        // Only characters strictly between the ends are scanned; for example, "a%b" sets inner and
        // becomes kind 5, while "ab%" only sets trailing and becomes kind 2.
        for (int index = 1; index < num - 1; ++index)
        {
          PatternChar patternChar = chars[index];
          if (patternChar.IsWildcard() && !patternChar.IsEscaped())
            inner = true;
        }
        if (inner)
        {
          kind = 5;
          prefix = unescaped;
        }
        else if (leading && trailing)
        {
          kind = 4;
          prefix = StringSlicer.Range(unescaped, 1, length - 1);
        }
        else if (leading)
        {
          kind = 3;
          prefix = StringSlicer.Range(unescaped, 1, length);
        }
        else if (trailing)
        {
          kind = 2;
          prefix = StringSlicer.Range(unescaped, 0, length - 1);
        }
        else
        {
          kind = 1;
          prefix = unescaped;
        }
      }
      return new FilterCriterion(kind, prefix, unescaped, escape);
    }
  }
}
