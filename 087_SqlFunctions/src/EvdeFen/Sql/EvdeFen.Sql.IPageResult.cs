namespace EvdeFen.Sql
{
	/// <summary>
	///  This is a result set common interface for both paging result and regular result.
	/// </summary>
	public interface IPageResult
	{
		/// <summary>
		/// Sets the current index within the current page of data
		/// </summary>
		/// <param name="idx">
		///             the 0 based index within the page
		/// </param>
		/// <returns> true if result was set, false if it is out-of-range </returns>
		bool SetIndexWithinPage(int idx);

		/// <summary>
		/// Gets the number of rows in the current page.
		/// 
		/// </summary>
		/// <returns> the number of rows in the current page. </returns>
		int GetRowsInPage();

		/// <summary>
		/// Sets the number of pages allowed in the cache.
		/// </summary>
		/// <param name="size">
		///               number of pages allowed in the cache
		/// </param>
		void SetCacheSize(int size);

		/// <summary>
		/// Gets the current number of pages allowed in the cache.
		/// </summary>
		/// <returns> the number of pages allowed in the cache </returns>
		int GetCacheSize();
		/// <summary>
		/// Moves the current cached page to the first page of the data set.
		/// </summary>
		/// <returns> true if the location of the current page was able to be moved otherwise false. </returns>
		bool MoveToFirstPage();
		/// <summary>
		/// Moves the current cached page to the next page.
		/// </summary>
		/// <returns> true if the next page was found and there are more results and
		/// false if the current page is the last possibility. </returns>
		bool NextPage();
        /// <summary>
        /// Indicates whether implementation supports paging.
        /// </summary>
        /// <returns> true if it is supporting paging otherwise false. </returns>
        bool IsPagingSupport();
    }
}
