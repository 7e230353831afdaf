namespace DataAccess
{
	/// <summary>
	/// An X.509 extension of a certificate, a certificate request or an OCSP message, as CertificateHandle,
	/// CertificateManager and OcspRequestBuilder keep them in their extension lists: its object identifier, whether it
	/// is critical and its DER-encoded value. Y/E/V are the identifier and value under the names CertificateHandle and
	/// OcspRequestBuilder call (the extension found by its OID, its value read or replaced).
	/// </summary>
	internal sealed class CertificateExtension
	{
		private string oid;

		private byte[] value;

		private bool critical;

		public CertificateExtension()
			: this("", new byte[0], false)
		{
		}

		public CertificateExtension(string oid, byte[] value, bool critical)
		{
			this.oid = oid;
			this.value = value;
			this.critical = critical;
		}

		public string GetOid() { return oid; }

		public void SetOid(string oid) { this.oid = oid; }

		public byte[] GetValue() { return value; }

		public void SetValue(byte[] value) { this.value = value; }

		public bool IsCritical() { return critical; }

		public void SetCritical(bool critical) { this.critical = critical; }

		public string Y() { return GetOid(); }

		public byte[] E() { return GetValue(); }

		public void V(byte[] value) { SetValue(value); }
	}
}
