// PendingChangeSet hears a listener's row (IOperationListener.ProcessEntry, IStreamContext.ML) as the rows it keeps
// for its caller: queued by Enqueue, as PageResultSink queues a script run's rows.
namespace ODataProvider {
    internal partial class PendingChangeSet { void IOperationListener.ProcessEntry(DataRow2 row) { Enqueue(row); } }
}
