/*
 * Provides the two-step row source used by the request classes and a per-connection table of
 * iterator slots. A request resolves and starts its operation in GetRowSourceName, then collects
 * the produced items in GetRowSourceItems. The data connection is fixed at construction from
 * owner.F(). IteratorSlotTable keeps one state per slot index under its own lock, moving slots
 * between in use, free and reported.
 */
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;
namespace OAuthClient
{
    internal sealed class IteratorSlotTable
    {
        /// <summary>
        /// Slot states: AcquireSlot uses SlotInUse, ReleaseSlot uses SlotFree, GetActiveKeys turns
        /// SlotFree into SlotReported, and ReleasePendingSlots turns SlotReported back into
        /// SlotFree.
        /// </summary>
        private static int SlotInUse = 1;
        private static int SlotReported = 2;
        private static int SlotFree = 3;
        private ItemList<int> slots;
        private object syncRoot = new object();
        public IteratorSlotTable()
        {
            this.slots = new ItemList<int>();
        }
        /// <summary>
        /// Reports the indexes of free slots as strings and marks them reported in the same pass,
        /// so a second call returns only slots freed since the first. Reported slots are not handed
        /// out by AcquireSlot until ReleasePendingSlots frees them again.
        /// </summary>
        public ItemList<string> GetActiveKeys()
        {
            ItemList<string> list = new ItemList<string>();
            object obj;
            Monitor.Enter(obj = this.syncRoot);
            try
            {
                for (int i = 0; i < this.slots.yC(); i++)
                {
                    if (this.slots.bf(i) == IteratorSlotTable.SlotFree)
                    {
                        list.Add(StringUtil2.TE(i));
                        this.slots.j(i, IteratorSlotTable.SlotReported);
                    }
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return list;
        }
        public int AcquireSlot()
        {
            int result;
            object obj;
            Monitor.Enter(obj = this.syncRoot);
            try
            {
                // Reuses the lowest free slot; if none is free, the list grows by one. Example:
                // states [InUse, Reported, Free] yield index 2, and [InUse, Reported] yield a new
                // index 2.
                int num = -1;
                for (int i = 0; i < this.slots.yC(); i++)
                {
                    if (this.slots.bf(i) == IteratorSlotTable.SlotFree)
                    {
                        num = i;
                        break;
                    }
                }
                if (num < 0)
                {
                    this.slots.Add(IteratorSlotTable.SlotInUse);
                    num = this.slots.yC() - 1;
                }
                else
                {
                    this.slots.j(num, IteratorSlotTable.SlotInUse);
                }
                result = num;
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return result;
        }
        public void ReleaseSlot(int slot)
        {
            object obj;
            Monitor.Enter(obj = this.syncRoot);
            try
            {
                // An index outside the current list, such as one kept from before Reset, throws
                // instead of growing the list.
                if (slot < 0 || slot >= this.slots.yC())
                {
                    throw ErrorFactory.Y("MIRORELIterator", "Should not happen.", new object[0]);
                }
                this.slots.j(slot, IteratorSlotTable.SlotFree);
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }
        public void ReleasePendingSlots()
        {
            object obj;
            Monitor.Enter(obj = this.syncRoot);
            try
            {
                for (int i = 0; i < this.slots.yC(); i++)
                {
                    if (this.slots.bf(i) == IteratorSlotTable.SlotReported)
                    {
                        this.slots.j(i, IteratorSlotTable.SlotFree);
                    }
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }
        public void Reset()
        {
            object obj;
            Monitor.Enter(obj = this.syncRoot);
            try
            {
                // Forgets every slot, so the next AcquireSlot starts again at index 0.
                this.slots = new ItemList<int>();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }
    }
    internal abstract class RequestBase2 : IRowSource
    {
        protected internal IConnection dataConnection;
        protected internal MetadataSource owner;
        protected internal MIRORELContext context;
        protected internal object requestKey;
        protected internal HeaderCollection requestOptions;
        public abstract void GetRowSourceName();
        public abstract ItemList<MIRORELItem> GetRowSourceItems();
        protected internal RequestBase2(MetadataSource owner, MIRORELContext context, object requestKey, HeaderCollection requestOptions)
        {
            this.context = context;
            this.requestKey = requestKey;
            this.requestOptions = requestOptions;
            this.owner = owner;
            // Subclasses read dataConnection directly; PagedIteratorRequest casts it to
            // IDataConnection.
            this.dataConnection = this.owner.F();
        }
        public IConnection GetDataConnection()
        {
            return this.dataConnection;
        }
    }
    internal sealed class PageRequest : RequestBase2
    {
        private ICompilable feed;
        private ItemIterator iterator;
        public PageRequest(MetadataSource owner, MIRORELContext context, object requestKey, HeaderCollection requestOptions, ICompilable feed) : base(owner, context, requestKey, requestOptions)
        {
            this.feed = feed;
        }
        /// <summary>
        /// Requires requestKey to be a string, since it is cast without a type check. A name that
        /// resolves to no operation leaves iterator null, and the fetch returns an empty list.
        /// </summary>
        public override void GetRowSourceName()
        {
            OperationDefinition operation = this.owner.W((string)this.requestKey);
            if (operation != null)
            {
                HeaderCollection options = this.requestOptions;
                if (options == null)
                {
                    options = new HeaderCollection();
                }
                // Unlike PagedIteratorRequest, this sets no slot key or queue size and takes no
                // semaphore, so these requests are not limited in number here.
                this.iterator = this.owner.c(this.context, operation, options, this.feed);
            }
            if (this.iterator != null)
            {
                this.iterator.SetOverflowPolicy(1);
                this.iterator.SetTimeout(-1);
                if (this.feed is PagingPageHandler)
                {
                    this.iterator.SetStateListener((PagingPageHandler)this.feed);
                }
            }
        }
        /// <summary>
        /// Blocks through TryWait until the iterator finishes or TryWait returns false, collecting
        /// every item read before that.
        /// </summary>
        public override ItemList<MIRORELItem> GetRowSourceItems()
        {
            ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();
            if (this.iterator != null)
            {
                while (!this.iterator.IsFinished())
                {
                    if (!this.iterator.TryWait(-1))
                    {
                        break;
                    }
                    items.Add(this.iterator.NextItem());
                }
            }
            return items;
        }
    }
}
