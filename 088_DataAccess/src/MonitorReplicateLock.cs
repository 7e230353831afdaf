/*
 * Coordinates waits and wake-ups per lock name within one process. SignalReplicate marks a name's
 * state as signaled and pulses it. WaitForReplicate either consumes that signal or blocks until a
 * pulse arrives or the timeout passes. States live in a static map guarded by syncRoot, so every
 * instance with the same name shares one state.
 */
using EvdeFen.Sql;
using System.Threading;

namespace DataAccess
{
   class MonitorReplicateLock : ReplicateLock
	{
		class LockState
		{
			public object monitor = new object();
			/// <summary>
			/// Starts as true, so the first wait on a new name returns at once and consumes the
			/// signal.
			/// </summary>
			public bool isSignaled = true;
		}

		private static readonly object syncRoot = new object();
		private static readonly KeyValueMap<string, LockState> states = new KeyValueMap<string, LockState>();

		private string name;

		/*
		 * The constructor.
		 */
		public MonitorReplicateLock(string lockName)
		{
			name = lockName;
		}

		public override void WaitForReplicate(int timeout)
		{
			LockState state;
            lock (syncRoot)
			{
				if (states.ContainsKey(name))
				{
					state = states.J(name);
				}
				else
				{
					state = new LockState();
					states.x(name, state);
				}

				if (state.isSignaled)
				{
					// We have a pending wake up.
					state.isSignaled = false;
					return;
				}
			}

            // The map lock is released before blocking so that signalers can reach the state.
            // Monitor.Wait needs this lock on state to be held. A timeout returns normally and
            // leaves isSignaled as it is.
            lock(state)
            {
                try
                {
                    // Wait for a wake up, and consume the signal that woke us.
                    if (Wait(state, timeout))
                    {
                        state.isSignaled = false;
                    }
                }
                catch (System.Exception)
                {
                    // Any failure while waiting is reported as busy, and the original exception is
                    // not attached.
                    throw new ReplicateBusyException("Replicate is busy.");
                }
            }
			
		}

		public override void SignalReplicate()
		{
            lock (syncRoot)
			{
				string key = name;

				// If the status object exists then pulse the wake up.
				if (states.ContainsKey(key))
				{
					LockState state = states.J(name);

					// Set a pending wake up.
					state.isSignaled = true;

                    lock(state){
                        Pulse(state);
                    }
				}
			}
		}

        private static bool Wait(object target, int timeout)
        {
            return Monitor.Wait(target, timeout);
        }

        private static void Pulse(object target)
        {
            Monitor.Pulse(target);
        }
	}
}
