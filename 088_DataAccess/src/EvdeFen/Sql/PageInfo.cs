/*
 * Wraps one page token string, fixed at construction and returned unchanged by GetPageToken.
 */
namespace EvdeFen.Sql
{
    public class PageInfo
    {
        private readonly string _pageToken;

        public PageInfo(string pageToken)
        {
            _pageToken = pageToken;
        }

        public string GetPageToken()
        {
            return _pageToken;
        }
    }
}
