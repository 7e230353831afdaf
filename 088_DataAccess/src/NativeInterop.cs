using System;
using System.Runtime.InteropServices;

namespace DataAccess
{
	/// <summary>
	/// The Windows calls of the certificate manager and the LDAP client, which no part holds: a certificate's chain status
	/// (CertificateManager.ReadCertHandleInfo: GetChainContext, ReadChainInfo, FreeChainContext over crypt32's chain
	/// engine; the chain context read as CertChainInfo, whose layout is CERT_CHAIN_CONTEXT's), the native message callback
	/// of CertificateManager (NativeCallback, OnNativeMessage's shape) and the domain controller of LdapSession (U, over
	/// DsGetDcName; its DOMAIN_CONTROLLER_INFO is ProviderDescriptor's layout, the name its first field).
	/// </summary>
	internal static class NativeInterop
	{
		public delegate bool NativeCallback(IntPtr message, uint flags, IntPtr reserved1, IntPtr reserved2, IntPtr reserved3);

		/// <summary>The chain's overall trust status (CERT_TRUST_STATUS), which CertificateManager writes on each line.</summary>
		public struct NativeCertInfo
		{
			public int ErrorStatus;
			public int InfoStatus;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct CertChainPara
		{
			public uint cbSize;
			public uint dwType;
			public uint cUsageIdentifier;
			public IntPtr rgpszUsageIdentifier;
		}

		[DllImport("crypt32.dll", SetLastError = true)]
		private static extern bool CertGetCertificateChain(IntPtr hChainEngine, IntPtr pCertContext, IntPtr pTime, IntPtr hAdditionalStore, ref CertChainPara pChainPara, uint dwFlags, IntPtr pvReserved, out IntPtr ppChainContext);

		[DllImport("crypt32.dll")]
		private static extern void CertFreeCertificateChain(IntPtr pChainContext);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int DsGetDcName(string computerName, string domainName, IntPtr domainGuid, string siteName, uint flags, out IntPtr domainControllerInfo);

		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr buffer);

		private const uint DS_RETURN_DNS_NAME = 0x40000000;

		/// <summary>The chain of a certificate context (its store handle) by the default chain engine, with no usage asked.</summary>
		public static IntPtr GetChainContext(IntPtr certContext)
		{
			CertChainPara para = new CertChainPara();
			para.cbSize = (uint)Marshal.SizeOf(typeof(CertChainPara));
			IntPtr chainContext;
			if (!CertGetCertificateChain(IntPtr.Zero, certContext, IntPtr.Zero, IntPtr.Zero, ref para, 0, IntPtr.Zero, out chainContext))
			{
				throw new EdiException(Marshal.GetLastWin32Error(), "Cannot build the certificate chain.");
			}
			return chainContext;
		}

		public static NativeCertInfo ReadChainInfo(IntPtr chainContext)
		{
			CertChainInfo chain = Marshal.PtrToStructure<CertChainInfo>(chainContext);
			NativeCertInfo info = new NativeCertInfo();
			info.ErrorStatus = (int)chain.TrustStatus.dwErrorStatus;
			info.InfoStatus = (int)chain.TrustStatus.dwInfoStatus;
			return info;
		}

		public static void FreeChainContext(IntPtr chainContext)
		{
			CertFreeCertificateChain(chainContext);
		}

		/// <summary>A domain controller of the domain (null: this machine's domain) by its DNS name, as LdapSession connects to it.</summary>
		public static string U(string domainName)
		{
			IntPtr buffer;
			if (DsGetDcName(null, domainName, IntPtr.Zero, null, DS_RETURN_DNS_NAME, out buffer) != 0)
			{
				return "";
			}
			try
			{
				return Marshal.PtrToStructure<ProviderDescriptor>(buffer).Name.TrimStart('\\');
			}
			finally
			{
				NetApiBufferFree(buffer);
			}
		}
	}
}
