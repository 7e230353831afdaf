// ViewSession, the lock that the user-defined views file of one path shares among its readers and its writer
// (CloudStorageStore.cs: ViewFile.LockView gives one per normalized path): a reader holds it from W to i (ViewReader.Load),
// the writer from y to g (ViewWriter2.Open to Close, which may run on another thread, so no thread owns it);
// readers share it, the writer holds it alone. The count given first is the number of holders at start (0).
using System.Threading;

namespace ODataProvider {
    internal sealed class ViewSession {
        private readonly object gate = new object();
        private readonly string key;
        private int readers;
        private bool writing;

        public ViewSession(int holders, string key) {
            this.readers = holders;
            this.key = key;
        }

        public void W() {
            lock (gate) {
                while (writing) Monitor.Wait(gate);
                readers++;
            }
        }

        public void i() {
            lock (gate) {
                if (readers > 0) readers--;
                Monitor.PulseAll(gate);
            }
        }

        public void y() {
            lock (gate) {
                while (writing || readers > 0) Monitor.Wait(gate);
                writing = true;
            }
        }

        public void g() {
            lock (gate) {
                writing = false;
                Monitor.PulseAll(gate);
            }
        }
    }
}
