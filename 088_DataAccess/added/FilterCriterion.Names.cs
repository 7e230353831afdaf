namespace DataAccess
{
  /// <summary>The names under which the metadata queries read a filter, one line each.</summary>
  internal partial class FilterCriterion
  {
    public int J { get { return Kind; } }
    public string i { get { return Prefix; } }
    /// <summary>SearchableCollection.FilterBy's names: the comparator is the kind (0 all, 1 equal, 2 starts with, 3 ends with,
    /// 4 contains, 5 LIKE), the value the text without its '%'; a criterion names no attribute, so the item's key is tested.</summary>
    public int Comparator { get { return Kind; } }
    public string Value { get { return Prefix; } }
    public string AttributeName { get { return null; } }
    public static FilterCriterion a(string value, string escape, bool useWildcards) { return Parse(value, escape, useWildcards); }
  }
}
