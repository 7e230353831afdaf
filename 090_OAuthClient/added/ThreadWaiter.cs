// ItemIterator names this class MonitorHelper.
global using MonitorHelper = OAuthClient.ThreadWaiter;

using System.Threading;

namespace OAuthClient
{
	/// <summary>Waiting on an object and waking its waiters (wait and notify on a monitor).</summary>
	internal static class ThreadWaiter
	{
		/// <summary>Waits until the object is signalled or the milliseconds have passed.</summary>
		public static void H(object monitor, int milliseconds)
		{
			lock (monitor)
			{
				Monitor.Wait(monitor, milliseconds);
			}
		}

		public static void Wait(object monitor, int milliseconds) { H(monitor, milliseconds); }

		/// <summary>Wakes every thread waiting on the object.</summary>
		public static void S(object monitor)
		{
			lock (monitor)
			{
				Monitor.PulseAll(monitor);
			}
		}

		public static void PulseAll(object monitor) { S(monitor); }

		/// <summary>The running thread.</summary>
		public static Thread CurrentThread() { return Thread.CurrentThread; }
	}
}
