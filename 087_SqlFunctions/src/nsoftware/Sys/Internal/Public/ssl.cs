using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using nsoftware.Sys;
using nsoftware.Sys.Internal.Public;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// A CERT_INFO struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct CERT_INFO
	{
		/// <summary>
		/// dwVersion.
		/// </summary>
		public uint dwVersion;
		/// <summary>
		/// SerialNumber.
		/// </summary>
		public CRYPT_BLOB SerialNumber;
		/// <summary>
		/// SignatureAlgorithm.
		/// </summary>
		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
		/// <summary>
		/// Issuer.
		/// </summary>
		public CRYPT_BLOB Issuer;
		/// <summary>
		/// NotBefore.
		/// </summary>
		public MYFILETIME NotBefore;
		/// <summary>
		/// NotAfter.
		/// </summary>
		public MYFILETIME NotAfter;
		/// <summary>
		/// Subject.
		/// </summary>
		public CRYPT_BLOB Subject;
		/// <summary>
		/// SubjectPublicKeyInfo.
		/// </summary>
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		/// <summary>
		/// IssuerUniqueId.
		/// </summary>
		public CRYPT_BIT_BLOB IssuerUniqueId;
		/// <summary>
		/// SubjectUniqueid.
		/// </summary>
		public CRYPT_BIT_BLOB SubjectUniqueId;
		/// <summary>
		/// cExtensions.
		/// </summary>
		public uint cExtension;
		/// <summary>
		/// rgExtensions.
		/// </summary>
		public CERT_EXTENSION* rgExtension;
	}

	/// <summary>
	/// A CRYPT_BIT_BLOB struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct CRYPT_BIT_BLOB
	{
		/// <summary>
		/// cbData.
		/// </summary>
		public int cbData;
		/// <summary>
		/// pbData.
		/// </summary>
		public byte* pbData;
		/// <summary>
		/// cUnusedBits.
		/// </summary>
		public int cUnusedBits;
	}

	/// <summary>
	/// A CERT_EXTENSION struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct CERT_EXTENSION
	{
		/// <summary>
		/// pszObjId.
		/// </summary>
		public byte* pszObjId;
		/// <summary>
		/// fCritical.
		/// </summary>
		public bool fCritical;
		/// <summary>
		/// Value.
		/// </summary>
		public CRYPT_BLOB Value;
	}

	/// <summary>
	/// A CERT_REQUEST_INFO struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_REQUEST_INFO
	{
		/// <summary>
		/// dwVersion.
		/// </summary>
		public int dwVersion;
		/// <summary>
		/// Subject.
		/// </summary>
		public CRYPT_BLOB Subject;
		/// <summary>
		/// SubjectPublicKeyInfo.
		/// </summary>
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		/// <summary>
		/// cAttribute.
		/// </summary>
		public int cAttribute;
		/// <summary>
		/// rgAttribute.
		/// </summary>
		public unsafe void* rgAttribute;
	}

	/// <summary>
	/// A CRYPT_BLOB struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BLOB
	{
		/// <summary>
		/// cbData.
		/// </summary>
		public int cbData;
		/// <summary>
		/// pbData.
		/// </summary>
		public IntPtr pbData;
	}

	/// <summary>
	/// A CERT_PUBLIC_KEY_INFO struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct CERT_PUBLIC_KEY_INFO
	{
		/// <summary>
		/// Algorithm.
		/// </summary>
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		/// <summary>
		/// PublicKey.
		/// </summary>
		public CRYPT_BIT_BLOB PublicKey;
	}

	/// <summary>
	/// A CRYPT_ALGORITHM_IDENTIFIER struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct CRYPT_ALGORITHM_IDENTIFIER
	{
		/// <summary>
		/// pszObjId.
		/// </summary>
		public byte* pszObjId;
		/// <summary>
		/// Parameters.
		/// </summary>
		public CRYPT_BLOB Parameters;
	}

	/// <summary>
	/// A MYFILETIME struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct MYFILETIME
	{
		/// <summary>
		/// dwLowDateTime.
		/// </summary>
		public uint dwLowDateTime;
		/// <summary>
		/// dwHighDateTime.
		/// </summary>
		public uint dwHighDateTime;
	}

	/// <summary>
	/// A CERT_CONTEXT struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_CONTEXT
	{
		/// <summary>
		/// dwCertEncodingType.
		/// </summary>
		public int dwCertEncodingType;
		/// <summary>
		/// pbCertEncoded.
		/// </summary>
		public byte* pbCertEncoded;
		/// <summary>
		/// cbCertEncoded.
		/// </summary>
		public uint cbCertEncoded;
		/// <summary>
		/// pCertInfo.
		/// </summary>
		public CERT_INFO* pCertInfo;
		/// <summary>
		/// hCertStore.
		/// </summary>
		public void* hCertStore;
	}

	/// <summary>
	/// A RASIPADDR struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct RASIPADDR
	{
		/// <summary>
		/// Four single bytes need no padding, so the struct is exactly 4 bytes and Octet1 lies at
		/// the lowest address; each octet is read as it lies in memory, with none of the byte-order
		/// conversion that reading them as one integer would need.
		/// </summary>
		public byte Octet1, Octet2, Octet3, Octet4;
	}

	/// <summary>
	/// A BLOBHEADER struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct BLOBHEADER
	{
		/// <summary>
		/// Natural alignment places bType at offset 0, bVersion at 1, reserved at 2 and aiKeyAlg at
		/// 4, for 8 bytes with no padding, so any data following a header in the same buffer starts
		/// at offset 8.
		/// </summary>
		internal byte bType;
		internal byte bVersion;
		/// <summary>
		/// Keeping this 16-bit field, even though nothing reads it, is what holds aiKeyAlg at
		/// offset 4; removing it would move aiKeyAlg to offset 2 and the struct size would no
		/// longer be 8.
		/// </summary>
		internal short reserved;
		internal int aiKeyAlg;
	}

	/// <summary>
	/// A LUID struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct LUID // Locally Unique IDentifier
	{
		/// <summary>
		/// Two 32-bit halves make an 8-byte value; because neither field is exposed, managed code
		/// can only carry the identifier as an opaque whole, copying it between native calls.
		/// </summary>
		private Int32 LowPart;
		private Int32 HighPart;
	}

	/// <summary>
	/// A CERT_TRUST_STATUS struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_TRUST_STATUS
	{
		/// <summary>
		/// Two signed 32-bit status words, 8 bytes in all; a status with the top bit set reads as
		/// negative, so test its bits with a mask rather than comparing with zero.
		/// </summary>
		public Int32 dwErrorStatus;
		public Int32 dwInfoStatus;
	}

	/// <summary>
	/// A CERT_CHAIN_POLICY_STATUS struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_CHAIN_POLICY_STATUS
	{
		/// <summary>
		/// The layout is four 32-bit fields followed by a pointer, which makes 20 bytes in a 32-bit
		/// process and 24 in a 64-bit one, where the pointer aligns to offset 16; a size written
		/// here therefore has to come from Marshal.SizeOf at run time, not from a constant.
		/// </summary>
		public Int32 cbSize;
		public UInt32 dwError;
		public UInt32 lChainIndex;
		public UInt32 lElementIndex;
		public unsafe void* pvExtraPolicyStatus;
	}

	/// <summary>
	/// A RSAPUBKEY struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RSAPUBKEY
	{
		/// <summary>
		/// Three Int32 fields make 12 bytes. bitlen counts bits, so the byte length of the matching
		/// modulus is bitlen / 8, for example 2048 gives 256.
		/// </summary>
		public Int32 magic;
		public Int32 bitlen;
		public Int32 pubexp;
	}

	/// <summary>
	/// Unicode charset together with LPWStr marshals both strings as pointers to null-terminated
	/// UTF-16 text; because the struct holds managed strings it is not blittable, so it has to be
	/// converted with Marshal methods such as PtrToStructure rather than read through a raw
	/// pointer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct NCryptKeyName
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszAlgid;
		/// <summary>
		/// On 64-bit these two 32-bit fields follow two 8-byte string pointers, which makes the
		/// struct 24 bytes; on 32-bit it is 16.
		/// </summary>
		public UInt32 dwLegacyKeySpec;
		public UInt32 dwFlags;
	} ;

	/// <summary>
	/// cBuffers tells how many BCryptBuffer entries lie back to back at pBuffers, and that memory
	/// must stay valid and fixed for as long as native code may read it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal unsafe struct NCryptBufferDesc
	{
		public uint ulVersion;
		public uint cBuffers;
		public BCryptBuffer* pBuffers;
	}

	/// <summary>
	/// cbBuffer gives the number of bytes at pvBuffer and BufferType tags what they hold; on 64-bit
	/// two uints plus a pointer make 16 bytes per entry, 12 on 32-bit, and that size is the stride
	/// of the pBuffers array.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BCryptBuffer
	{
		public uint cbBuffer;
		public uint BufferType;
		public IntPtr pvBuffer;
	} ;

	/// <summary>
	/// A GUIDData struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct GUIDData
	{
		/// <summary>
		/// Eight bytes laid out in declaration order with head first; they make up the trailing 8
		/// bytes of the 16-byte GUID below.
		/// </summary>
		public byte head, byte1, byte2, byte3, byte4, byte5, byte6, byte7;
	}
	/// <summary>
	/// A GUID struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct GUID
	{
		/// <summary>
		/// 4 + 2 + 2 + 8 = 16 bytes with no padding, because each field falls on its own alignment;
		/// Data1 to Data3 are integers, so their in-memory bytes follow the machine's byte order,
		/// while Data8 keeps its bytes in the listed order.
		/// </summary>
		public Int32 Data1;
		public Int16 Data2;
		public Int16 Data3;
		public GUIDData Data8;
	}

	/// <summary>
	/// For RAS API calls.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct MY_RASDIALDLG
	{
		/// <summary>
		/// Seven int fields take 28 bytes; the two IntPtr fields then align to 32 on 64-bit, which
		/// gives 48 bytes, or 36 on 32-bit, so dwSize must be set from the marshaled size of the
		/// struct on the platform in use.
		/// </summary>
		public int dwSize;
		public int hwndOwnder;
		public int dwFlags;
		public int xDlg;
		public int yDlg;
		public int dwSubEntry;
		public int dwError;
		public IntPtr reserved1;
		public IntPtr reserved2;
	}

	/// <summary>
	/// For NCrypt API calls.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct NCRYPT_PROTECT_STREAM_INFO
	{
		/// <summary>
		/// The delegate is marshaled as a native function pointer, so the managed delegate object
		/// has to stay referenced for as long as native code can call it; otherwise garbage
		/// collection can reclaim it while the pointer is still in use.
		/// </summary>
		public WinSSL.PFNCryptStreamOutputCallbackDelegate pfnStreamOutput;
		/// <summary>
		/// Opaque pointer-sized context; IntPtr keeps it the width of a native pointer in both
		/// 32-bit and 64-bit processes.
		/// </summary>
		public IntPtr pvCallbackCtxt;
	}

	/// <summary>
	/// Callback for RAS dial notifications.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);

	/// <summary>
	/// For CryptVerifyMessageSignature.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct CRYPT_VERIFY_MESSAGE_PARA
	{
		/// <summary>
		/// Two Int32 fields, an IntPtr, a delegate pointer and another IntPtr make 32 bytes on
		/// 64-bit and 20 on 32-bit, so cbSize needs the marshaled size taken at run time.
		/// </summary>
		public Int32 cbSize;
		public Int32 dwMsgAndCertEncodingType;
		public IntPtr hCryptProv;
		/// <summary>
		/// Marshaled as a function pointer, this needs the same keep-alive rule as any delegate
		/// handed to native code: hold a reference until the native call that may invoke it has
		/// returned.
		/// </summary>
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
		public IntPtr pvGetArg;
	}

	/// <summary>
	/// For CryptSignMessage.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CRYPT_SIGN_MESSAGE_PARA
	{
		/// <summary>
		/// cbSize comes first so native code can tell how many of the following fields are present;
		/// pSigningCert points at a CERT_CONTEXT that must stay valid for the whole call.
		/// </summary>
		public int cbSize;
		public int dwMsgEncodingType;
		public CERT_CONTEXT* pSigningCert;
		/// <summary>
		/// Embedded by value, so the OID pointer and parameter blob sit inline inside this struct
		/// rather than behind a separate pointer.
		/// </summary>
		public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
		public void* pvHashAuxInfo;
		/// <summary>
		/// rgpMsgCert is an array of pointers, not of structs: a count of 2 means rgpMsgCert[0] and
		/// rgpMsgCert[1] each point to a CERT_CONTEXT.
		/// </summary>
		public int cMsgCert;
		public CERT_CONTEXT** rgpMsgCert;
		/// <summary>
		/// The CRL list and the two attribute lists below follow the same rule of a count followed
		/// by a pointer to that many elements.
		/// </summary>
		public int cMsgCrl;
		public void** rgpMsgCrl;
		public int cAuthAttr;
		public void* rgAuthAttr;
		public int cUnauthAttr;
		public void* rgUnauthAttr;
		public int dwFlags;
		public int dwInnerContentType;
	}


	/// <summary>
	/// A RASCONNSTATE enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCONNSTATE
	{
		/// <summary>
		/// The values count up from 0 one by one, so RASCS_SubEntryDisconnected ends up at 23.
		/// </summary>
		RASCS_OpenPort = 0,
		RASCS_PortOpened,
		RASCS_ConnectDevice,
		RASCS_DeviceConnected,
		RASCS_AllDevicesConnected,
		RASCS_Authenticate,
		RASCS_AuthNotify,
		RASCS_AuthRetry,
		RASCS_AuthCallback,
		RASCS_AuthChangePassword,
		RASCS_AuthProject,
		RASCS_AuthLinkSpeed,
		RASCS_AuthAck,
		RASCS_ReAuthenticate,
		RASCS_Authenticated,
		RASCS_PrepareForCallback,
		RASCS_WaitForModemReset,
		RASCS_WaitForCallback,
		RASCS_Projected,
		RASCS_StartAuthentication,
		RASCS_CallbackComplete,
		RASCS_LogonNetwork,
		RASCS_SubEntryConnected,
		RASCS_SubEntryDisconnected,
		/// <summary>
		/// Restarting the count here places RASCS_RetryAuthentication at 0x1001,
		/// RASCS_CallbackSetByCaller at 0x1002 and RASCS_PasswordExpired at 0x1003.
		/// </summary>
		RASCS_Interactive = 0x1000,
		RASCS_RetryAuthentication,
		RASCS_CallbackSetByCaller,
		RASCS_PasswordExpired,
		/// <summary>
		/// RASCS_Disconnected follows automatically at 0x2001.
		/// </summary>
		RASCS_Connected = 0x2000,
		RASCS_Disconnected,
		/// <summary>
		/// These duplicate RASCS_Interactive and RASCS_Connected, so a switch cannot label both
		/// names of a pair, and ToString on 0x1000 or 0x2000 may return either name; the paused
		/// group is the range from RASCS_PAUSED up to but not including RASCS_DONE.
		/// </summary>
		RASCS_PAUSED = 0x1000,
		RASCS_DONE = 0x2000
	}

	/// <summary>
	/// A RASCREDMASK enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCREDMASK
	{
		/// <summary>
		/// Single bits that combine with OR; UserName together with Password gives 3.
		/// </summary>
		RASCM_UserName = 0x00000001,
		RASCM_Password = 0x00000002,
		RASCM_Domain = 0x00000004
	}

	/// <summary>
	/// A RASNOTIFICATION enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASNOTIFICATION
	{
		RASCN_Connection = 0x00000001,
		RASCN_Disconnection = 0x00000002,
		RASCN_BandwidthAdded = 0x00000004,
		RASCN_BandwidthRemoved = 0x00000008,
		/// <summary>
		/// RASCN_All equals 1 | 2 | 4 | 8 = 0x0F, covering all four notification bits.
		/// </summary>
		RASCN_All = 0x0000000F
	}

	/// <summary>
	/// A RDEOptions enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RDEOptions
	{
		/// <summary>
		/// Each of the 14 members is a distinct bit from 0x1 to 0x2000, so options combine with OR,
		/// for example DisableConnectedUI with DisableReconnectUI gives 0xC0.
		/// </summary>
		RDEOPT_UsePrefixSuffix = 0x00000001,
		RDEOPT_PausedStates = 0x00000002,
		RDEOPT_IgnoreModemSpeaker = 0x00000004,
		RDEOPT_SetModemSpeaker = 0x00000008,
		RDEOPT_IgnoreSoftwareCompression = 0x00000010,
		RDEOPT_SetSoftwareCompression = 0x00000020,
		RDEOPT_DisableConnectedUI = 0x00000040,
		RDEOPT_DisableReconnectUI = 0x00000080,
		RDEOPT_DisableReconnect = 0x00000100,
		RDEOPT_NoUser = 0x00000200,
		RDEOPT_PauseOnScript = 0x00000400,
		RDEOPT_Router = 0x00000800,
		RDEOPT_CustomDial = 0x00001000,
		RDEOPT_UseCustomScripting = 0x00002000
	}

	/// <summary>
	/// A NodeTypes enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum NodeTypes
	{
		/// <summary>
		/// Single bits 1, 2, 4 and 8, so each node type can be tested with a mask.
		/// </summary>
		BROADCAST_NODETYPE = 1,
		PEER_TO_PEER_NODETYPE = 2,
		MIXED_NODETYPE = 4,
		HYBRID_NODETYPE = 8
	}
	/// <summary>
	/// A EncryptionTypes enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EncryptionTypes
	{
		/// <summary>
		/// Plain sequential values 0 to 3, not bits, so compare them with == rather than with
		/// masks.
		/// </summary>
		ET_None = 0,
		ET_Require,
		ET_RequireMax,
		ET_Optional
	}

	/// <summary>
	/// A EntryOptions enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryOptions
	{
		/// <summary>
		/// Seventeen single bits from 0x1 to 0x10000; RequireEncryptedPw combined with
		/// RequireMsEncryptedPw gives 0xC00.
		/// </summary>
		RASEO_UseCountryAndAreaCodes = 0x00000001,
		RASEO_SpecificIpAddr = 0x00000002,
		RASEO_SpecificNameServers = 0x00000004,
		RASEO_IpHeaderCompression = 0x00000008,
		RASEO_RemoteDefaultGateway = 0x00000010,
		RASEO_DisableLcpExtensions = 0x00000020,
		RASEO_TerminalBeforeDial = 0x00000040,
		RASEO_TerminalAfterDial = 0x00000080,
		RASEO_ModemLights = 0x00000100,
		RASEO_SwCompression = 0x00000200,
		RASEO_RequireEncryptedPw = 0x00000400,
		RASEO_RequireMsEncryptedPw = 0x00000800,
		RASEO_RequireDataEncryption = 0x00001000,
		RASEO_NetworkLogon = 0x00002000,
		RASEO_UseLogonCredentials = 0x00004000,
		RASEO_PromoteAlternates = 0x00008000,
		RASEO_SecureLocalFiles = 0x00010000
	}

	/// <summary>
	/// A EntryFramingProtocols enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryFramingProtocols
	{
		/// <summary>
		/// Single bits, so several framing protocols can be combined with OR.
		/// </summary>
		RASFP_Ppp = 0x00000001,
		RASFP_Slip = 0x00000002,
		RASFP_Ras = 0x00000004
	}

	/// <summary>
	/// A EntryProtocols enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryProtocols
	{
		/// <summary>
		/// Single bits; Ipx combined with Ip gives 6.
		/// </summary>
		RASNP_NetBEUI = 0x00000001,
		RASNP_Ipx = 0x00000002,
		RASNP_Ip = 0x00000004
	}

	/// <summary>
	/// A EntryTypes enumeration.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryTypes
	{
		/// <summary>
		/// Values 1 to 4 are not bits: RASET_Direct = 3 equals RASET_Phone | RASET_Vpn, so a mask
		/// test would misread it and these must be compared with ==.
		/// </summary>
		RASET_Phone = 0x00000001,
		RASET_Vpn = 0x00000002,
		RASET_Direct = 0x00000003,
		RASET_Internet = 0x00000004
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// Two pointer-width handles that default to IntPtr.Zero; as a struct, assigning it copies both
	/// values, so the copy and the original refer to the same native handles and only one holder
	/// should be responsible for releasing them.
	/// </summary>
	internal struct HandlePair
	{
		public IntPtr First;
		public IntPtr Second;
	}

	/// <summary>
	/// A cursor over IRow items: Attach and Detach manage the rows it covers, while Current, Count
	/// and Reset walk them.
	/// </summary>
	internal interface IBufferCursor
	{
		void Attach(IRow row);
		void Detach(IRow row);
		IRow Current();
		int Count();
		void Reset();
	}

	/// <summary>
	/// Each Read method returns one fixed-width primitive, whereas ReadBytes and ReadText take
	/// their size from the caller, so a length obtained earlier, for example from ReadLength, can
	/// size the next read.
	/// </summary>
	internal interface IValueReader
	{
		bool ReadBoolean();
		int ReadInt32();
		int ReadLength();
		int ReadOffset();
		int ReadCount();
		long ReadInt64();
		float ReadSingle();
		double ReadDouble();
		int ReadIndex();
		int ReadKind();
		int ReadFlags();
		long ReadTicks();
		float ReadRatio();
		double ReadScore();
		byte[] ReadBytes(int count);
		string ReadText(int length, System.Text.Encoding encoding);
	}

	/// <summary>
	/// ChildNode has to be an interface here, because an interface can inherit only from
	/// interfaces.
	/// </summary>
	internal interface ISqlQueryDescriptor : ChildNode, ICondition, IAliasable, IComparableValue
	{
		EvdeFen.Sql.SqlConditionNode Condition();
		EvdeFen.Sql.SqlJoin Join();
	}

	/// <summary>
	/// A string-keyed store; Contains is the one member that reports whether a key is present as a
	/// bool.
	/// </summary>
	internal interface IConfigStore
	{
		string GetValue(string key);
		void SetValue(string key, string value);
		void SetNumber(string key, int value);
		void Remove(string key);
		bool Contains(string key);
	}

	/// <summary>
	/// Returning an array lets one query be rewritten into several queries, or into none.
	/// </summary>
	internal interface IQueryRewriter
	{
		EvdeFen.Sql.SQLQuery[] Rewrite(ProviderConnection2 connection, EvdeFen.Sql.SQLQuery query);
	}

	/// <summary>
	/// Two routes to an executor: one from raw text with a kind code, the other from a parser that
	/// already exists.
	/// </summary>
	internal interface IParserFactory
	{
		SqlStatementExecutor CreateExpression(ProviderConnection2 connection, int kind, string text);
		SqlStatementExecutor CreateFromParser(ProviderConnection2 connection, EvdeFen.Sql.SqlParser parser);
	}

	internal interface ITableBinder
	{
		void BindTable(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table);
	}

	internal interface ITimer
	{
		void Start();
		void Stop();
		long ElapsedTicks();
	}

	internal interface ISchemaReader : EvdeFen.Sql.ISupportConnection
	{
		EvdeFen.Sql.TableInfo ReadTableInfo(string catalog, string schema, string table);
		EvdeFen.Sql.ColumnInfo[] ReadColumns(string catalog, string schema, string table);
	}

	/// <summary>
	/// Only types that declare IFlushable can be registered in INamedLocks; having a Flush method
	/// alone, as IBufferedReader and ITextWriter do, is not enough.
	/// </summary>
	internal interface IFlushable
	{
		void Flush();
	}

	internal interface IExceptionFilter
	{
		bool ShouldRetry(Exception error);
		void ReportError(Exception error);
	}

	/// <summary>
	/// The bool[] argument is passed by reference to the array, so an implementation can set
	/// entries in it and the caller sees the changes.
	/// </summary>
	internal interface IColumnMapper
	{
		void MapColumn(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo info);
		void MapColumnValues(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, ProviderException error, bool[] flags);
	}

	/// <summary>
	/// C# requires every out parameter of TryReadBuffer to be assigned on each return path,
	/// including a false return.
	/// </summary>
	internal interface IRangeChecker
	{
		bool IsInRange(int start, int length);
		bool TryReadBuffer(int index, out byte[] buffer, out int offset, out int count, out System.Text.Encoding encoding);
	}

	/// <summary>
	/// State travels as object, so any value type stored here is boxed and must be cast back to its
	/// exact type when read.
	/// </summary>
	internal interface IStateHolder
	{
		object GetState();
		void SetState(object state);
	}

	internal interface ITransformListener
	{
		void OnTransform(EvdeFen.Sql.TransformEventArgs e);
	}

	/// <summary>
	/// Acquire, Release and Retire work with IBufferedReader, but GetEntry returns the narrower
	/// IPositionTracker, so an entry reached by index exposes only position and slicing members.
	/// </summary>
	internal interface IConnectionPool
	{
		void Initialize(int size, string[] options);
		IBufferedReader Acquire();
		void Release(IBufferedReader reader);
		IPositionTracker GetEntry(int index);
		void Retire(IBufferedReader reader);
		void Close();
	}

	internal interface ICountable
	{
		int GetCount();
	}

	internal interface IFlagCheck
	{
		bool IsEnabled();
	}

	internal interface INamedLocks
	{
		void Register(string name, IFlushable item);
		IFlushable Lookup(string name);
		void Unregister(string name);
		void ClearAll();
	}

	internal interface ITokenSource
	{
		ItemList<string> GetTokens();
		string Normalize(string token);
	}

	internal interface IItemCollector
	{
		void AddItems(int index, ItemList<DataRow2> items);
	}

	internal interface IIdentifierSink
	{
		void Accept(string identifier);
	}

	/// <summary>
	/// Inherits the same four base interfaces as ISqlQueryDescriptor, so one object can implement
	/// both contracts.
	/// </summary>
	internal interface IResultHandler : ChildNode, ICondition, IAliasable, IComparableValue
	{
		void Handle(IRow row, int index, bool last);
		bool IsComplete();
		bool HasPending();
		IRow Peek();
	}

	internal interface IProviderSource
	{
		DefaultConnectionHolder CreateSource();
	}

	internal interface IColumnResolver
	{
		DataStream ResolveColumn(ProviderConnection2 connection, EvdeFen.Sql.ColumnInfo column, DataRow2 row);
	}

	internal interface ICriteriaApplier
	{
		void ApplyCriteria(ColumnMetaAnalyzer analyzer, EvdeFen.Sql.SqlCriteria criteria);
	}

	/// <summary>
	/// Extends IDataConnection, so an IDataContext can be passed wherever a connection is expected,
	/// for example to IConnectionTester.TestConnection.
	/// </summary>
	internal interface IDataContext : EvdeFen.Sql.IDataConnection, IProviderHost
	{
		EvdeFen.Sql.IDataAccess GetReadAccess();
		EvdeFen.Sql.IDataAccess GetWriteAccess();
		CacheManager GetBatchScheduler();
		CacheConnection CreateTransaction(bool readOnly);
		IParserFactory GetParserFactory();
		string GetConnectionProperty(string name);
		/// <summary>
		/// These option getters take a default from the caller, so each call site decides the
		/// fallback value itself.
		/// </summary>
		bool GetBoolOption(string name, bool defaultValue);
		int GetIntOption(string name, int defaultValue);
		object GetOption(EvdeFen.Sql.DbOptions option);
		string GetStringOption(EvdeFen.Sql.DbOptions option, string defaultValue);
		string[] GetStringArrayOption(EvdeFen.Sql.DbOptions option, string[] defaultValue);
		bool GetBoolOptionFor(EvdeFen.Sql.DbOptions option, bool defaultValue);
		int GetIntOptionFor(EvdeFen.Sql.DbOptions option, int defaultValue);
		bool IsFeatureEnabled(string feature);
		string GetVersion();
		EvdeFen.Sql.SourceDataTimeFormats GetTimeFormats();
		ConnectionTypeConverter GetCaseRules();
		ConnectionTypeConverter GetNamingRules();
		EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement);
		EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation();
		ResultContext GetEvaluator();
		EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext();
		EvdeFen.Sql.NormalizationOption GetNormalization();
		EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder();
		object CreateInstance(Type type);
		void LogMessage(string message, int level, string category, string detail);
		void RegisterFunction(EvdeFen.Sql.IFunction function);
		void Reset();
		void RegisterAlias(string catalog, string schema, string alias);
		/// <summary>
		/// Returns column collections keyed by string for a statement, which puts preparation and
		/// column lookup into one call.
		/// </summary>
		TypedHashtable<string, ColumnInfoCollection> Prepare(EvdeFen.Sql.SqlStatement statement);
		ConnectionSettings GetSession();
		uint GetHandle();
		ProviderConnection2 GetEngineMode();
		void Disconnect2();
		BulkRowsTable GetSettings();
		ItemList<string> GetStrings(string name);
	}

	internal interface ITextTransform
	{
		string Transform(string text);
	}

	internal interface IStatementSink
	{
		void Execute(string sql);
		void Finish();
	}

	/// <summary>
	/// Each Write method takes a different fixed shape of fields, so the writer that is called
	/// decides the record layout.
	/// </summary>
	internal interface IBulkWriter
	{
		void WriteNamedInt(int value, string name);
		void WriteTriple(string first, int value, string second);
		void WriteIndexed(int index, string value);
		void WriteKeyed(int key, string value);
		void WriteStrings(string first, string second);
		void WriteTagged(int tag, string first, string second);
		void WriteFlags(string name, bool[] flags);
		void WriteFullRecord(string first, string second, string third, string fourth, string fifth, bool flag);
		void WriteBlob(byte[] data, string first, string second, string third, bool[] flags);
		void WriteText(string text);
		void WriteSmallInt(int value);
		void WriteSlot(int slot);
		void WriteHeader(string name, int value, string detail);
		/// <summary>
		/// WriteRange takes a buffer with an offset and count, so only count bytes starting at
		/// offset are meant to be written.
		/// </summary>
		void WriteRange(int index, byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// Depth appears in GetTables, SetTables, SetDepth, GetDepth and Configure, so tables are
	/// grouped per depth level; position is handled through GetPosition, Skip and GetCount.
	/// </summary>
	internal interface IQueryContext
	{
		bool IsReady();
		ItemList<EvdeFen.Sql.SqlTable> GetTables(int depth);
		ItemList<ICondition> GetColumns();
		ItemList<ICondition> GetIndexes();
		ItemList<ICondition> GetKeys();
		int GetDepth();
		IQuerySettings GetOptions();
		ItemList<ColumnNode> GetAliases(string name);
		void SetLimit(int offset, int count);
		JoinPlan CreateNode(EvdeFen.Sql.SqlTable table, int index);
		EvdeFen.Sql.SqlParser[] BuildParsers(bool includeAll, EvdeFen.Sql.SqlTable table, IDataContext context);
		EvdeFen.Sql.QueryParameterCollection GetParameters2(EvdeFen.Sql.SqlTable table);
		EvdeFen.Sql.SqlQueryStatement ApplyJoins(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.SqlTable table, string[] columns);
		void SetTables(int depth, ItemList<EvdeFen.Sql.SqlTable> tables);
		void SetFlag(bool value);
		void BindOptions(FunctionTable<string, SourceNode> sources, bool replace);
		void Configure(bool first, bool second, ItemList<EvdeFen.Sql.SqlTable> tables, TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> columnsByTable, EvdeFen.Sql.ColumnInfo[] columns, int depth);
		void SetDepth(int depth);
		int GetPosition();
		void Skip(int count);
		int GetCount();
		void AddTable(EvdeFen.Sql.SqlTable table);
		bool HasTable(EvdeFen.Sql.SqlTable table);
		void Emit(EvdeFen.Sql.SqlQueryStatement statement, ConditionProcessor processor);
		ConditionProcessor CreateWriter(EvdeFen.Sql.SqlQueryStatement statement);
		void AddAlias(EvdeFen.Sql.SqlTable table, string alias);
		bool IsJoined(EvdeFen.Sql.SqlTable table);
		void SetColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns);
		void Clear();
	}

	internal interface IFinalizer
	{
		void Finish();
	}

	internal interface ISchemaSink
	{
		void AcceptTable(EvdeFen.Sql.TableInfo table);
		void AcceptColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns);
		void Commit();
		void Rollback();
		void AcceptTarget(EvdeFen.Sql.SqlTable table);
	}

	/// <summary>
	/// Inherits IPositionTracker, so every reader also has to supply GetLabels, GetPosition,
	/// GetLength, Slice and Rewind.
	/// </summary>
	internal interface IBufferedReader : IPositionTracker
	{
		void Open();
		void Append(int index, string text);
		bool IsOpen();
		void Flush();
	}

	internal interface IConnectionTester
	{
		bool TestConnection(EvdeFen.Sql.IDataConnection connection);
		OperationBase GetPrimaryStatus();
		OperationBase GetSecondaryStatus();
	}

	/// <summary>
	/// Every hook receives the same IStateHolder, and the call hooks also receive the
	/// IErrorReporter, whose Report method takes that holder back.
	/// </summary>
	internal interface IExecutionListener
	{
		void OnStart(IStateHolder state);
		void OnComplete(IStateHolder state);
		void OnFinish(IStateHolder state);
		void OnBeforeCall(IStateHolder state, IErrorReporter reporter);
		void OnAfterCall(IStateHolder state, IErrorReporter reporter);
		void OnError(IStateHolder state, IErrorReporter reporter, Exception error);
	}

	internal interface IColumnProvider
	{
		EvdeFen.Sql.ColumnInfo[] GetColumns();
	}

	/// <summary>
	/// Each Set method takes the same key arguments as its Get counterpart plus the result array,
	/// so a pair can store and look up data under one key; GetForeignKeys and SetForeignKeys add an
	/// int kind to that key.
	/// </summary>
	internal interface ISchemaCatalog
	{
		EvdeFen.Sql.CatalogInfo[] GetCatalogs();
		EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog);
		EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes);
		EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure);
		EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table);
		EvdeFen.Sql.SpParameterInfo[] GetProcParams(string catalog, string schema, string procedure);
		EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table);
		EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
		EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind);
		void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs);
		void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas);
		void SetTables(string catalog, string schema, string table, string[] tableTypes, EvdeFen.Sql.TableInfo[] tables);
		void SetProcedures(string catalog, string schema, string procedure, EvdeFen.Sql.SpInfo[] procedures);
		void SetColumns(string catalog, string schema, string table, EvdeFen.Sql.ColumnInfo[] columns);
		void SetProcParams(string catalog, string schema, string procedure, EvdeFen.Sql.SpParameterInfo[] parameters);
		void SetIndexes(string catalog, string schema, string table, EvdeFen.Sql.IndexInfo[] indexes);
		void SetPrimaryKeys(string catalog, string schema, string table, EvdeFen.Sql.PrimaryKeyInfo[] keys);
		void SetForeignKeys(string catalog, string schema, string table, int kind, EvdeFen.Sql.ForeignKeyInfo[] keys);
	}

	internal interface IReaderStepper
	{
		void Step();
		ItemList<DataRow2> GetRecords();
	}

	/// <summary>
	/// T has no constraint, so Create can return a value type or a reference type built from the
	/// given context.
	/// </summary>
	internal interface IFactory<T>
	{
		T Create(IDataContext context);
	}

	internal interface IRecordStatus
	{
		void Prepare();
		bool IsFinished();
		string GetName();
		ItemList<DataRow2> GetRows();
		ItemList<DataRow2> GetFailed();
		ColumnInfoCollection GetResult();
		Exception GetException();
	}

	internal interface IDiagnostics
	{
		TypedHashtable<string, string> GetPairs();
		ItemList<string> GetKeys();
		string Describe(bool verbose);
		string Format(string text, bool verbose);
		void Dump();
	}

	internal interface IColumnNames
	{
		string[] GetNames(string catalog, string schema, string table);
	}

	internal interface IPositionTracker
	{
		string[] GetLabels();
		int GetPosition();
		int GetLength();
		string Slice(int start, int length);
		void Rewind();
	}

	/// <summary>
	/// Adds GetTracker to IRecordStatus, so an extended status offers all the record members as
	/// well.
	/// </summary>
	internal interface IExtendedStatus : IRecordStatus
	{
		IPositionTracker GetTracker();
	}

	internal interface IErrorReporter
	{
		string GetMessage();
		void Report(IStateHolder state);
	}

	/// <summary>
	/// An implementing class that declares a public GetType with this return type hides
	/// object.GetType on that class; an explicit interface implementation avoids the clash.
	/// </summary>
	internal interface IColumnEditor
	{
		string GetName();
		QueryRewriter.ColumnKind GetType();
		EvdeFen.Sql.ColumnInfo GetColumn();
		ItemList<string> GetValues();
		void SetName(string name);
		void SetType(QueryRewriter.ColumnKind kind);
		void SetColumn(EvdeFen.Sql.ColumnInfo column);
		void SetValues(ItemList<string> values);
	}

	internal interface IValueFormatter
	{
		bool HasValue();
		object ReadValue(EvdeFen.Sql.IResultSet resultSet, int index);
		string ReadName(EvdeFen.Sql.IResultSet resultSet);
		EvdeFen.Sql.ColumnInfo GetColumn();
	}

	/// <summary>
	/// IDataSession.GetContext returns IDataContext, and IDataContext.GetReadAccess returns
	/// IDataAccess, which IDataSession extends, so the two contracts can lead from one to the
	/// other.
	/// </summary>
	internal interface IDataSession : EvdeFen.Sql.IDataAccess
	{
		IJoinCursor CreateJoin(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType);
		/// <summary>
		/// maxRows and schemaOnly are passed along with the compiled context, so the row limit and
		/// whether only the schema is wanted are chosen per call.
		/// </summary>
		EvdeFen.Sql.IResultSet ExecuteReader(IStatementContext context, EvdeFen.Sql.QueryParameterCollection parameters, int maxRows, bool schemaOnly);
		IDataContext GetContext();
		EvdeFen.Sql.IQueryEvaluationResult RunQuery(EvdeFen.Sql.SQLQuery query);
		EvdeFen.Sql.IDataAccess GetAccess();
		void Submit(EvdeFen.Sql.IDataStatement statement);
		ExecSettings GetStatistics();
		IStatementContext Compile(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SqlParser parser, ConditionProcessor processor);
	}

	internal interface IPageSizer
	{
		void SetPageSize(int pageSize, int maxRows);
	}

	internal interface IParserState
	{
		void Attach(EvdeFen.Sql.SqlParser parser);
		void Clear2();
		void SetStrict(bool strict);
		ItemList<DataRow2> GetErrors();
	}

	internal interface ISqlNamer
	{
		void Escape(string name);
	}

	internal interface ILengthSource
	{
		int GetLength();
	}

	internal interface IStringListSource
	{
		string[] GetItems();
	}

	internal interface ISqlRenderer
	{
		void SetIndented(bool indented);
		bool IsQuoted();
		bool IsNullable();
		string Format(string text);
		EvdeFen.Sql.SqlColumnDefinition RenderDefinition(EvdeFen.Sql.SqlColumn column);
		bool IsCrossApplyAllowed(EvdeFen.Sql.SqlCrossApply crossApply);
	}

	internal interface IValueWriter
	{
		void WriteValue(string value, int level);
	}

	/// <summary>
	/// Takes a character range the same way IByteWriter takes a byte range: count items starting at
	/// offset.
	/// </summary>
	internal interface ICharWriter
	{
		void WriteChars(char[] buffer, int offset, int count);
	}

	/// <summary>
	/// Flush and Finish are separate members, so an implementation can push pending text without
	/// ending the output.
	/// </summary>
	internal interface ITextWriter
	{
		void WriteBuffer(char[] buffer);
		void WriteCharRange(char[] buffer, int offset, int count);
		void Flush();
		void Finish();
	}

	internal interface IStringCombiner
	{
		string Combine(string first, string second);
	}

	internal interface IByteWriter
	{
		void WriteBytes(byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// IPacketHandler and IPacketReceiver share the same shape, one call per ConnectionProperties
	/// plus a batch call for rows.
	/// </summary>
	internal interface IPacketHandler
	{
		void Handle(ConnectionProperties properties);
		void HandleBatch(ItemList<DataRow2> rows);
	}

	internal interface IPacketSink
	{
		void Send(ConnectionProperties properties);
	}

	internal interface IPacketReceiver
	{
		void Receive(ConnectionProperties properties);
		void ReceiveBatch(ItemList<DataRow2> rows);
	}

	/// <summary>
	/// Push and Pop both take ConnectionProperties, so a caller that pushes is expected to pop the
	/// same properties again.
	/// </summary>
	internal interface IPacketStream
	{
		void Push(ConnectionProperties properties);
		void Pop(ConnectionProperties properties);
	}

	/// <summary>
	/// Subscribe and Notify both take a TextBuilder, and Notify adds a message string for that
	/// builder.
	/// </summary>
	internal interface ISubscriptionHub
	{
		void Subscribe(TextBuilder builder);
		void Notify(TextBuilder builder, string message);
	}
}
