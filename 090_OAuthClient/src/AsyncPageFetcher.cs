/*
 * Fetches query pages on one background thread and writes each page's rows into a
 * BoundedPageBuffer that a reader drains. Continuation tokens come from the last row's "rows@next"
 * attribute, from SinkText and from a state store token list, and wait in the messages queue. Each
 * FetchNextPage call consumes at most one of them. StartFetch launches FetchLoop, which keeps
 * fetching while the first page is pending or tokens remain. ResetPage interrupts that thread.
 */
using System;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class AsyncPageFetcher : PageProvider
	{
		/// <summary>
		/// Stays true until the first page is fetched, so FetchLoop runs at least once even with an
		/// empty token queue.
		/// </summary>
		private bool pending           = true;
		private int timeoutMs;
		/// <summary>
		/// Head of the queue after a page, or the last text passed to SinkText; SinkText compares
		/// against it to avoid queuing the same token twice in a row.
		/// </summary>
		private string nextToken;
		/// <summary>
		/// Token the most recent request was sent with; GetPageToken returns it, and a page whose
		/// last row repeats it does not re-queue it.
		/// </summary>
		private string lastToken;
		private string[] columnNames;
		private Thread fetchThread;
		private BoundedPageBuffer pageBuffer;
		private IConnection connection;
		private SQLQuery sourceQuery;
		const string AffectRowsColumn           = "AffectRows";
		private System.Exception fetchError = null;

		public AsyncPageFetcher(DataAccessBase2 dataAccess, IConnection dataConnection, MIRORELContext mirorelContext, HeaderCollection inputs, IDataStatement dataStatement, SQLQuery sqlQuery, object stateObject, int mode)
			: base(dataAccess, dataConnection, mirorelContext, inputs, dataStatement, sqlQuery, stateObject, mode)
		{
			sourceQuery    = sqlQuery;
			connection     = dataConnection;
			// Buffer capacity comes from the PageBufferMaxPages option, with 15 when it is not
			// set.
			pageBuffer     = new BoundedPageBuffer(dataConnection.GetDbOptionNumber(DbOptions.PageBufferMaxPages, 15), dataConnection);
			this.timeoutMs = StringUtil2.kW(dataConnection.GetConnectionProperty("Timeout"), -1) * 1000;
			this.timeoutMs = this.timeoutMs <= 0 ? Timeout.Infinite : this.timeoutMs;

			pending        = true;

			// Must run after connection and sourceQuery are assigned, since InitializeBuffer reads
			// both.
			InitializeBuffer();
		}

		public override bool HasMorePages()
		{
			throw new MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[]{}));
		}

		public BoundedPageBuffer GetPageBuffer()
		{
			return pageBuffer;
		}

		public override string GetPageToken()
		{
			return lastToken;
		}

		public override void SinkText(string text)
		{
			// Empty text is ignored.
			if (StringUtil2.Tk(text))
				return;
			if (!StringUtil2.Tk(nextToken) &&
				nextToken.Equals(text))
				return;
			messages.Enqueue(text);
			nextToken    = text;
		}

		public override void ResetPage()
		{
			try
			{
				// base.ResetPage runs in the finally block, so it still happens if interrupting
				// the thread throws.
				if (fetchThread != null)
					fetchThread.Interrupt();
			}
			finally
			{
				base.ResetPage();
			}
		}

		public void StartFetch()
		{
			// A second call does nothing; IsBackground keeps the thread from holding the process
			// open.
			if (fetchThread == null)
			{
				fetchThread = new Thread(FetchLoop);
				fetchThread.IsBackground = true;
				fetchThread.Start();
			}
		}

		public System.Exception GetFetchError()
		{
			return fetchError;
		}


		protected internal override ItemList<MIRORELItem> FetchPage()
		{
			throw new MIRORELException("", ErrorFactory.c("Feature is not supported.", new object[]{}));
		}

		private bool HasQueuedTokens()
		{
			if (messages.Count              > 0)
				return true;

			return false;
		}

		private void FetchNextPage()
		{
			HeaderCollection inputs;
			string token = null;

			// With no queued token the original parameters are used, which requests the first
			// page.
			if (messages.Count > 0)
				token = messages.Dequeue();

			if (!StringUtil2.Tk(token))
			{
				// The parameters are cloned so that adding "rows@next" does not change the shared
				// collection used by later requests.
				inputs = PageProvider.CloneParameters(parameters);
				inputs.t("rows@next", token);

				lastToken = token;
			}
			else
				inputs = parameters;

			// A zero createdTicks marks the first page, so the running row count is reset at that
			// point.
			if (createdTicks == 0L)
			{
				createdTicks = BufferCopy.V();
				pageSize2 = 0;
			}

			IRowSource source = requestSettings.P(context, state, inputs);
			PageProvider.RunAndCheck(connection, source);
			ItemList<MIRORELItem> items = source.GetRowSourceItems();
			pageSize2 += items.yC();
			if (items.yC() > 0)
			{
				WriteToBuffer(pageBuffer, items);
				// The continuation token is read from the page's last row and queued only when it
				// differs from the token just used, so a repeated token does not loop.
				token = items.bf(items.yC() - 1).GetAttr("rows@next");
				if (!StringUtil2.Tk(token))
				{
					if (StringUtil2.Tk(lastToken) ||
						!lastToken.Equals(token))
						messages.Enqueue(token);
				}
			}
			if (context.GetObject("statestore") != null)
			{
				// TakeTokens empties the stored list, so each state store token is queued once.
				TokenListState tokenList = (TokenListState)(((StateStore)context.GetObject("statestore")).nmz("tokenlist"));
				if (tokenList != null)
				{
					string[] strArray = tokenList.TakeTokens();
					for (int i = 0; i < strArray.Length; i++)
						messages.Enqueue(strArray[i]);
				}
			}
			// Peek leaves the token queued for the next FetchNextPage.
			if (messages.Count > 0)
				nextToken = messages.Peek();
			else
				nextToken = null;

			ReportPage(nextToken, items.yC());

			// Restarting the clock here makes the next page's logged time cover only that page.
			createdTicks = BufferCopy.V();
			pending = false;
		}

		private void InitializeBuffer()
		{
			// The buffer is set up only when the connection has a "PageSize" property; a parse or
			// metadata failure below is swallowed.
			string text = connection.GetConnectionProperty("PageSize");
			if (text != null)
			{
				try
				{
					// The size passed to fI is page size times column count, e.g. PageSize 100
					// with 4 columns gives 400.
					int num = int.Parse(text);
					// Statements other than SELECT get a single "AffectRows" column.
					if (sourceQuery.GetQuery().GetStatementType() == StatementType.SELECT)
						columnNames = GetColumnNames();
					else
						columnNames = new string[]
						{
						AffectRowsColumn
						};

					pageBuffer.fI(num * columnNames.Length, columnNames);
				}
				catch (Exception)
				{
				}
			}
		}

		private string[] GetColumnNames()
		{
			SqlCollection<string> names = sourceQuery.GetQuery().GetStatement().GetColumnNames();
			string[] array = new string[names.Size()];
			for (int i = 0; i < names.Size(); i++)
				array[i] = names.Get(i);

			return array;
		}

		private void WriteToBuffer(BoundedPageBuffer buffer, ItemList<MIRORELItem> items)
		{
			// Each item becomes one row, with its values taken in columnNames order and converted
			// with ToString, and null values kept as null.
			PageWriter writer = buffer.nmv();
			using (ItemEnumerator<MIRORELItem> enumerator = items.a())
			{
				while (enumerator.MoveNext())
				{
					MIRORELItem item = enumerator.Current;
					writer.nnz();
					for (int j = 0; j < columnNames.Length; j++)
					{
						object obj = item.GetAttr(columnNames[j]);
						writer.fh(j, (obj == null) ? null : obj.ToString());
					}
				}
			}

			buffer.nmI(writer);
		}
		
		private void ReportPage(string token, int count)
		{
			ProviderUtilities.LogPageSuccess(connection, token, (long)count, createdTicks);
		}

		private void FetchLoop()
		{
			try
			{
				while (true)
				{
					// Exits once the first page is done and no tokens are queued.
					if (!pending &&
						!HasQueuedTokens())
						break;

					FetchNextPage();
				}
			}
			catch (Exception ex)
			{
				// An InternalException, unless the "ThrowsKeyNotFound" option is on, is kept in
				// lastError2 rather than fetchError, so the reader's AdvancePage does not rethrow
				// it.
				if (StringUtil2.Em(ex, typeof(InternalException)) &&
					!connection.GetBoolOption("ThrowsKeyNotFound", false))
					lastError2 = ex;
				else
					fetchError = ex;
			}
			finally
			{
				// q is called on every exit from the loop, normal or failed.
				pageBuffer.q();
			}
		}
	}
}
