// The engine's IDataStatement also carries the flag that runs a statement apart from the request's thread,
// which 089's later form of the interface dropped: WrappedDataStatement (given the word partial) forwards it to
// the statement it wraps, as it forwards the connection, time-out and pass-through.
namespace ODataProvider {
    internal sealed partial class WrappedDataStatement {
        public bool GetDisableThreading() {
            return inner.GetDisableThreading();
        }

        public void SetDisableThreading(bool disableThreading) {
            inner.SetDisableThreading(disableThreading);
        }
    }
}
