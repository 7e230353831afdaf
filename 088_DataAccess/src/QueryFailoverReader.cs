using EvdeFen.Sql;
using System;

namespace DataAccess
{
    // Token: 0x02000051 RID: 81
    internal sealed class QueryFailoverReader : IOperationResult, IKeyTracked, IErrorNotifier
    {
        // Token: 0x06000171 RID: 369 RVA: 0x0000A990 File Offset: 0x00008B90
        public QueryFailoverReader(DataAccessBase driver, IDataStatement istmt, SQLQuery[] queryArray, QueryParameterCollection paramCol, int fetchSize, int maxRows, string commandArgs, ColumnIndex cx)
        {
            // Starts on the first query of the array; HasFailed moves to later ones only when the
            // current result yields nothing more.
            this._QueryOffset = 0;
            this._Command = commandArgs;
            this._Stmt = istmt;
            this._QueryArray = queryArray;
            this._Driver = driver;
            this._FetchSize = fetchSize;
            this._MaxRows = maxRows;
            this._Cx = cx;
            this._ParamCol = paramCol;
            // The array must hold at least one query, because the first result is created here at
            // once.
            this._Real = this._Driver.CreateSlicedResult(istmt, this._QueryArray[this._QueryOffset], this._ParamCol, this._FetchSize, this._MaxRows, this._Command, this._Cx);
        }

        // Token: 0x06000172 RID: 370 RVA: 0x0000AA30 File Offset: 0x00008C30
        public ItemList2<ConnectionProperties2> GetRowsAffected()
        {
            ItemList2<ConnectionProperties2> record;
            try
            {
                record = this._Real.GetRowsAffected();
            }
            catch (ProviderException ex)
            {
                // Only a KeyNotFoundException is absorbed, and only while ThrowsKeyNotFound is
                // off; any other provider error is rethrown unchanged.
                if (!StringUtil.ab(ex, typeof(KeyNotFoundException)) || this._Driver.connection.GetBoolSetting("ThrowsKeyNotFound", false))
                {
                    throw;
                }
                // A missing key on the current query moves on to the next alternative, if one
                // exists, and retries there.
                if (this.HasFailed())
                {
                    record = this.GetRowsAffected();
                }
                else
                {
                    // With no alternative left, a missing key reads as an empty result instead of
                    // an error.
                    record = new ItemList2<ConnectionProperties2>();
                }
            }
            // An empty or null batch also moves to the next query, so the caller gets the first
            // non-empty result or the last query's result.
            while ((record == null || record.tG() == 0) && this.HasFailed())
            {
                record = this._Real.GetRowsAffected();
            }
            return record;
        }

        // Token: 0x06000173 RID: 371 RVA: 0x0000AABC File Offset: 0x00008CBC
        public string GetMessage()
        {
            return this._Real.GetMessage();
        }

        // Token: 0x06000174 RID: 372 RVA: 0x0000AAC9 File Offset: 0x00008CC9
        public ItemList2<ConnectionProperties2> GetOutputRows()
        {
            return this._Real.GetOutputRows();
        }

        // Token: 0x06000175 RID: 373 RVA: 0x0000AAD6 File Offset: 0x00008CD6
        public ColumnInfoCollection GetSource()
        {
            return this._Real.GetSource();
        }

        // Token: 0x06000176 RID: 374 RVA: 0x0000AAE4 File Offset: 0x00008CE4
        public bool HasFailed()
        {
            // HasFailed returns true while rows remain. When the current result is used up, it
            // switches to the next query and returns true so the caller reads again.
            if (this._Real.HasFailed())
            {
                return true;
            }
            // The last query is reached, so no failover is left.
            if (this._QueryOffset + 1 >= this._QueryArray.Length)
            {
                return false;
            }
            this._QueryOffset++;
            SQLQuery rQuery = this._QueryArray[this._QueryOffset];
            // The old result is completed before it is replaced, so its resources are not left
            // open.
            this._Real.Complete();
            this._Real = this._Driver.CreateSlicedResult(this._Stmt, rQuery, this._ParamCol, this._FetchSize, this._MaxRows, this._Command, this._Cx);
            return true;
        }

        // Token: 0x06000177 RID: 375 RVA: 0x0000AB71 File Offset: 0x00008D71
        public void Complete()
        {
            this._Real.Complete();
        }

        // Token: 0x06000178 RID: 376 RVA: 0x0000AB7E File Offset: 0x00008D7E
        public void NotifyError(string rNextToken)
        {
            // Only the two paging kinds accept tokens; any other result ignores them.
            if (this._Real is PageProvider)
            {
                ((PageProvider)this._Real).NotifyError(rNextToken);
                return;
            }
            if (this._Real is ClientPagingCursor)
            {
                ((ClientPagingCursor)this._Real).NotifyError(rNextToken);
            }
        }

        // Token: 0x06000179 RID: 377 RVA: 0x0000ABBC File Offset: 0x00008DBC
        public Exception GetException()
        {
            return this._Real.GetException();
        }

        // Token: 0x040000FA RID: 250
        private int _QueryOffset;

        // Token: 0x040000FB RID: 251
        private IDataStatement _Stmt;

        // Token: 0x040000FC RID: 252
        private SQLQuery[] _QueryArray;

        // Token: 0x040000FD RID: 253
        private IOperationResult _Real;

        // Token: 0x040000FE RID: 254
        private DataAccessBase _Driver;

        // Token: 0x040000FF RID: 255
        private QueryParameterCollection _ParamCol;

        // Token: 0x04000100 RID: 256
        private int _FetchSize;

        // Token: 0x04000101 RID: 257
        private int _MaxRows;

        // Token: 0x04000102 RID: 258
        private string _Command;

        // Token: 0x04000103 RID: 259
        private ColumnIndex _Cx;
    }
}
