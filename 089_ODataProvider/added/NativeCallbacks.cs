using System;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>The Win32 callback that finds a signer's certificate when a signed message is verified (CRYPT_VERIFY_MESSAGE_PARA.pfnGetSignerCertificate).</summary>
	internal static class SystemCrypto
	{
		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
		public delegate IntPtr CryptGetSignerCertificateCallbackDelegate(IntPtr pvGetArg, int dwCertEncodingType, IntPtr pSignerId, IntPtr hMsgCertStore);
	}
}

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>The Win32 FILETIME (100-nanosecond intervals since 1601-01-01 UTC, in two halves) that CERT_INFO's validity dates hold.</summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	internal struct MYFILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
}
