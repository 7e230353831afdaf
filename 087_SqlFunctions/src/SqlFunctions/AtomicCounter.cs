/*
 * Wraps an int whose writes go through Interlocked; PagePipeline uses it for page counters and
 * slot states.
 */
using System.Threading;
namespace SqlFunctions {
	internal sealed class AtomicCounter {
		private int value;
		public AtomicCounter(int value) {
			this.value = value;
		}
		public AtomicCounter() : this(0) { }
		public int Get() {
			return this.value;
		}
		/// <summary>
		/// Returns the value from before the increment: a value of 5 returns 5 and leaves 6.
		/// </summary>
		public int GetAndIncrement() {
			return Interlocked.Increment(ref this.value) - 1;
		}
		public void Set(int value) {
			Interlocked.Exchange(ref this.value, value);
		}
	}
}
