/*
 * Queues rows and marks each one as it is added. Callers can inspect the queue, or take it whole
 * while a new empty list replaces it; count is never reduced.
 */
namespace ODataProvider;

internal partial class PendingChangeSet : IOperationListener {
    private int count;

    private ItemList2<DataRow2> pending = new ItemList2<DataRow2>();

    public void Enqueue(DataRow2 row) {
        ((ODataEntryReader)(object)row).OUz(true);
        pending.Add(row);
        this.count++;
    }

    internal ItemList2<DataRow2> PeekPending() {
        return pending;
    }

    internal ItemList2<DataRow2> TakePending() {
        ItemList2<DataRow2> taken = pending;
        pending = new ItemList2<DataRow2>();
        return taken;
    }
}
