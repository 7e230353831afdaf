/*
 * Lazily opens one HMAC provider handle each for SHA1, SHA256, SHA384 and SHA512, keeps it for
 * reuse and closes it only in the finalizer. Any other name returns IntPtr.Zero, which BCryptHmac
 * reports as unsupported. cacheEnabled records whether the reusable flag has worked.
 */
using System;

namespace SqlFunctions {
	internal sealed class ProviderCache {
		private IntPtr sha1Provider = IntPtr.Zero;
		private IntPtr sha256Provider = IntPtr.Zero;
		private IntPtr sha384Provider = IntPtr.Zero;
		private IntPtr sha512Provider = IntPtr.Zero;
		private bool cacheEnabled = true;

		~ProviderCache() {
			if (sha1Provider != IntPtr.Zero) {
				BCryptNative.CloseAlgorithmProvider(sha1Provider, 0);
				sha1Provider = IntPtr.Zero;
			}
			if (sha256Provider != IntPtr.Zero) {
				BCryptNative.CloseAlgorithmProvider(sha256Provider, 0);
				sha256Provider = IntPtr.Zero;
			}
			if (sha384Provider != IntPtr.Zero) {
				BCryptNative.CloseAlgorithmProvider(sha384Provider, 0);
				sha384Provider = IntPtr.Zero;
			}
			if (sha512Provider != IntPtr.Zero) {
				BCryptNative.CloseAlgorithmProvider(sha512Provider, 0);
				sha512Provider = IntPtr.Zero;
			}
		}
		public bool IsCacheEnabled() {
			return cacheEnabled;
		}
		public void SetCacheEnabled(bool enabled) {
			cacheEnabled = enabled;
		}
		/// <summary>
		/// The first request for an algorithm opens its provider, and later requests return the
		/// stored handle.
		/// </summary>
		public IntPtr GetProvider(string algorithm) {
			if (algorithm == "SHA1") {
				if (sha1Provider == IntPtr.Zero) {
					OpenProvider(BCryptNative.Sha1Algorithm, true, out sha1Provider);
				}
				return sha1Provider;
			}
			if (algorithm == "SHA256") {
				if (sha256Provider == IntPtr.Zero) {
					OpenProvider(BCryptNative.Sha256Algorithm, true, out sha256Provider);
				}
				return sha256Provider;
			}
			if (algorithm == "SHA384") {
				if (sha384Provider == IntPtr.Zero) {
					OpenProvider(BCryptNative.Sha384Algorithm, true, out sha384Provider);
				}
				return sha384Provider;
			}
			if (algorithm == "SHA512") {
				if (sha512Provider == IntPtr.Zero) {
					OpenProvider(BCryptNative.Sha512Algorithm, true, out sha512Provider);
				}
				return sha512Provider;
			}
			return IntPtr.Zero;
		}
		private void OpenProvider(string algorithm, bool isHmac, out IntPtr provider) {
			int flags = 0;
			if (isHmac) {
				flags |= BCryptNative.HmacFlag;
			}
			// Tries with the reusable flag first. If only the plain open succeeds, caching is
			// switched off, and if both fail it throws.
			int status = BCryptNative.OpenAlgorithmProvider(out provider, algorithm, null, flags | BCryptNative.ReusableFlag);
			if (status != 0) {
				status = BCryptNative.OpenAlgorithmProvider(out provider, algorithm, null, flags);
				if (status == 0) {
					cacheEnabled = false;
				}
			}
			if (status != 0) {
				throw new CngException(1005, "Cannot open algorithm provider: " + algorithm + ". Error: " + status);
			}
		}
	}
}
