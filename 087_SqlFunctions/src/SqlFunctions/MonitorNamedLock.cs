using EvdeFen.Sql;
using System;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// In-process named lock. State per name lives in a static table, so all instances with the
	/// same name in this process share it.
	/// </summary>
	internal sealed class MonitorNamedLock : NamedLock
	{
		internal sealed class LockState
		{
			public object Gate = new object();

			/// <summary>
			/// Starts signaled so the first Wait on a new name passes at once.
			/// </summary>
			public bool signaled = true;
		}

		private static readonly object syncRoot = new object();

		private static readonly TypedHashtable<string, MonitorNamedLock.LockState> states = new TypedHashtable<string, MonitorNamedLock.LockState>();

		private string name;

		public MonitorNamedLock(string name)
		{
			this.name = name;
		}

		public override void Wait(int timeout)
		{
			MonitorNamedLock.LockState state;
			// Lookup and creation happen under one global lock, so all callers of a name share one
			// state. The signal is taken under that state's lock, so only one caller claims it.
			lock (MonitorNamedLock.syncRoot)
			{
				if (MonitorNamedLock.states.ContainsKey(this.name))
				{
					state = MonitorNamedLock.states.Get(this.name);
				}
				else
				{
					state = new MonitorNamedLock.LockState();
					MonitorNamedLock.states.Put(this.name, state);
				}
			}
			// Wait until the signal can be taken; if the timeout passes first the caller does not
			// proceed and ReplicateBusyException is thrown.
			lock (state)
			{
				try
				{
					while (!state.signaled)
					{
						if (!Monitor.Wait(state, timeout))
						{
							break;
						}
					}
				}
				catch (Exception)
				{
					throw new ReplicateBusyException("Replicate is busy.");
				}
				if (!state.signaled)
				{
					throw new ReplicateBusyException("Replicate is busy.");
				}
				state.signaled = false;
			}
		}

		/// <summary>
		/// Marks the name free and wakes one waiter. The woken waiter clears signaled, so only one
		/// caller passes.
		/// </summary>
		public override void Pulse()
		{
			lock (MonitorNamedLock.syncRoot)
			{
				string key = this.name;
				if (MonitorNamedLock.states.ContainsKey(key))
				{
					MonitorNamedLock.LockState state = MonitorNamedLock.states.Get(this.name);
					lock (state)
					{
						state.signaled = true;
						Monitor.Pulse(state);
					}
				}
			}
		}
	}
}
