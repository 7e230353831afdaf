using EvdeFen.Sql;
using System;

namespace DataAccess
{
    // Token: 0x0200008D RID: 141
    internal sealed class QueryModeOptions
    {
        public QueryModeOptions(int mode)
        {
            // _Initial is kept so that ResolveMode can restore _Mode after each call.
            this._Mode = this._Initial = mode;
        }

        // Token: 0x0600028D RID: 653 RVA: 0x00010F14 File Offset: 0x0000F114
        protected internal QueryModeOptions() : this(QueryModeOptions.None)
        {
        }

        // Token: 0x0600028E RID: 654 RVA: 0x00010F24 File Offset: 0x0000F124
        public int ResolveMode(IDataConnection conn, SQLQuery rSQLQuery)
        {
            StatementType type = rSQLQuery.GetQuery().GetStatementType();
            int rEnabledOption = this._Mode;
            if (this._Mode == QueryModeOptions.Auto)
            {
                // Auto keeps threaded mode only when MaxThreads is above 1 (default 5), there is
                // no test file, and the statement is SELECT or GETDELETED. Otherwise the flags are
                // cleared.
                if (!(QueryModeOptions.ParseIntSetting(conn.GetConnectionProperty("MaxThreads"), 5) > 1 && !ProviderHelpers.HasTestFile(conn) && (type == StatementType.SELECT || type == StatementType.GETDELETED)))
                {
                    rEnabledOption &= QueryModeOptions.None;
                }
            }
            if (conn is ProviderConnection && ((ProviderConnection)conn).GetDbOptionFlag(DbOptions.ClientPagingMode))
            {
                SqlQueryStatement sqlSelect = rSQLQuery.GetQuery().GetSelect();
                // Client paging is added only for a SELECT with no positive OFFSET.
                if (sqlSelect != null && sqlSelect.GetOffset() <= 0)
                {
                    rEnabledOption |= QueryModeOptions.ClientPaging;
                }
            }
            // The result is built in a local variable, and _Mode is reset so that shared instances
            // such as AutoMode behave the same on every call.
            this._Mode = this._Initial;
            return rEnabledOption;
        }

        // Token: 0x0600028F RID: 655 RVA: 0x00010F98 File Offset: 0x0000F198
        protected internal static int ParseIntSetting(string rEntity, int rDefault)
        {
            // An unparsable value falls back to rDefault.
            try
            {
                return StringUtil.Kh(rEntity, rDefault);
            }
            catch (Exception)
            {
            }
            return rDefault;
        }

        private int _Initial;

        private int _Mode;

        // Token: 0x04000219 RID: 537
        public static int None = 0;

        // Token: 0x0400021A RID: 538
        public static int Auto = 1;

        // Token: 0x0400021B RID: 539
        public static int Sequential = 2;

        // Token: 0x0400021C RID: 540
        public static int ClientPaging = 4;

        // Token: 0x0400021D RID: 541
        public static int Pipelined = 8;

        // Token: 0x0400021E RID: 542
        public static QueryModeOptions AutoMode = new QueryModeOptions(QueryModeOptions.Auto);

        // Token: 0x0400021F RID: 543
        public static QueryModeOptions NoneMode = new QueryModeOptions(QueryModeOptions.None);

        // Token: 0x04000220 RID: 544
        public static QueryModeOptions SequentialMode = new QueryModeOptions(QueryModeOptions.Sequential);

        // Token: 0x04000221 RID: 545
        public static QueryModeOptions PipelinedMode = new QueryModeOptions(QueryModeOptions.Pipelined);
    }
}
