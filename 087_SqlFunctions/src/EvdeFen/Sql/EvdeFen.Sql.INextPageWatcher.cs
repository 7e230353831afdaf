namespace EvdeFen.Sql
{
	/// <summary>
	/// Watcher for NextPage method.
	/// Implement this interface to get notified when NextPage is called.
	/// </summary>
	public interface INextPageWatcher
	{
		/// <summary>
		/// OnNextPage is called when nextpage is entered, this signals the actual retrieval of
		/// the page not calling next page.
		/// </summary>
		/// <param name="sender">object that issued the method call.</param>
		void OnNextPage(object sender);
		/// <summary>
		/// Method that is called when the nextpage is entered and a new page
		/// is returned from the remote connection.
		/// </summary>
		/// <param name="nextPage">the result set container of rows for the next page</param>
		void OnPageEnd(PageInfo nextPage);
	}
}
