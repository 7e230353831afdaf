/*
 * Computes HMAC through BCrypt as a KeyedHashAlgorithm for a named SHA algorithm. The hash handle
 * is created lazily on the first HashCore from the shared static ProviderCache and the current
 * Key. HashFinal reads the hash length and finishes the hash. Initialize and Dispose destroy the
 * handle, so the next HashCore starts a new computation.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
	internal class BCryptHmac : KeyedHashAlgorithm {
		/// <summary>
		/// Shared by every instance, so a cache setting disabled by one instance applies to all.
		/// </summary>
		private static ProviderCache providers = new ProviderCache();
		private readonly string algorithmName;
		private IntPtr hashHandle = IntPtr.Zero;

		~BCryptHmac() {
			if (hashHandle != IntPtr.Zero) {
				BCryptNative.DestroyHash(hashHandle);
				hashHandle = IntPtr.Zero;
			}
		}
		protected override void Dispose(bool disposing) {
			// Destroys the native hash handle before the base class disposes.
			Initialize();
			base.Dispose(disposing);
		}
		protected BCryptHmac(string algorithm, byte[] key) {
			algorithmName = algorithm;
			if (key == null) {
				// A null key becomes an empty array, so the key-less subclass constructors still
				// work.
				key = new byte[0];
			}
			Key = key;
			HashSizeValue = AlgorithmFactory.GetHashSize(algorithm);
		}
		private void CreateHashHandle(string algorithm, byte[] key) {
			if (hashHandle != IntPtr.Zero) {
				BCryptNative.DestroyHash(hashHandle);
				hashHandle = IntPtr.Zero;
			}
			IntPtr provider = providers.GetProvider(algorithm);
			if (provider == IntPtr.Zero) {
				throw new CngException(1005, "Keyed hash algorithm " + algorithm + " is not supported.");
			}
			// The reusable flag is tried while the cache allows it. If creation fails with it but
			// succeeds without it, the cache is turned off for later handles.
			int flags = providers.IsCacheEnabled() ? BCryptNative.ReusableFlag : 0;
			int status = BCryptNative.CreateHash(provider, out hashHandle, IntPtr.Zero, 0, key, key.Length, flags);
			if (status != 0 && providers.IsCacheEnabled()) {
				status = BCryptNative.CreateHash(provider, out hashHandle, IntPtr.Zero, 0, key, key.Length, 0);
				if (status == 0) {
					providers.SetCacheEnabled(false);
				}
			}
			if (status != 0) {
				throw new CngException(1005, "Cannot create HMAC " + algorithm + ". Error: " + status);
			}
		}
		public override void Initialize() {
			if (hashHandle != IntPtr.Zero) {
				BCryptNative.DestroyHash(hashHandle);
				hashHandle = IntPtr.Zero;
			}
		}
		protected override void HashCore(byte[] array, int offset, int count) {
			if (hashHandle == IntPtr.Zero) {
				CreateHashHandle(algorithmName, Key);
			}
			byte[] data;
			// The array is passed directly only when it is covered whole; otherwise the slice is
			// copied to a zero-based array.
			if (offset == 0 && array.Length == count) {
				data = array;
			} else {
				data = new byte[count];
				Array.Copy(array, offset, data, 0, count);
			}
			int status = BCryptNative.HashData(hashHandle, data, count, 0);
			if (status != 0) {
				throw new CngException(1005, "Cannot hash data. Error: " + status);
			}
		}
		protected override byte[] HashFinal() {
			int length = BitConverter.ToInt32(BCryptNative.GetProperty(hashHandle, BCryptNative.HashLength), 0);
			byte[] hash = new byte[length];
			int status = BCryptNative.FinishHash(hashHandle, hash, length, 0);
			if (status != 0) {
				throw new CngException(1005, "Cannot finish hash. Error: " + status);
			}
			return hash;
		}
	}
}
