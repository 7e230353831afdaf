// Copy of PageProvider and ProviderException of src/mscoree.d.dll.cs: PageProvider is the base of the page providers of the data access chain (SyncPageProvider,
// ThreadedPageProvider, AsyncPageFetcher): that file stays out (its encryptors name KeyProvider, which no part holds and
// whose format no caller or twin tells). The copy goes when mscoree.d.dll.cs builds.
namespace OAuthClient {
    using System;

    internal class ProviderException : MelmeTro.MIRORELException {
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">A detail message for this exception.</param>
        public ProviderException(string message) : 
                base("", message) {
        }
    }

    /// <summary>
    /// 这一类实现了可页的基本接口。
    /// </summary>
    internal abstract class PageProvider : PageProvider2, IPageRequest, ITextSink {
        
        protected internal DataAccessBase2 requestSettings;
        
        /// <summary>
        /// 连接。
        /// </summary>
        protected internal IConnection provider;
        
        protected internal HeaderCollection parameters;
        
        /// <summary>
        /// 上下文。
        /// </summary>
        protected internal MelmeTro.MIRORELContext context;
        
        protected internal object state;
        
        /// <summary>
        /// 语句。
        /// </summary>
        protected internal EvdeFen.Sql.IDataStatement statement;
        
        /// <summary>
        /// 查询。
        /// </summary>
        protected internal EvdeFen.Sql.SQLQuery query;
        
        /// <summary>
        /// 模式类型
        /// </summary>
        protected internal int pageMode;
        
        protected internal int pageSize2;
        
        protected internal long createdTicks;
        
        /// <summary>
        /// 开始时间。
        /// </summary>
        protected internal long startTime2;
        
        /// <summary>
        /// 最后一次错误。
        /// </summary>
        protected internal System.Exception lastError2;
        
        /// <summary>
        /// 是否已完成。
        /// </summary>
        protected internal bool done;
        
        /// <summary>
        /// 当前页。
        /// </summary>
        protected internal ItemList<MelmeTro.MIRORELItem> cachedPage;
        
        /// <summary>
        /// 元数据的当前页面。
        /// </summary>
        protected internal ItemList<MelmeTro.MIRORELItem> schemaRows;
        
        /// <summary>
        /// 模式映射。
        /// </summary>
        protected internal OAuthClient.ColumnInfoCollection schemaResult;
        
        protected internal System.Collections.Generic.Queue<string> messages;
        
        /// <summary>
        /// 检测是否有更多页面。
        /// </summary>
        public abstract bool HasMorePages();
        
        public abstract string GetPageToken();
        
        /// <summary>
        /// 获取下一页的行。
        /// </summary>
        /// <returns>行列表。</returns>
        protected internal abstract ItemList<MelmeTro.MIRORELItem> FetchPage();
        
        public abstract void SinkText(string p0);
        
        /// <summary>
        /// 构造函数。
        /// </summary>
        protected internal PageProvider(DataAccessBase2 requestSettings, IConnection provider, MelmeTro.MIRORELContext context, HeaderCollection parameters, EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, object state, int pageMode) {
            this.requestSettings = requestSettings;
            this.provider = provider;
            this.parameters = parameters;
            this.statement = statement;
            this.query = query;
            this.pageMode = pageMode;
            this.context = context;
            this.state = state;
            this.done = false;
            this.startTime2 = OAuthClient.BufferCopy.V();
            this.messages = new System.Collections.Generic.Queue<string>();
            // Registering the provider in the context makes it reachable under the key
            // "pageprovider" for the lifetime of that context.
            this.context.SetObject("pageprovider", this);
        }
        
        /// <summary>
        /// 访问元数据页面。
        /// </summary>
        /// <returns>
        /// 当前的一页的元数据，如果没有，就什么都没有。
        /// </returns>
        public ItemList<MelmeTro.MIRORELItem> GetSchemaRows() {
            return this.schemaRows;
        }
        
        /// <summary>
        /// 访问方案行映射
        /// </summary>
        /// <returns>
        /// 模式映射，如果没有，则不进行模式映射。
        /// </returns>
        public OAuthClient.ColumnInfoCollection GetSchemaResult() {
            return this.schemaResult;
        }
        
        /// <summary>
        /// 获取当前页面。
        /// </summary>
        /// <returns>当前页。</returns>
        public ItemList<MelmeTro.MIRORELItem> GetPage() {
            // The first page is computed once and cached. ResetPage clears it.
            if ((this.cachedPage != null)) {
                return this.cachedPage;
            }
            ItemList<MelmeTro.MIRORELItem> page = null;
            try {
                // InternalException failures turn into an empty page with the error kept for
                // GetLastError, unless the ThrowsKeyNotFound option is set, in which case they
                // propagate.
                page = this.FetchPage();
            }
            catch (MelmeTro.MIRORELException ex) when (OAuthClient.StringUtil2.Em(ex, typeof(OAuthClient.InternalException))) {
                if (this.provider.bm("ThrowsKeyNotFound", false)) {
                    throw;
                }
                else {
                    page = new ItemList<MelmeTro.MIRORELItem>();
                    this.lastError2 = ex;
                }
            }
            // On later calls after completion, empty pages are skipped while more pages exist.
            // Errors from those fetches are not caught.
            if (this.done) {
                while ((((page == null) 
                            || (page.yC() == 0)) 
                            && this.HasMorePages())) {
                    page = this.FetchPage();
                }
                this.cachedPage = page;
                return this.cachedPage;
            }
            while (!(this.done)) {
                if (OAuthClient.ProviderUtilities.IsStoredProcedureQuery(this.query, this.provider)) {
                    EvdeFen.Sql.SqlTable table = null;
                    if ((this.query.GetQuery().GetStatement() == null)) {
                        table = ((EvdeFen.Sql.SqlTable)(this.query.GetSettings().N("SpName")));
                    }
                    else {
                        table = this.query.GetQuery().GetStatement().GetTable();
                    }
                    if ((table == null)) {
                        table = EvdeFen.Sql.SqlTable.CreateBuilder("DUMMY").Build();
                    }
                    // Schema columns are derived from the stored procedure's metadata only when
                    // the page has no rows marked @isschema.
                    if (this.HasSchemaRows(page)) {
                        this.schemaResult = null;
                    }
                    else {
                        this.schemaResult = this.BuildSchemaColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), page);
                    }
                    // One execution mode caches an empty page and another caches only the first
                    // row. If the page is empty in that second mode, the cache stays null.
                    if (OAuthClient.ExecutionModes.H(this.pageMode)) {
                        this.cachedPage = new ItemList<MelmeTro.MIRORELItem>();
                    }
                    else {
                        if (OAuthClient.ExecutionModes.F(this.pageMode)) {
                            if (((page != null) 
                                        && (page.yC() > 0))) {
                                ItemList<MelmeTro.MIRORELItem> firstRow = new ItemList<MelmeTro.MIRORELItem>();
                                firstRow.Add(page.bf(0));
                                this.cachedPage = firstRow;
                            }
                        }
                        else {
                            this.cachedPage = page;
                        }
                    }
                }
                else {
                    if (this.HasSchemaRows(page)) {
                        bool readingSchema = true;
                        this.schemaRows = new ItemList<MelmeTro.MIRORELItem>();
                        ItemList<MelmeTro.MIRORELItem> dataRows = new ItemList<MelmeTro.MIRORELItem>();
                        for (int idx = 0; (idx < page.yC()); idx = (idx + 1)) {
                            MelmeTro.MIRORELItem item = page.bf(idx);
                            // Rows marked @isschema are collected only until the first data row
                            // that follows at least one schema row. After that, marked rows are
                            // treated as data.
                            if ((readingSchema 
                                        && (item.GetAttr("@isschema") != null))) {
                                this.schemaRows.Add(item);
                            }
                            else {
                                if ((this.schemaRows.yC() > 0)) {
                                    readingSchema = false;
                                }
                                dataRows.Add(item);
                            }
                        }
                        if (OAuthClient.ExecutionModes.H(this.pageMode)) {
                            this.cachedPage = new ItemList<MelmeTro.MIRORELItem>();
                        }
                        else {
                            if (OAuthClient.ExecutionModes.F(this.pageMode)) {
                                if (((dataRows != null) 
                                            && (dataRows.yC() > 0))) {
                                    ItemList<MelmeTro.MIRORELItem> firstRow = new ItemList<MelmeTro.MIRORELItem>();
                                    firstRow.Add(dataRows.bf(0));
                                    this.cachedPage = firstRow;
                                }
                            }
                            else {
                                this.cachedPage = dataRows;
                            }
                        }
                    }
                    else {
                        if (OAuthClient.ExecutionModes.H(this.pageMode)) {
                            this.cachedPage = new ItemList<MelmeTro.MIRORELItem>();
                        }
                        else {
                            if (OAuthClient.ExecutionModes.F(this.pageMode)) {
                                if (((page != null) 
                                            && (page.yC() > 0))) {
                                    ItemList<MelmeTro.MIRORELItem> firstRow = new ItemList<MelmeTro.MIRORELItem>();
                                    firstRow.Add(page.bf(0));
                                    this.cachedPage = firstRow;
                                }
                            }
                            else {
                                this.cachedPage = page;
                            }
                        }
                    }
                }
                // The loop ends on the first non-empty page, or when no pages remain. Empty pages
                // cause the next one to be fetched.
                if (((page != null) 
                            && (page.yC() > 0))) {
                    this.done = true;
                }
                else {
                    if (this.HasMorePages()) {
                        page = this.FetchPage();
                    }
                    else {
                        this.done = true;
                    }
                }
            }
            return this.cachedPage;
        }
        
        protected internal static void RunAndCheck(OAuthClient.IConnection connection, OAuthClient.IRowSource source) {
            OAuthClient.RetryingRequestExecutor executor = new OAuthClient.RetryingRequestExecutor(connection, source);
            executor.GetRowSourceName();
            ItemList<FilterCondition> errors = executor.GetRetryErrors();
            if ((errors.yC() > 0)) {
                // Only the first collected error is thrown, and the rest are discarded.
                throw errors.bf(0);
            }
        }
        
        protected internal ItemList<MelmeTro.MIRORELItem> FetchChecked(OAuthClient.RetryingRequestExecutor executor) {
            ItemList<MelmeTro.MIRORELItem> rows = executor.GetRowSourceItems();
            ItemList<FilterCondition> errors = executor.GetRetryErrors();
            if ((errors.yC() > 0)) {
                throw errors.bf(0);
            }
            return rows;
        }
        
        protected internal static OAuthClient.HeaderCollection CloneParameters(OAuthClient.HeaderCollection source) {
            if ((source == null)) {
                return new OAuthClient.HeaderCollection();
            }
            OAuthClient.HeaderCollection copy = new OAuthClient.HeaderCollection();
            OAuthClient.AttributeEnumerator keys = source.E();
            while (keys.nwb()) {
                object key = keys.nwm();
                // This is a shallow copy. Keys and values are shared with the source, and a null
                // source yields an empty collection.
                copy.t(key, source.k(key));
            }
            return copy;
        }
        
        public virtual void ResetPage() {
            if ((this.cachedPage != null)) {
                this.cachedPage = null;
            }
            // ResetPage also resets any state store that has been registered in the context.
            OAuthClient.StateStore store = ((OAuthClient.StateStore)(this.context.GetObject("statestore")));
            if ((store != null)) {
                store.nmh();
            }
        }
        
        public System.Exception GetLastError() {
            return this.lastError2;
        }
        
        protected internal bool HasSchemaRows(ItemList<MelmeTro.MIRORELItem> rows) {
            if (((rows != null) 
                        && (rows.yC() > 0))) {
                for (int idx = 0; (idx < rows.yC()); idx = (idx + 1)) {
                    MelmeTro.MIRORELItem item = rows.bf(idx);
                    try {
                        // Items whose attribute lookup throws are treated as non-schema rows.
                        if ((item.GetAttr("@isschema") != null)) {
                            return true;
                        }
                    }
                    catch (MelmeTro.MIRORELException ) {
                    }
                }
            }
            return false;
        }
        
        private OAuthClient.ColumnInfoCollection BuildSchemaColumns(string catalog, string schema, string table, ItemList<MelmeTro.MIRORELItem> rows) {
            OAuthClient.ProcedureParameterList procParams = this.provider.q(catalog, schema, table);
            ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
            string catalogName;
            string schemaName;
            int ordinal;
            ItemList<string> names = new ItemList<string>();
            System.Collections.Hashtable keyIndex;
            bool enforceSchema;
            // Output parameters of type 6 come first and keep their declared ordinals. Their names
            // also prevent duplicate columns below.
            if ((procParams.D() > 0)) {
                for (int idx = 0; (idx < procParams.D()); idx = (idx + 1)) {
                    if ((procParams.GetParamTypeAt(idx) == 6)) {
                        catalogName = procParams.GetCatalogNameAt(idx);
                        schemaName = procParams.GetSchemaNameAt(idx);
                        string procedureName = procParams.GetProcedureNameAt(idx);
                        string parameterName = procParams.GetParameterNameAt(idx);
                        int columnSize = procParams.GetColumnSizeAt(idx);
                        int paramOrdinal = procParams.GetOrdinalAt(idx);
                        string dataType = OAuthClient.TimeConstants.nbR(procParams.GetDataTypeAt(idx));
                        columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, procedureName, parameterName, string.Concat(columnSize), paramOrdinal, dataType, false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                        names.Add(parameterName);
                    }
                }
            }
            catalogName = catalog;
            if ((catalogName == null)) {
                catalogName = this.provider.GetCatalogName();
            }
            schemaName = schema;
            if ((schemaName == null)) {
                schemaName = this.provider.GetSchemaName();
            }
            ordinal = 0;
            keyIndex = null;
            enforceSchema = this.provider.bJ(EvdeFen.Sql.DbOptions.EnforceStoredProcedureOutputSchema, false);
            if (enforceSchema) {
                // Enforcing the schema is turned off when the first matching procedure reports
                // WildcardOutput. When enforcement stays on, no columns are derived from the rows.
                enforceSchema = (OAuthClient.StringUtil2.kd(this.provider.GetProcedures(catalogName, schemaName, table)[0].GetExtraInfo("WildcardOutput"), false) == false);
            }
            if ((enforceSchema == false)) {
                if (((rows != null) 
                            && ((rows.yC() > 0) 
                            && ((OAuthClient.ItemWrapper)(object)rows.bf(0)).IsVectorItem()))) {
                    // If the first row is a vector item, its key index defines the columns, and
                    // the keys are sorted before use.
                    keyIndex = ((OAuthClient.ItemWrapper)(object)rows.bf(0)).GetKeyIndex();
                }
                if ((keyIndex != null)) {
                    OAuthClient.HashtableKeyComparer keys = new OAuthClient.HashtableKeyComparer(keyIndex);
                    keys.u();
                    for (int idx = 0; (idx < keys.D()); idx = (idx + 1)) {
                        string keyName = keys.S(idx);
                        if ((this.ContainsName(names, keyName) == false)) {
                            // Derived columns are typed as string with a size of 2000, and their
                            // ordinals count from 0 independently of the parameter ordinals.
                            columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, table, keys.S(idx), "2000", ordinal++, "string", false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                            names.Add(keyName);
                        }
                    }
                }
                else {
                    using (OAuthClient.ItemEnumerator<MelmeTro.MIRORELItem> enumerator = rows.a()) {
                        while (enumerator.MoveNext()) {
                            MelmeTro.MIRORELItem item = enumerator.Current;
                            foreach (string attrName in item.ListAttrs()) {
                                // An attribute with several values becomes a count column "name#"
                                // plus the columns "name#1", "name#2" and so on. Under provider
                                // option D every attribute collapses to a single column.
                                int attrCount = ((keyIndex == null) ? item.GetAttrCount(attrName) : 1);
                                if (this.provider.D()) {
                                    attrCount = ((attrCount > 0) ? 1 : 0);
                                }
                                if ((attrCount > 1)) {
                                    string countName = string.Concat(attrName, "#");
                                    if ((this.ContainsName(names, countName) == false)) {
                                        columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, table, countName, "2000", ordinal++, "string", false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                                        names.Add(countName);
                                    }
                                }
                                for (int valueIndex = 0; (valueIndex < attrCount); valueIndex = (valueIndex + 1)) {
                                    string columnName;
                                    if ((attrCount > 1)) {
                                        columnName = string.Concat(attrName, "#", OAuthClient.StringUtil2.TE((valueIndex + 1)));
                                    }
                                    else {
                                        columnName = attrName;
                                    }
                                    // The paging marker "rows@next" is never exposed as a column.
                                    // Name comparison goes through kC.
                                    if (((OAuthClient.StringUtil2.kC(columnName, "rows@next") == false) 
                                                && (this.ContainsName(names, columnName) == false))) {
                                        columns.Add(OAuthClient.TimeConstants.E(catalogName, schemaName, table, columnName, "2000", ordinal++, "string", false, true, ((string)(null)), "", "", "", false, ((string)(null)), false));
                                        names.Add(columnName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return new OAuthClient.ColumnInfoCollection(columns.l(typeof(EvdeFen.Sql.ColumnInfo)));
        }
        
        private bool ContainsName(ItemList<string> names, string name) {
            using (OAuthClient.ItemEnumerator<string> enumerator = names.a()) {
                while (enumerator.MoveNext()) {
                    if (OAuthClient.StringUtil2.kC(enumerator.Current, name)) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
