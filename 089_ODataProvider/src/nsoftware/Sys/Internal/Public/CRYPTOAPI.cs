/*
 * Managed mirrors of Windows CryptoAPI and CNG structures, laid out field by field so unsafe code
 * and P/Invoke calls can read certificates, signing and verification parameters, chain policy
 * results and key blob headers in native memory. Count fields such as cbData, cExtension or
 * cMsgCert give the number of bytes or entries behind the adjacent pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;
using System.Security.Cryptography;
using ODataProvider;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_EXTENSION {
		/// <summary>
		/// Points to a null-terminated ANSI object identifier string naming the extension.
		/// </summary>
		public unsafe byte* pszObjId;
		public bool fCritical;  // pad:3;
		public CRYPT_BLOB Value;
	}
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct CERT_PUBLIC_KEY_INFO {
        public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
        public CRYPT_BIT_BLOB PublicKey;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct CERT_INFO {
        public uint dwVersion;
        public CRYPT_BLOB SerialNumber;
        public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
        public CRYPT_BLOB Issuer;
        /// <summary>
        /// Certificate validity window, start then end, held as MYFILETIME values.
        /// </summary>
        public MYFILETIME NotBefore;
        public MYFILETIME NotAfter;
        public CRYPT_BLOB Subject;
        public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
        public CRYPT_BIT_BLOB IssuerUniqueId;
        public CRYPT_BIT_BLOB SubjectUniqueId;
        public uint cExtension;
        /// <summary>
        /// Array of cExtension entries; read it by index only up to that count.
        /// </summary>
        public unsafe CERT_EXTENSION* rgExtension;
    }
    internal struct CERT_CONTEXT {
        public int dwCertEncodingType;
        /// <summary>
        /// Encoded certificate bytes, cbCertEncoded long; pCertInfo points to the decoded fields.
        /// </summary>
        public unsafe byte* pbCertEncoded;
        public uint cbCertEncoded;
        public unsafe CERT_INFO* pCertInfo;
        public unsafe void* hCertStore;
    }
    internal struct CERT_TRUST_STATUS {
        public int dwErrorStatus;
        public int dwInfoStatus;
    }

    internal struct CRYPT_SIGN_MESSAGE_PARA {
        /// <summary>
        /// Must be set to the size of this structure before the native call reads it.
        /// </summary>
        public int cbSize;
        public int dwMsgEncodingType;
        public unsafe CERT_CONTEXT* pSigningCert;
        public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
        public unsafe void* pvHashAuxInfo;
        public int cMsgCert;
        /// <summary>
        /// Array of cMsgCert certificate context pointers to include in the signed message.
        /// </summary>
        public unsafe CERT_CONTEXT** rgpMsgCert;
        public int cMsgCrl;
        public unsafe void** rgpMsgCrl;
        public int cAuthAttr;
        public unsafe void* rgAuthAttr;
        public int cUnauthAttr;
        public unsafe void* rgUnauthAttr;
        public int dwFlags;
        public int dwInnerContentType;
    }

    internal struct CRYPT_VERIFY_MESSAGE_PARA {
		public int cbSize;
		public int dwMsgAndCertEncodingType;
		public IntPtr hCryptProv;
		/// <summary>
		/// Marshaled as a native callback with pvGetArg passed back to it, so the delegate must
		/// stay referenced while the native call runs.
		/// </summary>
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
		public IntPtr pvGetArg;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    enum EncryptionTypes {
        /// <summary>
        /// Explicit values fix the numbers that are stored or compared, so renumbering changes
        /// their meaning.
        /// </summary>
        ET_None = 0,
        ET_Require = 1,
        ET_RequireMax = 2,
        ET_Optional = 3
    }


    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential)]
    internal struct CRYPT_ALGORITHM_IDENTIFIER {
        public unsafe byte* pszObjId;
        public CRYPT_BLOB Parameters;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential)]
    internal struct CRYPT_BIT_BLOB {
        public int cbData;
        public unsafe byte* pbData;
        /// <summary>
        /// Number of unused bits in the last byte of pbData, as in DER bit strings.
        /// </summary>
        public int cUnusedBits;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct CERT_CHAIN_POLICY_STATUS {
        public int cbSize;
        /// <summary>
        /// Zero when the chain passes the policy; otherwise lChainIndex and lElementIndex locate
        /// the failing certificate.
        /// </summary>
        public uint dwError;
        public uint lChainIndex;
        public uint lElementIndex;
        public unsafe void* pvExtraPolicyStatus;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct CERT_REQUEST_INFO {
        public int dwVersion;
        public CRYPT_BLOB Subject;
        public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
        public int cAttribute;
        public unsafe void* rgAttribute;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential)]
    internal struct CRYPT_BLOB {
        public int cbData;
        /// <summary>
        /// Pointer to cbData bytes, typed IntPtr here unlike the byte pointers in the other
        /// structs.
        /// </summary>
        public IntPtr pbData;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential)]
    internal struct BLOBHEADER {
        /// <summary>
        /// bType and bVersion identify the key blob format, and aiKeyAlg holds the algorithm
        /// identifier of the key.
        /// </summary>
        internal byte bType;
        internal byte bVersion;
        internal short reserved;
        internal int aiKeyAlg;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential)]
    internal struct BCryptBuffer {
        /// <summary>
        /// Byte length of the data at pvBuffer; BufferType tells the CNG call what the buffer
        /// holds.
        /// </summary>
        public UInt32 cbBuffer;
        public UInt32 BufferType;
        public IntPtr pvBuffer;
    };
}
