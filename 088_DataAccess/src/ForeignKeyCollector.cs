/*
 * Collection of ForeignKeyInfo, seeded empty, whose Compare treats every pair as equal and whose
 * GetKey returns null for any item; GetItems copies the current items into a new array.
 */
using EvdeFen.Sql;

namespace DataAccess
{
  internal partial class ForeignKeyCollector : SearchableCollection<ForeignKeyInfo>
  {
    public ForeignKeyCollector()
      : base(new ForeignKeyInfo[0])
    {
    }

    public ForeignKeyInfo[] GetItems()
    {
      return this.items.ToArray();
    }

    public override int Compare(ForeignKeyInfo first, ForeignKeyInfo second)
    {
      return 0;
    }

    protected internal override string GetKey(ForeignKeyInfo item)
    {
      return null;
    }
  }
}
