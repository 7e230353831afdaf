/*
 * Presents a series of pages as one forward result set, over an inner BaseResultSet that holds one
 * page at a time. When Next runs past the end of the page, the next page is either restored from
 * the cache or fetched from the provider and loaded with ResetSource. rowOffset then grows so that
 * GetRow and Absolute work in overall row numbers. With EnableCache, each page's state is saved so
 * the first page can be restored later.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace OAuthClient
{
  internal sealed class PagedResultSet : ResultSetBase2
  {
    private PageProvider2 pageSource;

    private ItemList<INextPageWatcher> watchers;

    /// <summary>
    /// Zero-based number of the page currently in the inner set.
    /// </summary>
    private int pageIndex;

    /// <summary>
    /// Overall index of the current page's first row. For example, after two 50-row pages the third
    /// page starts at 100.
    /// </summary>
    private int rowOffset;

    private PageBuffer pageBuffer;

    public PagedResultSet(IDataSession session, PageProvider2 source, BaseResultSet inner)
      : base(session, inner)
    {
      this.pageSource = source;
      this.pageIndex = 0;
      this.rowOffset = 0;
      this.watchers = new ItemList<INextPageWatcher>();
    }

    /// <summary>
    /// A size of 0 or less leaves caching off. The inner source is kept open, and the page already
    /// loaded is stored as page 0.
    /// </summary>
    public void EnableCache(int size)
    {
      if (size <= 0)
      {
        return;
      }
      ((BaseResultSet)_innerRS).SetKeepSource(true);
      this.pageBuffer = new PageBuffer(size);
      pageBuffer.AddPage(((BaseResultSet)_innerRS).SaveState());
    }

    public override bool Next()
    {
      if (_innerRS.Next())
      {
        return true;
      }
      return this.LoadNextPage();
    }

    /// <summary>
    /// -1 rewinds to the cached first page when one exists, or to the start of page 0 while no
    /// later page has been loaded; otherwise it returns false. Other indexes are overall row
    /// numbers turned into positions in the current page. An index before the page throws, and one
    /// past it is left to the inner set's own check.
    /// </summary>
    public override bool Absolute(int index)
    {
      if (index == -1)
      {
        if (pageBuffer != null && pageBuffer.GetPageCount() > 0)
        {
          return MoveToFirstPage();
        }
        if (pageIndex > 0)
        {
          return false;
        }
        rowOffset = 0;
        return _innerRS.Absolute(-1);
      }
      if (index < rowOffset)
      {
        throw new MIRORELException("QueryResultSet", ErrorFactory.FormatMessage("Index out of range: The index must be between {0} and {1}.", new object[2]
        {
          rowOffset,
          rowOffset + ((ResultSetBase2)_innerRS).RowCount() - 1
        }));
      }
      int indexInPage = index - rowOffset;
      return _innerRS.Absolute(indexInPage);
    }

    public override void AddNextPageWatcher(INextPageWatcher watcher)
    {
      if (watcher != null && !watchers.Contains(watcher))
      {
        watchers.Add(watcher);
      }
    }

    public override void Close()
    {
      if (!IsClosed)
      {
        if (pageBuffer != null)
        {
          pageBuffer.ClearPages();
        }
        watchers.Clear();
        pageIndex = 0;
        rowOffset = 0;
        if (pageSource != null)
        {
          try
          {
            pageSource.Close();
          }
          catch (Exception ex)
          {
            Logger.Log(1, LogCategory.ExecPage.WithMessage("Warning"), StringUtil2.GetExceptionMessage(ex));
          }
        }
        base.Close();
      }
    }

    public override int GetColumnCount()
    {
      return _innerRS.GetColumnCount();
    }

    public override EvdeFen.Sql.ColumnInfo[] GetMetadata()
    {
      return _innerRS.GetMetadata();
    }

    public override int GetRow()
    {
      return rowOffset + ((BaseResultSet)_innerRS).GetRow();
    }

    /// <summary>
    /// The index is relative to the current page, and -1 puts the cursor before its first row.
    /// </summary>
    public override bool SetIndexWithinPage(int index)
    {
      if (index >= -1 && index < GetRowsInPage())
      {
        _innerRS.Absolute(index);
        return true;
      }
      return false;
    }

    public override int GetRowsInPage()
    {
      return ((BaseResultSet)_innerRS).RowCount();
    }

    public override void SetCacheSize(int size)
    {
      if (pageBuffer != null)
      {
        pageBuffer.SetSize(size);
      }
    }

    public override int GetCacheSize()
    {
      if (pageBuffer != null)
      {
        return pageBuffer.GetSize();
      }
      return 0;
    }

    /// <summary>
    /// Works only while no page has been counted as trimmed. It restores page 0 and resets the page
    /// number and offset.
    /// </summary>
    public override bool MoveToFirstPage()
    {
      if (pageBuffer != null && pageBuffer.GetTrimmedCount() == 0)
      {
        object state = pageBuffer.GetPage(0);
        ((BaseResultSet)_innerRS).RestoreState(state);
        pageIndex = 0;
        rowOffset = 0;
        return true;
      }
      return false;
    }

    public override bool NextPage()
    {
      return this.LoadNextPage();
    }

    public override bool IsPagingSupport()
    {
      return true;
    }

    public PageProvider2 GetPageSource()
    {
      return pageSource;
    }

    /// <summary>
    /// The page number advances first. An already cached page is restored, and its first row is
    /// read through the inner Next. For a fetched page, the outgoing page's row count is added to
    /// the offset before ResetSource replaces it. A fetched page with no rows is skipped by
    /// recursing to the next one, and a page is cached only after its first row has been reached.
    /// </summary>
    private bool LoadNextPage()
    {
      pageIndex++;
      BaseResultSet inner = (BaseResultSet)_innerRS;
      if (pageBuffer != null && pageIndex < pageBuffer.GetPageCount())
      {
        object state = pageBuffer.GetPage(pageIndex);
        inner.RestoreState(state);
        rowOffset += inner.RowCount();
        return _innerRS.Next();
      }
      object page = FetchNextPage();
      if (page == null)
      {
        return false;
      }
      rowOffset += inner.RowCount();
      inner.ResetSource(page);
      if (!inner.Next())
      {
        return this.LoadNextPage();
      }
      if (pageBuffer != null)
      {
        pageBuffer.AddPage(((BaseResultSet)_innerRS).SaveState());
      }
      return true;
    }

    /// <summary>
    /// Watchers are told before each fetch. Any failure is logged and wrapped in an MIRORELException.
    /// </summary>
    private object FetchNextPage()
    {
      if (pageSource == null)
      {
        return null;
      }
      try
      {
        if (!pageSource.HasNextPage())
        {
          return null;
        }
        for (int i = 0; i < watchers.Size(); i++)
        {
          watchers.Get(i).OnNextPage(this);
        }
        // A cursor-based provider is read with FetchNextRows instead of ReadNextPage.
        if (pageSource is CursorPageSource)
        {
          return ((CursorPageSource)pageSource).FetchNextRows();
        }
        return pageSource.ReadNextPage();
      }
      catch (Exception ex)
      {
        if (Logger != null)
        {
          Logger.Log(0, LogCategory.SqlResultSet, ex);
        }
        throw new MIRORELException("", ErrorText.GetMessage(ex), ex);
      }
    }

    /// <summary>
    /// Implements caching of paging (next page) blocks.
    /// </summary>
    internal sealed class PageBuffer
    {
      private ItemList<object> pages;

      private int size;

      /// <summary>
      /// Counts how many leading pages lie beyond the size limit. Pages stay in the list, and only
      /// this count moves.
      /// </summary>
      private int trimmedCount;

      public PageBuffer(int size)
      {
        this.size = size;
        this.pages = new ItemList<object>();
        this.trimmedCount = 0;
      }

      public int GetTrimmedCount()
      {
        return trimmedCount;
      }

      public void SetSize(int size)
      {
        this.size = size;
        this.TrimPages();
      }

      public int GetSize()
      {
        return size;
      }

      public void AddPage(object page)
      {
        pages.Add(page);
        this.TrimPages();
      }

      public object GetPage(int index)
      {
        return pages.Get(index);
      }

      public int GetPageCount()
      {
        return pages.Size();
      }

      /// <summary>
      /// Raises trimmedCount to the page count minus the size and never lowers it. For example,
      /// size 3 with 5 pages gives 2, and a size of 0 or less disables trimming.
      /// </summary>
      private void TrimPages()
      {
        if (size > 0)
        {
          for (int i = trimmedCount; i < GetPageCount() - size; i++)
          {
            trimmedCount = i + 1;
          }
        }
      }

      public void ClearPages()
      {
        pages.Clear();
        trimmedCount = 0;
      }
    }
  }
}
