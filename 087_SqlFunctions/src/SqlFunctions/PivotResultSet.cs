/*
 * Exposes one aggregated pivot map as a one-row, forward-only IResultSet whose columns are the
 * pivot values. Each column owns a key built by CreateKey from its pivot value; LoadRow copies the
 * matching entries out of the map and rewinds, so the same instance is reused row after row.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class PivotResultSet : EvdeFen.Sql.IResultSet
  {
    public static IValueChain CreateKey(IComparableValue value)
    {
      // Each key holds exactly one value; PivotAggregateColumn builds its map keys through this
      // same method, so ContainsKey lookups line up.
      ExpandableGroup key = ExpressionGroup.Create(true, "", null, new int[] { 1 }, new int[] { 1 });
      key.AddItem(value);
      return key;
    }
    private EvdeFen.Sql.ColumnInfo[] columns;
    private IComparableValue[] values;
    private IValueChain[] keys;
    private bool countOnly;
    private int position = -1;
    public PivotResultSet(EvdeFen.Sql.ColumnInfo[] columnInfos,
              ItemList<string> pivotValues,
              bool countMode)
    {
      this.columns = columnInfos;
      this.values = new IComparableValue[this.columns.Length];
      keys = new IValueChain[this.columns.Length];
      // Keys are matched by position: column i looks up pivot value i, so pivotValues needs at
      // least columnInfos.Length entries.
      for (int index = 0; index < this.columns.Length; index++)
        keys[index] = CreateKey(new DataValue2(pivotValues.hx(index), 16, false));
      countOnly = countMode;
    }
    public void LoadRow(IComparableValue row)
    {
      NullKeyMap map = (NullKeyMap) row.GetValue();
      for (int index = 0; index < this.columns.Length; index++) {
        // A present entry yields what its hx(0) returns; an absent one becomes ZeroIntType in
        // count mode and NullValue otherwise, so counts read 0 rather than null.
        if (map.ContainsKey(keys[index]))
          this.values[index] = map.GetValue(keys[index]).hx(0);
        else
          this.values[index] = countOnly ? LiteralValue.ZeroIntType : LiteralValue.NullValue;
      }
      position = -1;
    }
    public bool Previous()
    {
      return false;
    }
    public bool Next()
    {
      // Only one row exists: the first Next after LoadRow or Absolute(-1) moves position from -1
      // to 0 and succeeds, and every later call returns false.
      if (position + 1 > 0)
        return false;
      position++;
      return true;
    }
    public bool Absolute(int row)
    {
      // Only rewinding to -1 is supported; any other row number fails and leaves the position
      // unchanged.
      if (row == -1) {
        position = -1;
        return true;
      }
      return false;
    }
    public void Close() { }
    public EvdeFen.Sql.ColumnInfo[] GetMetadata()
    {
      return this.columns;
    }
    public object GetValue(int index)
    {
      // An index outside the columns yields null rather than throwing; the two-argument overload
      // ignores its row argument.
      if (index < 0 || index >= this.columns.Length)
        return null;
      return this.values[index];
    }
    public object GetValue(int index,
                           int row)
    {
      return GetValue(index);
    }
    public int GetColumnCount()
    {
      return this.columns.Length;
    }
    public int GetRowsAffected()
    {
      return 0;
    }
    public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) { }
  }
}
