// The registry of named items that a connection (its file store) and a query context (its state
// store) keep; its readable twin is 088's DisposableRegistry: Register
// puts an item under a name, Resolve gives it (null when none), Unregister removes it, Clear releases
// every item (ILifecycle.Initialize, which releases what it holds) and empties the registry; a failing
// release is logged and does not stop the others.
using System;

namespace ODataProvider {
    internal class StateStore : ILifecycleRegistry {
        private readonly KeyValueMap<string, ILifecycle> items = new KeyValueMap<string, ILifecycle>();
        private readonly EvdeFen.Sql.ILogger logger;
        private readonly object syncRoot = new object();

        public StateStore(EvdeFen.Sql.ILogger logger) {
            this.logger = logger;
        }

        public void Register(string name, ILifecycle item) {
            lock (syncRoot) items[name] = item;
        }

        public ILifecycle Resolve(string name) {
            lock (syncRoot) return items.ContainsKey(name) ? items[name] : null;
        }

        public void Unregister(string name) {
            lock (syncRoot) items.Remove(name);
        }

        public void Clear() {
            lock (syncRoot) {
                foreach (ILifecycle item in items.Values) {
                    try {
                        item.Initialize();
                    }
                    catch (Exception ex) {
                        if (logger != null) logger.Log(4, LogModules.General, ex);
                    }
                }
                items.Clear();
            }
        }
    }
}
