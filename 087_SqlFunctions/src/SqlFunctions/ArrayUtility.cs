namespace SqlFunctions
{
	internal static partial class ArrayUtility
	{
		// DictionaryAccess.n (NotifyAll): wakes the threads waiting on the lock, which the caller holds
		public static void n(object a) { System.Threading.Monitor.PulseAll(a); }

		// DictionaryAccess.X (Wait): waits on the lock, which the caller holds, up to the given milliseconds
		public static void r(object a, int b) { System.Threading.Monitor.Wait(a, b); }
	}
}
