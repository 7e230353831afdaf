using EvdeFen.Sql;
using System;

namespace DataAccess
{
    // Token: 0x02000085 RID: 133
    internal sealed class PagedBufferReader : IFullOperationResult, IOperationResult
    {
        // Token: 0x0600026F RID: 623 RVA: 0x000108F0 File Offset: 0x0000EAF0
        public PagedBufferReader(DataAccessBase driver, ProviderConnection vConn, CacheContext rwDriver, ColumnIndex cnx, IDataStatement istmt, SQLQuery sqlQuery, object pageSize, int fetchSize)
        {
            this._VConn = vConn;
            this._Real = new SequentialPageProvider(driver, vConn, rwDriver, cnx, istmt, sqlQuery, pageSize, fetchSize);
            // The buffer holds at most PageBufferMaxPages pages, with 15 when the option is unset.
            this._Buffer = new PageDownloader(vConn.GetIntOption(DbOptions.PageBufferMaxPages, 15), vConn);
            this._IsFirstPage = true;
            // Tracking is turned off on the inner provider because rows reach the caller through
            // the buffer.
            this._Real.DisableTracking();
            this._SQL = sqlQuery;
            this._StartTime = Clock.Y();
            string rTimeout = vConn.GetConnectionProperty("Timeout");
            if (!StringUtil.IsNullOrEmpty(rTimeout))
            {
                // Timeout is in seconds; for example "30" becomes 30000 ms. Zero, a negative value
                // or an unparsable value becomes -1.
                this._Timeout = StringUtil.Kh(rTimeout, -1) * 1000;
                if (this._Timeout <= 0)
                {
                    this._Timeout = -1;
                }
            }
            // Registers the buffer under BufferName so the inner provider can write its pages into
            // it.
            rwDriver.cX(this.BufferName, this._Buffer);
        }

        // Token: 0x06000270 RID: 624 RVA: 0x000109A2 File Offset: 0x0000EBA2
        public ILineReader GetLineReader()
        {
            return this._Page;
        }

        // Token: 0x06000271 RID: 625 RVA: 0x000109AA File Offset: 0x0000EBAA
        public void Complete()
        {
            ProviderHelpers.LogExecutedQuery(this._VConn, this._SQL.GetQuery(), 0, this._TotalRows, this._StartTime);
            this._Real.Complete();
            this._Buffer.ResetLines();
        }

        // Token: 0x06000272 RID: 626 RVA: 0x000109E4 File Offset: 0x0000EBE4
        public bool HasFailed()
        {
            long t = Clock.Y();
            // The first pass always fetches. After that, fetching continues only while the
            // provider reports more pages, until the buffer has lines.
            while (!this._Buffer.HasLines())
            {
                if (!this._IsFirstPage && !this._Real.HasFailed())
                {
                    return false;
                }
                this._IsFirstPage = false;
                this._Real.GetRowsAffected();
            }
            // Returns null when no slice arrives within the timeout, which ends reading.
            this._Page = this._Buffer.GetLineSlice(this._Timeout);
            if (this._Page == null)
            {
                return false;
            }
            // The slice's line count is added to the total that Complete logs.
            this._TotalRows += this._Page.GetCurrentLine();
            this._Notify(this.GetMessage(), this._Page.GetCurrentLine(), t);
            return true;
        }

        // Token: 0x06000273 RID: 627 RVA: 0x00010A7F File Offset: 0x0000EC7F
        public string GetMessage()
        {
            return this._Real.GetMessage();
        }

        // Token: 0x06000274 RID: 628 RVA: 0x00010A8C File Offset: 0x0000EC8C
        public ItemList2<ConnectionProperties2> GetRowsAffected()
        {
            return this._Real.GetRowsAffected();
        }

        // Token: 0x06000275 RID: 629 RVA: 0x00010A99 File Offset: 0x0000EC99
        public ItemList2<ConnectionProperties2> GetOutputRows()
        {
            return this._Real.GetOutputRows();
        }

        // Token: 0x06000276 RID: 630 RVA: 0x00010AA6 File Offset: 0x0000ECA6
        public ColumnInfoCollection GetSource()
        {
            return this._Real.GetSource();
        }

        // Token: 0x06000277 RID: 631 RVA: 0x00010AB3 File Offset: 0x0000ECB3
        public Exception GetException()
        {
            return this._Real.GetException();
        }

        // Token: 0x06000278 RID: 632 RVA: 0x00010AC0 File Offset: 0x0000ECC0
        private void _Notify(string rNextToken, int relapsedRows, long iStartTime)
        {
            ProviderHelpers.LogPageSuccess(this._VConn, rNextToken, relapsedRows, iStartTime);
        }

        // Token: 0x04000203 RID: 515
        public readonly string BufferName = "QueryPageBuffer";

        // Token: 0x04000204 RID: 516
        private bool _IsFirstPage;

        // Token: 0x04000205 RID: 517
        private IBufferedLines _Buffer;

        // Token: 0x04000206 RID: 518
        private SequentialPageProvider _Real;

        // Token: 0x04000207 RID: 519
        private ILineReader _Page;

        // Token: 0x04000208 RID: 520
        private int _Timeout;

        // Token: 0x04000209 RID: 521
        private ProviderConnection _VConn;

        // Token: 0x0400020A RID: 522
        private SQLQuery _SQL;

        // Token: 0x0400020B RID: 523
        private long _StartTime;

        // Token: 0x0400020C RID: 524
        private long _TotalRows;
    }
}
