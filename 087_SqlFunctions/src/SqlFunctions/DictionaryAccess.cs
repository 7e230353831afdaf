/*
 * Thin static wrappers over Array.Copy, the current thread, Monitor wait and pulse, and
 * IDictionary indexing and count. ByteCodec.Slice copies through CopyBytes.
 */
using SqlFunctions;
using System;

namespace SqlFunctions {
internal sealed partial class DictionaryAccess {
	public static void CopyBytes(byte[] a, int b, byte[] d, int e, int f) {
		System.Array.Copy((System.Array)a, b, (System.Array)d, e, f);
	}

	public static System.Threading.Thread CurrentThread() {
		return System.Threading.Thread.CurrentThread;
	}

	/// <summary>
	/// Monitor.PulseAll and Monitor.Wait require the caller to hold the lock on the object,
	/// otherwise they throw SynchronizationLockException.
	/// </summary>
	public static void PulseAll(object a) {
		System.Threading.Monitor.PulseAll(a);
	}

	/// <summary>
	/// The second argument is a timeout in milliseconds.
	/// </summary>
	public static void Wait(object a, int b) {
		System.Threading.Monitor.Wait(a, b);
	}

	public static object Get(System.Collections.IDictionary a, object b) {
		return a[b];
	}

	public static void Set(System.Collections.IDictionary a, object b, object d) {
		a[b] = d;
	}

	public static int Count(System.Collections.IDictionary a) {
		return a.Count;
	}
}
}
