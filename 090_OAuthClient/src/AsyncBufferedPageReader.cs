/*
 * Reads query pages that a background AsyncPageFetcher writes into a shared BoundedPageBuffer. The
 * constructor builds the fetcher and takes its buffer. The first AdvancePage records the start
 * time and starts the fetch thread. Each AdvancePage then takes one page from the buffer, waiting
 * up to the connection timeout, and rethrows any fetch error once no page comes back. Close logs
 * the total rows and elapsed time, calls the buffer's nms and resets the fetcher.
 */
using System;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class AsyncBufferedPageReader : CursorPageSource, PageProvider2
	{
		private AsyncPageFetcher fetcher;
		private BoundedPageBuffer pageBuffer;
		private RowSource2 currentPage;
		private IConnection connection;
		private SQLQuery sourceQuery;
		private int timeoutMs;
		private long startTicks           = 0L;
		private long totalRows           = 0L;

		public AsyncBufferedPageReader(DataAccessBase2 dataAccess, IConnection dataConnection, MIRORELContext mirorelContext, HeaderCollection inputs, IDataStatement dataStatement, SQLQuery sqlQuery, object stateObject, int mode)
		{
			connection = dataConnection;
			fetcher   = new AsyncPageFetcher(dataAccess, dataConnection, mirorelContext, inputs, dataStatement, sqlQuery, stateObject, mode);
			pageBuffer = fetcher.GetPageBuffer();

			sourceQuery = sqlQuery;
			// The "Timeout" property is in seconds and is scaled to milliseconds, so 30 gives
			// 30000; a result of 0 or less, such as a missing or zero setting, falls through to
			// Timeout.Infinite on the next line.
			timeoutMs = StringUtil2.kW(dataConnection.GetConnectionProperty("Timeout"), -1) * 1000;
			timeoutMs = timeoutMs <= 0 ? Timeout.Infinite : timeoutMs;
		}

		public void Close()
		{
			ProviderUtilities.LogExecuted(connection, sourceQuery.GetQuery(), 0, totalRows, startTicks);
			pageBuffer.nms();
			fetcher.ResetPage();
		}

		public RowSource2 GetCurrentPage()
		{
			return currentPage;
		}

		public bool AdvancePage()
		{
			long now = BufferCopy.V();
			// A zero startTicks means no page has been requested yet, so the fetch thread is
			// started only on the first call and that time is what Close logs against.
			if (startTicks == 0L)
			{
				startTicks = now;
				fetcher.StartFetch();
			}

			// A null page ends iteration; the page's row count is added to totalRows for the
			// summary that Close logs.
			currentPage = pageBuffer.nme(timeoutMs);
			if (currentPage != null)
			{
				string token = fetcher.GetPageToken();
				totalRows += currentPage.nnd();
				LogPage(token, currentPage.nnd(), now);
			}
			else
			{
				// A null page with no fetch error is a normal end of data and simply returns
				// false.
				System.Exception error = fetcher.GetFetchError();
				if (error != null)
					throw new MIRORELException("AsyncBufferPageProvider", StringUtil2.wZ(error), error);
			}

			return currentPage != null;
		}

		public string GetNextToken()
		{
			return fetcher.GetPageToken();
		}

		public ItemList<MIRORELItem> ReadNextPage()
		{
			// Pages are read through AdvancePage and GetCurrentPage instead.
			throw new MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[]{}));
		}

		public ItemList<MIRORELItem> GetCurrentItems()
		{
			return fetcher.GetSchemaRows();
		}

		public ColumnInfoCollection GetPageInfo()
		{
			return fetcher.GetSchemaResult();
		}

		public System.Exception GetError()
		{
			return fetcher.GetLastError();
		}

		private void LogPage(string token, int count, long started)
		{
			ProviderUtilities.LogPageSuccess(connection, token, (long)count, started);
		}
	}
}
