namespace DataAccess
{
  /// <summary>The names under which the metadata queries read a filter, one line each.</summary>
  internal partial class FilterCriterion
  {
    public int J { get { return Kind; } }
    public string i { get { return Prefix; } }
    public static FilterCriterion a(string value, string escape, bool useWildcards) { return Parse(value, escape, useWildcards); }
  }
}
