// The lock of a cache table that REPLICATE takes before it copies into it (ReplicateStatementExecutor's
// AcquireTableLock/ReleaseTableLock), whose readable twin is 087's first-commit NamedLock, MonitorNamedLock
// and ReplicateBusyException, under the names its caller uses: TableLock.N(name, kind) (Create: kind 0 a lock within
// the process, 1 not implemented, any other none), OUO(timeout) (Wait: the first waiter on a free name passes at once,
// a later one waits until the name is freed or the time is out, and goes on either way), OVp() (Pulse: the name is
// freed and one waiter woken), ReplicateBusyException (a wait that was interrupted, the cache table being locked).
using System;
using System.Collections.Generic;
using System.Threading;

namespace ODataProvider {
    internal abstract class TableLock {
        public static TableLock N(string name, int kind) {
            if (kind == 0) {
                return new MonitorTableLock(name);
            }
            if (kind != 1) {
                return null;
            }
            throw new ConnectorException("NotImplemented", "This feature is not yet implemented.");
        }

        public abstract void OUO(int timeout);

        public abstract void OVp();
    }

    internal sealed class MonitorTableLock : TableLock {
        private sealed class LockState {
            /// <summary>Signaled at first, so the first wait on a new name passes at once.</summary>
            public bool signaled = true;
        }

        private static readonly object syncRoot = new object();

        private static readonly Dictionary<string, LockState> states = new Dictionary<string, LockState>();

        private readonly string name;

        public MonitorTableLock(string name) {
            this.name = name;
        }

        public override void OUO(int timeout) {
            LockState state;
            lock (syncRoot) {
                if (!states.TryGetValue(name, out state)) {
                    state = new LockState();
                    states[name] = state;
                }
                if (state.signaled) {
                    state.signaled = false;
                    return;
                }
            }
            lock (state) {
                try {
                    Monitor.Wait(state, timeout);
                } catch (Exception) {
                    throw new ReplicateBusyException("Replicate is busy.");
                }
            }
        }

        public override void OVp() {
            lock (syncRoot) {
                LockState state;
                if (states.TryGetValue(name, out state)) {
                    state.signaled = true;
                    lock (state) {
                        Monitor.Pulse(state);
                    }
                }
            }
        }
    }

    internal class ReplicateBusyException : Exception {
        public ReplicateBusyException(string message) : base(message) {
        }
    }
}
