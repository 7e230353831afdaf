/*
 * Runs a paged query on a background thread and fills a PageDownloader that AsyncBufferedReader
 * drains on the caller's thread. The constructor sizes the buffer. StartFetching launches
 * RunFetchLoop, which calls LoadNextPage once, and then again while continuation tokens remain
 * queued. Each page is executed with the next token bound as rows@next and written into the
 * buffer. Tokens enter the queue from returned rows, from a tokenlist handler in the session's
 * statestore, and from NotifyError on the caller's side, so pendingTokens is touched by both
 * threads. A fetch failure is kept for GetFetchError, and the buffer is marked finished on every
 * exit from the loop.
 */
using System;
using EvdeFen.Sql;
using System.Threading;

namespace DataAccess
{
    // Token: 0x0200009E RID: 158
    internal sealed class AsyncPageFetcher : PageProvider
    {
        // Token: 0x0600031A RID: 794 RVA: 0x000194D0 File Offset: 0x000176D0
        public AsyncPageFetcher(DataAccessBase driver, ProviderConnection vConn, CacheContext rwDriver, ColumnIndex cnx, IDataStatement istmt, SQLQuery sqlQuery, object pageSize, int fetchSize) : base(driver, vConn, rwDriver, cnx, istmt, sqlQuery, pageSize, fetchSize)
        {
            this._SQL = sqlQuery;
            this._VConn = vConn;
            // The buffer holds at most PageBufferMaxPages pages, or 15 when the option is unset.
            // AsyncBufferedReader reads from this same instance through GetPageBuffer.
            this._Buffer = new PageDownloader(vConn.GetIntOption(DbOptions.PageBufferMaxPages, 15), vConn);
            string rTimeout = vConn.GetConnectionProperty("Timeout");
            // The Timeout property, read through Kh with -1 as the fallback, is multiplied by
            // 1000; any result of zero or below is stored as -1.
            this._Timeout = StringUtil.Kh(rTimeout, -1) * 1000;
            this._Timeout = ((this._Timeout <= 0) ? -1 : this._Timeout);
            // _IsFirst makes RunFetchLoop load one page even when no token is queued; LoadNextPage
            // clears it after that page.
            this._IsFirst = true;
            // _Columns, which _WritePage reads for every record, is set only here, before
            // StartFetching can start the thread.
            this._EasyWork();
        }

        // Token: 0x0600031B RID: 795 RVA: 0x0000736C File Offset: 0x0000556C
        public override bool HasFailed()
        {
            // Pages are not pulled through HasFailed or FetchPage. AsyncBufferedReader reads them
            // from the buffer instead, so both of these methods only throw.
            throw new ProviderException("", ErrorFactory.a("Feature is not supported.", new object[0]));
        }

        // Token: 0x0600031C RID: 796 RVA: 0x00019573 File Offset: 0x00017773
        public PageDownloader GetPageBuffer()
        {
            // Returns the buffer that the fetch thread writes into, so the reader and the fetcher
            // share one instance.
            return this._Buffer;
        }

        // Token: 0x0600031D RID: 797 RVA: 0x0001957B File Offset: 0x0001777B
        public override string GetMessage()
        {
            // _CurrentToken is the token most recently sent as rows@next by LoadNextPage. It stays
            // null until a page is requested with a token, so the first page reports null.
            return this._CurrentToken;
        }

        // Token: 0x0600031E RID: 798 RVA: 0x00019584 File Offset: 0x00017784
        public override void NotifyError(string rNextToken)
        {
            // Null or empty tokens are ignored.
            if (StringUtil.IsNullOrEmpty(rNextToken))
            {
                return;
            }
            // A token equal to _NextToken is not queued again, so repeating the same notice adds
            // it only once. A token that was seen earlier, but is no longer in _NextToken, is
            // queued again.
            if (StringUtil.IsNullOrEmpty(this._NextToken) || !this._NextToken.Equals(rNextToken))
            {
                this.pendingTokens.Enqueue(rNextToken);
                this._NextToken = rNextToken;
            }
        }

        // Token: 0x0600031F RID: 799 RVA: 0x000195B4 File Offset: 0x000177B4
        public override void Complete()
        {
            try
            {
                if (this._Thread != null)
                {
                    // If the thread is blocked in a wait, Interrupt raises
                    // ThreadInterruptedException in it. RunFetchLoop catches that exception and
                    // records it like any other failure.
                    this._Thread.Interrupt();
                }
            }
            finally
            {
                // base.Complete runs even when Interrupt throws.
                base.Complete();
            }
        }

        // Token: 0x06000320 RID: 800 RVA: 0x000195F0 File Offset: 0x000177F0
        public void StartFetching()
        {
            // Only the first call starts a thread. AsyncBufferedReader calls this method on its
            // first HasFailed.
            if (this._Thread == null)
            {
                this._Thread = new Thread(new ThreadStart(this.RunFetchLoop));
                // A background thread does not keep the process alive if the query is abandoned.
                this._Thread.IsBackground = true;
                this._Thread.Start();
            }
        }

        // Token: 0x06000321 RID: 801 RVA: 0x00019630 File Offset: 0x00017830
        public Exception GetFetchError()
        {
            return this._FetchError;
        }

        // Token: 0x06000322 RID: 802 RVA: 0x0000736C File Offset: 0x0000556C
        protected internal override ItemList2<ConnectionProperties2> FetchPage()
        {
            throw new ProviderException("", ErrorFactory.a("Feature is not supported.", new object[0]));
        }

        // Token: 0x06000323 RID: 803 RVA: 0x00019638 File Offset: 0x00017838
        private bool HasPendingTokens()
        {
            return this.pendingTokens.Count > 0;
        }

        // Token: 0x06000324 RID: 804 RVA: 0x00019648 File Offset: 0x00017848
        private void LoadNextPage()
        {
            ColumnIndex child;
            string nextToken = null;
            // When the queue is empty, nextToken stays null, and the request uses the unmodified
            // bindings.
            if (this.pendingTokens.Count > 0)
            {
                nextToken = this.pendingTokens.Dequeue();
            }
            if (!StringUtil.IsNullOrEmpty(nextToken))
            {
                // The token goes into a copy of the bindings, so the shared bindings never carry
                // rows@next into later requests.
                child = PageProvider.CopyParameters(this.bindings);
                child.Y("rows@next", nextToken);
                this._CurrentToken = nextToken;
            }
            else
            {
                child = this.bindings;
            }
            // startTime is zero only before the first page; rowCount is restarted at the same
            // point.
            if (this.startTime == 0L)
            {
                this.startTime = Clock.Y();
                this.rowCount = 0;
            }
            IBatchRunner batch = this.statementFactory.CreateRequest(this.session, this.parameters, child);
            // An exception here ends RunFetchLoop, which stores it either as the fetch error or in
            // lastError.
            PageProvider.RunAndThrow(this._VConn, batch);
            ItemList2<ConnectionProperties2> records = batch.GetBatchResults();
            this.rowCount = this.rowCount + records.tG();
            // Only a page that returns rows is written to the buffer and can yield a follow-on
            // token.
            if (records.tG() > 0)
            {
                this._WritePage(this._Buffer, records);
                // The continuation token is read from the rows@next field of a returned record.
                nextToken = records.yG(records.tG() - 1).dL("rows@next");
                // A token equal to the one just used is not queued, so a page that hands back its
                // own token does not request itself in a loop.
                if (!StringUtil.IsNullOrEmpty(nextToken) && (StringUtil.IsNullOrEmpty(this._CurrentToken) || !this._CurrentToken.Equals(nextToken)))
                {
                    this.pendingTokens.Enqueue(nextToken);
                }
            }
            // Tokens gathered in the session's statestore under tokenlist are also queued.
            // TakeTokens empties that list, so each of those tokens is queued once.
            object rStateStore = this.session.dH("statestore");
            if (rStateStore != null)
            {
                TokenListState tokenParameter = (TokenListState)((IHandlerRegistry)rStateStore).FindHandler("tokenlist");
                if (tokenParameter != null)
                {
                    string[] nTokens = tokenParameter.TakeTokens();
                    for (int i = 0; i < nTokens.Length; i++)
                    {
                        this.pendingTokens.Enqueue(nTokens[i]);
                    }
                }
            }
            // _NextToken mirrors the head of the queue, or is null when the queue is empty;
            // NotifyError uses it for its duplicate check, and the page log reports it.
            if (this.pendingTokens.Count > 0)
            {
                this._NextToken = this.pendingTokens.Peek();
            }
            else
            {
                this._NextToken = null;
            }
            // The page is logged with its own start time, and startTime is reset after that, so
            // the timing of the next page starts here.
            this._Notify(this._NextToken, records.tG());
            this.startTime = Clock.Y();
            this._IsFirst = false;
        }

        // Token: 0x06000325 RID: 805 RVA: 0x000197E8 File Offset: 0x000179E8
        private void _EasyWork()
        {
            // The PageSize property sizes the buffer. When it is absent, nothing is sized and
            // _Columns stays null.
            string rMaxPages = this._VConn.GetConnectionProperty("PageSize");
            if (rMaxPages != null)
            {
                // Any exception in this block is swallowed, for example int.Parse failing on a
                // non-numeric PageSize, and SetLines is then not called.
                try
                {
                    int rMax = int.Parse(rMaxPages);
                    // A SELECT writes its own column names; every other statement type writes one
                    // AffectRows column.
                    if (this._SQL.GetQuery().GetStatementType() == StatementType.SELECT)
                    {
                        this._Columns = this._GetColumnNames();
                    }
                    else
                    {
                        this._Columns = new string[]
                        {
                            AsyncPageFetcher._AffectRows
                        };
                    }
                    // The capacity is PageSize times the column count. For example, a PageSize of
                    // 100 with 4 columns gives 400 lines.
                    this._Buffer.SetLines(rMax * this._Columns.Length, this._Columns);
                }
                catch (Exception)
                {
                }
            }
        }

        // Token: 0x06000326 RID: 806 RVA: 0x00019880 File Offset: 0x00017A80
        private string[] _GetColumnNames()
        {
            // Names are copied in statement order, and that order fixes the position each value
            // takes in _WritePage.
            SqlCollection<string> rColumns = this._SQL.GetQuery().GetStatement().GetColumnNames();
            string[] listColumns = new string[rColumns.Size()];
            for (int i = 0; i < rColumns.Size(); i++)
            {
                listColumns[i] = rColumns.Get(i);
            }
            return listColumns;
        }

        // Token: 0x06000327 RID: 807 RVA: 0x000198D4 File Offset: 0x00017AD4
        private void _WritePage(PageDownloader rPageBuffer, ItemList2<ConnectionProperties2> rRecords)
        {
            ILineCursor rPage = rPageBuffer.GetLineIterator();
            // Each record is written column by column in _Columns order. A null value stays null,
            // and any other value becomes its ToString text.
            using (ItemEnumerator<ConnectionProperties2> enumerator = rRecords.i())
            {
                while (enumerator.MoveNext())
                {
                    ConnectionProperties2 rRecord = enumerator.Current;
                    // MoveFirst before each record starts that record's columns at position 0.
                    rPage.MoveFirst();
                    for (int i = 0; i < this._Columns.Length; i++)
                    {
                        object oColumn = rRecord.dL(this._Columns[i]);
                        rPage.SetLineAt(i, (oColumn == null) ? null : oColumn.ToString());
                    }
                }
            }
            // The cursor is appended to the buffer once, after all records have been written.
            rPageBuffer.AppendIterator(rPage);
        }

        // Token: 0x06000328 RID: 808 RVA: 0x00019970 File Offset: 0x00017B70
        private void _Notify(string rNextToken, int rows)
        {
            ProviderHelpers.LogPageSuccess(this._VConn, rNextToken, rows, this.startTime);
        }

        // Token: 0x06000329 RID: 809 RVA: 0x00019988 File Offset: 0x00017B88
        private void RunFetchLoop()
        {
            try
            {
                // At least one page is loaded. Further pages load only while tokens are queued,
                // including tokens that NotifyError adds from the other thread.
                while (this._IsFirst || this.HasPendingTokens())
                {
                    this.LoadNextPage();
                }
            }
            catch (Exception fexp)
            {
                // A KeyNotFoundException, as matched by StringUtil.ab, goes to lastError unless
                // ThrowsKeyNotFound is set. It is then not reported through GetFetchError, so
                // AsyncBufferedReader sees a normal end. Every other exception goes to
                // _FetchError, which AsyncBufferedReader.HasFailed rethrows.
                if (StringUtil.ab(fexp, typeof(KeyNotFoundException)) && !this._VConn.GetBoolSetting("ThrowsKeyNotFound", false))
                {
                    this.lastError = fexp;
                }
                else
                {
                    this._FetchError = fexp;
                }
            }
            finally
            {
                // MarkFinished runs on every exit from the loop, after success or after a failure.
                this._Buffer.MarkFinished();
            }
        }

        // Token: 0x040002B8 RID: 696
        private bool _IsFirst;

        // Token: 0x040002B9 RID: 697
        private string _CurrentToken;

        // Token: 0x040002BA RID: 698
        private string _NextToken;

        // Token: 0x040002BC RID: 700
        private int _Timeout;

        // Token: 0x040002BD RID: 701
        private PageDownloader _Buffer;

        // Token: 0x040002BE RID: 702
        private ProviderConnection _VConn;

        // Token: 0x040002BF RID: 703
        private SQLQuery _SQL;

        // Token: 0x040002C0 RID: 704
        private Exception _FetchError;

        // Token: 0x040002C1 RID: 705
        private Thread _Thread;

        // Token: 0x040002C2 RID: 706
        private string[] _Columns;

        // Token: 0x040002C3 RID: 707
        private static readonly string _AffectRows = "AffectRows";
    }
}
