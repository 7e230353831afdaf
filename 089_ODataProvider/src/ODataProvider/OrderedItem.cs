/*
 * A plain record of item attributes that sorts by Priority, then Sequence, then Name. The static
 * Compare has the Comparison<OrderedItem> shape, so it can be passed to sort methods that take a
 * delegate.
 */
using System;

namespace ODataProvider
{
  internal class OrderedItem : IComparable<OrderedItem>
  {
    public string Name;
    public string Directory;
    public string Location;
    public string Alias;
    public string Category;
    public string Owner;
    public string Description;
    public string Suffix;
    public string Prefix;
    public string Tooltip;
    public bool IsPinned;
    public int Priority;
    public int Sequence;

    /// <summary>
    /// The arguments arrive as prefix, tooltip, suffix, which is not the field declaration order,
    /// so callers must follow this parameter list.
    /// </summary>
    public OrderedItem(
      string name,
      string directory,
      string location,
      string alias,
      string category,
      string owner,
      string description,
      string prefix,
      string tooltip,
      string suffix,
      bool isPinned,
      int priority,
      int sequence)
    {
      this.Name = name;
      this.Directory = directory;
      this.Location = location;
      this.Alias = alias;
      this.Category = category;
      this.Owner = owner;
      this.Description = description;
      this.IsPinned = isPinned;
      this.Priority = priority;
      this.Sequence = sequence;
      this.Prefix = prefix;
      this.Tooltip = tooltip;
      this.Suffix = suffix;
    }

    /// <summary>
    /// Differences are returned directly: priorities 1 and 3 give -2, so the first item sorts
    /// earlier. When both priority and sequence are equal, the result comes from string.CompareTo
    /// on Name, which is culture-sensitive.
    /// </summary>
    public int CompareTo(OrderedItem other)
    {
      int result = this.Priority - other.Priority;
      if (result == 0)
      {
        result = this.Sequence - other.Sequence;
        if (result == 0)
          return this.Name.CompareTo(other.Name);
      }
      return result;
    }

    public static int Compare(OrderedItem first, OrderedItem second) => first.CompareTo(second);
  }
}
