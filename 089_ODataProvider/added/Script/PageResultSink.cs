// The sink of a script run's rows (IPageLimiter, 087's IFeedBase: each row the run gives out is handed to it with
// the run; EmitItem is the name of 089's CallKeyword, one of its implementers) and PageResultSink, the sink that
// keeps them for the caller in a PendingChangeSet, like its readable twin, 087's ItemCollector with a FeedSink:
// when the run's rows are read only (I.G) the row is copied and the original emptied for the run to fill again,
// and the row goes to the set as the driver's row over the item (ODataEntryReader). 087's collector
// also hands the run's meta item to the result of the operation named by "_opname"; that item is the
// interpreter's and waits on it.
namespace ODataProvider {
    internal partial interface IPageLimiter {
        void EmitItem(RequestContext context, ODataEntryDocument item);
    }

    internal sealed class PageResultSink : IPageLimiter {
        private readonly PendingChangeSet pending;

        public PageResultSink(PendingChangeSet pending) {
            this.pending = pending;
        }

        public void EmitItem(RequestContext context, ODataEntryDocument item) {
            ODataEntryDocument row = item;
            if (context.I.G) {
                row = item.Duplicate();
                item.OUk("*");
            }
            pending.Enqueue(new ODataEntryReader(row));
        }
    }
}
