// An element of a native certificate chain (NativeCertNode.Next in System.Data.EvdeFen.OData.Interfaces.cs
// points to it): the layout of Win32's CERT_CHAIN_ELEMENT.
namespace ODataProvider {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    internal unsafe struct NativeCertElement {
        public uint cbSize;
        public nsoftware.Sys.Internal.Public.CERT_CONTEXT* pCertContext;
        public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
        public System.IntPtr pRevocationInfo;
        public System.IntPtr pIssuanceUsage;
        public System.IntPtr pApplicationUsage;
        public System.IntPtr pwszExtendedErrorInfo;
    }
}
