using System;
using System.Collections.Generic;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The pages of a query's rows as the data access chain reads them (PageProvider, the buffered and the multi-query
	/// readers): release (ResetPage), whether a page follows (HasMorePages; a cursor source moves to it), the token of the
	/// next page, the rows of the next page (GetPage), the schema rows and columns that the script gave, and the error of
	/// the last page. The callers' other names for the same slots are the extensions of PageNames.
	/// </summary>
	internal interface PageProvider2
	{
		void ResetPage();

		bool HasMorePages();

		string GetPageToken();

		ItemList<MIRORELItem> GetPage();

		ItemList<MIRORELItem> GetSchemaRows();

		ColumnInfoCollection GetSchemaResult();

		Exception GetLastError();
	}

	/// <summary>A page source that hands its rows out as a text row source (the buffered readers): the page it moved to.</summary>
	internal interface CursorPageSource
	{
		RowSource2 GetCurrentPage();
	}

	/// <summary>The receiver of the next page's token or address that an operation finds in a response ("pageprovider" of the context).</summary>
	internal interface IPageRequest : ITextSink
	{
	}

	/// <summary>A buffer of pages between the thread that fetches them and the reader (PagedResultBuffer).</summary>
	internal interface IPageBuffer
	{
		void PushPage(int pageIndex, ItemList<MIRORELItem> rows);

		ItemList<MIRORELItem> ReadPage(long startTime);

		void Clear();

		int GetReadSequence();
	}

	/// <summary>A page provider made by a type that the PageProviderFactory engine option names.</summary>
	internal interface IPageProviderFactory
	{
		PageProvider2 CreatePageProvider(DataAccessBase2 access, IConnection connection, MIRORELContext context, HeaderCollection inputs, IDataStatement statement, SQLQuery query, object resource, int behavior);
	}

	/// <summary>The callers' names of the page slots.</summary>
	internal static class PageNames
	{
		public static bool HasNextPage(this PageProvider2 p) { return p.HasMorePages(); }

		public static bool AdvancePage(this PageProvider2 p) { return p.HasMorePages(); }

		public static bool nmb(this PageProvider2 p) { return p.HasMorePages(); }

		public static ItemList<MIRORELItem> ReadNextPage(this PageProvider2 p) { return p.GetPage(); }

		public static ItemList<MIRORELItem> nmw(this PageProvider2 p) { return p.GetPage(); }

		public static void Close(this PageProvider2 p) { p.ResetPage(); }

		public static Exception GetError(this PageProvider2 p) { return p.GetLastError(); }

		public static string GetNextToken(this PageProvider2 p) { return p.GetPageToken(); }

		public static ItemList<MIRORELItem> GetCurrentItems(this PageProvider2 p) { return p.GetSchemaRows(); }

		public static ColumnInfoCollection GetPageInfo(this PageProvider2 p) { return p.GetSchemaResult(); }

		public static ColumnInfoCollection nmL(this PageProvider2 p) { return p.GetSchemaResult(); }

		public static RowSource2 FetchNextRows(this CursorPageSource p) { return p.GetCurrentPage(); }

		public static void nQe(this IPageRequest p, string token) { p.SinkText(token); }
	}

	/// <summary>A page of rows held as texts in column order (the buffered readers' pages): its rows, a cell's text, its release.</summary>
	internal sealed class RowSource2
	{
		private readonly string[] columns;
		private List<string[]> rows;

		public RowSource2(string[] columns, List<string[]> rows)
		{
			this.columns = columns;
			this.rows = rows;
		}

		public string[] GetColumnNames() { return this.columns; }

		public int GetRowCount() { return this.rows == null ? 0 : this.rows.Count; }

		public int nnd() { return this.GetRowCount(); }

		public string GetText(int row, int column) { return this.rows[row][column]; }

		public void Close() { this.rows = null; }
	}

	/// <summary>The writer of one page of a page buffer: a new row (nnz), a cell's text (fh).</summary>
	internal sealed class PageWriter
	{
		private readonly int width;
		internal readonly List<string[]> Rows = new List<string[]>();

		public PageWriter(int width)
		{
			this.width = width;
		}

		public void nnz() { this.Rows.Add(new string[this.width]); }

		public void fh(int column, string text) { this.Rows[this.Rows.Count - 1][column] = text; }
	}

	/// <summary>A bounded buffer of text pages between the thread that fetches them and the reader.</summary>
	internal interface IBoundedPageBuffer
	{
		void fI(int cells, string[] columnNames);

		PageWriter nmv();

		void nmI(PageWriter page);

		void q();

		void nms();

		bool nmA();

		RowSource2 nme(int timeoutMs);
	}

	/// <summary>
	/// The page buffer of the buffered readers: at most a number of pages wait (the writer blocks when it is full), the
	/// reader takes them in order, waiting up to its time-out; q marks the end of the writing, nms drops what is left.
	/// The column names and the page size come from fI.
	/// </summary>
	internal sealed class BoundedPageBuffer : IBoundedPageBuffer
	{
		private readonly int maxPages;
		private readonly IConnection connection;
		private readonly Queue<RowSource2> pages = new Queue<RowSource2>();
		private string[] columnNames = new string[0];
		private bool finished;
		private bool closed;

		public BoundedPageBuffer(int maxPages, IConnection connection)
		{
			this.maxPages = maxPages < 1 ? 1 : maxPages;
			this.connection = connection;
		}

		/// <summary>Sets the columns of the pages (the cells a page holds at most are not kept: a page takes the rows it is given).</summary>
		public void fI(int cells, string[] columnNames) { this.columnNames = columnNames ?? new string[0]; }

		public PageWriter nmv() { return new PageWriter(this.columnNames.Length); }

		/// <summary>Adds a written page, waiting while the buffer is full.</summary>
		public void nmI(PageWriter page)
		{
			lock (this.pages)
			{
				while (this.pages.Count >= this.maxPages && !this.closed)
				{
					Monitor.Wait(this.pages);
				}
				if (!this.closed)
				{
					this.pages.Enqueue(new RowSource2(this.columnNames, page.Rows));
				}
				Monitor.PulseAll(this.pages);
			}
		}

		/// <summary>No page follows.</summary>
		public void q()
		{
			lock (this.pages)
			{
				this.finished = true;
				Monitor.PulseAll(this.pages);
			}
		}

		/// <summary>Drops the waiting pages and frees a blocked writer.</summary>
		public void nms()
		{
			lock (this.pages)
			{
				this.closed = true;
				this.pages.Clear();
				Monitor.PulseAll(this.pages);
			}
		}

		/// <summary>True when a page waits.</summary>
		public bool nmA()
		{
			lock (this.pages)
			{
				return this.pages.Count > 0;
			}
		}

		/// <summary>The next page, waiting up to the time-out (Timeout.Infinite: no limit); null when none came or none follows.</summary>
		public RowSource2 nme(int timeoutMs)
		{
			lock (this.pages)
			{
				DateTime end = timeoutMs == Timeout.Infinite ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMs);
				while (this.pages.Count == 0 && !this.finished && !this.closed)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
					{
						return null;
					}
					Monitor.Wait(this.pages, left > TimeSpan.FromMilliseconds(int.MaxValue) ? Timeout.Infinite : (int)left.TotalMilliseconds);
				}
				if (this.pages.Count == 0)
				{
					return null;
				}
				RowSource2 page = this.pages.Dequeue();
				Monitor.PulseAll(this.pages);
				return page;
			}
		}
	}
}
