/*
 * Runs script events asynchronously. EventQueue appends PendingEvent objects to a list it shares
 * with an EventDispatcher. When no worker thread is alive, it starts a background thread on
 * ProcessQueue. The list serves as the lock and signal object for both sides. The dispatcher takes
 * events first in, first out and runs each one through a new request from the host. After 20 idle
 * waits in a row the thread ends, and the next enqueue starts a fresh one.
 */
using System;
using System.Threading;

namespace SqlFunctions
{
	internal sealed class EventDispatcher
	{
		/// <summary>
		/// Set by EventQueue.Stop under the queue lock and checked once per loop pass, so an event
		/// being dispatched finishes first.
		/// </summary>
		public bool stopRequested;

		private RequestHost host;

		private ItemList<PendingEvent> queue;

		public EventDispatcher(RequestHost requestHost, ItemList<PendingEvent> pendingEvents)
		{
			host = requestHost;
			queue = pendingEvents;
		}

		public void ProcessQueue()
		{
			int idleCount = 0;
			while (!stopRequested && idleCount < 20)
			{
				PendingEvent pending = null;
				// While the host has no configuration or the ResourceSettings flag checked here is
				// off, the loop sleeps 500 ms and retries without counting toward the idle limit.
				// It then ends only on a stop request or an interrupted sleep.
				if (host.GetConfiguration() == null || !ResourceSettings.GetFlag(55))
				{
					try
					{
						Thread.Sleep(500);
						continue;
					}
					catch (Exception)
					{
						break;
					}
				}
				lock (queue)
				{
					// Each empty check adds to idleCount and waits on the queue. A taken event
					// resets the count to 0 and is dispatched after the lock is released, so
					// producers are not blocked during dispatch.
					if (queue.GetCount() > 0)
					{
						pending = queue.Get(0);
						queue.RemoveAt(0);
					}
					else
					{
						idleCount++;
						DictionaryAccess.Wait(queue, 100);
					}
					DictionaryAccess.NotifyAll(queue);
				}
				if (pending != null)
				{
					idleCount = 0;
					Dispatch(pending);
				}
			}
		}

		public void Dispatch(PendingEvent pending)
		{
			try
			{
				host.CreateRequest((ItemCollector)null, (DataStream)null, (DataStream)null, pending.callerInfo, 8).RunEvent(pending.eventName, (pending.payload != null) ? new MirorelItemAdapter(pending.payload) : null, pending.sourceInfo, (pending.options != null) ? new MirorelItemAdapter(pending.options) : null, (pending.metadata != null) ? new MirorelItemAdapter(pending.metadata) : null);
			}
			catch (Exception ex)
			{
				// A failed event becomes an error event named RequestHost.legacyMode, carrying
				// message, script, type and timestamp. This is skipped when the failed event
				// already has that name (ignoring case), so an error event never requeues itself.
				// Nothing is queued when legacyMode is empty.
				if (!StringUtil2.IsEmpty(RequestHost.legacyMode) && !pending.eventName.ToLower().Equals(RequestHost.legacyMode.ToLower()))
				{
					AttributeItem errorItem = new AttributeItem();
					errorItem.ReplaceAttribute("message", "Exception caused when trying to execute the event " + pending.eventName + ".\n" + ExceptionFormatter.Format(ex));
					errorItem.ReplaceAttribute("script", pending.eventName);
					errorItem.ReplaceAttribute("type", "error");
					errorItem.ReplaceAttribute("timestamp", ErrorLogger.Timestamp());
					PendingEvent errorEvent = new PendingEvent(RequestHost.legacyMode, errorItem, null, (AttributeItem)null, (AttributeItem)null);
					lock (queue)
					{
						queue.Add(errorEvent);
						DictionaryAccess.NotifyAll(queue);
					}
				}
			}
		}
	}
	internal sealed class PendingEvent
	{
		public string eventName = "";

		public AttributeItem payload;

		public AttributeItem options;

		public AttributeItem metadata;

		public FeedSink sourceInfo;

		public DataSource callerInfo;

		public PendingEvent(string name, AttributeItem eventPayload, FeedSink source, AttributeItem eventOptions, AttributeItem eventMetadata)
		{
			payload = eventPayload;
			eventName = name;
			sourceInfo = source;
			options = eventOptions;
			metadata = eventMetadata;
		}

		/// <summary>
		/// Unlike the five-argument constructor, which leaves callerInfo null, this one records the
		/// caller that Dispatch passes to CreateRequest.
		/// </summary>
		public PendingEvent(string name, AttributeItem eventPayload, FeedSink source, AttributeItem eventOptions, AttributeItem eventMetadata, DataSource caller)
		{
			payload = eventPayload;
			eventName = name;
			sourceInfo = source;
			options = eventOptions;
			metadata = eventMetadata;
			callerInfo = caller;
		}
	}
	internal sealed class EventQueue
	{
		public RequestHost Host;

		private EventDispatcher dispatcher;

		private readonly ItemList<PendingEvent> queue = new ItemList<PendingEvent>();

		private Thread worker;

		public EventQueue(RequestHost requestHost)
		{
			Host = requestHost;
			dispatcher = new EventDispatcher(requestHost, queue);
		}

		public void Stop()
		{
			lock (queue)
			{
				dispatcher.stopRequested = true;
			}
		}

		public void Enqueue(string eventName, AttributeItem payload, FeedSink source)
		{
			EnqueueWithHandlers(eventName, payload, source, (AttributeItem)null, (AttributeItem)null);
		}

		public void EnqueueWithHandlers(string eventName, AttributeItem payload, FeedSink source, AttributeItem options, AttributeItem metadata)
		{
			EnqueueWithSource(eventName, payload, source, options, metadata, (DataSource)null);
		}

		public void EnqueueWithSource(string eventName, AttributeItem payload, FeedSink source, AttributeItem options, AttributeItem metadata, DataSource caller)
		{
			// Nothing is queued while MirorelUtils.IsLegacyMode() is true. Events with a null or
			// empty name, or without a Host, are dropped silently.
			if (MirorelUtils.IsLegacyMode())
			{
				return;
			}
			try
			{
				if (eventName != null && eventName.Length >= 1 && Host != null)
				{
					PendingEvent item = new PendingEvent(eventName, payload, source, options, metadata, caller);
					lock (queue)
					{
						queue.Add(item);
						// Checking and starting the worker under the queue lock keeps two
						// producers from both starting a thread; a thread that ended after its
						// idle limit is replaced here.
						if (worker == null || !worker.IsAlive)
						{
							worker = new Thread(dispatcher.ProcessQueue);
							worker.IsBackground = true;
							worker.Start();
						}
						DictionaryAccess.NotifyAll(queue);
					}
				}
			}
			catch (Exception ex)
			{
				if (!StringUtil2.IsEmpty(RequestHost.legacyMode) && !eventName.ToLower().Equals(RequestHost.legacyMode.ToLower()))
				{
					AttributeItem errorItem = new AttributeItem();
					errorItem.ReplaceAttribute("message", "Exception caused when trying to execute the event " + eventName + ".\n" + ExceptionFormatter.Format(ex));
					errorItem.ReplaceAttribute("script", eventName);
					errorItem.ReplaceAttribute("type", "error");
					errorItem.ReplaceAttribute("timestamp", ErrorLogger.Timestamp());
					Enqueue(RequestHost.legacyMode, errorItem, source);
				}
			}
		}
	}
}
