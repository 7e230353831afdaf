using System;
using System.Runtime.InteropServices;

namespace DataAccess
{
	/// <summary>
	/// The Windows key storage calls (ncrypt.dll) of the native DSA key (NativeDsaAlgorithm), under the names it calls,
	/// like 087's readable twin CngEccKey. The calls give the status, 0 on success.
	/// </summary>
	internal static class NCryptNativeMethods
	{
		/// <summary>The software key storage provider.</summary>
		public const string K = "Microsoft Software Key Storage Provider";

		/// <summary>The export policy that lets the private key be exported as a plain blob, as 087's CngEccKey sets it.</summary>
		public const int G = 2;

		[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
		public static extern uint x(out IntPtr provider, string providerName, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
		public static extern uint I(IntPtr provider, out IntPtr key, string algId, string keyName, int legacyKeySpec, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
		public static extern uint k(IntPtr handle, string property, byte[] input, int inputLength, uint flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey")]
		public static extern uint T(IntPtr key, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
		public static extern uint E(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameters, out IntPtr key, byte[] data, int dataLength, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
		public static extern uint s(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameters, byte[] output, int outputLength, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash")]
		public static extern uint m(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashLength, byte[] signature, int signatureLength, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature")]
		public static extern uint a(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashLength, byte[] signature, int signatureLength, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
		private static extern uint FreeObject(IntPtr handle);

		/// <summary>A provider or key freed; the handle is zero after.</summary>
		public static uint D(ref IntPtr handle)
		{
			uint status = FreeObject(handle);
			handle = IntPtr.Zero;
			return status;
		}
	}
}
