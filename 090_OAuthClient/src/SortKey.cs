/*
 * Orders SortKey objects with primary keys first, then by Li on the lower-cased names; any
 * argument that is not a SortKey makes the pair compare as equal.
 */
namespace OAuthClient
{
  using System;

  internal class SortKey : System.Collections.IComparer
  {
    private readonly bool isPrimary;
    private readonly string name;

    public int Compare(object obj1, object obj2)
    {
      if (!(obj1 is SortKey name1) || !(obj2 is SortKey name2))
        return 0;
      if (name1.isPrimary && !name2.isPrimary)
        return -1;
      if (!name1.isPrimary && name2.isPrimary)
        return 1;
      string lower1 = name1.GetName().ToLower();
      string lower2 = name2.GetName().ToLower();
      return StringUtil2.Li(lower1, lower2);
    }

    public string GetName() => this.name;
  }
}
