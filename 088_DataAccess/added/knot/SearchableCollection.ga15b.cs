namespace DataAccess
{
	internal abstract partial class SearchableCollection<TItem>
	{
		// Sort: Providerdg orders an item's attribute names by their positions (KeyOrderComparer.Compare) before it reads them
		public void E() { Sort(); }
	}
}
