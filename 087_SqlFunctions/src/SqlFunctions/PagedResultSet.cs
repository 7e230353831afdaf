/*
 * Stitches a sequence of row pages into one continuous cursor over an inner SqlResultSetBase. When
 * the inner set runs out, FetchNextPage either replays a page snapshot kept in PageBuffer or asks
 * the IRecordStatus for the next batch, which it loads with SetSource. rowOffset accumulates the
 * row counts of pages already passed, so GetRow and Absolute can translate between overall and
 * page-relative indexes. PageBuffer holds snapshots from SaveState, so the cursor can return to
 * the first page while that page is still marked retained. Registered INextPageWatcher objects are
 * notified just before each new batch is requested.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class PagedResultSet : PagedResultSetBase
	{
		internal sealed class PageBuffer
		{
			private ItemList<object> pages = null;

			private int cacheSize;

            /// <summary>
            /// Index of the oldest page still counted as retained; MoveToFirstPage works only while
            /// it is 0.
            /// </summary>
            private int firstRetained;

			public PageBuffer(int size)
			{
                this.cacheSize = size;
                this.pages = new ItemList<object>();
                this.firstRetained = 0;
            }

			public int GetFirstRetained()
			{
				return this.firstRetained;
            }

			public void ResizeCache(int size)
			{
                this.cacheSize = size;
                TrimPages();
            }

			public int GetCacheSize3()
			{
				return this.cacheSize;
            }

			public void AddPage(object page)
			{
                this.pages.Add(page);
                TrimPages();
            }

			public object GetPage(int index)
			{
				return this.pages.hx(index);
            }

			public int GetPageCount()
			{
				return this.pages.CM();
            }

			/// <summary>
			/// Moves firstRetained forward so that only the last cacheSize pages count as retained;
			/// the pages themselves stay in the list. Example: cacheSize 3 and 5 pages with
			/// firstRetained 0 leave firstRetained at 2. A cacheSize of zero or less retains
			/// everything.
			/// </summary>
			private void TrimPages()
			{
                if (this.cacheSize <= 0)
                {
                    return;
                }
                for (int i = this.firstRetained; i < GetPageCount() - this.cacheSize; i++)
                {
                    this.firstRetained = i + 1;
                }
            }

			public void ClearPages()
			{
                this.pages = new ItemList<object>();
                this.firstRetained = 0;
            }
		}

        /// <summary>
        /// Supplies further batches, and is prepared again on Close.
        /// </summary>
        private IRecordStatus recordStatus;

		/// <summary>
		/// Notified in order of registration each time ReadNextPage is about to take a batch; null
		/// and duplicate watchers are not added.
		/// </summary>
		private ItemList<INextPageWatcher> pageWatchers;

		/// <summary>
		/// Zero-based number of the page the cursor is on; FetchNextPage raises it before looking
		/// for that page.
		/// </summary>
		private int pageIndex;

		/// <summary>
		/// Total rows in the pages before the current one, added to page-relative row numbers.
		/// </summary>
		private int rowOffset;

		private PageBuffer pageBuffer;

		public PagedResultSet(IDataContext context, IRecordStatus status, SqlResultSetBase inner) : base(context, inner)
		{
            recordStatus = status;
            this.pageIndex = 0;
            rowOffset = 0;
            this.pageWatchers = new ItemList<INextPageWatcher>();
        }

		/// <summary>
		/// Only a positive size creates the buffer. Its first entry is the inner set's current
		/// state, which MoveToFirstPage later restores.
		/// </summary>
		public void ConfigureCache(int size)
		{
            if (size > 0)
            {
                pageBuffer = new PageBuffer(size);
                pageBuffer.AddPage(((SqlResultSetBase)base._innerRS).SaveState());
            }
        }

		public override bool Next()
		{
			if (base._innerRS.Next())
			{
				return true;
			}
			// The inner page is exhausted, so move on to the following page, whether saved or
			// newly read.
			return FetchNextPage();
        }

		public override bool Absolute(int index)
		{
			// Rewinding replays the saved first page when a buffer holds pages; without one, it
			// succeeds only while still on the first page.
			if (index == -1)
			{
				if (pageBuffer != null && pageBuffer.GetPageCount() > 0)
				{
					return MoveToFirstPage();
				}
				if (this.pageIndex > 0)
				{
					return false;
				}
				rowOffset = 0;
				return base._innerRS.Absolute(-1);
			}
			// Rows of earlier pages cannot be reached directly; the message quotes the range of
			// the current page.
			if (index < rowOffset)
			{
				throw new ProviderException("QueryResultSet", ErrorFactory2.b("Index out of range: The index must be between {0} and {1}.", new object[] { rowOffset, rowOffset + ((PagedResultSetBase)base._innerRS).GetCount() - 1 }));
			}
			// Example: with rowOffset 100, index 105 becomes row 5 of the current page. An index
			// past the page end is left for the inner Absolute to reject.
			int pageRow = index - rowOffset;
			return base._innerRS.Absolute(pageRow);
        }

		public override void AddNextPageWatcher(INextPageWatcher watcher)
		{
			if (watcher != null && !this.pageWatchers.Contains(watcher))
			{
				this.pageWatchers.Add(watcher);
			}
        }

		public override void Close()
		{
			if (!isClosed)
			{
				if (pageBuffer != null)
				{
					pageBuffer.ClearPages();
				}
				this.pageWatchers.Clear();
				this.pageIndex = 0;
				rowOffset = 0;
				// A failure from Prepare is only logged as a warning, so the set still closes.
				if (recordStatus != null)
				{
					try
					{
						recordStatus.Prepare();
					}
					catch (Exception ex)
					{
						logger.Log(1, "Warning", StringUtil2.QA(ex));
					}
				}
				base.Close();
			}
        }

		public override int GetColumnCount()
		{
			return base._innerRS.GetColumnCount();
        }

		public override ColumnInfo[] GetMetadata()
		{
			return base._innerRS.GetMetadata();
        }

		public override int GetRow()
		{
			// Example: after pages of 50 and 30 rows, row 4 of the third page reports 84.
			return rowOffset + ((SqlResultSetBase)base._innerRS).GetRow();
        }

		public override bool SetIndexWithinPage(int index)
		{
			// Accepts -1, meaning before the first row, up to the last row of the current page.
			if (index >= -1 && index < GetRowsInPage())
			{
				base._innerRS.Absolute(index);
				return true;
			}
			return false;
		}

		public override int GetRowsInPage()
		{
			return ((SqlResultSetBase)base._innerRS).GetCount();
		}

		public override void SetCacheSize(int size)
		{
			if (pageBuffer != null)
			{
				pageBuffer.ResizeCache(size);
			}
		}

		public override int GetCacheSize()
		{
			if (pageBuffer != null)
			{
				return pageBuffer.GetCacheSize3();
			}
			return 0;
		}

		public override bool MoveToFirstPage()
		{
			// Only possible while page 0 is still retained; restoring it also resets the page
			// counters.
			if (pageBuffer != null && pageBuffer.GetFirstRetained() == 0)
			{
				object o = pageBuffer.GetPage(0);
				((SqlResultSetBase)base._innerRS).RestoreState(o);
				pageIndex = 0;
				rowOffset = 0;
				return true;
			}
			return false;
		}

		public override bool NextPage()
		{
			return FetchNextPage();
		}

		public override bool IsPagingSupport()
		{
			return true;
		}

		public IRecordStatus GetPageSource()
		{
			return recordStatus;
		}

		private bool FetchNextPage()
		{
			pageIndex++;
			SqlResultSetBase current = (SqlResultSetBase)base._innerRS;
			// A page already seen is replayed from its snapshot. rowOffset grows by the outgoing
			// page's size before the restore replaces it.
			if (pageBuffer != null && pageIndex < pageBuffer.GetPageCount())
			{
				object o = pageBuffer.GetPage(pageIndex);
				rowOffset += current.GetCount();
				current.RestoreState(o);
				return base._innerRS.Next();
			}
			object obj = ReadNextPage();
			// No further batch is available, so the cursor stays at the end of the current page.
			if (obj == null)
			{
				return false;
			}
			rowOffset += current.GetCount();
			current.SetSource(obj);
			// A batch with no rows is skipped by recursing to the next one.
			if (!current.Next())
			{
				return FetchNextPage();
			}
			// Only non-empty, newly read pages are saved, after Next has moved to their first row.
			if (pageBuffer != null)
			{
				pageBuffer.AddPage(((SqlResultSetBase)base._innerRS).SaveState());
			}
			return true;
		}

		private object ReadNextPage()
		{
			if (recordStatus == null)
			{
				return null;
			}
			try
			{
				// Returns null until the status reports it is finished, so a new batch is taken
				// only then.
				if (!recordStatus.IsFinished())
				{
					return null;
				}
				for (int i = 0; i < this.pageWatchers.CM(); i++)
				{
					this.pageWatchers.hx(i).OnNextPage(this);
				}
				// The new source is either a tracker or the row list, the two kinds that
				// ExternalResultSet and QueryResultSet accept in SetSource.
				if (recordStatus is IExtendedStatus)
				{
					return ((IExtendedStatus)recordStatus).GetTracker();
				}
				return recordStatus.GetRows();
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.LogException(0, "", ex);
				}
				throw new ProviderException("", ProviderException2.GetExceptionMessage(ex), ex);
			}
        }
	}
}
