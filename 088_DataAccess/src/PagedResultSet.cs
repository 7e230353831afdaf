/*
 * Presents a multi-page result as one cursor by wrapping a BaseResultSet that holds one page at a
 * time. rowOffset counts the rows of pages already passed, so a global row number is the offset
 * plus the inner page index. When the inner set runs out, FetchNextPage asks the operation result
 * for the next source, after notifying page watchers, and reloads the inner set with it. With
 * EnableCache, saved page states let the cursor return to the first page until the cache starts
 * releasing pages. Close completes the operation.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
    internal sealed class PagedResultSet : PagedResultSetBase {
        private IOperationResult operationResult;
        private ItemList2<INextPageWatcher> pageWatchers;
        private int pageIndex;
        private int rowOffset;
        private PageBuffer pageCache;

        public PagedResultSet(IConnectionHost a, IOperationResult b, BaseResultSet d) : base(a, d) {
            this.operationResult = b;
            this.pageIndex = 0;
            this.rowOffset = 0;
            this.pageWatchers = new ItemList2<INextPageWatcher>();
        }

        /// <summary>
        /// Only a positive size enables the cache. KeepSource stops a DirectResultSet inner set
        /// from calling SkipLine on the reader it replaces, and the current page's state is stored
        /// as page 0.
        /// </summary>
        public void EnableCache(int a) {
            if (a > 0) {
                ((BaseResultSet)_innerRS).SetKeepSource(true);
                this.pageCache = new PageBuffer(a);
                this.pageCache.AddPage(((BaseResultSet)_innerRS).SaveState());
            }
        }

        public override bool Next() {
            if (this._innerRS.Next())
                return true;
            return this.FetchNextPage();
        }

        /// <summary>
        /// -1 rewinds through the cache when it holds pages, and otherwise only while still on the
        /// first page. Other indexes are global: with rowOffset 20, index 25 becomes page row 5,
        /// and anything below 20 throws. An index past the current page is passed on, and the inner
        /// Absolute throws.
        /// </summary>
        public override bool Absolute(int a) {
            if (a == -1) {
                if (this.pageCache != null && this.pageCache.GetPageCount() > 0) {
                    return this.MoveToFirstPage();
                }
                if (this.pageIndex > 0) {
                    return false;
                }
                this.rowOffset = 0;
                return this._innerRS.Absolute(-1);
            }
            if (a < this.rowOffset) {
                throw new ProviderException("QueryResultSet", ErrorFactory.a("Index out of range: The index must be between {0} and {1}.", new Object[] {
                    this.rowOffset,
                    this.rowOffset + ((PagedResultSetBase)_innerRS).GetRowTotal() - 1
                }));
            }
            int b = a - this.rowOffset;
            return this._innerRS.Absolute(b);
        }

        public override void AddNextPageWatcher(INextPageWatcher a) {
            if (a != null && !this.pageWatchers.Contains(a)) {
                this.pageWatchers.Add(a);
            }
        }

        /// <summary>
        /// A failure in Complete is logged as a warning and does not stop the base close.
        /// </summary>
        public override void Close() {
            if (!this.disposed) {
                if (this.pageCache != null) {
                    this.pageCache.Reset();
                }
                this.pageWatchers.Clear();
                this.pageIndex = 0;
                this.rowOffset = 0;
                if (this.operationResult != null) {
                    try {
                        this.operationResult.Complete();
                    }
                    catch (Exception a) {
                        if (this.logger != null) {
                            this.logger.Log(1, LogEntry2.ExecPage.WithPayload("Warning"), StringUtil.sw(a));
                        }
                    }
                }
                base.Close();
            }
        }

        public override int GetColumnCount() {
            return this._innerRS.GetColumnCount();
        }

        public override ColumnInfo[] GetMetadata() {
            return this._innerRS.GetMetadata();
        }

        /// <summary>
        /// With 20 rows in earlier pages and the inner cursor at 4, the global row is 24.
        /// </summary>
        public override int GetRow() {
            return this.rowOffset + ((BaseResultSet)_innerRS).GetRow();
        }

        /// <summary>
        /// Takes an index within the current page, from -1 to the page's row count minus one, and
        /// returns false instead of throwing outside that range.
        /// </summary>
        public override bool SetIndexWithinPage(int a) {
            if (a >= -1 && a < this.GetRowsInPage()) {
                this._innerRS.Absolute(a);
                return true;
            }
            return false;
        }

        public override int GetRowsInPage() {
            return ((BaseResultSet)_innerRS).GetRowTotal();
        }

        public override void SetCacheSize(int a) {
            if (this.pageCache != null) {
                this.pageCache.SetCacheSize2(a);
            }
        }

        public override int GetCacheSize() {
            if (this.pageCache != null) {
                return this.pageCache.GetCacheSize2();
            }
            return 0;
        }

        /// <summary>
        /// Works only while the cache has released no page.
        /// </summary>
        public override bool MoveToFirstPage() {
            if (this.pageCache != null && this.pageCache.GetReleasedCount() == 0) {
                Object a = this.pageCache.GetPage(0);
                ((BaseResultSet)_innerRS).RestoreState(a);
                this.pageIndex = 0;
                this.rowOffset = 0;
                return true;
            }
            return false;
        }

        public override bool NextPage() {
            return this.FetchNextPage();
        }

        public override bool IsPagingSupport() {
            return true;
        }

        /// <summary>
        /// Returns the operation result given to the constructor.
        /// </summary>
        public IOperationResult BuildColumnConverters() {
            return this.operationResult;
        }

        /// <summary>
        /// pageIndex advances before any check, even when no next page turns up.
        /// </summary>
        private bool FetchNextPage() {
            this.pageIndex++;
            var inner = ((BaseResultSet)_innerRS);
            if (this.pageCache != null && this.pageIndex < this.pageCache.GetPageCount()) {
                var state = this.pageCache.GetPage(this.pageIndex);
                inner.RestoreState(state);
                this.rowOffset += inner.GetRowTotal();
                return this._innerRS.Next();
            }
            Object d = this.ReadNextSource();
            if (d == null) {
                return false;
            }
            // The finished page's row count is added before ReloadSource replaces it; after a
            // 20-row first page the offset becomes 20.
            this.rowOffset += inner.GetRowTotal();
            inner.ReloadSource(d);
            // An empty page is skipped by recursing to the following one, and only non-empty
            // fetched pages are added to the cache.
            if (!inner.Next()) {
                return this.FetchNextPage();
            }
            if (this.pageCache != null) {
                this.pageCache.AddPage(((BaseResultSet)_innerRS).SaveState());
            }
            return true;
        }

        /// <summary>
        /// Returns null when there is no operation result or when HasFailed reports false.
        /// Otherwise each watcher is told in turn, and then the line reader of an
        /// IFullOperationResult, or else the rows-affected value, becomes the next source. Any
        /// exception is logged and rethrown as ProviderException.
        /// </summary>
        private object ReadNextSource()
        {
            if (this.operationResult == null) {
                return null;
            }
            try {
                if (!this.operationResult.HasFailed())
                    return null;
                for (int h = 0; h < this.pageWatchers.tG(); h++)
                    this.pageWatchers.yG(h).OnNextPage(this);
                if (this.operationResult is IFullOperationResult) {
                    return ((IFullOperationResult)this.operationResult).GetLineReader();
                }
                return this.operationResult.GetRowsAffected();
            }
            catch (Exception ex) {
                if (this.logger != null) {
                    this.logger.Log(0, LogEntry2.SqlResultSet, ex);
                }
                throw new ProviderException("", ExceptionMessages.J(ex), ex);
            }
        }

        /// <summary>
        /// Holds saved page states in fetch order; released grows to the number of pages beyond
        /// cacheSize, and the list itself is cleared only by Reset.
        /// </summary>
        internal sealed class PageBuffer {
            private ItemList2<Object> pages;
            private int cacheSize;
            private int released;

            public PageBuffer(int b) {
                this.cacheSize = b;
                this.pages = new ItemList2<object>();
                this.released = 0;
            }

            public int GetReleasedCount() {
                return this.released;
            }

            public void SetCacheSize2(int b) {
                this.cacheSize = b;
                this.ReleasePages();
            }

            public int GetCacheSize2() {
                return this.cacheSize;
            }

            public void AddPage(object b) {
                this.pages.Add(b);
                this.ReleasePages();
            }

            public object GetPage(int b) {
                return this.pages.yG(b);
            }

            public int GetPageCount()
            {
                return this.pages.tG();
            }

            /// <summary>
            /// A size of zero or less releases nothing. With cacheSize 3 and 5 pages, released
            /// becomes 2; it never decreases except through Reset.
            /// </summary>
            private void ReleasePages() {
                if (this.cacheSize <= 0) return;
                for (int b = this.released; b < this.GetPageCount() - this.cacheSize; b++) {
                    this.released = b+1;
                }
            }

            public void Reset() {
                this.pages.Clear();
                this.released = 0;
            }
        }
    }
}
