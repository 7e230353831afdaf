/*
 * A SortedDictionary with helpers: SetValue removes and then adds, so it replaces any existing
 * entry, and GetValue throws KeyNotFoundException for a missing key.
 */
namespace DataAccess
{

 internal class SortedTable<TKey, TValue> : System.Collections.Generic.SortedDictionary<TKey, TValue>
 {
	 public SortedTable()
	 {
	 }

	 public SortedTable(System.Collections.Generic.IComparer<TKey> a) : base(a)
	 {
	 }

	 public void SetValue(TKey a, TValue b)
	 {
		 base.Remove(a);
		 base.Add(a, b);
	 }

	 public TValue GetValue(TKey a)
	 {
		 return base[a];
	 }

     public int GetCount()
     {
         return Keys.Count;
     }
 }

}
