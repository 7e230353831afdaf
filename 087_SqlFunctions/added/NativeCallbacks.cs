using System;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>The Win32 message-stream callback that CMSG_STREAM_INFO.pfnStreamOutput holds.</summary>
	internal static class WinSSL
	{
		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
		public delegate bool PFNCryptStreamOutputCallbackDelegate(IntPtr pvArg, IntPtr pbData, int cbData, bool fFinal);
	}

	/// <summary>The Win32 callback that finds a signer's certificate when a signed message is verified.</summary>
	internal static class SystemCrypto
	{
		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
		public delegate IntPtr CryptGetSignerCertificateCallbackDelegate(IntPtr pvGetArg, int dwCertEncodingType, IntPtr pSignerId, IntPtr hMsgCertStore);
	}
}
