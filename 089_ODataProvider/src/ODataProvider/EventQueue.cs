using System;
using ODataProvider;

namespace ODataProvider{
  /// <summary>
  /// Queues events and runs them asynchroniously
  /// </summary>
  internal sealed class EventQueue {
      /// <summary>
      /// Queue for scripts waiting to be executed
      /// </summary>
      private readonly ItemList2<QueuedEvent> queue =
          new ItemList2<QueuedEvent>();
      /// <summary>
      /// instance of the script engine object
      /// </summary>
      public EventHost host;
      /// <summary>
      /// Worker that loops through the waiting scripts
      /// </summary>
      private EventWorker worker;
      /// <summary>
      /// Thread in which the next script is executed.
      /// </summary>
      private System.Threading.Thread workerThread;

      /// <summary>
      /// consructor
      /// </summary>
      /// <param name="host">the script engine object</param>
      public EventQueue(EventHost host) {
          this.host = host;
          worker = new EventWorker(host, queue);
      }

      /// <summary>
      /// stop handling events
      /// </summary>
      public void Stop() {
          lock (queue) {
              worker.stopRequested = true;
          }
      }

      /// <summary>
      /// Runs a block asynchroniously in a seperate thread
      /// </summary>
      /// <param name="eventName">name of the block</param>
      /// <param name="data">the event data</param>
      /// <param name="listener">the operation listener</param>
      public void Raise(string eventName, ODataEntryDocument data, IOperationListener listener) {
          RaiseWithData(eventName, data, listener, null, null);
      }
	  
      /// <summary>
      /// runs a block asynchroniously in a seperate thread
      /// </summary>
      /// <param name="eventName">name of the block</param>
      /// <param name="data">the event data</param>
      /// <param name="listener">the operation listener</param>
      /// <param name="parameters">the blocks parameters</param> 
      /// <param name="context">the event context</param>
      public void RaiseWithData(string eventName, ODataEntryDocument data, IOperationListener listener,
              ODataEntryDocument parameters, ODataEntryDocument context) {
          Enqueue(eventName, data, listener, parameters, context, null);
      }

      /// <summary>
      /// runs a block asynchroniously in a seperate thread
      /// </summary>
      /// <param name="eventName">name of the block</param>
      /// <param name="data">the event data</param>
      /// <param name="listener">the operation listener</param>
      /// <param name="parameters">the blocks parameters</param> 
      /// <param name="context">the event context</param>
      /// <param name="callback">the callback invoked for the event</param>
      public void Enqueue(string eventName, ODataEntryDocument data, IOperationListener listener,
              ODataEntryDocument parameters, ODataEntryDocument context, EventCallback callback) {
  		if (KeyFactory.f()) {
  			return;
  		}
          try {
              if (eventName == null || eventName.Length < 1 || host == null) {
                  return;
              }
              QueuedEvent queuedEvent = new QueuedEvent(eventName, data, listener, parameters,
                      context, callback);
              lock (queue) {
            	queue.Add(queuedEvent);
              	if (workerThread == null || !workerThread.IsAlive)
              	{
              		workerThread = new System.Threading.Thread(new System.Threading.ThreadStart (worker.ProcessQueue));
              		workerThread.IsBackground = true;
              		workerThread.Start();
              	}
                  DictionaryHelper.A(queue);
              }
          } catch (System.Exception ex) {
              if (!StringUtil.Nm(EventHost.jve) && !eventName.ToLower().Equals(EventHost.jve.ToLower())) {
                  ODataEntryDocument twig = new ODataEntryDocument();
                  twig
                          .nJ("message",
                                  "Exception caused when trying to execute the event "
                                          + eventName + ".\n" + ParseException.C(ex));
                  twig.nJ("script", eventName);
                  twig.nJ("type", "error");
                  twig.nJ("timestamp", TimeUtil.W());
                  Raise(EventHost.jve, twig, listener);
              }
          }
      }
  }
}
