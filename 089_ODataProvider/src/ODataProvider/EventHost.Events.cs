// The run of a queued event by the script host (EventQueue, EventWorker), whose readable twins are 087's
// EventQueue/EventDispatcher (rb0.cs), and the part of 087's RequestHost, RequestContext and OperationContext that
// they call (GetConfiguration, CreateRequest, ExecuteNamed, RunEvent) under the names EventWorker calls.
using System;
using System.IO;
using System.Threading;

namespace ODataProvider {
    internal sealed partial class EventHost {
        /// <summary>jve: the name of the event that an event's failure is raised as (EventQueue.Enqueue, EventWorker.Dispatch),
        /// 087's RequestHost.legacyMode at the same places: "" and set by nothing, so no error event is raised.</summary>
        public static string jve = "";

        /// <summary>N: the host's resolver of operations (EventWorker waits while it is none), 087's RequestHost.GetConfiguration;
        /// the driver's engine resolves them with TypeResolver (EntityProvider.CreateKnownOperations).</summary>
        public EventCallback N() {
            return TypeResolver.GetInstance();
        }

        /// <summary>v: a new request of the host (EventWorker.Dispatch: no sink, no payloads, mode 8), 087's RequestHost.CreateRequest,
        /// which in mode 8 sets no web-host values: a SourceHost over a new run (087's OperationContext over a RequestContext), as
        /// StandardProvider.CreateConnection makes one; the run resolves operations by TypeResolver (OperationHandle), and holds no payload.</summary>
        public SourceHost v(IPageLimiter callback, Stream inPayload, Stream outPayload, EventCallback knownOperations, int mode) {
            return new SourceHost(new RequestContext(callback));
        }
    }

    internal partial class SourceHost {
        /// <summary>rp: the run of a queued event (EventWorker.Dispatch), 087's OperationContext.RunEvent: the named operation with
        /// the event's data as input, its listener as the sink and the two other items as output and data.</summary>
        public void rp(string name, ODataEntryReader input, IOperationListener listener, ODataEntryReader output, ODataEntryReader data) {
            context.ExecuteNamed(name, input == null ? null : input.K(), listener == null ? null : new ListenerSink(listener),
                output == null ? null : output.K(), data == null ? null : data.K());
        }

        /// <summary>The rows of a run handed to an operation listener (087's CacheTagHandler over a FeedSink): a row over a copy of each.</summary>
        private sealed class ListenerSink : IPageLimiter {
            private readonly IOperationListener listener;

            public ListenerSink(IOperationListener listener) { this.listener = listener; }

            public void EmitItem(RequestContext context, ODataEntryDocument item) {
                listener.ProcessEntry(new ODataEntryReader(item.Duplicate()));
            }
        }
    }

    internal sealed partial class RequestContext {
        /// <summary>The run of an operation or script by name on items (SourceHost.rp), 087's RequestContext.ExecuteNamed: the given
        /// items and sink pushed for the length of the run as ExecuteCallable pushes them, the name resolved and run by OperationHandle.</summary>
        public void ExecuteNamed(string name, ODataEntryDocument input, IPageLimiter callback, ODataEntryDocument output, ODataEntryDocument item) {
            if (input != null) inputs.Add(input);
            if (output != null) outputs.Add(output);
            if (item != null) data.Add(item);
            if (callback != null) callbacks.Add(callback);
            try {
                new OperationHandle(name).nV(this, true);
            }
            finally {
                if (input != null) inputs.RemoveAt(inputs.Count - 1);
                if (output != null) outputs.RemoveAt(outputs.Count - 1);
                if (item != null) data.RemoveAt(data.Count - 1);
                if (callback != null) callbacks.RemoveAt(callbacks.Count - 1);
            }
        }
    }

    internal static partial class KeyFactory {
        /// <summary>f: whether the host runs in legacy mode, where events are not queued (EventQueue.Enqueue), 087's
        /// MirorelUtils.IsLegacyMode: never.</summary>
        public static bool f() { return false; }
    }

    internal static partial class DictionaryHelper {
        /// <summary>A(lock): wakes the threads waiting on the queue (EventQueue.Enqueue, EventWorker), 087's DictionaryAccess.NotifyAll.</summary>
        public static void A(object monitor) { Monitor.PulseAll(monitor); }

        /// <summary>A(lock, ms): waits on the queue at most that long (EventWorker.ProcessQueue), 087's DictionaryAccess.Wait.</summary>
        public static void A(object monitor, int milliseconds) { Monitor.Wait(monitor, milliseconds); }
    }

    internal static class TimeUtil {
        /// <summary>W: the timestamp of an error event (EventQueue, EventWorker), 087's ErrorLogger.Timestamp: local time to milliseconds.</summary>
        public static string W() { return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff"); }
    }
}
