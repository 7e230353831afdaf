/*
 * Listener added through IResultSet.AddNextPageWatcher; OnPageEnd receives the next PageInfo.
 */
namespace EvdeFen.Sql {
    public interface INextPageWatcher
    {
        void OnNextPage(object sender);
        void OnPageEnd(PageInfo nextPage);
    }
}
