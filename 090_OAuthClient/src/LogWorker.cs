/*
 * Serves as the base for the thread body that drains a shared list of LogEntry values into a
 * destination that subclasses open, write and close. Run copies and clears the list under its
 * lock, writes the copy outside the lock, and waits up to 100 ms on the list when nothing arrived.
 * It ends after 2000 ms with no entries, after Stop, or on an exception.
 */
using System;

namespace OAuthClient
{
	internal abstract class LogWorker
	{

        public LogWorker(string a, string b, ItemList2 g)
		{
			location = a;
			target = b;
			pending = g;
			stopRequested = false;
		}

        // Interface
        protected internal abstract void Open();
        /// <summary>
        /// The last argument is true only for the final entry of each batch.
        /// </summary>
        protected internal abstract void WriteEntry(int p0, string p1, bool p2);
        protected internal abstract void Close();
		
		// Functions
		public void Run()
		{
			stopRequested = false;
			
			// When StringUtil2.Tk(target) is true, Run returns before the try, so neither Open nor
			// Close is called.
			if (StringUtil2.Tk(target))
			{
				stopRequested = true;
				return ;
			}
			
			try
			{
				Open();
				
                // Seeing the stop flag at the top of a pass lets that pass still write whatever
                // was queued, so entries queued before Stop are not lost.
                bool a = false;
                long b = CurrentMillis()+2000;
                while (true) {
                    if (stopRequested)
                        a = true;

                    ItemList2 g;
                    int i;
                    lock(pending) {
                        g = (ItemList2)pending.Clone();
                        pending.Clear();
                    }
                    i = g.D();
                    // Idle exit: the deadline moves to 2000 ms after each non-empty batch, and the
                    // loop ends on the first empty batch past it.
                    if (CurrentMillis() > b && i == 0)
                        break;
                    for (int n = 0; n < i; n++)
                    {
                        LogEntry p = (LogEntry)g.q(n);
                        WriteEntry(p.Level(), p.Message(), n==i-1);
                    }
                    lock (pending)
                    {
                        if (stopRequested && a)
                        {
                            break;
                        }

                        // If nothing was pending, wait until notified or the time out.
                        if (i == 0)
                        {
                            // Monitor.Wait releases the lock while waiting, and the channel's
                            // PulseAll after enqueuing wakes it early.
                            WaitOn(pending, 100);
                        }
                        else
                        {
                            b = CurrentMillis() + 2000;
                        }

                    }
                }
			}
			catch (System.Exception)
            {
                // Any exception ends the thread quietly; the finally block still attempts Close.
                return ;
			}
			finally
			{
				try
				{
					Close();
					stopRequested = true; // Clean up and exit
				}
				catch (System.Exception)
                {
                }
			}
		}

		// Stop the worker thread.
		public void Stop()
		{
			stopRequested = true;
		}

        private static void WaitOn(System.Object a, int b)
		{
			System.Threading.Monitor.Wait(a, b);
		}
		
		private static long CurrentMillis()
		{
			// Milliseconds since 1970 on the local clock; only differences between readings are
			// used.
			return (System.DateTime.Now.Ticks - 621355968000000000L) / 10000;
		}
		
		private string location;
		protected internal string target; // File Path
        private bool stopRequested; // Worker Thread stop requested
		private ItemList2 pending; // List of pending buffers

        protected internal static Object syncRoot = new Object();
	} //class LogWorker
}
