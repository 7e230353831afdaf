/*
 * Runs an operation named by string, an operation object or a script runner on a background
 * thread, and hands the items it produces to the caller through a bounded queue. The child
 * execution context takes this iterator as its sink, so Deliver forwards each emitted item
 * downstream and enqueues a copy, while TakeItems and PeekNext drain the queue under syncRoot. The
 * worker starts on the first read or wait, or through Create with start set. A MIRORELException
 * raised by the call is queued behind earlier items, so readers meet it in order. A reader-side
 * timeout and AbortWithError stop a stalled or cancelled producer.
 */
using System;
using System.Threading;
using System.Collections;
using MelmeTro;

namespace OAuthClient {
	internal sealed partial class ItemIterator : ICompilable
	{
		/// <summary>
		/// Created once by EnsureStarted; AbortWithError resets it to null after interrupting a
		/// worker that did not stop in time.
		/// </summary>
		private Thread worker;
		/// <summary>
		/// Set to 1 when the worker starts, 2 when AbortWithError asks it to stop, and 3 once Run
		/// returns or the abort stops waiting. It stays 0 before that. Written through SetState so
		/// waiters are woken.
		/// </summary>
		private int state;
		/// <summary>
		/// The exception Deliver rethrows in state 2 to unwind the running call; Run does not queue
		/// it again.
		/// </summary>
		private MIRORELException error;
		/// <summary>
		/// Milliseconds of the last read or of the worker start; 0 switches the timeout check off.
		/// </summary>
		private long lastReadTime;
		private object syncRoot = new object();
		/// <summary>
		/// Holds Item and MIRORELException entries in arrival order. The constructor argument is
		/// only the initial capacity; the limit is queueSize. Every enqueue and dequeue happens
		/// under syncRoot.
		/// </summary>
		private Queue queue = new Queue(5000);
		private MIRORELCancellation cancellation;
		private ExecutionContext2 context;
		private string operationName;
		private MIRORELOperation operation;
		private MirorelScriptRunner scriptRunner;
		private MIRORELItem input;
		private Item inputItem;
		private int callType;
		private int queueSize = 5000;
		/// <summary>
		/// 0 drops an item when the queue is full; 1 makes the producer wait for room.
		/// </summary>
		private int overflowPolicy = 1;
		/// <summary>
		/// Kept in milliseconds; the getter and setter work in seconds.
		/// </summary>
		private int timeout = 120000;
		/// <summary>
		/// Optional sink that receives each item before it is queued.
		/// </summary>
		private ICompilable downstream;
		private PagingPageHandler stateListener;
		
		/// <summary>
		/// Each constructor builds its own child context and cancellation token, and sets the
		/// callType that Run dispatches on: 0 for a name, 1 for an operation object, 2 for a script
		/// runner.
		/// </summary>
		internal ItemIterator (ScriptContext scriptContext, string name, MIRORELItem item) {
			cancellation = new MIRORELCancellation();
			context = CreateChildContext(scriptContext.GetExecution(), this, cancellation);
			callType = 0;
			operationName = name;
			input = item;
		}

		internal ItemIterator (ScriptContext scriptContext, MIRORELOperation op, MIRORELItem item) {
			cancellation = new MIRORELCancellation();
			context = CreateChildContext(scriptContext.GetExecution(), this, cancellation);
			callType = 1;
			operation = op;
			input = item;
		}

		private ItemIterator (ScriptContext scriptContext, MirorelScriptRunner runner, MIRORELItem item) {
			cancellation = new MIRORELCancellation();
			context = CreateChildContext(scriptContext.GetExecution(), this, cancellation);
			callType = 2;
			scriptRunner = runner;
			input = item;
		}

		private void ApplyParameters (HeaderCollection parameters) {
			if (parameters != null) {
				FeedUrls.Apply(context, parameters);
			}
		}

		private void SetDownstream (ICompilable sink) {
			downstream = sink;
		}

		public int GetQueueSize () {
			lock (syncRoot) {
				return queueSize;
			}
		}

		/// <summary>
		/// PulseAll wakes a producer waiting in Enqueue so it rechecks against the new size.
		/// </summary>
		public void SetQueueSize (int size) {
			if (size <= 0) {
				throw new MIRORELException("mirorel:iterator", "Invalid queue size.");
			}
			if (queueSize != size) {
				lock (syncRoot) {
					queueSize = size;
					MonitorHelper.PulseAll(syncRoot);
				}
			}
		}

		public int GetOverflowPolicy () {
			lock (syncRoot) {
				return overflowPolicy;
			}
		}

		public void SetOverflowPolicy (int policy) {
			if (policy != 0 && policy != 1) {
				throw new MIRORELException("mirorel:iterator", "Unknown overflow policy.");
			}
			if (overflowPolicy != policy) {
				lock (syncRoot) {
					overflowPolicy = policy;
					MonitorHelper.PulseAll(syncRoot);
				}
			}
		}

		public int GetTimeout () {
			lock (syncRoot) {
				return timeout / 1000;
			}
		}

		/// <summary>
		/// Example: 120 stores 120000 ms, which GetTimeout reports as 120. A value of 0 or below
		/// disables the timeout check.
		/// </summary>
		public void SetTimeout (int seconds) {
			if (timeout != seconds) {
				lock (syncRoot) {
					timeout = seconds * 1000;
				}
			}
		}

		/// <summary>
		/// Needs both the finished state and an empty queue, so items still buffered after the
		/// worker ends keep the iterator unfinished.
		/// </summary>
		public bool IsFinished () {
			return this.state == 3 && !(queue.Count > 0);
		}

		public void SetStateListener (PagingPageHandler listener) {
			stateListener = listener;
		}

		/// <summary>
		/// Snapshot of settings and progress. Here the timeout is reported in milliseconds, not
		/// seconds.
		/// </summary>
		public MIRORELItem ToItem () {
			Item status = context.NewItem();
			status.AssignAttribute("state", string.Concat(state));
			status.AssignAttribute("isrunning", state == 1 ? "True" : "False");
			status.AssignAttribute("isfinished", IsFinished() ? "True" : "False");
			status.AssignAttribute("timeout", string.Concat(this.timeout));
			status.AssignAttribute("overflowpolicy", string.Concat(overflowPolicy));
			status.AssignAttribute("sizeofqueue", string.Concat(queueSize));
			status.AssignAttribute("lastreadtime", string.Concat(lastReadTime));
			status.AssignAttribute("countofqueue", string.Concat(queue.Count));
			if (callType == 0) {
				status.AssignAttribute("operation", operationName);
			}
			else {
				if (callType == 1) {
					status.AssignAttribute("operation", operation.ToString());
				}
				else {
					if (callType == 2) {
						status.AssignAttribute("operation", "MIRORELFileExec");
					}
					else {
						status.AssignAttribute("operation", "Unknown type: " + callType);
					}
				}
			}
			return new ItemWrapper(status);
		}

		/// <summary>
		/// Starts the worker if needed and waits up to milliseconds for a first entry. A negative
		/// value waits until an entry arrives or the worker ends, and 0 does not wait. A true
		/// result may mean a queued exception, which the next read throws.
		/// </summary>
		public bool TryWait (int milliseconds) {
			CheckTimeout(false);
			EnsureStarted(milliseconds);
			return queue.Count > 0;
		}

		/// <summary>
		/// Throws when nothing is queued, so callers check TryWait first. The wrapper is made
		/// writable for the caller.
		/// </summary>
		public MIRORELItem NextItem () {
			Item[] items = new Item[1];
			TakeItems(items, 0, 1);
			ItemWrapper wrapper = new ItemWrapper(items[0]);
			wrapper.SetWritable(true);
			return wrapper;
		}

		/// <summary>
		/// Leaves the entry queued, so a queued exception is thrown on every peek until a read
		/// removes it.
		/// </summary>
		public MIRORELItem PeekItem () {
			ItemWrapper wrapper = new ItemWrapper(PeekNext());
			wrapper.SetWritable(true);
			return wrapper;
		}

		public void Read (MIRORELContext mirorelContext) {
			ReadInto(mirorelContext, 1);
		}

		/// <summary>
		/// A negative count means everything currently queued; e.g. count -1 with three entries
		/// queued reads up to three. Blocks until an entry exists or the worker ends, and returns
		/// fewer items when an exception entry or the end of the queue stops TakeItems.
		/// </summary>
		public int ReadInto (MIRORELContext mirorelContext, int count) {
			if (count == 0) {
				return 0;
			}
			if (mirorelContext == null) {
				throw new MIRORELException("mirorel:iterator", "The mirorelContext must be set.");
			}
			EnsureStarted(-1);
			ExecutionContext2 target = ((ScriptContext)mirorelContext).GetExecution();
			count = count < 0 ? queue.Count : count;
			// If nothing is queued after the wait, count falls back to 1 and TakeItems reports
			// that no item is available.
			count = count <= 0 ? 1 : count;
			Item[] items = new Item[count];
			int read = TakeItems(items, 0, items.Length);
			// With flag 41 enabled, one output item from the target context is refilled from each
			// taken item and pushed again. Otherwise the taken items themselves are pushed.
			if (FeatureFlags.IsEnabled(41)) {
				Item output = target.NewOutputItem();
				for (int aa = 0; aa < read; aa++) {
					output.AssignFrom(items[aa], false);
					target.PushOutput(output);
				}
			}
			else {
				for (int ab = 0; ab < read; ab++) {
					target.PushOutput(items[ab]);
				}
			}
			return read;
		}

		/// <summary>
		/// Acts only on a running iterator. Cancels the child context's token, stores the error
		/// Deliver will throw, and sets state 2 so a producer blocked in Enqueue stops waiting. It
		/// then waits up to 2000 ms for Run to finish, after which the worker is interrupted and
		/// marked finished here.
		/// </summary>
		public void AbortWithError (MIRORELException exception) {
			if (state != 1) {
				return;
			}
			cancellation.Cancel();
			SetError(exception);
			this.SetState(2);
			lock (syncRoot) {
				long start = BufferCopy.CurrentTimeMillis();
				while (state != 3) {
					MonitorHelper.Wait(syncRoot, 20);
					if (BufferCopy.CurrentTimeMillis() - start > 2000L) {
						worker.Interrupt();
						this.worker = null;
						this.SetState(3);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Receives each item the running call emits, because this iterator is the child context's
		/// sink. The item goes downstream first, then a copy is queued. With ReuseItems and flag
		/// 40, the attributes move into a duplicate and the original is emptied; otherwise a clone
		/// is queued.
		/// </summary>
		public void Deliver (ExecutionContext2 source, Item item) {
			if (downstream != null) {
				downstream.Deliver(source, item);
			}
			Item queued = null;
			if (source.Options != null && source.Options.ReuseItems && FeatureFlags.IsEnabled(40)) {
				queued = Item.Duplicate(item, false);
				item.RemoveAttributes("*");
			}
			else {
				queued = Item.CloneItem(item, false);
			}
			this.Enqueue(queued);
			// Throwing after queuing keeps the delivered item readable while unwinding the
			// producer's call once an abort has been requested.
			if (state == 2) {
				if (error == null) {
					error = new BreakException2(null);
				}
				throw error;
			}
		}

		private void TouchReadTime () {
			lock (syncRoot) {
				lastReadTime = this.timeout > 0 ? BufferCopy.CurrentTimeMillis() : 0L;
			}
		}

		/// <summary>
		/// Example: with a 120000 ms timeout, a last read at t and a check at t + 120001 fails. On
		/// the reading side a queued exception is thrown first, so the worker's own failure is
		/// reported instead of the timeout.
		/// </summary>
		private void CheckTimeout (bool enqueueing) {
			if (lastReadTime > 0L && this.timeout > 0 && BufferCopy.CurrentTimeMillis() - lastReadTime > this.timeout) {
				if (!enqueueing) {
					lock (syncRoot) {
						foreach (object entry in queue) {
							if (entry is MIRORELException) {
								throw (MIRORELException)entry;
							}
						}
					}
				}
				throw new MIRORELException("mirorel:iterator", "Timeout.");
			}
		}

		/// <summary>
		/// count is clamped to the room after offset; e.g. buffer length 5, offset 3 and count 4
		/// give 2.
		/// </summary>
		private int TakeItems (Item[] buffer, int offset, int count) {
			if (buffer == null || buffer.Length == 0 || count <= 0) {
				return 0;
			}
			if (offset + count > buffer.Length) {
				count = buffer.Length - offset;
			}
			if (count <= 0) {
				return 0;
			}
			CheckTimeout(false);
			EnsureStarted(-1);
			int taken = 0;
			MIRORELException failure = null;
			lock (syncRoot) {
				if (queue.Count <= 0) {
					throw new MIRORELException("mirorel:iterator", "No available item.");
				}
				object entry = null;
				while (queue.Count > 0 && count > taken && failure == null) {
					entry = queue.Peek();
					// Items before an exception entry are returned first. The exception stays
					// queued, and the next call takes it alone, removes it and throws it.
					if (!(entry is Item) && taken != 0) {
						break;
					}
					if (entry is Item) {
						buffer[offset + taken++] = (Item)entry;
					}
					else {
						if (entry is MIRORELException) {
							failure = (MIRORELException)entry;
						}
						else {
							failure = new MIRORELException("mirorel:iterator", "Unknown object.  Should not happen. " + entry);
						}
					}
					queue.Dequeue();
				}
				// Waking waiters lets a producer blocked on a full queue continue.
				TouchReadTime();
				MonitorHelper.PulseAll(syncRoot);
			}
			if (failure != null) {
				throw failure;
			}
			return taken;
		}

		private Item PeekNext () {
			CheckTimeout(false);
			EnsureStarted(-1);
			object entry = null;
			lock (syncRoot) {
				if (queue.Count <= 0) {
					throw new MIRORELException("mirorel:iterator", "No available item.");
				}
				entry = queue.Peek();
				TouchReadTime();
				MonitorHelper.PulseAll(syncRoot);
			}
			if (entry == null) {
				throw new MIRORELException("mirorel:iterator", "Null item.  Should not happen.");
			}
			if (entry is MIRORELException) {
				throw (MIRORELException)entry;
			}
			return (Item)entry;
		}

		/// <summary>
		/// Exception entries are accepted even beyond queueSize. On a full queue, policy 0 drops
		/// the item, while policy 1 polls every 20 ms until room appears or an abort is requested,
		/// then queues the item regardless.
		/// </summary>
		private void Enqueue (object entry) {
			try {
				CheckTimeout(true);
				lock (syncRoot) {
					if (queue.Count < queueSize || entry is MIRORELException) {
						queue.Enqueue(entry);
						MonitorHelper.PulseAll(syncRoot);
					}
					else {
						switch (overflowPolicy) {
							case 0:
								return;
							case 1:
								while (queue.Count >= queueSize && state != 2) {
									MonitorHelper.Wait(syncRoot, 20);
									CheckTimeout(true);
								}
								queue.Enqueue(entry);
								MonitorHelper.PulseAll(syncRoot);
								return;
						}
						throw new MIRORELException("mirorel:iterator", "Unknown overflow policy.");
					}
				}
			}
			catch (MIRORELException failure) {
				if (entry is MIRORELException) {
					try {
						lock (syncRoot) {
							queue.Enqueue(entry);
							MonitorHelper.PulseAll(syncRoot);
						}
					}
					catch (Exception) {
					}
				}
				AbortWithError(failure);
			}
		}

		/// <summary>
		/// Returns at once when entries are waiting. Otherwise it starts the worker the first time,
		/// cloning the input's attributes so the call works on a snapshot, which requires input to
		/// be an ItemWrapper. It then waits: not at all for 0, up to that many milliseconds for a
		/// positive value, or until an entry arrives or the worker finishes for a negative one.
		/// </summary>
		private void EnsureStarted (int wait) {
			if (queue.Count > 0) {
				return;
			}
			lock (syncRoot) {
				if (this.worker == null && this.state != 3) {
					if (input != null) {
						Item source = ((ItemWrapper)input).GetRecord();
						this.inputItem = source.CloneAttributes("*", true);
					}
					worker = new Thread(new ThreadStart(this.Run));
					// A background thread does not keep the process alive on exit.
					worker.IsBackground = true;
					this.SetState(1);
					TouchReadTime();
					this.worker.Start();
				}
				if (wait == 0) {
					return ;
				}
				long deadline = wait > 0 ? BufferCopy.CurrentTimeMillis() + wait : 0L;
				while (queue.Count <= 0 && this.state != 3 && (deadline == 0L || deadline > BufferCopy.CurrentTimeMillis())) {
					CheckTimeout(false);
					MonitorHelper.Wait(this.syncRoot, 20);
				}
			}
		}

		private void SetError (MIRORELException exception) {
			lock (syncRoot) {
				error = exception;
			}
		}

		/// <summary>
		/// The listener is called while syncRoot is held.
		/// </summary>
		private void SetState (int newState) {
			lock (syncRoot) {
				this.state = newState;
				MonitorHelper.PulseAll(this.syncRoot);
				if (stateListener != null) {
					stateListener.OnStateChanged(this.state);
				}
			}
		}

		/// <summary>
		/// Dispatches on callType and ends in state 3 through finally, including when an abort
		/// arrived before the thread got going.
		/// </summary>
		private void Run () {
			try {
				MonitorHelper.CurrentThread().Name = "MelmeTro op iterator caller";
				if (this.state == 2) {
					return;
				}
				if (this.callType == 0) {
					this.context.CallByName(this.operationName, this.inputItem, null, null, null);
				}
				else {
					if (this.callType == 1) {
						this.context.CallOperation(this.operation, this.inputItem, null, null, null);
					}
					else {
						if (this.callType == 2) {
							try {
								if (this.inputItem != null) {
									// Pushed input is popped in finally, so the context's input
									// stack is restored even when the script fails.
									this.context.PushInput(this.inputItem);
								}
								this.scriptRunner.Execute(this.context);
							}
							finally {
								if (this.inputItem != null) {
									this.context.PopInput();
								}
							}
							return;
						}
						throw new MIRORELException("mirorel:iterator", "Unknown call type: " + this.callType + ".");
					}
				}
				return;
			}
			catch (MIRORELException exception) {
				// The exception stored by AbortWithError is not queued again. Any other failure
				// becomes a queue entry, read after the items queued before it.
				if (!exception.Equals(this.error)) {
					this.Enqueue(exception);
				}
				return;
			}
			finally {
				this.SetState(3);
			}
		}

		/// <summary>
		/// The child gets a copy of the options, the same session and the parent's non-null values
		/// for the shared keys. It carries the cancellation token under "cancellation", which
		/// AbortWithError cancels. A null parent yields a null context.
		/// </summary>
		private static ExecutionContext2 CreateChildContext (ExecutionContext2 parent, ICompilable sink, MIRORELCancellation cancellationToken) {
			if (parent == null) {
				return null;
			}
			Item initialItem = null;
			ExecutionContext2 child = parent.CreateChild(sink, parent.Engine, parent.Writer, initialItem);
			child.Options = FeatureFlags.CopyOptions(parent.Options);
			child.Session = parent.Session;
			int z = 0;
			while (z < child.Options.SharedKeys.Size()) {
				string key = (string)parent.Options.SharedKeys.GetAt(z);
				if (parent.Variables.Get(key) != null) {
					child.Variables.Put(key, parent.Variables.Get(key));
				}
				z++;
			}
			child.SetValue("cancellation", cancellationToken);
			return child;
		}

		/// <summary>
		/// A null or string target calls an operation by name; any other target must be an
		/// operation or a script runner. With start set, the worker is launched without waiting for
		/// output.
		/// </summary>
		public static ItemIterator Create (ScriptContext scriptContext, object target, MIRORELItem item, HeaderCollection parameters, ICompilable sink, bool start) {
			if (scriptContext == null) {
				throw new MIRORELException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}
			ItemIterator iterator = null;
			if (target == null || target is string) {
				iterator = new ItemIterator(scriptContext, (string)target, item);
			}
			else if (target is MIRORELOperation) {
				iterator = new ItemIterator(scriptContext, (MIRORELOperation)target, item);
			}
			else if (target is MirorelScriptRunner) {
				iterator = new ItemIterator(scriptContext, (MirorelScriptRunner)target, item);
			}
			else {
				throw new MIRORELException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
			}
			if (parameters != null) {
				iterator.ApplyParameters(parameters);
			}
			if (sink != null) {
				iterator.SetDownstream(sink);
			}
			if (start) {
				iterator.EnsureStarted(0);
			}
			return iterator;
		}
	}
}
