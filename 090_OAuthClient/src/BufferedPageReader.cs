/*
 * Reads query pages on the caller's thread by pairing a SyncPageProvider with a BoundedPageBuffer.
 * The buffer is published in the context under "QueryPageBuffer". AdvancePage keeps requesting
 * pages from the provider until the buffer's nmA reports true, then takes the next page from the
 * buffer. The provider's own logging is turned off, so this class logs each page and, on Close,
 * the query total.
 */
using System;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class BufferedPageReader : CursorPageSource, PageProvider2
	{
		private bool firstPage           = true;
		private IBoundedPageBuffer pageBuffer;
		private SyncPageProvider pageSource;
		private int timeoutMs;
		private RowSource2 currentPage;
		private IConnection connection;
		private SQLQuery sourceQuery;
		private long startTicks           = 0L;
		private long totalRows         = 0L;
		public readonly string PageBufferKey = "QueryPageBuffer";

		public BufferedPageReader(DataAccessBase2 dataAccess, IConnection dataConnection, MIRORELContext mirorelContext, HeaderCollection inputs, IDataStatement dataStatement, SQLQuery sqlQuery, object stateObject, int mode)
		{
			connection = dataConnection;
			pageSource = new SyncPageProvider(dataAccess, dataConnection, mirorelContext, inputs, dataStatement, sqlQuery, stateObject, mode);
			pageBuffer = new BoundedPageBuffer(dataConnection.GetDbOptionNumber(DbOptions.PageBufferMaxPages, 15), dataConnection);

			firstPage = true;
			// Stops the provider logging pages and totals, since AdvancePage and Close log them
			// here.
			pageSource.DisableStats();
			sourceQuery = sqlQuery;
			startTicks = BufferCopy.V();
			string timeout = dataConnection.GetConnectionProperty("Timeout");
			// When the property is empty, timeoutMs keeps its default of 0.
			if (!StringUtil2.Tk(timeout))
			{
				timeoutMs = StringUtil2.kW(timeout, -1) * 1000;
				if (timeoutMs <= 0)
					timeoutMs = Timeout.Infinite;
			}
			// Stores the buffer in the context under PageBufferKey.
			mirorelContext.SetObject(PageBufferKey, pageBuffer);
		}

		public RowSource2 GetCurrentPage()
		{
			return currentPage;
		}

		public void Close()
		{
			ProviderUtilities.LogExecuted(connection, sourceQuery.GetQuery(), 0, totalRows, startTicks);
			pageSource.ResetPage();
			pageBuffer.nms();
		}

		public bool AdvancePage()
		{
			long started = BufferCopy.V();
			// The first pass always fetches a page; later passes fetch only while HasMorePages is
			// true. That call also clears the provider's cached page, so GetPage makes a new
			// request. When no pages remain and nmA still returns false, AdvancePage reports the
			// end.
			while (!pageBuffer.nmA())
			{
				if (!firstPage && !pageSource.HasMorePages())
					return false;

				firstPage = false;

				pageSource.GetPage();
			}

			// A null page from the buffer also ends iteration.
			currentPage       = pageBuffer.nme(timeoutMs);
			if (currentPage == null)
				return false;

			totalRows += currentPage.nnd();
			LogPage(GetNextToken(), currentPage.nnd(), started);
			return true;
		}

		public string GetNextToken()
		{
			return pageSource.GetPageToken();
		}

		public ItemList<MIRORELItem> ReadNextPage()
		{
			return pageSource.GetPage();
		}

		public ItemList<MIRORELItem> GetCurrentItems()
		{
			return pageSource.GetSchemaRows();
		}

		public ColumnInfoCollection GetPageInfo()
		{
			return pageSource.GetSchemaResult();
		}

		public System.Exception GetError()
		{
			return pageSource.GetLastError();
		}

		private void LogPage(string token, int count, long started)
		{
			ProviderUtilities.LogPageSuccess(connection, token, (long)count, started);
		}
	}
}
