/*
 * Reads a query's results page by page: each following page is requested by putting a token, taken
 * from a row's rows@next value, into the request properties. PrefetchingPageReader runs a
 * background worker that takes queued tokens and starts page requests in a ring of slots. The
 * calling thread collects finished pages from those slots in order, and a semaphore caps how many
 * run at once. SequentialPageReader fetches every page on the calling thread, FallbackPageReader
 * moves through several queries in turn, and BufferedPageReader wraps a SequentialPageReader and a
 * page pool. PagingMode chooses the mode, and two SqlModifier subclasses fold constant expressions
 * into literals or turn literals into parameters.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SqlFunctions
{
  // Generates the page queries. NextPage Pull Thread
  internal sealed class PrefetchingPageReader : PageProviderBase
	{
    /// <summary>
    /// Set once in the constructor, and sizes both the slot ring and the semaphore's permits.
    /// </summary>
    protected internal int MaxConcurrency;
    /// <summary>
    /// Tokens the worker has taken from pendingMessages whose page has not yet been collected;
    /// guarded by syncLock. IsFinished reports no further page only when this list and the pending
    /// queue are both empty.
    /// </summary>
    protected internal LinkedList<string> ActiveTokens;
    /// <summary>
    /// Guards pendingMessages and ActiveTokens, and is the monitor RunWorker waits on for new
    /// tokens; Prepare also holds it for the whole shutdown.
    /// </summary>
    protected internal object syncLock = new object();

    /// <summary>
    /// One ring entry holding a page request and its result. The slot's state is 0 before first
    /// use, 1 while a request is running and its rows are not yet collected, and 2 once FetchPage
    /// has collected it (or it failed), which frees it for reuse. FetchPage and StartPage lock the
    /// slot object itself, and waiters poll it with WaitOn.
    /// </summary>
    internal sealed class PageSlot : IFeedBase, IPageEventSink
    { void IFeedBase.Process(RequestContext context, AttributeItem item) { this.OnRowSet(context, item); }
      private PrefetchingPageReader owner;

      public int state;

      public IReaderStepper execution;

      public RetryingRequestExecutor cursor;

      /// <summary>
      /// Token found in this page's rows. It is reset to null before each request, and GetName
      /// reports it for the slot at readIndex.
      /// </summary>
      public string nextToken;

      /// <summary>
      /// Token this slot's request was started with. FetchPage drops it from ActiveTokens after
      /// collecting the page, and CloseResultSet lists it while the slot is still running. It stays
      /// null for a slot started by FetchPage rather than by StartPage.
      /// </summary>
      public string pageToken;

      public int index;

      /// <summary>
      /// Paired with endTime to give the page duration that LogPage prints.
      /// </summary>
      public long startTime;

      public long endTime;

      public ItemList<DataRow2> rows = new ItemList<DataRow2>();

      public PageSlot(PrefetchingPageReader reader)
      {
        owner = reader;
      }

      public void OnRowSet(RequestContext context, AttributeItem row)
      {
        owner.UpdateNextToken(this, row);
      }

      public void OnStateChanged(int newState)
      {
        // Event state 3 is taken as the request's completion and stamps endTime. Until that event
        // arrives, endTime keeps its earlier value, which is 0 on a fresh slot.
        if (newState == 3)
        {
          endTime = SystemHelpers.NowUnixMillis();
        }
      }
    }

    /// <summary>
    /// Ring of MaxConcurrency slots, addressed by readIndex and writeIndex modulo its length.
    /// </summary>
    private PageSlot[] slots;

    /// <summary>
    /// Set by Prepare or by a worker failure. Once set, Accept and UpdateNextToken drop tokens,
    /// RunWorker exits, and the waits in StartPage and IsFinished give up.
    /// </summary>
    private bool stopped;

    /// <summary>
    /// Lets Prepare run its shutdown only once.
    /// </summary>
    private bool closed;

    /// <summary>
    /// Consumer position: FetchPage and GetName use slot readIndex % length, and IsFinished moves
    /// it forward by one. It starts at 0, so the first FetchPage reads slot 0 and must start that
    /// request itself.
    /// </summary>
    private int readIndex;

    /// <summary>
    /// Producer position: StartPage increments it before use, so the first queued token goes to
    /// slot 1, the slot IsFinished moves to after page 0. With 5 slots, tokens 1 to 4 fill slots 1
    /// to 4 and token 5 wraps to slot 0.
    /// </summary>
    private int writeIndex;

    private Semaphore slotSemaphore;

    /// <summary>
    /// Most recent token queued, used to skip a token that repeats it immediately.
    /// </summary>
    private string lastToken;

    /// <summary>
    /// Longest time FetchPage waits on a slot that is still in state 2.
    /// </summary>
    private int timeoutSeconds;

    private Thread workerThread;

    public PrefetchingPageReader(DataAccessBase dataAccess, ProviderConnection2 connection, ConnectionProperties context, SynchronizedHashtable properties, IDataStatement statement, SQLQuery sqlQuery, object stateObject, int pageFlags)
      : base(dataAccess, connection, context, properties, statement, sqlQuery, stateObject, pageFlags)
    {
      readIndex = 0;
      writeIndex = 0;
      // When the ge check fails for either HTTP test file property, only one slot is used;
      // otherwise the MaxThreads option applies, with a default of 5.
      if (!StringUtil2.ge(connection.GetConnectionProperty("HTTPTestFile")) || !StringUtil2.ge(connection.GetConnectionProperty("GenerateHTTPTestFile")))
      {
        MaxConcurrency = 1;
      }
      else
      {
        MaxConcurrency = connection.GetIntOption("MaxThreads", 5);
      }
      slots = new PageSlot[MaxConcurrency];
      int timeout = connectionContext.GetTimeoutSeconds();
      // A connection timeout of zero or less falls back to 30 seconds.
      timeoutSeconds = ((timeout > 0) ? timeout : 30);
      ActiveTokens = new LinkedList<string>();
      // Starts with every permit free: one permit for each slot that may have a request in flight.
      slotSemaphore = new Semaphore(MaxConcurrency, MaxConcurrency);
      for (int i = 0; i < MaxConcurrency; i++)
      {
        slots[i] = new PageSlot(this);
        slots[i].index = i;
      }
      if (workerThread == null)
      {
        // A background thread, so it does not keep the process alive; it loops until stopped is
        // set.
        workerThread = new Thread(new ThreadStart(RunWorker));
        workerThread.IsBackground = true;
        workerThread.Start();
      }
    }

    /// <summary>
    /// Returns the page held by slot readIndex % length, holding that slot's lock throughout. A
    /// fresh slot (state 0, as slot 0 is on the first call) has its request started here with the
    /// unmodified property bag. A slot already in state 2 is waited on for up to timeoutSeconds,
    /// and null is returned if it never leaves that state. A running slot falls straight through to
    /// collection.
    /// </summary>
    protected internal override ItemList<DataRow2> FetchPage()
    {
      ItemList<DataRow2> pageRows;
      int position = readIndex % slots.Length;
      PageSlot slot = slots[position];
      lock (slot)
      {
        if (slot.state == 0)
        {
          // Blocks with no timeout until a permit is free; the finally block below gives the
          // permit back.
          slotSemaphore.WaitOne();
          slot.nextToken = null;
          slot.startTime = SystemHelpers.NowUnixMillis();
          IReaderStepper execution = base.executionContext.CreateTask(base.services, state, query, propertyBag, slot);
          slot.cursor = new RetryingRequestExecutor(connectionContext, execution);
          slot.cursor.RetryInnerExecute();
          slot.execution = execution;
          slot.state = 1;
        }
        else if (slot.state == 2)
        {
          // For example, with the default 30 seconds the deadline is now + 30000 ms, checked every
          // 20 ms.
          long deadline = timeoutSeconds * 1000 + SystemHelpers.NowUnixMillis();
          while (slot.state == 2 && SystemHelpers.NowUnixMillis() < deadline)
          {
            SyncHelper.WaitOn(slot, 20);
          }
          if (slot.state == 2)
          {
            return null;
          }
        }
        try
        {
          // Page rows are read from the slot's retrying executor.
          slot.rows = CollectResult(slot.cursor);
          pageRows = slot.rows;
          // Tokens left in the state store while this page was read are queued here, so the worker
          // can start those pages too.
          LoadTokensFromState();
        }
        catch (ProviderException ex)
        {
          // When QP matches the error against InternalException and ThrowsKeyNotFound is off, the
          // error is kept and an empty page is returned instead of throwing. Any other
          // ProviderException propagates after the finally block.
          if (StringUtil2.QP(ex, typeof(InternalException)) && !connectionContext.GetBoolOption("ThrowsKeyNotFound", false))
          {
            slot.state = 2;
            error = ex;
            pageRows = new ItemList<DataRow2>();
          }
          else
          {
            throw;
          }
        }
        finally
        {
          // Removing the page's own token lets IsFinished see that this page is no longer
          // outstanding.
          if (!StringUtil2.ge(slot.pageToken))
          {
            RemoveActiveToken(slot.pageToken);
          }
          slot.state = 2;
          // Every WaitOne in FetchPage or StartPage is matched by this Release, or by StartPage's
          // own Release when it stops waiting or fails. If one is skipped, fewer slots can be in
          // flight, and once all permits are used both threads block.
          slotSemaphore.Release(1);
        }
        // Logs the page while the slot is still locked; the slot then drops its reference to the
        // rows.
        RecordPage(slot);
        slot.rows = null;
      }
      return pageRows;
    }

    /// <summary>
    /// Token found in the current slot's page, or null if none was seen.
    /// </summary>
    public override string GetName()
    {
      int position = readIndex % slots.Length;
      return slots[position].nextToken;
    }

    /// <summary>
    /// Works as a move-next. It returns false when no token is pending or active. Otherwise it
    /// advances readIndex and polls the new slot every 20 ms until its request is running (state
    /// 1), then returns true. It returns false if stopped is set during the wait, which otherwise
    /// ends only when the slot reaches state 1.
    /// </summary>
    public override bool IsFinished()
    {
      lock (this.syncLock)
      {
        if (pendingMessages.Count == 0 && ActiveTokens.Count == 0)
        {
          return false;
        }
      }
      Interlocked.Increment(ref readIndex);
      int position = readIndex % slots.Length;
      PageSlot slot = slots[position];
      while (slot.state != 1)
      {
        if (stopped)
        {
          return false;
        }
        lock (slot)
        {
          SyncHelper.WaitOn(slot, 20);
        }
      }
      result = null;
      return true;
    }

    /// <summary>
    /// Shuts the reader down. Setting stopped first halts token intake, the worker and the waits.
    /// Then, under syncLock, each running slot's records are read, the query's iterator is cleared,
    /// the close request is sent and the base class is prepared. closed is set even if one of those
    /// steps throws.
    /// </summary>
    public override void Prepare()
    {
      if (closed)
      {
        return;
      }
      stopped = true;
      lock (syncLock)
      {
        try
        {
          for (int i = 0; i < slots.Length; i++)
          {
            if (slots[i].state == 1)
            {
              try
              {
                // Errors while reading a running slot are ignored so the remaining slots and the
                // close steps still run.
                slots[i].execution.GetRecords();
              }
              catch (Exception)
              {
              }
            }
          }
          IteratorPageRequest.ClearIterator(connectionContext, query.GetQueryId());
          CloseResultSet();
          base.Prepare();
        }
        finally
        {
          closed = true;
        }
      }
    }

    /// <summary>
    /// Queues a token supplied from outside. It is dropped after stop, when the ge check holds, or
    /// when it equals lastToken. Only back-to-back repeats are filtered: A, B, A queues all three.
    /// </summary>
    public override void Accept(string token)
    {
      if (stopped)
      {
        return;
      }
      if (StringUtil2.ge(token))
      {
        return;
      }
      if (!StringUtil2.ge(lastToken) && lastToken.Equals(token))
      {
        return;
      }
      EnqueueToken(token);
      lastToken = token;
    }

    /// <summary>
    /// Builds the property table for sys_resultset_close.rsd: "pagetoken" lists the tokens of slots
    /// still in state 1, and "iteratorid" lists the connection's active iterator keys. The script
    /// runs only when the executor finds the file. It still runs with an empty table when neither
    /// list exists.
    /// </summary>
    private void CloseResultSet()
    {
      ItemList<string> tokens = null;
      for (int i = 0; i < slots.Length; i++)
      {
        if (slots[i].state == 1)
        {
          if (tokens == null)
          {
            tokens = new ItemList<string>();
          }
          tokens.Add(slots[i].pageToken);
        }
      }
      SynchronizedHashtable properties = new SynchronizedHashtable();
      if (tokens != null)
      {
        properties.Put("pagetoken", tokens);
      }
      ItemList<string> iteratorIds = IteratorPageRequest.GetActiveIteratorKeys(connectionContext);
      if (iteratorIds != null)
      {
        properties.Put("iteratorid", iteratorIds);
      }
      RequestOptions options = new RequestOptions(null, query, null, 0, "sys_resultset_close.rsd", -1, ExecuteFlags.None, properties);
      MetadataCacheManager manager = base.executionContext.GetQueryExecutor();
      SchemaLocation location = manager.FindFile((string)options.GetName());
      if (location != null)
      {
        ConnectionProperties request = manager.BuildRequest(options, null);
        // The close request gets the same state store as the page requests.
        request.SetRawProperty("statestore", base.services.UR("statestore"));
        manager.ExecuteFileLoad(request, location);
      }
    }

    protected internal void EnqueueToken(string token)
    {
      lock (syncLock)
      {
        pendingMessages.Enqueue(token);
        // Wakes RunWorker, which waits on syncLock for new tokens.
        SyncHelper.PulseAllWaiters(syncLock);
      }
    }

    protected internal void EnqueueTokens(string[] tokens)
    {
      lock (syncLock)
      {
        foreach (string token in tokens)
        {
          pendingMessages.Enqueue(token);
        }
        // A single pulse after the whole batch has been queued.
        SyncHelper.PulseAllWaiters(syncLock);
      }
    }

    /// <summary>
    /// Moves every token from the PageTokenList stored under "tokenlist" in the state store into
    /// the pending queue. TakeTokens empties that list, so each token is queued once.
    /// </summary>
    protected internal void LoadTokensFromState()
    {
      if (base.services.UR("statestore") != null)
      {
        PageTokenList tokenList = (PageTokenList)((INamedLocks)base.services.UR("statestore")).Lookup("tokenlist");
        if (tokenList != null)
        {
          string[] tokens = tokenList.TakeTokens();
          EnqueueTokens(tokens);
        }
      }
    }

    /// <summary>
    /// Runs for each row a slot's request produces. Nothing is done when flag option 2 or 8 is set.
    /// The row's rows@next value is queued unless the ge check holds, the reader has stopped, or
    /// the value equals lastToken or this slot's nextToken.
    /// </summary>
    protected internal void UpdateNextToken(PageSlot slot, AttributeItem row)
    {
      if (FlagHelpers.HasOption2(flags) || FlagHelpers.HasOption8(flags))
      {
        return;
      }
      string token = row.GetFirstValue("rows@next", false);
      if (!StringUtil2.ge(token) && !stopped)
      {
        if (!StringUtil2.ge(lastToken) && lastToken.Equals(token))
        {
          return;
        }
        if (slot.nextToken != null && slot.nextToken.Equals(token))
        {
          return;
        }
        slot.nextToken = token;
        lastToken = token;
        EnqueueToken(token);
      }
    }

    private void RemoveActiveToken(string token)
    {
      lock (syncLock)
      {
        ActiveTokens.Remove(token);
      }
    }

    /// <summary>
    /// Moves the head of the queue to the front of ActiveTokens in one syncLock section, so
    /// IsFinished never sees a taken token in neither collection. Returns null when the queue is
    /// empty.
    /// </summary>
    private string DequeueToken()
    {
      string token = null;
      lock (syncLock)
      {
        if (pendingMessages.Count > 0)
        {
          token = pendingMessages.Dequeue();
          ActiveTokens.AddFirst(token);
        }
      }
      return token;
    }

    /// <summary>
    /// Runs on the worker thread and starts the request for one token in the next slot. Holding the
    /// slots lock keeps starts one at a time. acquired marks a permit that has been taken but is
    /// not yet owned by a running slot, so the catch block can give it back.
    /// </summary>
    private void StartPage(string token)
    {
      if (StringUtil2.ge(token))
      {
        return;
      }
      bool acquired = false;
      try
      {
        lock (slots)
        {
          int position = Interlocked.Increment(ref writeIndex);
          PageSlot slot = slots[position % slots.Length];
          // Takes a permit first, then waits for any request still running in the chosen slot to
          // finish before the slot is reused; either wait ends once the reader stops.
          while (!slotSemaphore.WaitOne(200))
          {
            if (stopped)
            {
              // Stopped before a permit was taken, so there is nothing to release.
              return;
            }
          }
          acquired = true;
          // Waits until the page this slot last held has been collected; a slot still in state 1
          // cannot be reused.
          while (slot.state == 1 && !stopped)
          {
            lock (slot)
            {
              SyncHelper.WaitOn(slot, 20);
            }
          }
          if (stopped)
          {
            // A permit was taken but no request started, so it is handed back.
            slotSemaphore.Release(1);
            return;
          }
          lock (slot)
          {
            elapsedTicks = SystemHelpers.NowUnixMillis();
            // The token goes into a copy of the property bag, so the shared bag used for the first
            // page is left unchanged.
            SynchronizedHashtable properties = PageProviderBase.CloneProperties(propertyBag);
            properties.Put("rows@next", token);
            slot.nextToken = null;
            slot.pageToken = token;
            slot.startTime = SystemHelpers.NowUnixMillis();
            IReaderStepper execution = base.executionContext.CreateTask(base.services, state, query, properties, slot);
            slot.cursor = new RetryingRequestExecutor(connectionContext, execution);
            slot.cursor.RetryInnerExecute();
            slot.execution = execution;
            slot.state = 1;
            // The permit now belongs to the running slot and is released by FetchPage's finally
            // block.
            acquired = false;
          }
        }
      }
      catch (Exception ex)
      {
        // The failed token must leave ActiveTokens, or IsFinished would keep expecting its page.
        // The wrapped exception makes RunWorker set stopped.
        RemoveActiveToken(token);
        if (acquired)
        {
          slotSemaphore.Release(1);
        }
        LogError(ex);
        throw new ProviderException("", ProviderException2.GetExceptionMessage(ex), ex);
      }
    }

    private void LogError(Exception ex)
    {
      connectionContext.LogException(ex, 0);
    }

    /// <summary>
    /// Both branches log the page. When the slot's nextToken fails the ge check or the base
    /// startTime is not positive, slot.rows.CM() (0 for null rows) is also added to retryCount.
    /// </summary>
    private void RecordPage(PageSlot slot)
    {
      if (StringUtil2.ge(slot.nextToken) && startTime > 0)
      {
        LogPage(connectionContext, slot);
      }
      else
      {
        retryCount += ((slot.rows == null) ? 0 : slot.rows.CM());
        LogPage(connectionContext, slot);
      }
    }

    /// <summary>
    /// Writes "Page successful" with the page's results and endTime minus startTime in
    /// milliseconds, plus the NextPage token when the slot has one.
    /// </summary>
    private static void LogPage(ProviderConnection2 connection, PageSlot slot)
    {
      int count = (slot.rows == null) ? 0 : slot.rows.CM();
      TextBuilder message = new TextBuilder();
      message.oS(LocalizedMessages2.Format("Page successful: {0} results ({1} ms)", new object[2]
      {
        count,
        slot.endTime - slot.startTime
      }));
      if (slot.nextToken != null)
      {
        message.oS(" ").oS(LocalizedMessages2.Format("NextPage: [{0}]", new object[1]
        {
          StringUtil2.QR(slot.nextToken)
        }));
      }
      connection.LogMessage(message.ToString(), 2, "EXEC", "Page  ");
    }

    /// <summary>
    /// Worker loop. It waits on syncLock in 200 ms slices, so a stop is noticed even without a
    /// pulse (Prepare sets stopped without pulsing). It then starts a page for the next token. Any
    /// exception sets stopped and is logged, and the next pass exits, so one failure ends
    /// prefetching for this reader.
    /// </summary>
    private void RunWorker()
    {
      while (true)
      {
        try
        {
          lock (syncLock)
          {
            while (!stopped && pendingMessages.Count == 0)
            {
              SyncHelper.WaitOn(syncLock, 200);
            }
          }
          if (stopped)
          {
            break;
          }
          // The token is taken outside the wait lock; DequeueToken takes syncLock again for the
          // move.
          StartPage(DequeueToken());
        }
        catch (Exception ex)
        {
          stopped = true;
          LogError(ex);
        }
      }
    }
  }

  // Generate the page queries. Calling Thread
  internal sealed class SequentialPageReader : PageProviderBase, IRecordStatus
  {
    /// <summary>
    /// Head of the pending queue after the last fetch, or null when the queue is empty; GetName
    /// returns it.
    /// </summary>
    private string nextToken;

    /// <summary>
    /// Token the last page was requested with or last accepted, used to drop repeats.
    /// </summary>
    private string lastToken;

    private bool closed;

    /// <summary>
    /// Cleared by BufferedPageReader, which logs pages itself.
    /// </summary>
    private bool loggingEnabled = true;

    public SequentialPageReader(DataAccessBase dataAccess, ProviderConnection2 connection, ConnectionProperties context, SynchronizedHashtable properties, IDataStatement statement, SQLQuery sqlQuery, object stateObject, int pageFlags)
      : base(dataAccess, connection, context, properties, statement, sqlQuery, stateObject, pageFlags)
    {
      closed = false;
    }

    public void DisableLogging()
    {
      loggingEnabled = false;
    }

    /// <summary>
    /// Fetches one page on the calling thread. A non-null result is returned as it is until
    /// IsFinished clears it. Otherwise the next queued token, if it passes the ge check, is set as
    /// rows@next on a copy of the property bag; without one the shared bag is used as is. After the
    /// request, new tokens from the last row and from the state store are queued.
    /// </summary>
    protected internal override ItemList<DataRow2> FetchPage()
    {
      if (result != null)
      {
        return result;
      }
      SynchronizedHashtable properties;
      string token = null;
      if (pendingMessages.Count > 0)
      {
        token = pendingMessages.Dequeue();
      }
      if (!StringUtil2.ge(token))
      {
        properties = PageProviderBase.CloneProperties(propertyBag);
        properties.Put("rows@next", token);
        lastToken = token;
      }
      else
      {
        properties = propertyBag;
      }
      // An elapsedTicks of 0 marks the first page: timing starts and retryCount is reset, and each
      // fetch then adds result.CM() to it.
      if (base.elapsedTicks == 0)
      {
        base.elapsedTicks = SystemHelpers.NowUnixMillis();
        retryCount = 0;
      }
      IReaderStepper reader = executionContext.CreateCommandTask(services, state, properties);
      PageProviderBase.ExecuteLoader(connectionContext, reader);
      result = reader.GetRecords();
      retryCount += result.CM();
      if (result.CM() > 0)
      {
        // The follow-up token is read from the last row only.
        token = result.hx(result.CM() - 1).UM("rows@next");
        // A token equal to the one this page was requested with is not queued, so a page that
        // returns its own token is not fetched again.
        if (!StringUtil2.ge(token) && (StringUtil2.ge(lastToken) || !lastToken.Equals(token)))
        {
          pendingMessages.Enqueue(token);
        }
      }
      if (services.UR("statestore") != null)
      {
        PageTokenList tokenList = (PageTokenList)((INamedLocks)services.UR("statestore")).Lookup("tokenlist");
        if (tokenList != null)
        {
          string[] tokens = tokenList.TakeTokens();
          for (int i = 0; i < tokens.Length; i++)
          {
            pendingMessages.Enqueue(tokens[i]);
          }
        }
      }
      if (pendingMessages.Count > 0)
      {
        // Peek leaves the token queued for the next FetchPage.
        nextToken = pendingMessages.Peek();
      }
      else
      {
        nextToken = null;
      }
      if (loggingEnabled)
      {
        LogPage(nextToken, result.CM());
      }
      // Restarts the timer so the next page is timed from the end of this one.
      base.elapsedTicks = SystemHelpers.NowUnixMillis();
      return result;
    }

    public override string GetName()
    {
      return nextToken;
    }

    /// <summary>
    /// Returns false when flag option 2 or 8 is set. Otherwise it returns true only when a token is
    /// queued, and clears result so the next fetch makes a new request.
    /// </summary>
    public override bool IsFinished()
    {
      if (FlagHelpers.HasOption2(flags) || FlagHelpers.HasOption8(flags))
      {
        return false;
      }
      if (pendingMessages.Count > 0)
      {
        result = null;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Logs a summary when logging is on, then sends sys_resultset_close.rsd with all still-pending
    /// tokens under "pagetoken". base.Prepare runs even if the close request throws. closed is set
    /// only when the try block finishes without throwing.
    /// </summary>
    public override void Prepare()
    {
      if (closed)
      {
        return;
      }
      if (loggingEnabled)
      {
        QueryRewriter.c(connectionContext, query.GetQuery(), 0, retryCount, startTime);
      }
      try
      {
        SynchronizedHashtable properties = new SynchronizedHashtable();
        ItemList<string> tokens = null;
        if (pendingMessages.Count > 0)
        {
          // The copy keeps queue order and leaves the queue itself unchanged.
          string[] pending = pendingMessages.ToArray();
          for (int i = 0; i < pending.Length; i++)
          {
            if (tokens == null)
            {
              tokens = new ItemList<string>();
            }
            tokens.Add(pending[i]);
          }
        }
        if (tokens != null)
        {
          properties.Put("pagetoken", tokens);
        }
        RequestOptions options = new RequestOptions(null, query, null, 0, "sys_resultset_close.rsd", -1, ExecuteFlags.None, properties);
        MetadataCacheManager manager = base.executionContext.GetQueryExecutor();
        SchemaLocation location = manager.FindFile((string)options.GetName());
        if (location != null)
        {
          ConnectionProperties request = manager.BuildRequest(options, null);
          request.SetRawProperty("statestore", services.UR("statestore"));
          manager.ExecuteFileLoad(request, location);
        }
      }
      finally
      {
        base.Prepare();
      }
      closed = true;
    }

    /// <summary>
    /// Same filtering as the prefetching reader apart from the stop check.
    /// </summary>
    public override void Accept(string token)
    {
      if (StringUtil2.ge(token))
      {
        return;
      }
      if (!StringUtil2.ge(lastToken) && lastToken.Equals(token))
      {
        return;
      }
      pendingMessages.Enqueue(token);
      lastToken = token;
    }

    internal void LogPage(string token, int count)
    {
      QueryRewriter.L(connectionContext, token, (long)count, base.elapsedTicks);
    }
  }

  // Determines based on customer settings and the provider 
  // how HTTP Requests are made in the paging decorator.
  internal sealed class PagingMode
  {
    /// <summary>
    /// Base modes are 0, 1 and 2; ClientPagingFlag is a separate bit ORed on top of them.
    /// </summary>
    public static int ModeNone = 0;
    public static int ModePrefetch = 1;
    public static int ModeBuffered = 2;
    public static int ClientPagingFlag = 4;
    public static PagingMode PrefetchMode = new PagingMode(ModePrefetch);
    public static PagingMode NoPagingMode = new PagingMode(ModeNone);
    public static PagingMode BufferedMode = new PagingMode(ModeBuffered);

    private int defaultMode;

    private int currentMode;

    public PagingMode(int mode)
    {
      currentMode = defaultMode = mode;
    }

    protected internal PagingMode() : this(ModeNone)
    {
    }

    /// <summary>
    /// Starts from currentMode. Prefetch drops to ModeNone when MaxThreads parses to 1 or less,
    /// when the ge check fails for either HTTP test file property, or when the statement is neither
    /// SELECT nor GETDELETED. The client paging bit is then added when that option is on and the
    /// SELECT's offset is 0 or less. Example: prefetch, MaxThreads "8", plain SELECT, client paging
    /// on gives 1|4 = 5; with MaxThreads "1" the result is 0|4 = 4.
    /// </summary>
    public int ComputeMode(IDataConnection connection, SQLQuery sqlQuery)
    {
      StatementType statementType = sqlQuery.GetQuery().GetStatementType();
      int mode = currentMode;
      if (currentMode == ModePrefetch && (ParseIntOrDefault(connection.GetConnectionProperty("MaxThreads"), 5) <= 1 || !StringUtil2.ge(connection.GetConnectionProperty("HTTPTestFile")) || !StringUtil2.ge(connection.GetConnectionProperty("GenerateHTTPTestFile")) || (statementType != StatementType.SELECT && statementType != StatementType.GETDELETED)))
      {
        // ANDing with ModeNone (0) clears the mode.
        mode &= ModeNone;
      }
      if (connection is ProviderConnection2 && ((ProviderConnection2)connection).IsOptionEnabled(DbOptions.ClientPagingMode))
      {
        SqlQueryStatement select = sqlQuery.GetQuery().GetSelect();
        if (select != null && select.GetOffset() <= 0)
        {
          mode |= ClientPagingFlag;
        }
      }
      // Resets currentMode to the mode the instance was built with.
      currentMode = defaultMode;
      return mode;
    }

    /// <summary>
    /// Any exception from the parse yields defaultValue.
    /// </summary>
    protected internal static int ParseIntOrDefault(string value, int defaultValue)
    {
      try
      {
        return StringUtil2.z(value, defaultValue);
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }
  }

  // A set of Producers whose results will be enumerated in a sequential fashion. For paging this
  // will create the next Producer when the current one is exhausted.
  internal sealed class FallbackPageReader : IRecordStatus, IPageProvider, IIdentifierSink
  {
    /// <summary>
    /// Position in queries of the query behind current.
    /// </summary>
    private int queryIndex;

    private IDataStatement statement;

    private SQLQuery[] queries;

    /// <summary>
    /// Active paged source; IsFinished replaces it when it runs out.
    /// </summary>
    private IRecordStatus current;

    private DataAccessBase dataAccess;

    private QueryParameterCollection parameters;

    private int rowLimit;

    private int pagingMode;

    private string sourceName;

    private SynchronizedHashtable properties;

    /// <summary>
    /// Opens the source for queries[0] at once, so queries must hold at least one entry.
    /// </summary>
    public FallbackPageReader(DataAccessBase dataAccess, IDataStatement statement, SQLQuery[] queries, QueryParameterCollection parameters, int rowLimit, int pagingMode, string sourceName, SynchronizedHashtable properties)
    {
      queryIndex = 0;
      this.sourceName = sourceName;
      this.statement = statement;
      this.queries = queries;
      this.dataAccess = dataAccess;
      this.rowLimit = rowLimit;
      this.pagingMode = pagingMode;
      this.properties = properties;
      this.parameters = parameters;
      current = this.dataAccess.CreatePagedSource(statement, this.queries[queryIndex], this.parameters, this.rowLimit, this.pagingMode, this.sourceName, this.properties);
    }

    /// <summary>
    /// Reads from the current source. If it throws a ProviderException that QP matches against
    /// InternalException while ThrowsKeyNotFound is off, it moves to the next query and reads
    /// again, or returns an empty list when no query is left. Pages that are null or have CM() of 0
    /// are then skipped for as long as IsFinished reports another page.
    /// </summary>
    public ItemList<DataRow2> GetRows()
    {
      ItemList<DataRow2> rows;
      try
      {
        rows = current.GetRows();
      }
      catch (ProviderException ex)
      {
        if (StringUtil2.QP(ex, typeof(InternalException)) && !dataAccess.connection.GetBoolOption("ThrowsKeyNotFound", false))
        {
          if (IsFinished())
          {
            rows = GetRows();
          }
          else
          {
            rows = new ItemList<DataRow2>();
          }
        }
        else
        {
          throw;
        }
      }
      while ((rows == null || rows.CM() == 0) && IsFinished())
      {
        rows = current.GetRows();
      }
      return rows;
    }

    public string GetName()
    {
      return current.GetName();
    }

    public ItemList<DataRow2> GetFailed()
    {
      return current.GetFailed();
    }

    public ColumnInfoCollection GetResult()
    {
      return current.GetResult();
    }

    /// <summary>
    /// Returns true when the current source has another page. Otherwise, if a query remains, it
    /// prepares the old source, opens the next one and returns true. With 3 queries and queryIndex
    /// at 2, 2 + 1 &gt;= 3, so it returns false.
    /// </summary>
    public bool IsFinished()
    {
      if (current.IsFinished())
      {
        return true;
      }
      if (queryIndex + 1 >= queries.Length)
      {
        return false;
      }
      queryIndex++;
      SQLQuery nextQuery = queries[queryIndex];
      current.Prepare();
      current = dataAccess.CreatePagedSource(statement, nextQuery, parameters, rowLimit, pagingMode, sourceName, properties);
      return true;
    }

    public void Prepare()
    {
      current.Prepare();
    }

    /// <summary>
    /// Tokens are passed on only to PageProviderBase or PagedResultProvider sources; for any other
    /// source they are dropped.
    /// </summary>
    public void Accept(string token)
    {
      if (current is PageProviderBase)
      {
        ((PageProviderBase)current).Accept(token);
      }
      else if (current is PagedResultProvider)
      {
        ((PagedResultProvider)current).Accept(token);
      }
    }

    public Exception GetException()
    {
      return current.GetException();
    }
  }

  // Buffers data from a decorator for streaming
  internal sealed class BufferedPageReader : IExtendedStatus, IRecordStatus
  {
    /// <summary>
    /// Set at construction; the summary logged in Prepare measures from it.
    /// </summary>
    private long startTime;

    /// <summary>
    /// Sum of GetLength over every tracker handed out.
    /// </summary>
    private long totalRows;

    public readonly string BufferName = "QueryPageBuffer";

    /// <summary>
    /// The first IsFinished call fetches without first asking the inner reader for another page.
    /// </summary>
    private bool firstPage;

    /// <summary>
    /// Holds up to PageBufferMaxPages pages (15 by default), and is published on the context under
    /// BufferName.
    /// </summary>
    private IConnectionPool pagePool;

    private SequentialPageReader reader;

    /// <summary>
    /// The Timeout property in seconds times 1000, with results of zero or less turned into -1. It
    /// stays 0 when the property fails the ge check. For example "20" gives 20000 and "0" gives -1.
    /// </summary>
    private int timeoutMillis;

    private IPositionTracker tracker;

    private ProviderConnection2 providerConnection;

    private SQLQuery pageQuery;

    public BufferedPageReader(DataAccessBase dataAccess, ProviderConnection2 connection, ConnectionProperties context, SynchronizedHashtable properties, IDataStatement statement, SQLQuery sqlQuery, object stateObject, int pageFlags)
    {
      providerConnection = connection;
      reader = new SequentialPageReader(dataAccess, connection, context, properties, statement, sqlQuery, stateObject, pageFlags);
      pagePool = new PagePool(connection.GetIntOptionFor(DbOptions.PageBufferMaxPages, 15), connection);
      firstPage = true;
      // The inner reader's own page logging is off, so each page is logged only once, by
      // IsFinished.
      reader.DisableLogging();
      pageQuery = sqlQuery;
      startTime = SystemHelpers.NowUnixMillis();
      string connectionProperty = connection.GetConnectionProperty("Timeout");
      if (!StringUtil2.ge(connectionProperty))
      {
        timeoutMillis = StringUtil2.z(connectionProperty, -1) * 1000;
        if (timeoutMillis <= 0)
        {
          timeoutMillis = -1;
        }
      }
      context.SetRawProperty(BufferName, pagePool);
    }

    public IPositionTracker GetTracker()
    {
      return tracker;
    }

    /// <summary>
    /// Logs the summary, closes the inner reader, then closes the pool.
    /// </summary>
    public void Prepare()
    {
      QueryRewriter.c(providerConnection, pageQuery.GetQuery(), 0, totalRows, startTime);
      reader.Prepare();
      pagePool.Close();
    }

    /// <summary>
    /// Fetches the next page through the inner reader and discards the value GetRows returns. It
    /// then waits up to timeoutMillis for a pool entry. It returns true only when an entry arrives,
    /// which GetTracker then exposes, and counts and logs that entry's length.
    /// </summary>
    public bool IsFinished()
    {
      if (!firstPage && !reader.IsFinished())
      {
        return false;
      }
      firstPage = false;
      long started = SystemHelpers.NowUnixMillis();
      reader.GetRows();
      tracker = pagePool.GetEntry(timeoutMillis);
      if (tracker != null)
      {
        string name = GetName();
        totalRows += tracker.GetLength();
        LogPage(name, tracker.GetLength(), started);
      }
      return tracker != null;
    }

    public string GetName()
    {
      return reader.GetName();
    }

    public ItemList<DataRow2> GetRows()
    {
      return reader.GetRows();
    }

    public ItemList<DataRow2> GetFailed()
    {
      return reader.GetFailed();
    }

    public ColumnInfoCollection GetResult()
    {
      return reader.GetResult();
    }

    public Exception GetException()
    {
      return reader.GetException();
    }

    private void LogPage(string token, int count, long started)
    {
      QueryRewriter.L(providerConnection, token, (long)count, started);
    }
  }

  internal class PageTokenList : IFlushable
  {
    private ItemList<string> tokens = new ItemList<string>();

    /// <summary>
    /// Returns the current tokens and empties the list, so each token is handed out once.
    /// </summary>
    public string[] TakeTokens()
    {
      string[] result = tokens.n();
      tokens.Clear();
      return result;
    }

    public void Flush()
    {
      tokens.Clear();
    }
  }

  // QueryModifier that folds constant expressions into literal values
  internal class FormulaConstantFolder : SqlModifier
  {
    /// <summary>
    /// Connection used to build formulas, read time formats and run EXISTS subqueries.
    /// </summary>
    private readonly ProviderConnection2 connection;

    /// <summary>
    /// Created on first use by GetEvaluationContext and then reused for every node.
    /// </summary>
    private FormulaEvaluationContext evaluationContext;

    private IFormulaBuilder formulaBuilder;

    public FormulaConstantFolder(ProviderConnection2 connection)
    {
      this.connection = connection;
      formulaBuilder = connection.GetFormulaBuilder();
    }

    /// <summary>
    /// Replaces formula and operation nodes with a literal when EvaluateConstant yields one. An
    /// EXISTS condition in the column list is run at once and becomes a boolean literal: true if
    /// the subquery returns a first row, otherwise false. Anything else goes to the base visitor.
    /// </summary>
    protected override SqlExpression Visit(SqlExpression expression)
    {
      if (expression is SqlFormulaColumn || expression is SqlOperationColumn || expression is SqlOperationExpression)
      {
        SqlValueExpression sqlValueExpression = EvaluateConstant(expression);
        if (sqlValueExpression != null)
        {
          return sqlValueExpression;
        }
      }
      else if (expression is SqlConditionExists && base._clause == CLAUSE_TYPE.COLUMNS)
      {
        SqlQueryStatement subQuery = ((SqlConditionExists)expression).GetSubQuery();
        if (subQuery != null)
        {
          SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
          // Parameter values are written into the SQL text, because that subquery runs on its own.
          sqlBuilder.GetBuildOptions().SetResolveParameterValues(true);
          sqlBuilder.SetStatement(subQuery);
          string query = sqlBuilder.Build();
          SqlStatementExecutor executor = new CommandBuilder().Cp(connection, 1, query);
          IResultSet resultSet = null;
          try
          {
            resultSet = executor.ExecuteQuery2(null);
            if (resultSet.Next())
            {
              return new SqlValueExpression(SqlValueType.BOOLEAN, "true");
            }
            return new SqlValueExpression(SqlValueType.BOOLEAN, "false");
          }
          finally
          {
            if (resultSet != null)
            {
              try
              {
                // A failure while closing is ignored, so the boolean result already chosen is
                // still returned.
                resultSet.Close();
              }
              catch (Exception)
              {
              }
            }
          }
        }
      }
      return base.Visit(expression);
    }

    /// <summary>
    /// Works only on the column list. A general column whose value is a formula is rebuilt around
    /// the visited expression. A constant formula or operation column becomes a SqlConstantColumn
    /// that keeps its alias.
    /// </summary>
    protected override SqlColumn Visit(SqlColumn column)
    {
      if (base._clause == CLAUSE_TYPE.COLUMNS)
      {
        if (column is SqlGeneralColumn)
        {
          SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)column;
          SqlExpression valueExpr = sqlGeneralColumn.GetValueExpr();
          if (valueExpr != null && valueExpr is SqlFormulaColumn)
          {
            return new SqlGeneralColumn(sqlGeneralColumn.GetTable(), sqlGeneralColumn.GetColumnName(), Visit(valueExpr));
          }
        }
        else if (column is SqlFormulaColumn || column is SqlOperationColumn)
        {
          SqlValueExpression sqlValueExpression = EvaluateConstant(column);
          if (sqlValueExpression != null)
          {
            return new SqlConstantColumn(column.GetAlias(), sqlValueExpression);
          }
        }
      }
      return base.Visit(column);
    }

    /// <summary>
    /// Returns a literal, or null to leave the node unchanged. A formula column qualifies only if
    /// its function resolves (a failure counts as unresolved), is neither server-side nor
    /// aggregate, and its result is constant. Operation nodes qualify when their result is
    /// constant. Any evaluation error also gives null.
    /// </summary>
    private SqlValueExpression EvaluateConstant(SqlExpression expression)
    {
      IFormula formula = formulaBuilder.Build(expression);
      bool flag;
      if (expression is SqlFormulaColumn)
      {
        IFunction function = null;
        try
        {
          function = formula.GetFunction(GetEvaluationContext());
        }
        catch (Exception)
        {
        }
        flag = (function != null && !function.IsServerSideFunction() && !function.IsAggregateFunction() && formula.ResultIsConstant());
      }
      else
      {
        flag = (expression is SqlOperationColumn || expression is SqlOperationExpression) && formula.ResultIsConstant();
      }
      if (flag)
      {
        object obj = null;
        try
        {
          if (expression is SqlFormulaColumn)
          {
            SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;
            // A parameterless formula column uses a value pre-evaluated under its column name. The
            // field can be read directly here because GetEvaluationContext has already run on this
            // path.
            if (sqlFormulaColumn.GetParameters().Size() == 0 && evaluationContext.GetPreEvaluateValues().ContainsKey(sqlFormulaColumn.GetColumnName()))
            {
              obj = evaluationContext.GetPreEvaluateValues().T(sqlFormulaColumn.GetColumnName());
            }
          }
          if (obj == null)
          {
            obj = formula.Evaluate(GetEvaluationContext(), null);
          }
          ResultDataType resultDataType = formula.GetResultDataType(evaluationContext);
          // The native type is passed only for a CastFormula.
          ResultDataType nativeDataType = (!(formula is CastFormula)) ? null : resultDataType;
          return new SqlValueExpression(new SqlValue(resultDataType.DataType, obj, connection.GetTimeFormats(), nativeDataType));
        }
        catch (Exception)
        {
        }
      }
      return null;
    }

    private FormulaEvaluationContext GetEvaluationContext()
    {
      if (evaluationContext == null)
      {
        evaluationContext = new ProviderFormulaContext(connection, base._statement, null);
      }
      return evaluationContext;
    }
  }

  /// <summary>
  /// ComparableList of PrimaryKeyInfo that starts empty; its comparison and name hooks pass through
  /// to Compare and GetKey.
  /// </summary>
  internal class PrimaryKeyInfoList : ComparableList<PrimaryKeyInfo>
  {
    public PrimaryKeyInfoList()
      : base(new PrimaryKeyInfo[0])
    {
    }

    public PrimaryKeyInfo[] GetPrimaryKeys()
    {
      return this.items.ToArray();
    }

    public override int CompareItems(PrimaryKeyInfo left, PrimaryKeyInfo right) { return Compare(left, right); }
    public int Compare(PrimaryKeyInfo left, PrimaryKeyInfo right)
    {
      return 0;
    }

    protected internal override string GetItemName(PrimaryKeyInfo item) { return GetKey(item); }
    protected internal string GetKey(PrimaryKeyInfo item)
    {
      return null;
    }
  }

  /// <summary>
  /// Rewrites literal values in the column list and criteria into numbered parameters. Each new
  /// parameter is added to the current statement and to every enclosing statement that has a
  /// parameter list.
  /// </summary>
  internal class ConstantParameterizer : SqlModifier
  {
    /// <summary>
    /// While it stays at -1, each parameter's number is computed from the parameter lists.
    /// </summary>
    private int parameterIndex = -1;

    protected override SqlExpression Visit(SqlExpression expression)
    {
      if (base._clause == CLAUSE_TYPE.CRITERIA || base._clause == CLAUSE_TYPE.COLUMNS)
      {
        if (expression is SqlValueExpression)
        {
          SqlValueExpression sqlValueExpression = (SqlValueExpression)expression;
          if (!sqlValueExpression.IsParameter())
          {
            int num;
            if (parameterIndex != -1)
            {
              parameterIndex++;
              num = parameterIndex;
            }
            else
            {
              // Takes one past the largest parameter count among this statement and its enclosing
              // statements. Example: 2 parameters here and 4 in the outer statement give @5.
              // Adding @5 to both lists raises the next number to @6.
              num = base._statement.GetParameterList().Size() + 1;
              for (int num3 = base._statuses.i() - 1; num3 >= 0; num3--)
              {
                SqlModifierStatus outerStatus = base._statuses.Q(num3);
                if (outerStatus.Statement != null && outerStatus.Statement.GetParameterList() != null)
                {
                  num = Math.Max(num, outerStatus.Statement.GetParameterList().Size() + 1);
                }
              }
            }
            SqlValueExpression sqlValueExpression2 = new SqlValueExpression("@" + num, sqlValueExpression.Evaluate());
            base._statement.GetParameterList().Add(sqlValueExpression2);
            for (int num2 = base._statuses.i() - 1; num2 >= 0; num2--)
            {
              SqlModifierStatus sqlModifierStatus = base._statuses.Q(num2);
              if (sqlModifierStatus.Statement != null && sqlModifierStatus.Statement.GetParameterList() != null)
              {
                sqlModifierStatus.Statement.GetParameterList().Add(sqlValueExpression2);
              }
            }
            return sqlValueExpression2;
          }
        }
        else if (expression is SqlExpressionList)
        {
          SqlExpression[] exprList = ((SqlExpressionList)expression).GetExprList();
          for (int i = 0; i < exprList.Length; i++)
          {
            SqlExpression sqlExpression = exprList[i];
            // List entries are rewritten in place, and the same list object is returned.
            exprList[i] = Visit(sqlExpression);
          }
          return expression;
        }
      }
      return base.Visit(expression);
    }

    protected override SqlColumn Visit(SqlColumn column)
    {
      if (base._clause == CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn)
      {
        SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)column;
        if (sqlGeneralColumn.GetValueExpr() != null)
        {
          SqlExpression valueExpr = sqlGeneralColumn.GetValueExpr();
          SqlExpression sqlExpression = Visit(valueExpr);
          // A new column is built only when the value expression was actually replaced.
          if (sqlExpression != valueExpr)
          {
            return new SqlGeneralColumn(sqlGeneralColumn.GetColumnName(), sqlExpression);
          }
        }
      }
      return base.Visit(column);
    }

    protected override SqlConditionNode Visit(SqlConditionNode node)
    {
      if (node is SqlCriteria)
      {
        SqlCriteria sqlCriteria = (SqlCriteria)node;
        // IS and IS NOT comparisons are returned untouched, so their operands keep their literal
        // form.
        if (ComparisonType.IS == sqlCriteria.GetOperator() || ComparisonType.IS_NOT == sqlCriteria.GetOperator())
        {
          return node;
        }
      }
      return base.Visit(node);
    }
  }

  internal class PagingUtilities
  {
  }
}
