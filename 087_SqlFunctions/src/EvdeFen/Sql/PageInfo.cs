namespace EvdeFen.Sql
{
	/// <summary>
	/// Returns a page information object.The most important information returned is the page token.
	/// </summary>
	public class PageInfo
	{
		private readonly string _pageToken;

        public PageInfo(string pageToken)
        {
			_pageToken = pageToken;
        }

        /// <summary>
        /// The token may be null; this class does not check it.
        /// </summary>
        public string GetPageToken() { 
			return _pageToken;
		}

	}
}
