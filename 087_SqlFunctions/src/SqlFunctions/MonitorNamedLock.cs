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
			// Lookup, creation and taking the signal happen under one global lock, so only one
			// caller can claim a free name.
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
				if (state.signaled)
				{
					state.signaled = false;
					return;
				}
			}
			// After the timeout Wait returns whether or not it was pulsed; the caller proceeds
			// either way, and the signal stays cleared.
			lock (state)
			{
				try
				{
					Monitor.Wait(state, timeout);
				}
				catch (Exception)
				{
					throw new ReplicateBusyException("Replicate is busy.");
				}
			}
		}

		/// <summary>
		/// Marks the name free and wakes one waiter. The woken waiter does not clear signaled, so a
		/// later Wait can also pass.
		/// </summary>
		public override void Pulse()
		{
			lock (MonitorNamedLock.syncRoot)
			{
				string key = this.name;
				if (MonitorNamedLock.states.ContainsKey(key))
				{
					MonitorNamedLock.LockState state = MonitorNamedLock.states.Get(this.name);
					state.signaled = true;
					lock (state)
					{
						Monitor.Pulse(state);
					}
				}
			}
		}
	}
}
