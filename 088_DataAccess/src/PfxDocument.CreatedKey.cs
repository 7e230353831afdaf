namespace DataAccess
{
	internal sealed partial class PfxDocument
	{
		// 089's CertificateConfig keyStore.Z(): whether the document holds a key made or set for it (CertificateManager's CSR key)
		public bool HasCreatedKey() { return keys.Count > 0; }

		// 089's CertificateConfig keyStore.TJ(): that key, the one added last
		public PublicKeyInfo2 GetCreatedKey() { return keys.Count > 0 ? keys[keys.Count - 1] : null; }
	}
}
