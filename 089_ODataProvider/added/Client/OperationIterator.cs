// PagedSelectOperation's iterator; its twin is 090's SelectOperation
// (Context.Iterate, then SetQueueSize(PageSize * 5), SetOverflowPolicy(1), SetTimeout(Timeout), HasNext/Next):
// ContinuationOperation is an inner operation that pages through an iterator when J says so (no operation of 089
// declares it, so ODataTableReader, the inner operation here, runs without one); IStreamContext.LG(operation, input)
// is Iterate, its DisposableHandle's Dk/Dp/DD the queue size, overflow policy and timeout, pz HasNext, Da Next and Dr
// its release (ResourceHolder). The stream context hands an operation's rows back whole (LV), so the iterator holds
// them read at the first pz: there is no producer whose queue the three settings would bound.
namespace ODataProvider {
    internal interface ContinuationOperation {
        bool J(IStreamContext context);
    }

    internal partial interface DisposableHandle {
        void Dk(int queueSize);

        void Dp(int overflowPolicy);

        void DD(int timeoutSeconds);

        bool pz();

        DataRow2 Da();
    }

    internal partial interface IStreamContext {
        DisposableHandle LG(CommandBase operation, DataRow2 input) { return new OperationIterator(this, operation, input); }
    }

    internal sealed class OperationIterator : DisposableHandle {
        private readonly IStreamContext context;
        private readonly CommandBase operation;
        private readonly DataRow2 input;
        private DataRow2[] rows;
        private int next;

        public OperationIterator(IStreamContext context, CommandBase operation, DataRow2 input) {
            this.context = context;
            this.operation = operation;
            this.input = input;
        }

        public void Dk(int queueSize) { }

        public void Dp(int overflowPolicy) { }

        public void DD(int timeoutSeconds) { }

        public bool pz() {
            if (rows == null) {
                rows = context.LV(operation, input);
            }
            return next < rows.Length;
        }

        public DataRow2 Da() {
            return pz() ? rows[next++] : null;
        }

        public void Dr() {
            rows = new DataRow2[0];
            next = 0;
        }
    }
}
