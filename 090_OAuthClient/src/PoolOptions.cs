/*
 * Holds the settings ConnectionPool2 reads: InitialSize for prefilling, MaxSize as the cap and
 * semaphore ceiling, Lifetime and StaleThreshold for expiry, and WaitTimeout for acquire waits.
 * MaxSize must be at least 1, or the Semaphore constructor throws ArgumentOutOfRangeException.
 */
using System;

namespace OAuthClient
{
	internal class PoolOptions {
		public Int32 InitialSize;

		public Int32 MaxSize;

		public Int32 Lifetime;

		public Int32 StaleThreshold;

		public Int32 WaitTimeout;

		public Boolean Pooling;

		public Boolean ValidateOnAcquire;

		public PoolOptions(Int32 initialSize, Int32 maxSize, Int32 lifetime, Int32 staleThreshold, Int32 waitTimeout, Boolean pooling, Boolean validateOnAcquire) {
			InitialSize = initialSize;
			MaxSize = maxSize;
			Lifetime = lifetime;
			StaleThreshold = staleThreshold;
			WaitTimeout = waitTimeout;
			Pooling = pooling;
			ValidateOnAcquire = validateOnAcquire;
		}
	}
}
