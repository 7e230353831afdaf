/*
 * Starts a paged operation through an item iterator while limiting how many run at once per user
 * connection and query. Two static, lock-guarded maps hold the shared state: a Semaphore per
 * "userConnection:queryId" key, sized by MaxThreads, and an IteratorSlotTable per user connection
 * whose slot index goes into the options under "iterator@key". GetRowSourceName waits on the
 * semaphore and takes a slot, and GetRowSourceItems drains the iterator and gives both back. The
 * static release methods drop semaphores and reset or free slots for a whole connection or for one
 * query.
 */
using System;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;
namespace OAuthClient
{
    internal sealed class PagedIteratorRequest : RequestBase2
    {
        private static VariableDictionary<string, IteratorSlotTable> slotTables = new VariableDictionary<string, IteratorSlotTable>();
        private static VariableDictionary<string, Semaphore> semaphores = new VariableDictionary<string, Semaphore>();
        private ICompilable feed;
        private ItemIterator iterator;
        private string queryId;
        private int iteratorKey;
        private Semaphore semaphore;
        /// <summary>
        /// A null query gives an empty queryId, so all such requests on a user connection u1 share
        /// the semaphore key "u1:".
        /// </summary>
        public PagedIteratorRequest(MetadataSource owner, MIRORELContext context, object requestKey, HeaderCollection requestOptions, SQLQuery query, ICompilable feed) : base(owner, context, requestKey, requestOptions)
        {
            this.feed = feed;
            if (query != null)
            {
                this.queryId = query.GetQueryId();
                return;
            }
            this.queryId = "";
        }
        public override void GetRowSourceName()
        {
            // The slot is taken before the request starts and released in GetRowSourceItems, or here
            // when the start fails, so each run that starts must be followed by a fetch or the slot
            // and a semaphore count stay held.
            this.iteratorKey = PagedIteratorRequest.AcquireIterator((IDataConnection)this.dataConnection, this.queryId, out this.semaphore);
            OperationDefinition operation = null;
            HeaderCollection options = null;
            try
            {
                if (this.requestKey is string)
                {
                    operation = this.owner.W((string)this.requestKey);
                }
                if (operation != null || this.requestKey is MIRORELOperation)
                {
                    options = this.requestOptions;
                    if (options == null)
                    {
                        options = new HeaderCollection();
                    }
                    // The slot index is put into options only when an operation is found. When
                    // requestOptions is null, a fresh collection is used for this call and
                    // requestOptions itself stays null.
                    options.t("iterator@key", this.iteratorKey.ToString());
                }
                if (this.requestKey is MIRORELOperation)
                {
                    this.iterator = this.owner.E(this.context, (MIRORELOperation)this.requestKey, options, this.feed);
                }
                else
                {
                    if (operation != null)
                    {
                        this.iterator = this.owner.c(this.context, operation, options, this.feed);
                    }
                }
            }
            catch (Exception)
            {
                PagedIteratorRequest.ReleaseIteratorSlot((IDataConnection)this.dataConnection, this.iteratorKey, this.semaphore);
                throw;
            }
            // The queue size comes from the ParallelPageProviderQueueSize option of the data
            // connection, defaulting to 5000. A key that is neither a resolvable string nor a
            // MIRORELOperation leaves iterator null, and the later fetch returns an empty list.
            if (this.iterator != null)
            {
                this.iterator.SetQueueSize(this.GetDataConnection().GetDbOptionNumber(DbOptions.ParallelPageProviderQueueSize, 5000));
                this.iterator.SetOverflowPolicy(1);
                this.iterator.SetTimeout(-1);
                if (this.feed is PagingPageHandler)
                {
                    this.iterator.SetStateListener((PagingPageHandler)this.feed);
                }
            }
        }
        public override ItemList<MIRORELItem> GetRowSourceItems()
        {
            ItemList<MIRORELItem> items;
            try
            {
                items = new ItemList<MIRORELItem>();
                if (this.iterator != null)
                {
                    // Items are collected until the iterator reports it is finished or TryWait
                    // returns false; whatever was gathered by then is returned.
                    while (!this.iterator.IsFinished())
                    {
                        if (!this.iterator.TryWait(-1))
                        {
                            break;
                        }
                        items.Add(this.iterator.NextItem());
                    }
                }
            }
            finally
            {
                // Runs on every exit, including an exception from the iterator, so each fetch
                // gives back the slot and semaphore count taken by GetRowSourceName.
                PagedIteratorRequest.ReleaseIteratorSlot((IDataConnection)this.dataConnection, this.iteratorKey, this.semaphore);
            }
            return items;
        }
        /// <summary>
        /// Returns the slot indexes that the connection's slot table hands back, which also changes
        /// their state there. An unknown user connection yields an empty list, while the "Unknown
        /// connection" error is thrown when StringUtil2.Tk(userConnection) is true.
        /// </summary>
        public static ItemList<string> GetActiveIteratorKeys(IDataConnection connection)
        {
            string userConnection = connection.GetConnectionProperty("_userconnection");
            if (StringUtil2.Tk(userConnection))
            {
                throw ErrorFactory.Y("CoreException", "Unknown connection: _userconnection is not defined", new object[0]);
            }
            lock (PagedIteratorRequest.slotTables)
            {
                if (PagedIteratorRequest.slotTables.ContainsKey(userConnection))
                {
                    return PagedIteratorRequest.slotTables.N(userConnection).GetActiveKeys();
                }
            }
            return new ItemList<string>();
        }
        /// <summary>
        /// Returns 5 when kW throws a MIRORELException; otherwise it returns whatever kW gives for
        /// the MaxThreads property with 5 as its second argument.
        /// </summary>
        private static int GetMaxThreads(IDataConnection connection)
        {
            int result = 5;
            string connectionProperty = connection.GetConnectionProperty("MaxThreads");
            try
            {
                result = StringUtil2.kW(connectionProperty, 5);
            }
            catch (MIRORELException)
            {
                result = 5;
            }
            return result;
        }
        private static int AcquireIterator(IDataConnection connection, string queryId, out Semaphore semaphore)
        {
            semaphore = null;
            string userConnection = connection.GetConnectionProperty("_userconnection");
            if (StringUtil2.Tk(userConnection))
            {
                throw ErrorFactory.Y("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined", new object[0]);
            }
            // Example: user connection u1 and query q7 share the semaphore under "u1:q7", while
            // the slot table is shared by every query of u1.
            string key = userConnection + ":" + queryId;
            lock (PagedIteratorRequest.semaphores)
            {
                if (!PagedIteratorRequest.semaphores.ContainsKey(key))
                {
                    // The semaphore starts with all MaxThreads counts free, so with the default of
                    // 5 the sixth concurrent request on the same key waits.
                    int num = PagedIteratorRequest.GetMaxThreads(connection);
                    semaphore = new Semaphore(num, num);
                    PagedIteratorRequest.semaphores.S(key, semaphore);
                }
                else
                {
                    semaphore = PagedIteratorRequest.semaphores.N(key);
                }
            }
            IteratorSlotTable slotTable = null;
            lock (PagedIteratorRequest.slotTables)
            {
                if (!PagedIteratorRequest.slotTables.ContainsKey(userConnection))
                {
                    slotTable = new IteratorSlotTable();
                    PagedIteratorRequest.slotTables.S(userConnection, slotTable);
                }
                else
                {
                    slotTable = PagedIteratorRequest.slotTables.N(userConnection);
                }
            }
            // The wait happens outside both locks, so a blocked request does not stop others from
            // finding their semaphore or slot table. After 120000 ms it throws, and the catch
            // below rewraps that timeout error as the failure to acquire.
            try
            {
                if (!semaphore.WaitOne(120000))
                {
                    throw ErrorFactory.Y("mirorel:iterator", "Timeout when acquiring iterator semaphore.", new object[0]);
                }
            }
            catch (Exception inner)
            {
                throw ErrorFactory.q("mirorel:iterator", "Failed to acquire iterator semaphore.", inner, new object[0]);
            }
            // The slot is taken only after the semaphore count is held.
            return slotTable.AcquireSlot();
        }
        /// <summary>
        /// Frees the slot in the table that is current for the user connection, if one exists; a
        /// table that was removed is skipped.
        /// </summary>
        private static void ReleaseIteratorSlot(IDataConnection connection, int slot, Semaphore semaphore)
        {
            string userConnection = connection.GetConnectionProperty("_userconnection");
            lock (PagedIteratorRequest.slotTables)
            {
                if (PagedIteratorRequest.slotTables.ContainsKey(userConnection))
                {
                    PagedIteratorRequest.slotTables.N(userConnection).ReleaseSlot(slot);
                }
            }
            // The semaphore that was acquired is counted back even if it was removed in the
            // meantime, so a newer one under the same key is not over-released.
            if (semaphore != null)
            {
                semaphore.Release(1);
            }
        }
        /// <summary>
        /// Removes every semaphore whose key starts with "&lt;userConnection&gt;:" and resets that
        /// connection's slot table, so the next acquire creates a semaphore with full count. Counts
        /// already taken are not returned here.
        /// </summary>
        public static void ReleaseConnectionIterators(IDataConnection connection)
        {
            string userConnection = connection.GetConnectionProperty("_userconnection");
            lock (PagedIteratorRequest.semaphores)
            {
                AttributeEnumerator keys = PagedIteratorRequest.semaphores.W();
                while (keys.nwb())
                {
                    string key = (string)keys.nwm();
                    if (key.StartsWith(userConnection + ":"))
                    {
                        PagedIteratorRequest.semaphores.r(key);
                    }
                }
            }
            lock (PagedIteratorRequest.slotTables)
            {
                if (userConnection != null && PagedIteratorRequest.slotTables.ContainsKey(userConnection))
                {
                    PagedIteratorRequest.slotTables.N(userConnection).Reset();
                }
            }
        }
        /// <summary>
        /// Drops the semaphore for one query key and moves the connection's reported slots back to
        /// free; slots still in use are left as they are.
        /// </summary>
        public static void ReleaseIterator(IDataConnection connection, string queryId)
        {
            string userConnection = connection.GetConnectionProperty("_userconnection");
            string key = userConnection + ":" + queryId;
            lock (PagedIteratorRequest.semaphores)
            {
                if (PagedIteratorRequest.semaphores.ContainsKey(key))
                {
                    PagedIteratorRequest.semaphores.r(key);
                }
            }
            lock (PagedIteratorRequest.slotTables)
            {
                if (PagedIteratorRequest.slotTables.ContainsKey(userConnection))
                {
                    PagedIteratorRequest.slotTables.N(userConnection).ReleasePendingSlots();
                }
            }
        }
    }
}
