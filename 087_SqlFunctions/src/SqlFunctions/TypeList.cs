/*
 * A list of IComparableValue items that also serves as an IRow, carrying a minimum, maximum and
 * depth beside its items. Row values added through AddItem are flattened one level, and AddRange
 * also folds the added row's minimum into this one through Permute. GetNested copies the list one
 * level deeper.
 */
namespace SqlFunctions
{
  class TypeList : ItemList<IComparableValue>, IRow
  {
    private static int nextInstanceId = 0;
    private static long Prime = 4294967291L;
    private int minimum;
    private int maximum;
    private int depth = 1;
    /// <summary>
    /// Each instance takes the next value of the shared static counter.
    /// </summary>
    private int instanceId = nextInstanceId++;
    /// <summary>
    /// Sets both bounds to size only; the list starts with no items.
    /// </summary>
    public TypeList(int size)
    {
      minimum = size;
      maximum = size;
      depth = 1;
    }
    protected TypeList(IRow source, int newDepth)
    {
      foreach(IComparableValue item in source)
      {
        AddItem(item);
      }
      minimum = source.GetMinimum();
      maximum = source.GetMaximum();
      depth = newDepth;
    }
    public int GetMinimum()
    {
      return minimum;
    }
    public int GetDepth()
    {
      return depth;
    }
    public int GetMaximum()
    {
      return maximum;
    }
    public void SetMaximum(int value)
    {
      maximum = value;
    }
    protected virtual TypeList CloneWithDepth()
    {
      return new TypeList(this, depth + 1);
    }
    public IRow GetNested()
    {
      return CloneWithDepth();
    }
    public virtual void AddItem(IComparableValue value)
    {
      // A row contributes its items rather than itself; anything nested inside those items is
      // added as it is.
      if(value is IRow)
      {
        foreach(IComparableValue item in ((IRow)value))
        {
          Add(item);
        }
      }
      else
      {
        Add(value);
      }
    }
    public void Prepend(IComparableValue value)
    {
      f(0, value);
    }
    public override int GetHashCode()
    {
      int hash = 1;
      foreach(object item in this)
      {
        hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
      }
      return hash;
    }
    private long Permute(long value)
    {
      // Values at or above Prime pass through unchanged; below it, 2 gives 2*2 % Prime = 4, and
      // values above Prime / 2 return Prime minus the residue instead.
      if(value >= Prime)
      {
        return value;
      }
      long residue = value * value % Prime;
      if(value > Prime / 2L)
      {
        return Prime - residue;
      }
      return residue;
    }
    public int ComputeHash()
    {
      // Seeded with minimum + 1 instead of 1, so an empty list gives minimum + 1 and equal items
      // under different minimums usually hash apart.
      int hash = minimum + 1;
      foreach(object item in this)
      {
        hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
      }
      return hash;
    }
    public void AddRange(IRow row)
    {
      foreach(IComparableValue item in row)
      {
        AddItem(item);
      }
      minimum += (int)Permute(Permute(row.GetMinimum()) + 1000000L);
    }
    public object GetHashValue()
    {
      return GetHashCode();
    }
    public int GetInstanceId()
    {
      return instanceId;
    }
  }
}
