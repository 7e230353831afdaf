// The bases of PagedResultSet.cs's RetryInvokerProvider: a provider of an invoker
// over a data access (a) and its connection (iwc), whose CreateInvoker sets the invoker (s), and the
// invoker that calls a delegate (InvokeWithRetry). No other file names them.
using System;

namespace ODataProvider {
    internal abstract class InvokerProviderBase {
        protected internal EvdeFen.Sql.IDataAccess a;
        protected internal EvdeFen.Sql.IDataConnection iwc;
        protected internal InvokerBase s;

        public abstract void CreateInvoker();
    }

    internal abstract class InvokerBase {
        public abstract object InvokeWithRetry(Delegate b, object[] a);
    }
}
