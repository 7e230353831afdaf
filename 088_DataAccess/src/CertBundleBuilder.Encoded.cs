namespace DataAccess
{
	internal sealed partial class CertBundleBuilder
	{
		/// <summary>The DER encoding of the PKCS#7 bundle (CertificateHandle.GetPkcs7Bundle returns it as the chain's bytes).</summary>
		public byte[] q() { return GetEncoded(); }
	}
}
