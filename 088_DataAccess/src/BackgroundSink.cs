/*
 * Runs a loop that drains a shared ObjectList queue of LogEntry items into the subclass hooks
 * Open, WriteEntry and Close. The queue's monitor guards each snapshot and each idle wait. Run
 * swaps the whole queue out under that lock and writes outside it. The loop ends after two seconds
 * with nothing queued, or after Stop once one more drain pass has run, and Close always runs on
 * the way out.
 */
namespace DataAccess
{
	internal abstract class BackgroundSink
	{
		public BackgroundSink(string name, string target, ObjectList queue)
		{
			this.name = name;
			this.Target = target;
			this.queue = queue;
			this.stopped = false;
		}

		public void Run()
		{
			this.stopped = false;
			// Without a target nothing is opened, and Run returns at once already marked stopped.
			if (StringUtil.IsNullOrEmpty(this.Target))
			{
				this.stopped = true;
				return;
			}
			try
			{
				this.Open();
				bool stopRequested = false;
				// This is the idle deadline: Run exits once 2000 ms pass with an empty batch, and
				// any non-empty batch pushes it out again.
				long deadline = BackgroundSink.NowMillis() + 2000L;
				for (; ;)
				{
					// Stop takes effect only after the batch taken next is written, so entries
					// queued before Stop was seen are still written.
					if (this.stopped)
					{
						stopRequested = true;
					}
					ObjectList batch;
					int count;
					int i;
					ObjectList lockObject = this.queue;
					bool lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject, ref lockTaken);
						batch = (ObjectList)this.queue.Clone();
						this.queue.Clear();
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
					count = batch.f();
					if (BackgroundSink.NowMillis() > deadline && count == 0)
					{
						break;
					}
					for (i = 0; i < count; i++)
					{
						LogEntry entry = (LogEntry)batch.f(i);
						// The last flag marks the final entry of the batch, and FileSink flushes
						// on it.
						this.WriteEntry(entry.GetSequence(), entry.GetText(), i == count - 1);
					}
					lockObject = this.queue;
					lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject, ref lockTaken);
						if (this.stopped & stopRequested)
						{
							return;
						}
						if (count == 0)
						{
							// Monitor.Wait releases the queue lock for up to 100 ms, so producers
							// can add entries while Run waits.
							BackgroundSink.WaitOn(this.queue, 100);
						}
						else
						{
							deadline = BackgroundSink.NowMillis() + 2000L;
						}
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
				}
				return;
			}
			catch (System.Exception)
			{
				return;
			}
			finally
			{
				try
				{
					this.Close();
					this.stopped = true;
				}
				catch (System.Exception)
				{
				}
			}
		}

		public void Stop()
		{
			this.stopped = true;
		}

		private static void WaitOn(object lockObject, int timeout)
		{
			System.Threading.Monitor.Wait(lockObject, timeout);
		}

		private static long NowMillis()
		{
			// Converts local ticks to milliseconds at 10,000 ticks each. Run only compares these
			// values with each other, so the subtracted offset does not change the timing.
			return (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
		}

		protected internal abstract void Open();

		protected internal abstract void WriteEntry(int p0, string p1, bool p2);

		protected internal abstract void Close();

		protected internal string Target;

		/// <summary>
		/// One lock shared by every sink instance, so console and file writes from different sinks
		/// never interleave.
		/// </summary>
		protected internal static object SyncRoot = new object();

		private ObjectList queue;

		private bool stopped;

		private string name;
	}
}
