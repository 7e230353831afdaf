namespace DataAccess
{
	internal sealed partial class CertificateHandle
	{
		/// <summary>The key type under PortableCoreLib's name: it reads 1 before the RSA public key, 2 before the DSA one and 4 before the EdDSA blob, GetKeyType's numbers.</summary>
		public int AZ() { return GetKeyType(); }
	}
}
