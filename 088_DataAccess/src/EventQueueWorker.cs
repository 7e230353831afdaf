/*
 * Drains the shared event queue on a background thread, delivering one event at a time in arrival
 * order. Each round takes the head item under the queue lock and delivers it after the lock is
 * released, so producers are not blocked while a handler runs. Failed deliveries become error
 * events placed back on the same queue.
 */
using System;
using System.Threading;

namespace DataAccess {
  internal sealed class EventQueueWorker {
    private ContextBinder binder;
    private ItemList2<QueuedEvent> queue;
    public bool StopRequested;
    public EventQueueWorker(ContextBinder contextBinder, ItemList2<QueuedEvent> eventQueue) {
      binder = contextBinder;
      queue = eventQueue;
    }
    public void ProcessQueue() {
      int idleCount = 0;
      // The thread ends on StopRequested or after 20 empty checks in a row, and each delivered
      // event resets the count to 0. Rounds spent sleeping because binder.C() is null or
      // ExecutionFlags.V(55) is false do not count as idle.
      while (!StopRequested && idleCount < 20) {
        QueuedEvent queuedEvent = null;
        if (binder.C() == null || !ExecutionFlags.V(55)) {
          try {
            Thread.Sleep(500);
          }
          catch (Exception) {
            // An exception from Sleep ends the thread.
            break;
          }
        }
        else {
          lock (queue) {
            if (queue.tG() > 0) {
              queuedEvent = queue.yG(0);
              queue.i(0);
            }
            else {
              idleCount++;
              ThreadSync.Y(queue, 100);
            }
            ThreadSync.k(queue);
          }
          if (queuedEvent != null) {
            idleCount = 0;
            Deliver(queuedEvent);
          }
        }
      }
    }
    public void Deliver(QueuedEvent queuedEvent) {
      try {
        binder.o((RowCollectorListener) null, (StreamWrapper) null, (StreamWrapper) null, queuedEvent.Callback, 8).NP(queuedEvent.EventName, queuedEvent.Data == null ? null : new MirorelItemView(queuedEvent.Data), queuedEvent.Sender, queuedEvent.Parameters == null ? null : new MirorelItemView(queuedEvent.Parameters), queuedEvent.Metadata == null ? null : new MirorelItemView(queuedEvent.Metadata));
      }
      catch (Exception ex) {
        if (!StringUtil.IsNullOrEmpty(ContextBinder.n) && !queuedEvent.EventName.ToLower().Equals(ContextBinder.n.ToLower())) {
          DataItem errorItem = new DataItem();
          errorItem.jN("message", "Exception caused when trying to execute the event " + queuedEvent.EventName + ".\n" + ErrorFormatter.a(ex));
          errorItem.jN("script", queuedEvent.EventName);
          errorItem.jN("type", "error");
          errorItem.jN("timestamp", ErrorEventTime.Timestamp());
          // The error event is queued rather than delivered directly. It is skipped when the
          // failed event is the error event itself, so a failing error handler cannot feed itself.
          QueuedEvent errorEvent = new QueuedEvent(ContextBinder.n, errorItem, null, null, null);
          lock (queue) {
            queue.Add(errorEvent);
            ThreadSync.k(queue);
          }
        }
      }
    }
  }
}
