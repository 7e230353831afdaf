// IcmpNative.cs's SSPI client: SecHandle and SystemNTLM's five calls over secur32.dll (Windows SDK sspi.h signatures);
// no other part holds SSPI code; IcmpNative is its caller.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	// sspi.h SecHandle (CredHandle / CtxtHandle): two pointer-sized words, both zero when unset
	[StructLayout(LayoutKind.Sequential)]
	internal struct SecHandle
	{
		public IntPtr dwLower;
		public IntPtr dwUpper;

		// whether the handle was never set (or has been freed)
		public bool IsEmpty { get { return dwLower == IntPtr.Zero && dwUpper == IntPtr.Zero; } }
	}

	// sspi.h SEC_WINNT_AUTH_IDENTITY_W: explicit user, domain and password (Flags 2 = SEC_WINNT_AUTH_IDENTITY_UNICODE)
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal sealed class SEC_WINNT_AUTH_IDENTITY_W
	{
		public string User;
		public int UserLength;
		public string Domain;
		public int DomainLength;
		public string Password;
		public int PasswordLength;
		public int Flags = 2;
	}

	// IcmpNative's NTLM client: token, message decryption, names and freeing of the SSPI handles
	internal static unsafe class SystemNTLM
	{
		[DllImport("secur32.dll", CharSet = CharSet.Unicode)]
		private static extern int AcquireCredentialsHandleW(string principal, string package, int credentialUse, IntPtr logonId, SEC_WINNT_AUTH_IDENTITY_W authData, IntPtr getKeyFn, IntPtr getKeyArgument, ref SecHandle credential, out long expiry);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode)]
		private static extern int InitializeSecurityContextW(ref SecHandle credential, SecHandle* context, string targetName, int contextReq, int reserved1, int targetDataRep, SecBufferDesc* input, int reserved2, ref SecHandle newContext, SecBufferDesc* output, out int contextAttr, out long expiry);

		[DllImport("secur32.dll")]
		private static extern int CompleteAuthToken(ref SecHandle context, SecBufferDesc* token);

		[DllImport("secur32.dll")]
		private static extern int DecryptMessage(ref SecHandle context, SecBufferDesc* message, uint sequenceNo, out uint qop);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode)]
		private static extern int QueryContextAttributesW(ref SecHandle context, int attribute, void* buffer);

		[DllImport("secur32.dll", CharSet = CharSet.Unicode)]
		private static extern int QueryCredentialsAttributesW(ref SecHandle credential, int attribute, void* buffer);

		[DllImport("secur32.dll")]
		private static extern int FreeContextBuffer(IntPtr buffer);

		[DllImport("secur32.dll")]
		private static extern int DeleteSecurityContext(ref SecHandle context);

		[DllImport("secur32.dll")]
		private static extern int FreeCredentialsHandle(ref SecHandle credential);

		// IcmpNative.FreeSecurityHandles: deletes the context, frees the credentials and clears both handles
		public static void FreeHandles(ref SecHandle context, ref SecHandle credentials)
		{
			if (!context.IsEmpty) DeleteSecurityContext(ref context);
			if (!credentials.IsEmpty) FreeCredentialsHandle(ref credentials);
			context = default(SecHandle);
			credentials = default(SecHandle);
		}

		// IcmpNative.GetAuthToken: the next token of the package's handshake (credentials acquired on first use; the
		// challenge, when given, answered on previousContext); ISC_REQ_INTEGRITY is added when useIntegrity
		public static byte[] GetAuthenticationToken(string package, string user, string password, string domain, string target, byte[] challenge, bool useCurrentUser, ref SecHandle context, ref SecHandle credentials, ref SecHandle previousContext, bool useIntegrity, int flags)
		{
			if (credentials.IsEmpty)
			{
				SEC_WINNT_AUTH_IDENTITY_W identity = useCurrentUser ? null : new SEC_WINNT_AUTH_IDENTITY_W
				{
					User = user, UserLength = user == null ? 0 : user.Length,
					Domain = domain, DomainLength = domain == null ? 0 : domain.Length,
					Password = password, PasswordLength = password == null ? 0 : password.Length
				};
				int acquired = AcquireCredentialsHandleW(null, package, 2 /* SECPKG_CRED_OUTBOUND */, IntPtr.Zero, identity, IntPtr.Zero, IntPtr.Zero, ref credentials, out _);
				if (acquired != 0) throw new Win32Exception(acquired);
			}
			SecHandle previous = previousContext;
			fixed (byte* input = challenge)
			{
				SecBuffer inBuffer = new SecBuffer { cbBuffer = challenge == null ? 0 : challenge.Length, BufferType = 2 /* SECBUFFER_TOKEN */, pvBuffer = input };
				SecBufferDesc inDesc = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = &inBuffer };
				SecBuffer outBuffer = new SecBuffer { cbBuffer = 0, BufferType = 2, pvBuffer = null };
				SecBufferDesc outDesc = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = &outBuffer };
				int req = flags | 0x100 /* ISC_REQ_ALLOCATE_MEMORY */ | (useIntegrity ? 0x10000 /* ISC_REQ_INTEGRITY */ : 0);
				int status = InitializeSecurityContextW(ref credentials, previous.IsEmpty ? null : &previous, target, req, 0, 0x10 /* SECURITY_NATIVE_DREP */,
					challenge == null ? null : &inDesc, 0, ref context, &outDesc, out _, out _);
				if (status == 0x90313 || status == 0x90314) // SEC_I_COMPLETE_NEEDED, SEC_I_COMPLETE_AND_CONTINUE
				{
					status = CompleteAuthToken(ref context, &outDesc);
				}
				byte[] token = new byte[outBuffer.pvBuffer == null ? 0 : outBuffer.cbBuffer];
				if (outBuffer.pvBuffer != null)
				{
					Marshal.Copy((IntPtr)outBuffer.pvBuffer, token, 0, token.Length);
					FreeContextBuffer((IntPtr)outBuffer.pvBuffer);
				}
				previousContext = previous;
				if (status < 0) throw new Win32Exception(status);
				return token;
			}
		}

		// IcmpNative.DecryptNtlmMessage: unseals the first length bytes of message (signature trailer first, then data);
		// signed tells whether the sender only signed it (SECQOP_WRAP_NO_ENCRYPT)
		public static byte[] DecryptMessage(SecHandle context, byte[] message, int length, ref bool signed)
		{
			int* sizes = stackalloc int[4]; // SecPkgContext_Sizes: cbMaxToken, cbMaxSignature, cbBlockSize, cbSecurityTrailer
			int status = QueryContextAttributesW(ref context, 0 /* SECPKG_ATTR_SIZES */, sizes);
			if (status != 0) throw new Win32Exception(status);
			int trailer = Math.Min(sizes[3], length);
			byte[] data = new byte[length];
			Array.Copy(message, data, length);
			fixed (byte* p = data)
			{
				SecBuffer* buffers = stackalloc SecBuffer[2];
				buffers[0] = new SecBuffer { cbBuffer = trailer, BufferType = 2 /* SECBUFFER_TOKEN */, pvBuffer = p };
				buffers[1] = new SecBuffer { cbBuffer = length - trailer, BufferType = 1 /* SECBUFFER_DATA */, pvBuffer = p + trailer };
				SecBufferDesc desc = new SecBufferDesc { ulVersion = 0, cBuffers = 2, pBuffers = buffers };
				status = DecryptMessage(ref context, &desc, 0, out uint qop);
				if (status != 0) throw new Win32Exception(status);
				signed = qop == 0x80000001;
				byte[] plain = new byte[buffers[1].cbBuffer];
				Marshal.Copy((IntPtr)buffers[1].pvBuffer, plain, 0, plain.Length);
				return plain;
			}
		}

		// IcmpNative.GetContextAttrNames: the context's user name (SECPKG_ATTR_NAMES), or null
		public static string QueryContextAttrNames(SecHandle context)
		{
			IntPtr names = IntPtr.Zero;
			if (context.IsEmpty || QueryContextAttributesW(ref context, 1, &names) != 0) return null;
			return TakeName(names);
		}

		// IcmpNative.GetCredentialsAttrNames: the credentials' user name (SECPKG_CRED_ATTR_NAMES), or null
		public static string QueryCredentialsAttrNames(SecHandle credentials)
		{
			IntPtr names = IntPtr.Zero;
			if (credentials.IsEmpty || QueryCredentialsAttributesW(ref credentials, 1, &names) != 0) return null;
			return TakeName(names);
		}

		// the UTF-16 name SSPI allocated, read and freed
		private static string TakeName(IntPtr names)
		{
			if (names == IntPtr.Zero) return null;
			string name = Marshal.PtrToStringUni(names);
			FreeContextBuffer(names);
			return name;
		}
	}
}
