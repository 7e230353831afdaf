namespace DataAccess
{
	/// <summary>
	/// The metadata collections (tables, schemas, ...) under the short names their callers use, one line each: the
	/// count, the item at an index, the inner list (087's ReplicateCommand walks f.GetList().Iterate() where the
	/// replicator walks w().i()), an item or an array of them added, and the attribute filters.
	/// </summary>
	internal abstract partial class SearchableCollection<TItem>
	{
		public int Y() { return GetCount(); }
		public TItem b(int index) { return GetItem(index); }
		public ItemList2<TItem> w() { return GetInnerList(); }
		public void f(TItem item) { Append(item); }
		public void S(TItem[] items) { AddRange(items); }
		public void M(ItemList2<FilterCriterion> filters) { FilterBy(filters); }
	}
}
