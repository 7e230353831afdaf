/*
 * Fetches pages concurrently using a ring of MaxThreads PageSlots, a semaphore with MaxThreads
 * counts and one background worker thread. The worker waits for tokens in messages, moves each one
 * into InFlightTokens and starts a request for it on the next slot in round-robin order. Rows
 * arriving through PageSlot.OnPageRows queue new "rows@next" tokens. The reader takes slots in the
 * same order by readIndex: FetchPage reads the current slot, and HasMorePages advances to the next
 * slot and waits until a request has been started there. SyncRoot guards messages and
 * InFlightTokens, and stopping ends the worker and every wait loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class ThreadedPageProvider : PageProvider
	{
		/// <summary>
		/// 1 when the connection has a test file, otherwise the "MaxThreads" option with 5 as
		/// default; it sets both the slot count and the semaphore size.
		/// </summary>
		protected internal int         MaxThreads;
		private ThreadedPageProvider.PageSlot[] slots;
		private bool stopping = false;
		private bool closed   = false;
		private int readIndex = 0;
		private int dispatchIndex = 0;
		private Semaphore slotSemaphore;
		protected internal object      SyncRoot    		            = new object();
		protected internal LinkedList<string> InFlightTokens;
		private string lastToken;
		private int timeoutSeconds = 30;

		private Thread workerThread;

		internal sealed partial class PageSlot : ICompilable, PagingPageHandler
		{
			private ThreadedPageProvider owner;
			/// <summary>
			/// 0 means no request has been started yet, 1 means a request is started and unread,
			/// and 2 means its page has been read.
			/// </summary>
			public int State = 0;
			public IRowSource PageQuery;
			public RetryingRequestExecutor PageReader;
			public ItemList<MIRORELItem> Items = new ItemList<MIRORELItem>();
			/// <summary>
			/// ContinuationToken is the newest "rows@next" seen in this slot's rows; PageToken is
			/// the token its request was started with.
			/// </summary>
			public string ContinuationToken;
			public string PageToken;
			public int SlotIndex;
			/// <summary>
			/// Start and end ticks give the duration shown in the page log.
			/// </summary>
			public long StartTicks = 0;
			public long EndTicks = 0;

			public PageSlot(ThreadedPageProvider parent)
			{
				owner = parent;
			}

			public void OnPageRows(ExecutionContext2 executionContext, Item row)
			{
				owner.OnRowsReceived(this, row);
			}

			public void OnStatusChanged(int status)
			{
				// Only status 3 records the end time.
				if (status == 3)
					EndTicks = BufferCopy.V();
			}
		}

		public ThreadedPageProvider(DataAccessBase2 dataAccess, IConnection dataConnection, MIRORELContext mirorelContext, HeaderCollection inputs, IDataStatement dataStatement, SQLQuery sqlQuery, object stateObject, int mode)
			: base(dataAccess, dataConnection, mirorelContext, inputs, dataStatement, sqlQuery, stateObject, mode)
		{
			readIndex = 0;
			dispatchIndex = 0;
			if (ProviderUtilities.HasTestFile(dataConnection))
			{
				MaxThreads = 1;
			}
			else
			{
				MaxThreads = dataConnection.GetIntOption("MaxThreads", 5);
			}

			slots = new ThreadedPageProvider.PageSlot[MaxThreads];
			int num = base.provider.gS();
			// A value of 0 or less from gS falls back to 30 seconds.
			this.timeoutSeconds = ((num > 0) ? num : 30);
			InFlightTokens = new LinkedList<string>();
			slotSemaphore = new Semaphore(MaxThreads, MaxThreads);

			for (int i = 0; i < MaxThreads; i++)
			{
				slots[i] = new ThreadedPageProvider.PageSlot(this);
				slots[i].SlotIndex = i;
			}
			// The worker always starts here, because workerThread is null in a new instance.
			if (workerThread == null)
			{
				workerThread = new Thread(WorkerLoop);
				workerThread.IsBackground = true;
				workerThread.Start();
			}
		}

		protected internal override ItemList<MIRORELItem> FetchPage()
		{
			ItemList<MIRORELItem> result;
			// readIndex is mapped onto the ring, e.g. readIndex 7 with 5 slots reads slot 2.
			int index = readIndex % slots.Length;
			ThreadedPageProvider.PageSlot slot = slots[index];
			lock (slot)
			{
				// A slot that never had a request is started here with the original parameters,
				// taking a semaphore count the same way DispatchPage does.
				if (slot.State == 0)
				{
					slotSemaphore.WaitOne();

					slot.ContinuationToken = null;
					slot.StartTicks = BufferCopy.V();
					IRowSource source = requestSettings.S(context, state, query, parameters, (ICompilable)slot);
					slot.PageReader = new RetryingRequestExecutor(base.provider, source);
					slot.PageReader.RunInner();
					slot.PageQuery = source;
					slot.State = 1;
				}
				else if (slot.State == 2)
				{
					// The deadline is timeoutSeconds in milliseconds from now, e.g. 30 gives
					// 30000. If the slot is still in state 2 when it passes, no new request
					// arrived and null is returned.
					long deadline = (long)(timeoutSeconds * 1000) + BufferCopy.V();
					while (slot.State == 2           &&
						   BufferCopy.V() < deadline)
						ThreadWaiter.H(slot, 20);

					if (slot.State == 2)
						return null;
				}

				try
				{
					slot.Items = FetchChecked(slot.PageReader);
					result = slot.Items;

					LoadStateTokens();
				}
				catch (MIRORELException ex)
				{
					// An InternalException, unless "ThrowsKeyNotFound" is set, gives an empty page
					// with the error kept in lastError2; other failures propagate.
					if (StringUtil2.Em(ex, typeof(InternalException)) &&
						!base.provider.GetBoolOption("ThrowsKeyNotFound", false))
					{
						slot.State = 2;
						lastError2 = ex;
						result     = new ItemList<MIRORELItem>();
					}
					else
						throw;
				}
				finally
				{
					// On success or failure the token leaves InFlightTokens, the slot is marked
					// read and its semaphore count is returned, letting a later dispatch reuse it.
					if (!StringUtil2.Tk(slot.PageToken))
						RemoveInFlightToken(slot.PageToken);

					slot.State = 2;
					slotSemaphore.Release(1);
				}

				// Items are logged and then dropped from the slot.
				RecordPage(slot);
				slot.Items = null;
			}
			return result;
		}

		public override string GetPageToken()
		{
			int index = readIndex % slots.Length;
			// Returns the continuation token of the slot currently being read.
			return slots[index].ContinuationToken;
		}

		public override bool HasMorePages()
		{
			lock (SyncRoot)
			{
				// With no queued and no in-flight tokens there is nothing left to read.
				if (messages.Count == 0 &&
					InFlightTokens.Count == 0)
					return false;
			}

			// Moving readIndex first means FetchPage reads the new slot, e.g. 0 to 1 reads slot 1,
			// which is where the first dispatch goes.
			Interlocked.Increment(ref readIndex);
			int index   = readIndex % slots.Length;
			ThreadedPageProvider.PageSlot slot = slots[index];
			// Waits until the worker has started a request on the next slot, or has stopped.
			while (slot.State != 1)
			{
					if (stopping)
						return false;
					lock(slot)
					  ThreadWaiter.H(slot, 20);
			}

			// Clearing the cache lets the next read fetch the new slot.
			cachedPage = null;
			return true;
		}

		public override void ResetPage()
		{
			if (closed)
				return;

			// Setting stopping before taking the lock makes the worker, dispatch and wait loops
			// exit.
			stopping = true;
			lock (SyncRoot)
			{
				try
				{
					for (int index = 0; index < slots.Length; index++)
					{
						// Slots with a started, unread request are drained, with errors ignored,
						// before the close request is sent.
						if (slots[index].State == 1)
						{
							try
							{
								slots[index].PageQuery.GetRowSourceItems();
							}
							catch (Exception)
							{
							}
						}
					}
					PagedIteratorRequest.ReleaseIterator(base.provider, query.GetQueryId());
					CloseResultSet();
					base.ResetPage();
				}
				finally
				{
					// closed is set even when cleanup fails, so cleanup is attempted only once.
					closed = true;
				}
			}
		}

		public override void SinkText(string text)
		{
			// After stopping, text is ignored, and empty or repeated tokens are dropped too.
			if (stopping)
				return;
			if (StringUtil2.Tk(text))
				return;
			if (!StringUtil2.Tk(lastToken) &&
				lastToken.Equals(text))
				return;

			EnqueueToken(text);
			lastToken = text;
		}

		private void CloseResultSet()
		{
			ItemList<string> tokens = null;
			for (int index = 0; index < slots.Length; index++)
			{
				// PageTokens of slots still in state 1 are sent as "pagetoken", and active
				// iterator keys are sent as "iteratorid".
				if (slots[index].State == 1)
				{
					if (tokens == null)
						tokens = new ItemList<string>();
					tokens.Add(slots[index].PageToken);
				}
			}

			HeaderCollection headers = new HeaderCollection();
			if (tokens != null)
				headers.t("pagetoken", tokens);

			ItemList<string> iteratorIds = PagedIteratorRequest.GetActiveIteratorKeys(base.provider);
			if (iteratorIds != null)
				headers.t("iteratorid", iteratorIds);

			MirorelCallBinder binder = new MirorelCallBinder(null, query, null, 0,
				              "sys_resultset_close.rsd", -1,
				              default(AccessKind),
				              headers);

			MetadataSource source  = requestSettings.P();
			OperationDefinition operation = source.W(binder.x());
			if (operation != null)
			{
				MIRORELContext closeContext = source.D(binder, (ResultCollector)null);
				closeContext.SetObject("statestore", context.GetObject("statestore"));
				source.W(closeContext, operation);
			}
		}

		protected internal void EnqueueToken(string token)
		{
			lock (SyncRoot)
			{
				// Enqueues under SyncRoot, which the worker waits on before dequeuing.
				messages.Enqueue(token);

				ThreadWaiter.S(SyncRoot);
			}
		}

		protected internal void EnqueueTokens(string[] tokens)
		{
			lock (SyncRoot)
			{
				foreach(string item in tokens)
					messages.Enqueue(item);

				ThreadWaiter.S(SyncRoot);
			}
		}

		protected internal void LoadStateTokens()
		{
			if (context.GetObject("statestore") != null)
			{
				TokenListState tokenList = (TokenListState)(((StateStore)context.GetObject("statestore")).nmz("tokenlist"));
				if (tokenList != null)
				{
					string[] strArray = tokenList.TakeTokens();
					// TakeTokens empties the state store list, so each token is queued once.
					EnqueueTokens(strArray);
				}
			}
		}
		
		protected internal void OnRowsReceived(ThreadedPageProvider.PageSlot slot, Item row)
		{
			// When ExecutionModes.H or F is true for pageMode, row tokens are not followed.
			if (ExecutionModes.H(pageMode) ||
				ExecutionModes.F(pageMode))
				return;

			string token = row.ResolveValue("rows@next", false);
			if (!StringUtil2.Tk(token) &&
				!stopping)
			{
				// A token equal to the provider's last token or to this slot's current one is
				// skipped, so each distinct token is queued once per sighting.
				if (!StringUtil2.Tk(lastToken) &&
					lastToken.Equals(token))
					return;
				if (slot.ContinuationToken != null &&
					slot.ContinuationToken.Equals(token))
					return;
				slot.ContinuationToken = token;
				lastToken   = token;
				EnqueueToken(token);
			}
		}
		
		private void RemoveInFlightToken(string token)
		{
			lock (SyncRoot)
				InFlightTokens.Remove(token);
		}

		private string DequeueToken()
		{
			string text = null;
			lock (SyncRoot)
			{
				if (messages.Count > 0)
				{
					text = messages.Dequeue();
					// The token is tracked as in flight until FetchPage reads its slot, so
					// HasMorePages keeps reporting pages meanwhile.
					InFlightTokens.AddFirst(text);
				}
			}

			return text;
		}

		private void DispatchPage(string token)
		{
			// A null token, from an already empty queue, is ignored.
			if (StringUtil2.Tk(token))
				return;

			try
			{
				// Locking slots makes dispatches run one at a time.
				lock (slots)
				{
					// The first dispatch gets 1 and so slot 1; with 5 slots the sixth dispatch
					// gets 6 % 5 = 1 again.
					int num      = Interlocked.Increment(ref dispatchIndex);
					ThreadedPageProvider.PageSlot slot = slots[num % slots.Length];

					// Waits until a slot count is free; this may wait until FetchPage releases
					// one, or until a stop is requested.
					while (!slotSemaphore.WaitOne(200))
					{
						if (stopping)
							return;
					}

					// A slot whose previous request is still unread is not reused until it has
					// been read or a stop is requested.
					while (slot.State == 1 && !stopping)
					{
						lock(slot)
							ThreadWaiter.H(slot, 20);
					}
					if (stopping)
					{
						// The count taken above is given back when stopping.
						slotSemaphore.Release();
						return;
					}

					lock (slot)
					{
						createdTicks = BufferCopy.V();
						HeaderCollection inputs = PageProvider.CloneParameters(parameters);
						inputs.t("rows@next", token);

						slot.ContinuationToken  = null;
						slot.PageToken  = token;
						slot.StartTicks = BufferCopy.V();

						IRowSource source = requestSettings.S(context, state, query, inputs, (ICompilable)slot);
						slot.PageReader    = new RetryingRequestExecutor(base.provider, source);
						slot.PageReader.RunInner();
						slot.PageQuery   = source;
						slot.State   = 1;
					}
				}
			}
			catch (Exception ex)
			{
				// The error is reported and rethrown; WorkerLoop catches it and stops the worker.
				ReportError(ex);
				throw new MIRORELException("", ErrorText.H(ex), ex);
			}
		}

		private void ReportError(Exception ex)
		{
			base.provider.bT(ex, 0);
		}

		private void RecordPage(ThreadedPageProvider.PageSlot slot)
		{
			// A page without a continuation token is logged without adding its rows to pageSize2
			// once startTime2 is set; other pages add their row count.
			if (StringUtil2.Tk(slot.ContinuationToken) &&
				startTime2          > 0L)
			{
				LogPage(base.provider, slot);
				return;
			}
			pageSize2 += ((slot.Items == null) ? 0 : slot.Items.yC());
			LogPage(base.provider, slot);
		}

		private static void LogPage(IConnection connection, ThreadedPageProvider.PageSlot slot)
		{
			// Logs the row count and EndTicks minus StartTicks as the time.
			int count       = slot.Items == null ? 0 : slot.Items.yC();
			TextBuilder2 text = new TextBuilder2();
			text.nwd(MessageFormatter.r("Page successful: {0} results ({1} ms)", new object[]
			{
				count,
				slot.EndTicks - slot.StartTicks
			}));
			if (slot.ContinuationToken != null)
			{
				Redactor redactor = new Redactor();
				// The continuation token is redacted with Redactor.SensitiveParams before it is
				// logged.
				string redacted = redactor.RedactWith(slot.ContinuationToken, "key_value", Redactor.SensitiveParams);
				  text.nwd(" ").nwd(MessageFormatter.r("NextPage: [{0}]", new object[]
				  {
					redacted
				}));
			}
			connection.ExecuteWithArgs(2, LogCategory.ExecPage, text.ToString(), new object[0]);
		}

		private void WorkerLoop()
		{
			while (true)
			{
				try
				{
					lock (SyncRoot)
					{
						// Waits until a token is queued or stopping is set.
						while (!stopping && messages.Count == 0)
							ThreadWaiter.H(SyncRoot, 200);
					}

					if (stopping)
						break;

					DispatchPage(DequeueToken());
				}
				catch (Exception ex)
				{
					// Any failure stops the worker for good and is reported through the
					// connection.
					stopping = true;
					ReportError(ex);
				}
			}
		}
	}
}
