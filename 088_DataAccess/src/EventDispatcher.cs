/*
 * Accepts named events and hands them to one background EventQueueWorker through a shared list
 * that also serves as the lock. Producers append under that lock and start a new worker thread
 * whenever none is alive, since the worker exits after a run of idle rounds. A failure while
 * queuing is reported by raising the ContextBinder.n error event, except when the failing event is
 * that error event itself.
 */
using System;
using System.Threading;

namespace DataAccess {
  internal sealed class EventDispatcher {
    public ContextBinder Context;
    private EventQueueWorker worker;
    private Thread workerThread;
    private readonly ItemList2<QueuedEvent> events = new ItemList2<QueuedEvent>();
    public EventDispatcher(ContextBinder binder) {
      Context = binder;
      this.worker = new EventQueueWorker(binder, events);
    }
    /// <summary>
    /// Only sets the flag, which the worker reads at its next loop check. EventDispatcher never
    /// clears it, so threads started afterwards stop at their first check.
    /// </summary>
    public void StopWorker() {
      lock (events) {
        this.worker.StopRequested = true;
      }
    }
    public void RaiseEvent(string eventName, DataItem data, IPageHandler sender) {
      RaiseEventWithData(eventName, data, sender, null, null);
    }
    public void RaiseEventWithData(string eventName, DataItem data, IPageHandler sender, DataItem parameters, DataItem metadata) {
      EnqueueEvent(eventName, data, sender, parameters, metadata, null);
    }
    public void EnqueueEvent(string eventName, DataItem data, IPageHandler sender, DataItem parameters, DataItem metadata, ITypeResolver callback) {
      if (AttributeKeys.i()) {
        return;
      }
      try {
        // Events with a null or empty name, or with no Context, are dropped silently.
        if (eventName == null || eventName.Length < 1 || Context == null) {
          return;
        }
        QueuedEvent queuedEvent = new QueuedEvent(eventName, data, sender, parameters, metadata, callback);
        lock (events) {
          events.Add(queuedEvent);
          if (workerThread == null || !workerThread.IsAlive) {
            workerThread = new Thread(worker.ProcessQueue);
            workerThread.IsBackground = true;
            workerThread.Start();
          }
          ThreadSync.k(events);
        }
      }
      catch (Exception ex) {
        if (!StringUtil.IsNullOrEmpty(ContextBinder.n) && !eventName.ToLower().Equals(ContextBinder.n.ToLower())) {
          DataItem errorItem = new DataItem();
          errorItem.jN("message", "Exception caused when trying to execute the event " + eventName + ".\n" + ErrorFormatter.a(ex));
          errorItem.jN("script", eventName);
          errorItem.jN("type", "error");
          errorItem.jN("timestamp", ErrorEventTime.Timestamp());
          RaiseEvent(ContextBinder.n, errorItem, sender);
        }
      }
    }
  }
}
