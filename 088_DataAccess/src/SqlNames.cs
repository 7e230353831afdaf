/*
 * Helpers for comparing names. Both compare methods pass ignoreCase true to string.Compare, so
 * they give the same result, and NamesEqual tests that result for zero.
 */
using DataAccess;

namespace DataAccess
{

internal partial class SqlNames
{
  public static int CompareText(string left, string right)
  {
    return string.Compare(left, right, true);
  }

  public static int CompareTextIgnoreCase(string left, string right)
  {
    return string.Compare(left, right, true);
  }

  public static bool NamesEqual(string left, string right)
  {
    return SqlNames.CompareText(left, right) == 0;
  }

  public static bool IsNullOrEmpty(string text)
  {
    // Null counts as empty, like a zero-length string.
    if (text != null)
      return text.Length == 0;
    return true;
  }
}
}
