/*
 * Adds nothing to SortedTable; it only forwards the default constructor and the comparer
 * constructor.
 */
namespace DataAccess
{

 internal partial class GroupedDictionary<TKey, TValue> : SortedTable<TKey, TValue>
 {

	 public GroupedDictionary()
	 {
	 }

	 public GroupedDictionary(System.Collections.Generic.IComparer<TKey> a) : base(a)
	 {
	 }

 }

}
