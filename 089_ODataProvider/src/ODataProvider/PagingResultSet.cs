/*
 * Presents a result that arrives in pages as one forward result set, over a ResultSetBase2 that
 * holds a single page at a time. Next reads from the inner page. When the page runs out,
 * LoadNextPage asks pageSource for the next page, notifies the registered watchers, swaps the page
 * into the inner set with SetSource, and keeps pageStart as the absolute index of the page's first
 * row. After EnablePageCache, each loaded page's SaveState snapshot is kept, so a rewind to row -1
 * and the page moves after it restore pages instead of fetching them. Absolute accepts only rows
 * on or after the current page's start.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {

  internal sealed class PagingResultSet : BatchResultSetBase {

    /// <summary>
    /// The page manager used to get the next page of a result set.
    /// </summary>
    private IResultSet2 pageSource;

    /// <summary>
    /// Watchers are notified, in the order added, just before each page is fetched. Null and
    /// duplicate watchers are never added.
    /// </summary>
    private ItemList2<INextPageWatcher> pageWatchers;

    /// <summary>
    /// The index of the current page.
    /// </summary>
    private int pageIndex;

    /// <summary>
    /// The index of the first row of the current page within the whole result set.
    /// </summary>
    private int pageStart;

    /// <summary>
    /// Null until EnablePageCache is called with a positive capacity.
    /// </summary>
    private PageCache2 pageCache;

    public PagingResultSet(IDataConnection2 connection, IResultSet2 source, ResultSetBase2 inner) : base(connection, inner) {
      pageSource = source;
      pageIndex = 0;
      pageStart = 0;
      pageWatchers = new ItemList2<INextPageWatcher>();
    }

    /// <summary>
    /// Enables the caching of pages.
    /// </summary>
    /// <param name="capacity">the number of pages to cache; nothing is cached unless it is greater than 0</param>
    public void EnablePageCache(int capacity) {
      // KeepSource stops the inner set's SetSource from resetting a replaced source that a cached
      // snapshot still refers to. The already-loaded first page is stored as cache page 0.
      if (capacity > 0) {
        ((ResultSetBase2)_innerRS).SetKeepSource(true);
        pageCache = new PageCache2(capacity);
        pageCache.AddPage(((ResultSetBase2)_innerRS).SaveState());
      }
    }

    public override bool Next() {
      if (_innerRS.Next()) {
        return true;
      }
      return LoadNextPage();
    }

    public override bool Absolute(int row) {
      // Row -1 rewinds. With cached pages it restores page 0. Without a cache it only succeeds
      // while still on the first page, since earlier pages are no longer held.
      if (row == -1) {
        if (pageCache != null && pageCache.GetPageCount() > 0) {
          return MoveToFirstPage();
        }
        if (pageIndex > 0) {
          return false;
        }
        pageStart = 0;
        return _innerRS.Absolute(-1);
      }
      // Only rows at or after pageStart are reachable. row - pageStart goes to the inner set,
      // which throws if that is past the page's end. For example, pageStart 100 and row 105 select
      // inner row 5.
      if (row < pageStart) {
        throw new ConnectorException("QueryResultSet", ErrorFactory.m("Index out of range: The index must be between {0} and {1}.", pageStart, pageStart + ((BatchResultSetBase)_innerRS).GetRowCount() - 1));
      }
      int rowInPage = row - pageStart;
      return _innerRS.Absolute(rowInPage);
    }

    public override void AddNextPageWatcher(INextPageWatcher watcher) {
      if (watcher == null || pageWatchers.Contains(watcher)) { 
        return;
      }
      pageWatchers.Add(watcher);
    }

    public override void Close() {
      if (!U) {
        if (pageCache != null) {
          pageCache.Clear();
        }
        pageWatchers.Clear();
        pageIndex = 0;
        pageStart = 0;
        // pageSource is advanced before closing. Any error from that is only logged, so Close does
        // not throw for it.
        if (pageSource != null) {
          try {
            pageSource.Advance();
          }
          catch (Exception ex) {
            A.Log(1, LogModules.o.C("Warning"), StringUtil.CJ(ex));
          }
        }
        base.Close();
      }
    }

    public override int GetColumnCount() {
      return _innerRS.GetColumnCount();
    }

    public override ColumnInfo[] GetMetadata() {
      return _innerRS.GetMetadata();
    }

    public override int GetRow() {
      return pageStart + ((ResultSetBase2)_innerRS).GetRow();
    }

    public override bool SetIndexWithinPage(int index) {
      if (index >= -1 && index < GetRowsInPage()) {
        _innerRS.Absolute(index);
        return true;
      }
      return false;
    }

    public override int GetRowsInPage() {
      return ((ResultSetBase2)_innerRS).GetRowCount();
    }

    public override void SetCacheSize(int size) {
      if (pageCache != null) {
        pageCache.SetCacheSize2(size);
      }
    }

    public override int GetCacheSize() {
      if (pageCache != null) {
        return pageCache.GetCacheSize2();
      }
      return 0;
    }

    public override bool MoveToFirstPage() {
      // This works only while the cache still counts page 0 as held, that is, while Trim has not
      // moved its start.
      if (pageCache != null && pageCache.GetPageStart() == 0) {
        object state = pageCache.GetPage(0);
        ((ResultSetBase2)_innerRS).RestoreState(state);
        pageIndex = 0;
        pageStart = 0;
        return true;
      }
      return false;
    }

    public override bool NextPage() {
      return LoadNextPage();
    }

    public override bool IsPagingSupport() {
      return true;
    }

    public IResultSet2 GetPageSource() {
      return pageSource;
    }

    private bool LoadNextPage() {
      pageIndex++;
      ResultSetBase2 inner = (ResultSetBase2)_innerRS;
      object state;
      // A page already in the cache is restored from its snapshot and its first row entered, with
      // no fetch.
      if (pageCache != null && pageIndex < pageCache.GetPageCount()) {
        state = pageCache.GetPage(pageIndex);
        inner.RestoreState(state);
        pageStart += inner.GetRowCount();
        return _innerRS.Next();
      }
      object page = FetchNextPage();
      if (page == null) {
        return false;
      }
      // The count is read before SetSource, so it is the count of the page being left. Leaving a
      // 50-row page that started at 100 gives 150.
      pageStart += inner.GetRowCount();
      inner.SetSource(page);
      // An empty page is passed over by recursing into the next fetch. This repeats until a page
      // with rows arrives or no more pages exist.
      if (!inner.Next()) {
        return LoadNextPage();
      }
      // Only pages with rows are cached, each appended after the earlier ones.
      if (pageCache != null) {
        pageCache.AddPage(((ResultSetBase2)_innerRS).SaveState());
      }
      return true;
    }

    private object FetchNextPage() {
      if (pageSource == null) {
        return null;
      }
      try {
        // Returning null here ends paging. Watchers are told only when another page exists.
        if (!pageSource.HasRows()) {
          return null;
        }
        for (int i = 0; i < pageWatchers.Ux(); ++i) {
          pageWatchers.VI(i).OnNextPage(this);
        }
        // IResultCursor sources hand over GetCursorHeader, others GetRowsCurrent. Either value
        // goes to the inner set's SetSource, so it must match the type that set casts to.
        if (pageSource is IResultCursor) {
          return ((IResultCursor)pageSource).GetCursorHeader();
        }
        return pageSource.GetRowsCurrent();
      }
      catch (Exception ex) {
        if (A != null) {
          A.Log(0, LogModules.vv, ex);
        }
        throw new ConnectorException("", ExceptionFormatter.N(ex), ex);
      }
    }

    /// <summary>
    /// Keeps page snapshots in load order. pageStart is the lowest index still counted as held.
    /// </summary>
    internal sealed class PageCache2 {
      private ItemList2<object> pages;
      private int cacheSize;
      private int pageStart;

      public PageCache2(int size) {
        cacheSize = size;
        pages = new ItemList2<object>();
        pageStart = 0;
      }

      public int GetPageStart() {
        return pageStart;
      }

      public void SetCacheSize2(int size) {
        cacheSize = size;
        Trim();
      }

      public int GetCacheSize2() {
        return cacheSize;
      }

      public void AddPage(object page) {
        pages.Add(page);
        Trim();
      }

      public object GetPage(int index) {
        return pages.VI(index);
      }

      public int GetPageCount() {
        return pages.Ux();
      }

      private void Trim() {
        if (cacheSize <= 0) {
          return;
        }
        // Moves pageStart forward so that at most cacheSize pages from the end count as held. For
        // example, 5 pages with size 3 give pageStart 2. Snapshots stay in the list, and a size of
        // 0 or less skips trimming.
        for (int i = pageStart; i < GetPageCount() - cacheSize; ++i) {
          pageStart = i + 1;
        }
      }

      public void Clear() {
        pages.Clear();
        pageStart = 0;
      }

    }

  }

}
