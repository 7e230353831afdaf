namespace DataAccess
{
	/// <summary>
	/// The protected header of JwsVerifier (held through EncryptionState; JwsVerifier casts it to JoseHeaderBase for the
	/// key id): the signing algorithm's code (n, SetAlgorithm), the IncludeCertificateFormat code (h) and the IssuerCerts
	/// text (f, b), as JwsVerifier's settings read and write them; Reset, AddNamedPart and ToString are JoseHeaderBase's.
	/// </summary>
	internal sealed class EncryptionHeader : JoseHeaderBase
	{
		private int algorithm;
		private int certificateFormat;
		private ByteBuffer2 issuerCerts = new ByteBuffer2();

		// JwsVerifier.SetAlgorithm passes its algorithm code here.
		public void n(int value) { algorithm = value; }

		// JwsVerifier's IncludeCertificateFormat setting: SetPolicy sets it, GetCompressionCode reads it.
		public void h(int value) { certificateFormat = value; }

		public int h() { return certificateFormat; }

		// JwsVerifier's IssuerCerts setting: SetIssuerCert sets it, GetIssuer reads it.
		public void f(string value) { issuerCerts.M(value); }

		public string b() { return issuerCerts.f(); }

		public override void Reset()
		{
			base.Reset();
			algorithm = 0;
			certificateFormat = 0;
			issuerCerts.l();
		}

		// The header's own fields: the JOSE name of an algorithm code is given by no caller or twin, so no "alg" is written
		// here; the base writes the standard fields.
		protected internal override void WriteHeaderFields(ObjectList3 fields)
		{
		}
	}

	/// <summary>
	/// The protected header of JweEncryptor (held through ProtectedBuffers): the key-management and content-encryption
	/// algorithm codes (h, x: SetAlgorithmCode, SetPolicy), the compression name zip (i, l: "" or "DEF", JweEncryptor's
	/// CompressionName) and the PartyUInfo/PartyVInfo settings (U/i(text), q/T), as JweEncryptor reads and writes them.
	/// </summary>
	internal sealed class SigningHeader : JoseHeaderBase
	{
		private int algorithm;
		private int encryption;
		private ByteBuffer2 compression = new ByteBuffer2();
		private ByteBuffer2 partyUInfo = new ByteBuffer2();
		private ByteBuffer2 partyVInfo = new ByteBuffer2();

		// JweEncryptor.SetAlgorithmCode.
		public void h(int code) { algorithm = code; }

		// JweEncryptor.SetPolicy.
		public void x(int code) { encryption = code; }

		// JweEncryptor.GetCompressionAlgorithm and SetCompressionAlgorithm: the zip name.
		public string i() { return compression.f(); }

		public void l(string name) { compression.M(name); }

		// JweEncryptor's PartyUInfo setting.
		public string U() { return partyUInfo.f(); }

		public void i(string value) { partyUInfo.M(value); }

		// JweEncryptor's PartyVInfo setting.
		public string q() { return partyVInfo.f(); }

		public void T(string value) { partyVInfo.M(value); }

		public override void Reset()
		{
			base.Reset();
			algorithm = 0;
			encryption = 0;
			compression.l();
			partyUInfo.l();
			partyVInfo.l();
		}

		// zip, apu and apv (RFC 7516 4.1.3, RFC 7518 4.6.1) as JoseHeaderBase.ToString writes its own text fields (kind 2);
		// the JOSE names of the algorithm codes are given by no caller or twin, so no "alg" or "enc" is written here.
		protected internal override void WriteHeaderFields(ObjectList3 fields)
		{
			if (compression.k() > 0) {
				AddField(fields, "zip", compression.f(), 2);
			}
			if (partyUInfo.k() > 0) {
				AddField(fields, "apu", partyUInfo.f(), 2);
			}
			if (partyVInfo.k() > 0) {
				AddField(fields, "apv", partyVInfo.f(), 2);
			}
		}
	}
}
