using System;
using System.Runtime.InteropServices;

namespace DataAccess
{
	/// <summary>
	/// The Windows CNG primitives (bcrypt.dll) of the native 3DES cipher (TripleDesCipher) and the Diffie-Hellman key
	/// agreement (DiffieHellmanKeys), and the DSA key blobs of NativeDsaAlgorithm, under the names they call, like 087's readable twin BCryptNative. The calls give the
	/// NTSTATUS, 0 on success; the three-argument a (a provider property that must take) throws.
	/// </summary>
	internal static class CngNativeMethods
	{
		/// <summary>The algorithm names: Diffie-Hellman.</summary>
		public const string G = "DH";

		/// <summary>The provider properties: the chaining mode, the CFB feedback size, the key object's size, the DH parameters.</summary>
		public const string bsd = "ChainingMode";
		public const string e = "MessageBlockLength";
		public const string v = "ObjectLength";
		public const string I = "DHParameters";

		/// <summary>The chaining modes, as the zero-terminated texts the property takes: CBC, ECB, CFB.</summary>
		public const string bry = "ChainingModeCBC\0";
		public const string y = "ChainingModeECB\0";
		public const string N = "ChainingModeCFB\0";

		/// <summary>The key blob types: a symmetric key's data, a DH public key, a DH private key.</summary>
		public const string bsp = "KeyDataBlob";
		public const string F = "DHPUBLICBLOB";
		public const string m = "DHPRIVATEBLOB";
		public const string j = "DSAPUBLICBLOB";
		public const string bsr = "DSAPRIVATEBLOB";

		/// <summary>The key derivation functions: a hash of the secret, the raw secret (little-endian, as CNG gives it).</summary>
		public const string bss = "HASH";
		public const string A = "TRUNCATE";

		/// <summary>The parameter kinds of the hash derivation: its hash, the bytes put before and after the secret.</summary>
		public const int bsm = 0;
		public const int bsn = 1;
		public const int bso = 2;

		/// <summary>The blob magic numbers: a key data blob ("KDBM"), DH parameters ("DHPM"), a DH public ("DHPB") and private ("DHPV") key.</summary>
		public static readonly byte[] bsi = BitConverter.GetBytes(0x4d42444b);
		public static readonly byte[] u = BitConverter.GetBytes(0x4d504844);
		public static readonly byte[] bsj = BitConverter.GetBytes(0x42504844);
		public static readonly byte[] bsk = BitConverter.GetBytes(0x56504844);

		/// <summary>The DSA blob magic numbers: public ("DSPB") and private ("DSPV") keys up to 1024 bits, and their second form ("DPB2", "DPV2").</summary>
		public static readonly byte[] w = BitConverter.GetBytes(0x42505344);
		public static readonly byte[] bsh = BitConverter.GetBytes(0x56505344);
		public static readonly byte[] s = BitConverter.GetBytes(0x32425044);
		public static readonly byte[] V = BitConverter.GetBytes(0x32565044);

		/// <summary>A parameter of a key derivation (BCryptBuffer): its length G, its kind C, its value F.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct BCryptBuffer
		{
			public int G;
			public int C;
			public IntPtr F;
		}

		/// <summary>The parameter list of a key derivation (BCryptBufferDesc): its version O, its count L, the array G.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct BCryptBufferDesc
		{
			public int O;
			public int L;
			public IntPtr G;
		}

		[DllImport("bcrypt.dll", EntryPoint = "BCryptOpenAlgorithmProvider", CharSet = CharSet.Unicode)]
		public static extern int a(out IntPtr algorithm, string algId, string implementation, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
		public static extern int x(IntPtr algorithm, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptImportKey", CharSet = CharSet.Unicode)]
		public static extern uint L(IntPtr algorithm, IntPtr importKey, string blobType, out IntPtr key, IntPtr keyObject, int keyObjectLength, byte[] input, int inputLength, uint flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
		public static extern int Y(IntPtr key);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
		public static extern int K(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int written, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
		public static extern int Q(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int written, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateKeyPair")]
		public static extern int T(IntPtr algorithm, out IntPtr key, int length, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptFinalizeKeyPair")]
		public static extern int R(IntPtr key, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptImportKeyPair", CharSet = CharSet.Unicode)]
		public static extern int f(IntPtr algorithm, IntPtr importKey, string blobType, ref IntPtr key, byte[] input, int inputLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptExportKey", CharSet = CharSet.Unicode)]
		public static extern int r(IntPtr key, IntPtr exportKey, string blobType, byte[] output, int outputLength, out int result, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptSecretAgreement")]
		public static extern int Y(IntPtr privateKey, IntPtr publicKey, ref IntPtr secret, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDeriveKey", CharSet = CharSet.Unicode)]
		public static extern int Q(IntPtr secret, string kdf, ref BCryptBufferDesc parameters, byte[] derived, uint derivedLength, out uint result, uint flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptDestroySecret")]
		public static extern int a(IntPtr secret);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty", CharSet = CharSet.Unicode)]
		private static extern int SetProperty(IntPtr handle, string property, byte[] input, int inputLength, int flags);

		[DllImport("bcrypt.dll", EntryPoint = "BCryptGetProperty", CharSet = CharSet.Unicode)]
		private static extern int GetProperty(IntPtr handle, string property, byte[] output, int outputLength, out int result, int flags);

		/// <summary>A property set; the status is returned.</summary>
		public static int J(IntPtr handle, string property, byte[] value, int flags)
		{
			return SetProperty(handle, property, value, value.Length, flags);
		}

		/// <summary>A property that must take, as 087's BCryptNative.SetProperty.</summary>
		public static void a(IntPtr handle, string property, byte[] value)
		{
			int status = J(handle, property, value, 0);
			if (status != 0)
			{
				throw new EdiException(1005, "Cannot set property " + property + ". Error: " + status);
			}
		}

		/// <summary>The value of a property: its size asked first, then the bytes.</summary>
		public static byte[] g(IntPtr handle, string property)
		{
			int size;
			int status = GetProperty(handle, property, null, 0, out size, 0);
			if (status == 0)
			{
				byte[] value = new byte[size];
				status = GetProperty(handle, property, value, size, out size, 0);
				if (status == 0)
				{
					return value;
				}
			}
			throw new EdiException(1005, "Cannot get property " + property + ". Error: " + status);
		}
	}
}
