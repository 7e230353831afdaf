/*
 * Runs a named operation, an operation object or a script on a background thread and passes its
 * output records to a reader through a bounded queue. The producer enters through ProcessRecord,
 * which copies each record and enqueues it. Readers call TryWait, ReadItem, ReadNextItem or
 * FillBatch, and each of these first starts the worker lazily through WaitForItems. State moves
 * from 0 (not started) to 1 (running) to 3 (finished), and Stop sets 2 so that the next
 * ProcessRecord throws and unwinds the producer. Errors from the operation are queued like records
 * and rethrown to the reader in order, and a shared inactivity timeout, reset on every read, fails
 * both sides when the reader stops consuming.
 */
using System;
using System.Collections;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>MIRORELIterator implementation.</summary>
	internal sealed class MirorelIterator : IFeedBase
	{ void IFeedBase.Process(RequestContext context, AttributeItem item) { this.ProcessRecord(context, item); }
		private System.Threading.Thread worker;

		/// <summary>
		/// Holds AttributeItem records and ProviderException entries. Apart from a few unlocked
		/// Count reads, every access to it happens under syncRoot.
		/// </summary>
		private System.Collections.Queue queue = new System.Collections.Queue(5000);

		private readonly object syncRoot = new object();

		private int queueSize = 5000;

		/// <summary>
		/// Policy 0 drops a record that arrives while the queue is full; policy 1, the default,
		/// makes the producer wait for room.
		/// </summary>
		private int overflowPolicy = 1;

		/// <summary>
		/// Milliseconds without a read before both sides fail. The default 120000 is reported by
		/// GetTimeout as 120 seconds, and 0 or less disables the check.
		/// </summary>
		private int timeout = 120000;

		private int state;

		private ProviderException stopException;

		/// <summary>
		/// Millisecond timestamp set by MarkRead when the worker starts and on every dequeue or
		/// peek; while it is 0, CheckTimeout does nothing.
		/// </summary>
		private long lastReadTime;

		private CancelSignal cancellation;

		private RequestContext context;

		private string operationName;

		private OperationBase operation;

		private ScriptRunner script;

		private DataRow2 inputItem;

		private AttributeItem inputValues;

		/// <summary>
		/// 0 runs operationName, 1 runs operation and 2 runs script; the value picks the branch in
		/// RunOperation and the label in GetStatus.
		/// </summary>
		private int callType;

		/// <summary>
		/// Optional second receiver that is handed each record before it is copied and queued.
		/// </summary>
		private IFeedBase feed;

		private IPageEventSink stateListener;

		private MirorelIterator(OperationContext owner, string name, DataRow2 item)
		{
			cancellation = new CancelSignal();
			context = CreateContext(owner.n(), this, cancellation);
			callType = 0;
			operationName = name;
			inputItem = item;
		}

		private MirorelIterator(OperationContext owner, OperationBase op, DataRow2 item)
		{
			cancellation = new CancelSignal();
			context = CreateContext(owner.n(), this, cancellation);
			callType = 1;
			operation = op;
			inputItem = item;
		}

		private MirorelIterator(OperationContext owner, ScriptRunner runner, DataRow2 item)
		{
			cancellation = new CancelSignal();
			context = CreateContext(owner.n(), this, cancellation);
			callType = 2;
			script = runner;
			inputItem = item;
		}

		private void SetInputValues(SynchronizedHashtable input)
		{
			if (input != null)
			{
				RequestHost.PopulateInput(context, input);
			}
		}

		private void SetFeed(IFeedBase caller)
		{
			feed = caller;
		}

		public int GetQueueSize()
		{
			lock (syncRoot)
			{
				return queueSize;
			}
		}

		public void SetQueueSize(int size)
		{
			// Sizes of zero or less are rejected. A smaller size does not drop entries already
			// queued; it only makes Enqueue treat the queue as full sooner.
			if (size <= 0)
			{
				throw new ProviderException("mirorel:iterator", "Invalid queue size.");
			}
			if (queueSize != size)
			{
				lock (syncRoot)
				{
					queueSize = size;
					DictionaryAccess.n(syncRoot);
				}
			}
		}

		public int GetOverflowPolicy()
		{
			lock (syncRoot)
			{
				return overflowPolicy;
			}
		}

		public void SetOverflowPolicy(int policy)
		{
			if (policy != 0 && policy != 1)
			{
				throw new ProviderException("mirorel:iterator", "Unknown overflow policy.");
			}
			if (overflowPolicy != policy)
			{
				lock (syncRoot)
				{
					overflowPolicy = policy;
					DictionaryAccess.n(syncRoot);
				}
			}
		}

		/// <returns> The timeout in seconds.
		/// </returns>
		public int GetTimeout()
		{
			lock (syncRoot)
			{
				return timeout / 1000;
			}
		}

		/// <param name="seconds"> The timeout in seconds.
		/// </param>
		public void SetTimeout(int seconds)
		{
			if (timeout != seconds)
			{
				lock (syncRoot)
				{
					timeout = seconds * 1000;
				}
			}
		}

		public bool IsFinished()
		{
			// The worker having finished is not enough: all queued records and errors must also
			// have been read.
			return state == 3 && !(queue.Count > 0);
		}

		public void SetStateListener(IPageEventSink listener)
		{
			stateListener = listener;
		}

		public DataRow2 GetStatus()
		{
			AttributeItem status = context.CreateItem();
			status.ReplaceAttribute("state", string.Concat((object) state));
			status.ReplaceAttribute("isrunning", state == 1 ? "True":"False");
			status.ReplaceAttribute("isfinished", IsFinished() ? "True":"False");
			status.ReplaceAttribute("timeout", string.Concat((object) timeout));
			status.ReplaceAttribute("overflowpolicy", string.Concat((object) overflowPolicy));
			status.ReplaceAttribute("sizeofqueue", string.Concat((object) queueSize));
			status.ReplaceAttribute("lastreadtime", string.Concat((object) lastReadTime));
			status.ReplaceAttribute("countofqueue", string.Concat((object) queue.Count));
			if (callType == 0)
			{
				status.ReplaceAttribute("operation", operationName);
			}
			else if (callType == 1)
			{
				status.ReplaceAttribute("operation", operation.ToString());
			}
			else if (callType == 2)
			{
				status.ReplaceAttribute("operation", "MIRORELFileExec");
			}
			else
			{
				status.ReplaceAttribute("operation", string.Concat((object) "Unknown type: ", (object) callType));
			}
			return new MirorelItemAdapter(status);
		}

		public bool TryWait(int waitTime)
		{
			// First throws if the reader has been idle past the timeout, then starts the worker if
			// needed. -1 waits with no deadline, 0 only starts the worker, and a positive value
			// waits up to that many milliseconds. The result is true when a record or a queued
			// error is ready.
			CheckTimeout(false);
			WaitForItems(waitTime);
			return queue.Count > 0;
		}

		public DataRow2 ReadItem()
		{
			AttributeItem[] items = new AttributeItem[1];
			// DequeueItems throws a queued error at the head instead of returning it.
			DequeueItems(items, 0, 1);
			MirorelItemAdapter result = new MirorelItemAdapter(items[0]);
			result.SetWritable(true);
			return result;
		}

		public DataRow2 ReadNextItem()
		{
			// Peeks without removing, so repeated calls return the same record, and a queued error
			// is thrown on every call.
			MirorelItemAdapter result = new MirorelItemAdapter(this.PeekItem());
			result.SetWritable(true);
			return result;
		}

		public void FillFrom(ConnectionProperties connection)
		{
			this.FillBatch(connection, 1);
		}

		public int FillBatch(ConnectionProperties connection, int howMany)
		{
			if (howMany == 0)
				return 0;
			if (connection == null)
				throw new ProviderException("mirorel:iterator", "The mirorelContext must be set.");
			this.WaitForItems(- 1);
			RequestContext target = ((OperationContext)(object) connection).n();
			// A negative count means everything queued now, but at least one. With -1 and 7 queued
			// it reads up to 7, and with -1 and an empty queue it asks for 1. Fewer may be read
			// when an error follows the records.
			howMany = ((howMany < 0) ? queue.Count : howMany);
			howMany = ((howMany <= 0) ? 1 : howMany);
			AttributeItem[] items = new AttributeItem[howMany];
			int read = this.DequeueItems(items, 0, items.Length);
			// With flag 41, each record is copied into the target's current output record before
			// the callback, so the callback sees the same output object every time. Otherwise the
			// queued records themselves are passed on.
			if (ResourceSettings.GetFlag(41))
			{
				AttributeItem output = target.GetCurrentOutput();
				for (int index = 0; index < read; index++)
				{
					output.CopyFrom(items[index], false);
					target.InvokeCallback(output);
				}
			}
			else
			{
				for (int index = 0; index < read; index++)
					target.InvokeCallback(items[index]);
			}
			return read;
		}

		public void Stop(ProviderException ex)
		{
			// Only a running iterator can be stopped, so calls before start or after finish do
			// nothing.
			if (state != 1)
				return;
			cancellation.v();
			SetStopException(ex);
			SetState(2);
			// The worker cannot wait for itself; it finishes once the call unwinds.
			if (System.Threading.Thread.CurrentThread == worker)
				return;
			// From any other thread, waits about 2000 ms for the worker to reach state 3, then
			// interrupts it and marks the iterator finished itself.
			lock (syncRoot)
			{
				long started = SystemHelpers.NowUnixMillis();
				while (state != 3)
				{
					DictionaryAccess.X(syncRoot, 20);
					if (SystemHelpers.NowUnixMillis() - started > 2000)
					{
						worker.Interrupt();
						worker = null;
						SetState(3);
						return;
					}
				}
			}
		}

		public void ProcessRecord(RequestContext caller, AttributeItem record)
		{
			if (feed != null)
			{
				// The feed sees the producer's own record, before it is copied or cleared.
				feed.ProcessRecord(caller, record);
			}
			AttributeItem item = null;
			// The producer may reuse the record, so it is copied before queuing; a read-only
			// request with flag 40 moves it out instead.
			if (caller.options != null && caller.options.IsReadOnly && ResourceSettings.GetFlag(40))
			{
				item = AttributeItem.Duplicate(record, false);
				record.RemoveAttributes("*");
			}
			else
			{
				item = AttributeItem.Clone(record, false);
			}
			this.Enqueue(item);
			// A stop requested while the producer runs is reported by throwing from here, and
			// RunOperation recognises stopException and does not queue it. When no exception was
			// given, a BreakException is created and kept, so the same instance matches.
			if (state == 2)
			{
				if (stopException == null)
				{
					stopException = new BreakException(null);
				}
				throw stopException;
			}
		}

		private void MarkRead()
		{
			lock (syncRoot)
			{
				lastReadTime = (timeout > 0 ? SystemHelpers.NowUnixMillis() : 0);
			}
		}

		private void CheckTimeout(bool skipQueuedErrors)
		{
			// Example: with timeout 120000 and the last read at 1000, any check after 121000
			// fails.
			if (lastReadTime > 0 && timeout > 0 && SystemHelpers.NowUnixMillis() - lastReadTime > timeout)
			{
				// On the reader side, a queued error is rethrown in place of the generic timeout
				// so that the operation's own failure is reported; the producer side skips this.
				if (!skipQueuedErrors)
				{
					lock (syncRoot)
					{
						foreach(object entry in queue)
						{
							if (entry is ProviderException)
							{
								throw (ProviderException) entry;
							}
						}
					}
				}
				throw new ProviderException("mirorel:iterator", "Timeout.");
			}
		}

		private int DequeueItems(AttributeItem[] items, int offset, int count)
		{
			if (items == null || items.Length == 0 || count <= 0)
				return 0;
			if (offset + count > items.Length)
				count = items.Length - offset;
			if (count <= 0)
				return 0;
			CheckTimeout(false);
			WaitForItems(-1);
			int read = 0;
			ProviderException error = null;
			lock (syncRoot)
			{
				if (queue.Count <= 0)
				{
					// Reached when the worker finished without queuing anything more.
					throw new ProviderException("mirorel:iterator", "No available item.");
				}
				object entry = null;
				while (queue.Count > 0 && count > read && error == null)
				{
					entry = queue.Peek();
					// An error after one or more records ends the batch and stays queued. The
					// records are returned now and the error is thrown on the next read.
					if (!(entry is AttributeItem) && read != 0)
						break;
					if (entry is AttributeItem)
					{
						items[offset + read++] = (AttributeItem) entry;
					}
					else if (entry is ProviderException)
					{
						error = (ProviderException) entry;
					}
					else
					{
						error = new ProviderException("mirorel:iterator", "Unknown object.  Should not happen. " + entry);
					}
					queue.Dequeue();
				}
				MarkRead();
				DictionaryAccess.n(syncRoot);
			}
			if (error != null)
			{
				throw error;
			}
			return read;
		}

		private AttributeItem PeekItem()
		{
			CheckTimeout(false);
			WaitForItems(-1);
			object entry = null;
			lock (syncRoot)
			{
				if (queue.Count <= 0)
				{
					throw new ProviderException("mirorel:iterator", "No available item.");
				}
				entry = queue.Peek();
				MarkRead();
				DictionaryAccess.n(syncRoot);
			}
			if (entry == null)
			{
				throw new ProviderException("mirorel:iterator", "Null item.  Should not happen.");
			}
			if (entry is ProviderException)
			{
				throw (ProviderException) entry;
			}
			return (AttributeItem) entry;
		}

		private void Enqueue(object entry)
		{
			try
			{
				CheckTimeout(true);
				lock (syncRoot)
				{
					// Errors bypass the capacity so that a failure can always reach the reader.
					if (queue.Count < this.queueSize || entry is ProviderException)
					{
						queue.Enqueue(entry);
						DictionaryAccess.n(syncRoot);
					}
					else
					{
						switch (overflowPolicy)
						{
							// Policy 0 discards the record: it is neither queued nor reported.
							case 0:
								break;

							case 1:
								// Waits for room while no stop is requested. Once a stop is
								// requested, the record is queued even past capacity, and the
								// producer goes on to the throw in ProcessRecord.
								while (queue.Count >= this.queueSize && state != 2)
								{
									DictionaryAccess.X(syncRoot, 20);
									this.CheckTimeout(true);
								}
								queue.Enqueue(entry);
								DictionaryAccess.n(syncRoot);
								break;

							default:
							{
								throw new ProviderException("mirorel:iterator", "Unknown overflow policy.");
							}

						}
					}
				}
			}
			catch (ProviderException ex)
			{
				// If enqueuing an error failed, one more attempt is made so the reader still sees
				// it. The iterator is then stopped with the failure, and on the worker thread this
				// makes ProcessRecord throw it.
				if (entry is ProviderException)
				{
					try
					{
						lock (syncRoot)
						{
							queue.Enqueue(entry);
							DictionaryAccess.n(syncRoot);
						}
					}
					catch (System.Exception)
					{
					}
				}
				this.Stop(ex);
				return ;
			}
		}

		private void WaitForItems(int waitTime)
		{
			// Unlocked fast path; the locked section below is what starts the worker on the first
			// call.
			if (queue.Count > 0)
			{
				return ;
			}
			lock (syncRoot)
			{
				if (worker == null && state == 0)
				{
					if (inputItem != null)
					{
						// inputItem must be a MirorelItemAdapter or the cast throws. Its
						// attributes are taken here, on first start, not when the iterator was
						// created.
						AttributeItem input = ((MirorelItemAdapter) inputItem).GetRecord();
						inputValues = input.SelectAttributes("*", true);
					}
					worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.RunOperation));
					// A background thread does not keep the process alive if the reader never
					// drains the queue.
					worker.IsBackground = true;
					SetState(1);
					// Starts the timeout clock, so the producer fails if nothing reads within the
					// timeout.
					this.MarkRead();
					worker.Start();
				}
				if (waitTime == 0)
				{
					return ;
				}
				long deadline = (waitTime > 0 ? SystemHelpers.NowUnixMillis() + waitTime : 0);
				// A deadline of 0 means no limit. The loop also ends once the worker reaches state
				// 3, so a reader of an empty, finished iterator goes on to get false or "No
				// available item".
				while (queue.Count <= 0 && (state != 3 && (deadline == 0 || deadline > SystemHelpers.NowUnixMillis())))
				{
					this.CheckTimeout(false);
					DictionaryAccess.X(syncRoot, 20);
				}
			}
		}

		private void SetStopException(ProviderException ex)
		{
			lock (syncRoot)
			{
				stopException = ex;
			}
		}

		private void SetState(int value)
		{
			lock (syncRoot)
			{
				state = value;
				DictionaryAccess.n(syncRoot);
				// The listener is called inside the lock, on whichever thread changed the state.
				if (stateListener != null)
				{
					stateListener.OnStateChanged(state);
				}
			}
		}

		private void RunOperation()
		{
			try
			{
				DictionaryAccess.G().Name = "MelmeTro op iterator caller";
				// Stop may have run between the thread being started and reaching this point.
				if (state == 2)
				{
					return ;
				}
				if (callType == 0)
				{
					context.ExecuteNamed(operationName, inputValues, null, null, null);
				}
				else if (callType == 1)
				{
					context.ExecuteCallable(operation, inputValues, null, null, null);
				}
				else if (callType == 2)
				{
					try
					{
						if (inputValues != null)
						{
							context.PushInput(inputValues);
						}
						script.Execute(context);
					}
					finally
					{
						if (inputValues != null)
						{
							context.PopInput();
						}
					}
				}
				else
				{
					throw new ProviderException("mirorel:iterator", "Unknown call type: " + callType + ".");
				}
			}
			catch (ProviderException ex)
			{
				// The exception that ProcessRecord throws to unwind the producer is not an error
				// for the reader. Any other exception is queued so the reader receives it.
				if (!ex.Equals(stopException))
				{
					this.Enqueue(ex);
				}
			}
			finally
			{
				// Runs on every exit so that readers waiting for state 3, and Stop's wait, can
				// finish.
				SetState(3);
			}
		}

		private static RequestContext CreateContext(RequestContext parent, IFeedBase caller, CancelSignal signal)
		{
			if (parent == null)
			{
				return null;
			}
			AttributeItem parameters = null;
			// The child reuses the parent's streams, gets a copy of the parent's options and its
			// cancelled flag, and carries the cancel signal under "cancellation".
			RequestContext child = parent.CreateChildContext(caller, parent.inputStream, parent.requestStream, parameters);
			child.options = ResourceSettings.CloneSettings(parent.options);
			child.isCancelled = parent.isCancelled;
			for (int index = 0; index < child.options.Items.GetCount(); index++)
			{
				string name = (string) parent.options.Items.Fetch(index);
				// Only items that the options list names and that hold a value in the parent are
				// carried over.
				if (parent.items.GetValue(name) != null)
				{
					child.items.Put(name, parent.items.GetValue(name));
				}
			}
			child.SetObject("cancellation", signal);
			return child;
		}

		public static MirorelIterator Create(OperationContext owner, object call, DataRow2 item, SynchronizedHashtable input, IFeedBase caller, bool start)
		{
			if (owner == null)
			{
				throw new ProviderException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}
			MirorelIterator iterator = null;
			// A null or string call is taken as a named operation.
			if (call == null || call is string)
			{
				iterator = new MirorelIterator(owner, (string) call, item);
			}
			else if (call is OperationBase)
			{
				iterator = new MirorelIterator(owner, (OperationBase) call, item);
			}
			else if (call is ScriptRunner)
			{
				iterator = new MirorelIterator(owner, (ScriptRunner) call, item);
			}
			else
			{
				throw new ProviderException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
			}
			if (input != null)
			{
				iterator.SetInputValues(input);
			}
			if (caller != null)
			{
				iterator.SetFeed(caller);
			}
			if (start)
			{
				// With start set, the worker is launched now without waiting; otherwise it starts
				// on the first wait or read.
				iterator.WaitForItems(0);
			}
			return iterator;
		}
	}
}
