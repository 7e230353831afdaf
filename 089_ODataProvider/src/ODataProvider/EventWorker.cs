/*
 * Drains the list that EventQueue fills, on the background thread EventQueue starts. ProcessQueue
 * takes events one at a time and hands each to Dispatch, which passes the event to the engine with
 * reader wrappers around its documents. A dispatch failure becomes an error event appended to the
 * same list, so it is processed on a later pass.
 */
namespace ODataProvider {

  /// <summary>
  /// Worker that runs the queued events in a seperate thread.
  /// 
  /// @exclude
  /// </summary>
  internal sealed class EventWorker {
      private EventHost engine;

      private ItemList2<QueuedEvent> queue;

      /// <summary>
      /// Set by EventQueue.Stop and read once per loop pass, so a stop takes effect only after the
      /// current dispatch returns.
      /// </summary>
      public bool stopRequested;

      public EventWorker(EventHost engine, ItemList2<QueuedEvent> queue) {
          this.engine = engine;
          this.queue = queue;
      }

      public void ProcessQueue() {
          int idleCount = 0;
          // After 20 consecutive empty passes the thread ends; the next Enqueue then sees a dead
          // thread and starts a new one.
          while (!stopRequested && idleCount < 20) {
              QueuedEvent queuedEvent = null;
              // This branch never changes idleCount, so while either check fails the loop keeps
              // sleeping until a stop is requested; an exception during Sleep, such as an
              // interrupt, ends the loop.
              if (engine.N() == null
                      || !FeatureFlags.C(55)) {
                  try {
                      System.Threading.Thread.Sleep(500);
                  } catch (System.Exception) {
                      break;
                  }
              } else {
                  // All access to queue here holds the lock on queue, the same lock that Enqueue,
                  // Stop and Dispatch take.
                  lock (queue)
                  {
                      if (queue.Ux() > 0)
                      {
                          queuedEvent = queue.VI(0);
                          queue.l(0);
                      }
                      else
                      {
                          idleCount++;
                          DictionaryHelper.A(queue, 100);
                      }
                      DictionaryHelper.A(queue);
                  }
                  if (queuedEvent != null)
                  {
                      idleCount = 0;
                      Dispatch(queuedEvent);
                  }
              }
          }
      }

      public void Dispatch(QueuedEvent queuedEvent) {
          try {
              engine.v(null, null, null,
                      queuedEvent.callback, 8).rp(queuedEvent.eventName,
                      queuedEvent.data == null ? null : new ODataEntryReader(queuedEvent.data),
                      queuedEvent.scriptRef,
                      queuedEvent.parameters == null ? null
                              : new ODataEntryReader(queuedEvent.parameters),
                      queuedEvent.context == null ? null
                              : new ODataEntryReader(queuedEvent.context));
          } catch (System.Exception ex ) {
              // No error event is queued when the failing event is itself the EventHost.jve event,
              // compared case-insensitively, so a failing error handler cannot keep queueing
              // errors forever.
              if (!StringUtil.Nm(EventHost.jve) && !queuedEvent.eventName.ToLower().Equals(EventHost.jve.ToLower())) {
                  ODataEntryDocument errorEvent=new ODataEntryDocument();
                  errorEvent.nJ("message", "Exception caused when trying to execute the event "
                          + queuedEvent.eventName + ".\n" + ParseException.C(ex ));
                  errorEvent.nJ("script", queuedEvent.eventName);
                  errorEvent.nJ("type", "error");
                  errorEvent.nJ("timestamp", TimeUtil.W());
                  QueuedEvent errorTask = new QueuedEvent(EventHost.jve, errorEvent, null, null,
                          null);
                  lock (queue)
                  {
                      queue.Add(errorTask);
                      DictionaryHelper.A(queue);
                  }
              }
          }
      }
  }
}
