/*
 * Paged result contract: move between pages, index rows within a page, and size the cache.
 */
namespace EvdeFen.Sql
{
    public interface IPageResult
    {
        bool SetIndexWithinPage(int idx);
        int GetRowsInPage();
        void SetCacheSize(int size);
        int GetCacheSize();
        bool MoveToFirstPage();
        bool NextPage();
        bool IsPagingSupport();
    }
}
