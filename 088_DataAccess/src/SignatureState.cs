namespace DataAccess
{
	/// <summary>
	/// The state of one XML signature of SignatureProcessor (SignatureProcessor.cs, its only user): i the SignatureID,
	/// V the SignatureXML, fow the key info (P KeyInfoXML, i KeyName, fol the signer certificates that SignerCertCount and
	/// SignerCertEncoded read), fov WSTrustXMLSig; sK clears it and w sets the charset its texts are read in, as
	/// SignatureProcessor.Reset calls them one after the other.
	/// </summary>
	internal sealed class SignatureState
	{
		public ByteBuffer2 i = new ByteBuffer2();
		public ByteBuffer2 V = new ByteBuffer2();
		public SignatureKeyInfo fow = new SignatureKeyInfo();
		public bool fov;
		private string charset = "";

		public void sK()
		{
			i.l();
			V.l();
			fow.P.l();
			fow.i.l();
			fow.fol.i();
			fov = false;
		}

		// Reset passes the processor's charset (TextEncoder.U).
		public void w(string value) { charset = value; }
	}

	/// <summary>SignatureState.fow: the signature's KeyInfo XML, key name and signer certificates (SignatureProcessor.GetProperty).</summary>
	internal sealed class SignatureKeyInfo
	{
		public ByteBuffer2 P = new ByteBuffer2();
		public ByteBuffer2 i = new ByteBuffer2();
		public StringList fol = new StringList();
	}
}
