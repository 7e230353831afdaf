using System;
using System.Runtime.InteropServices;

namespace SqlFunctions
{
	/// <summary>
	/// The Windows CNG primitives (bcrypt.dll) that the native HMAC and AES paths call: providers,
	/// hash objects, symmetric keys and their properties. The calls return the NTSTATUS, 0 on success;
	/// SetProperty and GetProperty throw a CngException on a failure.
	/// </summary>
	internal static class BCryptNative
	{
		public const string Sha1Algorithm = "SHA1";
		public const string Sha256Algorithm = "SHA256";
		public const string Sha384Algorithm = "SHA384";
		public const string Sha512Algorithm = "SHA512";

		public const string ChainingMode = "ChainingMode";
		public const string ChainModeCbc = "ChainingModeCBC\0";
		public const string ChainModeEcb = "ChainingModeECB\0";
		public const string ChainModeCfb = "ChainingModeCFB\0";
		public const string HashLength = "HashDigestLength";
		public const string ObjectLength = "ObjectLength";
		public const string MessageBlockLength = "MessageBlockLength";
		public const string KeyDataBlob = "KeyDataBlob";

		public const int HmacFlag = 0x8;
		public const int ReusableFlag = 0x20;

		/// <summary>BCRYPT_KEY_DATA_BLOB_MAGIC ("KDBM"), the first field of a key data blob.</summary>
		public static readonly byte[] KeyDataBlobMagic = BitConverter.GetBytes(0x4d42444b);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptOpenAlgorithmProvider", CharSet = CharSet.Unicode)]
		public static extern int OpenAlgorithmProvider(out IntPtr algorithm, string algId, string implementation, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
		public static extern int CloseAlgorithmProvider(IntPtr algorithm, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptCreateHash")]
		public static extern int CreateHash(IntPtr algorithm, out IntPtr hash, IntPtr hashObject, int hashObjectLength, byte[] secret, int secretLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptHashData")]
		public static extern int HashData(IntPtr hash, byte[] input, int inputLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptFinishHash")]
		public static extern int FinishHash(IntPtr hash, byte[] output, int outputLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyHash")]
		public static extern int DestroyHash(IntPtr hash);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptImportKey", CharSet = CharSet.Unicode)]
		public static extern uint ImportKey(IntPtr algorithm, IntPtr importKey, string blobType, out IntPtr key, IntPtr keyObject, int keyObjectLength, byte[] input, int inputLength, uint flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateSymmetricKey")]
		public static extern int GenerateSymmetricKey(IntPtr algorithm, out IntPtr key, byte[] keyObject, int keyObjectLength, byte[] secret, int secretLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
		public static extern int DestroyKey(IntPtr key);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
		public static extern int Encrypt(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int written, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
		public static extern int Decrypt(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int written, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty", CharSet = CharSet.Unicode)]
		private static extern int NativeSetProperty(IntPtr handle, string property, byte[] input, int inputLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptGetProperty", CharSet = CharSet.Unicode)]
		private static extern int NativeGetProperty(IntPtr handle, string property, byte[] output, int outputLength, out int result, int flags);

		/// <summary>A property of a key handle; the status is returned.</summary>
		public static int SetKeyProperty(IntPtr key, string property, byte[] value, int length, int flags)
		{
			return NativeSetProperty(key, property, value, length, flags);
		}

		/// <summary>A property of a provider; the status is returned.</summary>
		public static int TrySetProperty(IntPtr handle, string property, byte[] value, int flags)
		{
			return NativeSetProperty(handle, property, value, value.Length, flags);
		}

		public static void SetProperty(IntPtr handle, string property, byte[] value)
		{
			int status = TrySetProperty(handle, property, value, 0);
			if (status != 0)
			{
				throw new CngException(1005, "Cannot set property " + property + ". Error: " + status);
			}
		}

		/// <summary>The value of a property: its size asked first, then the bytes.</summary>
		public static byte[] GetProperty(IntPtr handle, string property)
		{
			int size;
			int status = NativeGetProperty(handle, property, null, 0, out size, 0);
			if (status == 0)
			{
				byte[] value = new byte[size];
				status = NativeGetProperty(handle, property, value, size, out size, 0);
				if (status == 0)
				{
					return value;
				}
			}
			throw new CngException(1005, "Cannot get property " + property + ". Error: " + status);
		}
	}
}
