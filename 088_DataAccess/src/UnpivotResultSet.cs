/*
 * Walks a list of unpivoted values forward, one row per value. Column 0 gives the value at the
 * current position. Any other index gives the source column name at the same position, wrapped
 * with type code 16. Only Absolute(-1) rewinds.
 */
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
internal sealed class UnpivotResultSet : IResultSet
{
  private ItemList2<string> columnNames;
  private ItemList2<IRowItem> values;
  private ColumnInfo[] columns;
  private int position;

  public UnpivotResultSet(ItemList2<string> names, ItemList2<IRowItem> rowValues, ColumnInfo[] metadata)
  {
    this.columnNames = names;
    this.values = rowValues;
    this.columns = metadata;
    // Starts before the first row, so the first Next moves to value 0.
    this.position = -1;
  }

  public bool Previous()
  {
    return false;
  }
  public bool Next()
  {
    if (this.position + 1 >= this.values.GetCount())
      return false;
    ++this.position;
    return true;
  }
  public bool Absolute(int row)
  {
    // Only the before-first position is supported. Any other row returns false and leaves the
    // position unchanged.
    if (row == -1)
    {
      this.position = -1;
      return true;
    }
    return false;
  }
  public void Close()
  {
    this.columnNames = null;
    this.values = null;
  }
  public ColumnInfo[] GetMetadata()
  {
    return this.columns;
  }
  public object GetValue(int index)
  {
    if (this.position < 0 || this.position >= this.values.GetCount())
      return null;
    if (index == 0)
      return this.values.GetAt(this.position);
    // Names and values are paired by position, so both lists are expected to have the same length.
    IRowItem item = new TypedValue(this.columnNames.GetAt(this.position), 16, false);
    return item;
  }
  public object GetValue(int index, int dataType)
  {
    return this.GetValue(index);
  }
  public int GetColumnCount()
  {
    return this.columns.Length;
  }
  public int GetRowsAffected()
  {
    return 0;
  }
  public void AddNextPageWatcher(INextPageWatcher watcher)
  {
  }
}
}
