// Stand-in for the Win32 certificate structures of nsoftware.Sys.Internal.Public (wincrypt.h: CRYPT_BLOB / CRYPT_DATA_BLOB,
// CERT_TRUST_STATUS, CERT_CONTEXT), which 088's native certificate-chain structures embed; the fields in the native order
// and sizes, so the layouts that hold them stay as Windows gives them.
using System;

namespace nsoftware.Sys.Internal.Public
{
	public struct CRYPT_BLOB
	{
		public uint cbData;
		public IntPtr pbData;
	}

	public struct CERT_TRUST_STATUS
	{
		public uint dwErrorStatus;
		public uint dwInfoStatus;
	}

	public struct CERT_CONTEXT
	{
		public uint dwCertEncodingType;
		public IntPtr pbCertEncoded;
		public uint cbCertEncoded;
		public IntPtr pCertInfo;
		public IntPtr hCertStore;
	}
}
