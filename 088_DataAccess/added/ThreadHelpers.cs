using System.Threading;

namespace DataAccess
{
	/// <summary>
	/// Waiting on a lock object and waking its waiters: f(obj, ms) / Wait(obj, ms) waits up to so many milliseconds for
	/// a signal, f(obj) wakes every waiting thread (after the caller queued work for them).
	/// </summary>
	internal static class LockHelper
	{
		public static void f(object syncRoot, int milliseconds)
		{
			lock (syncRoot)
			{
				Monitor.Wait(syncRoot, milliseconds);
			}
		}

		public static void Wait(object syncRoot, int milliseconds) { f(syncRoot, milliseconds); }

		public static void f(object syncRoot)
		{
			lock (syncRoot)
			{
				Monitor.PulseAll(syncRoot);
			}
		}
	}

	/// <summary>The same for the event queues: Y(obj, ms) waits for a signal, k(obj) wakes every waiting thread; x() is the running thread.</summary>
	internal static class ThreadSync
	{
		public static void Y(object syncRoot, int milliseconds) { LockHelper.f(syncRoot, milliseconds); }

		public static void k(object syncRoot) { LockHelper.f(syncRoot); }

		/// <summary>The running thread.</summary>
		public static Thread x() { return Thread.CurrentThread; }
	}
}
