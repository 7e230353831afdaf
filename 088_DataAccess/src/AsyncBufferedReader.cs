using System;
using EvdeFen.Sql;

namespace DataAccess
{
    // Token: 0x0200009A RID: 154
    internal sealed class AsyncBufferedReader : IFullOperationResult, IOperationResult
    {
        // Token: 0x060002F6 RID: 758 RVA: 0x00015A50 File Offset: 0x00013C50
        public AsyncBufferedReader(DataAccessBase driver, ProviderConnection vConn, CacheContext rwDriver, ColumnIndex cnx, IDataStatement istmt, SQLQuery sqlQuery, object pageSize, int fetchSize)
        {
            this._VConn = vConn;
            this._Loader = new AsyncPageFetcher(driver, vConn, rwDriver, cnx, istmt, sqlQuery, pageSize, fetchSize);
            this._Buffer = this._Loader.GetPageBuffer();
            this._SQL = sqlQuery;
            this._Timeout = StringUtil.Kh(vConn.GetConnectionProperty("Timeout"), -1) * 1000;
            this._Timeout = ((this._Timeout <= 0) ? -1 : this._Timeout);
        }

        // Token: 0x060002F7 RID: 759 RVA: 0x00015AD6 File Offset: 0x00013CD6
        public void Complete()
        {
            ProviderHelpers.LogExecutedQuery(this._VConn, this._SQL.GetQuery(), 0, this._TotalRows, this._StartTime);
            this._Buffer.ResetLines();
            this._Loader.Complete();
        }

        // Token: 0x060002F8 RID: 760 RVA: 0x00007437 File Offset: 0x00005637
        public ILineReader GetLineReader()
        {
            return this._Page;
        }

        // Token: 0x060002F9 RID: 761 RVA: 0x00015B10 File Offset: 0x00013D10
        public bool HasFailed()
        {
            long t = Clock.Y();
            // The first call records the start time and starts the background fetch; later calls
            // only read pages.
            if (this._StartTime == 0L)
            {
                this._StartTime = t;
                this._Loader.StartFetching();
            }
            // Blocks up to _Timeout ms, or without limit at -1, until a page is ready or the
            // buffer is finished.
            this._Page = this._Buffer.GetLineSlice(this._Timeout);
            if (this._Page != null)
            {
                string loadTime = this._Loader.GetMessage();
                this._TotalRows += this._Page.GetCurrentLine();
                this._Notify(loadTime, this._Page.GetCurrentLine(), t);
            }
            else
            {
                // A null page together with a stored fetch error means the fetch failed rather
                // than ended, so the error is rethrown on the caller's thread.
                Exception fexp = this._Loader.GetFetchError();
                if (fexp != null)
                {
                    throw new ProviderException("AsyncBufferPageProvider", StringUtil.sw(fexp), fexp);
                }
            }
            return this._Page != null;
        }

        // Token: 0x060002FA RID: 762 RVA: 0x000073AD File Offset: 0x000055AD
        public string GetMessage()
        {
            return this._Loader.GetMessage();
        }

        // Token: 0x060002FB RID: 763 RVA: 0x0000736C File Offset: 0x0000556C
        public ItemList2<ConnectionProperties2> GetRowsAffected()
        {
            throw new ProviderException("", ErrorFactory.a("Feature is not supported.", new object[0]));
        }

        // Token: 0x060002FC RID: 764 RVA: 0x00014C26 File Offset: 0x00012E26
        public ItemList2<ConnectionProperties2> GetOutputRows()
        {
            return this._Loader.GetOutputRows();
        }

        // Token: 0x060002FD RID: 765 RVA: 0x00014B30 File Offset: 0x00012D30
        public ColumnInfoCollection GetSource()
        {
            return this._Loader.GetSource();
        }

        // Token: 0x060002FE RID: 766 RVA: 0x0000741D File Offset: 0x0000561D
        public Exception GetException()
        {
            return this._Loader.GetException();
        }

        // Token: 0x060002FF RID: 767 RVA: 0x00015BF0 File Offset: 0x00013DF0
        private void _Notify(string rPageToken, int relapsedRows, long iStartTime)
        {
            ProviderHelpers.LogPageSuccess(this._VConn, rPageToken, relapsedRows, iStartTime);
        }

        private AsyncPageFetcher _Loader;

        private PageDownloader _Buffer;

        private ILineReader _Page;

        private ProviderConnection _VConn;

        private SQLQuery _SQL;

        private int _Timeout;

        private long _StartTime;

        private long _TotalRows;
    }
}
