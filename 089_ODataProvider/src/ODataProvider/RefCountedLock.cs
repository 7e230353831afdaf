/*
 * Base for per-key entries with a reference count that changes atomically and two abstract value
 * factories taking four strings each.
 */
using System.Threading;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal abstract class RefCountedLock : IValueFactory
	{
		private int refCount;

		public abstract object CreateValue(string first, string second, string third, string fourth);
		public abstract object CreateValueAlt(string first, string second, string third, string fourth);
		public void Retain()
		{
			System.Threading.Interlocked.Increment(ref refCount);
		}

		/// <summary>
		/// Returns the count after decrementing, and ReferenceCache removes the entry when this
		/// returns 0.
		/// </summary>
		public int Release()
		{
			return System.Threading.Interlocked.Decrement(ref refCount);
		}
	}
}
