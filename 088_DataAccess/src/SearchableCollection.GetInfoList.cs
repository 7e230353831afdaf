namespace DataAccess
{
	internal abstract partial class SearchableCollection<TItem>
	{
		// GetInfoList: GoogleAnalyticsCommand counts a procedure's parameters by the inner list's size (GetInnerList).
		public ItemList2<TItem> GetInfoList() { return GetInnerList(); }
	}
}
